namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The off-exchange fund tab of the quotation page (QuotationLayoutKeys.OtcFund): the fund page
    /// laid out under its own key, so its indicator sets and panel states are kept apart.
    /// </summary>
    public class OtcFundSubPage : FundSubPage
    {
        public OtcFundSubPage(string Key) : base(Key)
        {
        }
    }
}
