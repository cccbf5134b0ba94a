using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Interface.Param
{
    /// <summary>
    /// 基金業務資料請求飲子
    /// </summary>
    public interface ICandleRequestParam
    {
        /// <summary>
        /// 請求-飲子
        /// </summary>
        IList<ICandleMarketModel> RequstModels { get; set; }

        /// <summary>
        /// 不請求-飲子
        /// </summary>
        IList<ICandleMarketModel> UnRequstModels { get; set; }
    }
}
