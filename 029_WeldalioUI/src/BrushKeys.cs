using System.Collections.Generic;
namespace Weldalio.UI
{
    /// <summary>
    /// Key of Color/Pen/Brush .NET object located
    /// in accordance with different colors/pens/brushes-types
    /// </summary>
    public sealed class BrushKeys
    {
        /// <summary>
        /// Private so the class cannot be instantiated; it only holds static resource keys.
        /// </summary>
        private BrushKeys()
        {
        }
        /// <summary>
        /// Unlike the other keys in this class, this one does not start with "Brush.", so its
        /// resource must be defined under exactly "FullScreen.Interval1".
        /// </summary>
        public static string FullInterval1 { get; } = "FullScreen.Interval1";

        /// <summary>
        /// Brush in use by DrawLineModule
        /// </summary>
        public static string DrawLineModule { get; } = "Brush.Yellow6";

        /// <summary>
        /// A resource must exist under "Brush.Transparent" for this key to resolve.
        /// </summary>
        public static string Transparent { get; } = "Brush.Transparent";

        /// <summary>
        /// Each of the F, T, C and L keys below is "Brush." followed by its own member name. The
        /// resource name must match that text exactly.
        /// </summary>
        public static string F1 { get; } = "Brush.F1";

        public static string F2 { get; } = "Brush.F2";

        public static string F3 { get; } = "Brush.F3";

        public static string F4 { get; } = "Brush.F4";

        public static string F5 { get; } = "Brush.F5";

        public static string T1 { get; } = "Brush.T1";

        public static string T2 { get; } = "Brush.T2";

        public static string T3 { get; } = "Brush.T3";

        public static string T4 { get; } = "Brush.T4";

        public static string C1 { get; } = "Brush.C1";

        public static string C2 { get; } = "Brush.C2";

        public static string C3 { get; } = "Brush.C3";

        public static string C4 { get; } = "Brush.C4";

        public static string C5 { get; } = "Brush.C5";

        public static string L1 { get; } = "Brush.L1";

        public static string L2 { get; } = "Brush.L2";

        public static string L3 { get; } = "Brush.L3";

        public static string L4 { get; } = "Brush.L4";

        public static string L5 { get; } = "Brush.L5";

        /// <summary>
        /// The faint inner border of a board's cells (Battlefield's bid/ask board): the first line brush.
        /// </summary>
        public static string InnerLight => L1;

        /// <summary>
        /// These literals are the same fourteen strings as the properties from DataRise to
        /// PositionLine, in the same order. They are written out rather than read from those
        /// properties, so changing a key in one place needs the same change in the other. The array
        /// is static readonly, but its elements can still be replaced at run time. This list does
        /// not include "Brush.ControlRise", which does appear in LinkBrushesDic.
        /// </summary>
        public static readonly string[] BizKeyList = new string[]
        {
            "Brush.DataRise",
            "Brush.DataUnchanged",
            "Brush.DataFall",
            "Brush.CandleRise",
            "Brush.CandleFall",
            "Brush.DataFieldValue",
            "Brush.DataTrendLine",
            "Brush.DataAveLine",
            "Brush.SelfSecurityName",
            "Brush.SecurityName",
            "Brush.NewTrend1",
            "Brush.NewTrend2",
            "Brush.NewTrend3",
            "Brush.PositionLine"
        };

        /// <summary>
        /// Key of brush of data rise field
        /// </summary>
        public static string DataRise { get; } = "Brush.DataRise";

        /// <summary>
        /// Key of brush of data unchanged field
        /// </summary>
        public static string DataUnchanged { get; } = "Brush.DataUnchanged";

        /// <summary>
        /// Key of brush of data fall field
        /// </summary>
        public static string DataFall { get; } = "Brush.DataFall";

        /// <summary>
        /// Key of brush of candle rise field
        /// </summary>
        public static string CandleRise { get; } = "Brush.CandleRise";

        /// <summary>
        /// Key of brush of candle fall field
        /// </summary>
        public static string CandleFall { get; } = "Brush.CandleFall";

        /// <summary>
        /// Key of brush of main field value
        /// </summary>
        public static string DataFieldValue { get; } = "Brush.DataFieldValue";

