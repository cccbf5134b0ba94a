namespace Weldalio.SnapFlux
{
    /// <summary>
    /// What a snapshot is transcoded into: each transcoder serves one type and each subscription
    /// asks for one (Quote is what a security with no active quote job is given).
    /// </summary>
    public enum DataType
    {
        Quote,
        RealTime,
        TimeSeries,
        KLine,
        TickData,
    }
}
