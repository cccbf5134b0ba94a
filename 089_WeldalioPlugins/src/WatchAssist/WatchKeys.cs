/*
 * Names the sections and items of the watch-assistant settings file and joins them into the
 * "section/name" paths that WatchAssistManager.GetValue and SetValue split on '/'. GetDefaultValue
 * supplies the value stored for a path that has no item in the file yet.
 */
namespace Weldalio.Plugins.WatchAssist
{
    public static class WatchKeys
    {
        public const string m_version = @"verison";

        //盯盘助手配置文件节点名称
        public const string WatchAssist = "watch_assist"; //根节点
        /// <summary>
        /// These equal the section element names that create_xml writes, so the paths below find
        /// those sections.
        /// </summary>
        public const string CheckNode = "check_node";     //复选框节点
        public const string TextNode = "text_node";       //文本框节点

        /// <summary>
        /// Each item name equals a name attribute that create_xml writes. Renaming one here would
        /// make existing files miss it, and GetValue would then add a new item under the new name
        /// with its default.
        /// </summary>
        public const string CJYD = "cjyd";                //成交异动
        public const string DBMR = "dbmr";                //单笔买入
        public const string DBMC = "dbmc";                //单笔卖出

        public const string TDZDBUY = "tdzdbuy";          //逐笔大单买
        public const string TDBDBUY = "tdbdbuy";          //并笔大单买
        public const string TDZDMSell = "tdzdsell";       //逐笔大单卖
        public const string TDBDMSell = "tdbdsell";       //并笔大单卖
        public const string ZSYD = "zsyd";                //指数异动

        public const string FZTB = "fztb";                //封涨停板
        public const string DKZTB = "dkztb";              //打开涨停板
        public const string FDTB = "fdtb";                //封跌停板
        public const string DKDTB = "dkdtb";              //打开跌停板

        public const string JSLS = "jsls";
        public const string MLDY = "mldy";
        public const string GDYD = "gdyd";                //高点异动

        public const string BigBuy = "bigbuy";            //主力资金买入
        public const string BigSell = "bigsell";          //主力资金卖出
        public const string TractorBuy = "tractorbuy";    //拖拉机买入
        public const string TractorSell = "tractorsell";  //拖拉机卖出

        public const string YJWDD = "yjwdd";              //一键挖掘底
        public const string YJWYD = "yjwyd";              //一键挖掘顶

        public const string SelVolume = "sel_volume";       //选股量比
        public const string SeLPercent = "sel_percent";     //选股涨速

        //盯盘助手配置文件项路径
        public const string C_CJYD = WatchKeys.CheckNode + "/" + WatchKeys.CJYD;
        /// <summary>
        /// Each path is the section, a slash and the item name; for example, C_DBMR is
        /// "check_node/dbmr".
        /// </summary>
        public const string C_DBMR = WatchKeys.CheckNode + "/" + WatchKeys.DBMR;
        public const string C_DBMC = WatchKeys.CheckNode + "/" + WatchKeys.DBMC;
        public const string C_TDZDBUY = WatchKeys.CheckNode + "/" + WatchKeys.TDZDBUY;
        public const string C_TDBDBUY = WatchKeys.CheckNode + "/" + WatchKeys.TDBDBUY;
        public const string C_TDZDMSell = WatchKeys.CheckNode + "/" + WatchKeys.TDZDMSell;
        public const string C_TDBDMSell = WatchKeys.CheckNode + "/" + WatchKeys.TDBDMSell;
        public const string C_ZSYD = WatchKeys.CheckNode + "/" + WatchKeys.ZSYD;
        public const string C_FZTB = WatchKeys.CheckNode + "/" + WatchKeys.FZTB;
        public const string C_DKZTB = WatchKeys.CheckNode + "/" + WatchKeys.DKZTB;
        public const string C_FDTB = WatchKeys.CheckNode + "/" + WatchKeys.FDTB;
        public const string C_DKDTB = WatchKeys.CheckNode + "/" + WatchKeys.DKDTB;
        public const string C_JSLS = WatchKeys.CheckNode + "/" + WatchKeys.JSLS;
        public const string C_MLDY = WatchKeys.CheckNode + "/" + WatchKeys.MLDY;
        public const string C_GDYD = WatchKeys.CheckNode + "/" + WatchKeys.GDYD;
        public const string C_BigBuy = WatchKeys.CheckNode + "/" + WatchKeys.BigBuy;
        public const string C_BigSell = WatchKeys.CheckNode + "/" + WatchKeys.BigSell;
        public const string C_TractorBuy = WatchKeys.CheckNode + "/" + WatchKeys.TractorBuy;
        public const string C_TractorSell = WatchKeys.CheckNode + "/" + WatchKeys.TractorSell;
        public const string C_YJWDD = WatchKeys.CheckNode + "/" + WatchKeys.YJWDD;
        public const string C_YJWYD = WatchKeys.CheckNode + "/" + WatchKeys.YJWYD;

        /// <summary>
        /// These resolve to "text_node/sel_volume" and "text_node/sel_percent".
        /// </summary>
        public const string T_SelVolume = WatchKeys.TextNode + "/" + WatchKeys.SelVolume;
        public const string T_SeLPercent = WatchKeys.TextNode + "/" + WatchKeys.SeLPercent;

        
        //获取配置项的默认值
        public static string GetDefaultValue(string key)
        {
            // Each explicit case returns the same default that create_xml writes for that key. Any
            // other key, listed or unknown, falls through to default and gets "false". For
            // example, GetDefaultValue(C_BigBuy) returns "true", while GetDefaultValue("x/y")
            // returns "false".
            switch (key)
            {
                case WatchKeys.C_TDZDBUY:
                    return "true";
                case WatchKeys.C_TDBDBUY:
                    return "true";
                case WatchKeys.C_TDZDMSell:
                    return "true";
                case WatchKeys.C_TDBDMSell:
                    return "true";
                case WatchKeys.C_GDYD:
                    return "false";
                case WatchKeys.C_BigBuy:
                    return "true";
                case WatchKeys.C_BigSell:
                    return "true";
                case WatchKeys.C_TractorBuy:
                    return "false";
                case WatchKeys.C_TractorSell:
                    return "false";
                case WatchKeys.C_YJWDD:
                    return "false";
                case WatchKeys.C_YJWYD:
                    return "false";
                default:
                    return "false";
            }
        }

    }
}
