using System;
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Weldalio.Plugins;

namespace PrefabComponent.ViewModel
{
    /// <summary>One line of a LineChartModel: its points are (label index, value).</summary>
    public class ChartLine
    {
        public string Tag { get; set; }
        public string Title { get; set; }
        /// <summary>Drawn in the rise colour, else in the fall colour.</summary>
        public bool Rising { get; set; }
        /// <summary>Drawn dashed (an earlier day's line beside today's).</summary>
        public bool Dashed { get; set; }
        public List<DataPoint> Points { get; } = new List<DataPoint>();
    }

    /// <summary>
    /// A ready-made component's chart of several tagged lines over category labels (times or days): the plot
    /// model the view draws and the component hands to the assistant, its label axis (XAxis) and its series.
    /// The view sets the theme's colours; Changed tells it to draw again.
    /// </summary>
    public class LineChartModel
    {
        private OxyColor _textColor = OxyColors.Gray;
        private OxyColor _axisColor = OxyColors.DimGray;
        private OxyColor _riseColor = OxyColors.Red;
        private OxyColor _fallColor = OxyColors.Green;
        private readonly HashSet<Series> _falling = new HashSet<Series>();

        public PlotModel PlotModel { get; } = new PlotModel();

        public CategoryAxis XAxis { get; private set; } = new WeldalioCategoryAxis { Position = AxisPosition.Bottom };

        public IEnumerable<Series> SeriesCollection => PlotModel.Series;

        public event EventHandler Changed;

        public void Show(IReadOnlyList<string> labels, IEnumerable<ChartLine> lines, string format)
        {
            PlotModel.Series.Clear();
            PlotModel.Axes.Clear();
            _falling.Clear();
            XAxis = new WeldalioCategoryAxis { Position = AxisPosition.Bottom };
            XAxis.Labels.AddRange(labels);
            PlotModel.Axes.Add(XAxis);
            PlotModel.Axes.Add(new WeldalioLinearAxis { Position = AxisPosition.Left, StringFormat = format });
            foreach (var line in lines)
            {
                var series = new WeldalioLineSeries { Title = line.Title, Tag = line.Tag, LineStyle = line.Dashed ? LineStyle.Dash : LineStyle.Solid };
                series.Points.AddRange(line.Points);
                PlotModel.Series.Add(series);
                if (!line.Rising)
                {
                    _falling.Add(series);
                }
            }
            ApplyColors();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The theme's colours: texts, axes and grid, rising and falling lines.</summary>
        public void SetColors(OxyColor text, OxyColor axis, OxyColor rise, OxyColor fall)
        {
            _textColor = text;
            _axisColor = axis;
            _riseColor = rise;
            _fallColor = fall;
            ApplyColors();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyColors()
        {
            BarChartViewModel.ApplyFrameColors(PlotModel, _textColor, _axisColor);
            foreach (var series in PlotModel.Series)
            {
                if (series is LineSeries line)
                {
                    line.Color = _falling.Contains(series) ? _fallColor : _riseColor;
                }
            }
        }
    }
}
