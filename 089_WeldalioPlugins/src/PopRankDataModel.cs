/*
 * Models the JSON responses of the popularity ranking endpoints for System.Text.Json, using the
 * property names shown. The single-stock response carries its payload in Data.RankInfo, and the
 * all-stock response in Data.RankTop. Both responses carry status_code and status_msg at the top
 * level.
 */
#region

using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using System.Text.Json.Serialization;

#endregion

namespace Weldalio.Plugins
{
    /// <summary>
    /// 单个股票当日排名详情
    /// </summary>
    public class StockRankData
    {
        /// <summary>
        /// PopularRankingData treats 0 as success and reports any other code as an error.
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        /// <summary>
        /// 维表接口响应数据
        /// </summary>
        [JsonPropertyName("data")]
        public RankInfoData Data { get; set; }
    }

    /// <summary>
    /// 单个股票当日排名详情
    /// </summary>
    public class RankInfoData
    {
        /// <summary>
        /// 单个股票当日排名详情
        /// </summary>
        [JsonPropertyName("rank_info")]
        public RankInfoDataItem RankInfo { get; set; }
    }

    /// <summary>
    /// 单个股票当日排名详情
    /// </summary>
    public class RankInfoDataItem
    {
        /// <summary>
        /// 单个股票当日排名详情
        /// </summary>
        [JsonPropertyName("rank")]
        public int Rank { get; set; }

        /// <summary>
        /// 单个股票当日排名详情
        /// </summary>
        [JsonPropertyName("rank_amount")]
        public int RankAmount { get; set; }

        /// <summary>
        /// 单个股票当日排名详情
        /// </summary>
        [JsonPropertyName("rank_change")]
        public int RankChange { get; set; }

    }

    /// <summary>
    /// 全部股票当日排名详情
    /// </summary>
    public class AllStockRankData
    {
        /// <summary>
        /// Zero means success to PopularRankingData; any other value is logged with its code.
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        /// <summary>
        /// 维表接口响应数据
        /// </summary>
        [JsonPropertyName("data")]
        public AllRankInfoData Data { get; set; }
    }

    public class AllRankInfoData
    {
        /// <summary>
        /// 全部股票前十名
        /// </summary>
        [JsonPropertyName("rank_top")]
        public List<AllRankInfoDataItem> RankTop { get; set; }
    }

    public class AllRankInfoDataItem
    {
        /// <summary>
        /// Rank position of this entry in the returned list.
        /// </summary>
        [JsonPropertyName("rank")]
        public int Rank { get; set; }
        /// <summary>
        /// Nullable, so a missing or null rank_change stays null instead of becoming 0.
        /// </summary>
        [JsonPropertyName("rank_change")]
        public int? RankChange { get; set; }
        [JsonPropertyName("market")]
        public string Market { get; set; }
        [JsonPropertyName("code")]
        public string Code { get; set; }
    }
}
