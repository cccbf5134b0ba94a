/*
 * Hosts the AI interpretation view inside the MT plugin frame. The constructor installs the view
 * and sets a separate view model as the plugin's DataContext. Starting and stopping the data feed
 * is forwarded to that view model. Messages and market changes are ignored.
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
    public class AIInterpretationMTPlugin : MTPluginBase<AIInterpretationMTOptions, AIInterpretationMTGeneralSettings, AIInterpretationMTSecureSettings>
    {
        /// <summary>
        /// 获取插件ViewModel
        /// </summary>
        public PrefabComponent.Base.BaseViewModel ViewModel => DataContext as PrefabComponent.Base.BaseViewModel;

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Builds a common title bar with a new context menu. The Opened handler is attached before
        /// the menu is handed to the bar as its plugin menu.
        /// </summary>
        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleCommonBar();

            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        public AIInterpretationMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            MTPluginContent = new PrefabComponent.Views.AIInterpretationView();

            // The ViewModel property casts this DataContext, so setting anything that is not a
            // BaseViewModel here makes ViewModel null.
            DataContext = new PrefabComponent.Business.AIInterpretationViewModel();
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void MarketChanged(string market)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        public async override void StartDataFeed()
        {
            // The view model is resolved from DataContext on each call rather than held in a
            // field.
            await ViewModel?.StartAsync();
        }

        public override async void StopDataFeed()
        {
            // Stopping goes through the same DataContext lookup as starting, so both calls reach
            // the same view model instance.
            await ViewModel?.StopAsync();
        }
    }
}
