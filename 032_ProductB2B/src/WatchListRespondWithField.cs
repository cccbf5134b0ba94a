/*
 * Reply for the watch-list download in the field format. Each stock is an object of string fields
 * for code, market, add price and add time, alongside the list version.
 */
using System.Text.Json.Serialization;

namespace Product.B2B
{
    //专门用于解析String格式的字段
    public class WatchListRespondWithField
    {
        [JsonPropertyName("flag")]
        public int Flag { set; get; }

        [JsonPropertyName("msg")]
        public string Message { set; get; }

        [JsonPropertyName("data")]
        public WatchListRespondData data { set; get; }
    }

    public class WatchListRespondData
    {
        //最新自选股Version版本号
        public long version { set; get; }

        /// <summary>
        /// Unlike WatchListInfo, stocks here are an array of objects, not a single text field.
        /// </summary>
        public WatchListRespondStock[] stocks { set; get; }
    }

    public class WatchListRespondStock
    {
        //自选股代码:
        public string sc { set; get; }
        //自选股所属市场:
        public string mk { set; get; }

        //加自选价格
        public string p { set; get; }

        //添加时间
        public string t { set; get; }
    }
}
