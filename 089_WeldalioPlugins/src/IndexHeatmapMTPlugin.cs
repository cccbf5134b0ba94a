/*
 * Shows a nested tree map of index data and turns clicks on its nodes into actions. A single click
 * broadcasts the node's security to other plugins. A double click switches the main window to the
 * quotation page and runs the keyboard security command. Starting and stopping the feed is
 * forwarded to the view model; incoming messages and market changes are ignored.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using PrefabComponent.Business;
using PrefabComponent.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Weldalio.Plugins.Controls;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Plugins
{
    public class IndexHeatmapMTPlugin : MTPluginBase<IndexHeatmapMTOptions, IndexHeatmapMTGeneralSettings, IndexHeatmapMTSecureSettings>
    {
        /// <summary>
        /// Created once in the constructor; it raises the click events handled below and receives
        /// the start and stop calls.
        /// </summary>
        IndexTreeViewModel _viewModel = null;

        public override bool isLogicSealMember { get; set; }

        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PluginTitleCommonBar();

            MTPluginContextMenu = new ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;
        }

        public IndexHeatmapMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            var _pluginContent = new NestedTreeMap();

            _viewModel = new IndexTreeViewModel(MTOptions.GeneralSettings);
            // The tree map gets only the nested tree map model, while the title bar below gets the
            // whole view model.
            _pluginContent.DataContext = _viewModel.MultiLevelTreeMapViewModel;

            MTPluginContent = _pluginContent;
            MTPluginTitleBar.DataContext = _viewModel;


            _viewModel.ClickEventHandler += ClickEventHandle;
            _viewModel.DoubleClickEventHandler += DoubleClickEventHandle;
            
            _pluginContent.IsShowIcon = false;

            // Because Source is set, the binding reads DataModel.TreeData from the tree map model
            // whatever the control's DataContext is. TwoWay lets a node-data change on the control
            // be written back to that path.
            var data = new Binding("DataModel.TreeData")
            {
                Source = _viewModel.MultiLevelTreeMapViewModel,
                Mode = BindingMode.TwoWay
            };

            BindingOperations.SetBinding(_pluginContent, NestedTreeMap.TreeMapNodeDataProperty, data);
        }

        public override void MarketChanged(string market)
        {

        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        public override async void StartDataFeed()
        {
            await _viewModel?.StartAsync();
        }

        public override async void StopDataFeed()
        {
            await _viewModel?.StopAsync();
        }

        void ClickEventHandle(object sender, ClickEvent e)
        {
            // Nothing happens unless the node has a model with a string "Extension" entry that
            // parses to a usable security. A missing key, a non-string value or a bad parse all
            // end silently.
            var nodeModel = e.NodeData.Value.NodeModel;
            if (nodeModel != null && nodeModel.NodeDataDirectory.TryGetValue("Extension", out object extension))
            {
                var stringExtension = extension as string;
                if (stringExtension != null)
                {
                    var security = Core.Security.FromString(stringExtension);
                    if (!Core.Security.IsNullOrBad(security))
                    {
                        // The args carry this plugin as the sender, the condition callback, and
                        // the clicked security as CastSecurity.
                        var _ = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
                        {
                            CastSecurity = security
                        };
                        // CastMessage forwards these args to all plugin businesses because they
                        // are PluginSecurityArgs.
                        CastMessage(_);
                    }
                }
            }
        }

        void DoubleClickEventHandle(object sender, DoubleClickEvent e)
        {
            // Uses the same lookup and checks as a single click, but drives the main window
            // instead of broadcasting.
            var nodeModel = e.NodeData.Value.NodeModel;
            if (nodeModel != null && nodeModel.NodeDataDirectory.TryGetValue("Extension", out object extension))
            {
                var stringExtension = extension as string;
                if (stringExtension != null)
                {
                    var security = Core.Security.FromString(stringExtension);
                    if (!Core.Security.IsNullOrBad(security))
                    {
                        var _ = new KeyboardElfResultCastArgs()
                        {
                            new_security = security
                        };
                        if (!Core.Security.IsNullOrBad(_.new_security))
                        {
                            //通知行情中心换股
                            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                            // Runs after the page switch, passing the args and the main window as
                            // the command's parameter and target.
                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(_, Application.Current.MainWindow);
                        }
                    }
                }
            }
        }

        public override void CastMessage(PluginMessageArgs args)
        {
            // Only security args are forwarded; every other message type is dropped here.
            if (args is PluginSecurityArgs)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
        }
    }
}
