using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Indicator panel that computes the DBCD and MM lines from closing prices (formulas.DBCD with
    /// the pack's three parameters) and draws them as two polylines over the candle plot area.
    /// CandleIndicatorsPack creates it for CandleDBCDPack; it is drawn as its MICD sibling is.
    /// </summary>
    public class CandleDBCDHandler : CandleMICDHandler
    {
        public CandleDBCDHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
        }

        protected override string PackKey => IndicatorKeys.CandleDBCDPack;
        protected override string[] LineNames => new[] { "DBCD", "MM" };
        protected override void CalcLines(double[] close, double[] dif, double[] dem, int n, int m, int t) => formulas.DBCD(close, dif, dem, n, m, t);
    }
}
