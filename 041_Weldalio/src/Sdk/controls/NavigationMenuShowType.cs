/*
 * Two menu show modes: AlwaysShow is 0, RleatedControlShow is 1.
 */
namespace Weldalio.Sdk.Controls
{

	public enum NavigationMenuShowType
	{
		AlwaysShow,
		RleatedControlShow
	}
}
