/*
 * Metadata for one field of a Telsatix reply; the parser stores it under DataId and uses its
 * position in the list to label row values. Markets carries per-market value type, unit and
 * timestamp details, and GetWencaiMetaDataInfo picks one of them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix
{
    public class TelsatixMetaData : ITelsatixMetaData
    {
        /// <summary>
        /// 数据报告期
        /// </summary>
        [JsonPropertyName("data_id")]
        public string DataId { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonPropertyName("status")]
        public string Status { get; set; }

        /// <summary>
        /// 市场元数据信息
        /// </summary>
        [JsonPropertyName("markets")]
        public List<TelsatixMarketMetaDataInfo> Markets { get; set; }

        #region Implementation of ITelsatixMetaData

        /// <summary>
        /// 获取问财的字段元数据信息
        /// </summary>
        /// <param name="market">市场</param>
        /// <returns>如果没有返回null</returns>
        public IWencaiMetaDataInfo GetWencaiMetaDataInfo(Market market)
        {
            // A null or bad market falls back to the first entry; otherwise the first entry whose
            // Market equals the market's OldIdOrNewMarket is returned. Both paths give null when
            // Markets is null, empty or has no match.
            return Market.IsNullOrBad(market) || market.IsBad ? Markets?.FirstOrDefault() : Markets?.FirstOrDefault(g => g.Market == market.OldIdOrNewMarket);
        }

        #endregion
    }
}
