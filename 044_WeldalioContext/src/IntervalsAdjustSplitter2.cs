/*
 * Computes an axis anchored at zero. The bound setters scale by ReservationFactor and clamp, so
 * the lower bound is never above 0 and the upper bound never below 0. With IsSymmetry the getters
 * put the larger magnitude on both sides. CalcAxis picks a round step and snaps the bounds outward
 * to it. It then sets Interval from the step count and the height relative to MinH.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Context
{
    /// <summary>
    /// 属性调整坐标系
    /// </summary>
    public class IntervalsAdjustSplitter2: IIntervalsAdjustSplitter2
    {
        #region "Fields"

        private double _lowerBound;
        private double _upperBound;
        #endregion

        #region "Properties"

        public double LowerBound
        {
            get => IsSymmetry ?
                - 1.0 * Math.Max(Math.Abs(_lowerBound), _upperBound) : _lowerBound;
            set => _lowerBound = Math.Min(0, ReservationFactor * value);
        }

        public double UpperBound
        {
            get => IsSymmetry ?
                Math.Max(Math.Abs(_lowerBound), _upperBound) : _upperBound;
            set => _upperBound = Math.Max(0, ReservationFactor * value);
        }
        public bool IsSymmetry { get; set; }
        /// <summary>
        /// 预加载因子
        /// </summary>
        public double ReservationFactor { get; set; } = 1.050;
        /// <summary>
        /// 轴线预划分的倍数
        /// </summary>
        public int PreSplitFactor { get; set; } = 5;
        /// <summary>
        /// 间隔的<bold>缺省</bold>选择范围（数量级[1.20.50.1000})
        /// </summary>
        public List<double> IntegerReferenceTable { get; set; } = new List<double>() { 1.0, 2.0, 5.0, 10.0 };
        ///<summary>
        /// 最终间隔与本坐标系高度的最小比较像素，默认值24
        /// </summary>
        public double MinH { get; set; } = 24.0;

        /// <summary>
        /// Y轴 间距值
        /// </summary>
        public double Interval { get; private set; } = 0.001;

        public double MaxAxixValue { get; private set; }

        public double MinAxixValue { get; private set; }
        #endregion

        #region "Methods"
        public void CalcAxis(double height)
        {
            // Because of the clamping, lower reaches upper only when both are 0, and that resets
            // all three outputs to 0.
            if (double.IsNaN(LowerBound)
                || double.IsNaN(UpperBound)
                || LowerBound >= UpperBound)
            {
                MinAxixValue = Interval = MaxAxixValue = 0;
                return;
            }

            var axixRange = Math.Abs(LowerBound - UpperBound);
            var eachIntervalOreditre = axixRange / PreSplitFactor;
            var intervalPow10 = Math.Pow(10.0, Math.Floor(Math.Log10(Math.Abs(eachIntervalOreditre))));

            //initialInterval is inbetween 1 to 10;
            var initialIntervalScale = eachIntervalOreditre / intervalPow10;

            // Example: bounds -10 and 40 become -10.5 and 42. The range 52.5 divided by 5 is 10.5,
            // so the power is 10 and the scale 1.05, and the last table entry not above it is 1,
            // which gives a step of 10. LastOrDefault expects the table to be ascending.
            var intervalScale = IntegerReferenceTable
                .Where(age => age <= initialIntervalScale)
                .LastOrDefault()
                * intervalPow10;

            int CalcIntervalCount = (int)Math.Ceiling(UpperBound / intervalScale)
                                    + (int)Math.Ceiling(Math.Abs(LowerBound) / intervalScale);

            // In the example Max is 50 and Min is -20, and the count is 5 + 2 = 7.
            MaxAxixValue = Math.Ceiling(UpperBound / intervalScale) * intervalScale;
            MinAxixValue = -1.0 * Math.Ceiling(Math.Abs(LowerBound) / intervalScale) * intervalScale;

            // At heights up to MinH this is count times step, 70 in the example. A height of 100
            // gives ceil(0.24 * 7) = 2 steps, so Interval is 20.
            Interval = Math.Ceiling(MinH / Math.Max(MinH, height) * CalcIntervalCount) * intervalScale;
        }
        #endregion
    }
}
