/*
 * Resolves stock codes to Security values with a single fuzzy-search request for the whole
 * deduplicated batch, then picks one exact match per code. Codes with no exact match, or whose
 * chosen security is bad, are left out of the returned dictionary. FromMarketCode builds a
 * Security from a market string and code without any request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Storage;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>
	/// 股票解析的生产实现：批量模糊查询代码，同一代码命中多只时优先沪深 A 股。
	/// </summary>
	public sealed class WeldalioSecurityLookup : ISecurityLookup
	{
		public async Task<IReadOnlyDictionary<string, Security>> ResolveCodesAsync(IReadOnlyCollection<string> codes)
		{
			// The set removes duplicate codes; an empty set returns before any request is made.
			var codeSet = new HashSet<string>(codes);
			var dict = new Dictionary<string, Security>();
			if (codeSet.Count == 0) return dict;
			var data = new SearchLikeSecurityReplyData(
				await NewProtocol.DataCenter.RequestFuzzySecurityV2(codeSet));
			foreach (var code in codeSet)
			{
				// Fuzzy search can return other codes, so only exact string matches count. When
				// several hits share the code, the first Shanghai/Shenzhen A-share wins; if there
				// is none, the first hit is kept.
				var securities = data.securities.FindAll(s => s.Code.ToString() == code);
				if (securities == null || securities.Count == 0) continue;
				var selected = securities[0];
				if (securities.Count > 1)
				{
					var preferred = securities.FirstOrDefault(s => s.Market.IsOneOfShanghaiShenzhenStockA());
					if (!Security.IsNullOrBad(preferred))
						selected = preferred;
				}
				if (!Security.IsNullOrBad(selected))
					dict[code] = selected;
			}
			return dict;
		}

		public Security FromMarketCode(string marketString, string code)
			=> new Security(Market.Parse(marketString), code);
	}
}
