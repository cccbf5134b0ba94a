/*
 * Holds a date and a URL, both kept as plain strings.
 */
namespace Weldalio.Plugins
{
    public class CaiReport
	{
	    public string Date { get; set; }

	    public string Url { get; set; }
    }
}
