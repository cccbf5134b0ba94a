namespace Weldalio.Sdk
{
    /// <summary>
    /// How many indicators a chart may stack at once, which the indicator pickers (041 IndexBoxControl), the
    /// candle chart group's main-indicator buttons (002) and the assistant's add-indicator tool read before they
    /// let one more in. The pickers' comments count with a cap of 3, so each
    /// limit starts at 3 and, being read on every click, a changed limit applies at once.
    /// </summary>
    public partial class IndicatorParamterManager
    {
        public int CandleIndicatorsLimit { get; set; } = 3;

        public int TrendIndicatorsLimit { get; set; } = 3;

        public int DeputyIndicatorsLimit { get; set; } = 3;
    }
}
