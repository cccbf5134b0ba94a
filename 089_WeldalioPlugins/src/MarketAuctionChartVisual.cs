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
    /// Shows the line chart (LineChartModel) of its DataContext's ChartModel property in the theme's colours,
    /// drawing again whenever the chart changes or the DataContext (today's or the history view model) is
    /// swapped. The colours are taken when it is loaded and when the chart is swapped.
    /// </summary>
    public class MarketAuctionChartVisual : UserControl
    {
        public static readonly DependencyProperty ChartProperty = DependencyProperty.Register(nameof(Chart), typeof(LineChartModel),
            typeof(MarketAuctionChartVisual), new PropertyMetadata(null, (d, e) => ((MarketAuctionChartVisual)d).OnChartChanged((LineChartModel)e.OldValue)));

        private readonly PlotModelView _plot = new PlotModelView();

        public MarketAuctionChartVisual()
        {
            Content = _plot;
            SetBinding(ChartProperty, new Binding("ChartModel"));
            Loaded += (sender, e) => ApplyTheme();
        }

        public LineChartModel Chart
        {
            get => (LineChartModel)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }

        public void ApplyTheme()
        {
            Chart?.SetColors(Color(BrushKeys.Text), Color(BrushKeys.OtherBorder), Color(BrushKeys.DataRise), Color(BrushKeys.DataFall));
        }

        private void OnChartChanged(LineChartModel old)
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
