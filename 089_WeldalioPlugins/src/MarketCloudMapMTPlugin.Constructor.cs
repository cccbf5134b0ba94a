using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The plug-in's constructor: the cloud map over its view model, the
    /// loading tip over the map until the first tree arrives, and the handlers the plug-in holds
    /// joined to the view model's events.
    /// </summary>
    public partial class MarketCloudMapMTPlugin
    {
        public MarketCloudMapMTPlugin(IPluginDirectorCommon director, string pluginGuid = "")
            : base(director, pluginGuid)
        {
            _viewModel = new MarketCloudMapViewModel();
            _control = new MarketCloudMap { DataContext = _viewModel };
            _control.GradientColorPalette.DataContext = _viewModel.ColorPaletteViewModel;
            _control.NestedTreeMapControl.DataContext = _viewModel.MultiLevelTreeMapViewModel;
            BindingOperations.SetBinding(_control.NestedTreeMapControl, NestedTreeMap.TreeMapNodeDataProperty,
                new Binding("DataModel.TreeData") { Source = _viewModel.MultiLevelTreeMapViewModel, Mode = BindingMode.OneWay });
            _control.cbShowAppIcon.SetBinding(ToggleButton.IsCheckedProperty,
                new Binding(nameof(MarketCloudMapViewModel.IsShowAppIcon)) { Source = _viewModel, Mode = BindingMode.TwoWay });

            _loadingTip = new Widgets.LoadingTip();
            _loadingGrid = new Grid();
            _loadingGrid.Children.Add(_control);
            _loadingGrid.Children.Add(_loadingTip);
            MTPluginContent = _loadingGrid;
            AddTitleBar();

            _viewModel.SelectedEventHandler += SelectedEventHandler;
            _viewModel.ClickEventHandler += ClickEventHandle;
            _viewModel.DoubleClickEventHandler += DoubleClickEventHandle;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            Loaded += MarketCloudMapMTPlugin_Loaded;
        }
    }
}
