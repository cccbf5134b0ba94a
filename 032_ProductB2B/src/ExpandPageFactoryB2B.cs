/*
 * Supplies the pages an expand page shows: futures and option pages come from
 * B2BProduct.InstanceFactory, and the rest are built directly from the legacy page classes.
 */
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B
{
    internal class ExpandPageFactoryB2B : IExpandPageAbstractFactory
    {
        /// <summary>
        /// Getters that use new return a fresh page on every read.
        /// </summary>
        public Weldalio.NanoApps.LegacyPages.NewThreeBoardPage GetNewThreeBoardPage => new NewThreeBoardPage();
        public FuturesPage GetFuturesPage => B2BProduct.InstanceFactory.CreateFuturePageInstance();
        public OptionPage GetOptionPage => B2BProduct.InstanceFactory.CreateOptionPageInstance();
        public Weldalio.NanoApps.LegacyPages.ShangHaiGoldPage GetShangHaiGoldPage => new Weldalio.NanoApps.LegacyPages.ShangHaiGoldPage();
        public Weldalio.NanoApps.LegacyPages.BondsPage GetBondsPage => new Weldalio.NanoApps.LegacyPages.BondsPage();
        public Weldalio.NanoApps.LegacyPages.ForeignExchangePage GetForeignExchangePage => new Weldalio.NanoApps.LegacyPages.ForeignExchangePage();
    }
}
