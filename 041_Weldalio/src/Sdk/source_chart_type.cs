/*
 * Chart source kinds: column is 0, brokenline 1.
 */
namespace Weldalio.Sdk
{
	public enum source_chart_type
	{
		column = 0,
		brokenline
	}
}
