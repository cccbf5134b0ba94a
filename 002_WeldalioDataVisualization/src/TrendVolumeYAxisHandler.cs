/*
 * Formats the volume-axis labels of a trend chart, using a number format held in _digit.
 * GetYValueUnit picks a unit from the average of the outermost grid values and sets _digit to
 * match. It should therefore run before GetYAxisDisplayValue, and until it does the format stays
 * "F2".
 */
using System;
using Weldalio.Core.Common;
using Weldalio.DataVisualization.Interface;
using System.Linq;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 专为公式交易中，交易水平图量图设置的水平处理类
    /// </summary>
    public class TrendVolumeYAxisHandler : YAxisHandler
    {
        public override  string GetYAxisDisplayValue(double value, double valueUnit, YAxisValueType yAxisValueDisplay = YAxisValueType.None)
        {
            if (double.IsNaN(value))
            {
                return string.Empty;
            }

            // There is no near-zero snapping in this handler, so tiny residues are formatted as
            // they are.
            if (YAxisValueType.Percent == yAxisValueDisplay)
            {
                return (value / 1 * 100).ToString("F2") + "%";
            }

            if (YAxisValueType.Logarithm == yAxisValueDisplay)
            {
                return Math.Pow(10, value).ToString(_digit);
            }

            // Only the Std type divides by the unit; None and Normal show the raw value in the
            // current _digit format.
            if (YAxisValueType.Std == yAxisValueDisplay)
            {
                return (value / valueUnit).ToString(_digit);
            }
            return (value / 1).ToString(_digit);
        }


        /// <summary>
        /// Y轴实际数值平均水平
        /// </summary>
        private double GetAvgValue()
        {
            double result = 0;

            var last_ratio = YLineRatioList.LastOrDefault();
            var first_ratio = YLineRatioList.FirstOrDefault();
            if (last_ratio == null || first_ratio == null)
                return result;

            double max = 0;
            double min = 0;
            // As in the other handlers, the result is the larger of half the value at the last
            // ratio and half the absolute value at the first.
            max = GetYAxis().ConvertRatioToValue(last_ratio.YRatioValue);
            min = GetYAxis().ConvertRatioToValue(first_ratio.YRatioValue);
            result = Math.Max((0 + max) / 2, (0 + Math.Abs(min)) / 2);
            return result;
        }

        /// <summary>
        /// 获取Y轴单位
        /// </summary>
        /// <returns></returns>
        public override double GetYValueUnit(AxisPosition axisPosition)
        {
            double unit = 1;

            double avg_value = GetAvgValue();
            // The test is strictly greater than 1 after rounding. So 1.4 of Trillion rounds to 1
            // and is rejected, while 1.6 rounds to 2 and is accepted. A unit is picked only near
            // twice its size or more.
            if (Math.Round(avg_value / ChartHelpers.Trillion, 0) > 1)
            {
                unit = ChartHelpers.Trillion;
                SetDigit("F2");
            }
            else if (Math.Round(avg_value / ChartHelpers.Billion, 0) > 1)
            {
                unit = ChartHelpers.Billion;
                SetDigit("F2");
            }
            else if (Math.Round(avg_value / ChartHelpers.TenThousand, 0) > 1)
            {
                unit = ChartHelpers.TenThousand;
                SetDigit("F2");
            }
            else
            {
                // Without a larger unit, volumes are shown as whole numbers.
                SetDigit("F0");
            }

            AdjustSecurityPriceDigit(avg_value, unit);

            return unit;
        }

        private string _digit = "F2";

        private void SetDigit(string digit)
        {
            _digit = digit;
        }
    }

}
