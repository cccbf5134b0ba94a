using System;
using System.IO;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The option table built from the link file, and the block rules of the quotation pages.</summary>
    public class FutureLinkTests
    {
        [Fact]
        public void OptionIsTracedToItsUnderlyingThroughTheLinkFile()
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\internal\StockLink.ini"),
                "[Stock_16_F_SO]\r\n510050=a:10004567,b:10004568,bad\r\n510300=\r\n");

            var option = new Security(Markets.SHANGFOption, "10004568");

            Assert.Equal(new Security(Markets.ShanghaiFund, "510050"), FutureProHelper.GetOptionTargetCode(option));
            Assert.True(Security.IsNullOrBad(FutureProHelper.GetOptionTargetCode(new Security(Markets.SHANGFOption, "1"))));
        }

        [Fact]
        public void GdrAndAShareAreLinkedBothWaysThroughTheLinkFile()
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\internal\StockLink.ini"),
                "[Stock_16_F_SO]\r\n510050=a:10004567,b:10004568,bad\r\n[Stock_16_A_UK]\r\n601888=74:CTGD\r\n");
            StockLinkClass.instance.RequestStockLink().Wait();
            Security linked = null;

            Assert.True(StockLinkClass.instance.GetGDRLinkedSecurity("Stock_16_A_UK", new Security(Markets.USHA, "601888"), ref linked));
            Assert.Equal(new Security(Markets.UKQBYG, "CTGD"), linked);
            Assert.True(StockLinkClass.instance.GetGDRLinkedSecurity("Stock_16_A_UK", new Security(Markets.UKQBYG, "CTGD"), ref linked));
            Assert.Equal(new Security(Markets.USHA, "601888"), linked);
            Assert.False(StockLinkClass.instance.GetGDRLinkedSecurity("Stock_16_A_UK", new Security(Markets.USHA, "600000"), ref linked));
        }

        [Fact]
        public void FundsAreOtcOrReitsByTheirBlocks()
        {
            var bondFund = new Security(Markets.ShanghaiFund, "000001");
            var reit = new Security(Markets.ShanghaiFund, "508000");
            var blocks = SecurityToBlock.instance;
            blocks.SetBlockSecurities(Blocks.security_otc_fund, new Security[0]);
            blocks.SetBlockSecurities(Blocks.bond_otc_fund, new[] { bondFund });
            blocks.SetBlockSecurities(Blocks.currency_otc_fund, new Security[0]);
            blocks.SetBlockSecurities(Blocks.reits_hs, new[] { reit });

            Assert.True(bondFund.IsOtcFund());
            Assert.False(reit.IsOtcFund());
            Assert.True(blocks.IsREITs(reit));
            Assert.False(blocks.IsREITs(bondFund));
        }
    }
}
