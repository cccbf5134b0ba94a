namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The kinds of date marker that CandleBottomLine draws under a candle: ex-rights data (Q), the
    /// dragon-tiger list (bang), the limit-up record (zhang), the financial report (cai) and the
    /// lifted restricted shares (L).
    /// </summary>
    public enum BtnType
    {
        Q,
        bang,
        zhang,
        cai,
        L,
    }
}
