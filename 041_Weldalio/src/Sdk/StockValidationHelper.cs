using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Checks a code and market given to a tool against the stock search service (the same
    /// IStockSearchProvider that searchStock uses). A match on both gives the normalized code,
    /// market and name; otherwise the search hits for the code are handed back as candidates.
    /// </summary>
    public static class StockValidationHelper
    {
        public static async Task<StockValidationResult> ValidateAndSearchAsync(string code, string market, int maxResults = 5)
        {
            var result = new StockValidationResult { Code = code?.Trim(), Market = market?.Trim() };
            if (string.IsNullOrEmpty(result.Code))
            {
                result.ErrorMessage = "参数不完整，缺少: code";
                return result;
            }
            if (!McpBridge.TryResolve<IStockSearchProvider>(out var provider))
            {
                result.ErrorMessage = "股票搜索服务不可用";
                return result;
            }
            List<StockSearchResult> found = (await provider.SearchAsync(result.Code))?.Where(it => it != null).ToList() ?? new List<StockSearchResult>();
            var match = found.FirstOrDefault(it => string.Equals(it.Code, result.Code, StringComparison.OrdinalIgnoreCase) && SameMarket(it.Market, result.Market));
            if (match != null)
            {
                result.IsValid = true;
                result.Code = match.Code;
                result.Market = match.Market;
                result.Name = match.Name;
                return result;
            }
            result.Candidates = found.Take(maxResults).ToList();
            result.ErrorMessage = $"无效的股票代码: {code}，市场: {market}";
            return result;
        }

        // Markets are compared as parsed markets, so the new and old ids of one market match.
        private static bool SameMarket(string left, string right)
        {
            if (string.Equals(left, right, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.IsNullOrEmpty(left) || string.IsNullOrEmpty(right))
            {
                return false;
            }
            return Weldalio.Core.Market.Parse(left) == Weldalio.Core.Market.Parse(right);
        }
    }
}
