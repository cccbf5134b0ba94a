using Weldalio.Core;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 证券扩展
    /// </summary>
    public interface ISecurityExtension : IWeldalioInterface
    {
        /// <summary>
        /// Returns defaultMarketName when no market name can be resolved; by default that is an
        /// empty string.
        /// </summary>
        string GetMarketName(Security security, string defaultMarketName = "");

        #region 判断逻辑

        /// <summary>
        /// 是否是融资融券标记
        /// </summary>
        bool IsRzrq(Security security);

        /// <summary>
        /// 是否是流通B
        /// </summary>
        bool IsLgt(Security security);

        /// <summary>
        /// 是否沪港通
        /// </summary>
        bool IsSzt(Security security);

        /// <summary>
        /// 是否是ST板块
        /// </summary>
        bool IsStBlock(Security security);

        /// <summary>
        /// K线报价明细和导出功能
        /// </summary>
        bool CanShowKLineReportExport(Security security);

        /// <summary>
        /// 是否支持分笔数据， 现有产品，分笔数据支持1-60分钟k线数据及1，3，5，10，60日k线图支持
        /// </summary>
        bool IsSupportTradeDetails(Security security);

        /// <summary>
        /// 是否是沪基金、债券
        /// </summary>
        bool IsHSJFundBonds(Security security);

        /// <summary>
        /// 是否是支持几个标记日期的。 1，3，5，10，30 日k线图不支持
        /// </summary>
        bool IsSupportCandleState(Security security);

        /// <summary>
        /// 是否是沪深交易所的股票股份， A，B都是
        /// </summary>
        bool IsHSJStock(Security security);

        /// <summary>
        /// 是否是沪深交易所的A股
        /// </summary>
        bool IsHSJStockA(Security security);

        /// <summary>
        /// 是否是指数
        /// </summary>
        bool IsMaketIndex(Security security);

        /// <summary>
        /// 判断是否是商品期货的品种
        /// </summary>
        bool IsQzxFuture(Security security);
        /// <summary>
        /// 判断是否停盘和停牌
        /// </summary>
        bool IsSecurityTrading(Security cerrent_security, string stop_brand_info);
        #endregion
    }
}
