using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.Misc;
using Xunit;

namespace Weldalio.Tests.Charting
{
    public class IndicatorFormulaTests
    {
        private static double[] Closes(params double[] values) => values;

        [Fact]
        public void MovingAveragesWarmUpWithNaNAndAverageTheirWindow()
        {
            var ma = formulas.moving_average(new List<double> { 1, 2, 3, 4, 5 }, 3);
            Assert.True(double.IsNaN(ma[0]) && double.IsNaN(ma[1]));
            Assert.Equal(new[] { 2.0, 3.0, 4.0 }, ma.Skip(2));

            // a gap in the input spoils only the windows that hold it
            var gapped = formulas.moving_average(new List<double> { 1, double.NaN, 3, 4, 5, 6 }, 2);
            Assert.True(double.IsNaN(gapped[2]));
            Assert.Equal(3.5, gapped[3]);

            // the list form with a weight is the SMA(X,N,M) that starts at the first value
            var weighted = new List<double> { 0, 0, 0 };
            formulas.ma(new List<double> { 10, 20, 30 }, weighted, 2, 1);
            Assert.Equal(new[] { 10.0, 15.0, 22.5 }, weighted);

            var ema = formulas.ema_series(Closes(10, 20), 3);
            Assert.Equal(new[] { 10.0, 15.0 }, ema);
        }

        [Fact]
        public void MacdLinesFollowTheirDefinitionAndMarkDivergences()
        {
            // a run up, a dip, a slower climb to a higher high, then a fall: the second death cross
            // comes at a higher price with less momentum than the first (a top divergence)
            var closes = new List<double>();
            for (int i = 0; i < 30; i++) closes.Add(10 + i);
            for (int i = 0; i < 8; i++) closes.Add(39 - i);
            for (int i = 1; i <= 10; i++) closes.Add(32 + i);
            for (int i = 1; i <= 8; i++) closes.Add(42 - i * 1.5);
            var prices = closes.ToArray();
            int n = prices.Length;
            double[] dif = new double[n], dea = new double[n], macd = new double[n];
            var divergences = new Dictionary<int, KeyValuePair<int, bool>>();

            Assert.True(formulas.diff_dea_macd(true, prices, prices, 12, 26, 9, dif, dea, macd, divergences, 3));

            var expectedDif = formulas.diff(prices, 12, 26, 3);
            Assert.Equal(expectedDif[n - 1], dif[n - 1], 3);
            Assert.Equal(Math.Round(2 * (dif[n - 1] - dea[n - 1]), 2), Math.Round(macd[n - 1], 2));
            var top = Assert.Single(divergences);
            Assert.True(top.Value.Value);
            int start = top.Key - top.Value.Key;
            Assert.True(prices[top.Key] > prices[start]);
            Assert.True(dif[top.Key] < dif[start]);

            Assert.False(formulas.diff_dea_macd(false, new double[0], new double[0], 12, 26, 9, dif, dea, macd, null));
        }

        [Fact]
        public void OscillatorsStayInTheirRangesOnBuiltSeries()
        {
            double[] high = { 11, 12, 13, 14, 15, 16 };
            double[] low = { 9, 10, 11, 12, 13, 14 };
            double[] close = { 10, 11, 12, 13, 14, 15 };
            double[] k = new double[6], d = new double[6], j = new double[6];
            formulas.kdj(high, low, close, 3, 3, 3, k, d, j);
            // K and D start from 50 and follow the raw stochastic value
            double rsv = formulas.rsv(10, 11, 9);
            Assert.Equal((rsv + 2 * 50) / 3, k[0], 6);
            Assert.Equal(3 * k[5] - 2 * d[5], j[5], 6);
            Assert.Equal(50, formulas.rsv(7, 7, 7));

            double[] r1 = new double[6], r2 = new double[6], r3 = new double[6];
            formulas.get_rsi_data(close, r1, r2, r3, 2, 3, 4);
            Assert.True(double.IsNaN(r1[0]));
            Assert.Equal(100, r1[5]);          // only rises
            var falling = close.Reverse().ToArray();
            formulas.get_rsi_data(falling, r1, r2, r3, 2, 3, 4);
            Assert.Equal(0, r3[5]);

            double[] wr1 = new double[6], wr2 = new double[6];
            formulas.wr(close, high, low, wr1, wr2, 3, 6);
            Assert.True(double.IsNaN(wr1[1]));
            Assert.Equal(25, wr1[5], 6);    // (HHV 16 - close 15) / (16 - LLV 12)
            // a flat range does not divide by zero
            double[] flat = { 5, 5, 5 };
            double[] cci = new double[3];
            formulas.cci(flat, flat, flat, cci, 3);
            Assert.Equal(0, cci[2]);
        }

