using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrefabComponent.UI;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.StockNameQuery;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins.Plugins.HkHot24HMTPlugin
{
    /// <summary>
    /// 港股24H热门 plug-in: the Hong Kong popularity list
    /// (HkHot24HViewModel), one row a stock (place, name, move in the list in the rise/fall colour); a click
    /// casts the stock to the plug-ins of its group.
    /// </summary>
    public class HkHot24HMTPlugin : MTPluginBase<HkHot24HMTOptions, HkHot24HMTGeneralSettings, HkHot24HMTSecureSettings>
    {
        private readonly HkHot24HViewModel _viewModel = new HkHot24HViewModel();
        private readonly StackPanel _rows = new StackPanel();

        public override bool isLogicSealMember { get; set; }

        public HkHot24HMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            MTPluginContent = new ScrollViewer { Content = _rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            DataContext = _viewModel;
            _viewModel.Rows.CollectionChanged += OnRowsChanged;
        }

        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleCommonBar();
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        private void OnRowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _rows.Children.Clear();
                return;
            }
            foreach (HkHotRow row in e.NewItems ?? new HkHotRow[0])
            {
                var name = StockNameCache.instance.GetStockNameByType(row.Security, StockNameType.SecurityName);
                var text = new TextBlock
                {
                    Margin = new Thickness(8, 2, 8, 2),
                    Text = string.Format("{0}  {1}  {2}", row.Rank, string.IsNullOrEmpty(name) ? row.Security.Code.ToString() : name, row.ChangeText),
                    Cursor = Cursors.Hand,
                };
                text.SetForegroundKey(row.Direction > 0 ? BrushKeys.DataRise : row.Direction < 0 ? BrushKeys.DataFall : BrushKeys.DataUnchanged);
                text.MouseLeftButtonUp += (s, args) => CastMessage(new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack) { CastSecurity = row.Security });
                _rows.Children.Add(text);
            }
        }

        public override void CastMessage(PluginMessageArgs args)
        {
            if (args is PluginSecurityArgs)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
        }

        /// <summary>The list is the Hong Kong market's whatever security is cast, so a received cast leaves it as it is.</summary>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // Nothing to take from a cast: the list does not follow a security.
        }

        /// <summary>A market change asks the list again at once.</summary>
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
