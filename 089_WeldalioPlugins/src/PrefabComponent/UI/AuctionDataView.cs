using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using OxyPlot;
using PrefabComponent.Business;
using Weldalio.UI;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The auction-data plug-in's content (its DataContext is an AuctionDataViewModel): the boards' titles
    /// along the top (a click picks the board) over the chart of the picked board in the theme's colours.
    /// </summary>
    public class AuctionDataView : UserControl
    {
        private readonly StackPanel _tabs = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly PlotModelView _plot = new PlotModelView();
        private AuctionDataViewModel _viewModel;

        public AuctionDataView()
        {
            var root = new DockPanel();
            DockPanel.SetDock(_tabs, Dock.Top);
            root.Children.Add(_tabs);
            root.Children.Add(_plot);
            Content = root;
            DataContextChanged += (sender, e) => Attach(e.NewValue as AuctionDataViewModel);
        }

        /// <summary>Takes the theme's colours (the plug-in calls it when the theme has changed while it was stopped).</summary>
        public void OnThemeChanged()
        {
            _viewModel?.BarChartViewModel.SetColors(Color(BrushKeys.Text), Color(BrushKeys.OtherBorder), Color(BrushKeys.TextHighlight),
                Color(BrushKeys.DataRise), Color(BrushKeys.DataFall));
            BuildTabs();
        }

        private void Attach(AuctionDataViewModel viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.BarChartViewModel.Changed -= OnChartChanged;
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            _viewModel = viewModel;
            _plot.Model = viewModel?.BarChartViewModel.PlotModel;
            if (viewModel != null)
            {
                viewModel.BarChartViewModel.Changed += OnChartChanged;
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
                OnThemeChanged();
            }
        }

        private void OnChartChanged(object sender, System.EventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(_plot.InvalidateVisual));
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AuctionDataViewModel.Tabs) || e.PropertyName == nameof(AuctionDataViewModel.SelectedIndex))
            {
                Dispatcher.BeginInvoke(new System.Action(BuildTabs));
            }
        }

        private void BuildTabs()
        {
            _tabs.Children.Clear();
            if (_viewModel == null)
            {
                return;
            }
            for (int i = 0; i < _viewModel.Tabs.Count; i++)
            {
                int index = i;
                var tab = new TextBlock
                {
                    Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(_viewModel.Tabs[i], false, false),
                    Margin = new Thickness(8, 4, 8, 4),
                    Foreground = Theme.ResourceBrush(index == _viewModel.SelectedIndex ? BrushKeys.TextHighlight : BrushKeys.Text),
                    Cursor = System.Windows.Input.Cursors.Hand,
                };
                tab.MouseLeftButtonUp += (sender, e) => _viewModel.SelectedIndex = index;
                _tabs.Children.Add(tab);
            }
        }

        private static OxyColor Color(string key)
        {
            var color = Theme.ResourceSolidColorBrush(key)?.Color ?? Colors.Gray;
            return OxyColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
