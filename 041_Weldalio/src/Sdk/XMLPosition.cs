namespace Weldalio.Sdk
{
    /// <summary>
    /// 小窗口配置的XML节点名称
    /// </summary>
    public class XMLPosition
    {

        /// <summary>
        /// 根节点
        /// </summary>
        public static readonly string rootNodeName = "UserIndexConfig";

        /// <summary>
        /// 保存配置的节点名称
        /// </summary>
        public static readonly string ConfigState = "State";


        /// <summary>
        /// 上次保存设置时，是否选中A股节点
        /// </summary>
        public static readonly string IsSeletionedStockA = "IsA";

        /// <summary>
        /// 上次保存设置时，是否选中HK股节点
        /// </summary>
        public static readonly string IsSeletionedHK = "IsHK";

        /// <summary>
        /// 上次保存设置时，是否选中USA股节点
        /// </summary>
        public static readonly string IsSeletionedUSA = "IsUSA";

        /// <summary>
        /// 上次保存设置时，是否选中Self股节点
        /// </summary>
        public static readonly string IsSeletionedSelf = "IsSelf";

        /// <summary>
        /// 上次保存设置时，是否选中期货节点
        /// </summary>
        public static readonly string IsSelectionedFutures = "IsFutures";
        //节点的内容
        public static readonly string Seletioned = "true";
        /// <summary>
        /// Selection flags are stored as these literal strings, so a reader should compare against
        /// them rather than parse a bool.
        /// </summary>
        public static readonly string NotSeletioned = "false";

        /// <summary>
        /// A股节点名称
        /// </summary>
        public static readonly string StockA = "A";

        /// <summary>
        /// 可展示数据个数的节点名称（使用在A股/USA股/HK股/Self股）
        /// </summary>
        public static readonly string Acount = "acount";
        /// <summary>
        /// Stored as text like every other node value; callers convert it to a number themselves.
        /// </summary>
        public static readonly string DefaultAcount = "4";

        /// <summary>
        /// USA股节点名称
        /// </summary>
        public static readonly string USA = "USA";

        /// <summary>
        /// HK股节点名称
        /// </summary>
        public static readonly string HK = "HK";

        /// <summary>
        /// Self股节点名称
        /// </summary>
        public static readonly string Self = "Self";


        /// <summary>
        /// A股第一个节点
        /// </summary>
        public static readonly string StockA_one = "A1";
        /// <summary>
        /// A股第二个节点
        /// </summary>
        public static readonly string StockA_two = "A2";
        /// <summary>
        /// A股第三个节点
        /// </summary>
        public static readonly string StockA_three = "A3";
        /// <summary>
        /// A股第四个节点
        /// </summary>
        public static readonly string StockA_four = "A4";
        /// <summary>
        /// A股第五个节点
        /// </summary>
        public static readonly string StockA_five = "A5";

        /// <summary>
        /// HK股第一个节点
        /// </summary>
        public static readonly string HK_one = "H1";
        /// <summary>
        /// HK股第二个节点
        /// </summary>
        public static readonly string HK_two = "H2";
        /// <summary>
        /// HK股第三个节点
        /// </summary>
        public static readonly string HK_three = "H3";

        /// <summary>
        /// USA股第一个节点
        /// </summary>
        public static readonly string USA_one = "U1";
        /// <summary>
        /// USA股第二个节点
        /// </summary>
        public static readonly string USA_two = "U2";
        /// <summary>
        /// USA股第三个节点
        /// </summary>
        public static readonly string USA_three = "U3";

        /// <summary>
        /// Self股第一个节点
        /// </summary>
        public static readonly string Self_one = "S1";
        /// <summary>
        /// Self股第二个节点
        /// </summary>
        public static readonly string Self_two = "S2";
        /// <summary>
        /// Self股第三个节点
        /// </summary>
        public static readonly string Self_three = "S3";

        /// <summary>
        /// 期货节点名称与其下的两项
        /// </summary>
        public static readonly string ChinaFutures = "ChinaFutures";
        public static readonly string ChinaFuturesOne = "F1";
        public static readonly string ChinaFuturesTwo = "F2";



        #region 存储节点
        /// <summary>
        /// 股票代码节点
        /// </summary>
        public static readonly string security_code = "code";
        /// <summary>
        /// 股票市场节点
        /// </summary>
        public static readonly string security_market = "market";
        /// <summary>
        /// 股票名称节点（保留）
        /// </summary>
        public static readonly string security_name="name";
        #endregion

        /// <summary>
        /// 股票来源节点
        /// </summary>
        public static readonly string IsWhereFrom = "IsWhereFrom";
        /// <summary>
        /// The default source shares the value "userControl" with IsFromUserControl, so a saved
        /// entry cannot tell the two apart.
        /// </summary>
        public static readonly string IsFromDefault = "userControl";
        /// <summary>
        /// These source strings differ from the IsWhereFrom enum names ("userControl" against
        /// userCtrl), so converting between them needs an explicit mapping, not ToString or
        /// Enum.Parse.
        /// </summary>
        public static readonly string IsFromTxt = "txt";
        public static readonly string IsFromUserControl = "userControl";
    }
}