        /// <summary>
        /// Key of brush of data trend line
        /// </summary>
        public static string DataTrendLine { get; } = "Brush.DataTrendLine";

        /// <summary>
        /// Key of brush of data average line
        /// </summary>
        public static string DataAveLine { get; } = "Brush.DataAveLine";

        /// <summary>
        /// Key of brush of self security name
        /// </summary>
        public static string SelfSecurityName { get; } = "Brush.SelfSecurityName";

        /// <summary>
        /// Key of brush of other security name
        /// </summary>
        public static string SecurityName { get; } = "Brush.SecurityName";

        /// <summary>
        /// Key of brush of new way to see trend1
        /// </summary>
        public static string NewTrend1 { get; } = "Brush.NewTrend1";

        /// <summary>
        /// Key of brush of new way to see trend2
        /// </summary>
        public static string NewTrend2 { get; } = "Brush.NewTrend2";

        /// <summary>
        /// Key of brush of new way to see trend3
        /// </summary>
        public static string NewTrend3 { get; } = "Brush.NewTrend3";

        /// <summary>
        /// Key of brush of position line
        /// </summary>
        public static string PositionLine { get; } = "Brush.PositionLine";

        /**** Red Text****/

        /// <summary>
        /// Key of brush of red1 color
        /// </summary>
        public static string Red1 { get; } = "Brush.Red1";

        /// <summary>
        /// Key of brush of red2 color
        /// </summary>
        public static string Red2 { get; } = "Brush.Red2";

        /// <summary>
        /// Key of brush of red3 color
        /// </summary>
        public static string Red3 { get; } = "Brush.Red3";

        /// <summary>
        /// Key of brush of red4 color
        /// </summary>
        public static string Red4 { get; } = "Brush.Red4";

        /// <summary>
        /// Key of brush of red5 color
        /// </summary>
        public static string Red5 { get; } = "Brush.Red5";

        /// <summary>
        /// Key of brush of red6 color
        /// </summary>
        public static string Red6 { get; } = "Brush.Red6";

        /// <summary>
        /// Key of brush of red7 color
        /// </summary>
        public static string Red7 { get; } = "Brush.Red7";

        /// <summary>
        /// Key of brush of red8 color
        /// </summary>
        public static string Red8 { get; } = "Brush.Red8";

        /// <summary>
        /// Key of brush of red9 color
        /// </summary>
        public static string Red9 { get; } = "Brush.Red9";

        /// <summary>
        /// Key of brush of red10 color
        /// </summary>
        public static string Red10 { get; } = "Brush.Red10";

        /**** Green Text****/

        /// <summary>
        /// Key of brush of Green1 color
        /// </summary>
        public static string Green1 { get; } = "Brush.Green1";

        /// <summary>
        /// Key of brush of Green2 color
        /// </summary>
        public static string Green2 { get; } = "Brush.Green2";

        /// <summary>
        /// Key of brush of Green3 color
        /// </summary>
        public static string Green3 { get; } = "Brush.Green3";

        /// <summary>
        /// Key of brush of Green4 color
        /// </summary>
        public static string Green4 { get; } = "Brush.Green4";

        /// <summary>
        /// Key of brush of Green5 color
        /// </summary>
        public static string Green5 { get; } = "Brush.Green5";

        /// <summary>
        /// Key of brush of Green6 color
        /// </summary>
        public static string Green6 { get; } = "Brush.Green6";

        /// <summary>
        /// Key of brush of Green7 color
        /// </summary>
        public static string Green7 { get; } = "Brush.Green7";

        /// <summary>
        /// Key of brush of Green8 color
        /// </summary>
        public static string Green8 { get; } = "Brush.Green8";

        /// <summary>
        /// Key of brush of Green9 color
        /// </summary>
        public static string Green9 { get; } = "Brush.Green9";

        /// <summary>
        /// Key of brush of Green10 color
        /// </summary>
        public static string Green10 { get; } = "Brush.Green10";

        /**** Blue Text****/

        /// <summary>
        /// Key of brush of Blue1 color
        /// </summary>
        public static string Blue1 { get; } = "Brush.Blue1";

        /// <summary>
        /// Key of brush of Blue2 color
        /// </summary>
        public static string Blue2 { get; } = "Brush.Blue2";

