namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The fund tab of the quotation page for a Level-2 user (QuoteSubPageFactory's Level-2 table,
    /// the B2B sub-page factories): the fund page, whose bid/ask board and trade history already
    /// show what the user's level gives.
    /// </summary>
    public class Level2FundSubPage : FundSubPage
    {
        public Level2FundSubPage(string Key) : base(Key)
        {
        }
    }
}
