using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;

namespace Weldalio.Core.Interfaces.Interface.Distractor
{
    /// <summary>
    /// K棒類市場搜尋
    /// - 使用GetRequestParam(IList<ICandleMarketModel>)，進行 IList<ICandleMarketModel>排序.
    /// - 使用GetDataAsync(IList<ICandleMarketModel>)，從 IList<ICandleMarketModel> 搜尋市場數據.
    /// - 使用IsEnable屬性用於啟動或停止使用ICandleMarketReplyData.
    /// </summary>
    public interface ICandelMarketRequestDistractor : IDataDistractor
    {
        /// <summary>
        /// Switches this candle handler on or off; the interface only carries the flag, so honoring
        /// it is up to the implementation and its callers.
        /// </summary>
        bool IsEnable { get; set; }

        /// <summary>
        /// 請求飲子.
        /// 此方法可以實現將訂閱列表中的數據進行排序以獲得更高效的搜索參數。
        /// </summary>
        /// <param name="dataModelList"> 獲取模型 </param>
        /// <returns></returns>
        IList<ICandleRequestParam> GetRequestParam(IList<ICandleMarketModel> dataModelList);

        /// <summary>
        /// 取得訂閱項目列表中得每月季資料.
        /// 如果訂閱的列表存在簡繁轉換錯誤,則建議 此異步處理 以引發。
        /// </summary>
        /// <param name="dataCenter"> 數據中心 </param>
        /// <param name="dataModelList"> 獲取模型 </param>
        /// <returns></returns>
        /// <exception cref="ReplyUnknowDataEx"> 資料不存在 </exception>
        Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ICandleMarketModel> dataModelList);

        /// <summary>
        /// 取得呼叫端使用的解析器.
        /// </summary>
        ICandleParser ParserOperation { get; set; }
    }
}
