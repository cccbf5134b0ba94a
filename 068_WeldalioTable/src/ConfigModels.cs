
namespace Weldalio.Table
{
    /// <summary>
    /// Interaction switches for the table; every flag defaults to off except IsShowTrendWindow, so
    /// a new instance enables no scrolling tricks, dragging or header clicks.
    /// </summary>
    public class InteractionConfigModel
    {
        /// <summary>
        /// 滚动到底部是否碰撞整个页面
        /// </summary>
        public bool ScrollWholePage { get; set; } = false;

        /// <summary>
        /// 是否允许循环滚动
        /// 支持上下 左右
        /// </summary>
        public bool ScrollLoop { get; set; } = false;

        /// <summary>
        /// 启动行拖拽功能
        /// </summary>
        public bool EnableDragRow { get; set; } = false;

        /// <summary>
        /// 启动列拖拽功能
        /// </summary>
        public bool EnableDragColumn { get; set; } = false;

        public bool IsCanClickHeader { get; set; } = false;

        public bool IsNeedSetFocus { get; set; } = false;
        /// <summary>
        /// 是否使用默认的获取焦点模式
        /// </summary>
        public bool IsDefaultGetFocus { get; set; } = false;
        /// <summary>
        /// 是否显示统计信息窗口
        /// </summary>
        public bool IsShowTrendWindow { get; set; } = true;
    }

    /// <summary>
    /// Visual settings; a header and partial rows show by default.
    /// </summary>
    public class StyleConfigModel
    {
        /// <summary>
        /// 是否存在表头
        /// </summary>
        public bool ShowHeader { get; set; } = true;
        /// <summary>
        /// 是否显示部分行
        /// </summary>
        public bool ShowPartialRow { get; set; } = true;

        /// <summary>
        /// How the rows are laid out (see <see cref="RowRulesType"/>).
        /// </summary>
        public RowRulesType RowRules { get; set; } = RowRulesType.Normal;
        /// <summary>
        /// Defaults to 0, which is not a usable font size, so a value must be set before it is
        /// applied.
        /// </summary>
        public double FontSize { get; set; } = 0;
        public int TableDisplayStyle { get; set; } = 0;
        public bool IsHScrollBarShow { get; set; } = false;
        /// <summary>
        /// Defaults to 0, so no columns are frozen unless set.
        /// </summary>
        public int FrozenColumnCount { get; set; } = 0;
        public bool ShowGridLines { get; set; } = false;
        public bool IsCompact { get; set; } = false;

        /// <summary>
        /// Whether a click on a header sorts by its column (every style but Default does).
        /// </summary>
        public SortHeaderStyle SortHeaderStyle { get; set; } = SortHeaderStyle.Default;

        /// <summary>
        /// The table's outer border, 1 as the control draws it.
        /// </summary>
        public double BorderThickness { get; set; } = 1;

        /// <summary>
        /// The rows' background key; null keeps the view's own.
        /// </summary>
        public string BackgroundBrushKey { get; set; }

        public string HeaderBackgroundBrushKey { get; set; }
    }

    internal class TableConfigModel
    {
        /// <summary>
        /// Zero-based index of the first row shown, starting at the top.
        /// </summary>
        public int RowBeginIndex { get; set; } = 0;
    }
}
