/*
 * Per-market details of one field, deserialised from JSON. TelsatixMetaData.GetWencaiMetaDataInfo
 * returns one of these by matching Market against the requested market's OldIdOrNewMarket.
 * Timestamp is kept as a string and, per its comment, is filled only for time-series values.
 */
using System.Text.Json.Serialization;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix
{
    public class TelsatixMarketMetaDataInfo : IWencaiMetaDataInfo
    {
        /// <summary>
        /// 市场名称
        /// </summary>
        [JsonPropertyName("market")]
        public string Market { get; set; }
        /// <summary>
        /// 数据类型，可选值: 截面，时序
        /// </summary>
        [JsonPropertyName("value_type")]
        public string ValueType { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [JsonPropertyName("unit")]
        public string Unit { get; set; }
        /// <summary>
        /// 时间戳（仅当value_type 为时序时有此字段）
        /// </summary>
        [JsonPropertyName("timestamp")]
        public string Timestamp { get; set; }
    }
}
