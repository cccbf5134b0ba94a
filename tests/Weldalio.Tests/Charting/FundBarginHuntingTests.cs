using System.Collections.Generic;
using System.Linq;
using Weldalio.DataVisualization;
using Weldalio.Sdk.Misc;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The bottom-fishing coefficient (资金抄底) fed bar by bar, as FundBarginHunting feeds it: the
    /// previous close, and the 8-bar highest high and lowest low.
    /// </summary>
    public class FundBarginHuntingTests
    {
        private static List<double> Coefficients(double[] close, double[] high, double[] low)
        {
            var hhv = new double[close.Length];
            var llv = new double[close.Length];
            formulas.HHV(high, 8, hhv);
            formulas.LLV(low, 8, llv);
            var algorithm = new FundBarginHuntingAlgorithm();
            return close.Select((c, i) => algorithm.GetFXXS(c, i == 0 ? close[0] : close[i - 1], hhv[i], llv[i])).ToList();
        }

        [Fact]
        public void FirstBarBlendsNoStrengthWithTheSmoothedPlaceInItsRange()
        {
            // No move yet: every RSI is 0. The close sits half way up its range, smoothed from 100
            // with weights 1/3, 1/5 and 1/8: (50+200)/3, (50+400)/5, (50+700)/8.
            double fxxs = new FundBarginHuntingAlgorithm().GetFXXS(10, 10, 12, 8);
            double wave = 0.5 * 250 / 3 + 0.31 * 90 + 0.19 * 93.75;
            Assert.Equal(0.5 * wave, fxxs, 6);
        }

        [Fact]
        public void ASlideToNewLowsDropsUnderTwentyAndTheFirstTurnSignals()
        {
            var close = new List<double>();
            for (int i = 0; i < 20; i++) close.Add(100 - 3 * i);
            close.Add(45);
            close.Add(48);
            double[] c = close.ToArray();
            double[] high = c.Select(x => x + 1).ToArray();
            double[] low = c.Select(x => x - 1).ToArray();

            var fxxs = Coefficients(c, high, low);

            Assert.All(fxxs, v => Assert.InRange(v, 0, 100));
            var algorithm = new FundBarginHuntingAlgorithm();
            Assert.True(fxxs[19] < 20);
            Assert.False(algorithm.getCD3(fxxs[19], fxxs[18]));
            Assert.True(fxxs[20] > fxxs[19]);
            Assert.True(algorithm.getCD3(fxxs[20], fxxs[19]));
            Assert.True(algorithm.getSignalBuy(false, false, algorithm.getCD3(fxxs[20], fxxs[19])));
        }

        [Fact]
        public void ARisingCloseOnAStrongBarSignalsOnlyUnderTwentyWithInflow()
        {
            var algorithm = new FundBarginHuntingAlgorithm();
            double inflow = algorithm.GetDDJL(300, 100, 50, 50, 1000);
            Assert.Equal(20, inflow, 6);
            Assert.True(algorithm.getCD1(15, 11, 10, inflow));
            Assert.False(algorithm.getCD1(25, 11, 10, inflow));
            Assert.False(algorithm.getCD1(15, 11, 10, algorithm.GetDDJL(100, 300, 50, 50, 1000)));
            Assert.Equal(0, algorithm.filterDoubleType(double.NaN));
        }

        [Fact]
        public void ABarWithoutAPreviousCloseGivesNoStrengthAndTheNextBarStillDoes()
        {
            var algorithm = new FundBarginHuntingAlgorithm();
            Assert.True(double.IsNaN(algorithm.GetXDQR(10, double.NaN)));
            // A rise from 10 to 11 is all gain, so every smoothed strength is 100.
            Assert.Equal(100, algorithm.GetXDQR(11, 10), 6);
        }
    }
}
