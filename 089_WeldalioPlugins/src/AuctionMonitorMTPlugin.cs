/*
 * Hosts an auction-monitor view inside the plugin frame. The constructor builds a view model from
 * the general settings and a grid-board identity, hooks the view model's callbacks back into this
 * class, and makes it the view's data context. Starting and stopping the data feed is handed
 * straight to the view model. When the quotation table's focused security changes, that security
 * is stored in the shared helper and broadcast to every plugin business. Block settings are edited
 * in a modal window; its close handler serializes the edited configuration back into the view
 * model and then clears the shared config list.
 */
using System;
using System.Collections.Generic;
using Weldalio.Plugin.Interface;
using System.Windows.Input;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Widgets;
using Weldalio.Core;
using Weldalio.DataModel;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;

using PrefabComponent.UI;

using PrefabComponent.Business;
using PrefabComponent.Plugin.Interface;

using Weldalio.Plugins.WatchAssist;
using Weldalio.UI.Controls;
using Weldalio.Core.DataModel;

namespace Weldalio.Plugins
{
    public class AuctionMonitorMTPlugin : MTPluginBase<AuctionMonitorMTOptions, AuctionMonitorMTGeneralSettings, AuctionMonitorMTSecureSettings>
    {
        private readonly AuctionMonitorViewModel _auctionMonitorViewModel;

        public AuctionMonitorMTPlugin(IPluginDirectorCommon pluginDirector,string pluginGuid = "")
            : base(pluginDirector, pluginGuid)
        {
            // The view model calls back into this plugin through delegates for the block-settings
            // window and for language changes. Both are assigned right after it is built, together
            // with the focus-change subscription.
            _auctionMonitorViewModel = new AuctionMonitorViewModel(MTOptions.GeneralSettings, WeldalioTableHelper.GetIndentity(GridBoardTypes.最简竞价));
            _auctionMonitorViewModel.OnShowBlockSettingWindow = ShowAuctionMonitorBlockEditWindow;
            _auctionMonitorViewModel.OnLanguageChanged = OnLanguageChanged;
            _auctionMonitorViewModel.QuotationTableViewModel.FocusSecurityChanged += OnSecurityChanged;
            this.MTPluginContent = new AuctionMonitorView();
            this.DataContext = _auctionMonitorViewModel;

            this.Loaded += OnLoaded;
        }

        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleCommonBar();
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }


        private void OnSecurityChanged(object sender, Core.Security security)
        {
            Sdk.Helpers._Security = security;
            // The process-wide current security is set before the cast. Plugins that receive the
            // PluginSecurityArgs, such as the block introduction and block-same plugins, read
            // CastSecurity from it in ReceviceMessage.
            PluginsManagerCenter.CastToAllBusinesses(new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack) { CastSecurity = security });
        }

        public void OnLanguageChanged()
        {
            // The three menu items are not created in this class and may still be null. If any one
            // of them is missing, no header is updated.
            if (this._popMenuItem == null || this._deleteMenuItem == null || this._groupSettingMenuItem == null) return;

            // Each header is built by joining an environment text with the director's friendly
            // name, and the result is passed through the current-language lookup.
            this._popMenuItem.Header = UI.Theme.Languages.GetCurrentLanguageText(this.Director.Environment["PluginPopup"] + " " + this.Director.FriendlyName, false, false);
            this._deleteMenuItem.Header = UI.Theme.Languages.GetCurrentLanguageText(this.Director.Environment["PluginRemove"] + " " + this.Director.FriendlyName, false, false);
            this._groupSettingMenuItem.Header = UI.Theme.Languages.GetCurrentLanguageText(this.Director.Environment["PluginGroupset"], false, false);
        }

 

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        public override bool isLogicSealMember { get; set; } = true;

        public override void MarketChanged(string market)
        {
            // A restart happens only for a two-character code whose first occurrence in the market
            // text of releated_securites.sh_index is at index 1. Any other code leaves the feed
            // running as it is.
            if (market.Length == 2 &&
                releated_securites.sh_index.Market.ToString().IndexOf(market) == 1)
            {
                this.RestartDataFeed();
            }
        }

        public override void StartDataFeed()
        {
            this._auctionMonitorViewModel.Start();
        }

        public override void StopDataFeed()
        {
            this._auctionMonitorViewModel.Stop();
        }

        public override void CastMessage(PluginMessageArgs args)
        {

        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {

        }

        private void ShowAuctionMonitorBlockEditWindow(string blockSetting)
        {
            // A null or empty setting is replaced by the serialized form of an empty
            // WatchAssistBlockConfig list, so the editor never receives null or an empty string.
            if (string.IsNullOrEmpty(blockSetting))
                blockSetting = JsonHelper.SerializeObjectByModel(new List<WatchAssistBlockConfig>());

            var _window = new WeldalioWindow(false, false);
            _window.Height = 400;
            _window.Width = 450;
            _window.Content = new WatchAssistPlateEdit(blockSetting);
            _window.Topmost = true;
            _window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _window.ResizeMode = ResizeMode.NoResize;
            _window.HideMaxAndMinBtn();
            _window.EnableEscapeQuit();
            // Both handlers are removed again in OnClosed, so the closed window keeps no
            // references to this plugin.
            _window.PreviewMouseDown += OnPreviewMouseDown;
            _window.Closed += OnClosed;
            _window.SetTitleContentByKey("Auction.Monitor.BlockEdit");
            // ShowDialog blocks this call until the window closes. By then OnClosed has already
            // pushed the edited configuration into the view model.
            _window.ShowDialog();
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is WeldalioWindow window)) return;

            if (!(window.Content is UIElement uiEle)) return;

            // A mouse press anywhere in the window moves keyboard focus to the editor content.
            uiEle.Focus();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            if (!(sender is WeldalioWindow window)) return;
            window.Closed -= OnClosed;
            window.PreviewMouseDown -= OnPreviewMouseDown;
            // WatchAssistPlateEdit.config is reached through the type, so it is shared by all
            // editor instances. It is serialized into the view model first and cleared afterwards,
            // so the next editor session starts only from the blockSetting it is given.
            _auctionMonitorViewModel.UpdateBlockConfig(JsonHelper.SerializeObjectByModel(WatchAssistPlateEdit.config));
            WatchAssistPlateEdit.config.Clear();
        }
    }
}
