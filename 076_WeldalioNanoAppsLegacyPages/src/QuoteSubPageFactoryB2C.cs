/*
 * Builds the quotation sub-pages and two grid widgets for the IQuotationSubPageAbstractFactory
 * contract, with one read-only property per product. Each getter constructs a fresh object on
 * every read, so a caller that wants to reuse a page must keep the instance it gets back. Every
 * sub-page receives a layout key as its constructor argument and also as its Name, so a page's
 * Name matches the key it was built for. Level-2 and plain variants of one market share a key,
 * which lets a caller put either variant on the same tab.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Has no fields and holds no state, so any number of reads from any property are independent
    /// of one another.
    /// </summary>
    class QuoteSubPageFactoryB2C : IQuotationSubPageAbstractFactory
    {
        public ChinaMarketStockSubPage CreateChinaMarketStockSubPage
        {
            get
            {
                // Reading this property twice yields two distinct pages, both named with the SHSZ
                // key.
                return new ChinaMarketStockSubPage(Weldalio.Core.QuotationLayoutKeys.SHSZ) { Name = Weldalio.Core.QuotationLayoutKeys.SHSZ };
            }
        }

        public NewChinaMarketStockSubPage CreateNewChinaMarketStockSubPage
        {
            get
            {
                return new NewChinaMarketStockSubPage(Weldalio.Core.QuotationLayoutKeys.SHSZ) { Name = Weldalio.Core.QuotationLayoutKeys.SHSZ };
            }
        }
         public HongkongSubPageL2 CreateHongkongSubPageL2
        {
            get 
            { 
                // The Hong Kong level-2 page and the plain Hong Kong page below both use the
                // hongkong key and differ only in class.
                return new HongkongSubPageL2(Weldalio.Core.QuotationLayoutKeys.hongkong) { Name = Weldalio.Core.QuotationLayoutKeys.hongkong };
            }
        }
        public HongkongSubPage CreateHongkongSubPage
        {
            get
            {
                return new HongkongSubPage(Weldalio.Core.QuotationLayoutKeys.hongkong) { Name = Weldalio.Core.QuotationLayoutKeys.hongkong };
            }
        }
        public Level2ChinaMarketStockSubPage CreateLevel2ChinaMarketStockSubPage
        {
            get
            {
                return new Level2ChinaMarketStockSubPage(Weldalio.Core.QuotationLayoutKeys.SHSZ) { Name = Weldalio.Core.QuotationLayoutKeys.SHSZ };
            }
        }
        public NewLevel2ChinaMarketStockSubPage CreateNewLevel2ChinaMarketStockSubPage
        {
            get
            {
                return new NewLevel2ChinaMarketStockSubPage(Weldalio.Core.QuotationLayoutKeys.SHSZ) { Name = Weldalio.Core.QuotationLayoutKeys.SHSZ };
            }
        }
        public Level2BondsSubPage CreateLevel2BondsSubPage
        {
            get
            {
                return new Level2BondsSubPage(Weldalio.Core.QuotationLayoutKeys.Bonds) { Name = Weldalio.Core.QuotationLayoutKeys.Bonds };
            }
        }
        public Level2BondsTestSubPage CreateLevel2BondsTestSubPage
        {
            get
            {
                // The test variant is built with the same Bonds key as the level-2 and plain bonds
                // pages, so all three are interchangeable by key.
                return new Level2BondsTestSubPage(Weldalio.Core.QuotationLayoutKeys.Bonds) { Name = Weldalio.Core.QuotationLayoutKeys.Bonds };
            }
        }
        public BondsSubPage CreateBondsSubPage
        {
            get
            {
                return new BondsSubPage(Weldalio.Core.QuotationLayoutKeys.Bonds) { Name = Weldalio.Core.QuotationLayoutKeys.Bonds };
            }
        }
        public Level2FundSubPage CreateLevel2FundSubPage
        {
            get
            {
                return new Level2FundSubPage(Weldalio.Core.QuotationLayoutKeys.Fund) { Name = Weldalio.Core.QuotationLayoutKeys.Fund };
            }
        }
        public FundSubPage CreateFundSubPage
        {
            get
            {
                return new FundSubPage(Weldalio.Core.QuotationLayoutKeys.Fund) { Name = Weldalio.Core.QuotationLayoutKeys.Fund };
            }
        }
        
        public Level2REITsSubPage CreateLevel2REITsSubPage
        {
            get
            {
                return new Level2REITsSubPage(Weldalio.Core.QuotationLayoutKeys.REITs) { Name = Weldalio.Core.QuotationLayoutKeys.REITs };
            }
        }
        public REITsSubPage CreateREITsSubPage
        {
            get
            {
                return new REITsSubPage(Weldalio.Core.QuotationLayoutKeys.REITs) { Name = Weldalio.Core.QuotationLayoutKeys.REITs };
            }
        }

        public ChinaIndexSubPage CreateChinaIndexSubPage
        {
            get
            {
                return new ChinaIndexSubPage(Weldalio.Core.QuotationLayoutKeys.INDEX) { Name = Weldalio.Core.QuotationLayoutKeys.INDEX };
            }
        }
        public AwkwardnessVoteGridWidget CreateAwkwardnessVoteGridWidget
        {
            get
            {
                // Unlike every sub-page in this class, the widgets are built without a layout key
                // and are given no Name.
                return new AwkwardnessVoteGridWidget();
            }
        }

        public NewAwkwardnessVoteGridWidget CreateNewAwkwardnessVoteGridWidget
        {
            get
            {
                return new NewAwkwardnessVoteGridWidget();
            }
        }
        public OtcFundSubPage CreateOtcFundSubPage
        {
            get
            {
                // The OTC fund page has a single variant here, and there is no level-2 counterpart
                // in this class.
                return new OtcFundSubPage(Weldalio.Core.QuotationLayoutKeys.OtcFund) { Name = Weldalio.Core.QuotationLayoutKeys.OtcFund };
            }
        }

        /// <summary>
        /// The return type is the base QuotationSubPage because the object is a HongkongSubPage
        /// built under the HSGT key, so its Name, not its runtime type, tells it apart from the
        /// page that CreateHongkongSubPage returns.
        /// </summary>
        public QuotationSubPage CreateHSGTSubPage
        {
            get
            {
                return new HongkongSubPage(Weldalio.Core.QuotationLayoutKeys.HSGT) { Name = Weldalio.Core.QuotationLayoutKeys.HSGT };
            }
        }
    }
}
