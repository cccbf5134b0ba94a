using System.Windows.Media;

namespace QuaviRa
{
    /// <summary>
    /// 颜色名中文表示
    /// [基本颜色]
    /// 文字颜色 Brush.Text
    /// 红色     Brush.Rise
    /// 绿色     Brush.Fall
    /// 白色     Brush.Plain
    /// 黄色     Brush.TextHighlight
    /// 橙色     Brush.Macro
    /// 边框颜色 Brush.Border
    /// 模块颜色 Brush.Module
    /// 分格线色 Brush.GridLine
    /// 表格颜色 Brush.DataGridLine
    /// 色柱颜色 Brush.Bar
    /// 浅色柱颜色  Brush.Bar2
    /// 变量颜色 Brush.Variable
    /// 标记颜色 Brush.HighLight
    /// 图标蓝色 Brush.ImageBlue
    /// [系统控件颜色]
    /// 通知区域背景 Brush.Notify
    /// 通知区域文字 Brush.NotifyText
    /// 遮罩颜色 Brush.Mask
    /// 图标选中底色 Brush.Selected
    /// 股票提示消息背景色 Brush.Prompt
    /// 股票代码颜色 Brush.SecurityCode
    /// 股票名称颜色 Brush.SecurityName
    /// 静态区股票市场颜色    Brush.SecurityMarket
    /// 十字线/数据框颜色 Brush.Cross
    /// 拖动遮罩颜色 Brush.DragMask
    /// 纱布窗遮罩颜色 Brush.Gauze
    /// 蜡烛图跌的颜色 Brush.CandleFall
    /// 蜡烛图LogoPad颜色 Brush.LogoPad
    /// [窗口]
    /// 窗口颜色 Brush.Window
    /// 窗口边框颜色 WeldalioWindow.Static.Border
    /// 
    /// [Hevo业务需求]
    /// 走势线 Brush.TrendLine
    /// 透明色 Brush.Transparent;
    /// 控件背景 Brush.Transparent
    /// 控件禁用状态背景 Brush.Disabled
    /// 指标大小盘 overlap_index1.Foreground
    /// 指标综合复盘 overlap_index2.Foreground
    /// 指标智赢三板斧 overlap_index3.Foreground
    /// 控件按下背景色 Brush.ControlPressed
    /// 控件背景色 Brush.Control
    /// 表格表头背景色 Brush.DataGridHeader
    /// 鼠标状态控件背景色 Brush.ControlMouseOver
    /// 提醒区域 Brush.Alert
    /// 碎石橙 Brush.Brown
    /// 墨绿色 Brush.ArmyGreen
    /// 闪烁红 Brush.FlashRise
    /// 闪烁绿 Brush.FlashFall
    /// [mail相关]
    /// 问号颜色 Brush.QuetionTip
    /// </summary>
    public sealed class BrushKeys
    {
        private BrushKeys() { }
        //[基本颜色]
        /// <summary>
        /// 窗口标题颜色
        /// </summary>
        public static string WindowTitle { get; } = "Brush.WindowTitle";
        /// <summary>
        /// 容器边框颜色
        /// </summary>
        public static string ContainerBorder { get; } = "Brush.ContainerBorder";
        /// <summary>
        /// 股票名称颜色
        /// </summary>
        public static string SecurityName { get; } = "Brush.SecurityName";
        /// <summary>
        /// 文字颜色
        /// </summary>
        public static string Text { get; } = "Brush.Text";

        /// <summary>
        /// 红色
        /// </summary>
        public static string DataRise { get; } = "Brush.Rise";

        /// <summary>
        /// 绿色
        /// </summary>
        public static string DataFall { get; } = "Brush.Fall";

        /// <summary>
        /// 白色
        /// </summary>
        public static string DataPlain { get; } = "Brush.Plain";

        /// <summary>
        /// 黄色
        /// </summary>
        public static string DataWhite { get; } = "Brush.TextHighlight";

        /// <summary>
        /// 橙色
        /// </summary>
        public static string DataMacro { get; } = "Brush.Macro";

        /// <summary>
        /// 边框颜色
        /// </summary>
        public static string Border { get; } = "Brush.Border";

        /// <summary>
        /// 模块颜色
        /// </summary>
        public static string Module { get; } = "Brush.Module";

        /// <summary>
        /// 分隔线颜色
        /// </summary>
        public static string GridLine { get; } = "Brush.GridLine";

        /// <summary>
        /// 表格颜色
        /// </summary>
        public static string DataGridLine { get; } = "Brush.DataGridLine";

        /// <summary>
        /// 色柱颜色
        /// </summary>
        public static string Bar { get; } = "Brush.Bar";

        /// <summary>
        /// 浅色柱颜色
        /// </summary>
        public static string Bar2 { get; } = "Brush.Bar2";

        /// <summary>
        /// 变量颜色
        /// </summary>
        public static string Variable { get; } = "Brush.Variable";

        /// <summary>
        /// 标记颜色
        /// </summary>
        public static string TextHighlight { get; } = "Brush.TextHighlight";

        /// <summary>
        /// 标记颜色
        /// </summary>
        public static string HighLight { get; } = "Brush.HighLight";

