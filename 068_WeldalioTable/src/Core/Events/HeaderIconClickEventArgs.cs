/*
 * Carries the details of a click on a column header icon: the owning column, the clicked icon's
 * configuration and the click point, plus a settable Handled flag. Handlers can set Handled to
 * stop later logic from acting on the same click. IconId reads through Icon and falls back to an
 * empty string when Icon is null.
 */
using System;
using System.Windows;
using Weldalio.Table.Core.ViewModels;

namespace Weldalio.Table.Core.Events
{
    /// <summary>
    /// 表头图标点击事件参数
    /// </summary>
    public class HeaderIconClickEventArgs : EventArgs
    {
        /// <summary>
        /// 所属列视图模型
        /// </summary>
        public ColumnViewModel? Column { get; set; }

        /// <summary>
        /// 被点击的图标配置
        /// </summary>
        public HeaderIconConfiguration? Icon { get; set; }

        /// <summary>
        /// 便捷属性：图标ID
        /// </summary>
        public string IconId => Icon?.IconId ?? string.Empty;

        /// <summary>
        /// 点击位置（相对于图标）
        /// </summary>
        public Point ClickPosition { get; set; }

        /// <summary>
        /// 已处理标记，避免冒泡后续逻辑重复触发
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Leaves Column and Icon null until assigned, so IconId yields an empty string.
        /// </summary>
        public HeaderIconClickEventArgs()
        {
        }

        public HeaderIconClickEventArgs(ColumnViewModel column, HeaderIconConfiguration icon, Point clickPosition)
        {
            Column = column;
            Icon = icon;
            ClickPosition = clickPosition;
        }

        public override string ToString()
        {
            // A null Column or Header renders as Column='' because interpolation turns null into
            // empty text.
            return $"HeaderIconClick: Column='{Column?.Header}' Icon='{IconId}' Position={ClickPosition} Handled={Handled}";
        }
    }
}
