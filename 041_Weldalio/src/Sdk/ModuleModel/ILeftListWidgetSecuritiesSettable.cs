using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 左边股票列表的更新联动模块
    /// 方便ETF列表在动态是控制这二个的值，来达到除去自己的目的
    /// 由于现在没有需求，就暂时留着做以后的扩展吧。
    /// </summary>
    public interface ILeftListWidgetSecuritiesSettable
    {
        /// <summary>
        /// Raised when securities are added to attention.
        /// </summary>
        event SecuritiesAddOrDeleteDelegate OnAddSecuritiesAttention;
        /// <summary>
        /// Whether the add-attention control is shown.
        /// </summary>
        bool IsShowAddAttention { get; set; }
    }
}
