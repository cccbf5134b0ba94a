/*
 * Describes the shapes of three kinds of news responses as plain property bags with no behavior,
 * so a JSON deserializer can fill them and callers read the result. Each response wraps its items
 * differently: research items arrive in a string-keyed dictionary, currency items in a flat list
 * beside a total, and normal news in a paging object that holds a list. Research items nest a
 * second object of extra fields, and currency items nest lists of stock and tag records. Nearly
 * every scalar, including counts, pages and times, is a string, so callers parse values themselves
 * and must expect null when a key is absent.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Product.B2B
{
    /// <summary>
    /// Envelope whose status fields are named status_code and status_msg, unlike the code and msg
    /// of the other two envelopes, so one shared status check cannot read both shapes through the
    /// same property name.
    /// </summary>
    public class ResearchNewsResponse
    {
        public string status_code { get; set; }
        public string status_msg { get; set; }
        /// <summary>
        /// Items are keyed rather than listed, and Dictionary enumeration order is not a reliable
        /// ordering, so a caller needing a sequence must sort, for example by ctime or seq.
        /// </summary>
        public Dictionary<string, ResearchNewsItem> data { get; set; }
    }
    /// <summary>
    /// Envelope for a flat list of currency news items.
    /// </summary>
    public class CurrencyNewsResponse
    {
        public string code { get; set; }

        public string msg { get; set; }

        /// <summary>
        /// Held as a string; compare it with data.Count only after parsing, since int.Parse throws
        /// on a null or non-numeric value.
        /// </summary>
        public string total { get; set; }

        public List<CurrencyNewsItem>data { get; set; }
    }

    /// <summary>
    /// Envelope whose items sit one level deeper, under data.pageItems.
    /// </summary>
    public class NormalNewsResponse
    {

        public string code { get; set; }

        public string msg { get; set; }

        public string time { get; set; }

        public NormalNewsData data { get; set; }

        /// <summary>
        /// The only boolean in these types; every other flag-like value in the file is a string.
        /// </summary>
        public bool classify { get; set; }
    }
    /// <summary>
    /// Paging state for one page of normal news; total, pages, nextPage and currentPage are all
    /// strings, so a loop that fetches further pages must parse them, e.g. currentPage "2" with
    /// pages "5" leaves three pages to fetch.
    /// </summary>
    public class NormalNewsData
    {
        public string columnName { get; set; }

        public string total { get; set; }

        public string pages { get; set; }

        public string nextPage { get; set; }

        public string stock { get; set; }

        public string currentPage { get; set; }

        public List<MiddleServerNewsItem> pageItems { get; set; }
    }
        /// <summary>
        /// One entry of a normal news page.
        /// </summary>
        public class MiddleServerNewsItem
        {
            public string copyright { get; set; }

            public string seq { get; set; }

            public string title { get; set; }

            public string ctime { get; set; }

            public string rtime { get; set; }

            public string hot { get; set; }

            public string source { get; set; }

            public string bq { get; set; }

            public string stocks { get; set; }

            public string nature { get; set; }

            public string import { get; set; }

            /// <summary>
            /// One of the few multi-valued fields here, held as a list of strings.
            /// </summary>
            public List<string> type { get; set; }

            public string isload { get; set; }

            public string isad { get; set; }

            public string url { get; set; }

            public string digest { get; set; }
        }



    /// <summary>
    /// One currency news item with its linked stocks and tags as nested records.
    /// </summary>
    public class CurrencyNewsItem
    {
        public string time { get; set; }

        public string itemId { get; set; }

        public string type { get; set; }

        public string title { get; set; }

        public string isAbstract { get; set; }

        public List<string> contentUrl { get; set; }

        public string detailUrl { get; set; }

        public List<string> sourceUrls { get; set; }

        public string source { get; set; }

        /// <summary>
        /// Either list may be null when its key is missing, so iterate only after a null check.
        /// </summary>
        public List<MiddleServerStockInfo> stockInfo { get; set; }

        public List<MiddleServerTagInfo> tagInfo { get; set; }

        public string copyright { get; set; }

        public string isImport { get; set; }

        public List<string> picUrl { get; set; }

        public string avatar { get; set; }

        public string rtime { get; set; }

        public string nature { get; set; }

        public List<string> field { get; set; }

        public List<string> concept { get; set; }

        public string lbstags { get; set; }

        public string classes { get; set; }
    }

    /// <summary>
    /// A stock reference inside a currency news item.
    /// </summary>
    public class MiddleServerStockInfo
    {
        public string stockName { get; set; }

        public string stockCode { get; set; }

        public string stockMarket { get; set; }
    }

    public class MiddleServerTagInfo
    {
        /// <summary>
        /// Score arrives as a string; parse it before ranking or sorting tags.
        /// </summary>
        public string score { get; set; }

        public string name { get; set; }

        public string type { get; set; }

        public string seq { get; set; }

    }

    /// <summary>
    /// One research item; its append property carries a further object of extra fields.
    /// </summary>
    public class ResearchNewsItem
    {
        public string seq { get; set; }

        public string guid { get; set; }

        public string nosumm { get; set; }

        public string mkcontent { get; set; }
        public string url { get; set; }

        public string xmlsource { get; set; }

        public string title { get; set; }

        public string ctime { get; set; }

        public string bq { get; set; }

        public string obq { get; set; }

        public string source { get; set; }

        public string author { get; set; }

        public string content { get; set; }

        public string rtime { get; set; }

        public string belongdomain { get; set; }

        public string stocks { get; set; }

        public string isvalid { get; set; }

        public string istop { get; set; }

        public string sourceurl { get; set; }

        public string essence { get; set; }

        public string nature { get; set; }

        public string import { get; set; }

        /// <summary>
        /// Nested object; check it for null before reading its members.
        /// </summary>
        public MiddleServerAppendNewsItem append { get; set; }

        /// <summary>
        /// The same key name also appears inside append, and the two hold separate values.
        /// </summary>
        public string taginfo { get; set; }


    }

    /// <summary>
    /// Extra fields nested under ResearchNewsItem.append.
    /// </summary>
    public class MiddleServerAppendNewsItem
    {
        public string taginfo { get; set; }

        public string indexTime { get; set; }

        public string ptime { get; set; }

        public List<string> usCodes { get; set; }

        public List<string> hkcode { get; set; }

        public List<string> ukCodes { get; set; }

        public string crawlTime { get; set; }

        public string stock_corr_lvl { get; set; }

        /// <summary>
        /// Maps string keys to string values; use TryGetValue for lookups, since a key may be
        /// absent and the map itself may be null.
        /// </summary>
        public Dictionary<string,string> markTypeMap { get; set; }

        public string nature { get; set; }

        public string uid { get; set; }

        public string gid { get; set; }

        public List<string> snuscodes { get; set; }

        public List<string> snhkcodes { get; set; }

        public string hkField { get; set; }

        public string usField { get; set; }

        public string eventCodes { get; set; }

        public List<string> thirdFieldCodes { get; set; }

        public string inputFrom { get; set; }

        public string userId { get; set; }

        public string muserName { get; set; }

        public string uname { get; set; }

        public string modifierid { get; set; }

        public string modifiername { get; set; }

        public string copyright { get; set; }

        public List<string> pic { get; set; }

        public string outfit { get; set; }

        public string orgname_pub { get; set; }

        public string authid { get; set; }

        public string auth { get; set; }

        public string level { get; set; }

        public string trend { get; set; }

        public string priceTop { get; set; }

        public string priceLow { get; set; }

        public string rtype { get; set; }

        public string declaredate { get; set; }

        public string rclass { get; set; }

        public string cgroup { get; set; }

        /// <summary>
        /// Separate from uid above; the two properties differ only in case.
        /// </summary>
        public string UID { get; set; }

        public string cat_id { get; set; }

        public string report_type { get; set; }

        public string organize_id { get; set; }

        public string thscode { get; set; }

        public string industry { get; set; }

        public string ext { get; set; }

        public string attsize { get; set; }

        public string pages { get; set; }

        public string pubtime { get; set; }

        public string ctime { get; set; }

        public string score { get; set; }

        public string mixsocre { get; set; }
    }
}
