using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using OxyPlot;
using PrefabComponent.UI;
using PrefabComponent.ViewModel;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Shows the chart (BarChartViewModel) of its DataContext's BarChartViewModel property (or the property named) in the theme's
    /// colours, drawing again whenever the chart changes. The colours are taken when it is loaded and on
    /// ApplyTheme.
    /// </summary>
    public class SimpleBarChartVisual : UserControl
    {
        public static readonly DependencyProperty ChartProperty = DependencyProperty.Register(nameof(Chart), typeof(BarChartViewModel),
            typeof(SimpleBarChartVisual), new PropertyMetadata(null, (d, e) => ((SimpleBarChartVisual)d).OnChartChanged((BarChartViewModel)e.OldValue)));

        private readonly PlotModelView _plot = new PlotModelView();

        public SimpleBarChartVisual() : this("BarChartViewModel")
        {
        }

        public SimpleBarChartVisual(string chartPath)
        {
            Content = _plot;
            SetBinding(ChartProperty, new Binding(chartPath));
            Loaded += (sender, e) => ApplyTheme();
        }

        public BarChartViewModel Chart
        {
            get => (BarChartViewModel)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }

        /// <summary>Texts, axes and grid, the line, rising and falling bars in the current theme's colours.</summary>
        public void ApplyTheme()
        {
            Chart?.SetColors(Color(BrushKeys.Text), Color(BrushKeys.OtherBorder), Color(BrushKeys.TextHighlight),
                Color(BrushKeys.DataRise), Color(BrushKeys.DataFall));
        }

        private void OnChartChanged(BarChartViewModel old)
        {
            if (old != null)
            {
                old.Changed -= OnChartDrawn;
            }
            _plot.Model = Chart?.PlotModel;
            if (Chart != null)
            {
                Chart.Changed += OnChartDrawn;
                ApplyTheme();
            }
        }

        private void OnChartDrawn(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(_plot.InvalidateVisual));
        }

        private static OxyColor Color(string key)
        {
            var color = Theme.ResourceSolidColorBrush(key)?.Color ?? Colors.Gray;
            return OxyColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
