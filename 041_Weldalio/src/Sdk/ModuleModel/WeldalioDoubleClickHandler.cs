/*
 * Double-click callback taking a sender and an action string, returning a bool.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public delegate bool WeldalioDoubleClickHandler(object sender, string action);
}
