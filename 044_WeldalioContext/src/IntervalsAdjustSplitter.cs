/*
 * Splits a numeric range into axis segments. Split takes the range divided by PreSplitFactor as an
 * estimate and picks a step for it from IntervalTable. It widens both ends by ExternFactor times
 * that step and fills Values with segment heights from bottom to top, and these heights add up to
 * MaxValue minus MinValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Context
{
    public class IntervalsAdjustSplitter : IIntervalsAdjustSplitter
    {
        //Y轴 高于y数据最大值的部分
        public double MaxValue { get; private set; }
        //Y轴 低于Y数据最小值的部分
        public double MinValue { get; private set; }

        //Y轴 间距值
        public double Interval { get; private set; }
        /// <summary>
        /// 间距数量
        /// </summary>
        public int IntervalCount { get; private set; }

        /// <summary>
        /// 轴线预划分的倍数
        /// </summary>
        public int PreSplitFactor
        {
            get { return _PreSplitFactor; }
            set
            {
                // Zero or negative values are ignored, so Split never divides by a factor below 1.
                if (value > 0)
                {
                    _PreSplitFactor = value;
                }
            }
        }

        /// <summary>
        /// 轴线向外延展的系数。
        /// </summary>
        public double ExternFactor
        {
            get { return _ExternFactor; }
            set
            {
                if (value >= 0)
                {
                    _ExternFactor = value;
                }
            }
        }


        private int _PreSplitFactor = 5;
        private double _ExternFactor = 0.20;

        /// <summary>
        /// Y轴 计算数据最大值与Y轴之间的距离
        /// </summary>
        public List<double> Values { get; } = new List<double>();


        private double[] _intervalTable = DefaultIntervalTable;  //拆分值参考列表
        public double[] IntervalTable
        {
            get { return _intervalTable; }
            set
            {
                // A null or empty table is ignored. Split reads entry 0 and stops at the first
                // entry above the estimate, so the table has to be in ascending order.
                if (value != null && value.Count() > 0)
                {
                    _intervalTable = value;
                }
            }
        }

        public void Split(double start, double end)
        {
            // NaN returns before Values is cleared, so the previous results remain.
            if (double.IsNaN(start) || double.IsNaN(end))
                return;

            Values.Clear();
            // Equal ends become a range from zero: Split(10, 10) works on 0..10.
            if (start == end)
                start = 0;

            var preInterval = (end - start) / _PreSplitFactor;  //根据参考系数计算默认间隔预估值
            double finalInterval = 0;
            int index = 0;
            foreach (var j in _intervalTable)
            {
                // The tolerance lets an estimate that rounding puts just below an entry still
                // select that entry. Example: with 0..10 and factor 5 the estimate is 2, so
                // entries up to 2 pass and 5 stops the scan. An estimate below the first entry
                // leaves index 0 and falls back to the smallest entry.
                if (preInterval + 0.000001 < j)
                    break;

                finalInterval = j;
                index++;
            }

            if (index == 0)
                finalInterval = _intervalTable[0];

            Interval = finalInterval;


            // In the example the top grid line is 10 and IntervalCount is 5, with MaxValue 10.4
            // and MinValue -0.4.
            var usedBeginValue = Math.Floor(end / finalInterval) * finalInterval;
            IntervalCount = (int)Math.Ceiling((end - start) / finalInterval);

            MaxValue = end + finalInterval * _ExternFactor;
            MinValue = start - finalInterval * _ExternFactor;

            // The first entry is the part above the top grid line, 0.4 in the example; later
            // entries are inserted in front of it.
            var top_count = MaxValue - usedBeginValue;
            Values.Add(MaxValue - usedBeginValue);

            var middle_count = MaxValue - MinValue - top_count;

            // Cuts the rest into full steps with one remainder at the bottom, giving 0.4, 2, 2, 2,
            // 2, 2, 0.4 in the example.
            while (middle_count > 0 && Interval > 0)
            {
                if (middle_count > Interval)
                {
                    Values.Insert(0, Interval);
                    middle_count -= Interval;

                }
                else
                {
                    Values.Insert(0, middle_count);
                    middle_count = 0;
                }

                // Stops at 51 entries, which bounds the loop when a tiny step meets a wide range.
                if (Values.Count > 50)
                    break;
            }
        }
        /// <summary>
        /// 拆分缺省参考值
        /// </summary>
        public static double[] DefaultIntervalTable { get; } = new double[] {
                0.0001, 0.0002, 0.0003, 0.0004, 0.0005, 0.0006, 0.0007, 0.0008, 0.0009,
                0.001, 0.002, 0.003, 0.004, 0.005, 0.006, 0.007, 0.008, 0.009,
                0.01, 0.015, 0.02, 0.025, 0.03, 0.035, 0.04, 0.045, 0.05, 0.055, 0.06, 0.065, 0.07, 0.075, 0.08, 0.085, 0.09, 0.095,
                0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9,
                1, 2, 5, 10, 20, 50, 100, 200, 500,
                1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000
            };
    }
}
