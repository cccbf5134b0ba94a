using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.NanoApps
{
    /// <summary>
    /// A security cast to the quotation page opens the tab of its market (QuotationLayout.GotoPageBySecurity takes
    /// the tab key from FutureHelper.GetPageNameBySecury; QuoteSubPageFactory makes that key's sub-page).
    /// </summary>
    public class QuotationLayoutCastTests
    {
        [Fact]
        public void ACastSecurityOpensTheTabOfItsMarket()
        {
            // the fund blocks as FutureLinkTests sets them (the instance is shared)
            var otcFund = new Security(Markets.ShanghaiFund, "000001");
            var reit = new Security(Markets.ShanghaiFund, "508000");
            var blocks = SecurityToBlock.instance;
            blocks.SetBlockSecurities(Blocks.security_otc_fund, new Security[0]);
            blocks.SetBlockSecurities(Blocks.bond_otc_fund, new[] { otcFund });
            blocks.SetBlockSecurities(Blocks.currency_otc_fund, new Security[0]);
            blocks.SetBlockSecurities(Blocks.reits_hs, new[] { reit });

            // a market of the map; in it a REIT or an OTC fund takes its own tab
            Assert.Equal(QuotationLayoutKeys.hongkong, FutureHelper.GetPageNameBySecury(new Security(Markets.HongkongStock, "00700")));
            Assert.Equal(QuotationLayoutKeys.REITs, FutureHelper.GetPageNameBySecury(reit));
            Assert.Equal(QuotationLayoutKeys.OtcFund, FutureHelper.GetPageNameBySecury(otcFund));
            // an A share, outside the map, opens the Shanghai/Shenzhen tab; a bad security the default page
            Assert.Equal(QuotationLayoutKeys.SHSZ, FutureHelper.GetPageNameBySecury(new Security(Markets.ShanghaiStockA, "600000")));
            Assert.Equal(QuotationLayoutKeys.NewQuotationOrMarketDefault, FutureHelper.GetPageNameBySecury(Security.BadSecurity));
        }
    }
}
