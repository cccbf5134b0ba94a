using System.Windows;
using System.Windows.Controls;
using PrefabComponent.Business;
using Weldalio.Plugins;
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
        private readonly SimpleBarChartVisual _chart = new SimpleBarChartVisual();
        private AuctionDataViewModel _viewModel;

        public AuctionDataView()
        {
            var root = new DockPanel();
            DockPanel.SetDock(_tabs, Dock.Top);
            root.Children.Add(_tabs);
            root.Children.Add(_chart);
            Content = root;
            DataContextChanged += (sender, e) => Attach(e.NewValue as AuctionDataViewModel);
        }

        /// <summary>Takes the theme's colours (the plug-in calls it when the theme has changed while it was stopped).</summary>
        public void OnThemeChanged()
        {
            _chart.ApplyTheme();
            BuildTabs();
        }

        private void Attach(AuctionDataViewModel viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            _viewModel = viewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            BuildTabs();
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
                    Text = Theme.Languages.GetCurrentLanguageText(_viewModel.Tabs[i], false, false),
                    Margin = new Thickness(8, 4, 8, 4),
                    Foreground = Theme.ResourceBrush(index == _viewModel.SelectedIndex ? BrushKeys.TextHighlight : BrushKeys.Text),
                    Cursor = System.Windows.Input.Cursors.Hand,
                };
                tab.MouseLeftButtonUp += (sender, e) => _viewModel.SelectedIndex = index;
                _tabs.Children.Add(tab);
            }
        }
    }
}
