/*
 * Supplies each legacy quotation sub-page and vote-grid widget through get-only properties,
 * passing each page its market layout key as both constructor argument and Name. Each property is
 * expression-bodied, so every read builds a fresh instance rather than returning a cached one.
 */
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B
{
    /// <summary>
    /// Unqualified class names here resolve to Product.B2B types where such exist, ahead of the
    /// imported LegacyPages namespace. The members written with the full LegacyPages name always
    /// build the library type.
    /// </summary>
    internal class QuoteSubPageFactoryB2B : IQuotationSubPageAbstractFactory
    {
        /// <summary>
        /// The SHSZ key is shared by four pages (this one, Level2, New and NewLevel2), so Name
        /// alone does not tell these instances apart.
        /// </summary>
        public Weldalio.NanoApps.LegacyPages.NewChinaMarketStockSubPage CreateChinaMarketStockSubPage
            => new ChinaMarketStockSubPage(QuotationLayoutKeys.SHSZ) { Name = QuotationLayoutKeys.SHSZ };

        /// <summary>
        /// The Level2 and plain Hong Kong pages both take the hongkong key, so they get the same
        /// Name.
        /// </summary>
        public Weldalio.NanoApps.LegacyPages.HongkongSubPageL2 CreateHongkongSubPageL2
            => new HongkongSubPageL2(QuotationLayoutKeys.hongkong){ Name = QuotationLayoutKeys.hongkong };

        public Weldalio.NanoApps.LegacyPages.HongkongSubPage CreateHongkongSubPage
            => new HongkongSubPage(QuotationLayoutKeys.hongkong) { Name = QuotationLayoutKeys.hongkong };

        public Weldalio.NanoApps.LegacyPages.NewLevel2ChinaMarketStockSubPage CreateLevel2ChinaMarketStockSubPage
            => new Level2ChinaMarketStockSubPage(QuotationLayoutKeys.SHSZ) { Name = QuotationLayoutKeys.SHSZ };

        /// <summary>
        /// The Bonds key is used by three pages: Level2, plain and Level2BondsTest.
        /// </summary>
        public Weldalio.NanoApps.LegacyPages.Level2BondsSubPage CreateLevel2BondsSubPage
            => new Level2BondsSubPage(QuotationLayoutKeys.Bonds) { Name = QuotationLayoutKeys.Bonds };


        public Weldalio.NanoApps.LegacyPages.BondsSubPage CreateBondsSubPage
            => new BondsSubPage(QuotationLayoutKeys.Bonds) { Name = QuotationLayoutKeys.Bonds };

        /// <summary>
        /// The Fund key is shared by the Level2 and plain fund pages, and the REITs key below is
        /// shared the same way.
        /// </summary>
        public Weldalio.NanoApps.LegacyPages.Level2FundSubPage CreateLevel2FundSubPage
            => new Level2FundSubPage(QuotationLayoutKeys.Fund) { Name = QuotationLayoutKeys.Fund };

        public Weldalio.NanoApps.LegacyPages.FundSubPage CreateFundSubPage
            => new FundSubPage(QuotationLayoutKeys.Fund) { Name = QuotationLayoutKeys.Fund };

        public Weldalio.NanoApps.LegacyPages.Level2REITsSubPage CreateLevel2REITsSubPage
            => new Level2REITsSubPage(QuotationLayoutKeys.REITs) { Name = QuotationLayoutKeys.REITs };

        public Weldalio.NanoApps.LegacyPages.REITsSubPage CreateREITsSubPage
            => new REITsSubPage(QuotationLayoutKeys.REITs) { Name = QuotationLayoutKeys.REITs };

        public Weldalio.NanoApps.LegacyPages.ChinaIndexSubPage CreateChinaIndexSubPage
            => new ChinaIndexSubPage(QuotationLayoutKeys.INDEX) { Name = QuotationLayoutKeys.INDEX }; // 指数

        /// <summary>
        /// The widget takes no layout key and is not given a Name.
        /// </summary>
        public Weldalio.NanoApps.LegacyPages.AwkwardnessVoteGridWidget CreateAwkwardnessVoteGridWidget
            => new Weldalio.NanoApps.LegacyPages.AwkwardnessVoteGridWidget();

        public Weldalio.NanoApps.LegacyPages.OtcFundSubPage CreateOtcFundSubPage
            => new OtcFundSubPage(QuotationLayoutKeys.OtcFund) { Name = QuotationLayoutKeys.OtcFund };

        /// <summary>
        /// This is the only page built from the full LegacyPages name with a key argument, so it
        /// never picks up a local subclass.
        /// </summary>
        public Weldalio.NanoApps.LegacyPages.Level2BondsTestSubPage CreateLevel2BondsTestSubPage
            => new Weldalio.NanoApps.LegacyPages.Level2BondsTestSubPage(QuotationLayoutKeys.Bonds) { Name = QuotationLayoutKeys.Bonds };

        public Weldalio.NanoApps.LegacyPages.NewChinaMarketStockSubPage CreateNewChinaMarketStockSubPage
            => new NewChinaMarketStockSubPage(QuotationLayoutKeys.SHSZ) { Name = QuotationLayoutKeys.SHSZ };

        public Weldalio.NanoApps.LegacyPages.NewLevel2ChinaMarketStockSubPage CreateNewLevel2ChinaMarketStockSubPage
            => new NewLevel2ChinaMarketStockSubPage(QuotationLayoutKeys.SHSZ) { Name = QuotationLayoutKeys.SHSZ };

        public Weldalio.NanoApps.LegacyPages.NewAwkwardnessVoteGridWidget CreateNewAwkwardnessVoteGridWidget
             => new Weldalio.NanoApps.LegacyPages.NewAwkwardnessVoteGridWidget();

        /// <summary>
        /// The member is declared as the base QuotationSubPage type, so callers see the HSGT page
        /// only through that type.
        /// </summary>
        public Weldalio.NanoApps.LegacyPages.QuotationSubPage CreateHSGTSubPage  
            => new HsgtSubPage(QuotationLayoutKeys.HSGT) { Name = QuotationLayoutKeys.HSGT };
    }
}
