using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// These are resource key names for the skin's brushes, passed to SourceHelper.InquireBrush.
    /// Each value must match a key in the skin's resources exactly. A mismatch raises no error: it
    /// quietly yields the Text brush, or Transparent if that is also missing. The values are
    /// get-only and fixed for the life of the process.
    /// </summary>
    public sealed class BrushKeys
    {
        /// <summary>
        /// The class has static members only and cannot be instantiated.
        /// </summary>
        private BrushKeys() { }

        /// <summary>
        /// 窗口标题文字
        /// </summary>
        public static string WindowTitle { get; } = "Brush.WindowTitle";

        /// <summary>
        /// 窗口外框
        /// </summary>
        public static string ContainerBorder { get; } = "Brush.ContainerBorder";

        /// <summary>
        /// 证券名称
        /// </summary>
        public static string SecurityName { get; } = "Brush.SecurityName";

        /// <summary>
        /// 文本
        /// </summary>
        public static string Text { get; } = "Brush.Text";

        /// <summary>
        /// 涨
        /// </summary>
        public static string DataRise { get; } = "Brush.Rise";

        /// <summary>
        /// 跌
        /// </summary>
        public static string DataFall { get; } = "Brush.Fall";

        /// <summary>
        /// 原价
        /// </summary>
        public static string DataPlain { get; } = "Brush.Plain";

        /// <summary>
        /// 高亮
        /// </summary>
        public static string DataWhite { get; } = "Brush.TextHighlight";

        /// <summary>
        /// 宏品种
        /// </summary>
        public static string DataMacro { get; } = "Brush.Macro";

        /// <summary>
        /// 边框
        /// </summary>
        public static string Border { get; } = "Brush.Border";

        /// <summary>
        /// 模块
        /// </summary>
        public static string Module { get; } = "Brush.Module";

        /// <summary>
        /// 主界面模块网线
        /// </summary>
        public static string GridLine { get; } = "Brush.GridLine";

        /// <summary>
        /// 表格区域网线
        /// </summary>
        public static string DataGridLine { get; } = "Brush.DataGridLine";

        /// <summary>
        /// 买卖盘条
        /// </summary>
        public static string Bar { get; } = "Brush.Bar";

        /// <summary>
        /// 亮度
        /// </summary>
        public static string Bar2 { get; } = "Brush.Bar2";

        /// <summary>
        /// 指标参数标识为“@”颜色
        /// </summary>
        public static string Variable { get; } = "Brush.Variable";

        /// <summary>
        /// 强调色
        /// </summary>
        public static string TextHighlight { get; } = "Brush.TextHighlight";

        /// <summary>
        /// 高光
        /// </summary>
        public static string HighLight { get; } = "Brush.HighLight";

        /// <summary>
        /// banner logo图片灰色
        /// </summary>
        public static string ImageBlue { get; } = "Brush.ImageBlue";

        /// <summary>
        /// 提示
        /// </summary>
        public static string Notify { get; } = "Brush.Notify";

        /// <summary>
        /// 提示文字(由于红黄绿蓝背景下，要用白色容易看清，所以特定字体用此)
        /// </summary>
        public static string NotifyText { get; } = "Brush.NotifyText";

        /// <summary>
        /// 禁用面板
        /// </summary>
        public static string Mask { get; } = "Brush.Mask";

        /// <summary>
        /// 选中
        /// </summary>
        public static string Selected { get; } = "Brush.Selected";

        /// <summary>
        /// 提示
        /// </summary>
        public static string Prompt { get; } = "Brush.Prompt";

        /// <summary>
        /// 证券代码
        /// </summary>
        public static string SecurityCode { get; } = "Brush.SecurityCode";

        /// <summary>
        /// 交易所
        /// </summary>
        public static string SecurityMarket { get; } = "Brush.SecurityMarket";

        /// <summary>
        /// 拖拽遮罩
        /// </summary>
        public static string DragMask { get; } = "Brush.DragMask";

        /// <summary>
        /// 光标十字线
        /// </summary>
        public static string Cross { get; } = "Brush.Cross";

        /// <summary>
        /// 纱
        /// </summary>
        public static string Gauze { get; } = "Brush.Gauze";

        /// <summary>
        /// 跌
        /// </summary>
        public static string CandleFall { get; } = "Brush.CandleFall";

        /// <summary>
        /// 窗口Logo区域
        /// </summary>
        public static string LogoPad { get; } = "Brush.LogoPad";

        /// <summary>
        /// 窗口
        /// </summary>
        public static string Window { get; } = "Brush.Window";

        /// <summary>
        /// 窗口边框
        /// </summary>
        public static string WindowBorder { get; } = "Brush.WindowBorder";

        /// <summary>
        /// 趋势线
        /// </summary>
        public static string TrendLine { get; } = "Brush.TrendLine";

        /// <summary>
        /// 透明的
        /// </summary>
        public static string Transparent { get; } = "Brush.Transparent";

        /// <summary>
        /// This shares the key "Brush.Transparent" with Transparent, so both always resolve to the
        /// same brush. DataWhite and TextHighlight likewise share "Brush.TextHighlight".
        /// </summary>
        public static string OpacityControl { get; } = "Brush.Transparent";

        /// <summary>
        /// 不可用
        /// </summary>
        public static string Disabled { get; } = "Brush.Disabled";

        /// <summary>
        /// These keys lack the "Brush." prefix and end in ".Foreground", so skins must define them
        /// under exactly these names.
        /// </summary>
        public static string overlap_index1 { get; } = "overlap_index1.Foreground";
        public static string overlap_index2 { get; } = "overlap_index2.Foreground";
        public static string overlap_index3 { get; } = "overlap_index3.Foreground";


        /// <summary>
        /// 控件按下
        /// </summary>
        public static string ControlPressed { get; } = "Brush.ControlPressed";

        /// <summary>
        /// 控件
        /// </summary>
        public static string Control { get; } = "Brush.Control";

        /// <summary>
        ///表格头
        /// </summary>
        public static string DataGridHeader { get; } = "Brush.DataGridHeader";

        /// <summary>
        /// 鼠标移入控件
        /// </summary>
        public static string ControlMouseOver { get; } = "Brush.ControlMouseOver";

        /// <summary>
        /// 警告色
        /// </summary>
        public static string Alert { get; } = "Brush.Alert";

        public static string Brown { get; } = "Brush.Brown";

        /// <summary>
        /// 军绿色
        /// </summary>
        public static string ArmyGreen { get; } = "Brush.ArmyGreen";


        /// <summary>
        /// These keys are distinct from "Brush.Rise" and "Brush.Fall", so a skin can give them
        /// colours apart from DataRise and DataFall.
        /// </summary>
        public static string FlashRise { get; } = "Brush.FlashRise";
        public static string FlashFall { get; } = "Brush.FlashFall";


        /// <summary>
        /// 报价机会观察题示问号
        /// </summary>
        public static string QuetionTip { get; } = "Brush.QuetionTip";
        /// <summary>
        /// These two keys sit under "Brush.WeldalioTag." rather than directly under "Brush.", which
        /// the property names do not show.
        /// </summary>
        public static string HighLightBorder { get; } = "Brush.WeldalioTag.HighLightBorder";
        /// <summary>
        /// The accent colour of a border or check (the express news' "只看要闻" box): the highlight border's colour.
        /// </summary>
        public static string AccentBorder { get; } = "Brush.WeldalioTag.HighLightBorder";
        public static string OtherBorder { get; } = "Brush.WeldalioTag.OtherBorder";
        public static string NotificationCenter { get; } = "Brush.NotificationCenter";
        /// <summary>
        /// This is a separate key from NotificationCenter, so the two can differ per skin.
        /// </summary>
        public static string NotificationCenterWin10 { get; } = "Brush.NotificationCenterWin10";
        public static string ExtraHighLight { get; } = "Brush.ExtraHighLight";
        public static string ThirdTagBorder { get; } = "Brush.ThirdTagBorder";
        public static string KxydHigh { get; } = "Brush.KxydHigh";
        public static string KxydHide { get; } = "Brush.KxydHide";

        /// <summary>
        /// Unlike the other keys, this one points at a "BaseBrush." entry, not a "Brush." key.
        /// </summary>
        public static string Black { get; } = "BaseBrush.031";

    }
}
