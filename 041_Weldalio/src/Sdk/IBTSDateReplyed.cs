namespace Weldalio.Sdk
{
    /// <summary>
    /// Marks a chart group (108's ChartGroupWidget) that takes the BTS trade-point dates, as the
    /// candle and trend chart groups' ICandleBTSDateReplyed/ITrendBTSDateReplyed do. No caller reads
    /// a member through it, so it declares none.
    /// </summary>
    public interface IBTSDateReplyed
    {
    }
}
