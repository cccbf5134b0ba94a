/*
 * Formats and places the Y-axis labels of a deputy chart and chooses a scaling unit and decimal
 * count from the magnitude of the axis. It overrides neither GetHorizontalParameter nor GetYRatio.
 * GetAxisPlotParameter therefore reads YGridLineParameter and YLineRatioList as they were filled
 * beforehand, and it returns no labels while YGridLineParameter is empty. For each line it
 * converts the ratio into a value and builds the text through GetNewDisplayValue. Text formatting
 * falls to SolveChineseString for the None and Normal types, and the decimals there depend on the
 * left-axis average from GetAvgValue. foo3 supplies a widening format pattern for small values.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;


namespace Weldalio.DataVisualization
{
    internal class DeputyChartYAxisHandler : YAxisHandler
    {
        public override string GetYAxisDisplayValue(double value, double valueUnit, YAxisValueType yAxisValueDisplay = YAxisValueType.None)
        {
            if (double.IsNaN(value))
            {
                return string.Empty;
            }

            // Near-zero residue is forced to 0 so that it takes the zero path in foo3 instead of
            // growing a long pattern.
            if (Math.Abs(value) <= ChartHelpers.CompareOffset)
            {
                value = 0;
            }

            if (YAxisValueType.Percent == yAxisValueDisplay)
            {
                // A fraction is shown as a percentage with two decimals: 0.05 becomes "5.00%".
                return (value / 1 * 100).ToString("F2") + "%";
            }

            if (YAxisValueType.Logarithm == yAxisValueDisplay)
            {
                return Math.Pow(10, value).ToString(GetDigit());
            }

            // Normal has no branch of its own here, so it shares this unit-scaled path with None.
            return SolveChineseString(value, valueUnit);
        }


        /// <summary>
        /// 解析一个十万以上的数值得单位，根据需要保留小数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public string SolveChineseString(double value, double unit)
        {
            // The average always comes from the left axis, because the default argument is used.
            double avg_value = GetAvgValue();
            // Once a unit of TenThousand or more is chosen, two decimals are used no matter what
            // the average is.
            if (unit >= ChartHelpers.TenThousand)//1万以上按1万算
            {
                return (value / unit).ToString("F2");
            }

            // Unlike GetYValueUnit, these thresholds compare without rounding. The first three
            // branches all give two decimals.
            if (avg_value / ChartHelpers.Trillion >= 1)//1兆以上
            {
                return (value / unit).ToString("F2");
            }
            else if (avg_value / ChartHelpers.Billion >= 1)//十亿以上，保留两位小数
            {
                return (value / unit).ToString("F2");
            }
            else if (avg_value / ChartHelpers.TenThousand >= 1)//1万以上
            {
                return (value / unit).ToString("F2");
            }
            else if (avg_value / ChartHelpers.Thousand >= 1)//千以上
            {
                // An average in the Thousand range shows whole numbers: with unit 1, the value
                // 1234.6 prints as "1235".
                return (value / unit).ToString("F0");
            }
            else if (avg_value / ChartHelpers.Hundred >= 1)//百以上
            {
                return (value / unit).ToString("F1");
            }
            else if (avg_value / ChartHelpers.Ten >= 1)//十以上
            {
                return (value / unit).ToString("F2");
            }
            else if (avg_value > 1)//1以上
            {
                // From this branch down the unit is not applied; only the raw value is formatted.
                return value.ToString("F3");
            }
            else
            {
                // Averages of 1 or less get a pattern from foo3 that adds digits for each leading
                // zero of the value.
                return value.ToString(foo3(value));
            }
        }


        /// <summary>
        /// Builds a custom numeric format: "0.#" plus one "#" for each decimal place needed to
        /// bring the magnitude up to 0.1 or more, then "##". For 0.005 the loop runs twice (0.05,
        /// 0.5), giving "0.#####", which prints "0.005". For 0.25 the loop never runs, giving
        /// "0.###". Negative values mirror this with the bound -1, and zero returns "0".
        /// </summary>
        public string foo3(double value)
        {
            if (value == 0) return "0";
            StringBuilder sb;
            if (value > 0)
            {
                double tempNum = value;
                sb = new StringBuilder();
                sb.Append("0.#");
                while (tempNum * 10 / 1 < 1)
                {
                    tempNum = tempNum * 10;
                    sb.Append("#");
                }
                sb.Append("##");
                return sb.ToString();

            }
            else
            {
                double tempNum = value;
                sb = new StringBuilder();
                sb.Append("0.#");
                while (tempNum * 10 / 1 > -1)
                {
                    tempNum = tempNum * 10;
                    sb.Append("#");
                }
                sb.Append("##");
                return sb.ToString();
            }
        }








        public override FormattedTextDataSet GetAxisPlotParameter(AxisPosition axis_Position, bool isOverflow = false)
        {
            if (YGridLineParameter.Count == 0)
            {
                return new FormattedTextDataSet();
            }

            // Format plotting str for every parallel line value from top to down

            var dataSet = new FormattedTextDataSet();

            var plotAreaHeight = PlotAreaData.PlotAreaHeight;
            var left = PlotAreaData.GetPlotArea().Left;
            // Right-side labels are anchored past both the plot area and RightTagWidth.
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
                    showValue = GetYAxis().ConvertRatioToValue(yRatio.YRatioValue);
                }
                else
                {
                    point.X = right + 5;
                    showValue = GetYaAxis().ConvertRatioToValue(yRatio.YRatioValue);
                }

                // Screen Y flips the ratio, so higher ratios sit nearer the top of the plot area.
                point.Y = plotAreaHeight * (1 - yRatio.YRatioValue) + top;
                FormattedText formattedText = null;
                double drawPointY = 0f;

                formattedText = ChartHelpers.GetFormattedText(GetNewDisplayValue(i, valueUnit, showValue, yAxisValueDisplay), yRatio.YRatioColor, ChartHelpers.LabelFontSize);
                drawPointY = point.Y - formattedText.Height / 2;

                if (!isOverflow)
                {
                    // Without overflow, the first label sits fully on one side of its line and the
                    // last fully on the other, keeping both extremes next to their lines. The
                    // comparison uses the list's own first and last entries.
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
                    // With overflow, every label stays centred on its line.
                    drawPointY = point.Y - formattedText.Height / 2;
                }

                var drawPoint = new Point(0, drawPointY);
                if (axis_Position == AxisPosition.Left)
                {
                    // Mini axes draw their labels inside the plot area instead of in the margins.
                    drawPoint.X = isMiniAxis ? left + 3 : point.X - formattedText.Width;
                }
                else
                {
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
            // Reads the values at the outermost ratios only, so it depends on YLineRatioList
            // already being filled; with no entries it yields 0.
            double result = 0;
            var last_ratio = YLineRatioList.LastOrDefault();
            var first_ratio = YLineRatioList.FirstOrDefault();
            if (last_ratio == null || first_ratio == null)
                return result;

            double max = 0;
            double min = 0;
            min = (axisPosition == AxisPosition.Left ? GetYAxis() : GetYaAxis()).ConvertRatioToValue(last_ratio.YRatioValue);
            max = (axisPosition == AxisPosition.Left ? GetYAxis() : GetYaAxis()).ConvertRatioToValue(first_ratio.YRatioValue);
            // Despite their names, min holds the value at the last ratio and max the value at the
            // first. The result is the larger of half the last value and half the absolute first
            // value.
            result = Math.Max((0 + min) / 2, (0 + Math.Abs(max)) / 2);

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
            // With rounding, 1.4 of Billion rounds to 1 and selects Billion. 0.4 of Billion rounds
            // to 0 and moves on to the TenThousand test.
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

            // The digit adjustment runs with the same average for every unit outcome.
            AdjustSecurityPriceDigit(avg_value, unit);

            return unit;
        }
    }
}
