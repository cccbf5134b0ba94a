/*
 * Callback carrying an announcement's integer id for read events.
 */
namespace Weldalio.Sdk.B2B
{
	public delegate void AnnouncementReadEventHandler(int id);
}
