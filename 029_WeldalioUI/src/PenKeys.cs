namespace Weldalio.UI
{

    /// <summary>
    /// Key of Color/Pen/Pen .NET object located
    /// in accordance with different colors/pens/pens-types
    /// </summary>
    public sealed class PenKeys
    {
        /// <summary>
        /// Private so the class cannot be instantiated; its members are static. The first eight
        /// keys match the first eight entries of BrushKeys.BizKeyList, but with a "Pen." prefix
        /// instead of "Brush.". The color keys follow the same ten-step palette names as BrushKeys.
        /// A pen key only resolves if the theme defines a resource under that exact "Pen." name.
        /// </summary>
        private PenKeys()
        {
        }

        /// <summary>
        /// Key of pen of data rise field
        /// </summary>
        public static string DataRise { get; } = "Pen.DataRise";

        /// <summary>
        /// Key of pen of data unchanged field
        /// </summary>
        public static string DataUnchanged { get; } = "Pen.DataUnchanged";

        /// <summary>
        /// Key of pen of data fall field
        /// </summary>
        public static string DataFall { get; } = "Pen.DataFall";

        /// <summary>
        /// Key of pen of candle rise field
        /// </summary>
        public static string CandleRise { get; } = "Pen.CandleRise";

        /// <summary>
        /// Key of pen of candle fall field
        /// </summary>
        public static string CandleFall { get; } = "Pen.CandleFall";

        /// <summary>
        /// Key of pen of main field value
        /// </summary>
        public static string DataFieldValue { get; } = "Pen.DataFieldValue";

        /// <summary>
        /// Key of pen of data trend line
        /// </summary>
        public static string DataTrendLine { get; } = "Pen.DataTrendLine";

        /// <summary>
        /// Key of pen of data average line
        /// </summary>
        public static string DataAveLine { get; } = "Pen.DataAveLine";

        /**** Red Text****/

        /// <summary>
        /// Key of pen of red1 color
        /// </summary>
        public static string Red1 { get; } = "Pen.Red1";

        /// <summary>
        /// Key of pen of red2 color
        /// </summary>
        public static string Red2 { get; } = "Pen.Red2";

        /// <summary>
        /// Key of pen of red3 color
        /// </summary>
        public static string Red3 { get; } = "Pen.Red3";

        /// <summary>
        /// Key of pen of red4 color
        /// </summary>
        public static string Red4 { get; } = "Pen.Red4";

        /// <summary>
        /// Key of pen of red5 color
        /// </summary>
        public static string Red5 { get; } = "Pen.Red5";

        /// <summary>
        /// Key of pen of red6 color
        /// </summary>
        public static string Red6 { get; } = "Pen.Red6";

        /// <summary>
        /// Key of pen of red7 color
        /// </summary>
        public static string Red7 { get; } = "Pen.Red7";

        /// <summary>
        /// Key of pen of red8 color
        /// </summary>
        public static string Red8 { get; } = "Pen.Red8";

        /// <summary>
        /// Key of pen of red9 color
        /// </summary>
        public static string Red9 { get; } = "Pen.Red9";

        /// <summary>
        /// Key of pen of red10 color
        /// </summary>
        public static string Red10 { get; } = "Pen.Red10";

        /**** Green Text****/

        /// <summary>
        /// Key of pen of Green1 color
        /// </summary>
        public static string Green1 { get; } = "Pen.Green1";

        /// <summary>
        /// Key of pen of Green2 color
        /// </summary>
        public static string Green2 { get; } = "Pen.Green2";

        /// <summary>
        /// Key of pen of Green3 color
        /// </summary>
        public static string Green3 { get; } = "Pen.Green3";

        /// <summary>
        /// Key of pen of Green4 color
        /// </summary>
        public static string Green4 { get; } = "Pen.Green4";

        /// <summary>
        /// Key of pen of Green5 color
        /// </summary>
        public static string Green5 { get; } = "Pen.Green5";

        /// <summary>
        /// Key of pen of Green6 color
        /// </summary>
        public static string Green6 { get; } = "Pen.Green6";

        /// <summary>
        /// Key of pen of Green7 color
        /// </summary>
        public static string Green7 { get; } = "Pen.Green7";

        /// <summary>
        /// Key of pen of Green8 color
        /// </summary>
        public static string Green8 { get; } = "Pen.Green8";

        /// <summary>
        /// Key of pen of Green9 color
        /// </summary>
        public static string Green9 { get; } = "Pen.Green9";

        /// <summary>
        /// Key of pen of Green10 color
        /// </summary>
        public static string Green10 { get; } = "Pen.Green10";

        /**** Blue Text****/

        /// <summary>
        /// Key of pen of Blue1 color
        /// </summary>
        public static string Blue1 { get; } = "Pen.Blue1";

        /// <summary>
        /// Key of pen of Blue2 color
        /// </summary>
        public static string Blue2 { get; } = "Pen.Blue2";

        /// <summary>
        /// Key of pen of Blue3 color
        /// </summary>
        public static string Blue3 { get; } = "Pen.Blue3";

        /// <summary>
        /// Key of pen of Blue4 color
        /// </summary>
        public static string Blue4 { get; } = "Pen.Blue4";

        /// <summary>
        /// Key of pen of Blue5 color
        /// </summary>
        public static string Blue5 { get; } = "Pen.Blue5";

        /// <summary>
        /// Key of pen of Blue6 color
        /// </summary>
        public static string Blue6 { get; } = "Pen.Blue6";

        /// <summary>
        /// Key of pen of Blue7 color
        /// </summary>
        public static string Blue7 { get; } = "Pen.Blue7";

        /// <summary>
        /// Key of pen of Blue8 color
        /// </summary>
        public static string Blue8 { get; } = "Pen.Blue8";

        /// <summary>
        /// Key of pen of Blue9 color
        /// </summary>
        public static string Blue9 { get; } = "Pen.Blue9";

        /// <summary>
        /// Key of pen of Blue10 color
        /// </summary>
        public static string Blue10 { get; } = "Pen.Blue10";

        /**** DarkBlue Text****/

        /// <summary>
        /// Key of pen of DarkBlue1 color
        /// </summary>
        public static string DarkBlue1 { get; } = "Pen.DarkBlue1";

        /// <summary>
        /// Key of pen of DarkBlue2 color
        /// </summary>
        public static string DarkBlue2 { get; } = "Pen.DarkBlue2";

        /// <summary>
        /// Key of pen of DarkBlue3 color
        /// </summary>
        public static string DarkBlue3 { get; } = "Pen.DarkBlue3";

        /// <summary>
        /// Key of pen of DarkBlue4 color
        /// </summary>
        public static string DarkBlue4 { get; } = "Pen.DarkBlue4";

        /// <summary>
        /// Key of pen of DarkBlue5 color
        /// </summary>
        public static string DarkBlue5 { get; } = "Pen.DarkBlue5";

        /// <summary>
        /// Key of pen of DarkBlue6 color
        /// </summary>
        public static string DarkBlue6 { get; } = "Pen.DarkBlue6";

        /// <summary>
        /// Key of pen of DarkBlue7 color
        /// </summary>
        public static string DarkBlue7 { get; } = "Pen.DarkBlue7";

        /// <summary>
        /// Key of pen of DarkBlue8 color
        /// </summary>
        public static string DarkBlue8 { get; } = "Pen.DarkBlue8";

        /// <summary>
        /// Key of pen of DarkBlue9 color
        /// </summary>
        public static string DarkBlue9 { get; } = "Pen.DarkBlue9";

        /// <summary>
        /// Key of pen of DarkBlue10 color
        /// </summary>
        public static string DarkBlue10 { get; } = "Pen.DarkBlue10";

        /**** Cyan Text****/

        /// <summary>
        /// Key of pen of Cyan1 color
        /// </summary>
        public static string Cyan1 { get; } = "Pen.Cyan1";

        /// <summary>
        /// Key of pen of Cyan2 color
        /// </summary>
        public static string Cyan2 { get; } = "Pen.Cyan2";

        /// <summary>
        /// Key of pen of Cyan3 color
        /// </summary>
        public static string Cyan3 { get; } = "Pen.Cyan3";

        /// <summary>
        /// Key of pen of Cyan4 color
        /// </summary>
        public static string Cyan4 { get; } = "Pen.Cyan4";

        /// <summary>
        /// Key of pen of Cyan5 color
        /// </summary>
        public static string Cyan5 { get; } = "Pen.Cyan5";

        /// <summary>
        /// Key of pen of Cyan6 color
        /// </summary>
        public static string Cyan6 { get; } = "Pen.Cyan6";

        /// <summary>
        /// Key of pen of Cyan7 color
        /// </summary>
        public static string Cyan7 { get; } = "Pen.Cyan7";

        /// <summary>
        /// Key of pen of Cyan8 color
        /// </summary>
        public static string Cyan8 { get; } = "Pen.Cyan8";

        /// <summary>
        /// Key of pen of Cyan9 color
        /// </summary>
        public static string Cyan9 { get; } = "Pen.Cyan9";

        /// <summary>
        /// Key of pen of Cyan10 color
        /// </summary>
        public static string Cyan10 { get; } = "Pen.Cyan10";

        /**** Yellow Text****/

        /// <summary>
        /// Key of pen of Yellow1 color
        /// </summary>
        public static string Yellow1 { get; } = "Pen.Yellow1";

        /// <summary>
        /// Key of pen of Yellow2 color
        /// </summary>
        public static string Yellow2 { get; } = "Pen.Yellow2";

        /// <summary>
        /// Key of pen of Yellow3 color
        /// </summary>
        public static string Yellow3 { get; } = "Pen.Yellow3";

        /// <summary>
        /// Key of pen of Yellow4 color
        /// </summary>
        public static string Yellow4 { get; } = "Pen.Yellow4";

        /// <summary>
        /// Key of pen of Yellow5 color
        /// </summary>
        public static string Yellow5 { get; } = "Pen.Yellow5";

        /// <summary>
        /// Key of pen of Yellow6 color
        /// </summary>
        public static string Yellow6 { get; } = "Pen.Yellow6";

        /// <summary>
        /// Key of pen of Yellow7 color
        /// </summary>
        public static string Yellow7 { get; } = "Pen.Yellow7";

        /// <summary>
        /// Key of pen of Yellow8 color
        /// </summary>
        public static string Yellow8 { get; } = "Pen.Yellow8";

        /// <summary>
        /// Key of pen of Yellow9 color
        /// </summary>
        public static string Yellow9 { get; } = "Pen.Yellow9";

        /// <summary>
        /// Key of pen of Yellow10 color
        /// </summary>
        public static string Yellow10 { get; } = "Pen.Yellow10";

        /**** Gold Text****/

        /// <summary>
        /// Key of pen of Gold1 color
        /// </summary>
        public static string Gold1 { get; } = "Pen.Gold1";

        /// <summary>
        /// Key of pen of Gold2 color
        /// </summary>
        public static string Gold2 { get; } = "Pen.Gold2";

        /// <summary>
        /// Key of pen of Gold3 color
        /// </summary>
        public static string Gold3 { get; } = "Pen.Gold3";

        /// <summary>
        /// Key of pen of Gold4 color
        /// </summary>
        public static string Gold4 { get; } = "Pen.Gold4";

        /// <summary>
        /// Key of pen of Gold5 color
        /// </summary>
        public static string Gold5 { get; } = "Pen.Gold5";

        /// <summary>
        /// Key of pen of Gold6 color
        /// </summary>
        public static string Gold6 { get; } = "Pen.Gold6";

        /// <summary>
        /// Key of pen of Gold7 color
        /// </summary>
        public static string Gold7 { get; } = "Pen.Gold7";

        /// <summary>
        /// Key of pen of Gold8 color
        /// </summary>
        public static string Gold8 { get; } = "Pen.Gold8";

        /// <summary>
        /// Key of pen of Gold9 color
        /// </summary>
        public static string Gold9 { get; } = "Pen.Gold9";

        /// <summary>
        /// Key of pen of Gold10 color
        /// </summary>
        public static string Gold10 { get; } = "Pen.Gold10";

        /**** Orange Text****/

        /// <summary>
        /// Key of pen of Orange1 color
        /// </summary>
        public static string Orange1 { get; } = "Pen.Orange1";

        /// <summary>
        /// Key of pen of Orange2 color
        /// </summary>
        public static string Orange2 { get; } = "Pen.Orange2";

        /// <summary>
        /// Key of pen of Orange3 color
        /// </summary>
        public static string Orange3 { get; } = "Pen.Orange3";

        /// <summary>
        /// Key of pen of Orange4 color
        /// </summary>
        public static string Orange4 { get; } = "Pen.Orange4";

        /// <summary>
        /// Key of pen of Orange5 color
        /// </summary>
        public static string Orange5 { get; } = "Pen.Orange5";

        /// <summary>
        /// Key of pen of Orange6 color
        /// </summary>
        public static string Orange6 { get; } = "Pen.Orange6";

        /// <summary>
        /// Key of pen of Orange7 color
        /// </summary>
        public static string Orange7 { get; } = "Pen.Orange7";

        /// <summary>
        /// Key of pen of Orange8 color
        /// </summary>
        public static string Orange8 { get; } = "Pen.Orange8";

        /// <summary>
        /// Key of pen of Orange9 color
        /// </summary>
        public static string Orange9 { get; } = "Pen.Orange9";

        /// <summary>
        /// Key of pen of Orange10 color
        /// </summary>
        public static string Orange10 { get; } = "Pen.Orange10";

        /**** Pink Text****/

        /// <summary>
        /// Key of pen of Pink1 color
        /// </summary>
        public static string Pink1 { get; } = "Pen.Pink1";

        /// <summary>
        /// Key of pen of Pink2 color
        /// </summary>
        public static string Pink2 { get; } = "Pen.Pink2";

        /// <summary>
        /// Key of pen of Pink3 color
        /// </summary>
        public static string Pink3 { get; } = "Pen.Pink3";

        /// <summary>
        /// Key of pen of Pink4 color
        /// </summary>
        public static string Pink4 { get; } = "Pen.Pink4";

        /// <summary>
        /// Key of pen of Pink5 color
        /// </summary>
        public static string Pink5 { get; } = "Pen.Pink5";

        /// <summary>
        /// Key of pen of Pink6 color
        /// </summary>
        public static string Pink6 { get; } = "Pen.Pink6";

        /// <summary>
        /// Key of pen of Pink7 color
        /// </summary>
        public static string Pink7 { get; } = "Pen.Pink7";

        /// <summary>
        /// Key of pen of Pink8 color
        /// </summary>
        public static string Pink8 { get; } = "Pen.Pink8";

        /// <summary>
        /// Key of pen of Pink9 color
        /// </summary>
        public static string Pink9 { get; } = "Pen.Pink9";

        /// <summary>
        /// Key of pen of Pink10 color
        /// </summary>
        public static string Pink10 { get; } = "Pen.Pink10";

        /**** Purple Text****/

        /// <summary>
        /// Key of pen of Purple1 color
        /// </summary>
        public static string Purple1 { get; } = "Pen.Purple1";

        /// <summary>
        /// Key of pen of Purple2 color
        /// </summary>
        public static string Purple2 { get; } = "Pen.Purple2";

        /// <summary>
        /// Key of pen of Purple3 color
        /// </summary>
        public static string Purple3 { get; } = "Pen.Purple3";

        /// <summary>
        /// Key of pen of Purple4 color
        /// </summary>
        public static string Purple4 { get; } = "Pen.Purple4";

        /// <summary>
        /// Key of pen of Purple5 color
        /// </summary>
        public static string Purple5 { get; } = "Pen.Purple5";

        /// <summary>
        /// Key of pen of Purple6 color
        /// </summary>
        public static string Purple6 { get; } = "Pen.Purple6";

        /// <summary>
        /// Key of pen of Purple7 color
        /// </summary>
        public static string Purple7 { get; } = "Pen.Purple7";

        /// <summary>
        /// Key of pen of Purple8 color
        /// </summary>
        public static string Purple8 { get; } = "Pen.Purple8";

        /// <summary>
        /// Key of pen of Purple9 color
        /// </summary>
        public static string Purple9 { get; } = "Pen.Purple9";

        /// <summary>
        /// Key of pen of Purple10 color
        /// </summary>
        public static string Purple10 { get; } = "Pen.Purple10";

        /**** Gray Text****/

        /// <summary>
        /// Key of pen of Gray1 color
        /// </summary>
        public static string Gray1 { get; } = "Pen.Gray1";

        /// <summary>
        /// Key of pen of Gray2 color
        /// </summary>
        public static string Gray2 { get; } = "Pen.Gray2";

        /// <summary>
        /// Key of pen of Gray3 color
        /// </summary>
        public static string Gray3 { get; } = "Pen.Gray3";

        /// <summary>
        /// Key of pen of Gray4 color
        /// </summary>
        public static string Gray4 { get; } = "Pen.Gray4";

        /// <summary>
        /// Key of pen of Gray5 color
        /// </summary>
        public static string Gray5 { get; } = "Pen.Gray5";

        /// <summary>
        /// Key of pen of Gray6 color
        /// </summary>
        public static string Gray6 { get; } = "Pen.Gray6";

        /// <summary>
        /// Key of pen of Gray7 color
        /// </summary>
        public static string Gray7 { get; } = "Pen.Gray7";

        /// <summary>
        /// Key of pen of Gray8 color
        /// </summary>
        public static string Gray8 { get; } = "Pen.Gray8";

        /// <summary>
        /// Key of pen of Gray9 color
        /// </summary>
        public static string Gray9 { get; } = "Pen.Gray9";

        /// <summary>
        /// Key of pen of Gray10 color
        /// </summary>
        public static string Gray10 { get; } = "Pen.Gray10";
    }
}
