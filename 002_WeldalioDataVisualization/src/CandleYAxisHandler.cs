/*
 * Y-axis handlers for two chart kinds that reuse the base YAxisHandler pipeline for grid lines and
 * labels. CandleYAxisHandler turns per-pane shares into cumulative ratios and drops any line less
 * than 24 pixels above the last kept one. It records each kept ratio with a rise, fall or
 * unchanged brush in YLineRatioList, and GetAxisPlotParameter reads that list to place labels, so
 * GetHorizontalParameter has to run first. DeputyChartFormulaYAxisHandler picks its unit from the
 * larger of the top line value and the absolute bottom line value, derives a decimal count when
 * that value is small, and chooses label precision by magnitude.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.DrawLineLib;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using System.Linq;
using System.Text;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// GetHorizontalParameter fills YLineRatioList and GetAxisPlotParameter reads it. The layout
    /// comes from calcCandleAxisInfo.user_layout when YAxisRow is negative, and from
    /// ChartHelpers.average_layout(YAxisRow) otherwise.
    /// </summary>
    public class CandleYAxisHandler : YAxisHandler
    {
        /// <summary>
        /// The default of -1 selects the user layout in GetHorizontalParameter; zero or more is
        /// passed on to ChartHelpers.average_layout.
        /// </summary>
        public int YAxisRow { get; set; } = -1;
        /// <summary>
        /// Only its user_layout is read, and only when YAxisRow is negative.
        /// </summary>
        public calc_candle_axis_info calcCandleAxisInfo;

        /// <summary>
        /// Inclusive ratio interval (Item1 to Item2) whose left-axis labels are left out on a mini
        /// axis. It is dereferenced there, so it must be set before labels are built for a mini
        /// left axis.
        /// </summary>
        public Tuple<double, double> CandlePrePoints { get; set; }
        /// <summary>
        /// Inclusive ratio interval whose right-axis labels are left out on a mini axis. It is
        /// dereferenced in that case, so it must be non-null.
        /// </summary>
        public Tuple<double, double> CandleAfterPoints { get; set; }
        /// <summary>
        /// Returns an empty set when no grid ratios exist, and for the right side of a mini axis.
        /// Each label's y maps the ratio into the plot area: ratio 0.25, height 200 and top 10 give
        /// 200 × 0.75 + 10 = 160, and the text is then centred on that line.
        /// </summary>
        public override FormattedTextDataSet GetAxisPlotParameter(AxisPosition axis_Position, bool isOverflow = false)
        {
            if (YLineRatioList.Count == 0)
            {
                return new FormattedTextDataSet();
            }

            // Regular is only used for positions other than Left and Right.
            YAxisValueType valueType = YAxisValueType.Regular;
            if (axis_Position == AxisPosition.Left)
            {
                valueType = YLeftAxisType;
            }
            else if (AxisPosition.Right == axis_Position)
            {
                valueType = YRightAxisType;
                // A mini axis is labelled on the left side only.
                if (isMiniAxis)
                {
                    return new FormattedTextDataSet();
                }
            }

            var formattedTextDataSet = new FormattedTextDataSet();
            var plot_area = this.PlotAreaData.GetPlotArea();

            // Computed once and shared by every label. The inherited GetYValueUnit may call
            // SetDigit, which changes the format of every label formatted after it.
            double yValueUnit = GetYValueUnit(axis_Position);
            for (int i = 0; i < YLineRatioList.Count; i++)
            {
                // The bottom and top ratios never get a label, so with fewer than three ratios the
                // set stays empty.
                if (i == 0 || i == YLineRatioList.Count - 1) continue;
                var yAxis = YLineRatioList[i];
                // On a mini axis every label is drawn in Gray8 instead of its rise, fall or
                // unchanged brush.
                yAxis.YRatioColor = isMiniAxis ? Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Gray8] : yAxis.YRatioColor;
                var point = new Point();
                if (axis_Position == AxisPosition.Left)
                {
                    // Mini-axis labels sit inside the plot from its left edge; regular left labels
                    // end 4 pixels left of it.
                    point.X = isMiniAxis ? plot_area.Left : (plot_area.Left - 4);
                }
                else
                {
                    // Right labels start 5 pixels past the right tag area.
                    point.X = plot_area.Right + this.PlotAreaData.RightTagWidth + 5;
                }

                point.Y = plot_area.Height * (1 - yAxis.YRatioValue) + plot_area.Top; // nan,Inifinity
                double val;
                if (axis_Position == AxisPosition.Left)
                {
                    // Both sides use the same ratio: left labels read axis_y and right labels read
                    // axis_ya.
                    val = this.axis_y.ConvertRatioToValue(yAxis.YRatioValue);
                    if (isMiniAxis)
                    {
                        // On a mini axis, ratios inside CandlePrePoints get no label; with (0.4,
                        // 0.6), a line at 0.5 is skipped.
                        if (yAxis.YRatioValue >= CandlePrePoints.Item1 && yAxis.YRatioValue <= CandlePrePoints.Item2)
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    val = this.axis_ya.ConvertRatioToValue(yAxis.YRatioValue);
                    if (isMiniAxis)
                    {
                        if (yAxis.YRatioValue >= CandleAfterPoints.Item1 && yAxis.YRatioValue <= CandleAfterPoints.Item2)
                        {
                            continue;
                        }
                    }
                }
                // Index 0 never reaches this call because of the skip above, so the unit-header
                // branch of GetDisplayValue is never taken here.
                var value = GetDisplayValue(i, yValueUnit, val, valueType);
                var font = Weldalio.DataVisualization.Interface.ChartHelpers.GetFormattedText(value, yAxis.YRatioColor, DataVisualization.Interface.ChartHelpers.LabelFontSize);
                // Left labels are right-aligned to point.X, or start 3 pixels inside on a mini
                // axis. Right labels start at point.X, or end 7 pixels before it on a mini axis.
                // All labels are centred vertically on their line.
                var drawPoint = new Point(axis_Position == AxisPosition.Left ? (isMiniAxis ? point.X + 3 : point.X - font.Width) : ((isMiniAxis ? point.X - font.Width - 7 : point.X)), point.Y - font.Height / 2);
                FormattedTextPoint formattedTextPoint = new FormattedTextPoint()
                {
                    drawPoint = drawPoint,
                    formattedText = font
                };
                formattedTextDataSet.points.Add(formattedTextPoint);
            }
            return formattedTextDataSet;
        }

        /// <summary>
        /// Rebuilds the grid lines and YLineRatioList from scratch, with ratio 0 at the bottom and
        /// 1 at the top. Returns the empty list when there is no plot area or its height is not
        /// positive.
        /// </summary>
        public override List<LineParameter> GetHorizontalParameter()
        {
            YGridLineParameter.Clear();
            YLineRatioList.Clear();
            if (this.PlotAreaData is null || this.PlotAreaData.PlotAreaHeight <= 0)
            {
                return YGridLineParameter;
            }
            var pen = ChartHelpers.NormalPen;
            // Entries are pane shares, not positions; the loop adds them up into cumulative
            // ratios.
            var list_ratios = YAxisRow < 0 ?
                ChartHelpers.convert_to_actual_layout_ex(this.calcCandleAxisInfo.user_layout)
                : ChartHelpers.average_layout(YAxisRow);
            var plot_area_height = PlotAreaData.PlotAreaHeight;

            double ratio = 0;

            double last_ratio = 0;

            // Stays 0 until a line is kept, so the first line is never skipped.
            double last_pixel = 0;

            foreach (var pane_ratio in list_ratios)
            {
                YAxisParameter yAxisParameter = new YAxisParameter();
                ratio += pane_ratio;

                var points = GetPointsByRatio(ratio);
                // A line is dropped when it lies less than 24 pixels above the last kept one,
                // unless the cumulative ratio has reached 0.999, which lets the top line through
                // despite rounding in the sum. Example: last kept at y 300 and next at 280 give a
                // gap of 20, so the line is skipped.
                if (last_pixel > 0)
                {
                    // 防止坐标过密
                    if (last_pixel - points.Item1.Y < 24 && ratio < 0.999)
                    {
                        continue;
                    }
                }
                YGridLineParameter.Add(new LineParameter(pen, points.Item1, points.Item2,false));
                // The right-axis value is rounded to 4 decimals before it is compared with base 0,
                // so a value such as 0.00001 counts as 0 and gets the unchanged brush.
                double number = Math.Round(axis_ya.ConvertRatioToValue(ratio), 4);
                yAxisParameter.YRatioValue = ratio;
                yAxisParameter.YRatioColor = YAxisColorScheme.GetComparedWithBaseBrush(0, number,
                                             Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.DataUnchanged],
                                             Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.DataRise],
                                             Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.DataFall]);
                YLineRatioList.Add(yAxisParameter);
                last_ratio = ratio;
                last_pixel = points.Item1.Y;
            }

            return YGridLineParameter;
        }

    }

    /// <summary>
    /// 公式图的y轴处理，是定死了样式的。按照图一标准，取y轴的最大值，即最大线和最小线，左右都取大的值，定y轴的语言格式
    /// </summary>
    class DeputyChartFormulaYAxisHandler : YAxisHandler
    {
        /// <summary>
        /// The shared ref overload handles NaN, percent, quantity, logarithm and Chinese values and
        /// returns true for them. Every other type goes to SolveChineseString.
        /// </summary>
        public override string GetYAxisDisplayValue(double value, double valueUnit, YAxisValueType yAxisValueDisplay= YAxisValueType.Regular)
        {
            string result = "";

            
            if(GetYAxisDisplayValue(ref value, valueUnit, yAxisValueDisplay, ref result))//原来的值为非01,中英文的情况或百分比，不需要适配副图格式
            {
                return result;
            }
            return SolveChineseString(value, valueUnit);
        }

        /// <summary>
        /// 显示中文的格式
        /// </summary>
        /// <param name="value">原始的数值</param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public string SolveChineseString(double value,double unit)
        {
            // Values of magnitude 10000 or more, or below 1, take their precision from the axis
            // maximum instead of their own size. For example, 0.5 on an axis whose maximum is 5000
            // is formatted with F0, as 5000 would be.
            double price = Math.Abs(value);
            if (Math.Abs(value) >= 10000 || Math.Abs(value) < 1)
            {
                price = GetMaxValue(AxisPosition.Left);
            }
            // Any unit of at least TenThousand shows the scaled value with two decimals.
            if (unit >= ChartHelpers.TenThousand)
            {
                return (value / unit).ToString("F2");
            }

            if (price / 1000000000000d >= 1)
            {
                return (value / unit).ToString("F2");
            }
            if (price / ChartHelpers.Billion >= 1)
            {
                return (value / unit).ToString("F2");
            }
            if (price / ChartHelpers.TenThousand >= 1)
            {
                return (value / unit).ToString("F2");
            }
            // Between 1000 and 10000 the value is shown without decimals.
            if (price / 1000 >= 1)
            {
                return (value / unit).ToString("F0");
            }
            // Between 100 and 1000 it gets one decimal.
            if (price / 100 >= 1)
            {
                return (value / unit).ToString("F1");
            }
            // Between 10 and 100 it gets two decimals.
            if (price / 10 >= 1)
            {
                return (value / unit).ToString("F2");
            }
            // Above 1 and below 10 the value is shown unscaled with three decimals.
            if (price > 1)
            {
                return value.ToString("F3");
            }
            // Magnitudes of 1 or less use a custom pattern from fill4DecimalZero.
            return value.ToString(fill4DecimalZero(value));
        }

        /// <summary>
        /// 返回前四个小数全为0的字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string fill4DecimalZero(double value)
        {
            // Zero gets the plain pattern "0". Any other value gets "0.0" followed by more zeros,
            // so the pattern always has at least one decimal place.
            if(value == 0)
            {
                return "0";
            }
            double a = Math.Abs(value);
            StringBuilder sb=new StringBuilder();
            sb.Append("0.0");
            // When GetYValueUnit has set maxDecimal, the pattern has exactly that many decimals;
            // maxDecimal 4 gives "0.0000".
            if (maxDecimal > 0)
            {
                int i = maxDecimal;
                while (i-- > 1)
                {
                    sb.Append('0');
                }
            }
            else
            {
                // Otherwise one zero is added per leading decimal zero, then three more. For
                // 0.0012, the loop runs twice (0.0012 → 0.012 → 0.12) and the pattern is
                // "0.000000", so the value shows as 0.001200.
                while (a * 10 / 1 < 1)
                {
                    sb.Append('0');
                    a *= 10;
                }
                sb.Append("000");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Formula sub-chart labels always use Gray8, whatever the sign of the value.
        /// </summary>
        public override Brush GetYRatioColor(double sumY)
        {
            return Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.Gray8];
        }

        /// <summary>
        /// 副图刻度格式，统一到DATA1,fall,rise
        /// </summary>
        /// <param name="index"></param>
        /// <param name="yValueUnit"></param>
        /// <param name="value"></param>
        /// <param name="yAxisValueType">原值类型:原，中，英，百分比</param>
        /// <returns></returns>
        public override string GetDisplayValueByType(int index, double yValueUnit, double value, YAxisValueType yAxisValueType)
        {
            // Uses GetNewDisplayValue, so index 0 can show a "%" or Chinese unit header instead of
            // a number.
            return GetNewDisplayValue(index, yValueUnit, value, yAxisValueType);
        }

        /// <summary>
        /// 副图公式图中原来的y轴设置是取某一套y轴的最大值，现在的y轴设置是最大值和最小值之和取较大者
        /// </summary>
        /// <param name="axisPosition"></param>
        /// <returns></returns>
        private double GetMaxValue(AxisPosition axisPosition = AxisPosition.Left)
        {
            // Takes the larger of the top line's value and the absolute bottom value, from axis_y
            // for Left and from GetYaAxis otherwise. Bottom -300 and top 120 give 300. Returns 0
            // while YLineRatioList is empty.
            double maxValue = 0;
            //之前是和最大线比较，现在是和两线之和比较，则为row0，lastrow
            var last_line = YLineRatioList.LastOrDefault();
            var start_line = YLineRatioList.FirstOrDefault();

            if (last_line == null || start_line == null)
            {
                return maxValue;
            }
            double start = 0d;
            double end = 0d;
            //和sumvalue比较，取sumvalue的绝对值（在最大线和最小线之上都要取一致）
            end = (axisPosition==AxisPosition.Left?GetYAxis():GetYaAxis()).ConvertRatioToValue(last_line.YRatioValue);
            start = (axisPosition == AxisPosition.Left ? GetYAxis() : GetYaAxis()).ConvertRatioToValue(start_line.YRatioValue);
            maxValue = Math.Max(0 + end, 0 + Math.Abs(start));
            return maxValue;
        }

        /// <summary>
        /// -1 means unset. GetYValueUnit sets it for small maxima and fill4DecimalZero reads it; no
        /// shown code resets it.
        /// </summary>
        int maxDecimal = -1;

        /// <summary>
        /// 单位的设置和图P的设置一样,此处不可设为1，否则公式图会设为1
        /// </summary>
        /// <param name="axisPosition"></param>
        /// <returns></returns>
        public override double GetYValueUnit(AxisPosition axisPosition)
        {
            // Chooses 1e12, Billion, TenThousand or 1 by plain division of GetMaxValue, without
            // the rounding the base class uses. Left and right give the same unit when both sides
            // have equal maxima.
            double value = 1;
            //左右轴取值一样
            double maxValue = this.GetMaxValue(axisPosition);
            if (maxValue / 1000000000000d >= 1)
            {
                value = 1000000000000d;
            }
            else if (maxValue / ChartHelpers.Billion >= 1)
            {
                value = ChartHelpers.Billion;
            }
            else if (maxValue / ChartHelpers.TenThousand >= 1)
            {
                value = ChartHelpers.TenThousand;
            }
            // May lower the shared digit format while fitting the text to LeftAxisWidth. The
            // returned text is scanned below.
            string strPrice = this.AdjustSecurityPriceDigit(maxValue, value);
            // For maxima strictly between 0 and 1, this counts decimal places up to the third
            // digit from the first non-zero one. For "0.001234" it stops at position 5, so
            // maxDecimal becomes 5. With fewer than three such digits, maxDecimal keeps its
            // previous value.
            if (maxValue < 1 && maxValue > 0 && !string.IsNullOrEmpty(strPrice))
            {
                int iDecimalValue = 0;
                bool bIsExistDc = false;
                int iNotZeroNumber = 0;
                foreach (char c in strPrice)
                {
                    if (c == '.')
                    {
                        bIsExistDc = true;
                    }
                    else if (bIsExistDc)
                    {
                        iDecimalValue++;
                        if (c != '0' || iNotZeroNumber != 0)
                        {
                            iNotZeroNumber++;
                            if (iNotZeroNumber >= 3)
                            {
                                this.maxDecimal = iDecimalValue;
                                break;
                            }
                        }
                    }
                }
            }
            return value;
        }
    }
}
