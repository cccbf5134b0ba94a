/*
 * Draws horizontal guide lines over a chart group's main chart: two dashed cost lines, one per
 * position side, plus any number of solid resting-order and stop lines, each spanning the main
 * chart's plot area at a given Y pixel. Callers supply that Y, which GetCurMouseYbyValue can
 * derive from an axis value. The canvas takes no mouse input, so the chart beneath still gets it.
 * When the canvas resizes it raises RelocatePositionRestingLine, so subscribers can compute line
 * positions again.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Keys = Weldalio.UI.BrushKeys;


namespace Weldalio.Widgets
{
    public class ChartQuamevikPosMask : Canvas
    {
        #region members 属性

        // 关联图表组
        private ChartGroupWidget _linkChartGroup;

        /// <summary>
        /// Long and short each get their own line, so both cost lines can be visible at once.
        /// </summary>
        private Line longPositionCostLine = MakeCostPosLine();
        private Line shortPositionCostLine = MakeCostPosLine();

        /// <summary>
        /// Tracks the lines this class added to Children, so the Clear methods remove only those
        /// and leave the cost lines in place.
        /// </summary>
        private List<Line> restingList = new List<Line>();
        private List<Line> stopList = new List<Line>();

        // 与最上面的指标栏高度一样
        public readonly double top_panel_height = 21;

        private static readonly double plot_width = ChartCanvas.default_plot_margin_x;

        #endregion

        #region events 事件

        public event Action RelocatePositionRestingLine; // 程序修改大小时引发

        #endregion


        #region methods 方法

        /// <summary>
        /// The cost lines are added once here and then only moved or hidden, never removed.
        /// </summary>
        public ChartQuamevikPosMask(ChartGroupWidget chartGroup)
        {
            _linkChartGroup = chartGroup;

            Children.Add(longPositionCostLine);
            Children.Add(shortPositionCostLine);

            Background = Brushes.Transparent;
            // With hit testing off, the transparent background does not capture clicks or hover
            // meant for the chart underneath.
            IsHitTestVisible = false;

            // Canvas的大小改变时, 持仓阻力线会一起变化
            SizeChanged += (sender, e) =>
            {
                RelocatePositionRestingLine?.Invoke();
            };
        }

        /// <summary>
        /// A dash array of { 3 } draws 3-unit dashes with 3-unit gaps. The line starts hidden until
        /// MoveCostPosLine shows it.
        /// </summary>
        private static Line MakeCostPosLine()
        {
            Line res = new Line();
            res.StrokeThickness = 1;
            res.StrokeDashArray = new DoubleCollection() { 3 };
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0096FF"));
            res.Stroke = brush;
            res.Visibility = Visibility.Hidden;
            return res;
        }

        /// <summary>
        /// Solid and visible from the start, with the same hex colour as the cost lines; stop lines
        /// are built with this too.
        /// </summary>
        private static Line MakeRestingLine()
        {
            Line res = new Line();
            res.StrokeThickness = 1;
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0096FF"));
            res.Stroke = brush;
            return res;
        }

        public void HideCostPosLine()
        {
            longPositionCostLine.Visibility = Visibility.Hidden;
            shortPositionCostLine.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Puts the chosen side's line at mouseY, from the plot area's left edge to its right edge,
        /// and shows it; the other side's line is untouched.
        /// </summary>
        public void MoveCostPosLine(double mouseY, bool longPosition)
        {
            // Assumes get_main_chart is a Chart; otherwise mainChart is null and the plot_area access
            // below throws.
            var mainChart = _linkChartGroup.get_main_chart as Chart;

            if (longPosition)
            {
                longPositionCostLine.X1 = mainChart.canvas.plot_area.Left;
                longPositionCostLine.Y1 = mouseY;
                longPositionCostLine.X2 = mainChart.canvas.plot_area.Right;
                longPositionCostLine.Y2 = mouseY;
                longPositionCostLine.Visibility = Visibility.Visible;
            }
            else
            {
                shortPositionCostLine.X1 = mainChart.canvas.plot_area.Left;
                shortPositionCostLine.Y1 = mouseY;
                shortPositionCostLine.X2 = mainChart.canvas.plot_area.Right;
                shortPositionCostLine.Y2 = mouseY;
                shortPositionCostLine.Visibility = Visibility.Visible;
            }
        }

        public void ClearRestingLine()
        {
            foreach (var line in restingList)
            {
                Children.Remove(line);
            }
            restingList.Clear();
        }

        /// <summary>
        /// Each call adds a new line, even for a Y that already has one, so callers clear first
        /// when redrawing the whole set.
        /// </summary>
        public void AddRestingLine(double mouseY)
        {
            var mainChart = _linkChartGroup.get_main_chart as Chart;

            var line = MakeRestingLine();
            Children.Add(line);
            line.X1 = mainChart.canvas.plot_area.Left;
            line.Y1 = mouseY;
            line.X2 = mainChart.canvas.plot_area.Right;
            line.Y2 = mouseY;

            restingList.Add(line);
        }

        public void ClearStopLine()
        {
            foreach (var line in stopList)
            {
                Children.Remove(line);
            }
            stopList.Clear();
        }

        /// <summary>
        /// Same as AddRestingLine, but the line is tracked in stopList so stops can be cleared
        /// separately from resting orders.
        /// </summary>
        public void AddStopLine(double mouseY)
        {
            var mainChart = _linkChartGroup.get_main_chart as Chart;

            var line = MakeRestingLine();
            Children.Add(line);
            line.X1 = mainChart.canvas.plot_area.Left;
            line.Y1 = mouseY;
            line.X2 = mainChart.canvas.plot_area.Right;
            line.Y2 = mouseY;

            stopList.Add(line);
        }

        // 逆向思维! 输入一个值, 输出对应的鼠标位置
        public double GetCurMouseYbyValue(ChartCanvas chart_Canvas, double value)
        {
            // 逆向思维! 输入一个值, 输出对应的鼠标位置
            double ret_curMouseY = -99;// 对应的鼠标高度&仓位阻力线的高度
            // Values outside the axis range return the -99 sentinel, so callers must check for it
            // before drawing.
            if (chart_Canvas.axis_y.is_in_range(value))// 在Y轴的合理高度范围内
            {
                var ratio_y = chart_Canvas.axis_y.value_to_ratio(value);
                // Ratio 1 maps to the plot area's top and 0 to its bottom. For example, ratio
                // 0.25, height 400, top 10 gives 0.75*400 + 10 + 21 - 1 = 330.
                ret_curMouseY = (1 - ratio_y) * chart_Canvas.plot_area.Height
                            + chart_Canvas.plot_area.TopLeft.Y + top_panel_height - 1;
            }

            return ret_curMouseY;
        }
        #endregion
    }
}
