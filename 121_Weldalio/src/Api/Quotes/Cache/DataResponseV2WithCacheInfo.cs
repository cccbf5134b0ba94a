/*
 * Holds both parts of a realtime answer: responses fetched live and per-security field values
 * taken from cache.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Cache;

public class DataResponseV2WithCacheInfo
{
    public IEnumerable<DataResponseV2> RealTimeResponse { get; set; } //实时数据

    public Dictionary<Security, Dictionary<Field, object>> CacheResponse { get; set; } //缓存数据
}
