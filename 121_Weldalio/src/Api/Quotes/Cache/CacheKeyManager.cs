/*
 * Builds the cache key for one market and field, e.g. market text M with field ID 5 gives
 * V2RequestCache_M_5.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Cache;

public static class CacheKeyManager
{
    public static string GetV2RequestCacheKey(Market market, Field field)
    {
        return $"V2RequestCache_{market.ToString()}_{field.FieldID}";
    }
}
