/*
 * Carries the parameters of a stock data request: which market, block or codes to query, which
 * keys to return, how to sort the result and which codes to exclude.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Core.DataModel.Wencai.Stocks
{
    public class SelfHeaderRequest
    {
        public string Id { get; set; }
        public string Market { get; set; }
        public string BlockId { get; set; }
        /// <summary>
        /// The sequence properties are plain IEnumerable, so they may be lazy; nothing here copies
        /// them or checks them for null.
        /// </summary>
        public IEnumerable<string> CodeList { get; set; }
        public IEnumerable<string> QueryKey { get; set; }
        public IEnumerable<int> KeyIndex { get; set; }
        public IEnumerable<string> TimeStamp { get; set; }
        public int SortId { get; set; }
        public int SortBegin { get; set; }
        public int SortCount { get; set; }
        public int SortOrder { get; set; }
        public int NeedMarket { get; set; }
        public IEnumerable<string> ExcludeCodes { get; set; }
    }
}
