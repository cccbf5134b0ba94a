/*
 * Covers the lifecycle and messaging half of the partial BlockSameMT plugin. Security messages set
 * Security; starting the feed pushes the security to the content and starts the view model;
 * stopping resets actions and stops it. A matching market change restarts the view model with Exit
 * and then Start.
 */
using System;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Widgets;
using Weldalio.Core;
using System.Windows;
using Weldalio.DataModel;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Xps.Packaging;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using Weldalio.Util;
using PrefabComponent.UI;
using PrefabComponent.Business;
using Weldalio.Core.Interfaces;
using Weldalio.Core.DataModel;
using PrefabComponent.Plugin.Interface;

namespace Weldalio.Plugins
{
    public partial class BlockSameMTPlugin : MTPluginBase<BlockSameMTOptions, BlockSameMTGeneralSettings, BlockSameMTSecureSettings>
    {
        public override bool isLogicSealMember { get; set; } = false;
        public bool ShowCurrentTrend { get; set; }

        /// <summary>
        /// Actions are reset and the plugin is stopped before the base class runs its own close.
        /// </summary>
        public override void Close()
        {
            this.ResetAction();
            this.Stop();
            base.Close();
        }

        public override void CastMessage(PluginMessageArgs args)
        {

        }

        public override void MarketChanged(string market)
        {
            // Security and its market are checked for null or bad before the market text is read.
            // Only a two-character code whose first occurrence is at index 1 restarts the view
            // model.
            if (market.Length == 2 && 
                this.Security != null &&!this.Security.Market.IsBad && this.Security.Market.ToString().IndexOf(market)== 1)
            {
                this._blockSameViewModel.Exit();
                this._blockSameViewModel.Start();
            }
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            PluginSecurityArgs securityArgs = args as PluginSecurityArgs;
            // Messages that are not PluginSecurityArgs are ignored.
            if (securityArgs != null) this.Security = securityArgs.CastSecurity;
        }

        public override void StartDataFeed()
        {
            this.SetContentSecurity();
            // The content receives the security first, and only then does the view model start.
            this._blockSameViewModel.Start();
        }

        public override void StopDataFeed()
        {
            this.ResetAction();
            this._blockSameViewModel.Stop();
        }

        public void OnLanguageChanged()
        {
        }

        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleCommonBar();
            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }
    }

}
