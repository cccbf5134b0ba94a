/*
 * Exposes the current AnnouncementContentItem as a settable property.
 */
namespace Weldalio.Sdk.B2B
{
	public interface IAnnouncementItemSettable
	{
		AnnouncementContentItem CurrentItem { get; set; }
	}
}
