/*
 * One row of a Telsatix reply: a market and code that name a security, and its values, which the
 * parser pairs with the metadata list by position.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix
{
    public class TelsatixCodeValue
    {
        /// <summary>
        /// 市场
        /// </summary>
        [JsonPropertyName("market")]
        public string Market { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        [JsonPropertyName("code")]
        public string Code { get; set; }

        /// <summary>
        /// 每个字段的值
        /// </summary>
        [JsonPropertyName("values")]
        public List<object> Values { get; set; }
    }
}
