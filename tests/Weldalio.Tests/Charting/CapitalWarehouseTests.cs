using System.Collections.Generic;
using System.Linq;
using Weldalio.DataVisualization;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The capital-warehouse score (资金仓位): per close, parts for where it sits against its 5-,
    /// 10-, 20-, 30- and 60-bar averages, summed.
    /// </summary>
    public class CapitalWarehouseTests
    {
        private static List<double> Scores(IEnumerable<double> closes)
        {
            return new CapitalWarehouseAlgorithm(new AlgorithmData(closes.ToList())).GetCapitalWarehouseData();
        }

        [Fact]
        public void ACloseAboveEveryAverageScoresAHundredAndOneBelowAllScoresNothing()
        {
            var rising = Enumerable.Range(1, 70).Select(i => (double)i).ToList();
            var scores = Scores(rising);
            Assert.Equal(70, scores.Count);
            Assert.Equal(100, scores[0]);   // no averages yet: only the first part counts
            Assert.Equal(100, scores.Last());

            rising.Reverse();
            Assert.Equal(0, Scores(rising).Last());
        }

        [Fact]
        public void ADipUnderTheFiveBarAverageThatHoldsTheLongerOnesScoresTheirParts()
        {
            // 1..69 then 65: under A5 (67), level with A10 (65), over A20, A30 and A60: 0+50+20+10+0.
            var closes = Enumerable.Range(1, 69).Select(i => (double)i).Concat(new[] { 65.0 });
            Assert.Equal(80, Scores(closes).Last());
        }

        [Fact]
        public void TheTenBarAverageIsComparedAtTwoDecimalsLikeTheClose()
        {
            // as above with 69.04 for 69: A10 is 65.004, level with the close 65 at two decimals
            var closes = Enumerable.Range(1, 68).Select(i => (double)i).Concat(new[] { 69.04, 65.0 });
            Assert.Equal(80, Scores(closes).Last());
        }
    }
}
