/*
 * Tells the host which key this module answers to and builds a future security list widget, with
 * or without an owning layout window.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets;

public class FutureSecurityListModule : ViewableModule
{
	public override string WidgetKey => WidgetKeys.FutureSecurityList;

	public override Widget CreateWidget()
	{
		return new FutureSecurityListWidget();
	}

	public override Widget CreateWidget(LayoutWindow ownerWindow)
	{
		return new FutureSecurityListWidget(ownerWindow);
	}
}
