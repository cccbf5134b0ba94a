/*
 * Hosts the stock selector view in the multi-tab plugin base, with a StockSelectorViewModel as its
 * data context. When the view model reports a newly focused security, the plugin stores it in a
 * shared SDK field and broadcasts it to all plugins. Starting and stopping the data feed go
 * straight to the view model, and a market change restarts the feed only for a matching two-letter
 * market.
 */
using Weldalio.Plugin.Interface;
using PrefabComponent.Base;
using PrefabComponent.Plugin.Interface;
using PrefabComponent.UI;
using System.Windows.Controls;

namespace Weldalio.Plugins {
    public class StockSelectorMTPlugin : MTPluginBase<StockSelectorMTOptions, StockSelectorMTGeneralSettings, StockSelectorMTSecureSettings> {
        public override bool isLogicSealMember { get; set; } = true;

        readonly StockSelectorViewModel _StockSelectorViewModel;
        public StockSelectorMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid) {
            // The view model reads the general settings, which must already exist, and its focus
            // callback is wired before the view is attached.
            _StockSelectorViewModel = new StockSelectorViewModel(MTOptions.GeneralSettings) {
                OnFocusSecurityChanged = OnSecurityChanged
            };
            MTPluginContent = new StockSelectorView();
            DataContext = _StockSelectorViewModel;
        }

        protected override void InitTitleBar() {
            MTPluginTitleBar = new PluginTitleCommonBar();
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        /// <summary>
        /// 用于查询的字符串
        /// </summary>
        public string QueryText {
            get => _StockSelectorViewModel.QueryText;
            // The query is started without being awaited, so the setter returns before the search
            // finishes and the getter may still show the old text.
            set => _StockSelectorViewModel.SetQueryAsync(value, false);
        }

        private void OnSecurityChanged(Weldalio.Core.Security security) {
            // The security is stored in the shared SDK field before the broadcast, so receivers
            // that read that field see the new value.
            Weldalio.Sdk.Helpers._Security = security;
            //发送消息
            PluginsManagerCenter.CastToAllBusinesses(new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
            {
                CastSecurity = security
            });
        }

        /// <summary>
        /// 中英文多语言
        /// </summary>
        public void OnLanguageChanged()
        {
            // Does nothing until all three menu items exist.
            if (_popMenuItem == null || _deleteMenuItem == null || _groupSettingMenuItem == null) return;
            _popMenuItem.Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(Director.Environment["PluginPopup"] + " " + Director.FriendlyName);
            _deleteMenuItem.Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(Director.Environment["PluginRemove"] + " " + Director.FriendlyName);
            _groupSettingMenuItem.Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(Director.Environment["PluginGroupset"]);
        }

        public override void MarketChanged(string market) {
            // Market codes of any length other than two are ignored.
            if (market.Length != 2)
                return;
            // Restarts only when the code appears at index 1 of sh_index's market text; for text
            // "ABCD", "BC" gives 1 and restarts, while "AB" gives 0 and does not.
            if (Weldalio.Sdk.releated_securites.sh_index.Market.ToString().IndexOf(market) == 1) {
                RestartDataFeed();
            }
        }

        public override void StartDataFeed() {
            _StockSelectorViewModel.Start();
        }

        public override void StopDataFeed() {
            _StockSelectorViewModel.Stop();
        }

        /// <summary>
        /// Left empty, so broadcasts from this plugin carry nothing extra here.
        /// </summary>
        public override void CastMessage(PluginMessageArgs args) {

        }

        /// <summary>
        /// Incoming messages are ignored.
        /// </summary>
        public override void ReceviceMessage(PluginMessageArgs args) {

        }
    }
}