        /// <summary>
        /// Key of brush of Blue3 color
        /// </summary>
        public static string Blue3 { get; } = "Brush.Blue3";

        /// <summary>
        /// Key of brush of Blue4 color
        /// </summary>
        public static string Blue4 { get; } = "Brush.Blue4";

        /// <summary>
        /// Key of brush of Blue5 color
        /// </summary>
        public static string Blue5 { get; } = "Brush.Blue5";

        /// <summary>
        /// Key of brush of Blue6 color
        /// </summary>
        public static string Blue6 { get; } = "Brush.Blue6";

        /// <summary>
        /// Key of brush of Blue7 color
        /// </summary>
        public static string Blue7 { get; } = "Brush.Blue7";

        /// <summary>
        /// Key of brush of Blue8 color
        /// </summary>
        public static string Blue8 { get; } = "Brush.Blue8";

        /// <summary>
        /// Key of brush of Blue9 color
        /// </summary>
        public static string Blue9 { get; } = "Brush.Blue9";

        /// <summary>
        /// Key of brush of Blue10 color
        /// </summary>
        public static string Blue10 { get; } = "Brush.Blue10";

        /**** DarkBlue Text****/

        /// <summary>
        /// Key of brush of DarkBlue1 color
        /// </summary>
        public static string DarkBlue1 { get; } = "Brush.DarkBlue1";

        /// <summary>
        /// Key of brush of DarkBlue2 color
        /// </summary>
        public static string DarkBlue2 { get; } = "Brush.DarkBlue2";

        /// <summary>
        /// Key of brush of DarkBlue3 color
        /// </summary>
        public static string DarkBlue3 { get; } = "Brush.DarkBlue3";

        /// <summary>
        /// Key of brush of DarkBlue4 color
        /// </summary>
        public static string DarkBlue4 { get; } = "Brush.DarkBlue4";

        /// <summary>
        /// Key of brush of DarkBlue5 color
        /// </summary>
        public static string DarkBlue5 { get; } = "Brush.DarkBlue5";

        /// <summary>
        /// Key of brush of DarkBlue6 color
        /// </summary>
        public static string DarkBlue6 { get; } = "Brush.DarkBlue6";

        /// <summary>
        /// Key of brush of DarkBlue7 color
        /// </summary>
        public static string DarkBlue7 { get; } = "Brush.DarkBlue7";

        /// <summary>
        /// Key of brush of DarkBlue8 color
        /// </summary>
        public static string DarkBlue8 { get; } = "Brush.DarkBlue8";

        /// <summary>
        /// Key of brush of DarkBlue9 color
        /// </summary>
        public static string DarkBlue9 { get; } = "Brush.DarkBlue9";

        /// <summary>
        /// Key of brush of DarkBlue10 color
        /// </summary>
        public static string DarkBlue10 { get; } = "Brush.DarkBlue10";

        /**** Cyan Text****/

        /// <summary>
        /// Key of brush of Cyan1 color
        /// </summary>
        public static string Cyan1 { get; } = "Brush.Cyan1";

        /// <summary>
        /// Key of brush of Cyan2 color
        /// </summary>
        public static string Cyan2 { get; } = "Brush.Cyan2";

        /// <summary>
        /// Key of brush of Cyan3 color
        /// </summary>
        public static string Cyan3 { get; } = "Brush.Cyan3";

        /// <summary>
        /// Key of brush of Cyan4 color
        /// </summary>
        public static string Cyan4 { get; } = "Brush.Cyan4";

        /// <summary>
        /// Key of brush of Cyan5 color
        /// </summary>
        public static string Cyan5 { get; } = "Brush.Cyan5";

        /// <summary>
        /// Key of brush of Cyan6 color
        /// </summary>
        public static string Cyan6 { get; } = "Brush.Cyan6";

        /// <summary>
        /// Key of brush of Cyan7 color
        /// </summary>
        public static string Cyan7 { get; } = "Brush.Cyan7";

        /// <summary>
        /// Key of brush of Cyan8 color
        /// </summary>
        public static string Cyan8 { get; } = "Brush.Cyan8";

