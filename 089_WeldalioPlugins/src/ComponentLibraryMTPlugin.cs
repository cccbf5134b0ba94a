/*
 * Builds a component library panel whose tabs list plugins that the user can open as floating
 * widgets. The constructor makes one AppStoreWidgetBox per id list from PluginIdManager and adds a
 * tab for each. A fourth trading tools tab is added only when the TradeOut special config is on. A
 * hint box under the tabs states the per-page widget limit. A click or drag in any box calls
 * CreateCustomPlugin. That method refuses new widgets once the floating dock center already holds
 * the docking pool's MaxDropInAnchorableCount children. Otherwise it floats a new anchorable and
 * starts a drag. The data feed and message overrides do nothing.
 */
using Weldalio.Core;
using Weldalio.LayoutManager;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public class ComponentLibraryMTPlugin : MTPluginBase<ComponentLibraryMTOptions,
    ComponentLibraryMTGeneralSettings,
    ComponentLibraryMTSecureSettings>, ICustomWidgetBox
    {
        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// The setter returns early when the value does not change. Otherwise it pushes the new
        /// security to every ISecuritySettable content currently held by the floating dock center,
        /// so widgets already floated follow the new target.
        /// </summary>
        public Security TargetSecurity
        {
            get { return _targetSecurity; }
            set
            {
                if (_targetSecurity == value)
                {
                    return;
                }
                _targetSecurity = value;
                var securityUIElements = _backDockingCenter.GetContentsOfType<ISecuritySettable>();
                foreach (var element in securityUIElements)
                {
                    element.Security = _targetSecurity;
                }
            }
        }

        public DockingManager TargetDockingManager { get; set; }

        /// <summary>
        /// The tab strip that holds one tab per AppStoreWidgetBox; it is the first child of the
        /// plugin content.
        /// </summary>
        private readonly WeldalioTabControl _mainTab = new WeldalioTabControl()
        {
            WeldalioTabItemStyle = WeldalioTabItemStyles.LineTopTabItem,
        };

        private Security _targetSecurity;

        private IFloatingDockCenter _backDockingCenter;

        private IDockingPoolCenter _dockingPoolCenter;

        public ComponentLibraryMTPlugin(IPluginDirectorCommon director, string pluginGuid = "")
            : base(director, pluginGuid)
        {
            // The title bar is hidden, so only the tabs and the hint box are shown.
            MTPluginTitleBar.Visibility = Visibility.Collapsed;
            SetBackgroundKey("Brush.F2");

            // Both centers are process-wide singletons; the pool center supplies the widget limit
            // and the floating center hosts the widgets created here.
            _dockingPoolCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>();
            _backDockingCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>();
            var guBaoJiaAppStoreWidgetBox = CreateAppStoreWidgetBox(PluginIdManager.GeGuBaoJiaPlugins.ToArray());
            var gegRentetiaXiAppStoreWidgetBox = CreateAppStoreWidgetBox(PluginIdManager.GeGuRentetiaXiBoxPlugins.ToArray());
            var toolPlugins = PluginIdManager.TongYongGongJuBoxPlugins;
            // For the 大池 login type, "MarketCloudMapMT" is added to the general tools list before
            // that tab's box is built.
            if (Level2UserInfo.Instanse.L2LoginTypes == L2LoginTypes.大池)
            {
                toolPlugins.Add("MarketCloudMapMT");
            }
            var toolAppStoreWidgetBox = CreateAppStoreWidgetBox(toolPlugins.ToArray());

            _mainTab.Items.Add(new LineTopTabItem()
            {
                Header = Languages.GetCurrentLanguageText("个股报价", true),
                Content = guBaoJiaAppStoreWidgetBox,
            });

            _mainTab.Items.Add(new LineTopTabItem()
            {
                Header = Languages.GetCurrentLanguageText("个股信息", true),
                Content = gegRentetiaXiAppStoreWidgetBox,
            });

            _mainTab.Items.Add(new LineTopTabItem()
            {
                Header = Languages.GetCurrentLanguageText("通用工具", true),
                Content = toolAppStoreWidgetBox,
            });

            // Trading tools appear only when TradeOut is enabled; TradeOut defaults to false here,
            // while TradeInside defaults to true.
            if (Helpers.GetSpecialConfig(Functions.TradeOut, false))
            {
                var jiaoYiGongJu = PluginIdManager.JiaoYiGongJuBoxPlugins;
                // When TradeInside is off, "VeldaFenProfitMT" is removed before the trading box is
                // built, so it does not appear in that tab.
                if (!Helpers.GetSpecialConfig(Functions.TradeInside, true) && jiaoYiGongJu.Contains("VeldaFenProfitMT"))
                {
                    jiaoYiGongJu.Remove("VeldaFenProfitMT");
                }
                var jiaoYiGongJuAppStoreWidgetBox = CreateAppStoreWidgetBox(jiaoYiGongJu.ToArray());

                _mainTab.Items.Add(new LineTopTabItem()
                {
                    Header = Languages.GetCurrentLanguageText("交易工具", true),
                    Content = jiaoYiGongJuAppStoreWidgetBox,
                });
            }

            Border hintBox = new Border { BorderThickness = new Thickness(0, 1, 0, 0), Padding = new Thickness(0, 10, 0, 0) };
            BorderExtension.SetBorderBrushKey(hintBox, "Brush.L2");
            StackPanel hintBoxContent = new StackPanel();
            TextBlock hintText1 = new TextBlock { Text = Languages.GetCurrentLanguageText("1. 可以便捷调用组件", true), Margin = new Thickness(20, 0, 20, 0), TextWrapping = TextWrapping.Wrap };
            // The limit is read from the pool center at construction time and joined into the hint
            // text before the language lookup.
            TextBlock hintText2 = new TextBlock { Text = Languages.GetCurrentLanguageText("2. 支持拖拽组件添加至标签页（当前版本仅适配自选股页），单标签页最多添加" + _dockingPoolCenter.MaxDropInAnchorableCount.ToString() + "个组件", true), Margin = new Thickness(20, 0, 20, 0), TextWrapping = TextWrapping.Wrap };
            TextBlock hintText3 = new TextBlock { Text = Languages.GetCurrentLanguageText("3. 更多组件类型、页面适配陆续进行中......", true), Margin = new Thickness(20, 0, 20, 0), TextWrapping = TextWrapping.Wrap };

            hintBoxContent.Children.Add(hintText1);
            hintBoxContent.Children.Add(hintText2);
            hintBoxContent.Children.Add(hintText3);
            hintBox.Child = hintBoxContent;

            // The tabs and the hint box are stacked vertically and set as the plugin's content.
            StackPanel mtPluginContent = new StackPanel();
            mtPluginContent.Children.Add(_mainTab);
            mtPluginContent.Children.Add(hintBox);
            MTPluginContent = mtPluginContent;
        }

        private void CreateCustomPlugin(IPluginInfo pluginInfo)
        {
            // Acts as a cap. With a limit of 4 and 4 floating children, the request is dropped,
            // and a drag or click has no effect.
            if (_backDockingCenter.FloatChildrenCount() >= _dockingPoolCenter.MaxDropInAnchorableCount)
            {
                return;
            }
            if (pluginInfo != null)
            {
                // The anchorable uses the plugin ID as ContentId and the friendly name as title.
                // It cannot be closed through the anchorable.
                var anchorable = new LayoutManager.Layout.LayoutAnchorable { ContentId = pluginInfo.Director.PluginID, Title = pluginInfo.Director.FriendlyName, CanClose = false };
                var pluginController = PluginHelps.CreateCustomWidget(pluginInfo.Director.PluginID, anchorable, Helpers._Security);
                anchorable.Content = pluginController;
                // The new widget is floated and a drag starts at once, so the user places it while
                // the button is still held.
                _backDockingCenter.FloatLayoutContentWidthStarDrag(anchorable);
                // Records that a widget was opened from the component library, passing the
                // plugin's friendly name.
                WeldalioBratenor.Current.SendActionNew(24945, WeldalioBratenor.NoneKey,
                         WeldalioBratenor.LeftButtonDown,
                         new string[] { "组件库", pluginInfo.Director.FriendlyName });
            }
        }

        private AppStoreWidgetBox CreateAppStoreWidgetBox(params string[] pluginIds)
        {
            AppStoreWidgetBox appStoreWidgetBox = new AppStoreWidgetBox();
            // When no ids are given, the box gets no PluginInfos and no callbacks.
            if (pluginIds == null)
            {
                return appStoreWidgetBox;
            }
            List<IPluginInfo> pluginInfos = new List<IPluginInfo>();
            foreach (var id in pluginIds)
            {
                // Each id is resolved in order, so the box shows plugins in the order of the id
                // list.
                pluginInfos.Add(PluginInfoFactory.GetPlugin(id));
            }
            appStoreWidgetBox.PluginInfos = pluginInfos;
            // Drag and click both open a widget the same way, through CreateCustomPlugin.
            appStoreWidgetBox.DoDragPlugin = CreateCustomPlugin;
            appStoreWidgetBox.DoClickPlugin = CreateCustomPlugin;
            return appStoreWidgetBox;
        }

        public override void CastMessage(PluginMessageArgs args) { }

        public override void MarketChanged(string market) { }

        public override void ReceviceMessage(PluginMessageArgs args) { }

        public override void StartDataFeed() { }

        public override void StopDataFeed() { }
    }
}
