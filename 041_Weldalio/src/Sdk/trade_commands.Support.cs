namespace Weldalio.Sdk
{
    /// <summary>
    /// Which of the quick-order commands the order client takes for the running product's accounts (the bid/ask
    /// boards' right-click menus show or drop their entries by them). No file gives them: each is false until the
    /// product that puts its commands in at its start (see <see cref="instance"/>) sets it, so a board offers no
    /// order that the client cannot take (Ruling 4).
    /// </summary>
    public partial class trade_commands
    {
        /// <summary>Batch buy and sell (批量买入/卖出).</summary>
        public bool IsSupportBulkTrade { get; set; }

        /// <summary>Margin trading (融资融券) buy and sell.</summary>
        public bool IsSupportRZRQ { get; set; }

        /// <summary>Cancelling resting orders (撤单).</summary>
        public bool IsSupportOrderCancel { get; set; }

        /// <summary>B shares (for the general accounts only, as the boards' comments say).</summary>
        public bool IsSupportMarketB { get; set; }

        /// <summary>The Shanghai Gold Exchange's contracts.</summary>
        public bool IsSupportShangHaiGold { get; set; }

        /// <summary>Shanghai CDRs.</summary>
        public bool IsSupportCDR { get; set; }
    }
}
