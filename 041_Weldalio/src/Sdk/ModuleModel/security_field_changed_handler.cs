/*
 * Event handler receiving a sender and SecurityFieldAndLayouts arguments.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public delegate void security_field_changed_handler(object sender, SecurityFieldAndLayouts args);
}
