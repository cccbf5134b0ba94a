using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 十档行情拖曳回调
    /// </summary>
    public interface IBidAskSignDragMoveAble : IDragMoveAble
    {
        /// <summary>
        /// Order-book data carried along while dragging.
        /// </summary>
        TradeHandicapData HandicapData { get; set; }
    }
}
