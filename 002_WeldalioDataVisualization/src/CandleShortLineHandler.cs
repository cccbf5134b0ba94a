using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 短线副图数据处理器: the short-term strength pane CandleIndicatorsPack creates for
    /// CandleShortLinePack (formulas.ShortLine, over 3 bars), drawn as its long-line sibling.
    /// </summary>
    public class CandleShortLineHandler : CandleLongLineHandler
    {
        public CandleShortLineHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
        }

        protected override string TitleText => "SHORT短线";
        protected override string LineName => "SHORT";
        protected override string PackKey => IndicatorKeys.CandleShortLinePack;
        protected override void CalcLine(double[] close, double[] high, double[] low, double[] volume, double[] line, double[] ma) => formulas.ShortLine(close, high, low, volume, line, ma);
    }
}
