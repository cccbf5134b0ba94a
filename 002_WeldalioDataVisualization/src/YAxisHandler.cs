/*
 * Base y-axis handler. It keeps a left NumericAxis (axis_y) and a right one (axis_ya), splits the
 * plot height into grid ratios, and formats labels for both sides. GetHorizontalParameter must run
 * before GetAxisPlotParameter, because it fills YLineRatioList, which label placement, unit choice
 * and colours all read. The digit format _digit is shared mutable state: GetYValueUnit and
 * AdjustSecurityPriceDigit change it through SetDigit, and every later GetYAxisDisplayValue call
 * formats with it. Ratios run from 0 at the bottom to 1 at the top and map to pixels as height ×
 * (1 − ratio) + top.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    public class YAxisHandler
    {
        #region

        /// <summary>
        /// Left-axis scale, and the fallback for GetYaAxis while axis_ya has no ranges.
        /// </summary>
        protected NumericAxis axis_y = new NumericAxis();
        /// <summary>
        /// Right-axis scale; its values also decide the default label colours in GetYRatioColor.
        /// </summary>
        protected NumericAxis axis_ya = new NumericAxis();

        /// <summary>
        /// Target pixel spacing between grid lines, used by GetYRatio.
        /// </summary>
        protected int interval { get; set; } = 30;

        protected List<LineParameter> YGridLineParameter = new List<LineParameter>();
        protected LineParameter _gridLineParam = new LineParameter();
        /// <summary>
        /// One entry per grid line, holding its cumulative ratio and label brush, in ascending
        /// ratio order; ClearAxis empties it.
        /// </summary>
        protected List<YAxisParameter> YLineRatioList = new List<YAxisParameter>();

        /// <summary>
        /// Format string used by GetYAxisDisplayValue; SetDigit changes it, including during unit
        /// calculation.
        /// </summary>
        private string _digit = "F2";
        private int _digitNumber = 2;
        private YAxisValueType yLeftAxisType = YAxisValueType.Chinese;
        private YAxisValueType yRightAxisType =  YAxisValueType.Chinese;
        /// <summary>
        /// Setting it also writes axis_y.axisYType, keeping the axis and its labels on the same
        /// value type.
        /// </summary>
        public YAxisValueType YLeftAxisType
        {
            get => yLeftAxisType;
            set
            {
                yLeftAxisType = value;
                axis_y.axisYType = value;
            }
        }

        /// <summary>
        /// Setting it also writes axis_ya.axisYType.
        /// </summary>
        public YAxisValueType YRightAxisType
        {
            get => yRightAxisType;
            set
            {
                yRightAxisType = value;
                axis_ya.axisYType = value;
            }
        }

        #endregion

        #region GetDigit

        /// <summary>
        /// Stores the format and parses the digit count after a leading "F": "F3" gives 3. A format
        /// without "F" keeps the count at 2, and an unparsable suffix leaves 0, because TryParse
        /// writes 0 when it fails.
        /// </summary>
        public void SetDigit(string digit)
        {
            _digit = digit;

            _digitNumber = 2;
            if (digit.StartsWith("F"))
            {
                Int32.TryParse(digit.Substring(1), out _digitNumber);
            }
        }

        public string GetDigit()
        {
            return _digit;
        }

        public int GetDigitNumber()
        {
            return _digitNumber;
        }

        #endregion

        #region GetYRange and GetYaRange
        /// <summary>
        /// The zero assignments satisfy the out rules; the actual values and result come from
        /// axis_y.GetRange.
        /// </summary>
        public bool GetYSingleRange(out double low, out double high)
        {
            low = 0;
            high = 0;
            return axis_y.GetRange(out low, out high);
        }

        /// <summary>
        /// Raised only by SetYSingleRange, and only when axis_y reports that its range changed.
        /// </summary>
        public event Action RangeChanged;

        #endregion

        #region draw graph axis
        public IPlotArea PlotAreaData { get; set; }

        /// <summary>
        /// 绘制y轴横线梯子线
        /// </summary>
        public virtual List<LineParameter> GetHorizontalParameter()
        {
            // Each entry from GetYRatio is a share that is summed into a position; shares of 0.25
            // give lines at 0.25, 0.5, 0.75 and 1.0.
            YGridLineParameter.Clear();
            YLineRatioList.Clear();
            List<double> yRatio_list = GetYRatio();
            double yRatio = 0;

            Pen guide_pen = ChartHelpers.NormalPen;
            foreach (var ratio in yRatio_list)
            {
                yRatio += ratio;
                var points = GetPointsByRatio(yRatio);
                YGridLineParameter.Add(new LineParameter(guide_pen, points.Item1, points.Item2, false));
                YLineRatioList.Add(new YAxisParameter() { YRatioColor = GetYRatioColor(yRatio), YRatioValue = yRatio});
            }
            return YGridLineParameter;
        }

        /// <summary>
        /// Uses the right-axis value at that ratio, with 0 passed as the base, to choose the
        /// unchanged, rise or fall brush.
        /// </summary>
        public virtual Brush GetYRatioColor(double sumY)
        {
            double yValue = axis_ya.ConvertRatioToValue(sumY);
            return YAxisColorScheme.GetComparedWithBaseBrush(0, yValue,
                Theme.Brushes[BrushKeys.DataUnchanged], Theme.Brushes[BrushKeys.DataRise], Theme.Brushes[BrushKeys.DataFall]);
        }

        #region 历史K线和指数，显示万或者亿，需要统一
        //算出y轴的单位（100，万，亿，万亿）
        /// <summary>
        /// 获取y轴的初始值单位
        /// </summary>
        /// <param name="axisPosition"></param>
        /// <returns></returns>
        public virtual double GetYValueUnit(AxisPosition axisPosition)
        {
            // Picks the unit from the top grid line's value on the chosen side. Because it tests
            // Math.Round(value / unit) > 1, a value must reach 1.5 units to switch: 1.4 units
            // rounds to 1 and keeps the smaller unit. An empty YLineRatioList gives 1.
            double yValueUnit = 1;
            YAxisParameter rangValue = YLineRatioList.LastOrDefault();
            if (rangValue == null)
            {
                return yValueUnit;
            }

            double yValue = 0;
            if (axisPosition == AxisPosition.Left)
            {
                yValue = GetYAxis().ConvertRatioToValue(rangValue.YRatioValue);
            }
            else if (axisPosition == AxisPosition.Right)
            {
                yValue = GetYaAxis().ConvertRatioToValue(rangValue.YRatioValue);
            }

            if (Math.Round(yValue / 1e12, 0) > 1)
            {
                yValueUnit = 1e12;//万亿

                // Each large unit resets the format to F2 before AdjustSecurityPriceDigit may
                // narrow it.
                this.SetDigit("F2");
            }
            else if (Math.Round(yValue / ChartHelpers.Billion, 0) > 1)
            {
                yValueUnit = ChartHelpers.Billion;//亿

                this.SetDigit("F2");
            }
            else if (Math.Round(yValue / ChartHelpers.TenThousand, 0) > 1)
            {
                GetYAxisDisplayValue(yValue, ChartHelpers.TenThousand, YLeftAxisType);
                yValueUnit = ChartHelpers.TenThousand;//万

                this.SetDigit("F2");
            }

            // Runs for every unit choice, including 1, and may lower _digit so that the top value
            // fits LeftAxisWidth.
            AdjustSecurityPriceDigit(yValue, yValueUnit);
            return yValueUnit;
        }

       
        //精度设置
        internal string AdjustSecurityPriceDigit(double value, double yValueUnit)
        {
            // Returns empty for NaN and for the double extremes. Otherwise the formatted value is
            // measured against LeftAxisWidth.
            if (double.IsNaN(value) || value == double.MaxValue || value == double.MinValue)
            {
                return string.Empty;
            }

            var display_text = GetYAxisDisplayValue(value, yValueUnit, YLeftAxisType);
            var ftext = ChartHelpers.GetFormattedText(display_text, Theme.Brushes[BrushKeys.DataUnchanged], ChartHelpers.LabelFontSize);

            int digit = 0;
            // Reads the count back from _digit. A format not shaped like "F<n>" leaves digit at 0,
            // which ends the loop on its first pass.
            var digit_values = GetDigit().Split('F');
            if (digit_values.Length == 2)
            {
                int.TryParse(digit_values[1], out digit);
            }

            if (digit == -1)
            {
                return string.Empty;
            }
            

            // Lowers the decimals one at a time while the text is too wide. If F2 is too wide and
            // F1 still is, the loop stops at digit 0 and keeps the F1 text. On a mini axis it
            // stops at once and keeps the original text.
            while (ftext.Width > PlotAreaData.LeftAxisWidth)
            {
                digit -= 1;

                if(digit <= 0 || isMiniAxis)
                {
                    break;
                }

                SetDigit("F" + digit.ToString());

                display_text = GetYAxisDisplayValue(value, yValueUnit, YLeftAxisType);
                ftext = ChartHelpers.GetFormattedText(display_text, Theme.Brushes[BrushKeys.DataUnchanged], ChartHelpers.LabelFontSize);
            }

            return display_text;
        }
        #endregion

        /// <summary>
        /// 获取y轴要画的文字点坐标表
        /// </summary>
        /// <returns></returns>
        public virtual FormattedTextDataSet GetAxisPlotParameter(AxisPosition axis_Position, bool isOverflow = false)
        {
            // Builds one label per entry in YLineRatioList, and returns an empty set until grid
            // lines exist.
            if (YGridLineParameter.Count == 0)
            {
                return new FormattedTextDataSet();
            }

            FormattedTextDataSet return_value = new FormattedTextDataSet();
            double plotarea_height = PlotAreaData.PlotAreaHeight;

            var plot_area = PlotAreaData.GetPlotArea();
            double plot_area_left = plot_area.Left;
            double plot_area_right = plot_area.Right + PlotAreaData.RightTagWidth;
            double plot_area_top = plot_area.Top;

            // RatioOnBase is used only for positions other than Left and Right.
            YAxisValueType yAxisType = YAxisValueType.RatioOnBase;
            if (axis_Position == AxisPosition.Left)
            {
                yAxisType = YLeftAxisType;
            }
            else if (axis_Position == AxisPosition.Right)
            {
                yAxisType = YRightAxisType;
            }

            // Computed once before the loop; it may change _digit, which then applies to every
            // label below.
            double yValueUnit = GetYValueUnit(axis_Position);

            for (int i = 0; i < YLineRatioList.Count; i++)
            {
                Point yAxisPoint = new Point();
                YAxisParameter yRatio = YLineRatioList[i];
                double value;
                if (axis_Position == AxisPosition.Left)
                {
                    yAxisPoint.X = plot_area_left - 4;
                    value = GetYAxis().ConvertRatioToValue(yRatio.YRatioValue);
                }
                else
                {
                    // Right labels start 7 pixels past the right tag area; left labels are
                    // anchored 4 pixels before the plot edge.
                    yAxisPoint.X = plot_area_right + 7;
                    value = GetYaAxis().ConvertRatioToValue(yRatio.YRatioValue);
                }
                yAxisPoint.Y = plotarea_height * (1 - yRatio.YRatioValue) + plot_area_top;

                string display_text = GetDisplayValueByType(i, yValueUnit, value, yAxisType);
                var f_text = ChartHelpers.GetFormattedText(display_text, yRatio.YRatioColor, ChartHelpers.LabelFontSize);

                double draw_y = yAxisPoint.Y - f_text.Height / 2;
                // Unless isOverflow is set, the bottom label is lifted fully above its line and
                // the top label sits below its line, keeping both inside the plot; all others are
                // centred. For text 14 high on a line at y 200, these give 186, 200 and 193.
                if (!isOverflow)
                {
                    if (yRatio == YLineRatioList[0])
                    {
                        draw_y = yAxisPoint.Y - f_text.Height;
                    }
                    else if (yRatio == YLineRatioList[YLineRatioList.Count - 1])
                    {
                        draw_y = yAxisPoint.Y ;
                    }
                }
                else
                {
                    draw_y = yAxisPoint.Y - f_text.Height / 2;
                }
                Point draw_point = new Point(0, draw_y);

                // On a mini axis, left labels start 3 pixels inside the plot and right labels end
                // 9 pixels before yAxisPoint.X.
                draw_point.X = axis_Position == AxisPosition.Left ?
                (isMiniAxis ?
                plot_area_left + 3 : yAxisPoint.X - f_text.Width) :
                (isMiniAxis ? yAxisPoint.X - f_text.Width - 9 : yAxisPoint.X);
                
                FormattedTextPoint formattedTextPoint = new FormattedTextPoint()
                {
                    drawPoint = draw_point,
                    formattedText = f_text,
                };
                return_value.points.Add(formattedTextPoint);
            }
            
            return return_value;
        }

        /// <summary>
        /// Overridable hook; the base passes straight through to GetDisplayValue.
        /// </summary>
        public virtual string GetDisplayValueByType(int index, double yValueUnit, double value, YAxisValueType yAxisValueType)
        {
            return GetDisplayValue(index, yValueUnit, value, yAxisValueType);
        }
        /// <summary>
        /// True only when LeftAxisWidth exactly equals MiniLeftAxisWidth; PlotAreaData must be set.
        /// </summary>
        internal bool isMiniAxis => PlotAreaData.LeftAxisWidth == ChartHelpers.MiniLeftAxisWidth;
        /// <summary>
        /// For index 0 with the Chinese type, an exact 1e12, Billion or TenThousand unit shows its
        /// unit header instead of a number. Every other label is the formatted value.
        /// </summary>
        public virtual string GetDisplayValue(int index, double yValueUnit, double value, YAxisValueType yAxisValueType)
        {
            string return_value;
            if (index == 0 && yAxisValueType == YAxisValueType.Chinese)
            {
                return_value = GetChineseUnitHeader(yValueUnit);
                if (String.IsNullOrEmpty(return_value))
                {
                    return_value = GetYAxisDisplayValue(value, yValueUnit, yAxisValueType);
                }
            }
            else
            {
                return_value = GetYAxisDisplayValue(value, yValueUnit, yAxisValueType);
            }

            return return_value;
        }

        /// <summary>
        /// Index 0 gets a header: "%" for Quantity. For Chinese or RatioOnBase it gets 万亿 when the
        /// unit rounds to at least 1e12, else the rounded header, else the formatted value. Other
        /// indexes and types always show the formatted value.
        /// </summary>
        public string GetNewDisplayValue(int index, double yValueUnit, double value, YAxisValueType yAxisValueType)
        {
            string return_value;
            if (index == 0 && yAxisValueType == YAxisValueType.Quantity)
            {
                return_value = "%";
            }
            else
            {
                if (index == 0)
                {
                    if (yAxisValueType == YAxisValueType.Chinese || yAxisValueType == YAxisValueType.RatioOnBase)
                    {
                        if (Math.Round(yValueUnit / 1e12, 0) >= 1)
                        {
                            return_value = "万亿";
                            return return_value;
                        }

                        return_value = GetRoundedChineseUnitHeader(yValueUnit);
                        if (!String.IsNullOrEmpty(return_value))
                        {
                            return return_value;
                        }
                        return_value = GetYAxisDisplayValue(value, yValueUnit, yAxisValueType);
                        return return_value;
                    }
                }
                return_value = GetYAxisDisplayValue(value, yValueUnit, yAxisValueType);
            }

            return return_value;
        }

        /// <summary>
        /// Matches by exact equality; any other unit, including 1, gives empty so that callers fall
        /// back to the number.
        /// </summary>
        static string GetChineseUnitHeader(double yValueUnit)
        {
            if (yValueUnit == 1e12)
            {
                return "万亿";
            }
            else if (yValueUnit == ChartHelpers.Billion)
            {
                return "亿";
            }
            else if (yValueUnit == ChartHelpers.TenThousand)
            {
                return "万";
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses rounding, so a unit more than half of Billion gives 亿 and more than half of
        /// TenThousand gives 万.
        /// </summary>
        static string GetRoundedChineseUnitHeader(double yValueUnit)
        {
            if (Math.Round(yValueUnit / ChartHelpers.Billion, 0) >= 1)
            {
                return "亿";
            }
            else if (Math.Round(yValueUnit / ChartHelpers.TenThousand, 0) >= 1)
            {
                return "万";
            }
            return string.Empty;
        }

        //y轴分份份数计算
        protected virtual List<double> GetYRatio()
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return new List<double>();
            }
            // The division count is the even number floor(height / 2 / interval) × 2; height 200
            // with interval 30 gives floor(3.33) × 2 = 6. A mini axis always uses 2, and a count
            // below 1 on short plots is raised to 1.
            int yAverageCount = (int)Math.Floor(PlotAreaData.PlotAreaHeight / 2 / interval) * 2;
            if (PlotAreaData.LeftAxisWidth == ChartHelpers.MiniLeftAxisWidth)
            {
                yAverageCount = 2;
            }
            if (yAverageCount < 1)
            {
                yAverageCount = 1;
            }
            return ChartHelpers.average_layout(yAverageCount);
        }

        /// <summary>
        /// Horizontal line at the given ratio, from the plot's left edge across the plot and
        /// through the right tag area.
        /// </summary>
        protected Tuple<Point, Point> GetPointsByRatio(double ratio)
        {
            double width = PlotAreaData.PlotAreaWidth;
            double height = PlotAreaData.PlotAreaHeight;
            double x0 = 0;
            double y0 = height * (1 - ratio);
            double x1 = width + PlotAreaData.RightTagWidth;
            double y1 = y0;
            var p0 = OffsetPoint(new Point(x0, y0));
            var p1 = OffsetPoint(new Point(x1, y1));
            return Tuple.Create(p0, p1);
        }

        /// <summary>
        /// Converts plot-relative coordinates to canvas coordinates, reading the plot rectangle on
        /// every call.
        /// </summary>
        protected Point OffsetPoint(Point series_point)
        {
            var plot = PlotAreaData.GetPlotArea();
            series_point.Offset(plot.Left, plot.Top);
            return series_point;
        }
        #endregion

        #region clear YAxis
        /// <summary>
        /// Clears both axes' ranges, so GetYaAxis returns axis_y until axis_ya gets a range again.
        /// </summary>
        public void ClearAxis()
        {
            axis_y.ranges.Clear();
            axis_ya.ranges.Clear();
            YGridLineParameter.Clear();
            YLineRatioList.Clear();
        }
        #endregion

        #region GetAxis
        public NumericAxis GetYAxis()
        {
            return axis_y;
        }

        /// <summary>
        /// Falls back to axis_y when axis_ya has no ranges, so a chart with a single axis labels
        /// its right side with left values.
        /// </summary>
        public NumericAxis GetYaAxis()
        {
            if (axis_ya.ranges.Count == 0)
                return axis_y;
            return axis_ya;
        }

        #endregion

        #region GetDisplayValue
        /// <summary>
        /// RatioOnBase, the default, is not handled by the ref overload, so it is printed with
        /// _digit, after near-zero values have been snapped to 0.
        /// </summary>
        public virtual string GetYAxisDisplayValue(double value, double valueUnit, YAxisValueType yAxisValueDisplay = YAxisValueType.RatioOnBase)
        {
            string return_value = "";
            if (!GetYAxisDisplayValue(ref value, valueUnit, yAxisValueDisplay, ref return_value))
            {
                return (value / 1).ToString(_digit);
            }
            return return_value;
        }
        public bool GetYAxisDisplayValue(ref double value, double valueUnit, YAxisValueType yAxisValueDisplay, ref string returnValue)
        {
            // NaN produces an empty label and counts as handled.
            if (double.IsNaN(value))
            {
                returnValue = String.Empty;
                return true;
            }

            // Magnitudes within CompareOffset become exactly 0, so near-zero noise prints as zero;
            // the ref parameter passes this change back to the caller.
            if (Math.Abs(value) <= ChartHelpers.CompareOffset)
            {
                value = 0;
            }

            if (YAxisValueType.Percent == yAxisValueDisplay)
            {
                // Percent multiplies by 100 with a fixed F2 and ignores _digit and the unit:
                // 0.0523 becomes 5.23%.
                returnValue = (value / 1 * 100).ToString("F2") + "%";
                return true;
            }
            else if (YAxisValueType.Quantity == yAxisValueDisplay)
            {
                returnValue = value.ToString(_digit);
                return true;
            }
            else if (YAxisValueType.Logarithm == yAxisValueDisplay)
            {
                // Logarithm values are treated as base-10 exponents: 2 is shown as 100 in the
                // _digit format.
                returnValue = Math.Pow(10, value).ToString(_digit);
                return true;
            }
            else if (YAxisValueType.Chinese == yAxisValueDisplay)
            {
                // Chinese divides by the unit: 25000 with a unit of 10000 and F2 gives 2.50.
                returnValue = (value / valueUnit).ToString(_digit);
                return true;
            }
            return false;
        }
        #endregion

        #region  SetRange
        /// <summary>
        /// 设置y轴的范围 （极大值和极小值）
        /// </summary>
        /// <param name="low">极小值</param>
        /// <param name="high">极大值</param>
        public void SetYSingleRange(double low, double high)
        {
            // RangeChanged fires only when set_single_range reports a change.
            if (axis_y.set_single_range(low, high))
            {
                RangeChanged?.Invoke();
            }
        }

        /// <summary>
        /// Unlike SetYSingleRange, this never raises RangeChanged.
        /// </summary>
        public void SetYaSingleRange(double low, double high)
        {
            axis_ya.set_single_range(low, high);
        }
        #endregion

        #region SetBaseValue
        /// <summary>
        /// 设置基础值
        /// </summary>
        /// <param name="baseValue"></param>
        public void SetYBaseValue(double baseValue)
        {
            axis_y.baseValueForPercent = baseValue;
        }
        /// <summary>
        /// 设置基础值
        /// </summary>
        /// <param name="baseValue"></param>
        public void SetYaBaseValue(double baseValue)
        {
            axis_ya.baseValueForPercent = baseValue;
        }

        #endregion

        #region Value One one

        /// <summary>
        /// Converts mouseY to a ratio measured from the top, then GetValueByRatio flips it into the
        /// axis value.
        /// </summary>
        public double GetYValueByMouseY(double mouseY)
        {
            double ratio = GetRatioByMouseY(mouseY);
            return GetValueByRatio(ratio);
        }

        /// <summary>
        /// Returns false, leaving mouseY at 0, when the value lies outside axis_y's range.
        /// </summary>
        public bool GetMouseYbyYValue(double YValue, out double mouseY)
        {
            mouseY = 0;
            if (!GetYAxis().is_in_range(YValue)) return false;
            double ratio = GetRatioByValue(YValue);
            mouseY = GetMouseYByRatio(ratio);
            return true;
        }

        /// <summary>
        /// Returns the axis ratio, with 0 at the bottom, which is the form GetMouseYByRatio
        /// expects.
        /// </summary>
        public double GetRatioByValue(double value)
        {
            return GetYAxis().ConvertValueToRatio(value);
        }

        /// <summary>
        /// Expects a ratio measured from the top: 0.25 of the way down reads the axis value at
        /// ratio 0.75.
        /// </summary>
        public double GetValueByRatio(double ratio)
        {
            return GetYAxis().ConvertRatioToValue(1 - ratio);
        }

        /// <summary>
        /// Ratio 0.25 with height 400 and top 20 gives 0.75 × 400 + 20 = 320.
        /// </summary>
        public double GetMouseYByRatio(double ratio)
        {
            return (1 - ratio) * PlotAreaData.PlotAreaHeight + PlotAreaData.GetPlotArea().Top;
        }

        /// <summary>
        /// Ratio measured from the top of the plot and not clamped: points above or below the plot
        /// give values outside 0 to 1.
        /// </summary>
        public double GetRatioByMouseY(double mouseY)
        {
            double top = PlotAreaData.GetPlotArea().Top;
            double ratio = (mouseY - top) / PlotAreaData.PlotAreaHeight;
            return ratio;
        }

        #endregion
    }
}
