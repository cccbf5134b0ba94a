/*
 * Two-state flag for a button link: No is 0, Yes is 1.
 */
namespace Weldalio.Sdk.B2B
{
	public enum AnnouncementButtonLink
	{
		No,
		Yes
	}
}
