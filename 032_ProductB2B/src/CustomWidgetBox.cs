/*
 * Builds a widget library panel made of a tab control and a note. Each tab holds a box of plugin
 * tiles, and beneath the tabs sits a bordered note describing how to use them. Clicking or
 * dragging a tile calls CreateCustomPlugin, which wraps the plugin's widget in a floating
 * anchorable through the floating dock center. The docking pool center's MaxDropInAnchorableCount
 * caps how many may float at once. TargetSecurity pushes a chosen security to the floating
 * contents that accept one, while new widgets take Helpers._Security when they are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Core;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;


namespace Product.B2B
{
    public class CustomWidgetBox : Border, ICustomWidgetBox
    {
        private Weldalio.Core.Security _targetSecurity;
        /// <summary>
        /// The setter returns early when the new value equals the current one. Otherwise it updates
        /// only contents floating at that moment that implement ISecuritySettable; widgets created
        /// later are not touched here.
        /// </summary>
        public Weldalio.Core.Security TargetSecurity
        {
            get
            {
                return _targetSecurity;
            }
            set
            {
                if (_targetSecurity == value)
                {
                    return;
                }
                _targetSecurity = value;
                foreach (var item in _backDockingCenter.GetContentsOfType<Weldalio.Sdk.ModuleModel.ISecuritySettable>())
                {
                    item.Security = _targetSecurity;
                }
            }
        }

        public DockingManager TargetDockingManager { get; set; }

        private IFloatingDockCenter _backDockingCenter = null;
        private IDockingPoolCenter _dockingPoolCenter = null;
        private readonly WeldalioTabControl _mainTab = new WeldalioTabControl() { WeldalioTabItemStyle = WeldalioTabItemStyles.Border };

        public CustomWidgetBox()
        {
            // Both centers are fetched first, because the note text below reads
            // MaxDropInAnchorableCount and every tile click reaches CreateCustomPlugin, which uses
            // both.
            _dockingPoolCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>();
            _backDockingCenter = LayoutCenterFactory.Instance.GetSingletonCenter<IFloatingDockCenter>();

            var padBox = CreateAppStoreWidgetBox(B2BPluginHelps.GeGuBaoJiaPlugins.ToArray());
            var chanPinBox = CreateAppStoreWidgetBox(B2BPluginHelps.GeGuRentetiaXiBoxPlugins.ToArray());
            List<String> toolPlugins = B2BPluginHelps.TongYongGongJuBoxPlugins;
            // 行情云 地图
            if (Level2UserInfo.Instanse.L2LoginTypes == L2LoginTypes.LoginByAccount)
            {
                // Only account login adds this plugin, and it is added to the list before the
                // general tools box is built from it.
                toolPlugins.Add("MarketCloudMapMT");
            }
            var toolBox = CreateAppStoreWidgetBox(toolPlugins.ToArray());

            _mainTab.Items.Add(new LineTopTabItem { Header = Languages.GetCurrentLanguageText("个股报价"), Content = padBox });
            _mainTab.Items.Add(new LineTopTabItem { Header = Languages.GetCurrentLanguageText("个股信息"), Content = chanPinBox });
            // These three tabs are always present, in this order; a fourth tab follows only under
            // the condition below.
            _mainTab.Items.Add(new LineTopTabItem { Header = Languages.GetCurrentLanguageText("通用工具"), Content = toolBox });
            // The trading tools tab exists only when the trade function is enabled. When the tab
            // config disables intraday profit and loss, VeldaFenProfitMT is removed from that
            // tab.
            if (Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.TradeFunction))
            {
                // Remove acts on the list this property returns, and the Contains check keeps it
                // from running when the entry is absent.
                var ToolPlugins = B2BPluginHelps.JiaoYiGongJuBoxPlugins;
                if (!B2BProduct.TabConfig.EnableIntradeProfitAndLoss && ToolPlugins.Contains("VeldaFenProfitMT"))
                {
                    ToolPlugins.Remove("VeldaFenProfitMT");
                }
                var toolBox2 = CreateAppStoreWidgetBox(ToolPlugins.ToArray());
                _mainTab.Items.Add(new LineTopTabItem { Header = Languages.GetCurrentLanguageText("交易工具"), Content = toolBox2 });
            }
            // The top-only border draws a separator line between the tabs and the usage notes.
            var rightBottomMessage = new Border()
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                Padding = new Thickness(0, 10, 0, 0),
            };
            rightBottomMessage.SetBorderBrushKey(BrushKeys.L2);
            var rightBottomMessageContent = new StackPanel();
            var rightBottomMessage1 = new TextBlock
            {
                Text = Languages.GetCurrentLanguageText("1. 可以便捷调用组件"),
                Margin = new Thickness(20, 0, 20, 0),
                TextWrapping = TextWrapping.Wrap
            };
            // The limit is joined into the sentence before the language lookup, so the lookup
            // receives the full text with the number already in it. For example, a limit of 6
            // gives "...最多添加6个组件".
            var rightBottomMessage2 = new TextBlock
            {
                Text = Languages.GetCurrentLanguageText("2. 支持拖拽组件添加至标签页（当前版本仅适配自选股页），单标签页最多添加" + _dockingPoolCenter.MaxDropInAnchorableCount.ToString() + "个组件"),
                Margin = new Thickness(20, 0, 20, 0),
                TextWrapping = TextWrapping.Wrap
            };
            var rightBottomMessage3 = new TextBlock
            {
                Text = Languages.GetCurrentLanguageText("3. 更多组件类型、页面适配陆续进行中......"),
                Margin = new Thickness(20, 0, 20, 0),
                TextWrapping = TextWrapping.Wrap
            };
            rightBottomMessageContent.Children.Add(rightBottomMessage1);
            rightBottomMessageContent.Children.Add(rightBottomMessage2);
            rightBottomMessageContent.Children.Add(rightBottomMessage3);
            rightBottomMessage.Child = rightBottomMessageContent;

            // Stacks the tab control above the note border, and this panel becomes the box's only
            // child.
            var person = new StackPanel
            {
            };
            person.Children.Add(_mainTab);
            person.Children.Add(rightBottomMessage);
            Child = person;
        }

        /// <summary>
        /// Returns silently once the floating count reaches the limit; with a limit of 6 and 6
        /// floating, a seventh tile does nothing. A null plugin is ignored. The anchorable is keyed
        /// by PluginID and cannot be closed, and its widget is built with the current
        /// Helpers._Security. Once it is floated with a drag started, the action is reported with
        /// the library label and the plugin's friendly name.
        /// </summary>
        private void CreateCustomPlugin(IPluginInfo pluginInfo)
        {
            if (_backDockingCenter.FloatChildrenCount() >= _dockingPoolCenter.MaxDropInAnchorableCount)
            {
                return;
            }
            if (pluginInfo != null)
            {
                LayoutAnchorable anchorable = new LayoutAnchorable()
                {
                    ContentId = pluginInfo.Director.PluginID,
                    Title = pluginInfo.Director.FriendlyName,
                    CanClose = false,
                };

                UIElement content = CustomPageManager.Instance.CreateCustomWidget(pluginInfo.Director.PluginID, anchorable, Helpers._Security);
                anchorable.Content = content;

                _backDockingCenter.FloatLayoutContentWidthStarDrag(anchorable);
                WeldalioBratenor.Current.SendActionNew(
                    pageID: 24945,
                    modularID: WeldalioBratenor.NoneKey,
                    eventID: WeldalioBratenor.LeftButtonDown,
                    elementID: new string[] { "组件库", pluginInfo.Director.FriendlyName });
            }
        }

        /// <summary>
        /// A null id array yields an empty box with no handlers attached. Each id is resolved
        /// through PluginInfoFactory and added as returned, keeping the given order. Click and drag
        /// both route to CreateCustomPlugin, so either gesture floats the widget.
        /// </summary>
        private AppStoreWidgetBox CreateAppStoreWidgetBox(params string[] pluginIds)
        {
            var appStoreWidgetBox = new AppStoreWidgetBox();
            if (pluginIds == null)
            {
                return appStoreWidgetBox;
            }
            var plugins = new List<IPluginInfo>();
            foreach (var pluginId in pluginIds)
            {
                plugins.Add(PluginInfoFactory.GetPlugin(pluginId));
            }
            appStoreWidgetBox.PluginInfos = plugins;
            appStoreWidgetBox.DoDragPlugin = CreateCustomPlugin;
            appStoreWidgetBox.DoClickPlugin = CreateCustomPlugin;
            return appStoreWidgetBox;
        }
    }
}
