/*
 * Scores each close by comparing it with its own simple moving averages. SetalgorithmData takes
 * the close list and, through GetMAs, builds the averages for periods 1, 5, 10, 20, 30 and 60.
 * GetCapitalWarehouseData rounds those averages to two decimals in place. For each index it then
 * adds five terms, a to e, each chosen by whether the period-1 average is at or above, or below,
 * one of the longer averages, followed by a set of overrides for a. The constructor runs
 * SetalgorithmData, so the averages exist before any score is requested, and each later call
 * replaces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 算法类构造函数，调用完成进行算法相关的变量定义
    /// 包含最原始数据，和相应周期MA所对应的数据，再加上本身算法的初始化
    /// </summary>
    public class CapitalWarehouseAlgorithm : ISetAlgorithmData<AlgorithmData>
    {
        /// <summary>
        /// The moving averages are computed by SetalgorithmData from the closes passed in, here
        /// and on every later call.
        /// </summary>
        public CapitalWarehouseAlgorithm(AlgorithmData data)
        {
            SetalgorithmData(data);
        }

        //复制出一份数据
        private AlgorithmData AlgData;
        
        /// <summary>
        /// One entry per close, NaN until the period is filled; a2 is built with period 1, so its
        /// entries are the closes themselves.
        /// </summary>
        private List<double> a2;
        private List<double> a5;
        private List<double> a10;
        private List<double> a20;
        private List<double> a30;
        private List<double> a60;

        //相关周期的MA的值
        public List<double> A2
        {
            // Each getter hands out the list built by the last SetalgorithmData call itself, not a
            // copy.
            get { return a2; }
        }

        public List<double> A5
        {
            get { return a5; }
        }

        public List<double> A10
        {
            get { return a10; }
        }

        public List<double> A20
        {
            get { return a20; }
        } 
        
        public List<double> A30
        {
            get { return a30; }
        }

        public List<double> A60
        {
            get { return a60; }
        }

        /// <summary>
        /// 收盘价集合
        /// </summary>
        private List<double> closes = new List<double>();

        /// <summary>
        /// 获取最原始的N日平均线的值
        /// </summary>
        /// <param name="cycle">周期</param>
        /// <returns></returns>
        public List<double> GetMAs(int cycle)
        {
            //定义一个返回值接受MA且MA为一个集合，内部的值为double
            List<double> maList = new List<double>();
            // ma stays NaN until i reaches cycle - 1 and is recomputed at every index after that.
            // The first cycle - 1 entries are therefore NaN, and with fewer than cycle closes all
            // of them are. Example: cycle 5 on closes 1, 2, 3, 4, 5, 6 gives NaN, NaN, NaN, NaN,
            // 3, 4.
            double ma = double.NaN;

            //循环每个close，循环最原始的值长度，算出谋一天的MA值
            for (int i = 0; i < closes.Count; i++)
            {
                if (i >= cycle - 1 && i <= closes.Count)
                {
                    // Averages the cycle closes ending at index i, that is indexes i - cycle + 1
                    // through i; with cycle 1 this is just closes[i].
                    ma = closes.GetRange(i - (cycle - 1), cycle).ToList().Sum() / cycle;
                }
                //Nan值情况
                maList.Add(ma);
            }

            // The list is always exactly as long as closes, which lets GetCapitalWarehouseData
            // read every average with the same index.
            return maList;
        }

        /// <summary>
        /// 1日MA数据
        /// </summary>
        /// <returns></returns>
        private List<double> GetA2()
        {
            //获取1日的MA集合
            return GetMAs(1);
        }

        /// <summary>
        /// 5日MA数据
        /// </summary>
        /// <returns></returns>
        private List<double> GetA5()
        {
            //获取5日的MA集合
            return GetMAs(5);
        }

        /// <summary>
        /// 10日MA数据
        /// </summary>
        /// <returns></returns>
        private List<double> GetA10()
        {
                //获取10日的MA集合
                return GetMAs(10);
        }

        /// <summary>
        /// 20天MA的集合
        /// </summary>
        /// <returns></returns>
        private List<double> GetA20()
        {
            //获取20日的MA集合
            return GetMAs(20);
        }

        /// <summary>
        /// 30日MA数据
        /// </summary>
        /// <returns></returns>
        private List<double> GetA30()
        {
            //获取30日的MA集合
            return GetMAs(30);
        }

        /// <summary>
        /// 60日MA数据
        /// </summary>
        /// <returns></returns>
        private List<double> GetA60()
        {
            //获取60日的MA集合
            return GetMAs(60);
        }

        #region ImplementISetDataInterface

        /// <summary>
        /// 向算法中传数据，对象初始化，数据处理计算
        /// </summary>
        /// <param name="data">数据源集合</param>
        public void SetalgorithmData(AlgorithmData data)
        {
            // closes then refers to the caller's CloseValues list itself, so the averages describe
            // that list as it stands during this call; a null CloseValues throws when GetMAs reads
            // its Count.
            AlgData = data;
            //close
            closes = AlgData.CloseValues;
            // Each call builds new lists, replacing the earlier averages along with any rounding
            // GetCapitalWarehouseData applied to them.
            a2 = GetA2();
            a5 = GetA5();
            a10 = GetA10();
            a20 = GetA20();
            a30 = GetA30();
            a60 = GetA60();
        }
        #endregion

        /// <summary>
        /// Rounds to two decimals by formatting with "0.00" and parsing the text back, e.g.
        /// 12.345678 becomes 12.35.
        /// </summary>
        private double filterDoubleType(double dble)
        {
            // double.Equals, unlike ==, counts NaN as equal to NaN, so a NaN is returned here
            // untouched rather than formatted.
            if (dble.Equals(double.NaN))
            {
                return dble;
            }

            return double.Parse(dble.ToString("0.00"));

        }
        #region ImplementGetAlgorithm
            /// <summary>
        /// 实现返回自己算法值的算法
        /// </summary>
        /// <returns></returns>
        public List<double> GetCapitalWarehouseData()
        {
            // The period-1 average (the close) is compared with A5 for a, A10 for b, A20 for c,
            // A30 for d and A60 for e, and the returned list has one sum per close, in close
            // order.
            List<double> algList = new List<double>();

            // a to e live outside the loop, so a term whose test cannot be decided at an index
            // keeps its value from the previous index, or 0 at the first.
            double a = 0;
            double b = 0;
            double c = 0;
            double d = 0;
            double e = 0;
            double result = 0;

                for (int i = 0; i < closes.Count; i++)
                {
                    // The averages are rounded to two decimals in place. This changes the lists
                    // exposed by the properties.
                    A2[i] = filterDoubleType(A2[i]);
                    A5[i] = filterDoubleType(A5[i]);
                    A10[i] = filterDoubleType(A10[i]);
                    A20[i] = filterDoubleType(A20[i]);
                    A30[i] = filterDoubleType(A30[i]);
                    A60[i] = filterDoubleType(A60[i]);

                    // A5 is NaN for the first four indexes. There a = 100 and no later test
                    // against A5 is true, so with numeric closes those indexes score 100 + 0 + 0 +
                    // 0 + 0 = 100.
                    if (A5[i].Equals(double.NaN))
                    {
                        a = 100;
                    }
                // Equivalent to A2.IsBiggerOrEqual(A5): a close at or above its 5-period average
                // sets a = 100, and the nested tests set b to e from A10, A20, A30 and A60.
                if (A2[i]>A5[i]||A2[i].Equals(A5[i]))
                    {
                    a = 100;

                    #region A2>A5
                    // At or above A10: b = 0, then c is 0 or -50 by A20, and d and e take their
                    // own values for each A20 and A30 outcome; at or above A20 and A30 but below
                    // A60 gives e = -100.
                    if (A2[i].IsBiggerOrEqual(A10[i]))
                    {
                        b = 0;
                        // While A20 is NaN (fewer than 20 closes so far), neither this test nor
                        // its < partner is true, so c, d and e keep their previous values. The
                        // same holds for every other average that is still NaN.
                        if (A2[i].IsBiggerOrEqual(A20[i]))
                        {
                            c = 0;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                d = 0;
                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    e = 0;
                                }
                                if (A2[i]<A60[i])
                                {
                                    e = -100;
                                }
                            }
                            if (A2[i]<A30[i])
                            {
                            d = -70;
                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    e = 0;
                                }
                                if (A2[i]<A60[i])
                                {
                                    e = -30;
                                }
                            }
	                    }
                    if (A2[i]<A20[i])
                    {
                        c = -50;
                        if (A2[i].IsBiggerOrEqual(A30[i]))
                        {
                            d = 0;
                            if (A2[i].IsBiggerOrEqual(A60[i]))
                            {
                                e = 0;
                            }
                            if (A2[i]<A60[i])
                            {
                            e = -50;
                            }
                        }
                        if (A2[i]<A30[i])
                        {
                            d = -20;
                            if (A2[i].IsBiggerOrEqual(A60[i]))
                            {
                                e = 0;
                            }
                            if (A2[i]<A60[i])
                            {
                                e = -30;
                            }
                        }
                    }
                }
                // Below A10: b = -50, with its own values for c (10 or -10), d and e.
                if (A2[i]<A10[i])
                {
                    b = -50;
                    if (A2[i].IsBiggerOrEqual(A20[i]))
                    {
                        c = 10;
                        if (A2[i].IsBiggerOrEqual(A30[i]))
                        {
                            d = 0;
                            if (A2[i].IsBiggerOrEqual(A60[i]))
                            {
                                e = 0;
                            }
                            if (A2[i]<A60[i])
                            {
                            e = -60;
                            }
                        }
                        if (A2[i]<A30[i])
                        {
                            d = -30;
                            if (A2[i].IsBiggerOrEqual(A60[i]))
                            {
                                e = 0;
                            }
                            if (A2[i]<A60[i])
                            {
                                e = -30;
                            }
                        }
                    }
                    if (A2[i]<A20[i])
                    {
                        c = -10;
                        if (A2[i].IsBiggerOrEqual(A30[i]))
                        {
                            d = 0;
                            if (A2[i].IsBiggerOrEqual(A60[i]))
                            {
                                e = 0;
                            }
                            if (A2[i]<A60[i])
                            {
                                e = -40;
                            }
                        }
                        if (A2[i]<A30[i])
                        {
                            d = -20;
                            if (A2[i].IsBiggerOrEqual(A60[i]))
                            {
                                e = 0;
                            }
                            if (A2[i]<A60[i])
                            {
                                e = -20;
                            }
                        }
                    }

                }
                    }
                    #endregion

                    #region A2<A5
                    // Below A5: a = 0. For numeric values exactly one of this test and the
                    // at-or-above test runs, so the two regions never both apply at one index.
                    if (A2[i]<A5[i])
                        {
                            a = 0;
                            // Worked case: a close below A5 but at or above A10, A20, A30 and A60
                            // gives b = 50, c = 20, d = 10 and e = 0. No override matches, so the
                            // score is 0 + 50 + 20 + 10 + 0 = 80.
                            if (A2[i].IsBiggerOrEqual(A10[i]))
                            {
                                b = 50;
                                if (A2[i].IsBiggerOrEqual(A20[i]))
                                {
                                    c = 20;
                                    if (A2[i].IsBiggerOrEqual(A30[i]))
                                    {
                                        d = 10;
                                        if (A2[i].IsBiggerOrEqual(A60[i]))
                                        {
                                            e = 0;
                                        }
                                        if (A2[i]<A60[i])
                                        {
                                            e = -80;
                                        }
                                    }
                                    if (A2[i]<A30[i])
                                    {
                                        d = -40;
                                        if (A2[i].IsBiggerOrEqual(A60[i]))
                                        {
                                            e = 0;
                                        }
                                        if (A2[i]<A60[i])
                                        {
                                            e = -30;
                                        }
                                    }
                                }
                                if (A2[i]<A20[i])
                                {
                                    c = 0;
                                    if (A2[i].IsBiggerOrEqual(A30[i]))
                                    {
                                        d = 0;
                                        if (A2[i].IsBiggerOrEqual(A60[i]))
                                        {
                                            e = 0;
                                        }
                                        if (A2[i]<A60[i])
                                        {
                                            e = -50;
                                        }
                                    }
                                    if (A2[i]<A30[i])
                                    {
                                        d = -20;
                                        if (A2[i].IsBiggerOrEqual(A60[i]))
                                        {
                                            e = 0;
                                        }
                                        if (A2[i]<A60[i])
                                        {
                                            e = -30;
                                        }
                                    }
                                }
                            }
                            // Below both A5 and A10: b = 0, and c is 50 or 0 by A20.
                            if (A2[i]<A10[i])
                            {
                                b = 0;
                                if (A2[i].IsBiggerOrEqual(A20[i]))
                                {
                                    c = 50;
                                    if (A2[i].IsBiggerOrEqual(A30[i]))
                                    {
                                        d = 0;
                                        if (A2[i].IsBiggerOrEqual(A60[i]))
                                        {
                                            e = 0;
                                        }
                                        if (A2[i]<A60[i])
                                        {
                                            e = -50;
                                        }
                                    }
                                    if (A2[i]<A30[i])
                                    {
                                        d = -20;
                                        if (A2[i].IsBiggerOrEqual(A60[i]))
                                        {
                                            e = 0;
                                        }
                                        if (A2[i]<A60[i])
                                        {
                                            e = -30;
                                        }
                                    }
                                }
                                if (A2[i]<A20[i])
                                {
                                    c = 0;
                                    if (A2[i].IsBiggerOrEqual(A30[i]))
                                    {
                                        d = 30;
                                        if (A2[i].IsBiggerOrEqual(A60[i]))
                                        {
                                            e = 0;
                                        }
                                        if (A2[i]<A60[i]) 
                                        { 
                                            e = -30; 
                                        }
                                    }
                                    // Below every average, all five terms are 0 and the score is
                                    // 0. Below every average except A60, e = 10 and the score is
                                    // 10.
                                    if (A2[i]<A30[i])
                                    {
                                        d = 0;
                                        if (A2[i].IsBiggerOrEqual(A60[i]))
                                        {
                                            e = 10;
                                        }
                                        if (A2[i]<A60[i])
                                        { 
                                            e = 0; 
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                    // The overrides change only a, keep b to e from the tables above, and run in
                    // order, so the last matching test decides a. Example: at or above A5, A10,
                    // A20 and A30 but below A60 first gives a = 100, b = c = d = 0 and e = -100,
                    // then a = 150 here, for a score of 50. If A5 < A10 and A10 < A30 as well, the
                    // last test sets a = 130 and the score is 30.
                    if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i]<A60[i])
                    {
                        a = 150;
                    }
                    if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i] < A20[i] && A2[i].IsBiggerOrEqual(A30[i]) && A2[i]<A60[i])
                    {
                        a = 130;
                    }
                    if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i] < A30[i] && A2[i] < A60[i])
                    {
                        a = 130;
                    }
                    // Unlike its neighbours, this test does not look at A20.
                    if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i] < A10[i] && A2[i] < A30[i] && A2[i] < A60[i])
                    {
                        a = 110;
                    }
                    // The only override for a close below A5: at or above A10, A20 and A30 but
                    // below A60 raises a from 0 to 30. With b = 50, c = 20, d = 10 and e = -80,
                    // the score is 30.
                    if (A2[i] < A5[i] && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i])
                    {
                        a = 30;
                    }
                    if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A5[i].IsBiggerOrEqual(A10[i]) && A2[i] < A30[i] && A2[i] < A60[i])
                    {
                        a = 130;
                    }
                    // When the close is at or above A5 and A10 but below A20, A30 and A60, A5
                    // against A10 decides a: 120 when A5 is at or above A10 and 110 when it is
                    // below.
                    if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A5[i].IsBiggerOrEqual(A10[i]) && A2[i] < A20[i] && A2[i] < A30[i] && A2[i] < A60[i])
                    {
                        a = 120;
                    }
                    if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A5[i] < A10[i] && A2[i] < A20[i] && A2[i] < A30[i] && A2[i] < A60[i])
                    {
                        a = 110;
                    }
                    if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i] && A5[i] < A10[i] && A10[i] < A30[i])
                    {
                        a = 130;
                    }

                    // At or above every average gives a = 100 and b to e all 0, a score of 100; no
                    // override applies, since each one needs the close below some average.
                    result = a + b + c + d + e;

                    algList.Add(result);
                }
                
                
            return algList;
        }
        #endregion
    }

    /// <summary>
    /// Carries the close list into the algorithm: the constructor keeps the list it is given, and
    /// SetalgorithmData reads it through CloseValues.
    /// </summary>
    public class AlgorithmData
    {
        //定义一个集合，用来储存从价格表中得到的close的数值
        public List<double> CloseValues { get; set; }
        public AlgorithmData(List<double> CloseValues)
        {
            this.CloseValues = CloseValues;
        }
    }

    public class CapitalWarehouseItemData
    {
        /// <summary>
        /// Starts as NaN until a value is assigned.
        /// </summary>
        public double WarehouseValue = double.NaN;
    }
}
