/*
 * Names the V4 request APIs as string constants: last snapshot, single kline, trend, finance and
 * tick queries, and sort.
 */
namespace Weldalio.Gms.Protocol.Api
{
    public static class ProtocolV4Defines
    {
        public static readonly string LastSnapShot = "V4ReqLastSnapShot";
        public static readonly string SingleKline = "V4ReqSingleKline";
        public static readonly string SingleTrend = "V4ReqSingleTrend";
        public static readonly string SingleFinance = "V4ReqSingleFinance";
        public static readonly string SingleTick = "V4ReqSingleTick";
        public static readonly string Sort = "V4ReqSort";
    }
}
