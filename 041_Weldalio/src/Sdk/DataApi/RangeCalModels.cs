using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Core;

namespace Weldalio.Sdk.DataApi
{
    // The range calculator's request and reply as CalculatorApi and 002's CandleBlockHandler use them; the names on the wire follow the reply models (cal_result, data_list, status_code).

    /// <summary>
    /// A range calculation over a block's members: the request id, the time range, the fields and the members.
    /// </summary>
    public class RangeRequestModel
    {
        public RangeRequestModel(string requestId, RangeModel range)
        {
            RequestId = requestId;
            Range = range;
        }

        [JsonPropertyName("request_id")]
        public string RequestId { get; }

        [JsonPropertyName("range")]
        public RangeModel Range { get; }

        [JsonPropertyName("fields")]
        public List<string> Fields { get; set; }

        [JsonPropertyName("code_list")]
        public List<SecurityItemModel> CodeList { get; set; }
    }

    /// <summary>
    /// One member of the block asked for, as the quote requests name a security (old market id or new market, code).
    /// </summary>
    public class SecurityItemModel
    {
        public SecurityItemModel(Security security)
        {
            Market = security.Market.OldIdOrNewMarket;
            Code = security.Code.ToString();
        }

        [JsonPropertyName("market")]
        public string Market { get; }

        [JsonPropertyName("code")]
        public string Code { get; }
    }

    /// <summary>
    /// The reply: its data hold the calculated rows (<see cref="ApiData.CalResult"/>).
    /// </summary>
    public class RangeResponseModel
    {
        [JsonPropertyName("data")]
        public ApiData Data { get; set; } = new ApiData();
    }

    /// <summary>
    /// The bar length of a range (sent by name).
    /// </summary>
    public enum RangeType
    {
        day_1,
        min_1,
    }

    /// <summary>
    /// An entry of the reply's summary (cal_summary). No caller reads one, so no member is written.
    /// </summary>
    public class FieldValueModel
    {
    }
}
