using Weldalio.Sdk;

namespace Weldalio.Interface
{
    /// <summary>
    /// The commands a hotkey can start. HotKeyManager writes one element per global member into the
    /// user's MyHotKey.xml with its descriptor's default key, and reads the user's keys back from it;
    /// the settings screen lists the members in this order. Members that are not global are never
    /// written or matched: they name the key events a control handles itself.
    /// Two members with the same enabled key cancel each other out (no command matches), so the
    /// older grid and draw-line names that the newer ones replaced are not global.
    /// </summary>
    public enum HotkeyEnum
    {
        [HotKeyDescriptor("", KeyTypeEnum.Common, "控件按键", isGlobal: false)]
        IsUserControlKey,
        [HotKeyDescriptor("", KeyTypeEnum.Common, "控件按键", isGlobal: false)]
        UserControlKeyDown,

        [HotKeyDescriptor("Ctrl+Alt+Z", KeyTypeEnum.Common, "老板键", isSystemHotkey: true)]
        Boss,
        [HotKeyDescriptor("Ctrl+Alt+P", KeyTypeEnum.Common, "桌面小窗", isSystemHotkey: true)]
        TbloutIBWindow,
        [HotKeyDescriptor("Ctrl+W", KeyTypeEnum.Common, "关闭窗口")]
        CloseWindow,
        [HotKeyDescriptor("Ctrl+F4", KeyTypeEnum.Common, "关闭页面")]
        ClosePage,
        [HotKeyDescriptor("Esc", KeyTypeEnum.Common, "退出当前操作")]
        EscExcute,
        [HotKeyDescriptor("Ctrl+A", KeyTypeEnum.Common, "全选")]
        SelectAll,
        [HotKeyDescriptor("Ctrl+Enter", KeyTypeEnum.Common, "进入详情")]
        OpenFullScreen,
        [HotKeyDescriptor("Ctrl+Alt+2", KeyTypeEnum.Common, "2x2布局")]
        global_activity_layout_2x2,
        [HotKeyDescriptor("Ctrl+Alt+3", KeyTypeEnum.Common, "3x3布局")]
        global_activity_layout_3x3,
        [HotKeyDescriptor("Ctrl+Alt+4", KeyTypeEnum.Common, "4x4布局")]
        global_activity_layout_4x4,

        [HotKeyDescriptor("Up", KeyTypeEnum.Quote, "列表上移")]
        GridMoveUp,
        [HotKeyDescriptor("Down", KeyTypeEnum.Quote, "列表下移")]
        GridMoveDown,
        [HotKeyDescriptor("Left", KeyTypeEnum.Quote, "列表左移")]
        GridMoveLeft,
        [HotKeyDescriptor("Right", KeyTypeEnum.Quote, "列表右移")]
        GridMoveRight,
        [HotKeyDescriptor("PageUp", KeyTypeEnum.Quote, "列表上翻页")]
        GridPageUp,
        [HotKeyDescriptor("PageDown", KeyTypeEnum.Quote, "列表下翻页")]
        GridPageDown,
        [HotKeyDescriptor("Alt+4", KeyTypeEnum.Quote, "4分屏")]
        GroupBy4,
        [HotKeyDescriptor("Alt+9", KeyTypeEnum.Quote, "9分屏")]
        GroupBy9,
        [HotKeyDescriptor("Alt+6", KeyTypeEnum.Quote, "16分屏")]
        GroupBy16,
        [HotKeyDescriptor("Alt+5", KeyTypeEnum.Quote, "25分屏")]
        GroupBy25,
        [HotKeyDescriptor("Insert", KeyTypeEnum.Quote, "加入自选")]
        InsertFavourites,
        [HotKeyDescriptor("Ctrl+Delete", KeyTypeEnum.Quote, "删除自选")]
        RemoveFavourites,
        [HotKeyDescriptor("Ctrl+Alt+R", KeyTypeEnum.Quote, "所属板块")]
        SecurityCrossWindow,
        [HotKeyDescriptor("Ctrl+Alt+N", KeyTypeEnum.Quote, "备注笔记")]
        TxtNote,
        [HotKeyDescriptor("鼠标滚轮", KeyTypeEnum.Quote, "切换上一只股票", isTextBox: false)]
        StockWheelThree,
        [HotKeyDescriptor("Ctrl+鼠标滚轮", KeyTypeEnum.Quote, "切换下一只股票", isTextBox: false)]
        StockWheelThreeMinus,

