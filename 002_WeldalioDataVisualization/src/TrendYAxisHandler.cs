/*
 * Builds the grid lines and labels of a trend chart's Y axis around grid_base_line, and rescales a
 * series so it overlays on that baseline. GetHorizontalParameter stacks the step ratios from
 * GetYRatio and rounds both the baseline and each line value to GetDigitNumber decimals. The line
 * equal to the baseline gets a bold pen. YAxisColorScheme colours the labels above and below it.
 * GetTransformPolyDataSet maps each point proportionally onto grid_base_line and lays the series
 * out along the given time scales.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core.Common;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    public class TrendYAxisHandler : YAxisHandler
    {
        public double grid_base_line;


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

            // Rounding both sides to the axis digits lets the equality test below succeed. With 2
            // digits, a baseline of 10.004 and a line value of 9.9996 both become 10.00, so that
            // line is bold and its label is Gray8.
            int index = GetDigitNumber();
            double baseLine = Math.Round(grid_base_line, index);

            foreach (double ratio in ylineRatioList)
            {
                var parameter = new YAxisParameter();
                sum += ratio;
                var points = GetPointsByRatio(sum);
                LineParameter lineParameter;
                if (isMiniAxis)
                {
                    lineParameter = new LineParameter(){
                        Point1 = new Point(points.Item1.X, points.Item1.Y),
                        Point2 = new Point(points.Item2.X, points.Item2.Y),
                    };
                }
                else
                {
                    lineParameter = new LineParameter
                    {
                        Point1 = points.Item1,
                        Point2 = points.Item2,

                    };
                }

                // Each line's value comes from its cumulative ratio through axis_y.
                double showValue = Math.Round(axis_y.ConvertRatioToValue(sum), index);
                lineParameter.LinePen = showValue == baseLine ? ChartHelpers.BoldPen : ChartHelpers.NormalPen;
                parameter.YRatioColor = YAxisColorScheme.GetComparedWithBaseBrush(baseLine, showValue, Theme.Brushes[BrushKeys.Gray8], Theme.Brushes[BrushKeys.DataRise], Theme.Brushes[BrushKeys.DataFall]);

                parameter.YRatioValue = sum;

                YGridLineParameter.Add(lineParameter);
                YLineRatioList.Add(parameter);
            }

            return YGridLineParameter;
        }


        public PolyLineDataSet GetTransformPolyDataSet(PolyLineDataSet dataSet, double currentOverlapBaseValue, List<DateTime> scales)
        {
            PolyLineDataSet transformDataSet = new PolyLineDataSet();

            double lastValue = double.NaN;  //记录上一价格（最近价格）
            bool isMiss = true;             //判断是否具有入参价格,若没有则不生成坐标

            // An input with no points yields an empty set.
            var lastPoint = dataSet.Points.LastOrDefault();
            if (lastPoint == null)
            {
                return new PolyLineDataSet();
            }
            DateTime lastDate = DateTime.Now;
            lastDate = lastPoint.DateTime;



            foreach (var dateTime in scales)
            {
                double value = double.NaN;
                // Matching needs an exact DateTime equality, and each scale scans the points from
                // the start.
                var item = dataSet.Points.FirstOrDefault(f => f.DateTime == dateTime);

                //如果时间相同
                if (null != item)
                {
                    // The value is rescaled so that currentOverlapBaseValue lands on
                    // grid_base_line. With a baseline of 100, an overlap base of 50 and a value of
                    // 55: 100 × 1.1 = 110.
                    value = grid_base_line * (item.Value / currentOverlapBaseValue);
                    lastValue = value;
                    isMiss = false;
                }
                else
                {
                    //数据截至时间大于等于刻度时，
                    //使用最近值，否则为NaN
                    if (dateTime <= lastDate)
                    {
                        // Scales with no point of their own carry the most recent value. Before
                        // the first match that value is still NaN, so leading gaps become NaN
                        // points.
                        value = lastValue;
                    }
                    else
                    {
                        // Scales after the series' last date are left out.
                        continue;
                    }
                }

                PolyLinePoint polyLinePoint = new PolyLinePoint(value, dateTime);
                transformDataSet.Points.Add(polyLinePoint);
            }

            // If no scale matched any point, an empty set is returned even when carried or NaN
            // points were collected.
            return isMiss ? new PolyLineDataSet() : transformDataSet;
        }
    }

    public class YAxisColorScheme
    {
        /// <summary>
        /// NaN on either side counts as equal. Otherwise the values are compared exactly, so
        /// callers round first when small differences should count as equal.
        /// </summary>
        public static Brush GetComparedWithBaseBrush(double baseValue, double inputValue, Brush equalBrush, Brush greatBrush, Brush lessBrush)
        {
            if (double.IsNaN(baseValue) || double.IsNaN(inputValue))
            {
                return equalBrush;
            }

            if (baseValue == inputValue)
            {
                return equalBrush;
            }
            else if (baseValue < inputValue)
            {
                return greatBrush;
            }
            else
            {
                return lessBrush;
            }
        }
    }

}
