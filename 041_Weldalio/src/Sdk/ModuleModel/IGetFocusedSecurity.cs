/*
 * Returns the Security of the currently focused widget.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.ModuleModel
{
	public interface IGetFocusedSecurity
	{
		Security GetFocusedWidgetSecurity();
	}
}
