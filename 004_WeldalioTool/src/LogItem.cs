/*
 * Holds one queued log message's timestamp, level name and text.
 */
namespace Weldalio.Tool;

internal class LogItem
{
	public string time;
	public string type;
	public string format;
}
