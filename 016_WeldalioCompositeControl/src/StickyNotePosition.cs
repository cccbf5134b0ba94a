using System.Windows;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 出现位置
    /// </summary>
    public enum StickyNotePosition
    {
        /// <summary>
        /// 名称右上角
        /// </summary>
        SecurityNameRightTop,
        /// <summary>
        /// 名称右上角（窗口非置顶）
        /// </summary>
        SecurityNameRightNotTop,
        /// <summary>
        /// 名称左侧
        /// </summary>
        SecurityNameLeft,
        /// <summary>
        /// 与行情条名称左下角对齐
        /// </summary>
        SecurityNameLeftTop,
        /// <summary>
        /// 名称正下方
        /// </summary>
        SecurityNameBottom,
        /// <summary>
        /// 名称正上方
        /// </summary>
        SecurtiyNameTop,
    }
}
