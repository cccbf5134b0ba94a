using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;

namespace Weldalio.Core.Interfaces.Interface.Distractor
{
    /// <summary>
    /// 標的狀態市場搜尋
    /// - 使用GetDataAsync(ICodeStatusModel)，從 ICodeStatusModel 搜尋數據.
    /// - 使用IsEnable屬性用於啟動或停止使用．
    /// </summary>
    public interface ICodeStatusRequestDistractor : IDataDistractor
    {
        /// <summary>
        /// Switches this status handler on or off; only the flag is defined here, not what a
        /// disabled handler returns.
        /// </summary>
        bool IsEnable { get; set; }

        /// <summary>
        /// 取得訂閱項目列表中得標的狀態.
        /// 如果訂閱的列表存在簡繁轉換錯誤,則建議 此異步處理 以引發。
        /// </summary>
        /// <param name="dataCenter"> 數據中心 </param>
        /// <param name="dataModel"> 標的狀態模型 </param>
        /// <returns></returns>
        /// <exception cref="ReplyUnknowDataEx"> 資料不存在 </exception>
        Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ICodeStatusModel dataModel);

        /// <summary>
        /// 取得呼叫端使用的解析器.
        /// </summary>
        ICodeStatusParser ParserOperation { get; set; }
    }
}
