/*
 * Holds two settable lists of stock-watch subscription models, RequstModels and UnRequstModels.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Core.Interfaces.Interface.Param
{
    public interface IStockWatchSubscribeParam
    {
        /// <summary>
        /// 需要请求的参数
        /// </summary>
        IList<IStockWatchMarketSubscribeModel> RequstModels { get; set; }
        /// <summary>
        /// Counterpart list to RequstModels, with the same element type.
        /// </summary>
        IList<IStockWatchMarketSubscribeModel> UnRequstModels { get; set; }
    }
}