        /// <summary>
        /// 图标蓝色
        /// </summary>
        public static string ImageBlue { get; } = "Brush.ImageBlue";

        /// <summary>
        /// 通知设置中，被选中项的颜色
        /// </summary>
        public static string Notify { get; } = "Brush.Notify";

        /// <summary>
        /// 通知设置中，被选中项的文字颜色
        /// </summary>
        public static string NotifyText { get; } = "Brush.NotifyText";

        /// <summary>
        /// 遮罩颜色
        /// </summary>
        public static string Mask { get; } = "Brush.Mask";

        /// <summary>
        /// 图标选中的底色
        /// </summary>
        public static string Selected { get; } = "Brush.Selected";

        /// <summary>
        /// 股票提示消息背景色
        /// </summary>
        public static string Prompt { get; } = "Brush.Prompt";

        /// <summary>
        /// 股票代码颜色
        /// </summary>
        public static string SecurityCode { get; } = "Brush.SecurityCode";

        /// <summary>
        /// 静态区股票市场颜色
        /// </summary>
        public static string SecurityMarket { get; } = "Brush.SecurityMarket";

        /// <summary>
        /// 拖动条滑过时的颜色
        /// </summary>
        public static string DragMask { get; } = "Brush.DragMask";

        /// <summary>
        /// 十字线/数据框颜色
        /// </summary>
        public static string Cross { get; } = "Brush.Cross";

        /// <summary>
        /// 纱布窗遮罩颜色
        /// </summary>
        public static string Gauze { get; } = "Brush.Gauze";

        /// <summary>
        /// 蜡烛图跌的颜色
        /// </summary>
        public static string CandleFall { get; } = "Brush.CandleFall";

        /// <summary>
        /// 蜡烛图LogoPad颜色
        /// </summary>
        public static string LogoPad { get; } = "Brush.LogoPad";

        /// <summary>
        /// 窗口背景色
        /// </summary>
        public static string Window { get; } = "Brush.Window";
        /// <summary>
        /// 窗口边框
        /// </summary>
        public static string WindowBorder { get; } = "WeldalioWindow.Static.Border";

        #region Hevo业务需求

        public static string TrendLine { get; } = "Brush.TrendLine";

        /// <summary>
        /// 透明色 Brush.Transparent;
        /// </summary>
        public static string Transparent { get; } = "Brush.Transparent";

        /// <summary>
        /// 控件背景 Brush.Transparent
        /// </summary>
        public static string OpacityControl { get; } = "Brush.Transparent";

        /// <summary>
        /// 控件禁用状态背景 Brush.Disabled
        /// </summary>
        public static string Disabled { get; } = "Brush.Disabled";

        /// <summary>
        /// 一级指标Foreground
        /// </summary>
        public static string overlap_index1 { get; } = "overlap_index1.Foreground";
        /// <summary>
        /// 二级指标Foreground
        /// </summary>
        public static string overlap_index2 { get; } = "overlap_index2.Foreground";
        /// <summary>
        /// 三级指标Foreground
        /// </summary>
        public static string overlap_index3 { get; } = "overlap_index3.Foreground";
        /// <summary>
        /// 按钮按下色
        /// </summary>
        public static string ControlPressed { get; } = "Brush.ControlPressed";
        /// <summary>
        /// 标准控件背景色
        /// </summary>
        public static string Control { get; } = "Brush.Control";
        /// <summary>
        /// 表格列头背景
        /// </summary>
        public static string DataGridHeader { get; } = "Brush.DataGridHeader";
        /// <summary>
        /// 控件hover背景色
        /// </summary>
        public static string ControlMouseOver { get; } = "Brush.ControlMouseOver";
        /// <summary>
        /// 提醒区背景色
        /// </summary>
        public static string Alert { get; } = "Brush.Alert";
        /// <summary>
        /// 碎石橙
        /// </summary>
        public static string Brown { get; } = "Brush.Brown";
        /// <summary>
        /// 墨绿色
        /// </summary>
        public static string ArmyGreen { get; } = "Brush.ArmyGreen";
        /// <summary>
        /// 闪烁红
        /// </summary>
        public static string FlashRise { get; } = "Brush.FlashRise";
        /// <summary>
        /// 闪烁绿
        /// </summary>
        public static string FlashFall { get; } = "Brush.FlashFall";

        /// <summary>
        /// 问号颜色
        /// </summary>
        public static string QuetionTip { get; } = "Brush.QuetionTip";

        public static string HighLightBorder { get; } = "Brush.WeldalioTag.HighLightBorder";
        public static string OtherBorder { get; } = "Brush.WeldalioTag.OtherBorder";
        public static string NotificationCenter {get;} = "Brush.NotificationCenter";
        public static string NotificationCenterWin10 {get;} = "Brush.NotificationCenterWin10";
        public static string ExtraHighLight {get;} = "Brush.ExtraHighLight";
        public static string ThirdTagBorder {get;} = "Brush.ThirdTagBorder";
        public static string KxydHigh { get; } = "Brush.KxydHigh";
        public static string KxydHide { get; } = "Brush.KxydHide";
        public static string Black { get; } = "BaseBrush.031";
        public static string BaseBrush25 { get; } = "BaseBrush.025";

        #endregion
    }
}
