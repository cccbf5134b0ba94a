/*
 * Hosts the block-same-column view as a module plugin, with BlockSameBar in the title bar and
 * BlockSameColPage as the content. A layout chosen on the bar reaches OnLayoutChanged, which
 * rebuilds the page, raises BlockSameEventManager.OnLayoutChanged and stores the key as
 * CurrentSelectLayout. StartDataFeed attaches these handlers and, on its first call only,
 * reapplies the stored layout. Focus-security changes from the page are broadcast to other
 * plugins. The display-style context menu edits GeneralSettings, and changes to its ModelType and
 * FontSizeType are forwarded to the page.
 */
namespace Weldalio.Plugins
{
    using Weldalio.Widgets;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Serialization;
    using Weldalio.Core;
    using Weldalio.Core.Common;
    using Weldalio.Context;
    using Weldalio.DataModel.Business;
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Config;
    using WeldalioContextHelper = Weldalio.Sdk.WeldalioContextHelper;

    public class BlockSameMTPlugin : MTPluginBase<BlockSameMTOptions, BlockSameMTGeneralSettings, BlockSameMTSecureSettings>, ISecuritySettable,IClawContext
    {
        #region field

        private DisplayStyle _displayStyle;
        private BlockSameColPage BlockSameColPage;
        private BlockSameBar BlockSameLayoutBar;

        #endregion

        #region isLoginSealMember
        /// <summary>
        /// 是否必须登录才可以使用 会员功能限制属性
        /// </summary>
        public override bool isLogicSealMember { get; set; } = false;

        #endregion
        public BlockSameEvent BlockSameEventManager = new BlockSameEvent();

        private Security _security;
        /// <summary>
        /// 获取或者设置焦点证券
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                // Assigning the same instance again does nothing.
                if (_security == value) return;
                _security = value;
            }
        }

        public BlockSameMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "")
            : base(pluginDirector, pluginGuid)
        {
            // The page must be built first, because the settings handler in InitContextMenu calls
            // into BlockSameColPage.
            InitBlockSameModule(MTOptions.GeneralSettings.ModelType, MTOptions.GeneralSettings.FontSizeType);
            InitContextMenu();
            this.IsVisibleChanged += (s, e) =>
            {
                if ((bool)e.NewValue)
                {
                    // BlockSameVM.CurIntance runs only while the plugin is visible and is stopped
                    // when it is hidden.
                    BlockSameVM.CurIntance.Start();
                }
                else
                {
                    BlockSameVM.CurIntance.Stop();
                }
            };
            IsPopDelEnabled = false;
        }

        private void InitContextMenu()
        {
            _displayStyle = new DisplayStyle();
            _displayStyle.DataContext = MTOptions.GeneralSettings;
            // Only ModelType and FontSizeType changes are forwarded; other settings properties are
            // ignored here.
            MTOptions.GeneralSettings.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(MTOptions.GeneralSettings.ModelType))
                {
                    BlockSameColPage.OnModelStyleChanged(MTOptions.GeneralSettings.ModelType);
                }
                else if (e.PropertyName == nameof(MTOptions.GeneralSettings.FontSizeType))
                {
                    BlockSameColPage.OnFontSizeChanged(MTOptions.GeneralSettings.FontSizeType);
                }
            };
        }


        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            var subItem = new MenuItem();
            subItem.set_header_text("BlockSameCol.DisplayStyle");
            var parentItem = new MenuItem() { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            parentItem.Header = _displayStyle;
            // The Loaded handler clears the template grid columns of the item that hosts the
            // DisplayStyle control.
            parentItem.Loaded += Sub_item_Loaded;
            parentItem.Header = _displayStyle;
            subItem.Items.Add(parentItem);
            // The display-style submenu is inserted as the first entry of MTPluginContextMenu.
            this.MTPluginContextMenu.Items.Insert(0, subItem);
        }

        public void InitBlockSameModule(GridStyleType styleType, FontSizeModelType fontSize)
        {
            var dockPanel = new DockPanel()
            {
                LastChildFill = true
            };

            this.BlockSameColPage = new BlockSameColPage(styleType, fontSize);
            this.BlockSameLayoutBar = new BlockSameBar();
            DockPanel.SetDock(BlockSameLayoutBar, Dock.Left);

            this.MTPluginTitleBar.AddHeadElements(BlockSameLayoutBar);
            this.MTPluginTitleBar.TitleLabel.Visibility = Visibility.Collapsed;
            dockPanel.Children.Add(BlockSameColPage);
            DockPanel.SetDock(BlockSameColPage, Dock.Top);
            this.MTPluginContent = dockPanel;
        }

        private void Sub_item_Loaded(object sender, RoutedEventArgs e)
        {
            // Calls the non-public GetTemplateChild through reflection to reach the item's
            // "templateGrid" part. If the template has no such grid, nothing changes.
            var grid = (typeof(MenuItem).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(sender, new object[] { "templateGrid" })) as Grid;
            if (grid != null)
            {
                grid.ColumnDefinitions.Clear();
            }
        }


        public override void CastMessage(PluginMessageArgs args)
        {
            // Security messages go to every business plugin, block-filter messages go only to
            // plugins of this plugin's type, and any other message is dropped.
            if (args is PluginSecurityArgs)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
            else if (args is PluginFilterBlockArgs blockArgs)
            {
                PluginsManagerCenter.CastToSameTypeBusinesses(this.Director.PluginID, blockArgs);
            }
        }

        public override void MarketChanged(string market)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

        /// <summary>
        /// Makes the stored layout be applied once, on the first StartDataFeed.
        /// </summary>
        bool _isInit = false;
        public override void StartDataFeed()
        {
            // Binding must come before SetSelectedBtn, so the RadioChanged it raises reaches
            // OnLayoutChanged and builds the page.
            this.BindingEvent(true);
            if (_isInit == false)
            {
                this.BlockSameLayoutBar.SetSelectedBtn(MTOptions.GeneralSettings.CurrentSelectLayout);
                _isInit = true;
            }
        }

        public override void StopDataFeed()
        {
            this.BindingEvent(false);
        }

        private void BindingEvent(bool isBinding)
        {
            // Handlers are always removed first, so repeated StartDataFeed calls never subscribe
            // twice. A stop leaves layout and security changes unhandled.
            BlockSameLayoutBar.RadioChanged -= OnLayoutChanged;
            BlockSameColPage.OnSecurityChanged -= OnSecurityChanged;
            if (isBinding)
            {
                BlockSameLayoutBar.RadioChanged += OnLayoutChanged;
                BlockSameColPage.OnSecurityChanged += OnSecurityChanged;
            }
        }

        public void OnLayoutChanged(LayoutConfig layoutConfig)
        {
            this.BlockSameColPage.SetPageConfig(layoutConfig);
            //切换布局回调
            BlockSameEventManager.OnLayoutChanged?.Invoke(layoutConfig);
            // This key is what the first StartDataFeed passes back to SetSelectedBtn.
            MTOptions.GeneralSettings.CurrentSelectLayout = layoutConfig.Key;
        }


        private void OnSecurityChanged(Security security)
        {
            // The focused security is broadcast through CastMessage, then passed to other modules
            // through WeldalioTableHelper.
            this.CastMessage(new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
            {
                CastSecurity = security,
            });
            WeldalioTableHelper.NotifyOtherModules(security);
        }

        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            return new Dictionary<string, object>
            {
                ["ComponentName"] = "同列板块"
            };
        }
    }
}
