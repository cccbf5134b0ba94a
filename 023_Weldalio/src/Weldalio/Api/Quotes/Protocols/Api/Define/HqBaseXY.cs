namespace Weldalio.Api.Quotes.Protocols.Api.Define
{
    /// <summary>
    /// Request ids of the V4 HqBase service. The intraday realtime request takes 10, the id that
    /// every other HqBase request of the V4 distractors sends.
    /// </summary>
    public enum HqBaseXY : ushort
    {
        IntradayRealtimeReq = 10,
    }
}