        [HotKeyDescriptor("Up", KeyTypeEnum.Quote, "列表上移", isGlobal: false)]
        Quotation_SecurityGrid_Up,
        [HotKeyDescriptor("Down", KeyTypeEnum.Quote, "列表下移", isGlobal: false)]
        Quotation_SecurityGrid_Down,
        [HotKeyDescriptor("Left", KeyTypeEnum.Quote, "列表左移", isGlobal: false)]
        Quotation_SecurityGrid_Left,
        [HotKeyDescriptor("Right", KeyTypeEnum.Quote, "列表右移", isGlobal: false)]
        Quotation_SecurityGrid_Right,
        [HotKeyDescriptor("PageUp", KeyTypeEnum.Quote, "列表上翻页", isGlobal: false)]
        Quotation_SecurityGrid_PageUp,
        [HotKeyDescriptor("PageDown", KeyTypeEnum.Quote, "列表下翻页", isGlobal: false)]
        Quotation_SecurityGrid_PageDown,
        [HotKeyDescriptor("Left", KeyTypeEnum.Quote, "左移", isGlobal: false)]
        Left,
        [HotKeyDescriptor("Right", KeyTypeEnum.Quote, "右移", isGlobal: false)]
        Right,
        [HotKeyDescriptor("Alt+4", KeyTypeEnum.Quote, "4分屏", isGlobal: false)]
        Quote_4SplitMode,
        [HotKeyDescriptor("Alt+9", KeyTypeEnum.Quote, "9分屏", isGlobal: false)]
        Quote_9SplitMode,
        [HotKeyDescriptor("Alt+6", KeyTypeEnum.Quote, "16分屏", isGlobal: false)]
        Quote_16SplitMode,
        [HotKeyDescriptor("Alt+5", KeyTypeEnum.Quote, "25分屏", isGlobal: false)]
        Quote_25SplitMode,
        [HotKeyDescriptor("Insert", KeyTypeEnum.Quote, "加入自选", isGlobal: false)]
        Quote_AddSelectSecurityToMySelect,
        [HotKeyDescriptor("Ctrl+Delete", KeyTypeEnum.Quote, "删除自选", isGlobal: false)]
        Quote_DelFocusSecurityFromMySelect,
        [HotKeyDescriptor("Ctrl+Alt+R", KeyTypeEnum.Quote, "所属板块", isGlobal: false)]
        StockCorrelation_Tooltip,
        [HotKeyDescriptor("Ctrl+Alt+N", KeyTypeEnum.Quote, "备注笔记", isGlobal: false)]
        UserNote_Addordel,

        [HotKeyDescriptor("Ctrl+Alt+D", KeyTypeEnum.Trade, "删除止损止盈线")]
        DeleteStop,
        [HotKeyDescriptor("Ctrl+Alt+M", KeyTypeEnum.Trade, "修改止损止盈线")]
        ChangeStop,
        [HotKeyDescriptor("Ctrl+Alt+L", KeyTypeEnum.Trade, "锁定止损止盈线")]
        LockStop,

        [HotKeyDescriptor("Ctrl+C", KeyTypeEnum.DrawLine, "复制画线")]
        DrawLineCopy,
        [HotKeyDescriptor("Ctrl+Z", KeyTypeEnum.DrawLine, "撤销画线")]
        DrawLineRevert,
        [HotKeyDescriptor("Ctrl+H", KeyTypeEnum.DrawLine, "隐藏画线")]
        DrawLineHide,
        [HotKeyDescriptor("Delete", KeyTypeEnum.DrawLine, "删除画线")]
        DrawLineDelete,
        [HotKeyDescriptor("Ctrl+L", KeyTypeEnum.DrawLine, "锁定画线")]
        DrawLineLock,
        [HotKeyDescriptor("Ctrl+P", KeyTypeEnum.DrawLine, "画线属性")]
        DrawLineProperty,
        [HotKeyDescriptor("Ctrl+K", KeyTypeEnum.DrawLine, "连续画线")]
        DrawLineContinue,
        [HotKeyDescriptor("Ctrl+M", KeyTypeEnum.Chart, "测量工具")]
        OpenCloseMeasureTool,

        [HotKeyDescriptor("Ctrl+C", KeyTypeEnum.DrawLine, "复制画线", isGlobal: false)]
        CopyDrawline,
        [HotKeyDescriptor("Ctrl+H", KeyTypeEnum.DrawLine, "隐藏画线", isGlobal: false)]
        HideDrawline,
        [HotKeyDescriptor("Delete", KeyTypeEnum.DrawLine, "删除画线", isGlobal: false)]
        DeleteDrawline,
        [HotKeyDescriptor("Backspace", KeyTypeEnum.DrawLine, "删除画线", isGlobal: false)]
        DeleteDrawline2,
        [HotKeyDescriptor("Ctrl+L", KeyTypeEnum.DrawLine, "锁定画线", isGlobal: false)]
        LockDrawline,
        [HotKeyDescriptor("Ctrl+P", KeyTypeEnum.DrawLine, "画线属性", isGlobal: false)]
        ShowDrawlineProperty,
        [HotKeyDescriptor("Ctrl+K", KeyTypeEnum.DrawLine, "连续画线", isGlobal: false)]
        SetDrawlineContinue,

        // 063's chart menu (ComponentAgent) shows the keys of these five as its items' gesture texts; no file
        // gives them a key, so they start unassigned ("无", which the settings screen and the menu treat as none).
        [HotKeyDescriptor("无", KeyTypeEnum.Trade, "条件单")]
        条件单,
        [HotKeyDescriptor("无", KeyTypeEnum.Chart, "品种对比")]
        品种对比,
        [HotKeyDescriptor("无", KeyTypeEnum.Chart, "闪电标注")]
        闪电标注,
        [HotKeyDescriptor("无", KeyTypeEnum.Chart, "坐标轴翻转")]
        坐标轴翻转,
        [HotKeyDescriptor("无", KeyTypeEnum.Chart, "走势图纵轴")]
        走势图纵轴,
    }
}
