/*
 * Holds fixed api name strings for V4 protocol requests, one each for last snapshot, single kline,
 * trend, finance and tick queries, and sort.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Gms.Protocol.Api;
public static class ProtocolV4Defines
{
    public static readonly string LastSnapShot  = "last_snapshot";
    public static readonly string SingleKline   = "single_kline";
    public static readonly string SingleTrend   = "single_trend";
    public static readonly string SingleFinance = "single_finance";
    public static readonly string SingleTick    = "single_tick";
    public static readonly string Sort          = "sort";
}