        /// <summary>
        /// Key of brush of Cyan9 color
        /// </summary>
        public static string Cyan9 { get; } = "Brush.Cyan9";

        /// <summary>
        /// Key of brush of Cyan10 color
        /// </summary>
        public static string Cyan10 { get; } = "Brush.Cyan10";

        /**** Yellow Text****/

        /// <summary>
        /// Key of brush of Yellow1 color
        /// </summary>
        public static string Yellow1 { get; } = "Brush.Yellow1";

        /// <summary>
        /// Key of brush of Yellow2 color
        /// </summary>
        public static string Yellow2 { get; } = "Brush.Yellow2";

        /// <summary>
        /// Key of brush of Yellow3 color
        /// </summary>
        public static string Yellow3 { get; } = "Brush.Yellow3";

        /// <summary>
        /// Key of brush of Yellow4 color
        /// </summary>
        public static string Yellow4 { get; } = "Brush.Yellow4";

        /// <summary>
        /// Key of brush of Yellow5 color
        /// </summary>
        public static string Yellow5 { get; } = "Brush.Yellow5";

        /// <summary>
        /// Key of brush of Yellow6 color
        /// </summary>
        public static string Yellow6 { get; } = "Brush.Yellow6";

        /// <summary>
        /// Key of brush of Yellow7 color
        /// </summary>
        public static string Yellow7 { get; } = "Brush.Yellow7";

        /// <summary>
        /// Key of brush of Yellow8 color
        /// </summary>
        public static string Yellow8 { get; } = "Brush.Yellow8";

        /// <summary>
        /// Key of brush of Yellow9 color
        /// </summary>
        public static string Yellow9 { get; } = "Brush.Yellow9";

        /// <summary>
        /// Key of brush of Yellow10 color
        /// </summary>
        public static string Yellow10 { get; } = "Brush.Yellow10";

        /**** Gold Text****/

        /// <summary>
        /// Key of brush of Gold1 color
        /// </summary>
        public static string Gold1 { get; } = "Brush.Gold1";

        /// <summary>
        /// Key of brush of Gold2 color
        /// </summary>
        public static string Gold2 { get; } = "Brush.Gold2";

        /// <summary>
        /// Key of brush of Gold3 color
        /// </summary>
        public static string Gold3 { get; } = "Brush.Gold3";

        /// <summary>
        /// Key of brush of Gold4 color
        /// </summary>
        public static string Gold4 { get; } = "Brush.Gold4";

        /// <summary>
        /// Key of brush of Gold5 color
        /// </summary>
        public static string Gold5 { get; } = "Brush.Gold5";

        /// <summary>
        /// Key of brush of Gold6 color
        /// </summary>
        public static string Gold6 { get; } = "Brush.Gold6";

        /// <summary>
        /// Key of brush of Gold7 color
        /// </summary>
        public static string Gold7 { get; } = "Brush.Gold7";

        /// <summary>
        /// Key of brush of Gold8 color
        /// </summary>
        public static string Gold8 { get; } = "Brush.Gold8";

        /// <summary>
        /// Key of brush of Gold9 color
        /// </summary>
        public static string Gold9 { get; } = "Brush.Gold9";

        /// <summary>
        /// Key of brush of Gold10 color
        /// </summary>
        public static string Gold10 { get; } = "Brush.Gold10";

        /**** Orange Text****/

        /// <summary>
        /// Key of brush of Orange1 color
        /// </summary>
        public static string Orange1 { get; } = "Brush.Orange1";

        /// <summary>
        /// Key of brush of Orange2 color
        /// </summary>
        public static string Orange2 { get; } = "Brush.Orange2";

        /// <summary>
        /// Key of brush of Orange3 color
        /// </summary>
        public static string Orange3 { get; } = "Brush.Orange3";

        /// <summary>
        /// Key of brush of Orange4 color
        /// </summary>
        public static string Orange4 { get; } = "Brush.Orange4";

        /// <summary>
        /// Key of brush of Orange5 color
        /// </summary>
        public static string Orange5 { get; } = "Brush.Orange5";

        /// <summary>
        /// Key of brush of Orange6 color
        /// </summary>
        public static string Orange6 { get; } = "Brush.Orange6";

