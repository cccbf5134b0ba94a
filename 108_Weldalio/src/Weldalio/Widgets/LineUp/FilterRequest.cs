/*
 * Request shapes serialized with System.Text.Json. A domain and a stock list are sent together
 * with one condition per header. The JsonPropertyName attributes map each property to a snake_case
 * key.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.LineUp;
using Weldalio.UI;
using Weldalio.Util;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace Weldalio.Widgets.LineUp
{
    public class RequestDataModel
    {
        [System.Text.Json.Serialization.JsonPropertyName("domain")]
        public string Domain { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("stock_list")]
        public List<string> StockList { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("condition_list")]
        public List<ConditionDataModel> ConditionList { get; set; }
    }

    public class ConditionDataModel
    {
        [System.Text.Json.Serialization.JsonPropertyName("header_id")]
        public string HeaderID { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("header_type")]
        public int HeaderType { get; set; } = 1;

        [System.Text.Json.Serialization.JsonPropertyName("header_source")]
        public int HeaderSource { get; set; }

        /// <summary>
        /// When BucketNum is 0 the bucket_num key is left out of the JSON entirely.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("bucket_num")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
        public int BucketNum { get; set; }
    }
}
