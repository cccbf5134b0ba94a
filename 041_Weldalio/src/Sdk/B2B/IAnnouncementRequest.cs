/*
 * Declares the event used to request announcement history pages asynchronously.
 */
namespace Weldalio.Sdk.B2B
{
	public interface IAnnouncementRequest
	{
		event AnnouncementReuquestHistoryEventHandler RequestHistoryEventHandler;
	}
}
