namespace Weldalio.Sdk
{
    /// <summary>
    /// 扩展kline 数据 type
    /// </summary>
    public static class QuoteRequestV2Types
    {
        /// <summary>
        /// 异动涨跌排名
        /// </summary>
        public const string BlockRanking = "7";

        /// <summary>
        /// 分时
        /// </summary>
        public const string TradeRealtimeBase = "207";

        /// <summary>
        /// 分时历史计算数据
        /// </summary>
        public const string TradeRealtimeCaculation = "208";

        /// <summary>
        /// k线 基础
        /// </summary>
        public const string CandleBase = "210";

        /// <summary>
        /// kline 财务
        /// </summary>
        public const string CandleFinancial = "211";

        /// <summary>
        /// 计算
        /// </summary>
        public const string CandleCaculation = "212";

        /// <summary>
        /// 扩展
        /// </summary>
        public const string CandleExtra = "213";
    }
}
