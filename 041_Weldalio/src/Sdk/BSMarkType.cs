namespace Weldalio.Sdk
{
    /// <summary>
    /// 买卖标识类型
    /// </summary>
    public enum BSMarkType
    {
        /// <summary>
        /// 开多
        /// </summary>
        [System.ComponentModel.Description("买")]
        OpenLong,

        /// <summary>
        /// 开空
        /// </summary>
        [System.ComponentModel.Description("卖")]
        OpenShort,

        /// <summary>
        /// 平多
        /// </summary>
        [System.ComponentModel.Description("平")]
        CloseLong,

        /// <summary>
        /// 平空
        /// </summary>
        [System.ComponentModel.Description("平")]
        CloseShort,

        /// <summary>
        /// 双开
        /// </summary>
        [System.ComponentModel.Description("开")]
        BothOpen,

        /// <summary>
        /// 双平
        /// </summary>
        [System.ComponentModel.Description("平")]
        BothClose,

        /// <summary>
        /// 双
        /// </summary>
        [System.ComponentModel.Description("T")]
        OpenClose,

        // The stock marks that BuySellMark colours: buy and sell (also at the auction), their
        // trial kinds, and day trade.
        BuyIn,
        SellOut,
        BuyTrial,
        SellTrial,
        AuctionBuyIn,
        AuctionSellOut,
        DayTrade
    }

}
