/*
 * Holds a settable CanRemind flag for the announcement history.
 */
namespace Weldalio.Sdk.B2B
{
	public interface IAnnouncementHistoryConfig
	{
		bool CanRemind { get; set; }
	}
}
