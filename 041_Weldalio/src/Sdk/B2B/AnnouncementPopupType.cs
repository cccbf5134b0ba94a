/*
 * Popup frequency choices: OnlyOnce 0, EveryTime 1, EveryDay 2.
 */
namespace Weldalio.Sdk.B2B
{
	public enum AnnouncementPopupType
	{
		OnlyOnce = 0,
		EveryTime,
		EveryDay
	}
}
