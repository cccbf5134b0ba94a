/*
 * Holds the string names used by the watch settings XML: the root and section element names, the
 * bare item names used when the default file is built, and the "section/name" paths passed to
 * GetValue and SetValue. GetDefaultValue maps a path to the value written when that item is
 * missing from an existing file.
 */
namespace Module.WatchAssist
{
    public sealed class WatchKeys
    {
        #region xml 中的 key
        public const string m_version = "verison";
        public const string WatchAssist = "watch_assist";

        #region 节点名
        /// <summary>
        /// WatchAssistManager spells out "watch_assist", "check_node" and "text_node" as literals,
        /// so renaming these constants alone does not change the file layout.
        /// </summary>
        public const string CheckNode = "check_node";
        public const string TextNode = "text_node";
        #endregion

        #region check_node 中的key
        public const string CJYD = "cjyd";
        public const string DBMR = "dbmr";
        public const string DBMC = "dbmc";
        public const string TDZDBUY = "tdzdbuy";
        public const string TDBDBUY = "tdbdbuy";
        public const string TDZDMSell = "tdzdsell";
        public const string TDBDMSell = "tdbdsell";
        public const string ZSYD = "zsyd";
        public const string FZTB = "fztb";
        public const string DKZTB = "dkztb";
        public const string FDTB = "fdtb";
        public const string DKDTB = "dkdtb";
        public const string JSLS = "jsls";
        public const string MLDY = "mldy";
        public const string GDYD = "gdyd";
        public const string BigBuy = "bigbuy";
        public const string BigSell = "bigsell";
        public const string TractorBuy = "tractorbuy";
        public const string TractorSell = "tractorsell";
        public const string YJWDD = "yjwdd";
        public const string YJWYD = "yjwyd";
        #endregion

        #region text_node 中的 key

        public const string SelVolume = "sel_volume";
        public const string SeLPercent = "sel_percent";
        #endregion
        #endregion

        #region 带路径的key
        #region C_ Keys

        /// <summary>
        /// Each C_ path is CheckNode, a slash and the matching item name, e.g. C_BigBuy =
        /// "check_node/bigbuy". If the two drift apart, lookups miss the stored item and append a
        /// fresh default one.
        /// </summary>
        public const string C_CJYD = "check_node/cjyd";
        public const string C_DBMR = "check_node/dbmr";
        public const string C_DBMC = "check_node/dbmc";
        public const string C_TDZDBUY = "check_node/tdzdbuy";
        public const string C_TDBDBUY = "check_node/tdbdbuy";
        public const string C_TDZDMSell = "check_node/tdzdsell";
        public const string C_TDBDMSell = "check_node/tdbdsell";
        public const string C_ZSYD = "check_node/zsyd";
        public const string C_FZTB = "check_node/fztb";
        public const string C_DKZTB = "check_node/dkztb";
        public const string C_FDTB = "check_node/fdtb";
        public const string C_DKDTB = "check_node/dkdtb";
        public const string C_JSLS = "check_node/jsls";
        public const string C_MLDY = "check_node/mldy";
        public const string C_GDYD = "check_node/gdyd";
        public const string C_BigBuy = "check_node/bigbuy";
        public const string C_BigSell = "check_node/bigsell";
        public const string C_TractorBuy = "check_node/tractorbuy";
        public const string C_TractorSell = "check_node/tractorsell";
        public const string C_YJWDD = "check_node/yjwdd";
        public const string C_YJWYD = "check_node/yjwyd";
        #endregion

        #region T_ 
        /// <summary>
        /// T_ paths address the text_node section the same way.
        /// </summary>
        public const string T_SelVolume = "text_node/sel_volume";
        public const string T_SeLPercent = "text_node/sel_percent";
        #endregion
        #endregion
        /// <summary>
        /// 获取默认值
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultValue(string key)
        {
            // Matches the full path, not the bare name, so "bigbuy" alone falls to the default
            // case. Keys not listed get "false", including both T_ paths and check keys such as
            // C_ZSYD that a new file sets to "true". A missing item can therefore come back with a
            // value different from the one a freshly built file gives it.
            switch (key)
            {
                case C_TDZDBUY:
                    return "true";
                case C_TDBDBUY:
                    return "true";
                case C_TDZDMSell:
                    return "true";
                case C_TDBDMSell:
                    return "true";
                case C_GDYD:
                    return "false";
                case C_BigBuy:
                    return "true";
                case C_BigSell:
                    return "true";
                case C_TractorBuy:
                    return "false";
                case C_TractorSell:
                    return "false";
                case C_YJWDD:
                    return "false";
                case C_YJWYD:
                    return "false";
                default:
                    return "false";
            }
        }
    }
}
