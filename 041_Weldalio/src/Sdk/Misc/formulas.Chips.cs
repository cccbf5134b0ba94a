using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// The chip (cost) distribution that the chips widgets draw: CM builds it for one bar from the
    /// candle history, Winner and Cost read it. Each bar first takes away its turnover share
    /// (volume / float shares) of the chips held so far, then lays its own volume over its low to
    /// high range as a triangle peaking at the bar's average price (amount / volume). Without a
    /// float-share count (indices) nothing decays and the volumes add up.
    /// </summary>
    public static partial class formulas
    {
        /// <summary>The chips held at one price level.</summary>
        public class CCloudData
        {
            public double m_fPrice;

            public double m_fJeton;
        }

        /// <summary>The levels from the lowest price up, with their total and their largest.</summary>
        public class CCloudDataList
        {
            public List<CCloudData> list_data = new List<CCloudData>();

            public double m_fAllJeton;

            public double m_fMaxJeton;
        }

        /// <summary>The distribution the last CM call made.</summary>
        public static CCloudDataList _cloud_data_list = new CCloudDataList();

        /// <summary>Most price levels one distribution holds; the step is a cent, or whole cents where the range needs more.</summary>
        public const int MaxCloudLevels = 1000;

        /// <summary>
        /// Builds the distribution as it stood at the close of the last bar at or before time, into
        /// _cloud_data_list. The arrays are the bars in time order, all of one length.
        /// </summary>
        public static void CM(Market market, DateTime time, DateTime[] vect_date_time, double[] vect_close_price, double[] vect_high,
            double[] vect_low, double[] vect_open, double[] vect_volumn, double[] vect_ltg, double[] vect_money)
        {
            var result = new CCloudDataList();
            int last = -1;
            double min = double.MaxValue, max = double.MinValue;
            for (int i = 0; i < vect_date_time.Length && vect_date_time[i] <= time; i++)
            {
                last = i;
                if (IsPrice(vect_low[i]) && IsPrice(vect_high[i]))
                {
                    min = Math.Min(min, vect_low[i]);
                    max = Math.Max(max, vect_high[i]);
                }
            }
            if (last < 0 || min > max)
            {
                _cloud_data_list = result;
                return;
            }
            // Whole cents, so the levels fall on prices the bars can have.
            double step = 0.01 * Math.Max(1, Math.Ceiling(Math.Round((max - min) / 0.01 / (MaxCloudLevels - 1), 6)));
            var jetons = new double[(int)Math.Round((max - min) / step) + 1];
            for (int i = 0; i <= last; i++)
            {
                double volume = vect_volumn[i], low = vect_low[i], high = vect_high[i];
                if (!IsPrice(low) || !IsPrice(high) || double.IsNaN(volume) || volume <= 0)
                    continue;
                double ltg = vect_ltg == null ? double.NaN : vect_ltg[i];
                if (!double.IsNaN(ltg) && ltg > 0)
                {
                    double keep = 1 - Math.Min(1, volume / ltg);
                    for (int k = 0; k < jetons.Length; k++)
                        jetons[k] *= keep;
                }
                double average = vect_money != null && !double.IsNaN(vect_money[i]) && vect_money[i] > 0 ? vect_money[i] / volume : double.NaN;
                if (double.IsNaN(average) || average < low || average > high)
                    average = (low + high + vect_close_price[i] + vect_open[i]) / 4;
                if (double.IsNaN(average) || average < low || average > high)
                    average = (low + high) / 2;
                Spread(jetons, min, step, low, high, average, volume);
            }
            for (int k = 0; k < jetons.Length; k++)
            {
                result.list_data.Add(new CCloudData { m_fPrice = Math.Round(min + k * step, 4), m_fJeton = jetons[k] });
                result.m_fAllJeton += jetons[k];
                result.m_fMaxJeton = Math.Max(result.m_fMaxJeton, jetons[k]);
            }
            _cloud_data_list = result;
        }

        /// <summary>
        /// The share of the chips (from level lBeginIndex up) that cost no more than fPrice, taken to
        /// nPrecision decimals: the holders in profit at that price, 0 to 1.
        /// </summary>
        public static double Winner(double fPrice, int nPrecision, int lBeginIndex = 0)
        {
            var levels = _cloud_data_list.list_data;
            double price = Math.Round(fPrice, Math.Max(0, Math.Min(15, nPrecision)));
            double all = 0, below = 0;
            for (int k = Math.Max(0, lBeginIndex); k < levels.Count; k++)
            {
                all += levels[k].m_fJeton;
                if (levels[k].m_fPrice <= price)
                    below += levels[k].m_fJeton;
            }
            return all > 0 ? below / all : 0;
        }

        /// <summary>
        /// The price under which fPercent (0 to 100) of the chips (from level lBeginIndex up) lie; NaN
        /// when there are none.
        /// </summary>
        public static double Cost(double fPercent, int lBeginIndex)
        {
            var levels = _cloud_data_list.list_data;
            double all = 0;
            for (int k = Math.Max(0, lBeginIndex); k < levels.Count; k++)
                all += levels[k].m_fJeton;
            if (all <= 0)
                return double.NaN;
            double wanted = all * Math.Max(0, Math.Min(100, fPercent)) / 100, sum = 0;
            for (int k = Math.Max(0, lBeginIndex); k < levels.Count; k++)
            {
                sum += levels[k].m_fJeton;
                if (sum >= wanted && levels[k].m_fJeton > 0)
                    return levels[k].m_fPrice;
            }
            return levels[levels.Count - 1].m_fPrice;
        }

        private static bool IsPrice(double value) => !double.IsNaN(value) && !double.IsInfinity(value) && value > 0;

        /// <summary>Lays volume over the levels from low to high, weighted as a triangle peaking at peak.</summary>
        private static void Spread(double[] jetons, double min, double step, double low, double high, double peak, double volume)
        {
            int from = (int)Math.Round((low - min) / step), to = (int)Math.Round((high - min) / step);
            from = Math.Max(0, Math.Min(jetons.Length - 1, from));
            to = Math.Max(from, Math.Min(jetons.Length - 1, to));
            if (from == to)
            {
                jetons[from] += volume;
                return;
            }
            var weights = new double[to - from + 1];
            double total = 0;
            for (int k = from; k <= to; k++)
            {
                double price = min + k * step;
                // The triangle reaches one level past each end, so every level of the range holds some.
                double span = price <= peak ? peak - low + step : high - peak + step;
                weights[k - from] = 1 - Math.Abs(price - peak) / span;
                total += weights[k - from];
            }
            for (int k = from; k <= to; k++)
                jetons[k] += volume * weights[k - from] / total;
        }
    }
}