        /// <summary>
        /// Key of brush of Orange7 color
        /// </summary>
        public static string Orange7 { get; } = "Brush.Orange7";

        /// <summary>
        /// Key of brush of Orange8 color
        /// </summary>
        public static string Orange8 { get; } = "Brush.Orange8";

        /// <summary>
        /// Key of brush of Orange9 color
        /// </summary>
        public static string Orange9 { get; } = "Brush.Orange9";

        /// <summary>
        /// Key of brush of Orange10 color
        /// </summary>
        public static string Orange10 { get; } = "Brush.Orange10";

        /**** Pink Text****/

        /// <summary>
        /// Key of brush of Pink1 color
        /// </summary>
        public static string Pink1 { get; } = "Brush.Pink1";

        /// <summary>
        /// Key of brush of Pink2 color
        /// </summary>
        public static string Pink2 { get; } = "Brush.Pink2";

        /// <summary>
        /// Key of brush of Pink3 color
        /// </summary>
        public static string Pink3 { get; } = "Brush.Pink3";

        /// <summary>
        /// Key of brush of Pink4 color
        /// </summary>
        public static string Pink4 { get; } = "Brush.Pink4";

        /// <summary>
        /// Key of brush of Pink5 color
        /// </summary>
        public static string Pink5 { get; } = "Brush.Pink5";

        /// <summary>
        /// Key of brush of Pink6 color
        /// </summary>
        public static string Pink6 { get; } = "Brush.Pink6";

        /// <summary>
        /// Key of brush of Pink7 color
        /// </summary>
        public static string Pink7 { get; } = "Brush.Pink7";

        /// <summary>
        /// Key of brush of Pink8 color
        /// </summary>
        public static string Pink8 { get; } = "Brush.Pink8";

        /// <summary>
        /// Key of brush of Pink9 color
        /// </summary>
        public static string Pink9 { get; } = "Brush.Pink9";

        /// <summary>
        /// Key of brush of Pink10 color
        /// </summary>
        public static string Pink10 { get; } = "Brush.Pink10";

        /**** Purple Text****/

        /// <summary>
        /// Key of brush of Purple1 color
        /// </summary>
        public static string Purple1 { get; } = "Brush.Purple1";

        /// <summary>
        /// Key of brush of Purple2 color
        /// </summary>
        public static string Purple2 { get; } = "Brush.Purple2";

        /// <summary>
        /// Key of brush of Purple3 color
        /// </summary>
        public static string Purple3 { get; } = "Brush.Purple3";

        /// <summary>
        /// Key of brush of Purple4 color
        /// </summary>
        public static string Purple4 { get; } = "Brush.Purple4";

        /// <summary>
        /// Key of brush of Purple5 color
        /// </summary>
        public static string Purple5 { get; } = "Brush.Purple5";

        /// <summary>
        /// Key of brush of Purple6 color
        /// </summary>
        public static string Purple6 { get; } = "Brush.Purple6";

        /// <summary>
        /// Key of brush of Purple7 color
        /// </summary>
        public static string Purple7 { get; } = "Brush.Purple7";

        /// <summary>
        /// Key of brush of Purple8 color
        /// </summary>
        public static string Purple8 { get; } = "Brush.Purple8";

        /// <summary>
        /// Key of brush of Purple9 color
        /// </summary>
        public static string Purple9 { get; } = "Brush.Purple9";

        /// <summary>
        /// Key of brush of Purple10 color
        /// </summary>
        public static string Purple10 { get; } = "Brush.Purple10";

        /**** Gray Text****/

        /// <summary>
        /// Key of brush of Gray1 color
        /// </summary>
        public static string Gray1 { get; } = "Brush.Gray1";

        /// <summary>
        /// Key of brush of Gray2 color
        /// </summary>
        public static string Gray2 { get; } = "Brush.Gray2";

        /// <summary>
        /// Key of brush of Gray3 color
        /// </summary>
        public static string Gray3 { get; } = "Brush.Gray3";

        /// <summary>
        /// Key of brush of Gray4 color
        /// </summary>
        public static string Gray4 { get; } = "Brush.Gray4";

        /// <summary>
        /// Key of brush of Gray5 color
        /// </summary>
        public static string Gray5 { get; } = "Brush.Gray5";

