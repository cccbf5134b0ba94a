/*
 * Reply for the watch-list stock download. Stocks arrive as one text field and are parsed into
 * UserSecurity objects on demand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Weldalio.Sdk;

namespace Product.B2B
{
    public class WatchListRespond
    {
        [JsonPropertyName("flag")]
        public int Flag { set; get; }

        [JsonPropertyName("msg")]
        public string Message { set; get; }

        [JsonPropertyName("data")]
        public WatchListInfo StockInfo { set; get; }
    }

    public class WatchListInfo
    {
        [JsonPropertyName("version")]
        public long Version { set; get; }

        [JsonPropertyName("stocks")]
        public string SecuritieTexts { set; get; }

        private List<UserSecurity> _Securities;

        /// <summary>
        /// 用户自选股列表。
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public List<UserSecurity> Securities
        {
            // Caches only a non-empty parse: an empty cached list is parsed again on the next
            // read, and null or empty text returns a fresh empty list without caching it.
            get
            {
                if (_Securities != null && _Securities.Any())
                {
                    return _Securities;
                }

                if (string.IsNullOrEmpty(SecuritieTexts))
                {
                    return new List<UserSecurity>();
                }

                // ProtocolV3Helper.ParseToSecurities parses the raw text.
                _Securities = ProtocolV3Helper.ParseToSecurities(SecuritieTexts);
                return _Securities;
            }
        }
    }
}
