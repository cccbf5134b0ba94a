/*
 * Declares an event of type AnnouncementReadEventHandler carrying an announcement id.
 */
namespace Weldalio.Sdk.B2B
{
	public interface IAnnouncementRead
	{
		event AnnouncementReadEventHandler ReadEventHandler;
	}
}