        /// <summary>
        /// Key of brush of Gray6 color
        /// </summary>
        public static string Gray6 { get; } = "Brush.Gray6";

        /// <summary>
        /// Key of brush of Gray7 color
        /// </summary>
        public static string Gray7 { get; } = "Brush.Gray7";

        /// <summary>
        /// Key of brush of Gray8 color
        /// </summary>
        public static string Gray8 { get; } = "Brush.Gray8";

        /// <summary>
        /// Key of brush of Gray9 color
        /// </summary>
        public static string Gray9 { get; } = "Brush.Gray9";

        /// <summary>
        /// Key of brush of Gray10 color
        /// </summary>
        public static string Gray10 { get; } = "Brush.Gray10";
        /// <summary>
        /// 窗口外框
        /// </summary>
        public static string ContainerBorder { get; } = "Brush.ContainerBorder";
        /// <summary>
        /// 文本
        /// </summary>
        public static string Text { get; } = "Brush.Text";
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
        /// 强调色
        /// </summary>
        public static string TextHighlight { get; } = "Brush.TextHighlight";
        /// <summary>
        /// 强调色边框: the accent colour (the theme's highlight), as the futures news bar names it
        /// </summary>
        public static string AccentBorder { get; } = "Brush.TextHighlight";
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
        /// Fill of an icon under the mouse (WeldalioIcon's hover fill key).
        /// </summary>
        public static string WeldalioIconMouseOver { get; } = "WeldalioIcon.MouseOver.Fill";
        /// <summary>
        /// Selected list item while its list has the focus; the list styles' own resource key.
        /// </summary>
        public static string SelectActive { get; } = "ListBoxItem.SelectedActive.Background";
        /// <summary>
        /// Selected list item while its list has lost the focus.
        /// </summary>
        public static string SelectInactive { get; } = "ListBoxItem.SelectedInactive.Background";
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
        /// 纱
        /// </summary>
        public static string Gauze { get; } = "Brush.Gauze";
        /// <summary>
        /// 窗口
        /// </summary>
        public static string Window { get; } = "Brush.Window";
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
        /// 控件
        /// </summary>
        public static string Control { get; } = "Brush.Control";
        /// <summary>
        ///表格头
        /// </summary>
        public static string DataGridHeader { get; } = "Brush.DataGridHeader";
        /// <summary>
        /// 警告色
        /// </summary>
        public static string Alert { get; } = "Brush.Alert";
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
        public static string OtherBorder { get; } = "Brush.WeldalioTag.OtherBorder";
        /// <summary>
        /// This is a separate key from NotificationCenter, so the two can differ per skin.
        /// </summary>
        public static string NotificationCenterWin10 { get; } = "Brush.NotificationCenterWin10";
        public static string KxydHigh { get; } = "Brush.KxydHigh";
        public static string KxydHide { get; } = "Brush.KxydHide";
        /// <summary>
        /// This maps each data key to the palette brush it uses by default. For example, DataRise
        /// uses Red6 and DataFall uses Green6, while CandleFall uses Green5 rather than Green6. It
        /// holds every key in BizKeyList plus "Brush.ControlRise", which has no property of its
        /// own. Static initializers run in the order they appear in the file, so this field must
        /// stay below every property it reads. If it were moved above them, those properties would
        /// still be null and Add would throw, which breaks type initialization for the whole class.
        /// A repeated key in the initializer also throws at type initialization. The field is
        /// public and mutable, so any change to it affects every later lookup in the process.
        /// </summary>
        public static Dictionary<string, string> LinkBrushesDic = new Dictionary<string, string>() {
            {DataRise, Red6 },
            {DataFall, Green6 },
            {CandleRise, Red6 },
            {CandleFall, Green5 },
            {DataUnchanged, Gray9 },
            {DataFieldValue, Cyan6 },
            {SelfSecurityName, Gray9 },
            {SecurityName, Gold8 },
            {DataTrendLine, Blue7 },
            {DataAveLine, Gold7 },
            {NewTrend1, Purple7},
            {NewTrend2, Orange7},
            {NewTrend3, Pink7},
            {PositionLine, Yellow7},
            {"Brush.ControlRise", Red6}
        };
    }
}
