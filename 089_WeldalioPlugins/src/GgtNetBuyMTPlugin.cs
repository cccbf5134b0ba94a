/*
 * Hosts the net-buy view in the MT plugin frame. The constructor creates one view model from the
 * plugin's general settings and makes it the DataContext of both the view and the plugin, so the
 * ViewModel property resolves to it. Starting and stopping the feed, as well as market changes,
 * are forwarded to that view model. Messages are ignored.
 */
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.UI;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Weldalio.Plugins
{
    public class GgtNetBuyMTPlugin : MTPluginBase<GgtNetBuyMTOptions, GgtNetBuyMTGeneralSettings, GgtNetBuyMTSecureSettings>
    {
        /// <summary>
        /// 获取插件ViewModel
        /// </summary>
        public PrefabComponent.Base.BaseViewModel ViewModel => DataContext as PrefabComponent.Base.BaseViewModel;

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Creates the title bar and its context menu and hooks the menu's Opened event before
        /// attaching the menu to the bar.
        /// </summary>
        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleCommonBar();

            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        public GgtNetBuyMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            var view = new GgtNetBuy.Views.GgtNetBuyView();
            // The view model receives the general-settings object held by MTOptions, not a copy
            // made here.
            var vm = new GgtNetBuy.ViewModels.GgtNetBuyViewModel(MTOptions.GeneralSettings);
            view.DataContext = vm;
            MTPluginContent = view;
            // Setting the same instance here lets the ViewModel property return the object the
            // view is bound to.
            DataContext = vm;

            (MTPluginTitleBar as PluginTitleCommonBar)?.SetBinding("PluginBarModel");
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void MarketChanged(string market)
        {
            // A market change restarts the feed. The task is not awaited, so this method returns
            // before the start finishes.
            ViewModel?.StartAsync();
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        public async override void StartDataFeed()
        {
            await ViewModel?.StartAsync();
        }

        public override async void StopDataFeed()
        {
            await ViewModel?.StopAsync();
        }
    }
}
