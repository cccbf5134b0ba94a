/*
 * Default page factory: each property returns a newly built page of its type on every read, so
 * callers must keep the result to reuse one page.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 扩展页面接口工厂类
    /// </summary>
    class ExpandPageFactory : IExpandPageAbstractFactory
    {
        public NewThreeBoardPage GetNewThreeBoardPage => new NewThreeBoardPage();
        public FuturesPage GetFuturesPage => new FuturesPage();
        public OptionPage GetOptionPage => new OptionPage();
        public ShangHaiGoldPage GetShangHaiGoldPage => new ShangHaiGoldPage();

        public BondsPage GetBondsPage => new BondsPage();
        public ForeignExchangePage GetForeignExchangePage => new ForeignExchangePage();

    }
}
