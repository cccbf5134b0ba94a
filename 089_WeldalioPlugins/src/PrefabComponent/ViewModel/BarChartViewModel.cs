using System;
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Weldalio.Plugins;

namespace PrefabComponent.ViewModel
{
    /// <summary>
    /// The chart of a ready-made component: one series over category labels (times or names), shown
    /// as a line or as bars (vertical, the labels along the bottom). Its plot model is what the view
    /// draws and what the component hands to the assistant (BuildResultTool). The view sets the theme's
    /// colours; Changed tells it to draw again.
    /// </summary>
    public class BarChartViewModel
    {
        private const string CategoryAxisKey = "Category";
        private const string ValueAxisKey = "Value";

        private OxyColor _textColor = OxyColors.Gray;
        private OxyColor _axisColor = OxyColors.DimGray;
        private OxyColor _lineColor = OxyColors.Gold;
        private OxyColor _riseColor = OxyColors.Red;
        private OxyColor _fallColor = OxyColors.Green;
        private IReadOnlyList<bool> _fallingBars;

        public PlotModel PlotModel { get; } = new PlotModel();

        public event EventHandler Changed;

        /// <summary>Shows the values as a line, the value axis labelled in the given format.</summary>
        public void ShowLine(string title, IReadOnlyList<string> labels, IReadOnlyList<double> values, string format)
        {
            var series = new WeldalioLineSeries { Title = title, XAxisKey = CategoryAxisKey, YAxisKey = ValueAxisKey };
            for (int i = 0; i < values.Count; i++)
            {
                series.Points.Add(new DataPoint(i, values[i]));
            }
            Show(labels, series, format);
        }

        /// <summary>
        /// Shows the values as bars: positive ones in the rise colour, negative ones in the fall colour; or, where
        /// fallingBars is given, each bar in the fall colour where it says so and in the rise colour elsewhere.
        /// </summary>
        public void ShowBars(string title, IReadOnlyList<string> labels, IReadOnlyList<double> values, string format, IReadOnlyList<bool> fallingBars = null)
        {
            _fallingBars = fallingBars;
            var series = new WeldalioBarSeries { Title = title, XAxisKey = ValueAxisKey, YAxisKey = CategoryAxisKey };
            foreach (var value in values)
            {
                series.Items.Add(new BarItem(value));
            }
            Show(labels, series, format);
        }

        /// <summary>The theme's colours: texts, axes and grid, the line, rising and falling bars.</summary>
        public void SetColors(OxyColor text, OxyColor axis, OxyColor line, OxyColor rise, OxyColor fall)
        {
            _textColor = text;
            _axisColor = axis;
            _lineColor = line;
            _riseColor = rise;
            _fallColor = fall;
            ApplyColors();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void Show(IReadOnlyList<string> labels, Series series, string format)
        {
            PlotModel.Series.Clear();
            PlotModel.Axes.Clear();
            var categoryAxis = new WeldalioCategoryAxis { Key = CategoryAxisKey, Position = AxisPosition.Bottom };
            categoryAxis.Labels.AddRange(labels);
            PlotModel.Axes.Add(categoryAxis);
            PlotModel.Axes.Add(new WeldalioLinearAxis { Key = ValueAxisKey, Position = AxisPosition.Left, StringFormat = format });
            PlotModel.Series.Add(series);
            ApplyColors();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The plot's texts, border, axes and grid in the theme's text and axis colours (the bar and line charts' frame).</summary>
        internal static void ApplyFrameColors(PlotModel plotModel, OxyColor text, OxyColor axisColor)
        {
            plotModel.TextColor = text;
            plotModel.PlotAreaBorderColor = axisColor;
            foreach (var axis in plotModel.Axes)
            {
                axis.TextColor = text;
                axis.TicklineColor = axisColor;
                axis.AxislineColor = axisColor;
                axis.MajorGridlineColor = axisColor;
            }
        }

        private void ApplyColors()
        {
            ApplyFrameColors(PlotModel, _textColor, _axisColor);
            foreach (var series in PlotModel.Series)
            {
                if (series is LineSeries line)
                {
                    line.Color = _lineColor;
                }
                else if (series is BarSeries bars)
                {
                    bars.FillColor = _riseColor;
                    bars.NegativeFillColor = _fallColor;
                    for (int i = 0; _fallingBars != null && i < bars.Items.Count && i < _fallingBars.Count; i++)
                    {
                        bars.Items[i].Color = _fallingBars[i] ? _fallColor : _riseColor;
                    }
                }
            }
        }
    }
}
