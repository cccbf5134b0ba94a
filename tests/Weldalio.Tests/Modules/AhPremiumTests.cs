using Module.HkWidthHs;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// 081's A/H panel: the premium of the A share over its Hong Kong share, taken from whichever
    /// listing the panel shows, with the previous close standing in for a side that has not traded.
    /// </summary>
    public class AhPremiumTests
    {
        static readonly Security AShare = new Security("USHA600036");
        static readonly Security HShare = new Security("UHKM03968");

        [Fact]
        public void PremiumIsTakenFromTheShownListingAndFallsBackToThePreviousClose()
        {
            // Shown: the A share at 12.00; linked H share at 10.00 HKD, 90 CNY per 100 HKD.
            var fromA = new AHPREMIUM { HeaderSec = AShare, LinkedSec = HShare, LastestPrice = 12.0, Linked_LastestPrice = 10.0, ExchangeRate = 90 };
            Assert.Equal(33.33, fromA.CalacAH(), 2);
            Assert.Equal(9.0, fromA.HuanSuanPrice, 6);

            // Shown: the H share, not traded yet (its previous close 10.00 stands in); the A share at 12.00.
            var fromH = new AHPREMIUM { HeaderSec = HShare, LinkedSec = AShare, LastestPrice = double.NaN, PreClose = 10.0, Linked_LastestPrice = 12.0, ExchangeRate = 90 };
            Assert.Equal(33.33, fromH.CalacAH(), 2);

            Assert.Equal("Brush.TextHighlight", new AHPREMIUM { Linked_LastestPrice = 0, linkedPreClose = 5 }.GetPriceForeground());
            Assert.Equal("Brush.Fall", new AHPREMIUM { Linked_LastestPrice = 4.9, linkedPreClose = 5 }.GetPriceForeground());
        }
    }
}
