/*
 * Forwards option code, stock name, exchange code and real code lookups to
 * SdkStockNameCache.instance, which is read on every call. The async lookup's task is returned
 * unawaited.
 */
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Util;
using SdkStockNameCache = Weldalio.Sdk.StockNameQuery.StockNameCache;

namespace Weldalio.Context.Misc
{
    internal class StockNameCache : Singleton<StockNameCache>, IStockNameCache
    {
        public Task<string> AsyncGetOptionCodeByKey(Security security)
        {
            return SdkStockNameCache.instance.AsyncGetOptionCodeByKey(security);
        }

        public string GetOptionCodeByKey(Security security)
        {
            return SdkStockNameCache.instance.GetOptionCodeByKey(security);
        }

        public string GetStockNameByType(Security security, StockNameType type)
        {
            // StockNameType is converted to the SDK enum by numeric cast, so each context member
            // must have the same number as the SDK member it stands for.
            return SdkStockNameCache.instance.GetStockNameByType(security, (Weldalio.Sdk.StockNameType)type);
        }

        public string QuickGetSecurityExchangeCode(Security security)
        {
            return SdkStockNameCache.instance.QuickGetSecurityExchangeCode(security);
        }

        /// <summary>
        /// Unlike the other lookups, this takes a raw code string and a Market rather than a
        /// Security.
        /// </summary>
        public string QuickGetSecurityRealCode(string code, Market market)
        {
            return SdkStockNameCache.instance.QuickGetSecurityRealCode(code, market);
        }
    }
}
