namespace Weldalio.Context.Misc
{
    /// <summary>
    /// Saved layout and state keys. The string values are persisted, so changing one loses the
    /// value stored under the old key.
    /// </summary>
    public sealed class WeldalioFunctionkeys
    {
        #region private   
        /// <summary>
        /// 自选股上部分选中索引
        /// </summary>
        public const string selfstock_top_selectindex = "selfstock_top_selectindex";
        /// <summary>
        /// 自选股下部分选中索引
        /// </summary>
        public const string selfstock_bottom_selectindex = "selfstock_bottom_selectindex";
        /// <summary>
        /// 题材热点上部分选中索引
        /// </summary>
        public const string hotblock_top_selectindex = "hotblock_top_selectindex";
        /// <summary>
        /// 题材热点下部分选中索引
        /// </summary>
        public const string hotblock_bottom_selectindex = "hotblock_bottom_selectindex";
        /// <summary>
       /// 自选股宽度
       /// </summary>
        public const string selfstock_width = "selfstock_width";
        /// <summary>
        /// 沪深
        /// </summary>
        public const string ChinaMarketWidth = "ChinaMarketWidth";
        /// <summary>
        /// 美股
        /// </summary>
        public const string UsaMarketWidth = "UsaMarketWidth";
        /// <summary>
        /// 环球市场（港股）
        /// </summary>
        public const string GlobalMarketWidth = "GlobalMarketWidth";

        /// <summary>
        /// 期货基金
        /// </summary>
        public const string FutureMarketWidth = "FutureMarketWidth";

        /// <summary>
        /// 境外
        /// </summary>
        public const string OutDiseMarketWidth = "OutDiseMarketWidth";

        /// <summary>
        /// 外汇
        /// </summary>
        public const string ForeExchangedMarketWidth = "ForeExchangedMarketWidth";

        /// <summary>
        /// 国内债券
        /// </summary>
        public const string BondsMarketWidth = "BondsMarketWidth";
        /// <summary>
        /// 右侧最小宽度
        /// </summary>
        public const string RightMinWidth = "rightMinWidth";
        /// <summary>
        /// 右侧最大宽度
        /// </summary>
        public const string RightMaxWidth = "rightMaxWidth";
        /// <summary>
        /// 右侧实际宽度
        /// </summary>
        public const string RightActualWidth = "rightActualWidth";
        /// <summary>
        /// 英港A股(eg.A50)
        /// </summary>
        public const string UKMarketWidth = "UKMarketWidth";

        /// <summary>
        /// 板块地图
        /// </summary>
        public const string BlockStrageWidth = "BlockStrageWidth";
        /// <summary>
        /// 自定义板块
        /// </summary>
        public const string CustomBlockWidth = "CustomBlockWidth";
        /// <summary>
        /// 涨停分析
        /// </summary>
        public const string limitUpAnalyseWidth = "limitUpAnalyseWidth";
        /// <summary>
        /// 大盘云图
        /// </summary>
        public const string MarketCloudMapWidth = "MarketCloudMapWidth";
        /// <summary>
        /// 最近浏览
        /// </summary>
        public const string RecentBrowserWidth = "RecentBrowserWidth";
        /// <summary>
        /// 题材归集
        /// </summary>
        public const string BlockSameColWidth = "BlockSameColWidth";
        /// <summary>
        /// 智能分组
        /// </summary>
        public const string InterlligentGroupingWidth = "InterlligentGroupingWidth";

        /// <summary>
        /// 标记界面是不是完整版
        /// </summary>
        public const string IsBTSShow = "IsBTSShow";
        /// <summary>
        /// 板块行情没权限时界面的比例
        /// </summary>
        public const string FutureChainRatio = "FutureChainRatio";

        /// <summary>
        /// 检查
        /// </summary>
        public const string CheckLowSecurityUserTime = "CheckLowSecurityUserTime";

        /// <summary>
        /// 条件选股
        /// </summary>
        public const string ConditionPickStockWidth = "ConditionPickStockWidth";

        /// <summary>
        /// 沪深京 A股
        /// </summary>
        public const string HSJWidth = "HSJWidth";

        /// <summary>
        /// 热门板块
        /// </summary>
        public const string HotBlockWidth = "HotBlockWidth";

        /// <summary>
        /// 深港通HK
        /// </summary>
        public const string SsHkWidth = "SsHkWidth";

        /// <summary>
        /// 沪深指数
        /// </summary>
        public const string HSIndexWidth = "HSIndexWidth";

        /// <summary>
        /// A股
        /// </summary>
        public const string HSStockAWidth = "HSStockAWidth";

        /// <summary>
        /// B股
        /// </summary>
        public const string HSStockBWidth = "HSStockBWidth";

        /// <summary>
        /// 行业板块
        /// </summary>
        public const string HSBlockWidth = "HSBlockWidth";

        /// <summary>
        /// 港股通
        /// </summary>
        public const string HSGTWidth = "HSGTWidth";

        /// <summary>
        /// 科创板
        /// </summary>
        public const string KCBWidth = "KCBWidth";

        /// <summary>
        /// CDR板（创新企业存托凭证）
        /// </summary>
        public const string CDRWidth = "CDRWidth";

        /// <summary>
        /// 股指期货
        /// </summary>
        public const string IndexFutureWidth = "IndexFutureWidth";
        /// <summary>
        /// 基金
        /// </summary>
        public const string FundWidth = "FundWidth";
        /// <summary>
        /// 沪深京REITs
        /// </summary>
        public const string REITsWidth = "REITsWidth";

        /// <summary>
        /// 沪深京 资金流向
        /// </summary>
        public const string CapitalFlowWidth = "CapitalFlowWidth";

        /// <summary>
        /// 左侧导航栏 宽度
        /// </summary>
        public const string LeftSideBarWidth = "LeftSideBarWidth";

        #endregion
    }
}
