/*
 * Turns a self-selected stock query result into a list of securities plus the metadata that came
 * with it: version, returned count, status code and message, and update time. ParseSecurities
 * reads the comma- or space-separated Selfstock text. The first block holds pipe-separated codes
 * and the second holds pipe-separated markets. With only one block, every security comes from a
 * server fuzzy search through SearchSecurities. With two or more blocks, codes are paired with
 * markets by position, and entries are checked against a search only when the response's version
 * is newer than the caller's. Each successful parse clears and refills the shared Securities list.
 */
using App.Text;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    /// <summary>
    /// 自选股时间戳
    /// </summary>
    public class SelfStockStamp
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private SelfStockQueryResult sourceQueryResult;
        /// <summary>
        /// Keeps the construction time until a parse sets it.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private DateTime updateTime = DateTime.Now;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private string version;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private string returnCount;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private string errorCode;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private string errorMessage;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private List<Security> securities = new List<Security>();
        /// <summary>
        /// 查询到的数据的存储结果
        /// </summary>
        public SelfStockQueryResult SourceQueryResult { get => sourceQueryResult; set => sourceQueryResult = value; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime UpdateTime { get => updateTime; set => updateTime = value; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get => version; set => version = value; }
        /// <summary>
        /// 服务端返回的股票总数
        /// </summary>
        public string ReturnCount { get => returnCount; set => returnCount = value; }
        /// <summary>
        /// 错误代码
        /// </summary>
        public string ErrorCode { get => errorCode; set => errorCode = value; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get => errorMessage; set => errorMessage = value; }
        /// <summary>
        /// 证券列表
        /// </summary>
        public List<Security> Securities { get => securities; set => securities = value; }
        public long VersionNumber
        {
            get
            {
                // Falls back to -1 when Version is null or not numeric, so "abc" gives -1 and "12"
                // gives 12.
                long verNum = -1;
                if (long.TryParse(this.Version, out verNum))
                {
                    return verNum;
                }
                return -1;
            }
        }
        public async Task<List<Security>> ParseSecurities(SelfStockQueryResult selfStockQueryResult, long currentVersion = 0)
        {
            // Only Version is reset here; SourceQueryResult and Securities keep whatever an
            // earlier parse left.
            if (selfStockQueryResult.Data == null || selfStockQueryResult.Data.Selfstock == null)
            {
                this.Version = StringTable.CachedString899();
                return new List<Security>();
            }
            // Stored before the status check, so a failed response is still recorded.
            this.SourceQueryResult = selfStockQueryResult;
            // A nonzero status returns an empty list and leaves the error fields, Version and
            // Securities unchanged.
            if (selfStockQueryResult.StatusCode != 0)
            {
                return new List<Security>();
            }
            this.ErrorCode = selfStockQueryResult.StatusCode.ToString();
            this.ErrorMessage = selfStockQueryResult.StatusMsg;
            this.ReturnCount = selfStockQueryResult.Data.Count.ToString();
            // Must be set before VersionNumber is read further down.
            this.Version = selfStockQueryResult.Data.version.ToString();
            this.UpdateTime = DateTime.Now;
            string modifyTime = selfStockQueryResult.Data.ModifyTime;
            // The server's ModifyTime replaces the local time only when it matches the format
            // exactly; otherwise UpdateTime stays at the parse time.
            if (!string.IsNullOrEmpty(modifyTime) && DateTime.TryParseExact(modifyTime, StringTable.CachedString923(), CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dateTime))
            {
                this.UpdateTime = dateTime;
            }
            // For example, "600000|000001,1|0" yields two blocks: codes, then markets.
            string[] blockList = selfStockQueryResult.Data.Selfstock.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (blockList.Length == 0)
            {
                return new List<Security>();
            }
            // Empty segments are dropped, so "a||b" gives two codes.
            List<string> codelist = blockList[0].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            bool fuzzyData = false;
            // A single block of codes is resolved entirely by the search. The list returned is
            // this.Securities itself, so callers share it with this object.
            if (blockList.Length == 1 && codelist.Count != 0)
            {
                fuzzyData = true;
                this.Securities.Clear();
                List<Security> securities;
                securities = await this.SearchSecurities(codelist);
                this.Securities.AddRange(securities);
                return this.Securities;
            }
            // Reached when the single block held no codes.
            if (blockList.Length < 2)
            {
                return new List<Security>();
            }
            // Empty entries are kept rather than removed, so each market stays at its index. A
            // blank slot becomes BadMarket.
            List<Market> all_markets = blockList[1].Split(new[] { '|' }).Select(e => string.IsNullOrWhiteSpace(e) ? Market.BadMarket : Market.Parse(e)).ToList();
            this.Securities.Clear();
            List<Security> fullListedSecurities = null;
            // Searches only when the response is newer. For example, Version "5" with
            // currentVersion 3 searches, but currentVersion 5 does not. A Version of -1 never
            // searches against the default of 0.
            if (!fuzzyData && VersionNumber > currentVersion)
            {
                fullListedSecurities = await this.SearchSecurities(codelist.ConvertAll(e => e.ToString()));
            }
            for (int index = 0; index < codelist.Count; index++)
            {
                // A code beyond the end of the market list gets a market cast from an empty
                // string.
                Security stock = Security.FromString(index < all_markets.Count ? all_markets[index] : (Market)string.Empty, codelist[index]);
                if (fullListedSecurities != null && fullListedSecurities.Count > 0)
                {
                    // IndexOf relies on Security equality; when that finds nothing, the lookup
                    // falls back to matching Code alone.
                    if (fullListedSecurities.IndexOf(stock) < 0)
                    {
                        var newsecurity = fullListedSecurities.FirstOrDefault(e => e.Code == stock.Code);
                        if (!Security.IsNullOrBad(newsecurity))
                        {
                            this.Securities.Add(newsecurity);
                        }
                        else
                        {
                            // Marked because the search had no usable security with this code.
                            stock.isUnsurpport = true;
                            this.Securities.Add(stock);
                        }
                        continue;
                    }
                }
                // Added as parsed when no search ran, when the search returned nothing, or when
                // the search already contains an equal security.
                this.Securities.Add(stock);
            }
            return this.Securities;
        }

        private async Task<List<Security>> SearchSecurities(IEnumerable<string> codes)
        {
            // Sends all codes in one fuzzy request and wraps the reply for parsing.
            DataResponseV2 response = await DataCenter.Current.RequestFuzzySecurityV2(codes, StringTable.Text64(), null);
            SearchLikeSecurityReplyData replyData = new SearchLikeSecurityReplyData(response);
            // Bad entries are filtered out only from a non-empty list; an empty list is returned
            // as it is.
            if (replyData.securities.Count > 0)
            {
                List<Security> securities = replyData.securities.Where(e => !Security.IsNullOrBad(e)).ToList();
                return securities;
            }
            return replyData.securities;
        }

        public override string ToString()
        {
            // Joins the string form of each security with the table separator.
            return string.Join(StringTable.Text345(), this.Securities.Select(e => e));
        }
    }
}
