namespace CynoLix
{
    /// <summary>
    /// Names of font resources, not the fonts themselves. Each string must equal an x:Key in a
    /// loaded ResourceDictionary, matched case-sensitively. The properties are get-only with
    /// initializers, so the keys cannot be reassigned at run time.
    /// </summary>
    public sealed class FontKeys
    {
        /// <summary>
        /// Private: the class only exposes static keys.
        /// </summary>
        private FontKeys()
        { }

        /// <summary> 默认字体（宋体）</summary>
        public static string DefaultFamily { get; } = "FontFamily.Default";
        /// <summary> 系统按钮字体（Webding）</summary>
        public static string SystemButton { get; } = "FontFamily.SystemButton";
        /// <summary> 小一号 </summary>
        public static string Smaller { get; } = "FontSize.Smaller";
        /// <summary> 小号 </summary>
        public static string Small { get; } = "FontSize.Small";
        /// <summary> 字号（12px） </summary>
        public static string Normal { get; } = "FontSize.Normal";
        /// <summary> 大号 </summary>
        public static string Big { get; } = "FontSize.Big";
        /// <summary> 大一号 </summary>
        public static string Bigger { get; } = "FontSize.Bigger";
    }

    /// <summary>
    /// 颜色设置，格式：#RGB
    /// 除 All开头的属性，一律以Brush为前缀
    /// </summary>
    public sealed class BrushKeys
    {
        /// <summary>
        /// Private: only the static keys are used. Some properties share one key, so a single
        /// resource colours both uses. DataWhite and TextHighlight both give "Brush.TextHighlight",
        /// and Transparent and OpacityControl both give "Brush.Transparent". Property names need
        /// not match their keys; DataRise, for example, reads "Brush.Rise". Not every key starts
        /// with "Brush.". The overlap_index keys end in ".Foreground", and Black and BaseBrush25
        /// point at "BaseBrush." keys. Those base numbers have three digits, so BaseBrush25 maps to
        /// "BaseBrush.025". HighLightBorder and OtherBorder sit under "Brush.WeldalioTag.".
        /// </summary>
        private BrushKeys()
        { }

        /// <summary> 标题栏文字字体颜色 </summary>
        public static string WindowTitle { get; } = "Brush.WindowTitle";

        /// <summary> 边框 </summary>
        public static string ContainerBorder { get; } = "Brush.ContainerBorder";
        /// <summary> 商品品种简称 </summary>
        public static string SecurityName { get; } = "Brush.SecurityName";
        /// <summary> 文字 </summary>
        public static string Text { get; } = "Brush.Text";
        /// <summary> 涨 </summary>
        public static string DataRise { get; } = "Brush.Rise";
        /// <summary> 跌 </summary>
        public static string DataFall { get; } = "Brush.Fall";
        /// <summary> 平 </summary>
        public static string DataPlain { get; } = "Brush.Plain";
        /// <summary> 白色 </summary>
        public static string DataWhite { get; } = "Brush.TextHighlight";
        /// <summary> 宏颜色 </summary>
        public static string DataMacro { get; } = "Brush.Macro";

        /// <summary> 边框 </summary>
        public static string Border { get; } = "Brush.Border";
        /// <summary> 模块颜色，出现在布局菜单的下拉列表 </summary>
        public static string Module { get; } = "Brush.Module";
        /// <summary> 网格 </summary>
        public static string GridLine { get; } = "Brush.GridLine";
        /// <summary> 数据列表线色 </summary>
        public static string DataGridLine { get; } = "Brush.DataGridLine";
        /// <summary> 条子 </summary>
        public static string Bar { get; } = "Brush.Bar";
        /// <summary> 副条子 </summary>
        public static string Bar2 { get; } = "Brush.Bar2";
        /// <summary> 变量 </summary>
        public static string Variable { get; } = "Brush.Variable";
        /// <summary> 高亮文本、普通按钮的鼠标为Over时的背景色 </summary>
        public static string TextHighlight { get; } = "Brush.TextHighlight";
        /// <summary> F2 左边菜单区的高亮色 </summary>
        public static string HighLight { get; } = "Brush.HighLight";
        /// <summary> 图形上的蓝色 </summary>
        public static string ImageBlue { get; } = "Brush.ImageBlue";
        /// <summary> 预警，必须设为红色 </summary>
        public static string Notify { get; } = "Brush.Notify";
        /// <summary> 预警文本的颜色，必须设为白色 </summary>
        public static string NotifyText { get; } = "Brush.NotifyText";
        /// <summary> 左右左右那几个深黑色的面纱 </summary>
        public static string Mask { get; } = "Brush.Mask";
        /// <summary> 在图形中选中一个图块时，离开这一周期时的变灰效果 </summary>
        public static string Selected { get; } = "Brush.Selected";
        /// <summary> 提示颜色 </summary>
        public static string Prompt { get; } = "Brush.Prompt";
        /// <summary> F10 商品代码的颜色 </summary>
        public static string SecurityCode { get; } = "Brush.SecurityCode";
        /// <summary> F10 市场划分 </summary>
        public static string SecurityMarket { get; } = "Brush.SecurityMarket";
        /// <summary> 拖拽时外层深红色底纹 </summary>
        public static string DragMask { get; } = "Brush.DragMask";
        /// <summary> 右边那个圆圈里面的两条虚线 </summary>
        public static string Cross { get; } = "Brush.Cross";
        /// <summary> 左边区域全部变灰的颜色 </summary>
        public static string Gauze { get; } = "Brush.Gauze";
        /// <summary> K线图上跌时的实心体颜色 </summary>
        public static string CandleFall { get; } = "Brush.CandleFall";
        /// <summary> 衬底 </summary>
        public static string LogoPad { get; } = "Brush.LogoPad";
        /// <summary> 主窗口 </summary>
        public static string Window { get; } = "Brush.Window";
        /// <summary> 边框 </summary>
        public static string WindowBorder { get; } = "Brush.WindowBorder";
        /// <summary> 趋势线 </summary>
        public static string TrendLine { get; } = "Brush.TrendLine";
        /// <summary> 透明度[4bit RGBA] </summary>
        public static string Transparent { get; } = "Brush.Transparent";
        /// <summary> 开启透明度,版块[UTool-setting-view@para] </summary>
        public static string OpacityControl { get; } = "Brush.Transparent";
        /// <summary> 控件禁用颜色 </summary>
        public static string Disabled { get; } = "Brush.Disabled";

