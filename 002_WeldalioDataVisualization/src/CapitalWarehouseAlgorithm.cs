/*
 * Scores each bar of a close-price series by where the close sits against its simple moving
 * averages. The constructor, or any later SetalgorithmData call, stores the caller's close list
 * and fills A2, A5, A10, A20, A30 and A60 with averages over 1, 5, 10, 20, 30 and 60 bars, so A2
 * is the close itself. GetCapitalWarehouseData then walks the bars in order, rounds every average
 * to two decimals, sets five partial scores through a nested comparison tree followed by a run of
 * overrides, and returns their sum, one value per close.
 */
using Weldalio.Util;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Implements ISetAlgorithmData through SetalgorithmData, so one instance can be pointed at new
    /// closes; the six average lists are refilled each time.
    /// </summary>
    public class CapitalWarehouseAlgorithm : ISetAlgorithmData<AlgorithmData>
    {
        /// <summary>
        /// Last data set passed in; only its CloseValues list is read.
        /// </summary>
        private AlgorithmData AlgData;
        /// <summary>
        /// Holds the caller's list itself, not a copy; its Count bounds the loops in GetMAs and
        /// GetCapitalWarehouseData.
        /// </summary>
        private List<double> closes = new List<double>();

        public CapitalWarehouseAlgorithm(AlgorithmData data)
        {
            SetalgorithmData(data);
        }

        /// <summary>
        /// Average lists, one per period, each with one entry per close at the time
        /// SetalgorithmData ran; they are public and get rounded in place by
        /// GetCapitalWarehouseData.
        /// </summary>
        public List<double> A2 { get; } = new List<double>();
        public List<double> A5 { get; } = new List<double>();
        public List<double> A10 { get; } = new List<double>();
        public List<double> A20 { get; } = new List<double>();
        public List<double> A30 { get; } = new List<double>();
        public List<double> A60 { get; } = new List<double>();

        /// <summary>
        /// Returns a simple moving average over cycle bars, aligned with the closes. Entries before
        /// index cycle - 1 stay NaN because ma starts as NaN and is set only once a full window
        /// exists: closes 1, 2, 3, 4, 5 with cycle 5 give NaN, NaN, NaN, NaN, 3. With fewer closes
        /// than cycle every entry is NaN, and cycle 1 returns the closes unchanged.
        /// </summary>
        public List<double> GetMAs(int cycle)
        {
            var temp = new List<double>();
            double ma = double.NaN;
            for (int i = 0; i < closes.Count; i++)
            {
                // The window runs from i - (cycle - 1) to i inclusive, so GetRange never starts
                // below zero; each window is summed afresh, so the cost grows with the count of
                // closes times cycle.
                if (i >= cycle - 1 && i <= closes.Count)
                    ma = closes.GetRange(i - (cycle - 1), cycle).ToList().Sum() / cycle;
                temp.Add(ma);
            }

            return temp;
        }

        /// <summary>
        /// Period 1, so A2 holds each close as is; the scoring compares this line against the other
        /// five.
        /// </summary>
        private List<double> GetA2()
        {
            return GetMAs(1);
        }

        private List<double> GetA5()
        {
            return GetMAs(5);
        }

        private List<double> GetA10()
        {
            return GetMAs(10);
        }

        private List<double> GetA20()
        {
            return GetMAs(20);
        }

        private List<double> GetA30()
        {
            return GetMAs(30);
        }

        private List<double> GetA60()
        {
            return GetMAs(60);
        }

        /// <summary>
        /// Averages are computed here, not when scores are asked for, so they reflect the closes at
        /// the moment of this call.
        /// </summary>
        public void SetalgorithmData(AlgorithmData data)
        {
            AlgData = data;
            closes = AlgData.CloseValues;
            // Each list is cleared before refilling so repeated calls never stack entries; the
            // get-only properties keep the same list objects, so references taken earlier see the
            // new values.
            A2.Clear(); A2.AddRange(GetA2());
            A5.Clear(); A5.AddRange(GetA5());
            A10.Clear(); A10.AddRange(GetA10());
            A20.Clear(); A20.AddRange(GetA20());
            A30.Clear(); A30.AddRange(GetA30());
            A60.Clear(); A60.AddRange(GetA60());
        }

        /// <summary>
        /// Rounds to two decimals by formatting with the pattern 0.00 and parsing back, so 12.3456
        /// becomes 12.35. Double.Equals treats NaN as equal to NaN, so the test at the top passes
        /// NaN through without formatting it.
        /// </summary>
        private double filterDoubleType(double dble)
        {
            if (dble.Equals(double.NaN))
            {
                return dble;
            }
            return double.Parse(dble.ToString("0.00"));
        }

        /// <summary>
        /// Returns one score per close. The five parts are declared outside the loop and assigned
        /// only on some branches, so a part that no branch sets on a bar keeps its value from the
        /// previous bar, starting from 0. That happens when an average is NaN: every comparison
        /// with NaN, ordered or through IsBiggerOrEqual, is false unless A2 is also NaN, so neither
        /// side of an above-or-below test runs.
        /// </summary>
        public List<double> GetCapitalWarehouseData()
        {
            List<double> ret = new List<double>();
            double A12_1 = 0;
            double A12_2 = 0;
            double A12_3 = 0;
            double A12_4 = 0;
            double A12_5 = 0;
            double A12_sum = 0;
            for (int i = 0; i < closes.Count; i++)
            {
                // The lists are rounded in place, so they differ from their state straight after
                // SetalgorithmData once this has run.
                A2[i] = filterDoubleType(A2[i]);
                A5[i] = filterDoubleType(A5[i]);
                A10[i] = filterDoubleType(A10[i]);
                A20[i] = filterDoubleType(A20[i]);
                A30[i] = filterDoubleType(A30[i]);
                A60[i] = filterDoubleType(A60[i]);

                // During the first four bars A5 is NaN, so neither main block below runs and no
                // override matches; A12_1 is 100 and the other parts stay 0, so those bars score
                // 100.
                if (A5[i].Equals(double.NaN))
                {
                    A12_1 = 100;
                }

                // A2 at or above its 5-bar average sets the first part to 100; the nested tests
                // then set parts two to five by whether A2 is at or above, or below, the 10, 20,
                // 30 and 60-bar averages in turn. A bar above all six averages gets 0 for every
                // deeper part and scores 100.
                if (A2[i] > A5[i] || A2[i].Equals(A5[i]))
                {
                    A12_1 = 100;
                    // Each at-or-above test and the below test after it are complementary for
                    // numbers, so exactly one runs unless the average is NaN.
                    if (A2[i].IsBiggerOrEqual(A10[i]))
                    {
                        A12_2 = 0;
                        if (A2[i].IsBiggerOrEqual(A20[i]))
                        {
                            A12_3 = 0;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                A12_4 = 0;
                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -100;
                                }
                            }
                            if (A2[i] < A30[i])
                            {
                                A12_4 = -70;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -30;
                                }
                            }
                        }
                        if (A2[i] < A20[i])
                        {
                            A12_3 = -50;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                A12_4 = 0;
                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -50;
                                }
                            }
                            if (A2[i] < A30[i])
                            {
                                A12_4 = -20;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -30;
                                }
                            }
                        }
                    }
                    // Example: A2 at or above A5, below A10, and at or above A20, A30 and A60
                    // gives 100 - 50 + 10 + 0 + 0 = 60; the only override that allows A2 below A10
                    // also needs it below A30 and A60, so 60 stands.
                    if (A2[i] < A10[i])
                    {
                        A12_2 = -50;
                        if (A2[i].IsBiggerOrEqual(A20[i]))
                        {
                            // The one case in this block where a third part is positive.
                            A12_3 = 10;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                A12_4 = 0;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -60;
                                }
                            }
                            if (A2[i] < A30[i])
                            {
                                A12_4 = -30;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -30;
                                }
                            }
                        }
                        if (A2[i] < A20[i])
                        {
                            A12_3 = -10;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                A12_4 = 0;
                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -40;
                                }
                            }
                            if (A2[i] < A30[i])
                            {
                                A12_4 = -20;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -20;
                                }
                            }
                        }
                    }
                }

                // The mirror tree for A2 below A5: the first part is 0 and the deeper parts follow
                // their own table. A bar below all six averages ends with every part 0 and scores
                // 0.
                if (A2[i] < A5[i])
                {
                    A12_1 = 0;
                    // Below A5 but at or above A10 adds 50, the highest second part in either
                    // tree.
                    if (A2[i].IsBiggerOrEqual(A10[i]))
                    {
                        A12_2 = 50;
                        if (A2[i].IsBiggerOrEqual(A20[i]))
                        {
                            A12_3 = 20;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                A12_4 = 10;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -80;
                                }
                            }
                            if (A2[i] < A30[i])
                            {
                                A12_4 = -40;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -30;
                                }
                            }
                        }
                        if (A2[i] < A20[i])
                        {
                            A12_3 = 0;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                A12_4 = 0;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -50;
                                }
                            }
                            if (A2[i] < A30[i])
                            {
                                A12_4 = -20;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -30;
                                }
                            }
                        }
                    }
                    if (A2[i] < A10[i])
                    {
                        A12_2 = 0;
                        if (A2[i].IsBiggerOrEqual(A20[i]))
                        {
                            A12_3 = 50;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                A12_4 = 0;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -50;
                                }
                            }
                            if (A2[i] < A30[i])
                            {
                                A12_4 = -20;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -30;
                                }
                            }
                        }

                        if (A2[i] < A20[i])
                        {
                            A12_3 = 0;
                            if (A2[i].IsBiggerOrEqual(A30[i]))
                            {
                                A12_4 = 30;

                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 0;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = -30;
                                }
                            }
                            // The only branch where A2 at or above the 60-bar average adds points
                            // (10) instead of 0, so A2 below A5, A10, A20 and A30 but at or above
                            // A60 scores 10.
                            if (A2[i] < A30[i])
                            {
                                A12_4 = 0;
                                if (A2[i].IsBiggerOrEqual(A60[i]))
                                {
                                    A12_5 = 10;
                                }
                                if (A2[i] < A60[i])
                                {
                                    A12_5 = 0;
                                }
                            }
                        }
                    }
                }

                // Overrides on the first part only, run after the tree so they replace its 100 or
                // 0; they are checked in order and the last that matches wins. Example: A2 at or
                // above A5, A10, A20 and A30 but below A60, with A5 < A10 < A30, matches here for
                // 150 and then the last check for 130; with the tree's other parts 0, 0, 0 and
                // -100 the bar scores 30.
                if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i])
                {
                    A12_1 = 150;
                }
                if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i] < A20[i] && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i])
                {
                    A12_1 = 130;
                }
                if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i] < A30[i] && A2[i] < A60[i])
                {
                    A12_1 = 130;
                }
                if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i] < A10[i] && A2[i] < A30[i] && A2[i] < A60[i])
                {
                    A12_1 = 110;
                }
                // The only override on the A2-below-A5 side, raising the first part from 0 to 30.
                if (A2[i] < A5[i] && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i])
                {
                    A12_1 = 30;
                }
                if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A5[i].IsBiggerOrEqual(A10[i]) && A2[i] < A30[i] && A2[i] < A60[i])
                {
                    A12_1 = 130;
                }
                if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A5[i].IsBiggerOrEqual(A10[i]) && A2[i] < A20[i] && A2[i] < A30[i] && A2[i] < A60[i])
                {
                    A12_1 = 120;
                }
                if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A5[i] < A10[i] && A2[i] < A20[i] && A2[i] < A30[i] && A2[i] < A60[i])
                {
                    A12_1 = 110;
                }
                if (A2[i].IsBiggerOrEqual(A5[i]) && A2[i].IsBiggerOrEqual(A10[i]) && A2[i].IsBiggerOrEqual(A20[i]) && A2[i].IsBiggerOrEqual(A30[i]) && A2[i] < A60[i] && A5[i] < A10[i] && A10[i] < A30[i])
                {
                    A12_1 = 130;
                }

                // The sum can be negative or above 100; the handler colours a bar as rising at 50
                // or more.
                A12_sum = A12_1 + A12_2 + A12_3 + A12_4 + A12_5;

                ret.Add(A12_sum);
            }
            return ret;
        }
    }
}
