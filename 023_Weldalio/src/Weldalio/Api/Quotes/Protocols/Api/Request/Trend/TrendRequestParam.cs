/*
 * Holds trend request models in two lists: RequstModels for those to send and UnRequstModels for
 * those set aside. Both lists start empty, so callers can Add without a null check.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend
{
    /// <summary>
    /// 趋势数据请求参数
    /// </summary>
    public class TrendRequestParam : ITrendRequestParam
    {
        /// <summary>
        /// 请求的模型
        /// </summary>
        public IList<ITrendMarketModel> RequstModels
        {
            get;
            set;
        } = new List<ITrendMarketModel>();

        /// <summary>
        /// 不支持的数据
        /// </summary>
        public IList<ITrendMarketModel> UnRequstModels { get; set; } = new List<ITrendMarketModel>();
    }
}
