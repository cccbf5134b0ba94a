/*
 * Defines an internal notification code enum whose only value is ThemeLanguageChanged.
 */
namespace Weldalio.Widgets.B2B
{
	internal enum NotifyMessageCode
	{
		ThemeLanguageChanged
	}
}
