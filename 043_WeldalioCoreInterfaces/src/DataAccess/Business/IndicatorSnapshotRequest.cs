using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// 指标快照请求参数
    /// </summary>
    public class IndicatorSnapshotRequest: IQueryIndicatorSpecificParameters
    {
        /// <summary>
        /// 所属股票
        /// 
        /// 数值==1:空, 2:sh , 3:sz, 7:fund, 8:forex, 9:futures, 10:us
        /// </summary>
        [JsonPropertyName("symbol")]
        public List<SymbolItem> Symbol { get; set; }

        /// <summary>
        /// 指标列表
        /// </summary>
        [JsonPropertyName("indicator")]
        public List<IndicatorItem> Indicator { get; set; }

        /// <summary>
        /// 排序指数
        /// </summary>
        [JsonPropertyName("sort")]
        public List<SortItem> Sort { get; set; }

        /// <summary>
        /// 分页信息
        /// </summary>
        [JsonPropertyName("page")]
        public PageInfo Page { get; set; }
    }
}
