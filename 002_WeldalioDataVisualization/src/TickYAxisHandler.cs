/*
 * Produces the grid lines and coloured labels for the Y axis of a tick chart. Each label is
 * coloured by comparing its value with grid_base_line. GetHorizontalParameter and
 * GetTickMainHorizontalParameter each clear and refill YGridLineParameter and YLineRatioList. The
 * first stacks the step ratios from GetYRatio; the second uses fixed absolute ratios chosen by how
 * many values it receives. GetAxisPlotParameter then walks YLineRatioList and converts each ratio
 * through axis_y. It places one label centred vertically on each line, to the left of or beyond
 * the plot area.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    public class TickYAxisHandler : YAxisHandler
    {
        /// <summary>
        /// The reference value that label colours are compared against. It should be set before
        /// lines are built, because the colours are fixed at build time.
        /// </summary>
        public double grid_base_line;

        public override FormattedTextDataSet GetAxisPlotParameter(AxisPosition axis_Position, bool isOverflow = false)
        {
            // The guard checks YLineRatioList, the list this method iterates.
            if (YLineRatioList.Count == 0)
            {
                return new FormattedTextDataSet();
            }

            YAxisValueType yAxisValueDisplay = YAxisValueType.None;
            if (axis_Position == AxisPosition.Left)
            {
                yAxisValueDisplay = YLeftAxisType;
            }
            else if (AxisPosition.Right == axis_Position)
            {
                yAxisValueDisplay = YRightAxisType;
            }

            FormattedTextDataSet dataSet = new FormattedTextDataSet();
            Rect plotArea = PlotAreaData.GetPlotArea();

            var valueUnit = GetYValueUnit(axis_Position);
            for (int i = 0; i < YLineRatioList.Count; i++)
            {
                YAxisParameter yRatio = YLineRatioList[i];

                Point point = new Point();
                // Left labels anchor 4 px left of the plot area. Right labels anchor 5 px past the
                // right edge plus RightTagWidth.
                point.X = axis_Position == AxisPosition.Left ? plotArea.Left - 4 : plotArea.Right + PlotAreaData.RightTagWidth + 5;
                point.Y = plotArea.Height * (1 - yRatio.YRatioValue) + plotArea.Top;
                // Both sides convert through axis_y.
                double showValue = axis_y.ConvertRatioToValue(yRatio.YRatioValue);
                // Entries without a colour fall back to Gray8. The text comes from
                // GetDisplayValue.
                FormattedText formattedText = ChartHelpers.GetFormattedText(GetDisplayValue(i, valueUnit, showValue, yAxisValueDisplay), yRatio.YRatioColor ?? Theme.Brushes[BrushKeys.Gray8], ChartHelpers.LabelFontSize);
                Point drawPoint;
                if (axis_Position == AxisPosition.Left)
                {
                    // A left label is right-aligned to the anchor, a right label starts at it, and
                    // both are centred vertically on the line.
                    drawPoint = new Point(point.X - formattedText.Width, point.Y - formattedText.Height / 2);
                }
                else
                {
                    drawPoint = new Point(point.X, point.Y - formattedText.Height / 2);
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
        /// 获取所有与底线平行的线的坐标及文字
        /// </summary>
        /// <returns></returns>
        public override List<LineParameter> GetHorizontalParameter()
        {
            YGridLineParameter.Clear();
            YLineRatioList.Clear();
            var ylineRatioList = GetYRatio();
            double sum = 0;

            foreach (double ratio in ylineRatioList)
            {
                sum += ratio;
                var points = GetPointsByRatio(sum);
                LineParameter lineParameter = new LineParameter
                {
                    Point1 = points.Item1,
                    Point2 = points.Item2,
                    LinePen = ChartHelpers.NormalPen,
                };

                // Rounding to 4 decimals before comparing lets a value that float error has nudged
                // off the baseline still count as equal. With a baseline of 10, the value 10.00003
                // rounds to 10, so the label gets DataUnchanged.
                double showValue = Math.Round(axis_y.ConvertRatioToValue(sum), 4);

                YAxisParameter parameter = new YAxisParameter();
                // Values above grid_base_line get DataRise, values below get DataFall, and equal
                // or NaN values get DataUnchanged.
                parameter.YRatioColor = YAxisColorScheme.GetComparedWithBaseBrush(grid_base_line, showValue, Theme.Brushes[BrushKeys.DataUnchanged], Theme.Brushes[BrushKeys.DataRise], Theme.Brushes[BrushKeys.DataFall]);
                parameter.YRatioValue = sum;

                YGridLineParameter.Add(lineParameter);
                YLineRatioList.Add(parameter);
            }
            return YGridLineParameter;
        }

        /// <summary>
        /// Builds the main tick lines at fixed positions instead of at stacked steps. The lists it
        /// refills are the same ones GetAxisPlotParameter reads.
        /// </summary>
        public List<LineParameter> GetTickMainHorizontalParameter(List<double> valueList)
        {
            YGridLineParameter.Clear();
            YLineRatioList.Clear();

            var ylineRatioList = GetYTickMainRatio(valueList);
            double sum = 0;

            foreach (double ratio in ylineRatioList)
            {
                // The ratios here are already absolute positions, so they are assigned rather than
                // added.
                sum = ratio;
                var points = GetPointsByRatio(sum);
                LineParameter lineParameter = new LineParameter
                {
                    Point1 = points.Item1,
                    Point2 = points.Item2,
                    LinePen = ChartHelpers.NormalPen,
                };

                double showValue = Math.Round(axis_y.ConvertRatioToValue(sum), 4);

                YAxisParameter parameter = new YAxisParameter();
                parameter.YRatioColor = YAxisColorScheme.GetComparedWithBaseBrush(grid_base_line, showValue, Theme.Brushes[BrushKeys.DataUnchanged], Theme.Brushes[BrushKeys.DataRise], Theme.Brushes[BrushKeys.DataFall]);
                parameter.YRatioValue = sum;

                YGridLineParameter.Add(lineParameter);
                YLineRatioList.Add(parameter);
            }
            return YGridLineParameter;
        }

        private List<double> GetYTickMainRatio(List<double> valueList)
        {
            // Only the count of valueList is read. Two or fewer values (an empty list included)
            // give the bottom and top lines, three add the middle, and four or more give lines at
            // thirds.
            if (valueList.Count <= 2)
            {
                return new List<double> { 0, 1 };
            }
            else if (valueList.Count == 3)
            {
                return new List<double> { 0, 0.5, 1 };
            }
            else
            {
                return new List<double>() { 0, 0.333333, 0.666666, 1 };
            }
        }
    }

}
