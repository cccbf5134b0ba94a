namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Makes the pages the expand page shows (ExpandPageFactory; an edition's own factory, such as
    /// the B2B one, replaces it).
    /// </summary>
    public interface IExpandPageAbstractFactory
    {
        NewThreeBoardPage GetNewThreeBoardPage { get; }

        FuturesPage GetFuturesPage { get; }

        OptionPage GetOptionPage { get; }

        ShangHaiGoldPage GetShangHaiGoldPage { get; }

        BondsPage GetBondsPage { get; }

        ForeignExchangePage GetForeignExchangePage { get; }
    }
}