        /// <summary> 指数 1 </summary>
        public static string overlap_index1 { get; } = "overlap_index1.Foreground";
        /// <summary> 指数 2 </summary>
        public static string overlap_index2 { get; } = "overlap_index2.Foreground";
        /// <summary> 指数 3 </summary>
        public static string overlap_index3 { get; } = "overlap_index3.Foreground";

        /// <summary> 按钮-按下颜色</summary>
        public static string ControlPressed { get; } = "Brush.ControlPressed";
        /// <summary> 按钮-常规颜色</summary>
        public static string Control { get; } = "Brush.Control";
        /// <summary> 列表-表头颜色 </summary>
        public static string DataGridHeader { get; } = "Brush.DataGridHeader";
        /// <summary> 按钮-停留颜色 </summary>
        public static string ControlMouseOver { get; } = "Brush.ControlMouseOver";
        /// <summary> 预警颜色 </summary>
        public static string Alert { get; } = "Brush.Alert";
        /// <summary> Brown </summary>
        public static string Brown { get; } = "Brush.Brown";
        /// <summary> ArmyGreen </summary>
        public static string ArmyGreen { get; } = "Brush.ArmyGreen";
        /// <summary> 最新价闪动色(涨) </summary>
        public static string FlashRise { get; } = "Brush.FlashRise";
        /// <summary> 最新价闪动色(跌) </summary>
        public static string FlashFall { get; } = "Brush.FlashFall";
        /// <summary> 问号标志色 </summary>
        public static string QuetionTip { get; } = "Brush.QuetionTip";
        /// <summary> 热卖信号，热荐信号,突出提醒颜色 </summary>
        public static string HighLightBorder { get; } = "Brush.WeldalioTag.HighLightBorder";
        /// <summary> 文本信号(普通)边框，文本信号(各醒目图标)边框色 </summary>
        public static string OtherBorder { get; } = "Brush.WeldalioTag.OtherBorder";
        /// <summary> 通知中心背景色 </summary>
        public static string NotificationCenter { get; } = "Brush.NotificationCenter";
        /// <summary> 10版主题下，通知中心背景色 </summary>
        public static string NotificationCenterWin10 { get; } = "Brush.NotificationCenterWin10";
        /// <summary> 更醒目的提示颜色，例如上证50的电子战报标题 </summary>
        public static string ExtraHighLight { get; } = "Brush.ExtraHighLight";
        /// <summary> 策略上下轨信号边框色 </summary>
        public static string ThirdTagBorder { get; } = "Brush.ThirdTagBorder";
        /// <summary> 看星云大师：强提示颜色 </summary>
        public static string KxydHigh { get; } = "Brush.KxydHigh";
        /// <summary> 看星云大师：弱提示颜色 </summary>
        public static string KxydHide { get; } = "Brush.KxydHide";
        /// <summary> 黑色值，除了“ 黑色 ”特殊需求，其他一律使用别名 </summary>
        public static string Black { get; } = "BaseBrush.031";
        /// <summary> 描边</summary>
        public static string BaseBrush25 { get; } = "BaseBrush.025";
    }
}
