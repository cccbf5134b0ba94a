namespace Weldalio.Core.DataModel.Enums
{
    /// <summary>
    /// kinds of info to get
    /// </summary>
    public enum InfoType
    {
        /// <summary>
        /// bad is the only negative member.
        /// </summary>
        bad = -1,
        /// <summary>
        /// Decimal and hex members mix: 0x00002001 is 8193, 0x00008001 is 32769 and 0x00008003 is
        /// 32771, so hk_news at 32770 sits between them.
        /// </summary>
        histroy_time = 2053,
        real_time = 2054,
        /// <summary>
        /// 同花顺数据
        /// </summary>
        jalsavan_news_report = 0x00002001,
        /// <summary>
        /// 个股资讯
        /// </summary>
        stock_info = 14339,
        /// <summary>
        /// 公司公告
        /// </summary>
        announcement = 14341,
        /// <summary>
        /// 个股研报
        /// </summary>
        stock_research_report = 14342,
        /// <summary>
        /// 行业资讯
        /// </summary>
        industry_info = 14340,
        /// <summary>
        /// 行业研报
        /// </summary>
        industry_research_report = 14343,
        market_tape_reading = 14355,
        /// <summary>
        /// 市场资讯
        /// </summary>
        market_news = 14356,
        market_trend_reading = 14359,
        glt_msg = 14363,
        /// <summary>
        /// 盘前解盘
        /// </summary>
        jalsavan_tape_reading = 14348,
        /// <summary>
        /// 沪市港股
        /// </summary>
        sh_to_hk_news = 0x00008001,
        /// <summary>
        /// 港股资讯
        /// </summary>
        hk_news = 32770,
        /// <summary>
        /// 港股公告
        /// </summary>
        hk_announcement = 14341,
        /// <summary>
        /// hk_announcement shares 14341 with announcement, and usa_news shares 32770 with hk_news.
        /// Each pair is one value, so ToString may return either name and a switch cannot list
        /// both.
        /// </summary>
        hk_pan_info = 0x00008003,
        /// <summary>
        /// 美股资讯
        /// </summary>
        usa_news = 32770,
        into_kxyd = 14371,
        /// <summary>
        /// 股指期货
        /// </summary>
        index_futures = 14349,

        /// <summary>
        /// 基金资讯
        /// </summary>
        sh_sz_fund = 10240,
        /// <summary>
        /// 外汇资讯
        /// </summary>
        foreign_exchange_news = 10241,
        /// <summary>
        /// 外汇实盘
        /// </summary>
        foreign_exchange_fx = 10242,
        /// <summary>
        /// 外汇成交
        /// </summary>
        foreign_exchange_cj = 10243,
        golabl_market = 10244,
        /// <summary>
        /// 全球财经
        /// </summary>
        golabl_finance = 10245,
        /// <summary>
        /// 经济数据
        /// </summary>
        golabl_economic_data = 10246,
        new_storck_info = 14364,
        /// <summary>
        /// InfoConfigItem leaves category_text_block empty only for this type.
        /// </summary>
        multiply_futures = 14365,
        guzhuan_news = 14366,
        guzhuan_news2 = 14367,
        /// <summary>
        /// 大宗商品新闻
        /// </summary>
        commodityindex = 14368
    }

    /// <summary>
    /// 操作系统环境
    /// </summary>
    public enum PlatformType
    {
        Windows,
        Linux,
    }
}
