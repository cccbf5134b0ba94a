using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.StockDataCorrelation;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Loads the names of a whole market into the quote data pool, where the name cache
    /// (StockNameCache) reads them: the market's securities are those of its INI sections
    /// (MarketIniManager, asked of the server when none is kept), their names are asked in one
    /// realtime request. A market is asked once while its names are held.
    /// </summary>
    public class StockNameRequestManager : IStockNameRequestManager
    {
        public static readonly StockNameRequestManager instance = new StockNameRequestManager();

        private readonly HashSet<string> loaded = new HashSet<string>();

        /// <summary>The market a security's names are listed under: its parent market, else its own.</summary>
        public Market GetMainMarket(Security code)
        {
            if (Security.IsNullOrBad(code))
                return Market.BadMarket;
            var parent = code.Market.ParentMarket;
            return Market.IsNullOrBad(parent) ? code.Market : parent;
        }

        public async Task RequestStockName(Market market)
        {
            if (Market.IsNullOrBad(market))
                return;
            string id = market.OldIdOrNewMarket;
            lock (loaded)
            {
                if (loaded.Contains(id))
                    return;
            }

            var missing = new List<string>();
            var securities = MarketIniManager.GetSecuritiesByMarket(new List<string> { id }, ref missing);
            if (missing.Count > 0)
            {
                await MarketIniManager.ReqMarketIni(market);
                missing.Clear();
                securities = MarketIniManager.GetSecuritiesByMarket(new List<string> { id }, ref missing);
            }

            var all = securities.SelectMany(it => it.Value).Distinct().ToList();
            if (all.Count == 0)
                return;
            var fields = new List<QuoteField> { QuoteFields.security_name };
            var reply = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(all, fields), all, fields);
            foreach (var pair in reply.data)
            {
                if (pair.Value.TryGetValue(QuoteFields.security_name, out var name) && name != null)
                {
                    DataPool.MergeDataTable(pair.Key, new Dictionary<QuoteField, object> { { QuoteFields.security_name, name.ValueAsString() } });
                }
            }

            lock (loaded)
            {
                loaded.Add(id);
            }
        }
    }
}
