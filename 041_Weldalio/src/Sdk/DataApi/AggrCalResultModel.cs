/*
 * JSON shapes for the range-calculation service. ApiData pairs an aggregate summary list with a
 * table in which CalItemList names the columns and each DataList row is an object array.
 * RangeModel holds a start and end in milliseconds and a period type, which
 * JsonStringEnumConverter writes as the enum name. Each list starts empty, so a key missing from
 * the JSON leaves an empty list, not null.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.DataApi
{
    public class AggrCalResultModel
    {
        [JsonPropertyName("cal_summary")]
        public List<FieldValueModel> FieldValues { get; set; } = new List<FieldValueModel>();
    }

    public class CalResultModel
    {
        [JsonPropertyName("cal_item_list")]
        public List<string> CalItemList { get; set; } = new List<string>();
        [JsonPropertyName("data_list")]
        public List<object[]> DataList { get; set; } = new List<object[]>();
    }

    public class ApiData
    {
        [JsonPropertyName("aggr_cal_result")]
        public AggrCalResultModel AggrCalResult { get; set; } = new AggrCalResultModel();

        [JsonPropertyName("cal_result")]
        public CalResultModel CalResult { get; set; } = new CalResultModel();
    }
	
	public class RangeModel
    {
        /// <summary>
        /// 开始时间 毫秒
        /// </summary>
        [JsonPropertyName("start")]
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间 毫秒
        /// </summary>
        [JsonPropertyName("end")]
        public long EndTime { get; set; }

        /// <summary>
        /// 区间类型
        /// </summary>
        [JsonPropertyName("type")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RangeType Type { get; set; }
    }
}
