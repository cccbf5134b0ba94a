using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Kinds of state change that the drawline controls raise.
    /// </summary>
    public enum DrawlineControlStateType
    {
        /// <summary>
        /// 按鈕顯示狀態改變
        /// Button display status change
        /// </summary>
        ButtonDisplayChanged,

        /// <summary>
        /// 選擇狀態改變
        /// </summary>
        SelectedChanged,

        /// <summary>
        /// 畫線編輯功能面板狀態改變
        /// Drawline editing function panel status changed
        /// </summary>
        DrawlineVisibleChanged,

        // 063's measuring tool syncs its button's checked state so (an alias: the bars check the named button).
        Measure = SelectedChanged,
    }
}
