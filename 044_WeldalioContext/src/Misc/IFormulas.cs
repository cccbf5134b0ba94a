/*
 * Declares the indicator and statistics formulas run on price data. Single-step methods such as
 * ema, sma, rsv and get_expma_now_data take the current input and the previous result, so one live
 * bar can be updated without a full series. Series methods take whole arrays and write into result
 * arrays that the caller allocates and passes in. Periods are int in some methods and long in
 * others.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 结算算法
    /// </summary>
    public interface IFormulas: IWeldalioInterface
    {
        /// <summary>
        /// 计算大盘买卖
        /// </summary>
        /// <param name="list"></param>
        /// <param name="count"></param>
        /// <param name="cur_index"></param>
        /// <returns></returns>
        double Calc_Sum(List<double> list, int count, int cur_index);

        /// <summary>
        /// 字段名称：MA
        /// 字段描述：转换为double类型
        /// </summary>
        /// <param name="dataValue"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        List<double> moving_average(List<double> source_values, int count);

        /// <summary>
        /// 计算指数移动平均线
        /// </summary>
        /// <param name="param_x"></param>
        /// <param name="step"></param>
        /// <param name="prev_ema"></param>
        /// <returns></returns>
        double ema(double param_x, long step, double prev_ema);

        /// <summary>
        /// 计算diff
        /// </summary>
        /// <param name="param_x"></param>
        /// <param name="short_step"></param>
        /// <param name="long_step"></param>
        /// <param name="demical"></param>
        /// <returns></returns>
        double[] diff(double[] param_x, long short_step, long long_step, int demical = 4);

        /// <summary>
        /// 指数移动平均序列
        /// </summary>
        /// <param name="param_x"></param>
        /// <param name="ema_step"></param>
        /// <returns></returns>
        double[] ema_series(double[] param_x, long ema_step);

        /// <summary>
        /// Fills the caller's DIFF, DEA and MACD arrays from prices and open prices; is_cal_dbl and
        /// the dictionary of index to (int, bool) pairs are further inputs, and demical defaults to
        /// 3 here but to 4 in diff.
        /// </summary>
        bool diff_dea_macd(bool is_cal_dbl, double[] prices, double[] all_open_prices, long short_step, long long_step, long dea_step, double[] diff_result, double[] dea_result, double[] macd_result, Dictionary<int, KeyValuePair<int, bool>> dic_bl_index_to_a1, int demical = 3);

        /// <summary>
        /// 函数名： LLV
        /// 返回值： 无
        /// </summary>
        /// <param name="price"></param>
        /// <param name="param"></param>
        /// <param name="result"></param>
        void LLV(double[] price, int param, double[] result);

        /// <summary>
        /// 函数名： HHV
        /// 返回值： 无
        /// </summary>
        /// <param name="price"></param>
        /// <param name="param"></param>
        /// <param name="result"></param>
        void HHV(double[] price, int param, double[] result);

        /// <summary>
        /// 函数名： l_gt
        /// 返回值： 无
        /// </summary>
        /// <param name="dea_result"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        bool l_gt(double[] dea_result, int index);

        /// <summary>
        /// 函数名： h_gt
        /// 返回值： 无
        /// </summary>
        /// <param name="dea_result"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        bool h_gt(double[] dea_result, int index);

        /// <summary>
        /// RSV计算
        /// </summary>
        /// <param name="close_db"></param>
        /// <param name="high_db"></param>
        /// <param name="low_db"></param>
        /// <param name="dRt"></param>
        /// <returns></returns>
        double rsv(double close_db, double high_db, double low_db);

        /// <summary>
        /// RSV计算
        /// </summary>
        /// <param name="high_param"></param>
        /// <param name="low_param"></param>
        /// <param name="close_param"></param>
        /// <param name="RSI_result"></param>
        /// <param name="N"></param>
        double[] rsv_series(double[] high_param, double[] low_param, double[] close_param, int N);

        /// <summary>
        /// 计算SMA
        /// </summary>
        /// <param name="param_x"></param>
        /// <param name="step"></param>
        /// <param name="wt"></param>
        /// <param name="sma"></param>
        /// <returns></returns>
        double sma(double param_x, int step, int m, double prev_sma, bool ignoreNegativeNumber = true);


        /// <summary>
        /// Series form of sma with the same step, weight m and ignoreNegativeNumber default; it
        /// returns a new array instead of filling one.
        /// </summary>
        double[] sma_series(double[] param_x, int step, int m, bool ignoreNegativeNumber = true);



        /// <summary>
        /// Fills the caller's K, D and J arrays from high, low and close arrays, with n, m1 and m2
        /// as its parameters.
        /// </summary>
        bool kdj(double[] price_high, double[] price_low, double[] price, int n, int m1, int m2, double[] k_ret, double[] d_ret, double[] j_ret);
        /// <summary>
        /// Takes two volume-named arrays, one parameter m and one result array; get_bbi_data is the
        /// form that takes close prices and four periods.
        /// </summary>
        bool bbi(double[] outvol, double[] intvol, int m, double[] bid_ret);

        bool get_volumn_ratio_data(double[] volumn, DateTime[] dates, double[] volumn_ratio);

        /// <summary>
        /// Takes all-buy, all-sell, buy and sell count arrays; difcounts and deacounts carry the
        /// dif and dea names used by the MACD methods.
        /// </summary>
        bool get_sale_strength_data(double[] allbuycounts, double[] allsellcounts, double[] buycounts, double[] sellcounts, double[] difcounts, double[] deacounts);


        /// <summary>
        /// Three result arrays with three long periods; the result names repeat get_rsi_data's,
        /// whose periods are int.
        /// </summary>
        bool get_bias_data(double[] vect_close_price, double[] result_rsilow, double[] result_rsimid, double[] result_high, long long_1, long long_2, long long_3);

        /// <summary>
        /// Eight result arrays and eight long periods, numbered alike from ma1 and long_1 to ma8
        /// and long_8; get_expma_now_data covers only the first four.
        /// </summary>
        bool get_expma_data(double[] vect_close_price, double[] result_ma1, double[] result_ma2, double[] result_ma3, double[] result_ma4, double[] result_ma5, double[] result_ma6, double[] result_ma7, double[] result_ma8, long long_1, long long_2, long long_3, long long_4, long long_5, long long_6, long long_7, long long_8);

        /// <summary>
        /// 计算指数，只与当前值与前值有关，用于计算盘中数据
        /// </summary>
        /// <param name="close_price"></param>
        /// <param name="result_ma1"></param>
        /// <param name="result_ma2"></param>
        /// <param name="result_ma3"></param>
        /// <param name="result_ma4"></param>
        /// <param name="long_1"></param>
        /// <param name="long_2"></param>
        /// <param name="long_3"></param>
        /// <param name="long_4"></param>
        /// <param name="preEma1"></param>
        /// <param name="preEma2"></param>
        /// <param name="preEma3"></param>
        /// <param name="preEma4"></param>
        /// <returns></returns>
        bool get_expma_now_data(double close_price,
            ref double result_ma1, ref double result_ma2, ref double result_ma3, ref double result_ma4,
            long long_1, long long_2, long long_3, long long_4, double preEma1, double preEma2, double preEma3, double preEma4);

        /// <summary>
        /// Fills bbi_result from close prices with four periods; it is void, so unlike bbi it
        /// returns no flag.
        /// </summary>
        void get_bbi_data(double[] close_price, double[] bbi_result, long list_param0, long list_param1, long list_param2, long list_param3);

        /// <summary>
        /// Writes int indices into result_index rather than values; is_trend is the same switch the
        /// fall form takes.
        /// </summary>
        void get_9zhuan_rise_data(double[] vect_close_price, int[] result_index, bool is_trend);

        void get_9zhuan_fall_data(double[] vect_close_price, int[] result_index, bool is_trend);

        void get_9zhuan_sel_rise_data(double[] vect_close_price, int[] result_index);

        /// <summary>
        /// Mid, upper and lower bands from closes; long_N and long_p are int here but long in
        /// get_bollfs_data.
        /// </summary>
        bool get_boll_data(double[] vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, int long_N, int long_p);

        /// <summary>
        /// The only formula here that takes closes as a List&lt;double&gt; while writing to arrays;
        /// M1 and M2 are separate parameters.
        /// </summary>
        bool get_ene_data(List<double> vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, int long_N, int long_M1, int long_M2);

        bool get_bollfs_data(double[] vect_close_price, double[] result_mid, double[] result_upper, double[] result_lower, long long_N, long long_p);

        bool get_rsi_data(double[] vect_close_price, double[] result_rsilow, double[] result_rsimid, double[] result_high, int long_1, int long_2, int long_3);

        bool vr(double[] vect_close_price, double[] vect_volume, double[] result_vr, long long_1);

        /// <summary>
        /// Two outputs, wr1 and wr2, each with its own period, from close, high and low.
        /// </summary>
        bool wr(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] result_wr1, double[] result_wr2, long long_1, long long_2);

        /// <summary>
        /// Needs open as well as high, low and close; fills ASI and ASIT with two periods.
        /// </summary>
        bool asi(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] vect_open, double[] result_asi, double[] result_asit, long long_1, long long_2);

        /// <summary>
        /// Array form: writes the moving average of value over param into result.
        /// </summary>
        void ma(double[] value, double[] result, long param);

        /// <summary>
        /// List form; param1 defaults to -1, so a three-argument call passes -1.
        /// </summary>
        void ma(List<double> value, List<double> result, long param, long param1 = -1);

        /// <summary>
        /// Fills MTM and its average from closes; param1 and param2 are the two periods.
        /// </summary>
        bool MTM(double[] closePrice, double[] mtmValue, double[] mtmmaValue, int param1, int param2);

        bool PSY(double[] closePrice, double[] psyValue, double[] psymaValue, int param1, int param2);

        /// <summary>
        /// Needs open, high, low and close; fills AR and BR with one period.
        /// </summary>
        bool ARBR(double[] closePrice, double[] high, double[] low, double[] open, double[] ar, double[] br, int param1);

        bool ROC(double[] closePrice, double[] roc, double[] rocMa, int param1, int param2);

        /// <summary>
        /// Takes open, high and low but no close; fills ADTM and its average.
        /// </summary>
        bool ADTM(double[] openList, double[] highList, double[] lowList, double[] adtmList, double[] adtmmaList, int param1, int param2);

        /// <summary>
        /// Fills true range and ATR arrays from close, high and low with one long period.
        /// </summary>
        bool ATR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] trResult, double[] atrResult, long param);

        /// <summary>
        /// Has no period parameters; both outputs come from closes alone.
        /// </summary>
        bool B3612(double[] closePrices, double[] b36Result, double[] b612Result);

        /// <summary>
        /// Fills CR and four averages, one for each of m1 to m4, after the base period n.
        /// </summary>
        bool CR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] crResult, double[] crma1Result, double[] crma2Result, double[] crma3Result, double[] crma4Result, int n, int m1, int m2, int m3, int m4);

        bool DBCD(double[] closePrices, double[] dbcdResult, double[] mmResult, int n, int m, int t);

        /// <summary>
        /// Uses only high and low; fills three outputs with four periods.
        /// </summary>
        bool DDI(double[] highPrices, double[] lowPrices, double[] ddiResult, double[] addiResult, double[] adResult, int n, int n1, int m, int m1);

        bool MI(double[] closePrices, double[] aResults, double[] miResults, int n);

        bool MICD(double[] closePrices, double[] difResults, double[] micdResults, int n, int n1, int n2);

        /// <summary>
        /// Uses volume as well as prices and has no period parameters; its outputs are named for 5
        /// and 10.
        /// </summary>
        bool QHLSR(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] qhl5Result, double[] qhl10Result);

        bool RC(double[] closePrices, double[] arcReseult, int n);

        bool RCCD(double[] closePrices, double[] rccdResult, double[] difResult, int n, int n1, int n2);

        /// <summary>
        /// Uses only high and low; fills SRDM and its average over n.
        /// </summary>
        bool SRDM(double[] highPrices, double[] lowPrices, double[] srdmResult, double[] asrdmResult, int n);

        bool ZDZB(double[] closePrices, double[] bResult, double[] dResult, int n, int n1, int n2);

        /// <summary>
        /// Takes prices plus volume and fills a result and its ma1 array; LongLine has the same
        /// signature.
        /// </summary>
        bool ShortLine(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] shortResult, double[] ma1Result);

        bool LongLine(double[] closePrices, double[] highPrices, double[] lowPrices, double[] transactionVolume, double[] longResult, double[] ma1Result);

        /// <summary>
        /// Bool form of the CCI series; get_cci_data takes the same arrays and period but returns
        /// nothing.
        /// </summary>
        bool cci(double[] vect_close_price, double[] vect_high, double[] vect_low, double[] result_cci, long long_1);

        void get_cci_data(double[] value_close, double[] value_high, double[] value_low, double[] result_cci, long long_N);

        /// <summary>
        /// Unlike the other formulas, takes no price series: only a price, a precision and a begin
        /// index.
        /// </summary>
        double Winner(double fPrice, int nPrecision, int lBeginIndex);

        /// <summary>
        /// Likewise takes no series, only a percentage and a begin index.
        /// </summary>
        double Cost(double fPercent, int lBeginIndex);
    }
}
