/*
 * Runs a security keyword search, optionally limited to markets, and turns the data-center reply
 * into search items or an error response. SearchSecuritiesAsync picks the request, then checks
 * reply status in a fixed order. ParseResponse reads newline-separated, pipe-delimited rows.
 * ConvertToJyDm maps each market to the two-letter form sent in the market filter. The response
 * and item classes only carry the results.
 */
namespace Snapshots
{
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.DataAccess.Business;
    using Weldalio.Core.Interfaces.Interface.Reponse;
    using Weldalio.Core.Protocols;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;

    class SecuritySearch
    {
        internal static async Task<ISearchSecuritiesResponse> SearchSecuritiesAsync(ISearchSecuritiesParameters param)
        {
            DataResponseV2 dataResponse = null;
            // A null or empty Markets collection sends the keyword-only request. Markets are
            // converted and deduplicated with a set before joining, so two markets with the same
            // converted form are sent once.
            if (param.Markets?.Count > 0)
            {
                string markets = string.Join(",", param.Markets.Select(x => ConvertToJyDm(x)).ToHashSet());

                dataResponse = await DataCenter.Current.RequestQuerySecuritiesWithMarketV2(param.Keyword, markets);
            }
            else
            {
                dataResponse = await DataCenter.Current.RequestQuerySecuritiesV2(param.Keyword);
            }

            // The checks use null-conditionals, so a null reply fails all three tests and falls
            // through to OTHER. Timeout is tested before the IsBad == true test, so a reply that
            // is both timed out and bad is reported as TIMEOUT.
            if (dataResponse?.IsBad == false)
            {
                return ParseResponse(dataResponse);
            }
            else if (dataResponse?.IsTimeOutResponse == true)
            {
                return new SearchSecuritiesResponse() { ErrorCode = BussinessResponseCode.TIMEOUT, ErrorMsg = "接口超时" };
            }
            else if (dataResponse?.IsBad == true)
            {
                return new SearchSecuritiesResponse() { ErrorCode = BussinessResponseCode.DATAEXCEPTION, ErrorMsg = "数据异常" };
            }
            else
            {
                return new SearchSecuritiesResponse() { ErrorCode = BussinessResponseCode.OTHER, ErrorMsg = "接口错误" };
            }
        }
        /// <summary>
        /// Builds one item per usable row. Rows with fewer than three non-empty fields are skipped
        /// without error.
        /// </summary>
        static SearchSecuritiesResponse ParseResponse(DataResponseV2 dataResponse)
        {
            var retString = dataResponse.AsString();

            IEnumerable<string> items = retString.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(x => !string.IsNullOrEmpty(x));

            // Count() runs the lazy split-and-filter query once to size the list. The foreach runs
            // it a second time.
            List<ISecuritySearchItem> securitySearchItems = new List<ISecuritySearchItem>(items.Count());
            foreach (var item in items)
            {
                if (item.Length == 0)
                {
                    continue;
                }
                // RemoveEmptyEntries drops empty fields, so later fields shift left. For example,
                // "a|b||c" gives three values and c is read as the market.
                var values = item.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length < 3)
                {
                    continue;
                }

                // Field 0 is the code, field 1 the name and field 2 the market.
                Security security = Security.FromString(Market.Parse(values[2]), values[0]);
                string name = values[1];
                // The optional fourth field overrides the display code. Otherwise the security's
                // own code is shown.
                string displayCode = values.Length > 3 ? values[3] : security.Code.ToString();
                SecuritySearchItem securityItem = new SecuritySearchItem(security, name, displayCode);
                    
                securitySearchItems.Add(securityItem);
            }

            return new SearchSecuritiesResponse(securitySearchItems);
        }
        /// <summary>
        /// Only a market string of exactly four characters converts. For example, "abcd" gives
        /// "BC". Any other length is logged and yields an empty string, which still joins into the
        /// market list.
        /// </summary>
        static String ConvertToJyDm(Market market)
        {
            String market1 = market.ToString();
            if (market1.Length != 4)
            {
                Logger.Error($"转换市场错误,未知市场:{market1}", true);
                return string.Empty;
            }

            return market1.Substring(1, 2).ToUpper();
        }
    }
    class SearchSecuritiesParameters : ISearchSecuritiesParameters
    {
        public string Keyword { get; internal set; }

        public IReadOnlyCollection<Market> Markets { get; set; }

        public int Limit { get; internal set; }

        public SearchSecuritiesParameters(string keyword, int limit)
        {
            Keyword = keyword;
            Limit = limit;
        }
    }

    class SearchSecuritiesResponse : ISearchSecuritiesResponse, IBusinessResponse
    {
        public SearchSecuritiesResponse() { }
       
        /// <summary>
        /// TotalCount is always the number of parsed items, and ErrorCode keeps its SUCCESS
        /// default.
        /// </summary>
        public SearchSecuritiesResponse(List<ISecuritySearchItem> securityList)
        {
            Securities = securityList;
            TotalCount = securityList.Count;
        }

        /// <summary>
        /// 查询证券列表
        /// </summary>
        public IReadOnlyList<ISecuritySearchItem> Securities { get; set; } = new List<ISecuritySearchItem>();

        /// <summary>
        /// 符合查询条件证券数量
        /// </summary>
        public int TotalCount { get; set; }

        public BussinessResponseCode ErrorCode { get; set; } = BussinessResponseCode.SUCCESS;

        public string ErrorMsg { get; set; } = string.Empty;
    }

    class SecuritySearchItem : ISecuritySearchItem
    {
        public SecuritySearchItem(Security security, string name, string displayCode)
        {
            Security = security;
            Name = name;
            DisplayCode = displayCode;
        }

        public Security Security { get; internal set; }
        public string Name { get; internal set; }
        public string DisplayCode { get; internal set; }
    }
}