        [Fact]
        public void BandsAndEnvelopesSurroundTheirAverage()
        {
            double[] close = { 2, 4, 4, 4, 5, 5, 7, 9 };
            double[] mid = new double[8], up = new double[8], low = new double[8];
            formulas.get_boll_data(close, mid, up, low, 8, 2);
            Assert.Equal(5, mid[7]);
            double sampleStd = Math.Sqrt(32.0 / 7);
            Assert.Equal(5 + 2 * sampleStd, up[7], 9);
            Assert.Equal(5 - 2 * sampleStd, low[7], 9);
            Assert.True(double.IsNaN(up[6]));

            formulas.get_ene_data(close.ToList(), mid, up, low, 2, 10, 10);
            Assert.Equal(8, mid[7]);
            Assert.Equal(8.8, up[7], 9);
            Assert.Equal(7.2, low[7], 9);

            double[] bias1 = new double[8], bias2 = new double[8], bias3 = new double[8];
            formulas.get_bias_data(close, bias1, bias2, bias3, 2, 4, 8);
            Assert.Equal((9 - 8) / 8.0 * 100, bias1[7], 9);
        }

        [Fact]
        public void NineTurnsCountRunsAgainstTheCloseFourBarsBack()
        {
            var rising = Enumerable.Range(1, 15).Select(i => (double)i).ToArray();
            int[] up = new int[15], down = new int[15];
            formulas.get_9zhuan_rise_data(rising, up, false);
            formulas.get_9zhuan_fall_data(rising, down, false);
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 1, 2 }, up);
            Assert.All(down, c => Assert.Equal(0, c));

            // intraday points without a price neither break nor advance the run
            double[] trend = { 1, 2, 3, 4, 5, double.NaN, 6 };
            int[] trendUp = new int[7];
            formulas.get_9zhuan_rise_data(trend, trendUp, true);
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 0, 2 }, trendUp);
            formulas.get_9zhuan_rise_data(trend, trendUp, false);
            Assert.Equal(0, trendUp[6]);

            // the selection keeps completed nines only
            int[] selected = new int[15];
            formulas.get_9zhuan_sel_rise_data(rising.Take(12).Concat(new double[] { 1, 1, 1 }).ToArray(), selected);
            Assert.All(selected, c => Assert.Equal(0, c));
        }

        [Fact]
        public void DbcdSmoothsTheBiasChangeAndMmAveragesFiveOfIt()
        {
            // the DBCD pane's lines (CandleDBCDHandler) over given closes, with n=2, m=1, t=2
            double[] close = { 10, 12, 11, 13, 15, 14, 16, 15 };
            double[] dbcd = new double[8], mm = new double[8];
            Assert.True(formulas.DBCD(close, dbcd, mm, 2, 1, 2));

            // no bias before the first average, no change before the second bias
            Assert.True(double.IsNaN(dbcd[0]) && double.IsNaN(dbcd[1]));
            // the first change starts the smoothing: (11-11.5)/11.5 - (12-11)/11
            Assert.Equal(-0.5 / 11.5 - 1 / 11.0, dbcd[2], 9);
            Assert.Equal((1 / 12.0 + 0.5 / 11.5 + dbcd[2]) / 2, dbcd[3], 9);
            Assert.Equal(dbcd.Skip(3).Average(), mm[7], 9);

            Assert.False(formulas.DBCD(new double[0], new double[0], new double[0], 2, 1, 2));
        }

        [Fact]
        public void ShortLineWeighsTheCloseInItsRangeByVolumeOverThreeBars()
        {
            // the SHORT pane's lines (CandleShortLineHandler): a bar closing at its middle adds 0,
            // one with no range adds nothing, and the first two bars have no three-bar window
            double[] high = { 10, 11, 12, 10, 10 }, low = { 8, 9, 12, 9, 10 }, close = { 9.5, 9, 12, 10, 10 };
            double[] volume = { 100, 200, 50, 100, 0 };
            double[] shortLine = new double[5], ma = new double[5];
            Assert.True(formulas.ShortLine(close, high, low, volume, shortLine, ma));

            Assert.True(double.IsNaN(shortLine[0]) && double.IsNaN(shortLine[1]));
            Assert.Equal((50 - 200 + 0) / 350.0 * 100, shortLine[2], 9);
            Assert.Equal((-200 + 0 + 100) / 350.0 * 100, shortLine[3], 9);
            Assert.Equal((0 + 100 + 0) / 150.0 * 100, shortLine[4], 9);
            Assert.Equal((shortLine[2] + shortLine[3] + shortLine[4]) / 3, ma[4], 9);
        }
    }
}
