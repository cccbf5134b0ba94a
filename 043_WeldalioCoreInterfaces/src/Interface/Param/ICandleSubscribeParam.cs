/*
 * Holds two lists of candle subscription models, RequstModels and UnRequstModels.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Param
{
    public interface ICandleSubscribeParam
    {
        /// <summary>
        /// 需要请求的参数
        /// </summary>
        IList<ICandleMarketSubscribeModel> RequstModels { get; set; }

        /// <summary>
        /// Counterpart list to RequstModels, with the same element type.
        /// </summary>
        IList<ICandleMarketSubscribeModel> UnRequstModels { get; set; }
    }
}
