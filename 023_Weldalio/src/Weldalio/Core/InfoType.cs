namespace Weldalio.Core
{
    /// <summary>
    /// 资讯类型
    /// </summary>
    public enum InfoType
    {
        /// <summary>
        /// Several members share a value: hk_news and usa_news are both 32770, so parsing that
        /// number gives whichever name the runtime picks and a switch cannot tell them apart.
        /// </summary>
        bad = -1, // 不合法的
        histroy_time = 2053,// 历史分时图数据
        real_time = 2054,// 实时分时图推送
        jalsavan_news_report = 8193,// 机构推荐 A股
        stock_info = 14339,// A股资讯
        announcement = 14341,// A股公告
        stock_research_report = 14342,// A股研报
        industry_info = 14340,// 行业资讯
        industry_research_report = 14343,// 行业研报
        market_tape_reading = 14355, // 市场解读
        market_news = 14356, // 市场资讯
        market_trend_reading = 14359, // 市场趋势
        glt_msg = 14363, // 资管资讯
        jalsavan_tape_reading = 14348,// 资管解读
        sh_to_hk_news = 32769,// 港股通资讯 用户中心获取
        hk_news = 32770, // 用户中心获取
        hk_pan_info = 32771,// 港股盘面信息 用户中心获取
        usa_news = 32770, // 美股资讯 用户中心获取
        into_kxyd = 14371 ,//快讯要点入口
        index_futures = 14349,//股指期货
        sh_sz_fund = 10240,// 沪深基金
        foreign_exchange_news = 10241,// 外汇资讯
        foreign_exchange_fx = 10242,// 外汇分析
        foreign_exchange_cj = 10243,// 外汇财经资讯
        golabl_market = 10244,// 全球行情
        golabl_finance   = 10245,  // 全球财经
        golabl_economic_data = 10246,// 全球经济数据
        // The global market page's news boxes under its names (076 GlobalMarketPage: 全球, 全球财经, 经济数据).
        GlobalNews = golabl_market,
        ZLHYNews = golabl_finance,
        ZLHGNews = golabl_economic_data,
        new_storck_info = 14364, // 新三板资讯
        multiply_futures = 14365, // 多省期货
        guzhuan_news = 14366, // 股转系统盘面资讯
        StocksDaily = guzhuan_news, // 股转资讯: the share-transfer system's news (076 NewThreeBoardPage)
        guzhuan_news2 = 14367, // 股转自选资讯 new 不限盘面
        commodityindex = 14368,
        // Hong Kong board, discovery and market news (076 HkPage), in the Hong Kong range after hk_pan_info.
        HK_Plate_Info = 32772,
        HK_Find_Info = 32773,
        HK_Market_Info = 32774,
        // The F10 news and notice lists under the names the MCP stock-events tool asks for (the security's own news and notices).
        F10资讯 = stock_info,
        F10公告 = announcement,
        QTSJ_GPGGK = 32775, // 个股公告: the K-line notices
        // The news box's kinds (108 NewsBoxWidget): its A-share, industry and Hong Kong lists are the kinds above under its names
        // (055's InfoType gives hk_announcement the notices' id); of the others, the Hong Kong ones follow QTSJ_GPGGK,
        // the rest into_kxyd.
        NewsCN = stock_info,
        AnnouncementCN = announcement,
        ResearchReport = stock_research_report,
        ResearchReportCN = stock_research_report,
        IndustryNews = industry_info,
        HkNews = hk_news,
        HkAnnouncement = announcement,
        HkResearchReport = 32776,
        HkEvent = 32777,
        Event = 14372,
        JuGuanRecord = 14373,
        JGCBHF = 14374,
        OfferDynamics = 14375,
        TransactionData = 14376,
        TickData = 14377,
        // The futures news boxes' kinds (119 FuturesNewsWidget), under its names for the kinds above: a security's
        // news and notices, research reports, the index tape reading and market news, Hong Kong news, index-futures news, the
        // commodity-futures feed, the foreign-exchange news and finance feeds, commodity-index news and the share-transfer news.
        InfoBusiness = stock_info,
        Notice = announcement,
        InfoReport = stock_research_report,
        DongTouYanJiu = market_tape_reading,
        DaPanTouCe = market_news,
        HKNewsHot = hk_news,
        InfoFutures = index_futures,
        InfoFuturesDom = multiply_futures,
        JianLiContent = foreign_exchange_news,
        JianLiIndex = foreign_exchange_cj,
        InfoGlobalCommodity = commodityindex,
        GuZhuanRihui = guzhuan_news,
    }
}
