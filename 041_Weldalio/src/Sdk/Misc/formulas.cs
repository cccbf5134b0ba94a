using System;
using System.Collections.Generic;
using System.Globalization;

namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// The technical-indicator formulas the charts compute their lines with. Every series function
    /// fills caller-allocated result arrays of the input's length, index for index; bars before an
    /// indicator has enough history (its warm-up) hold NaN, and a NaN input makes NaN where it is used.
    /// The definitions follow the usual Chinese terminal formulas: MA is the plain N-bar average,
    /// EMA(X,N) = prev + 2/(N+1)*(X-prev), SMA(X,N,M) = (M*X + (N-M)*prev)/N, both seeded with the
    /// first value.
    /// </summary>
    public static partial class formulas
    {
        #region building blocks

        /// <summary>
        /// Sum of the count values ending at cur_index (fewer at the start of the list).
        /// </summary>
        public static double Calc_Sum(List<double> list, int count, int cur_index)
        {
            double sum = 0;
            for (int i = Math.Max(0, cur_index - count + 1); i <= cur_index && i < list.Count; i++)
            {
                sum += list[i];
            }
            return sum;
        }

        /// <summary>
        /// Plain count-bar moving average; the first count-1 values are NaN.
        /// </summary>
        public static List<double> moving_average(List<double> source_values, int count)
        {
            var result = new List<double>(source_values.Count);
            for (int i = 0; i < source_values.Count; i++)
            {
                result.Add(count > 0 && i >= count - 1 ? Calc_Sum(source_values, count, i) / count : double.NaN);
            }
            return result;
        }

        /// <summary>
        /// MA(value, param) into result.
        /// </summary>
        public static void ma(double[] value, double[] result, long param)
        {
            var averages = moving_average(new List<double>(value), (int)param);
            for (int i = 0; i < value.Length && i < result.Length; i++)
            {
                result[i] = averages[i];
            }
        }

        /// <summary>
        /// Into the already sized result list: the plain MA(value, param) when param1 is -1, else
        /// the weighted SMA(value, param, param1).
        /// </summary>
        public static void ma(List<double> value, List<double> result, long param, long param1 = -1)
        {
            if (param1 < 0)
            {
                var averages = moving_average(value, (int)param);
                for (int i = 0; i < value.Count && i < result.Count; i++)
                {
                    result[i] = averages[i];
                }
                return;
            }
            var weighted = sma_series(value.ToArray(), (int)param, (int)param1, false);
            for (int i = 0; i < value.Count && i < result.Count; i++)
            {
                result[i] = weighted[i];
            }
        }

        /// <summary>
        /// One EMA step; with no previous value (NaN) the EMA starts at param_x.
        /// </summary>
        public static double ema(double param_x, long step, double prev_ema)
        {
            if (double.IsNaN(prev_ema))
            {
                return param_x;
            }
            return prev_ema + 2.0 / (step + 1) * (param_x - prev_ema);
        }

        public static double[] ema_series(double[] param_x, long ema_step)
        {
            var result = new double[param_x.Length];
            double prev = double.NaN;
            for (int i = 0; i < param_x.Length; i++)
            {
                prev = double.IsNaN(param_x[i]) ? prev : ema(param_x[i], ema_step, prev);
                result[i] = double.IsNaN(param_x[i]) ? double.NaN : prev;
            }
            return result;
        }

        /// <summary>
        /// MACD's DIF: EMA(short) - EMA(long), rounded to demical places.
        /// </summary>
        public static double[] diff(double[] param_x, long short_step, long long_step, int demical = 4)
        {
            var shortEma = ema_series(param_x, short_step);
            var longEma = ema_series(param_x, long_step);
            var result = new double[param_x.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Round(shortEma[i] - longEma[i], demical);
            }
            return result;
        }

        /// <summary>
        /// One SMA(X,N,M) step. With ignoreNegativeNumber a negative input (no valid value) leaves
        /// the average where it was.
        /// </summary>
        public static double sma(double param_x, int step, int m, double prev_sma, bool ignoreNegativeNumber = true)
        {
            if (ignoreNegativeNumber && param_x < 0)
            {
                return prev_sma;
            }
            if (double.IsNaN(prev_sma))
            {
                return param_x;
            }
            return (m * param_x + (step - m) * prev_sma) / step;
        }

        public static double[] sma_series(double[] param_x, int step, int m, bool ignoreNegativeNumber = true)
        {
            var result = new double[param_x.Length];
            double prev = double.NaN;
            for (int i = 0; i < param_x.Length; i++)
            {
                if (double.IsNaN(param_x[i]))
                {
                    result[i] = double.NaN;
                    continue;
                }
                prev = sma(param_x[i], step, m, prev, ignoreNegativeNumber);
                result[i] = prev;
            }
            return result;
        }

        /// <summary>
        /// Lowest of the last param values (fewer at the start).
        /// </summary>
        public static void LLV(double[] price, int param, double[] result)
        {
            for (int i = 0; i < price.Length; i++)
            {
                double low = double.NaN;
                for (int k = Math.Max(0, i - param + 1); k <= i; k++)
                {
                    if (double.IsNaN(low) || price[k] < low)
                    {
                        low = price[k];
                    }
                }
                result[i] = low;
            }
        }

        /// <summary>
        /// Highest of the last param values (fewer at the start).
        /// </summary>
        public static void HHV(double[] price, int param, double[] result)
        {
            for (int i = 0; i < price.Length; i++)
            {
                double high = double.NaN;
                for (int k = Math.Max(0, i - param + 1); k <= i; k++)
                {
                    if (double.IsNaN(high) || price[k] > high)
                    {
                        high = price[k];
                    }
                }
                result[i] = high;
            }
        }

        /// <summary>
        /// Whether the value at index is a trough: below both neighbours.
        /// </summary>
        public static bool l_gt(double[] dea_result, int index)
        {
            return index > 0 && index < dea_result.Length - 1
                && dea_result[index] < dea_result[index - 1] && dea_result[index] < dea_result[index + 1];
        }

        /// <summary>
        /// Whether the value at index is a peak: above both neighbours.
        /// </summary>
        public static bool h_gt(double[] dea_result, int index)
        {
            return index > 0 && index < dea_result.Length - 1
                && dea_result[index] > dea_result[index - 1] && dea_result[index] > dea_result[index + 1];
        }

        /// <summary>
        /// Raw stochastic value: where the close stands in the high-low range, 0 to 100; a flat
        /// range counts as the middle (50).
        /// </summary>
        public static double rsv(double close_db, double high_db, double low_db)
        {
            if (high_db == low_db)
            {
                return 50;
            }
            return (close_db - low_db) / (high_db - low_db) * 100;
        }

        public static double[] rsv_series(double[] high_param, double[] low_param, double[] close_param, int N)
        {
            var highs = new double[close_param.Length];
            var lows = new double[close_param.Length];
            HHV(high_param, N, highs);
            LLV(low_param, N, lows);
            var result = new double[close_param.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = rsv(close_param[i], highs[i], lows[i]);
            }
            return result;
        }

        public static bool isNumberic(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// Orders dates for List.BinarySearch over sorted bar dates.
        /// </summary>
        public class date_compare : IComparer<DateTime>
        {
            public int Compare(DateTime x, DateTime y)
            {
                return x.CompareTo(y);
            }
        }

        private static double Round(double value, int digits)
        {
            return double.IsNaN(value) || double.IsInfinity(value) ? value : Math.Round(value, digits);
        }

        private static double Ref(double[] values, int index, int back)
        {
            return index - back >= 0 ? values[index - back] : double.NaN;
        }

        private static double[] Sums(double[] values, int n)
        {
            var list = new List<double>(values);
            var result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                result[i] = i >= n - 1 ? Calc_Sum(list, n, i) : double.NaN;
            }
            return result;
        }

        private static double[] Ma(double[] values, int n)
        {
            var result = new double[values.Length];
            ma(values, result, n);
            return result;
        }

        /// <summary>
        /// REF(values, back) as a series.
        /// </summary>
        private static double[] Shift(double[] values, int back)
        {
            var result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                result[i] = Ref(values, i, back);
            }
            return result;
        }

        private static void Copy(double[] from, double[] to)
        {
            for (int i = 0; i < from.Length && i < to.Length; i++)
            {
                to[i] = from[i];
            }
        }

        #endregion

        #region trend indicators

        /// <summary>
        /// MACD: DIF = EMA(close, short) - EMA(close, long), DEA = EMA(DIF, dea_step),
        /// MACD = 2 * (DIF - DEA), rounded to demical places. With is_cal_dbl the divergences are
        /// marked in dic_bl_index_to_a1: at the bar where DEA crosses above DIF while the close is
        /// higher and DIF lower than at the previous such cross, the entry is (bars back
        /// to that earlier bar, true) (top divergence); the same at DIF crossing above DEA with a
        /// lower close and higher DIF gives (bars back, false) (bottom divergence).
        /// all_open_prices is not part of the formula.
        /// </summary>
        public static bool diff_dea_macd(bool is_cal_dbl, double[] prices, double[] all_open_prices, long short_step, long long_step, long dea_step, double[] diff_result, double[] dea_result, double[] macd_result, Dictionary<int, KeyValuePair<int, bool>> dic_bl_index_to_a1, int demical = 3)
        {
            if (prices == null || prices.Length == 0)
            {
                return false;
            }
            var dif = diff(prices, short_step, long_step, 10);
            var dea = ema_series(dif, dea_step);
            for (int i = 0; i < prices.Length; i++)
            {
                diff_result[i] = Round(dif[i], demical);
                dea_result[i] = Round(dea[i], demical);
                macd_result[i] = Round(2 * (dif[i] - dea[i]), demical);
            }
            if (!is_cal_dbl || dic_bl_index_to_a1 == null)
            {
                return true;
            }
            int lastGoldenCross = -1;
            int lastDeathCross = -1;
            for (int i = 1; i < prices.Length; i++)
            {
                bool golden = dif[i - 1] <= dea[i - 1] && dif[i] > dea[i];
                bool death = dif[i - 1] >= dea[i - 1] && dif[i] < dea[i];
                if (golden)
                {
                    if (lastGoldenCross >= 0)
                    {
                        int start = lastGoldenCross;
                        if (prices[start] > prices[i] && dif[i] > dif[start])
                        {
                            dic_bl_index_to_a1[i] = new KeyValuePair<int, bool>(i - start, false);
                        }
                    }
                    lastGoldenCross = i;
                }
                else if (death)
                {
                    if (lastDeathCross >= 0)
                    {
                        int start = lastDeathCross;
                        if (prices[start] < prices[i] && dif[start] > dif[i])
                        {
                            dic_bl_index_to_a1[i] = new KeyValuePair<int, bool>(i - start, true);
                        }
                    }
                    lastDeathCross = i;
                }
            }
            return true;
        }

        /// <summary>
        /// EXPMA: EMA(close, n) for each of the eight periods.
        /// </summary>
        public static bool get_expma_data(double[] vect_close_price, double[] result_ma1, double[] result_ma2, double[] result_ma3, double[] result_ma4, double[] result_ma5, double[] result_ma6, double[] result_ma7, double[] result_ma8, long long_1, long long_2, long long_3, long long_4, long long_5, long long_6, long long_7, long long_8)
        {
            var results = new[] { result_ma1, result_ma2, result_ma3, result_ma4, result_ma5, result_ma6, result_ma7, result_ma8 };
            var periods = new[] { long_1, long_2, long_3, long_4, long_5, long_6, long_7, long_8 };
            for (int k = 0; k < results.Length; k++)
            {
                if (results[k] != null && periods[k] > 0)
                {
                    Copy(ema_series(vect_close_price, periods[k]), results[k]);
                }
            }
            return vect_close_price.Length > 0;
        }

        /// <summary>
        /// One EXPMA step from the previous values, for a pushed close.
        /// </summary>
        public static bool get_expma_now_data(double close_price,
            ref double result_ma1, ref double result_ma2, ref double result_ma3, ref double result_ma4,
            long long_1, long long_2, long long_3, long long_4, double preEma1, double preEma2, double preEma3, double preEma4)
        {
            result_ma1 = ema(close_price, long_1, preEma1);
            result_ma2 = ema(close_price, long_2, preEma2);
            result_ma3 = ema(close_price, long_3, preEma3);
            result_ma4 = ema(close_price, long_4, preEma4);
            return !double.IsNaN(close_price);
        }

        /// <summary>
        /// BBI: the mean of MA(close) over the four periods.
        /// </summary>
        public static void get_bbi_data(double[] close_price, double[] bbi_result, long list_param0, long list_param1, long list_param2, long list_param3)
        {
            var m0 = Ma(close_price, (int)list_param0);
            var m1 = Ma(close_price, (int)list_param1);
            var m2 = Ma(close_price, (int)list_param2);
            var m3 = Ma(close_price, (int)list_param3);
            for (int i = 0; i < close_price.Length; i++)
            {
                bbi_result[i] = (m0[i] + m1[i] + m2[i] + m3[i]) / 4;
            }
        }

        /// <summary>
        /// Intraday long/short line: the m-point average (fewer at the start) of the active buying
        /// (outer) volume less the active selling (inner) volume.
        /// </summary>
        public static bool bbi(double[] outvol, double[] intvol, int m, double[] bid_ret)
        {
            var net = new List<double>(outvol.Length);
            for (int i = 0; i < outvol.Length; i++)
            {
                net.Add(outvol[i] - intvol[i]);
            }
            for (int i = 0; i < net.Count; i++)
            {
                int count = Math.Min(m, i + 1);
                bid_ret[i] = Calc_Sum(net, count, i) / count;
            }
            return outvol.Length > 0;
        }

        /// <summary>
        /// BOLL: MID = MA(close, N), UPPER/LOWER = MID +/- P * standard deviation of the N closes.
        /// </summary>
        public static bool get_boll_data(double[] vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, int long_N, int long_p)
        {
            var mid = Ma(vect_close_price, long_N);
            for (int i = 0; i < vect_close_price.Length; i++)
            {
                double std = StdDev(vect_close_price, i, long_N);
                result_mid[i] = mid[i];
                result_upper[i] = mid[i] + long_p * std;
                result_lower[i] = mid[i] - long_p * std;
            }
            return vect_close_price.Length > 0;
        }

        /// <summary>
        /// Intraday BOLL, the same bands over the trend prices.
        /// </summary>
        public static bool get_bollfs_data(double[] vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, long long_N, long long_p)
        {
            return get_boll_data(vect_close_price, result_mid, result_upper, result_lower, (int)long_N, (int)long_p);
        }

        /// <summary>
        /// Sample standard deviation of the n values ending at index (NaN before n values exist).
        /// </summary>
        private static double StdDev(double[] values, int index, int n)
        {
            if (n < 2 || index < n - 1)
            {
                return double.NaN;
            }
            double mean = 0;
            for (int k = index - n + 1; k <= index; k++)
            {
                mean += values[k];
            }
            mean /= n;
            double squares = 0;
            for (int k = index - n + 1; k <= index; k++)
            {
                squares += (values[k] - mean) * (values[k] - mean);
            }
            return Math.Sqrt(squares / (n - 1));
        }

        /// <summary>
        /// ENE: UPPER = (1 + M1/100) * MA(close, N), LOWER = (1 - M2/100) * MA(close, N),
        /// ENE = (UPPER + LOWER) / 2.
        /// </summary>
        public static bool get_ene_data(List<double> vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, int long_N, int long_M1, int long_M2)
        {
            var mid = moving_average(vect_close_price, long_N);
            for (int i = 0; i < vect_close_price.Count; i++)
            {
                result_upper[i] = (1 + long_M1 / 100.0) * mid[i];
                result_lower[i] = (1 - long_M2 / 100.0) * mid[i];
                result_mid[i] = (result_upper[i] + result_lower[i]) / 2;
            }
            return vect_close_price.Count > 0;
        }

        /// <summary>
        /// ASI: the accumulated swing index SUM(SI, long_1) and ASIT = MA(ASI, long_2).
        /// </summary>
        public static bool asi(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] vect_open, double[] result_asi, double[] result_asit, long long_1, long long_2)
        {
            int n = vect_close_price.Length;
            var si = new double[n];
            for (int i = 0; i < n; i++)
            {
                if (i == 0)
                {
                    continue;
                }
                double lc = vect_close_price[i - 1];
                double aa = Math.Abs(vect_high[i] - lc);
                double bb = Math.Abs(vect_low[i] - lc);
                double cc = Math.Abs(vect_high[i] - vect_low[i - 1]);
                double dd = Math.Abs(lc - vect_open[i - 1]);
                double r = aa > bb && aa > cc ? aa + bb / 2 + dd / 4 : (bb > cc && bb > aa ? bb + aa / 2 + dd / 4 : cc + dd / 4);
                double x = vect_close_price[i] - lc + (vect_close_price[i] - vect_open[i]) / 2 + lc - vect_open[i - 1];
                si[i] = r == 0 ? 0 : 16 * x / r * Math.Max(aa, bb);
            }
            var asiValues = Sums(si, (int)long_1);
            for (int i = 0; i < n; i++)
            {
                asiValues[i] = i >= (int)long_1 ? asiValues[i] : double.NaN;
            }
            Copy(asiValues, result_asi);
            Copy(Ma(asiValues, (int)long_2), result_asit);
            return n > 0;
        }

        /// <summary>
        /// DMA-style price momentum MTM = close - REF(close, param1), MTMMA = MA(MTM, param2).
        /// </summary>
        public static bool MTM(double[] closePrice, double[] mtmValue, double[] mtmmaValue, int param1, int param2)
        {
            for (int i = 0; i < closePrice.Length; i++)
            {
                mtmValue[i] = closePrice[i] - Ref(closePrice, i, param1);
            }
            Copy(Ma(mtmValue, param2), mtmmaValue);
            return closePrice.Length > 0;
        }

        /// <summary>
        /// ROC = (close - REF(close, N)) / REF(close, N) * 100, ROCMA = MA(ROC, M).
        /// </summary>
        public static bool ROC(double[] closePrice, double[] roc, double[] rocMa, int param1, int param2)
        {
            for (int i = 0; i < closePrice.Length; i++)
            {
                double before = Ref(closePrice, i, param1);
                roc[i] = before == 0 ? double.NaN : (closePrice[i] - before) / before * 100;
            }
            Copy(Ma(roc, param2), rocMa);
            return closePrice.Length > 0;
        }

        /// <summary>
        /// B36 = MA(close, 3) - MA(close, 6), B612 = MA(close, 6) - MA(close, 12).
        /// </summary>
        public static bool B3612(double[] closePrices, double[] b36Result, double[] b612Result)
        {
            var m3 = Ma(closePrices, 3);
            var m6 = Ma(closePrices, 6);
            var m12 = Ma(closePrices, 12);
            for (int i = 0; i < closePrices.Length; i++)
            {
                b36Result[i] = m3[i] - m6[i];
                b612Result[i] = m6[i] - m12[i];
            }
            return closePrices.Length > 0;
        }

        /// <summary>
        /// DBCD: BIAS = (close - MA(close, n)) / MA(close, n), DIF = BIAS - REF(BIAS, m),
        /// DBCD = SMA(DIF, t, 1), MM = MA(DBCD, 5).
        /// </summary>
        public static bool DBCD(double[] closePrices, double[] dbcdResult, double[] mmResult, int n, int m, int t)
        {
            var ma = Ma(closePrices, n);
            var bias = new double[closePrices.Length];
            for (int i = 0; i < bias.Length; i++)
            {
                bias[i] = (closePrices[i] - ma[i]) / ma[i];
            }
            var dif = new double[bias.Length];
            for (int i = 0; i < dif.Length; i++)
            {
                dif[i] = bias[i] - Ref(bias, i, m);
            }
            Copy(sma_series(dif, t, 1, false), dbcdResult);
            Copy(Ma(dbcdResult, 5), mmResult);
            return closePrices.Length > 0;
        }

        /// <summary>
        /// MI: A = close - REF(close, n), MI = SMA(A, n, 1).
        /// </summary>
        public static bool MI(double[] closePrices, double[] aResults, double[] miResults, int n)
        {
            for (int i = 0; i < closePrices.Length; i++)
            {
                aResults[i] = closePrices[i] - Ref(closePrices, i, n);
            }
            Copy(sma_series(aResults, n, 1, false), miResults);
            return closePrices.Length > 0;
        }

        /// <summary>
        /// MICD: MI = close - REF(close, 1), AMI = SMA(MI, n, 1),
        /// DIF = MA(REF(AMI, 1), n1) - MA(REF(AMI, 1), n2), MICD = SMA(DIF, 10, 1).
        /// </summary>
        public static bool MICD(double[] closePrices, double[] difResults, double[] micdResults, int n, int n1, int n2)
        {
            var mi = new double[closePrices.Length];
            for (int i = 0; i < mi.Length; i++)
            {
                mi[i] = closePrices[i] - Ref(closePrices, i, 1);
            }
            var ami = Shift(sma_series(mi, n, 1, false), 1);
            var a1 = Ma(ami, n1);
            var a2 = Ma(ami, n2);
            for (int i = 0; i < mi.Length; i++)
            {
                difResults[i] = a1[i] - a2[i];
            }
            Copy(sma_series(difResults, 10, 1, false), micdResults);
            return closePrices.Length > 0;
        }

        /// <summary>
        /// RC = close / REF(close, n), ARC = SMA(REF(RC, 1), n, 1).
        /// </summary>
        public static bool RC(double[] closePrices, double[] arcReseult, int n)
        {
            Copy(sma_series(Shift(RateOfChange(closePrices, n), 1), n, 1, false), arcReseult);
            return closePrices.Length > 0;
        }

        /// <summary>
        /// RCCD: ARC as in RC, DIF = MA(REF(ARC, 1), n1) - MA(REF(ARC, 1), n2), RCCD = SMA(DIF, n, 1).
        /// </summary>
        public static bool RCCD(double[] closePrices, double[] rccdResult, double[] difResult, int n, int n1, int n2)
        {
            var arc = Shift(sma_series(Shift(RateOfChange(closePrices, n), 1), n, 1, false), 1);
            var a1 = Ma(arc, n1);
            var a2 = Ma(arc, n2);
            for (int i = 0; i < closePrices.Length; i++)
            {
                difResult[i] = a1[i] - a2[i];
            }
            Copy(sma_series(difResult, n, 1, false), rccdResult);
            return closePrices.Length > 0;
        }

        private static double[] RateOfChange(double[] closePrices, int n)
        {
            var rc = new double[closePrices.Length];
            for (int i = 0; i < rc.Length; i++)
            {
                rc[i] = closePrices[i] / Ref(closePrices, i, n);
            }
            return rc;
        }

        #endregion

        #region oscillators

        /// <summary>
        /// KDJ: RSV over n bars, K = SMA(RSV, m1, 1), D = SMA(K, m2, 1), both starting from 50,
        /// J = 3K - 2D.
        /// </summary>
        public static bool kdj(double[] price_high, double[] price_low, double[] price, int n, int m1, int m2, double[] k_ret, double[] d_ret, double[] j_ret)
        {
            var rsvs = rsv_series(price_high, price_low, price, n);
            double k = 50, d = 50;
            for (int i = 0; i < price.Length; i++)
            {
                if (!double.IsNaN(rsvs[i]))
                {
                    k = (rsvs[i] + (m1 - 1) * k) / m1;
                    d = (k + (m2 - 1) * d) / m2;
                }
                k_ret[i] = double.IsNaN(rsvs[i]) ? double.NaN : k;
                d_ret[i] = double.IsNaN(rsvs[i]) ? double.NaN : d;
                j_ret[i] = 3 * k_ret[i] - 2 * d_ret[i];
            }
            return price.Length > 0;
        }

        /// <summary>
        /// RSI over three periods: SMA(MAX(close - prev close, 0), n, 1) / SMA(|close - prev close|,
        /// n, 1) * 100; the first array uses long_1, the second long_2, the third long_3. The first
        /// bar has no change and is NaN.
        /// </summary>
        public static bool get_rsi_data(double[] vect_close_price, double[] result_rsilow, double[] result_rsimid, double[] result_high, int long_1, int long_2, int long_3)
        {
            Copy(Rsi(vect_close_price, long_1), result_rsilow);
            Copy(Rsi(vect_close_price, long_2), result_rsimid);
            Copy(Rsi(vect_close_price, long_3), result_high);
            return vect_close_price.Length > 0;
        }

        private static double[] Rsi(double[] close, int n)
        {
            var up = new double[close.Length];
            var all = new double[close.Length];
            for (int i = 0; i < close.Length; i++)
            {
                double change = close[i] - Ref(close, i, 1);
                up[i] = double.IsNaN(change) ? double.NaN : Math.Max(change, 0);
                all[i] = Math.Abs(change);
            }
            var upAverage = sma_series(up, n, 1, false);
            var allAverage = sma_series(all, n, 1, false);
            var result = new double[close.Length];
            for (int i = 0; i < close.Length; i++)
            {
                result[i] = allAverage[i] == 0 ? 50 : upAverage[i] / allAverage[i] * 100;
            }
            return result;
        }

        /// <summary>
        /// BIAS = (close - MA(close, n)) / MA(close, n) * 100 for each of the three periods, in order.
        /// </summary>
        public static bool get_bias_data(double[] vect_close_price, double[] result_rsilow, double[] result_rsimid, double[] result_high, long long_1, long long_2, long long_3)
        {
            var results = new[] { result_rsilow, result_rsimid, result_high };
            var periods = new[] { long_1, long_2, long_3 };
            for (int k = 0; k < 3; k++)
            {
                var ma = Ma(vect_close_price, (int)periods[k]);
                for (int i = 0; i < vect_close_price.Length; i++)
                {
                    results[k][i] = (vect_close_price[i] - ma[i]) / ma[i] * 100;
                }
            }
            return vect_close_price.Length > 0;
        }

        /// <summary>
        /// WR = (HHV(high, n) - close) / (HHV(high, n) - LLV(low, n)) * 100 for both periods; a flat
        /// range gives 0.
        /// </summary>
        public static bool wr(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] result_wr1, double[] result_wr2, long long_1, long long_2)
        {
            Williams(vect_close_price, vect_high, vect_low, (int)long_1, result_wr1);
            Williams(vect_close_price, vect_high, vect_low, (int)long_2, result_wr2);
            return vect_close_price.Length > 0;
        }

        private static void Williams(double[] close, double[] high, double[] low, int n, double[] result)
        {
            var highs = new double[close.Length];
            var lows = new double[close.Length];
            HHV(high, n, highs);
            LLV(low, n, lows);
            for (int i = 0; i < close.Length; i++)
            {
                double range = highs[i] - lows[i];
                result[i] = i < n - 1 ? double.NaN : (range == 0 ? 0 : (highs[i] - close[i]) / range * 100);
            }
        }

        /// <summary>
        /// VR over n bars: (volume of up bars + half the volume of flat bars) / (volume of down bars
        /// + half the volume of flat bars) * 100.
        /// </summary>
        public static bool vr(double[] vect_close_price, double[] vect_volume, double[] result_vr, long long_1)
        {
            int n = (int)long_1;
            for (int i = 0; i < vect_close_price.Length; i++)
            {
                if (i < n)
                {
                    result_vr[i] = double.NaN;
                    continue;
                }
                double up = 0, down = 0, flat = 0;
                for (int k = i - n + 1; k <= i; k++)
                {
                    double change = vect_close_price[k] - vect_close_price[k - 1];
                    if (change > 0) up += vect_volume[k];
                    else if (change < 0) down += vect_volume[k];
                    else flat += vect_volume[k];
                }
                double under = down + flat / 2;
                result_vr[i] = under == 0 ? double.NaN : (up + flat / 2) / under * 100;
            }
            return vect_close_price.Length > 0;
        }

        /// <summary>
        /// CCI: TYP = (high + low + close) / 3, CCI = (TYP - MA(TYP, n)) / (0.015 * mean deviation of
        /// TYP over n).
        /// </summary>
        public static bool cci(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] result_cci, long long_1)
        {
            int n = (int)long_1;
            var typ = new double[vect_close_price.Length];
            for (int i = 0; i < typ.Length; i++)
            {
                typ[i] = (vect_high[i] + vect_low[i] + vect_close_price[i]) / 3;
            }
            var ma = Ma(typ, n);
            for (int i = 0; i < typ.Length; i++)
            {
                if (i < n - 1)
                {
                    result_cci[i] = double.NaN;
                    continue;
                }
                double deviation = 0;
                for (int k = i - n + 1; k <= i; k++)
                {
                    deviation += Math.Abs(typ[k] - ma[i]);
                }
                deviation /= n;
                result_cci[i] = deviation == 0 ? 0 : (typ[i] - ma[i]) / (0.015 * deviation);
            }
            return typ.Length > 0;
        }

        public static void get_cci_data(double[] value_close, double[] value_high, double[] value_low, double[] result_cci, long long_N)
        {
            cci(value_close, value_high, value_low, result_cci, long_N);
        }

        /// <summary>
        /// PSY = (bars over param1 that closed higher) / param1 * 100, PSYMA = MA(PSY, param2).
        /// </summary>
        public static bool PSY(double[] closePrice, double[] psyValue, double[] psymaValue, int param1, int param2)
        {
            for (int i = 0; i < closePrice.Length; i++)
            {
                if (i < param1)
                {
                    psyValue[i] = double.NaN;
                    continue;
                }
                int rises = 0;
                for (int k = i - param1 + 1; k <= i; k++)
                {
                    if (closePrice[k] > closePrice[k - 1]) rises++;
                }
                psyValue[i] = rises * 100.0 / param1;
            }
            Copy(Ma(psyValue, param2), psymaValue);
            return closePrice.Length > 0;
        }

        /// <summary>
        /// ARBR: AR = SUM(high - open, n) / SUM(open - low, n) * 100,
        /// BR = SUM(MAX(0, high - prev close), n) / SUM(MAX(0, prev close - low), n) * 100.
        /// </summary>
        public static bool ARBR(double[] closePrice, double[] high, double[] low, double[] open, double[] ar, double[] br, int param1)
        {
            int len = closePrice.Length;
            var ho = new double[len];
            var ol = new double[len];
            var hc = new double[len];
            var cl = new double[len];
            for (int i = 0; i < len; i++)
            {
                ho[i] = high[i] - open[i];
                ol[i] = open[i] - low[i];
                double lc = Ref(closePrice, i, 1);
                hc[i] = double.IsNaN(lc) ? 0 : Math.Max(0, high[i] - lc);
                cl[i] = double.IsNaN(lc) ? 0 : Math.Max(0, lc - low[i]);
            }
            var sho = Sums(ho, param1);
            var sol = Sums(ol, param1);
            var shc = Sums(hc, param1);
            var scl = Sums(cl, param1);
            for (int i = 0; i < len; i++)
            {
                ar[i] = sol[i] == 0 ? double.NaN : sho[i] / sol[i] * 100;
                br[i] = scl[i] == 0 ? double.NaN : shc[i] / scl[i] * 100;
            }
            return len > 0;
        }

        /// <summary>
        /// ADTM: DTM = 0 if open &lt;= prev open else MAX(high - open, open - prev open); DBM = 0 if
        /// open &gt;= prev open else MAX(open - low, open - prev open); STM, SBM their param1 sums;
        /// ADTM = (STM - SBM) / the larger of them (0 when equal); ADTMMA = MA(ADTM, param2).
        /// </summary>
        public static bool ADTM(double[] openList, double[] highList, double[] lowList, double[] adtmList, double[] adtmmaList, int param1, int param2)
        {
            int len = openList.Length;
            var dtm = new double[len];
            var dbm = new double[len];
            for (int i = 0; i < len; i++)
            {
                double po = Ref(openList, i, 1);
                dtm[i] = double.IsNaN(po) || openList[i] <= po ? 0 : Math.Max(highList[i] - openList[i], openList[i] - po);
                dbm[i] = double.IsNaN(po) || openList[i] >= po ? 0 : Math.Max(openList[i] - lowList[i], openList[i] - po);
            }
            var stm = Sums(dtm, param1);
            var sbm = Sums(dbm, param1);
            for (int i = 0; i < len; i++)
            {
                adtmList[i] = stm[i] > sbm[i] ? (stm[i] - sbm[i]) / stm[i] : (stm[i] == sbm[i] ? (double.IsNaN(stm[i]) ? double.NaN : 0) : (stm[i] - sbm[i]) / sbm[i]);
            }
            Copy(Ma(adtmList, param2), adtmmaList);
            return len > 0;
        }

        /// <summary>
        /// ATR: TR = MAX(high - low, |prev close - high|, |prev close - low|), ATR = MA(TR, param).
        /// </summary>
        public static bool ATR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] trResult, double[] atrResult, long param)
        {
            for (int i = 0; i < closePrices.Length; i++)
            {
                double lc = Ref(closePrices, i, 1);
                double range = highPrices[i] - lowPrices[i];
                trResult[i] = double.IsNaN(lc) ? range : Math.Max(range, Math.Max(Math.Abs(lc - highPrices[i]), Math.Abs(lc - lowPrices[i])));
            }
            Copy(Ma(trResult, (int)param), atrResult);
            return closePrices.Length > 0;
        }

        /// <summary>
        /// CR: MID = REF(high + low, 1) / 2, CR = SUM(MAX(0, high - MID), n) / SUM(MAX(0, MID - low),
        /// n) * 100, MAk = REF(MA(CR, mk), mk / 2.5 + 1).
        /// </summary>
        public static bool CR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] crResult, double[] crma1Result, double[] crma2Result, double[] crma3Result, double[] crma4Result, int n, int m1, int m2, int m3, int m4)
        {
            int len = closePrices.Length;
            var up = new double[len];
            var down = new double[len];
            for (int i = 0; i < len; i++)
            {
                double mid = i == 0 ? double.NaN : (highPrices[i - 1] + lowPrices[i - 1]) / 2;
                up[i] = double.IsNaN(mid) ? 0 : Math.Max(0, highPrices[i] - mid);
                down[i] = double.IsNaN(mid) ? 0 : Math.Max(0, mid - lowPrices[i]);
            }
            var su = Sums(up, n);
            var sd = Sums(down, n);
            for (int i = 0; i < len; i++)
            {
                crResult[i] = i < n || sd[i] == 0 ? double.NaN : su[i] / sd[i] * 100;
            }
            var mas = new[] { crma1Result, crma2Result, crma3Result, crma4Result };
            var periods = new[] { m1, m2, m3, m4 };
            for (int k = 0; k < 4; k++)
            {
                Copy(Shift(Ma(crResult, periods[k]), (int)(periods[k] / 2.5 + 1)), mas[k]);
            }
            return len > 0;
        }

        /// <summary>
        /// DDI: TR = MAX(|high - prev high|, |low - prev low|); DMZ = TR when high + low rises over
        /// the previous bar's, else 0; DMF = TR when it falls, else 0; DIZ and DIF their shares of
        /// the n-bar sums; DDI = DIZ - DIF, ADDI = SMA(DDI, n1, m), AD = MA(ADDI, m1).
        /// </summary>
        public static bool DDI(double[] highPrices, double[] lowPrices, double[] ddiResult, double[] addiResult, double[] adResult, int n, int n1, int m, int m1)
        {
            int len = highPrices.Length;
            var dmz = new double[len];
            var dmf = new double[len];
            for (int i = 0; i < len; i++)
            {
                if (i == 0)
                {
                    continue;
                }
                double tr = Math.Max(Math.Abs(highPrices[i] - highPrices[i - 1]), Math.Abs(lowPrices[i] - lowPrices[i - 1]));
                double now = highPrices[i] + lowPrices[i];
                double before = highPrices[i - 1] + lowPrices[i - 1];
                dmz[i] = now <= before ? 0 : tr;
                dmf[i] = now >= before ? 0 : tr;
            }
            var sz = Sums(dmz, n);
            var sf = Sums(dmf, n);
            for (int i = 0; i < len; i++)
            {
                double total = sz[i] + sf[i];
                ddiResult[i] = total == 0 ? 0 : (sz[i] - sf[i]) / total;
                if (double.IsNaN(total)) ddiResult[i] = double.NaN;
            }
            Copy(sma_series(ddiResult, n1, m, false), addiResult);
            Copy(Ma(addiResult, m1), adResult);
            return len > 0;
        }

        /// <summary>
        /// SRDM: DMZ/DMF as in DDI but with MAX(|high - prev high|, |low - prev low|) only on the
        /// rising/falling side; ADMZ, ADMF their 10-bar averages; SRDM = (ADMZ - ADMF) / the larger
        /// (0 when equal); ASRDM = SMA(SRDM, n, 1).
        /// </summary>
        public static bool SRDM(double[] highPrices, double[] lowPrices, double[] srdmResult, double[] asrdmResult, int n)
        {
            int len = highPrices.Length;
            var dmz = new double[len];
            var dmf = new double[len];
            for (int i = 1; i < len; i++)
            {
                double move = Math.Max(Math.Abs(highPrices[i] - highPrices[i - 1]), Math.Abs(lowPrices[i] - lowPrices[i - 1]));
                double now = highPrices[i] + lowPrices[i];
                double before = highPrices[i - 1] + lowPrices[i - 1];
                dmz[i] = now <= before ? 0 : move;
                dmf[i] = now >= before ? 0 : move;
            }
            var admz = Ma(dmz, 10);
            var admf = Ma(dmf, 10);
            for (int i = 0; i < len; i++)
            {
                srdmResult[i] = admz[i] > admf[i] ? (admz[i] - admf[i]) / admz[i] : (admz[i] == admf[i] ? (double.IsNaN(admz[i]) ? double.NaN : 0) : (admz[i] - admf[i]) / admf[i]);
            }
            Copy(sma_series(srdmResult, n, 1, false), asrdmResult);
            return len > 0;
        }

        /// <summary>
        /// ZDZB: A = (bars over n that closed up) / (bars over n that closed down), B = MA(A, n1),
        /// D = MA(A, n2).
        /// </summary>
        public static bool ZDZB(double[] closePrices, double[] bResult, double[] dResult, int n, int n1, int n2)
        {
            int len = closePrices.Length;
            var a = new double[len];
            for (int i = 0; i < len; i++)
            {
                if (i < n)
                {
                    a[i] = double.NaN;
                    continue;
                }
                int up = 0, down = 0;
                for (int k = i - n + 1; k <= i; k++)
                {
                    if (closePrices[k] >= closePrices[k - 1]) up++;
                    else down++;
                }
                a[i] = down == 0 ? up : (double)up / down;
            }
            Copy(Ma(a, n1), bResult);
            Copy(Ma(a, n2), dResult);
            return len > 0;
        }

        /// <summary>
        /// QHLSR: QHL = (close - prev close) - (volume - prev volume) * (prev high - prev low) / prev
        /// volume; QHL5 and QHL10 are the shares of the positive QHL in all QHL over 5 and 10 bars
        /// (1 when there is no move).
        /// </summary>
        public static bool QHLSR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] qhl5Result, double[] qhl10Result)
        {
            int len = closePrices.Length;
            var qhl = new double[len];
            for (int i = 1; i < len; i++)
            {
                double prevVolume = transactionVolume[i - 1];
                qhl[i] = closePrices[i] - closePrices[i - 1]
                    - (prevVolume == 0 ? 0 : (transactionVolume[i] - prevVolume) * (highPrices[i - 1] - lowPrices[i - 1]) / prevVolume);
            }
            Share(qhl, 5, qhl5Result);
            Share(qhl, 10, qhl10Result);
            return len > 0;
        }

        private static void Share(double[] values, int n, double[] result)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (i < n)
                {
                    result[i] = double.NaN;
                    continue;
                }
                double positive = 0, negative = 0;
                for (int k = i - n + 1; k <= i; k++)
                {
                    if (values[k] > 0) positive += values[k];
                    else negative -= values[k];
                }
                double all = positive + negative;
                result[i] = all == 0 ? 1 : positive / all;
            }
        }

        /// <summary>
        /// Short-term strength line: the 3-bar sum of volume-weighted position of the close in the
        /// bar's range, ((close - low) - (high - close)) / (high - low) * volume, as a share of the
        /// 3-bar volume, times 100; ma1Result is its 3-bar average.
        /// </summary>
        public static bool ShortLine(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] shortResult, double[] ma1Result)
        {
            return StrengthLine(closePrices, highPrices, lowPrices, transactionVolume, 3, shortResult, ma1Result);
        }

        /// <summary>
        /// Long-term strength line: as ShortLine over 20 bars, with a 20-bar average.
        /// </summary>
        public static bool LongLine(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] longResult, double[] ma1Result)
        {
            return StrengthLine(closePrices, highPrices, lowPrices, transactionVolume, 20, longResult, ma1Result);
        }

        private static bool StrengthLine(double[] close, double[] high, double[] low, double[] volume, int n, double[] result, double[] average)
        {
            int len = close.Length;
            var weighted = new double[len];
            for (int i = 0; i < len; i++)
            {
                double range = high[i] - low[i];
                weighted[i] = range == 0 ? 0 : ((close[i] - low[i]) - (high[i] - close[i])) / range * volume[i];
            }
            var sw = Sums(weighted, n);
            var sv = Sums(volume, n);
            for (int i = 0; i < len; i++)
            {
                result[i] = sv[i] == 0 ? double.NaN : sw[i] / sv[i] * 100;
            }
            Copy(Ma(result, n), average);
            return len > 0;
        }

        #endregion

        #region intraday

        /// <summary>
        /// Immediate volume ratio: each point's volume over the mean volume of the earlier points of
        /// the same day (NaN for a day's first point or when that mean is 0).
        /// </summary>
        public static bool get_volumn_ratio_data(double[] volumn, DateTime[] dates, double[] volumn_ratio)
        {
            double sum = 0;
            int count = 0;
            for (int i = 0; i < volumn.Length; i++)
            {
                if (i > 0 && dates[i].Date != dates[i - 1].Date)
                {
                    sum = 0;
                    count = 0;
                }
                double mean = count == 0 ? 0 : sum / count;
                volumn_ratio[i] = mean == 0 ? double.NaN : volumn[i] / mean;
                if (!double.IsNaN(volumn[i]))
                {
                    sum += volumn[i];
                    count++;
                }
            }
            return volumn.Length > 0;
        }

        /// <summary>
        /// Order-book strength: the bid and ask volumes as they are, the bid/ask ratio (NaN without
        /// asks) into difcounts and the bid-ask difference into deacounts.
        /// </summary>
        public static bool get_sale_strength_data(double[] allbuycounts, double[] allsellcounts, double[] buycounts, double[] sellcounts, double[] difcounts, double[] deacounts)
        {
            for (int i = 0; i < allbuycounts.Length; i++)
            {
                buycounts[i] = allbuycounts[i];
                sellcounts[i] = allsellcounts[i];
                difcounts[i] = allsellcounts[i] == 0 ? double.NaN : allbuycounts[i] / allsellcounts[i];
                deacounts[i] = allbuycounts[i] - allsellcounts[i];
            }
            return allbuycounts.Length > 0;
        }

        #endregion

        #region nine turns

        /// <summary>
        /// Nine-turn buy setup count: for each bar whose close is above the close four bars earlier
        /// the run count (1 to 9, starting again after 9); 0 where the run breaks. In trend (intraday)
        /// data a point without a price (NaN) neither breaks nor advances the run.
        /// </summary>
        public static void get_9zhuan_rise_data(double[] vect_close_price, int[] result_index, bool is_trend)
        {
            NineTurns(vect_close_price, result_index, is_trend, 1);
        }

        /// <summary>
        /// Nine-turn sell setup count: as the rise count for closes below the close four bars earlier.
        /// </summary>
        public static void get_9zhuan_fall_data(double[] vect_close_price, int[] result_index, bool is_trend)
        {
            NineTurns(vect_close_price, result_index, is_trend, -1);
        }

        /// <summary>
        /// Rise count that keeps only completed runs: bars of a run that never reaches 9 are cleared.
        /// </summary>
        public static void get_9zhuan_sel_rise_data(double[] vect_close_price, int[] result_index)
        {
            NineTurns(vect_close_price, result_index, false, 1);
            for (int i = 0; i < result_index.Length; i++)
            {
                if (result_index[i] != 1)
                {
                    continue;
                }
                int end = i;
                while (end + 1 < result_index.Length && result_index[end + 1] == result_index[end] + 1)
                {
                    end++;
                }
                if (result_index[end] < 9)
                {
                    for (int k = i; k <= end; k++)
                    {
                        result_index[k] = 0;
                    }
                }
                i = end;
            }
        }

        private static void NineTurns(double[] close, int[] result, bool skipMissing, int direction)
        {
            int run = 0;
            var priced = new List<int>();
            for (int i = 0; i < close.Length; i++)
            {
                result[i] = 0;
                if (double.IsNaN(close[i]))
                {
                    if (!skipMissing)
                    {
                        run = 0;
                        priced.Clear();
                    }
                    continue;
                }
                priced.Add(i);
                if (priced.Count <= 4)
                {
                    continue;
                }
                double before = close[priced[priced.Count - 5]];
                if (Math.Sign(close[i] - before) == direction)
                {
                    run = run % 9 + 1;
                    result[i] = run;
                }
                else
                {
                    run = 0;
                }
            }
        }

        #endregion
    }
}
