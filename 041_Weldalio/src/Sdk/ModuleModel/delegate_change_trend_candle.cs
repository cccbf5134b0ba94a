using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
	/// <summary>
	/// Raised by a chart group when the user picks another period than its chart shows (a trend chart asked
	/// for a candle period, or back): the owner switches the widget's chart.
	/// </summary>
	public delegate void delegate_change_trend_candle(Widget wg, Period period);
}
