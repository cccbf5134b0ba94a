using System;
using System.Linq;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Misc;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The chip (cost) distribution under the chips widget: formulas.CM builds it from the candle
    /// history up to the cursor bar, Winner and Cost read the profit share and the cost percentiles
    /// that the summary grid shows.
    /// </summary>
    public class ChipDistributionTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 1);

        private static void Build(DateTime time, double[] low, double[] high, double[] volume, double[] ltg, double[] average)
        {
            int n = low.Length;
            var dates = Enumerable.Range(0, n).Select(i => Day.AddDays(i)).ToArray();
            var close = Enumerable.Range(0, n).Select(i => (low[i] + high[i]) / 2).ToArray();
            var money = Enumerable.Range(0, n).Select(i => average[i] * volume[i]).ToArray();
            formulas.CM(Markets.ShanghaiStockA, time, dates, close, high, low, close, volume, ltg, money);
        }

        [Fact]
        public void OneBarLaysItsVolumeOverItsRangePeakingAtTheAveragePrice()
        {
            Build(Day, new[] { 10.0 }, new[] { 12.0 }, new[] { 1000.0 }, new[] { 10000.0 }, new[] { 10.5 });
            var chips = formulas._cloud_data_list;

            Assert.Equal(1000, chips.m_fAllJeton, 6);
            Assert.Equal(10.0, chips.list_data.First().m_fPrice);
            Assert.Equal(12.0, chips.list_data.Last().m_fPrice);
            Assert.Equal(10.5, chips.list_data.First(c => c.m_fJeton == chips.m_fMaxJeton).m_fPrice, 6);
            Assert.True(chips.list_data.All(c => c.m_fJeton > 0));
            Assert.Equal(1, formulas.Winner(12, 2), 6);
            Assert.InRange(formulas.Winner(10.5, 2), 0.2, 0.3);
            Assert.InRange(formulas.Cost(50, 0), 10.5, 11.0);
            Assert.True(formulas.Cost(5, 0) < formulas.Cost(95, 0));
        }

        [Fact]
        public void TurnoverTakesAwayOldChipsAndIndicesOnlyAddUp()
        {
            // The second bar turns over every float share: nothing bought in the first stays.
            Build(Day.AddDays(1), new[] { 10.0, 20.0 }, new[] { 11.0, 21.0 }, new[] { 500.0, 1000.0 }, new[] { 1000.0, 1000.0 }, new[] { 10.5, 20.5 });
            Assert.Equal(0, formulas.Winner(19.99, 2), 6);
            Assert.Equal(1000, formulas._cloud_data_list.m_fAllJeton, 6);

            // Half the float turns over: half the first bar's chips stay.
            Build(Day.AddDays(1), new[] { 10.0, 20.0 }, new[] { 11.0, 21.0 }, new[] { 500.0, 500.0 }, new[] { 1000.0, 1000.0 }, new[] { 10.5, 20.5 });
            Assert.Equal(250.0 / 750, formulas.Winner(11, 2), 6);

            // Without float shares (an index) nothing decays.
            Build(Day.AddDays(1), new[] { 10.0, 20.0 }, new[] { 11.0, 21.0 }, new[] { 500.0, 1000.0 }, new[] { double.NaN, double.NaN }, new[] { 10.5, 20.5 });
            Assert.Equal(1500, formulas._cloud_data_list.m_fAllJeton, 6);
            Assert.Equal(500.0 / 1500, formulas.Winner(11, 2), 6);
        }

        [Fact]
        public void BarsAfterTheCursorAreLeftOutAndNoBarsGiveNoChips()
        {
            Build(Day, new[] { 10.0, 20.0 }, new[] { 11.0, 21.0 }, new[] { 500.0, 1000.0 }, new[] { 1000.0, 1000.0 }, new[] { 10.5, 20.5 });
            Assert.Equal(11.0, formulas._cloud_data_list.list_data.Last().m_fPrice);

            Build(Day.AddDays(-1), new[] { 10.0 }, new[] { 11.0 }, new[] { 500.0 }, new[] { 1000.0 }, new[] { 10.5 });
            Assert.Empty(formulas._cloud_data_list.list_data);
            Assert.Equal(0, formulas.Winner(10.5, 2));
            Assert.True(double.IsNaN(formulas.Cost(50, 0)));
        }
    }
}
