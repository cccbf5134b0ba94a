using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.Plugin.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using PrefabComponent.UI;

namespace Weldalio.Plugins.Plugins.TradingStatusMTPlugin
{
    /// <summary>
    /// 港股交易状态 plug-in: the Hong Kong market's trading state
    /// (TradingStatusViewModel) in the plug-in frame; it follows no security, and its data feed is the view
    /// model's.
    /// </summary>
    public class TradingStatusMTPlugin : MTPluginBase<TradingStatusMTOptions, TradingStatusMTGeneralSettings, TradingStatusMTSecureSettings>
    {
        private readonly TradingStatusViewModel _viewModel = new TradingStatusViewModel();

        public override bool isLogicSealMember { get; set; }

        public TradingStatusMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            var panel = new StackPanel { Margin = new Thickness(12), VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(Line(nameof(TradingStatusViewModel.MarketName), BrushKeys.T2, 12));
            panel.Children.Add(Line(nameof(TradingStatusViewModel.Message), BrushKeys.T1, 20));
            panel.Children.Add(Line(nameof(TradingStatusViewModel.Period), BrushKeys.T2, 12));
            panel.Children.Add(Line(nameof(TradingStatusViewModel.Time), BrushKeys.T3, 12));
            MTPluginContent = panel;
            DataContext = _viewModel;
        }

        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleCommonBar();
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        private static TextBlock Line(string path, string brushKey, double fontSize)
        {
            var text = new TextBlock { FontSize = fontSize, Margin = new Thickness(0, 4, 0, 4), HorizontalAlignment = HorizontalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding(path));
            text.SetForegroundKey(brushKey);
            return text;
        }

        public override void CastMessage(PluginMessageArgs args)
        {
            PluginsManagerCenter.CastToAllBusinesses(args);
        }

        /// <summary>The board shows the Hong Kong market whatever security is cast, so a received cast leaves it as it is.</summary>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // Nothing to take from a cast: the state shown is the market's, not a security's.
        }

        /// <summary>A market change asks the state again at once.</summary>
        public override void MarketChanged(string market)
        {
            _ = _viewModel.RefreshAsync();
        }

        public override void StartDataFeed()
        {
            _viewModel.Start();
        }

        public override void StopDataFeed()
        {
            _viewModel.Stop();
        }
    }
}
