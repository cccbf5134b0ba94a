using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Interface.Param
{
    /// <summary>
    /// 基金業務資料請求飲子
    /// </summary>
    public interface ITickSubscribeParam
    {
        /// <summary>
        /// 請求-飲子
        /// </summary>
        IList<ITickMarketSubscribeModel> RequstModels { get; set; }

        /// <summary>
        /// 不請求-飲子
        /// </summary>
        IList<ITickMarketSubscribeModel> UnRequstModels { get; set; }
    }
}
