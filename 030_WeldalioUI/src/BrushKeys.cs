namespace Weldalio.UI
{
    /// <summary>
    /// UI层画笔键值的集中定义
    /// </summary>  
    public static class BrushKeys
    {
        /// <summary>
        /// 透明画笔
        /// </summary>
        public const string Transparent = "Brush.Transparent";

        /// <summary>
        /// F1画笔
        /// </summary>
        public const string F1 = "Brush.F1";

        /// <summary>
        /// F2画笔
        /// </summary>
        public const string F2 = "Brush.F2";

        /// <summary>
        /// F3画笔
        /// </summary>
        public const string F3 = "Brush.F3";

        /// <summary>
        /// F4画笔
        /// </summary>
        public const string F4 = "Brush.F4";

        /// <summary>
        /// F5画笔
        /// </summary>
        public const string F5 = "Brush.F5";

        /// <summary>
        /// T1画笔
        /// </summary>
        public const string T1 = "Brush.T1";

        /// <summary>
        /// T2画笔
        /// </summary>
        public const string T2 = "Brush.T2";

        /// <summary>
        /// T3画笔
        /// </summary>
        public const string T3 = "Brush.T3";

        /// <summary>
        /// T4画笔
        /// </summary>
        public const string T4 = "Brush.T4";

        /// <summary>
        /// C1画笔
        /// </summary>
        public const string C1 = "Brush.C1";

        /// <summary>
        /// C2画笔
        /// </summary>
        public const string C2 = "Brush.C2";

        /// <summary>
        /// C3画笔
        /// </summary>
        public const string C3 = "Brush.C3";

        /// <summary>
        /// C4画笔
        /// </summary>
        public const string C4 = "Brush.C4";

        /// <summary>
        /// L1画笔
        /// </summary>
        public const string L1 = "Brush.L1";

        /// <summary>
        /// L2画笔
        /// </summary>
        public const string L2 = "Brush.L2";

        /// <summary>
        /// L3画笔
        /// </summary>
        public const string L3 = "Brush.L3";

        /// <summary>
        /// L4画笔
        /// </summary>
        public const string L4 = "Brush.L4";

        /// <summary>
        /// 数据上涨的画笔
        /// </summary>
        public const string DataRise = "Brush.DataRise";

        /// <summary>
        /// 数据不变的画笔
        /// </summary>
        public const string DataUnchanged = "Brush.DataUnchanged";

        /// <summary>
        /// 数据下跌的画笔
        /// </summary>
        public const string DataFall = "Brush.DataFall";

        /// <summary>
        /// K线图上涨的画笔
        /// </summary>
        public const string CandleRise = "Brush.CandleRise";

        /// <summary>
        /// K线图下跌的画笔
        /// </summary>
        public const string CandleFall = "Brush.CandleFall";

        /// <summary>
        /// 数据区域的栏目值的字体的画笔
        /// </summary>
        public const string DataFieldValue = "Brush.DataFieldValue";

        /// <summary>
        /// 数据区域的趋势线的画笔
        /// </summary>
        public const string DataTrendLine = "Brush.DataTrendLine";

        /// <summary>
        /// 证券名称名称
        /// </summary>
        public const string SelfSecurityName = "Brush.SelfSecurityName";

        /// <summary>
        /// 证券名称名称(为了将文字突出显示，使用了与"Brush.SelfSecurityName"不同的名称)
        /// </summary>
        public const string SecurityName = "Brush.SecurityName";

        //扩展的画笔(彩色)
        //红色
        /// <summary>
        /// 红色1
        /// </summary>
        public const string Red1 = "Brush.Red1";

        /// <summary>
        /// 红色2
        /// </summary>
        public const string Red2 = "Brush.Red2";

        /// <summary>
        /// 红色3
        /// </summary>
        public const string Red3 = "Brush.Red3";

        /// <summary>
        /// 红色4
        /// </summary>
        public const string Red4 = "Brush.Red4";

        /// <summary>
        /// 红色5
        /// </summary>
        public const string Red5 = "Brush.Red5";

        /// <summary>
        /// 红色6
        /// </summary>
        public const string Red6 = "Brush.Red6";

        /// <summary>
        /// 红色7
        /// </summary>
        public const string Red7 = "Brush.Red7";

        /// <summary>
        /// 红色8
        /// </summary>
        public const string Red8 = "Brush.Red8";

        /// <summary>
        /// 红色9
        /// </summary>
        public const string Red9 = "Brush.Red9";

        /// <summary>
        /// 红色10
        /// </summary>
        public const string Red10 = "Brush.Red10";

        //绿色
        /// <summary>
        /// 绿色1
        /// </summary>
        public const string Green1 = "Brush.Green1";

        /// <summary>
        /// 绿色2
        /// </summary>
        public const string Green2 = "Brush.Green2";

        /// <summary>
        /// 绿色3
        /// </summary>
        public const string Green3 = "Brush.Green3";

        /// <summary>
        /// 绿色4
        /// </summary>
        public const string Green4 = "Brush.Green4";

        /// <summary>
        /// 绿色5
        /// </summary>
        public const string Green5 = "Brush.Green5";

        /// <summary>
        /// 绿色6
        /// </summary>
        public const string Green6 = "Brush.Green6";

        /// <summary>
        /// 绿色7
        /// </summary>
        public const string Green7 = "Brush.Green7";

        /// <summary>
        /// 绿色8
        /// </summary>
        public const string Green8 = "Brush.Green8";

        /// <summary>
        /// 绿色9
        /// </summary>
        public const string Green9 = "Brush.Green9";

        /// <summary>
        /// 绿色10
        /// </summary>
        public const string Green10 = "Brush.Green10";

        //蓝色
        /// <summary>
        /// 蓝色1
        /// </summary>
        public const string Blue1 = "Brush.Blue1";

        /// <summary>
        /// 蓝色2
        /// </summary>
        public const string Blue2 = "Brush.Blue2";

        /// <summary>
        /// 蓝色3
        /// </summary>
        public const string Blue3 = "Brush.Blue3";

        /// <summary>
        /// 蓝色4
        /// </summary>
        public const string Blue4 = "Brush.Blue4";

        /// <summary>
        /// 蓝色5
        /// </summary>
        public const string Blue5 = "Brush.Blue5";

        /// <summary>
        /// 蓝色6
        /// </summary>
        public const string Blue6 = "Brush.Blue6";

        /// <summary>
        /// 蓝色7
        /// </summary>
        public const string Blue7 = "Brush.Blue7";

        /// <summary>
        /// 蓝色8
        /// </summary>
        public const string Blue8 = "Brush.Blue8";

        /// <summary>
        /// 蓝色9
        /// </summary>
        public const string Blue9 = "Brush.Blue9";

        /// <summary>
        /// 蓝色10
        /// </summary>
        public const string Blue10 = "Brush.Blue10";

        //深蓝
        /// <summary>
        /// 深蓝色1
        /// </summary>
        public const string DarkBlue1 = "Brush.DarkBlue1";

        /// <summary>
        /// 深蓝色2
        /// </summary>
        public const string DarkBlue2 = "Brush.DarkBlue2";

        /// <summary>
        /// 深蓝色3
        /// </summary>
        public const string DarkBlue3 = "Brush.DarkBlue3";

        /// <summary>
        /// 深蓝色4
        /// </summary>
        public const string DarkBlue4 = "Brush.DarkBlue4";

        /// <summary>
        /// 深蓝色5
        /// </summary>
        public const string DarkBlue5 = "Brush.DarkBlue5";

        /// <summary>
        /// 深蓝色6
        /// </summary>
        public const string DarkBlue6 = "Brush.DarkBlue6";

        /// <summary>
        /// 深蓝色7
        /// </summary>
        public const string DarkBlue7 = "Brush.DarkBlue7";

        /// <summary>
        /// 深蓝色8
        /// </summary>
        public const string DarkBlue8 = "Brush.DarkBlue8";

        /// <summary>
        /// 深蓝色9
        /// </summary>
        public const string DarkBlue9 = "Brush.DarkBlue9";

        /// <summary>
        /// 深蓝色10
        /// </summary>
        public const string DarkBlue10 = "Brush.DarkBlue10";

        //青色
        /// <summary>
        /// 青色1
        /// </summary>
        public const string Cyan1 = "Brush.Cyan1";

        /// <summary>
        /// 青色2
        /// </summary>
        public const string Cyan2 = "Brush.Cyan2";

        /// <summary>
        /// 青色3
        /// </summary>
        public const string Cyan3 = "Brush.Cyan3";

        /// <summary>
        /// 青色4
        /// </summary>
        public const string Cyan4 = "Brush.Cyan4";

        /// <summary>
        /// 青色5
        /// </summary>
        public const string Cyan5 = "Brush.Cyan5";

        /// <summary>
        /// 青色6
        /// </summary>
        public const string Cyan6 = "Brush.Cyan6";

        /// <summary>
        /// 青色7
        /// </summary>
        public const string Cyan7 = "Brush.Cyan7";

        /// <summary>
        /// 青色8
        /// </summary>
        public const string Cyan8 = "Brush.Cyan8";

        /// <summary>
        /// 青色9
        /// </summary>
        public const string Cyan9 = "Brush.Cyan9";

        /// <summary>
        /// 青色10
        /// </summary>
        public const string Cyan10 = "Brush.Cyan10";

        //黄色
        /// <summary>
        /// 黄色1
        /// </summary>
        public const string Yellow1 = "Brush.Yellow1";

        /// <summary>
        /// 黄色2
        /// </summary>
        public const string Yellow2 = "Brush.Yellow2";

        /// <summary>
        /// 黄色3
        /// </summary>
        public const string Yellow3 = "Brush.Yellow3";

        /// <summary>
        /// 黄色4
        /// </summary>
        public const string Yellow4 = "Brush.Yellow4";

        /// <summary>
        /// 黄色5
        /// </summary>
        public const string Yellow5 = "Brush.Yellow5";

        /// <summary>
        /// 黄色6
        /// </summary>
        public const string Yellow6 = "Brush.Yellow6";

        /// <summary>
        /// 黄色7
        /// </summary>
        public const string Yellow7 = "Brush.Yellow7";

        /// <summary>
        /// 黄色8
        /// </summary>
        public const string Yellow8 = "Brush.Yellow8";

        /// <summary>
        /// 黄色9
        /// </summary>
        public const string Yellow9 = "Brush.Yellow9";

        /// <summary>
        /// 黄色10
        /// </summary>
        public const string Yellow10 = "Brush.Yellow10";

        //金色
        /// <summary>
        /// 金色1
        /// </summary>
        public const string Gold1 = "Brush.Gold1";

        /// <summary>
        /// 金色2
        /// </summary>
        public const string Gold2 = "Brush.Gold2";

        /// <summary>
        /// 金色3
        /// </summary>
        public const string Gold3 = "Brush.Gold3";

        /// <summary>
        /// 金色4
        /// </summary>
        public const string Gold4 = "Brush.Gold4";

        /// <summary>
        /// 金色5
        /// </summary>
        public const string Gold5 = "Brush.Gold5";

        /// <summary>
        /// 金色6
        /// </summary>
        public const string Gold6 = "Brush.Gold6";

        /// <summary>
        /// 金色7
        /// </summary>
        public const string Gold7 = "Brush.Gold7";

        /// <summary>
        /// 金色8
        /// </summary>
        public const string Gold8 = "Brush.Gold8";

        /// <summary>
        /// 金色9
        /// </summary>
        public const string Gold9 = "Brush.Gold9";

        /// <summary>
        /// 金色10
        /// </summary>
        public const string Gold10 = "Brush.Gold10";

        //橘色
        /// <summary>
        /// 橘色1
        /// </summary>
        public const string Orange1 = "Brush.Orange1";

        /// <summary>
        /// 橘色2
        /// </summary>
        public const string Orange2 = "Brush.Orange2";

        /// <summary>
        /// 橘色3
        /// </summary>
        public const string Orange3 = "Brush.Orange3";

        /// <summary>
        /// 橘色4
        /// </summary>
        public const string Orange4 = "Brush.Orange4";

        /// <summary>
        /// 橘色5
        /// </summary>
        public const string Orange5 = "Brush.Orange5";

        /// <summary>
        /// 橘色6
        /// </summary>
        public const string Orange6 = "Brush.Orange6";

        /// <summary>
        /// 橘色7
        /// </summary>
        public const string Orange7 = "Brush.Orange7";

        /// <summary>
        /// 橘色8
        /// </summary>
        public const string Orange8 = "Brush.Orange8";

        /// <summary>
        /// 橘色9
        /// </summary>
        public const string Orange9 = "Brush.Orange9";

        /// <summary>
        /// 橘色10
        /// </summary>
        public const string Orange10 = "Brush.Orange10";

        //粉红
        /// <summary>
        /// 粉红1
        /// </summary>
        public const string Pink1 = "Brush.Pink1";

        /// <summary>
        /// 粉红2
        /// </summary>
        public const string Pink2 = "Brush.Pink2";

        /// <summary>
        /// 粉红3
        /// </summary>
        public const string Pink3 = "Brush.Pink3";

        /// <summary>
        /// 粉红4
        /// </summary>
        public const string Pink4 = "Brush.Pink4";

        /// <summary>
        /// 粉红5
        /// </summary>
        public const string Pink5 = "Brush.Pink5";

        /// <summary>
        /// 粉红6
        /// </summary>
        public const string Pink6 = "Brush.Pink6";

        /// <summary>
        /// 粉红7
        /// </summary>
        public const string Pink7 = "Brush.Pink7";

        /// <summary>
        /// 粉红8
        /// </summary>
        public const string Pink8 = "Brush.Pink8";

        /// <summary>
        /// 粉红9
        /// </summary>
        public const string Pink9 = "Brush.Pink9";

        /// <summary>
        /// 粉红10
        /// </summary>
        public const string Pink10 = "Brush.Pink10";

        //紫色
        /// <summary>
        /// 紫色1
        /// </summary>
        public const string Purple1 = "Brush.Purple1";

        /// <summary>
        /// 紫色2
        /// </summary>
        public const string Purple2 = "Brush.Purple2";

        /// <summary>
        /// 紫色3
        /// </summary>
        public const string Purple3 = "Brush.Purple3";

        /// <summary>
        /// 紫色4
        /// </summary>
        public const string Purple4 = "Brush.Purple4";

        /// <summary>
        /// 紫色5
        /// </summary>
        public const string Purple5 = "Brush.Purple5";

        /// <summary>
        /// 紫色6
        /// </summary>
        public const string Purple6 = "Brush.Purple6";

        /// <summary>
        /// 紫色7
        /// </summary>
        public const string Purple7 = "Brush.Purple7";

        /// <summary>
        /// 紫色8
        /// </summary>
        public const string Purple8 = "Brush.Purple8";

        /// <summary>
        /// 紫色9
        /// </summary>
        public const string Purple9 = "Brush.Purple9";

        /// <summary>
        /// 紫色10
        /// </summary>
        public const string Purple10 = "Brush.Purple10";

        //扩展的画笔(灰阶)
        //灰色

        /// <summary>
        /// 灰色1
        /// </summary>
        public const string Gray1 = "Brush.Gray1";

        /// <summary>
        /// 灰色2
        /// </summary>
        public const string Gray2 = "Brush.Gray2";

        /// <summary>
        /// 灰色3
        /// </summary>
        public const string Gray3 = "Brush.Gray3";

        /// <summary>
        /// 灰色4
        /// </summary>
        public const string Gray4 = "Brush.Gray4";

        /// <summary>
        /// 灰色5
        /// </summary>
        public const string Gray5 = "Brush.Gray5";

        /// <summary>
        /// 灰色6
        /// </summary>
        public const string Gray6 = "Brush.Gray6";

        /// <summary>
        /// 灰色7
        /// </summary>
        public const string Gray7 = "Brush.Gray7";

        /// <summary>
        /// 灰色8
        /// </summary>
        public const string Gray8 = "Brush.Gray8";

        /// <summary>
        /// 灰色9
        /// </summary>
        public const string Gray9 = "Brush.Gray9";

        /// <summary>
        /// 灰色10
        /// </summary>
        public const string Gray10 = "Brush.Gray10";
    }
}
