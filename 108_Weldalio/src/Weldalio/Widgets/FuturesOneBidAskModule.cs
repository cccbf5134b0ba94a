/*
 * Tells the host which key this module answers to and builds a single bid/ask widget for futures.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets;

public class FuturesOneBidAskModule : ViewableModule
{
	public override string WidgetKey => WidgetKeys.FuturesOneBidAsk;

	public override Widget CreateWidget()
	{
		return new FutureOneBidAskWidget();
	}
}
