using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.FuturePro {
    /// <summary>
    /// Per-price totals. The buy and sell fields are stored apart, and nothing here keeps their sum
    /// equal to TransactionVolume.
    /// </summary>
    class PriceVolumeDetail
    {
        /// <summary>
        /// 成交手数
        /// </summary>
        public double TransactionVolume { get; set; }
        /// <summary>
        /// 成交量
        /// </summary>
        public double TransactionTimes { get; set; }
        /// <summary>
        /// 买方成交量
        /// </summary>
        public double MoreSideTransactionVolumeCount { get; set; }
        /// <summary>
        /// 卖方成交量
        /// </summary>
        public double LessSideTransactionVolumeCount { get; set; }
        /// <summary>
        /// 买方成交次数
        /// </summary>
        public double MoreSideTransationTimes { get; set; }
        /// <summary>
        /// 卖方成交次数
        /// </summary>
        public double LessSideTransactionTimes { get; set; }
    }
}
