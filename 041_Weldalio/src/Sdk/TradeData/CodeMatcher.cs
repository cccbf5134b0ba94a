using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Sdk.TradeData
{
    /// <summary>
    /// Finds the quote security of a code that the trade client sent with a bad market (used by
    /// the position and condition-order managers). RequstCodeName asks
    /// the product's stock search (the IStockSearchProvider the tools use) for each code and keeps
    /// the hits; Find picks among the kept hits of a code the one with the trade's stock name, else
    /// the code's only hit; with none it gives the bad security, and the callers drop the
    /// row.
    /// </summary>
    public static class CodeMatcher
    {
        private static readonly Dictionary<string, List<(Security security, string name)>> _hits =
            new Dictionary<string, List<(Security security, string name)>>(StringComparer.OrdinalIgnoreCase);

        public static Security Find(string code, string name)
        {
            List<(Security security, string name)> hits;
            lock (_hits)
            {
                if (string.IsNullOrEmpty(code) || !_hits.TryGetValue(code, out hits)) return Security.BadSecurity;
                hits = hits.ToList();
            }
            var named = hits.Where(it => !string.IsNullOrEmpty(name) && it.name == name).ToList();
            if (named.Count > 0) return named[0].security;
            return hits.Count == 1 ? hits[0].security : Security.BadSecurity;
        }

        public static async Task RequstCodeName(IEnumerable<string> codes)
        {
            if (codes == null || !McpBridge.TryResolve<IStockSearchProvider>(out var provider)) return;
            foreach (var code in codes.Where(it => !string.IsNullOrEmpty(it)).Distinct(StringComparer.OrdinalIgnoreCase).ToList())
            {
                IEnumerable<StockSearchResult> found;
                try
                {
                    found = await provider.SearchAsync(code);
                }
                catch (Exception e)
                {
                    Weldalio.Core.Protocols.Logger.Error($"[CodeMatcher] search {code}: {e.Message}");
                    continue;
                }
                var hits = (found ?? Enumerable.Empty<StockSearchResult>())
                    .Where(it => it != null && string.Equals(it.Code, code, StringComparison.OrdinalIgnoreCase))
                    .Select(it => (security: new Security(Market.Parse(it.Market), it.Code), name: it.Name))
                    .Where(it => !Security.IsNullOrBad(it.security)).ToList();
                lock (_hits) _hits[code] = hits;
            }
        }
    }
}
