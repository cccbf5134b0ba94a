/*
 * The data part of a Telsatix reply: field metadata, per-security value rows and a total. The
 * parser reads each row's Values in MetaData order and copies Total into the reply count.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix
{
    public class TelsatixDataCollection
    {
        /// <summary>
        /// 元数据
        /// </summary>
        [JsonPropertyName("meta_data")]
        public List<TelsatixMetaData> MetaData { get; set; }

        /// <summary>
        /// Code列表和相应的值列表
        /// </summary>
        [JsonPropertyName("code_values")]
        public List<TelsatixCodeValue> CodeValues { get; set; }

        /// <summary>
        /// 数据量
        /// </summary>
        [JsonPropertyName("total")]
        public int Total { get; set; }
    }
}
