/*
 * Holds one self-stock snapshot: version, count, status, update time and the resolved Securities
 * list. ParseSecurities fills these fields from a query result and rebuilds Securities. It calls
 * getCompleteCode, which sends a fuzzy security request through DataCenter and reads it with
 * SearchLikeSecurityReplyData, to turn bare codes into full securities. Securities is cleared and
 * refilled in place, and that same list is returned. A caller keeping an earlier result therefore
 * sees it change on the next successful parse.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Core
{
    public class SelfStockStamp
    {
        /// <summary>
        /// 自选股版本号
        /// </summary>
        public long VersionNumber
        {
            // A null or non-numeric Version gives -1. For example, "12" gives 12.
            get
            {
                long versionNumber = -1;
                if (long.TryParse(Version, out versionNumber))
                {
                    return versionNumber;
                }
                return -1;
            }
        }
        /// <summary>
        /// 服务器返回的自选股查询响应, 暂时没有用到
        /// </summary>
        public SelfStockQueryResult SourceQueryResult { get; set; }

        /// <summary>
        /// 自选股的版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 自选股内有效的代码数量
        /// </summary>
        public string ReturnCount { get; set; }
        /// <summary>
        /// 错误码和错误关键词
        /// </summary>
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 最后一次存取自选股数据的草稿时间
        /// </summary>
        public DateTime UpdateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 解析自选股查询结果中的股票列表, 补全市场信息
        /// </summary>
        public async Task<List<Security>> ParseSecurities(SelfStockQueryResult selfStockQueryResult, long currentVersion = 0)
        {
            // A missing data object or stock string sets Version to "-1", so VersionNumber reads
            // -1. SourceQueryResult, the status fields and Securities are left untouched.
            if (selfStockQueryResult.Data == null || selfStockQueryResult.Data.Selfstock == null)
            {
                Version = "-1";
                return new List<Security>();
            }
            SourceQueryResult = selfStockQueryResult;
            // A nonzero status returns an empty list after storing the source, without changing
            // Version or Securities.
            if (selfStockQueryResult.StatusCode != 0)
            {
                return new List<Security>();
            }
            // Because nonzero statuses returned above, ErrorCode is always "0" when it is set
            // here.
            ErrorCode = selfStockQueryResult.StatusCode.ToString();
            ErrorMessage = selfStockQueryResult.StatusMsg;
            ReturnCount = selfStockQueryResult.Data.Count.ToString();
            Version = selfStockQueryResult.Data.version.ToString();
            // Set before the parse below, so a missing or malformed rtime leaves the current time.
            UpdateTime = DateTime.Now;
            string str = selfStockQueryResult.Data.ModifyTime;
            if (!String.IsNullOrEmpty(str) &&
                DateTime.TryParseExact(str, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var dateTime))
            {
                UpdateTime = dateTime;
            }
            // The first group holds codes and the optional second holds markets, both split on
            // '|'. For example, "A|B X|Y" gives codes A, B and markets X, Y.
            string[] selfStockArray = selfStockQueryResult.Data.Selfstock.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (selfStockArray.Length == 0)
            {
                return new List<Security>();
            }
            List<Code> codes = selfStockArray[0].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(code_string => new Code(code_string)).ToList();
            bool release_old_summary = false;

            // With only a code group, every code is resolved by the fuzzy search. The order and
            // count of the result come from the search, not from the input codes.
            if (selfStockArray.Length == 1 && codes.Count != 0)
            {
                Securities.Clear();
                // Each Code is turned into a string through concatenation, which uses its
                // ToString.
                List<Security> securities1 = await getCompleteCode(codes.ConvertAll(code => "" + code));
                Securities.AddRange(securities1);
                return Securities;
            }
            // The split keeps empty entries so positions stay aligned with the codes, and blank
            // entries become Market.BadMarket. For example, "X||Y" gives X, BadMarket, Y.
            List<Market> markets = selfStockArray[1].Split('|').Select(market_old_id => string.IsNullOrWhiteSpace(market_old_id) ? Market.BadMarket : Market.Parse(market_old_id)).ToList();

            Securities.Clear();
            List<Security> securities = null;
            // release_old_summary is never set to true, so only the version check decides. For
            // example, Version "5" with currentVersion 3 triggers a search, while currentVersion 5
            // does not.
            if (!release_old_summary && VersionNumber > currentVersion)
            {
                securities = await getCompleteCode(codes.ConvertAll(code => "" + code));
            }
            for (int i = 0; i < codes.Count; ++i)
            {
                // A code with no market at its position gets a Market made from an empty string.
                Security security = new Security(i < markets.Count ? markets[i] : (Market)string.Empty, codes[i]);

                // When the search returned results and the built security is not among them by
                // IndexOf, the first result with the same Code replaces it. With no such result,
                // the built security is kept and flagged isUnsurpport. Without search results,
                // every built security is added as is.
                if (securities != null && securities.Count > 0 && securities.IndexOf(security) < 0)
                {
                    Security real_security = securities.FirstOrDefault(se => se.Code == security.Code);
                    if (!Security.IsNullOrBad(real_security))
                    {
                        Securities.Add(real_security);
                    }
                    else
                    {
                        security.isUnsurpport = true;
                        Securities.Add(security);
                    }
                }
                else
                {
                    Securities.Add(security);
                }
            }

            return Securities;
        }

        /// <summary>
        /// Sends a fuzzy request for the codes with an empty second argument and drops null or bad
        /// securities. An empty result is returned directly.
        /// </summary>
        private async Task<List<Security>> getCompleteCode(IEnumerable<string> codes)
        {
            SearchLikeSecurityReplyData searchLikeSecurityReplyData = new SearchLikeSecurityReplyData(await DataCenter.Current.RequestFuzzySecurityV2(codes, ""));
            if (searchLikeSecurityReplyData.securities.Count > 0)
            {
                return searchLikeSecurityReplyData.securities.Where(se => !Security.IsNullOrBad(se)).ToList();
            }
            else
            {
                return searchLikeSecurityReplyData.securities;
            }
        }

        public List<Security> Securities { get; set; } = new List<Security>();

        /// <summary>
        /// Joins each security's ToString with commas.
        /// </summary>
        public override string ToString()
        {
            return String.Join(",", Securities.Select(fav => fav));
        }
    }
}
