namespace Weldalio.Sdk
{
    /// <summary>
    /// News categories; member names are kept as they are because they may be used as request keys.
    /// </summary>
    public enum NewsType
    {
        news,// 资讯
        noticeReport,// 公告研报
        notice, // 公告
        importantNotice,// 重要公告
        reportList,// 研报列表
        neeq_stock,//新三板新闻
        import_index,//市场资讯
        global_market,//全球市场
        international_finance,//海外财经
        economic_data,//经济数据
        hk_market,//轻触新闻
        hk_stock,//港股新闻
        hk_ipo,//港股新股
        yaowen,//要闻
        jiepan,//解盘
        report,//研报
    }
}
