/*
 * Builds the horizontal grid lines and the value labels for one Y axis of a deputy chart, and
 * formats each label's text. GetHorizontalParameter has to run first: it clears and refills
 * YGridLineParameter and YLineRatioList from running totals of the step ratios that GetYRatio
 * returns. GetAxisPlotParameter and GetAvgValue then read those lists. GetAxisPlotParameter picks
 * the display type for the requested side and asks GetYValueUnit for a unit, which comes from the
 * average of the outermost grid values. It then turns each ratio back into a value and places one
 * formatted label per grid line.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core.Common;
using Weldalio.UI;
using System.Linq;

namespace Weldalio.DataVisualization
{
    internal class DeputyChartNormalYAxisHandler: YAxisHandler
    {
        public override string GetYAxisDisplayValue(double value, double valueUnit, YAxisValueType yAxisValueDisplay = YAxisValueType.None)
        {
            // A NaN value gets no label text at all.
            if (double.IsNaN(value))
            {
                return string.Empty;
            }                        

            // Values within CompareOffset of zero are snapped to exactly 0, so floating residue
            // such as 1e-12 prints as zero instead of a tiny number.
            if (Math.Abs(value) <= ChartHelpers.CompareOffset)
            {
                value = 0;
            }

            if (YAxisValueType.Percent == yAxisValueDisplay)
            {
                // The value is read as a fraction, so 0.1234 becomes "12.34%".
                return (value / 1 * 100).ToString("F2") + "%";
            }

            if (YAxisValueType.Normal == yAxisValueDisplay)
            {
                return value.ToString(GetDigit());
            }

            if (YAxisValueType.Logarithm == yAxisValueDisplay)
            {
                // The value is treated as a base-10 exponent: 2 is shown as 100, formatted with
                // the digit pattern from GetDigit.
                return Math.Pow(10, value).ToString(GetDigit());
            }


            // Every other display type, None included, falls through to unit scaling. The average
            // always comes from the left axis, whichever side is being drawn.
            double avg_value = GetAvgValue(AxisPosition.Left);
            return ChartHelpers.SolveChineseString(value, valueUnit, avg_value);
        }

        protected override List<double> GetYRatio()
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return new List<double>();
            }

            // Halving the height, flooring, then doubling keeps the count even. With a height of
            // 205 and an interval of 50: 205/2/50 = 2.05, which floors to 2, giving 4. With a
            // height of 80: 0.8 floors to 0, and the clamp below raises it to 1.
            int count = (int)Math.Floor(PlotAreaData.PlotAreaHeight / 2 / interval) * 2;
            if (isMiniAxis)
            {
                count = 1;
            }
            if (count < 1)
            {
                count = 1;
            }
            return ChartHelpers.average_layout(count);
        }

        public override List<LineParameter> GetHorizontalParameter()
        {
            // Both lists are cleared together so that index i in YLineRatioList describes the line
            // at index i in YGridLineParameter. A repeated call replaces the lines instead of
            // appending to them.
            YGridLineParameter.Clear();
            YLineRatioList.Clear();
            var ylineRatioList = GetYRatio();
            double sum = 0;

            Pen pen = ChartHelpers.NormalPen;
            // All labels on this axis share one gray brush; no rise or fall colouring is applied.
            Brush brush = Theme.Brushes[BrushKeys.Gray8];
            foreach (double ratio in ylineRatioList)
            {
                // The ratios are step sizes, so each line sits at the running total; steps 0.5 and
                // 0.5 put lines at 0.5 and 1.0.
                sum += ratio;
                var points = GetPointsByRatio(sum);
                YGridLineParameter.Add(new LineParameter(pen, points.Item1, points.Item2, false));
                var parameter = new YAxisParameter
                {
                    YRatioColor = brush,
                    YRatioValue = sum,
                };
                YLineRatioList.Add(parameter);
            }
            return YGridLineParameter;
        }

        public override FormattedTextDataSet GetAxisPlotParameter(AxisPosition axis_Position, bool isOverflow = false)
        {
            // Labels are only produced after GetHorizontalParameter has filled the grid lines.
            if (YGridLineParameter.Count == 0)
            {
                return new FormattedTextDataSet();
            }

            var dataSet = new FormattedTextDataSet();

            var plotAreaHeight = PlotAreaData.PlotAreaHeight;
            var left = PlotAreaData.GetPlotArea().Left;
            // The right edge includes RightTagWidth, so right-hand labels start beyond the tag
            // column.
            var right = PlotAreaData.GetPlotArea().Right + PlotAreaData.RightTagWidth;
            var top = PlotAreaData.GetPlotArea().Top;
            YAxisValueType yAxisValueDisplay = YAxisValueType.None;
            if (axis_Position == AxisPosition.Left)
            {
                yAxisValueDisplay = YLeftAxisType;
            }
            else if (axis_Position == AxisPosition.Right)
            {
                yAxisValueDisplay = YRightAxisType;
            }
            var valueUnit = GetYValueUnit(axis_Position);

            for (int i = 0; i < YLineRatioList.Count; i++)
            {
                Point point = new Point();
                YAxisParameter yRatio = YLineRatioList[i];
                double showValue;

                if (axis_Position == AxisPosition.Left)
                {
                    point.X = left - 4;
                    // The left side converts with GetYAxis and the right side with GetYaAxis.
                    showValue = GetYAxis().ConvertRatioToValue(yRatio.YRatioValue);
                }
                else
                {
                    point.X = right + 5;
                    showValue = GetYaAxis().ConvertRatioToValue(yRatio.YRatioValue);
                }

                // Ratio 0 maps to the bottom of the plot area and 1 to the top. For a height of
                // 200, a top of 10 and a ratio of 0.25: 200 × 0.75 + 10 = 160.
                point.Y = plotAreaHeight * (1 - yRatio.YRatioValue) + top;
                FormattedText formattedText = null;
                double drawPointY = 0f;

                formattedText = ChartHelpers.GetFormattedText(GetNewDisplayValue(i, valueUnit, showValue, yAxisValueDisplay), yRatio.YRatioColor, ChartHelpers.LabelFontSize);
                drawPointY = point.Y - formattedText.Height / 2;

                if (!isOverflow)
                {
                    // Without overflow, the first entry's label ends at its line and the last
                    // entry's label starts at it, while the others stay centred. With a single
                    // entry, only the first rule applies.
                    if (yRatio == YLineRatioList[0])
                    {
                        drawPointY = point.Y - formattedText.Height;
                    }
                    else if (yRatio == YLineRatioList[YLineRatioList.Count - 1])
                    {
                        drawPointY = point.Y;
                    }
                }
                else
                {
                    drawPointY = point.Y - formattedText.Height / 2;
                }

                var drawPoint = new Point(0, drawPointY);
                if (axis_Position == AxisPosition.Left)
                {
                    // On a mini axis the left label is drawn inside the plot area, 3 px from its
                    // edge. Otherwise it is right-aligned so that it ends at point.X.
                    drawPoint.X = isMiniAxis ? left + 3 : point.X - formattedText.Width;
                }
                else
                {
                    // On a mini axis the right label ends 7 px before point.X, which places it
                    // inside. Otherwise it starts at point.X.
                    drawPoint.X = isMiniAxis ? point.X - formattedText.Width - 7 : point.X;
                }
                FormattedTextPoint item = new FormattedTextPoint
                {
                    drawPoint = drawPoint,
                    formattedText = formattedText,
                };

                dataSet.points.Add(item);
            }
            return dataSet;
        }


        /// <summary>
        /// Y轴实际数值平均水平
        /// </summary>
        private double GetAvgValue(AxisPosition axisPosition = AxisPosition.Left)
        {
            // Returns 0 while no lines exist. Otherwise it halves the last value and the absolute
            // first value and keeps the larger one: a first value of -40 and a last of 300 give
            // max(150, 20) = 150. The last value is not made absolute, so a negative last value
            // contributes a negative half.
            double result = 0;
            var last_ratio = YLineRatioList.LastOrDefault();
            var first_ratio = YLineRatioList.FirstOrDefault();
            if (last_ratio == null || first_ratio == null)
                return result;

            var lastValue = (axisPosition == AxisPosition.Left ? GetYAxis() : GetYaAxis()).ConvertRatioToValue(last_ratio.YRatioValue);
            var firstValue = (axisPosition == AxisPosition.Left ? GetYAxis() : GetYaAxis()).ConvertRatioToValue(first_ratio.YRatioValue);
            result = Math.Max((0 + lastValue) / 2, (0 + Math.Abs(firstValue)) / 2);

            return result;
        }

        /// <summary>
        /// 获取Y轴单位
        /// </summary>
        /// <returns></returns>
        public override double GetYValueUnit(AxisPosition axisPosition)
        {
            double unit = 1;

            double avg_value = GetAvgValue(axisPosition);
            // The quotient is rounded before comparing, so an average of 0.6 of TenThousand rounds
            // to 1 and selects that unit. Exactly 0.5 rounds to 0 under Math.Round's default
            // to-even rule and leaves the unit at 1.
            if (Math.Round(avg_value / ChartHelpers.Trillion, 0) >= 1)
            {
                unit = ChartHelpers.Trillion;
            }
            else if (Math.Round(avg_value / ChartHelpers.Billion, 0) >= 1)
            {
                unit = ChartHelpers.Billion;
            }
            else if (Math.Round(avg_value / ChartHelpers.TenThousand, 0) >= 1)
            {
                unit = ChartHelpers.TenThousand;
            }

            // This runs on every call, including when the unit stays 1, so the digit setting
            // follows the same average as the unit.
            AdjustSecurityPriceDigit(avg_value, unit);

            return unit;
        }



    }
}
