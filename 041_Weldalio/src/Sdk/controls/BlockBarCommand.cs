namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Commands for the block bar.
    /// </summary>
    public enum BlockBarCommand
    {
        /// <summary>
        /// Default means no command.
        /// </summary>
        Default = 0,
        BlockChanged = 1,
        ImportantIndex = 2,
        ChinaStock = 3,
        ChinaStock_B = 4,
        HotBlock = 5,
        ChinaAndHk = 6,
        CDR = 7,
        JALSAVANFund = 8,
        IndexFuture = 9,
        ShanghaiGold = 10,
        IndexFutureLink = 11,
        IndexStock = 12,
        RegionSrock = 13,
        IdeaStock = 14,
        IndustryStock = 15,
        HKInfo = 16,
        HKChinaCompare = 17,
        JCHL = 18,
        FXHL = 19,
        ZLHY = 20,
        QHZH = 21,
        QQYM = 22,
        QQZS = 23,
        /// <summary>
        /// Raised on a right-button click, not by choosing a block.
        /// </summary>
        RightButtonClick = 24,
        SecurityNameLocation = 25,
        LocalSecrity = 26,
        JWJYS = 27,
        UsaHome = 28,
        NewShare = 29,
        UKALL = 30,
        UKWellKnow = 31,
        NewThreeZH = 32,
        BiddingTransfer = 33,
        MarketMakingLayer = 34,
        KeChuangBanHome = 35,
        HSQJ = 36,
    }
}
