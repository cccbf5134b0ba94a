namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Header data for an order-book ranking; values are held as display strings.
    /// </summary>
    public class RankTitleInfo
    {
        /// <summary>
        /// 申买价
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        public string TotalHands { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public string TotalAmount { get; set; }

        /// <summary>
        /// 是否买盘 
        /// </summary>
        public bool IsBuy { get; set; }
    }
}
