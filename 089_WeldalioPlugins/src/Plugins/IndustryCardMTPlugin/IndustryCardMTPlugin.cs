/*
 * Hosts the industry card list. The constructor pairs an IndustryCardListView with a new
 * IndustryCardListViewModel, which also becomes the title bar's data context, and subscribes to
 * the view model's two events. A security change from the view model becomes the shared current
 * security and is broadcast to every plugin business. An action tag is parsed as a security and,
 * if valid, opens the quotation page and runs the keyboard-elf result command. Starting and
 * stopping the data feed are passed on to the view model.
 */
using PrefabComponent.Base;
using PrefabComponent.Business;
using PrefabComponent.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Plugins.Plugins.IndustryCardMTPlugin
{
    public class IndustryCardMTPlugin : MTPluginBase<IndustryCardMTOptions,
    IndustryCardMTGeneralSettings,
    IndustryCardMTSecureSettings>
    {
        public BaseViewModel ViewModel => DataContext as BaseViewModel;

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Builds the title bar and its context menu; no title text is set here.
        /// </summary>
        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PrefabComponent.UI.PluginTitleCommonBar();
            MTPluginContextMenu = new System.Windows.Controls.ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }


        public IndustryCardMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") :
            base(pluginDirector, pluginGuid)
        {
            MTPluginContent = new IndustryCardListView();
            var vm = new IndustryCardListViewModel();
            vm.HandleSecurityChanged += OnSecurityChanged;
            vm.HandleAction += OnClick;
            // ViewModel reads DataContext, so StartDataFeed and StopDataFeed reach this view model
            // only after this assignment.
            DataContext = vm;
            MTPluginTitleBar.DataContext = vm;
        }

        private void OnSecurityChanged(object sender, Weldalio.Core.Security security)
        {
            // The shared security is updated before the broadcast goes out with the
            // ConditionCallBack condition.
            Weldalio.Sdk.Helpers._Security = security;
            PluginsManagerCenter.CastToAllBusinesses(
                new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
                { CastSecurity = security }
            );
        }

        private void OnClick(string tag)
        {
            // Null or empty tags are ignored. A tag that parses to a null or bad security is also
            // ignored, so nothing navigates.
            if (string.IsNullOrEmpty(tag))
            {
                return;
            }

            var arg = new KeyboardElfResultCastArgs
            {
                new_security = Security.FromString(tag)
            };

            if (!Security.IsNullOrBad(arg.new_security))
            {
                // The main widget switches to the quotation page first. The command then runs with
                // the main window as its target.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);

                ConsoleCommands.keyboard_elf_result_cast
                    .command
                    .Execute(arg, Application.Current.MainWindow);
            }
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

        /// <summary>
        /// Both feed methods await the view model's start and stop. Because the methods are async
        /// void, their exceptions are not returned to the caller.
        /// </summary>
        public override async void StartDataFeed()
        {
            await (ViewModel?.StartAsync());
        }

        public override async void StopDataFeed()
        {
            await (ViewModel?.StopAsync());
        }
    }
}
