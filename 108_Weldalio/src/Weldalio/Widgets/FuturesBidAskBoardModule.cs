/*
 * Tells the host which key this module answers to and builds a futures bid/ask board widget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets;

public class FuturesBidAskBoardModule : ViewableModule
{
	public override string WidgetKey => WidgetKeys.FuturesBidAskBoard;

	public override Widget CreateWidget()
	{
		return new FuturesBidAskBoardWidget();
	}
}
