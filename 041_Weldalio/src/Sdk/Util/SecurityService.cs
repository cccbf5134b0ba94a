using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Util;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// A security from a market id and a code, as the MCP tools take them. A market id of "-1" (or
    /// none) says that the market is not known: it is taken from the first hit of the stock search
    /// (the IStockSearchProvider that searchStock uses) whose code is the code asked for; with no
    /// such hit, or no search service, the result is Security.BadSecurity. A code's market found so
    /// is kept until that market is initialised again (<see cref="HandleMarketChanged"/>).
    /// </summary>
    public class SecurityService : Singleton<SecurityService>
    {
        public const string AnyMarket = "-1";

        /// <summary>The securities the search found, by code, with the market the search named.</summary>
        private readonly ConcurrentDictionary<string, (string Market, Security Security)> _found =
            new ConcurrentDictionary<string, (string, Security)>(StringComparer.OrdinalIgnoreCase);

        public async Task<Security> GetSecurityAsync(string market, string code)
        {
            code = code?.Trim();
            if (string.IsNullOrEmpty(code))
            {
                return Security.BadSecurity;
            }
            if (!string.IsNullOrEmpty(market) && market != AnyMarket)
            {
                return new Security(market, code);
            }
            if (_found.TryGetValue(code, out var known))
            {
                return known.Security;
            }
            if (!McpBridge.TryResolve<IStockSearchProvider>(out var provider))
            {
                return Security.BadSecurity;
            }
            var found = await provider.SearchAsync(code);
            var hit = found?.FirstOrDefault(it => it != null && !string.IsNullOrEmpty(it.Market) && string.Equals(it.Code, code, StringComparison.OrdinalIgnoreCase));
            if (hit == null)
            {
                return Security.BadSecurity;
            }
            var security = new Security(hit.Market, hit.Code);
            _found[code] = (hit.Market, security);
            return security;
        }

        /// <summary>
        /// A market was initialised again (the main widget's market-change handler): the codes whose market
        /// the search found there are searched again when next asked, since the market's list may have changed.
        /// </summary>
        public void HandleMarketChanged(string market)
        {
            foreach (var entry in _found.Where(entry => string.Equals(entry.Value.Market, market, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                _found.TryRemove(entry.Key, out _);
            }
        }

        /// <summary>
        /// The securities of a list of codes (059's trade client messages): the n-th code goes with the n-th
        /// market, a code past the markets given with an unknown one; codes that give no security are left out.
        /// </summary>
        public async Task<List<Security>> GetSecuritiesAsync(IList<string> codes, IList<string> markets)
        {
            var securities = new List<Security>();
            for (int i = 0; i < codes.Count; i++)
            {
                var security = await GetSecurityAsync(markets != null && i < markets.Count ? markets[i] : AnyMarket, codes[i]);
                if (!Security.IsNullOrBad(security))
                {
                    securities.Add(security);
                }
            }
            return securities;
        }
    }
}
