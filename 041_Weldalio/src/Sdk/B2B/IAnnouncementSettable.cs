/*
 * Holds the current announcement's integer id and a CanRemind flag.
 */
namespace Weldalio.Sdk.B2B
{
	public interface IAnnouncementSettable
	{
		int CurrentItemId { get; set; }

		bool CanRemind { get; set; }
	}
}
