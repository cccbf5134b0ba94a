/*
 * Exposes the SDK's static formulas class as the IFormulas service. Every method passes its
 * arguments unchanged to the formulas member of the same name and returns that result, if any.
 * Most methods take input series as arrays and receive results through arrays the caller supplies.
 * Because arrays are reference objects, whatever the SDK writes into them is visible to the
 * caller, and the bool return is whatever the SDK reports. A few members (ema, sma, rsv,
 * get_expma_now_data) take single values and a previous result instead of whole series.
 */
using Weldalio.Sdk.Misc;
using Weldalio.Util;
using System;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IFormulas))]
    class Formulas : Singleton<Formulas>, IFormulas
    {

        /// <summary>
        /// The results come back in adtmList and adtmmaList. The caller allocates these arrays and
        /// reads them after the call.
        /// </summary>
        public bool ADTM(double[] openList, double[] highList, double[] lowList, double[] adtmList, double[] adtmmaList, int param1, int param2)
        {
            return formulas.ADTM(openList, highList, lowList, adtmList, adtmmaList, param1, param2);
        }

        public bool ARBR(double[] closePrice, double[] high, double[] low, double[] open, double[] ar, double[] br, int param1)
        {
            return formulas.ARBR(closePrice, high, low, open, ar, br, param1);
        }

        /// <summary>
        /// long_1 and long_2 are typed long here, while ADTM and ARBR take int, so callers must
        /// pass the type each member declares.
        /// </summary>
        public bool asi(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] vect_open, double[] result_asi, double[] result_asit, long long_1, long long_2)
        {
            return formulas.asi(vect_close_price, vect_high, vect_low, vect_open, result_asi, result_asit, long_1, long_2);
        }

        public bool ATR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] trResult, double[] atrResult, long param)
        {
            return formulas.ATR(closePrices, highPrices, lowPrices, trResult, atrResult, param);
        }

        /// <summary>
        /// No period arguments are passed: only the close series and the two result arrays.
        /// </summary>
        public bool B3612(double[] closePrices, double[] b36Result, double[] b612Result)
        {
            return formulas.B3612(closePrices, b36Result, b612Result);
        }

        /// <summary>
        /// The argument order differs from most members: the int m comes before the result array
        /// bid_ret.
        /// </summary>
        public bool bbi(double[] outvol, double[] intvol, int m, double[] bid_ret)
        {
            return formulas.bbi(outvol,intvol,m,bid_ret);
        }

        /// <summary>
        /// Returns a single double from list, count and cur_index instead of writing into a result
        /// array.
        /// </summary>
        public double Calc_Sum(List<double> list, int count, int cur_index)
        {
            return formulas.Calc_Sum(list, count, cur_index);
        }

        public bool cci(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] result_cci, long long_1)
        {
            return formulas.cci(vect_close_price, vect_high, vect_low, result_cci, long_1);
        }

        /// <summary>
        /// No series is passed in, so the result depends only on fPercent, lBeginIndex and whatever
        /// the SDK side holds. Winner has the same shape.
        /// </summary>
        public double Cost(double fPercent, int lBeginIndex)
        {
            return formulas.Cost(fPercent, lBeginIndex);
        }

        /// <summary>
        /// The four crma result arrays and the four m parameters are forwarded in matching
        /// positions. They share types, so swapping two of them would still compile.
        /// </summary>
        public bool CR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] crResult, double[] crma1Result, double[] crma2Result, double[] crma3Result, double[] crma4Result, int n, int m1, int m2, int m3, int m4)
        {
            return formulas.CR(closePrices, highPrices, lowPrices, crResult, crma1Result, crma2Result, crma3Result, crma4Result, n, m1, m2, m3, m4);
        }

        public bool DBCD(double[] closePrices, double[] dbcdResult, double[] mmResult, int n, int m, int t)
        {
            return formulas.DBCD(closePrices, dbcdResult, mmResult, n, m, t);
        }

        public bool DDI(double[] highPrices, double[] lowPrices, double[] ddiResult, double[] addiResult, double[] adResult, int n, int n1, int m, int m1)
        {
            return formulas.DDI(highPrices, lowPrices, ddiResult, addiResult, adResult, n, n1, m, m1);
        }

        /// <summary>
        /// Returns an array rather than filling one. demical defaults to 4 here but to 3 in
        /// diff_dea_macd, so callers relying on defaults send different values.
        /// </summary>
        public double[] diff(double[] param_x, long short_step, long long_step, int demical = 4)
        {
            return formulas.diff(param_x, short_step, long_step, demical);
        }

        /// <summary>
        /// dic_bl_index_to_a1 is passed by reference like the arrays, so any entries the SDK adds
        /// or changes are seen by the caller.
        /// </summary>
        public bool diff_dea_macd(bool is_cal_dbl, double[] prices, double[] all_open_prices, long short_step, long long_step, long dea_step, double[] diff_result, double[] dea_result, double[] macd_result, Dictionary<int, KeyValuePair<int, bool>> dic_bl_index_to_a1, int demical = 3)
        {
            return formulas.diff_dea_macd(is_cal_dbl,prices,all_open_prices,short_step,long_step,dea_step,diff_result,dea_result,macd_result,dic_bl_index_to_a1,demical);
        }

        /// <summary>
        /// Takes one value and prev_ema and returns a double. A caller stepping point by point
        /// keeps each result to pass back as prev_ema on the next call.
        /// </summary>
        public double ema(double param_x, long step, double prev_ema)
        {
            return formulas.ema(param_x, step, prev_ema);
        }

        public double[] ema_series(double[] param_x, long ema_step)
        {
            return formulas.ema_series(param_x, ema_step);
        }

        /// <summary>
        /// This method returns nothing, so callers read the int array result_index to see the
        /// outcome. is_trend is forwarded as given.
        /// </summary>
        public void get_9zhuan_fall_data(double[] vect_close_price, int[] result_index, bool is_trend)
        {
            formulas.get_9zhuan_fall_data(vect_close_price, result_index, is_trend);
        }

        public void get_9zhuan_rise_data(double[] vect_close_price, int[] result_index, bool is_trend)
        {
            formulas.get_9zhuan_rise_data(vect_close_price, result_index, is_trend);
        }

        /// <summary>
        /// Same shape as get_9zhuan_rise_data but without the is_trend flag.
        /// </summary>
        public void get_9zhuan_sel_rise_data(double[] vect_close_price, int[] result_index)
        {
            formulas.get_9zhuan_sel_rise_data(vect_close_price, result_index);
        }

        /// <summary>
        /// Takes close prices and four long parameters, list_param0 to list_param3, in order, and
        /// returns nothing, unlike bbi, which takes two volume series.
        /// </summary>
        public void get_bbi_data(double[] close_price, double[] bbi_result, long list_param0, long list_param1, long list_param2, long list_param3)
        {
            formulas.get_bbi_data(close_price, bbi_result, list_param0, list_param1, list_param2, list_param3);
        }

        public bool get_bias_data(double[] vect_close_price, double[] result_rsilow, double[] result_rsimid, double[] result_high, long long_1, long long_2, long long_3)
        {
            return formulas.get_bias_data(vect_close_price, result_rsilow, result_rsimid, result_high, long_1, long_2, long_3);
        }

        public bool get_bollfs_data(double[] vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, long long_N, long long_p)
        {
            return formulas.get_bollfs_data(vect_close_price, result_mid, result_upper, result_lower, long_N, long_p);
        }

        /// <summary>
        /// get_bollfs_data takes long N and p while this takes int, so a value typed for one needs
        /// conversion before it can be used with the other.
        /// </summary>
        public bool get_boll_data(double[] vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, int long_N, int long_p)
        {
            return formulas.get_boll_data(vect_close_price, result_mid, result_upper, result_lower, long_N, long_p);
        }

        public void get_cci_data(double[] value_close, double[] value_high, double[] value_low, double[] result_cci, long long_N)
        {
            formulas.get_cci_data(value_close, value_high, value_low, result_cci, long_N);
        }

        /// <summary>
        /// Reads its close series from a List&lt;double&gt; but writes to arrays, so callers
        /// holding an array must convert the input.
        /// </summary>
        public bool get_ene_data(List<double> vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, int long_N, int long_M1, int long_M2)
        {
            return formulas.get_ene_data(vect_close_price, result_mid, result_upper, result_lower, long_N, long_M1, long_M2);
        }

        /// <summary>
        /// Eight result arrays line up by position with long_1 to long_8. All share types, so a
        /// misordered argument is not caught at compile time.
        /// </summary>
        public bool get_expma_data(double[] vect_close_price, double[] result_ma1, double[] result_ma2, double[] result_ma3, double[] result_ma4, double[] result_ma5, double[] result_ma6, double[] result_ma7, double[] result_ma8, long long_1, long long_2, long long_3, long long_4, long long_5, long long_6, long long_7, long long_8)
        {
            return formulas.get_expma_data(vect_close_price,result_ma1,result_ma2,result_ma3,result_ma4,result_ma5,result_ma6,result_ma7,result_ma8,long_1,long_2,long_3,long_4,long_5,long_6,long_7,long_8);
        }

        /// <summary>
        /// The four results are ref doubles, so the caller's own variables are overwritten. preEma1
        /// to preEma4 bring in the previous values, paired in order with result_ma1 to result_ma4.
        /// </summary>
        public bool get_expma_now_data(double close_price, ref double result_ma1, ref double result_ma2, ref double result_ma3, ref double result_ma4, long long_1, long long_2, long long_3, long long_4, double preEma1, double preEma2, double preEma3, double preEma4)
        {
            return formulas.get_expma_now_data(close_price,ref result_ma1, ref result_ma2,ref result_ma3,ref result_ma4,long_1,long_2,long_3,long_4,preEma1,preEma2,preEma3,preEma4);
        }

        public bool get_rsi_data(double[] vect_close_price, double[] result_rsilow, double[] result_rsimid, double[] result_high, int long_1, int long_2, int long_3)
        {
            return formulas.get_rsi_data(vect_close_price, result_rsilow, result_rsimid, result_high, long_1, long_2, long_3);
        }

        public bool get_sale_strength_data(double[] allbuycounts, double[] allsellcounts, double[] buycounts, double[] sellcounts, double[] difcounts, double[] deacounts)
        {
            return formulas.get_sale_strength_data(allbuycounts, allsellcounts, buycounts, sellcounts, difcounts, deacounts);
        }

        /// <summary>
        /// The only member here that takes a DateTime series, passed alongside the volumes.
        /// </summary>
        public bool get_volumn_ratio_data(double[] volumn, DateTime[] dates, double[] volumn_ratio)
        {
            return formulas.get_volumn_ratio_data(volumn, dates, volumn_ratio);
        }

        /// <summary>
        /// This method returns nothing. The argument order is price, param, then result, and LLV
        /// has the same shape.
        /// </summary>
        public void HHV(double[] price, int param, double[] result)
        {
            formulas.HHV(price, param, result);
        }

        /// <summary>
        /// Reads a dea_result array at one index and returns a bool without writing into any array.
        /// l_gt has the same shape.
        /// </summary>
        public bool h_gt(double[] dea_result, int index)
        {
            return formulas.h_gt(dea_result, index);
        }

        /// <summary>
        /// The n, m1 and m2 parameters sit between the three input series and the k, d and j result
        /// arrays.
        /// </summary>
        public bool kdj(double[] price_high, double[] price_low, double[] price, int n, int m1, int m2, double[] k_ret, double[] d_ret, double[] j_ret)
        {
            return formulas.kdj(price_high, price_low, price, n, m1, m2, k_ret, d_ret, j_ret);
        }

        public void LLV(double[] price, int param, double[] result)
        {
            formulas.LLV(price, param, result);
        }

        public bool LongLine(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] longResult, double[] ma1Result)
        {
            return formulas.LongLine(closePrices, highPrices, lowPrices, transactionVolume, longResult, ma1Result);
        }

        public bool l_gt(double[] dea_result, int index)
        {
            return formulas.l_gt(dea_result, index);
        }

        public void ma(double[] value, double[] result, long param)
        {
            formulas.ma(value, result, param);
        }

        /// <summary>
        /// This List overload forwards param1, which defaults to -1 when omitted. The array
        /// overload above has no such parameter.
        /// </summary>
        public void ma(List<double> value, List<double> result, long param, long param1 = -1)
        {
            formulas.ma(value, result, param, param1);
        }

        public bool MI(double[] closePrices, double[] aResults, double[] miResults, int n)
        {
            return formulas.MI(closePrices, aResults, miResults, n);
        }

        public bool MICD(double[] closePrices, double[] difResults, double[] micdResults, int n, int n1, int n2)
        {
            return formulas.MICD(closePrices, difResults, micdResults, n, n1, n2);
        }

        /// <summary>
        /// Returns a list instead of taking a result parameter, unlike the ma overloads.
        /// </summary>
        public List<double> moving_average(List<double> source_values, int count)
        {
            return formulas.moving_average(source_values, count);
        }

        public bool MTM(double[] closePrice, double[] mtmValue, double[] mtmmaValue, int param1, int param2)
        {
            return formulas.MTM(closePrice, mtmValue, mtmmaValue, param1, param2);
        }

        public bool PSY(double[] closePrice, double[] psyValue, double[] psymaValue, int param1, int param2)
        {
            return formulas.PSY(closePrice, psyValue, psymaValue, param1, param2);
        }

        public bool QHLSR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] qhl5Result, double[] qhl10Result)
        {
            return formulas.QHLSR(closePrices, highPrices, lowPrices, transactionVolume, qhl5Result, qhl10Result);
        }

        public bool RC(double[] closePrices, double[] arcReseult, int n)
        {
            return formulas.RC(closePrices, arcReseult, n);
        }

        public bool RCCD(double[] closePrices, double[] rccdResult, double[] difResult, int n, int n1, int n2)
        {
            return formulas.RCCD(closePrices, rccdResult, difResult, n, n1, n2);
        }

        public bool ROC(double[] closePrice, double[] roc, double[] rocMa, int param1, int param2)
        {
            return formulas.ROC(closePrice, roc, rocMa, param1, param2);
        }

        /// <summary>
        /// Point form: one close, high and low go in and one double comes out. rsv_series takes
        /// whole arrays plus N.
        /// </summary>
        public double rsv(double close_db, double high_db, double low_db)
        {
            return formulas.rsv(close_db, high_db, low_db);
        }

        public double[] rsv_series(double[] high_param, double[] low_param, double[] close_param, int N)
        {
            return formulas.rsv_series(high_param, low_param, close_param, N);
        }

        public bool ShortLine(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] shortResult, double[] ma1Result)
        {
            return formulas.ShortLine(closePrices, highPrices, lowPrices, transactionVolume, shortResult, ma1Result);
        }

        /// <summary>
        /// ignoreNegativeNumber defaults to true in both sma and sma_series. prev_sma carries the
        /// running value between single-point calls.
        /// </summary>
        public double sma(double param_x, int step, int m, double prev_sma, bool ignoreNegativeNumber = true)
        {
            return formulas.sma(param_x, step, m, prev_sma, ignoreNegativeNumber);
        }

        public double[] sma_series(double[] param_x, int step, int m, bool ignoreNegativeNumber = true)
        {
            return formulas.sma_series(param_x,step,m,ignoreNegativeNumber);
        }

        public bool SRDM(double[] highPrices, double[] lowPrices, double[] srdmResult, double[] asrdmResult, int n)
        {
            return formulas.SRDM(highPrices, lowPrices, srdmResult, asrdmResult, n);
        }

        public bool vr(double[] vect_close_price, double[] vect_volume, double[] result_vr, long long_1)
        {
            return formulas.vr(vect_close_price,vect_volume,result_vr,long_1);
        }

        public double Winner(double fPrice, int nPrecision, int lBeginIndex)
        {
            return formulas.Winner(fPrice, nPrecision, lBeginIndex);
        }

        /// <summary>
        /// Two result arrays are forwarded with long_1 and long_2 in matching order.
        /// </summary>
        public bool wr(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] result_wr1, double[] result_wr2, long long_1, long long_2)
        {
            return formulas.wr(vect_close_price, vect_high, vect_low, result_wr1, result_wr2, long_1, long_2);
        }

        public bool ZDZB(double[] closePrices, double[] bResult, double[] dResult, int n, int n1, int n2)
        {
            return formulas.ZDZB(closePrices, bResult, dResult, n, n1, n2);
        }
    }
}
