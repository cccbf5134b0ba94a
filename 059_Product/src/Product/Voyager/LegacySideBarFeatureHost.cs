/*
 * Shows left-sidebar feature pages as tabs in a shared UniformGridTabControl. Open builds each
 * feature's content once and caches its tab by key. Plugin features get a docking-manager custom
 * page, Decision gets an embedded browser, and MiniApp gets tiles read from JSON. Open then
 * inserts the tab first, selects it, removes the previously shown feature tab and sends a usage
 * action. Close takes the tab out of the container but leaves it cached, so reopening reuses the
 * same control. Caller-supplied hooks run before Open and after Close. UpdateSecurity pushes a
 * security into widgets of every cached page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Core.DataModel;
using Weldalio.LayoutManager.Layout;
using Weldalio.LayoutManager.Model;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.WebIntegration;
using Newtonsoft.Json;
using Weldalio.Context.Misc;

namespace Product.Voyager
{
    internal sealed class LegacySideBarFeatureHost
    {
        /// <summary>
        /// Maps each feature key to its tab name, custom page name and usage action id. MiniApp and
        /// Decision are not listed; CanOpen, CreateFeature and Open handle them by name.
        /// </summary>
        private static readonly Dictionary<string, (string TabName, string CustomPageName, int BratenorID)> PluginFeatures = new()
        {
            ["LeftSideBar.AIME"] = ("LeftSideBar.AIME", "LeftSideBarAIME", 28410),
            ["LeftSideBar.Watch"] = ("LeftSideBar.Watch", "LeftSideBarWatch", 28411),
            ["LeftSideBar.NewxBox"] = ("LeftSideBar.NewxBox", "LeftSideBarNewsBox", 28412),
            ["LeftSideBar.Diagnosis"] = ("LeftSideBar.Diagnosis", "LeftSideBarDiagnosis", 28413),
            ["LeftSideBar.Lgt"] = ("LeftSideBar.Lgt", "LeftSideBarLgt", 28414),
        };

        /// <summary>
        /// One entry of MiniAppsConfig.json, deserialized by Newtonsoft in CreateMiniAppsPanel.
        /// </summary>
        private sealed class MiniAppConfigItem
        {
            public string buttonname { get; set; }
            public string url { get; set; }
            public string iconkey { get; set; }
            public int BratenorID { get; set; }
        }

        /// <summary>
        /// Tabs stay here once created. Close never removes them, so UpdateSecurity and
        /// IsFeatureTab also see closed features.
        /// </summary>
        private readonly Dictionary<string, UniformGridTabItem> _featureCache = new Dictionary<string, UniformGridTabItem>();
        private readonly List<PluginDockingManager> _dockingManagers = new List<PluginDockingManager>();
        private readonly UniformGridTabControl _leftContainer;
        private readonly Action _beforeOpen;
        private readonly Action _afterClose;
        /// <summary>
        /// The feature tab Open last showed, swapped out on the next Open of a different key.
        /// </summary>
        private UniformGridTabItem _lastFeatureTab;

        public LegacySideBarFeatureHost(UniformGridTabControl leftContainer, Action beforeOpen, Action afterClose)
        {
            _leftContainer = leftContainer;
            _beforeOpen = beforeOpen;
            _afterClose = afterClose;
        }

        public bool CanOpen(string functionKey)
        {
            return PluginFeatures.ContainsKey(functionKey)
                   || functionKey == "LeftSideBar.MiniApp"
                   || functionKey == "LeftSideBar.Decision";
        }

        /// <summary>
        /// Set by Open. Cleared by Close only when the closed key matches.
        /// </summary>
        public string CurrentFeatureKey { get; private set; }

        public bool IsFeatureTab(object tabItem)
        {
            // Matches by reference against cached tabs, letting callers tell feature tabs from
            // other tabs in the shared container.
            return tabItem != null && _featureCache.Values.Any(item => ReferenceEquals(item, tabItem));
        }

        public void Open(string functionKey, string pageName, bool isBottomMenu)
        {
            // Unknown keys return before the beforeOpen hook runs.
            if (!CanOpen(functionKey))
            {
                return;
            }

            _beforeOpen?.Invoke();

            if (!_featureCache.TryGetValue(functionKey, out var tabItem))
            {
                var control = CreateFeature(functionKey, pageName);
                // The header is the plugin TabName, or the raw key for MiniApp and Decision.
                tabItem = new UniformGridTabItem(PluginFeatures.TryGetValue(functionKey, out var plugin) ? plugin.TabName : functionKey, control);
                _featureCache[functionKey] = tabItem;
            }

            var tabName = PluginFeatures.TryGetValue(functionKey, out var info) ? info.TabName : functionKey;
            if (!_leftContainer.ContainsItem(tabItem))
            {
                // Index 0 puts the feature tab ahead of the container's other tabs.
                _leftContainer.InsertItem(0, tabItem);
            }

            _leftContainer.SelectedItem = tabItem;

            // The previous tab is removed only after the new one is selected, and only if it is a
            // different tab still present. Reopening the same key keeps it in place.
            if (_lastFeatureTab != null && !ReferenceEquals(_lastFeatureTab, tabItem) && _leftContainer.ContainsItem(_lastFeatureTab))
            {
                _leftContainer.RemoveItem(_lastFeatureTab);
            }

            _lastFeatureTab = tabItem;
            CurrentFeatureKey = functionKey;

            // For example, Watch gives 28411, MiniApp 28415, and Decision (the only other key
            // CanOpen accepts) 28416.
            var bratenorId = PluginFeatures.TryGetValue(functionKey, out var pluginInfo)
                ? pluginInfo.BratenorID
                : functionKey == "LeftSideBar.MiniApp" ? 28415 : 28416;
            // The label depends on pageName, and the bottom menu adds a prefix. QuotationPage
            // opened from the bottom menu gives "底部菜单_个股页边栏".
            var key = pageName == PageNames.QuotationPage ? "个股页边栏" : "表格页边栏";
            if (isBottomMenu)
            {
                key = "底部菜单_" + key;
            }

            WeldalioBratenor.Current.SendActionNew(bratenorId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, key, Helpers.GetSpecialResourceValue(tabName));
        }

        public void Close(string functionKey)
        {
            // Closing a feature that was never opened, or is already out of the container, does
            // nothing and skips afterClose.
            if (!_featureCache.TryGetValue(functionKey, out var tabItem) || !_leftContainer.ContainsItem(tabItem))
            {
                return;
            }

            // Selection is cleared before removal so the container does not keep a removed tab as
            // selected.
            if (ReferenceEquals(_leftContainer.SelectedItem, tabItem))
            {
                _leftContainer.SelectedItem = null;
            }

            _leftContainer.RemoveItem(tabItem);
            if (ReferenceEquals(_lastFeatureTab, tabItem))
            {
                _lastFeatureTab = null;
            }

            if (CurrentFeatureKey == functionKey)
            {
                CurrentFeatureKey = null;
            }

            _afterClose?.Invoke();
            // On supported machines, TipIcon is shown everywhere except the quotation page.
            if (LumiSystemSupport.IsLumiSupportedForCurrentMachine())
            {
                _leftContainer.TipIcon.Visibility = ModuleHost.CurrentPageName != PageNames.QuotationPage
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public void UpdateSecurity(Security security)
        {
            if (security == null)
            {
                return;
            }

            // Widgets are gathered from every cached page, closed ones included.
            var widgets = _featureCache.Values
                .SelectMany(item => LogicTreeHelpers.FindLogicChildren<Widget>(item.Control))
                .ToList();
            foreach (var widget in widgets)
            {
                // Only widgets that implement ISecuritySettable and are in the InLayout group
                // receive the security.
                if (widget is Weldalio.Context.ISecuritySettable settable && widget.CastGroup == WidgetGroups.InLayout)
                {
                    settable.Security = security;
                }
            }
        }

        private FrameworkElement CreateFeature(string functionKey, string pageName)
        {
            // Plugin features are checked first, then Decision; any other key reaching here, which
            // CanOpen limits to MiniApp, gets the tile panel.
            if (PluginFeatures.TryGetValue(functionKey, out var plugin))
            {
                return CreateCustomPage(plugin.CustomPageName);
            }

            if (functionKey == "LeftSideBar.Decision")
            {
                return new CefWinformBrowser()
                {
                    Url = "https://portal.example/new/server/html/68117.html"
                };
            }

            return CreateMiniAppsPanel(pageName);
        }

        private PluginDockingManager CreateCustomPage(string customPageName)
        {
            var manager = new PluginDockingManager(customPageName)
            {
                SystemConfigPath = CustomPageManager.Instance.GetSystemDockingTemplate(customPageName)
            };

            // If a "leftsidebar.edit" file exists in the base directory, the manager keeps its
            // default DisplayMode. Otherwise it is forced to Normal.
            if (!System.IO.File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "leftsidebar.edit")))
            {
                manager.DisplayMode = DisplayModel.Normal;
            }

            // Init receives the layout factory below and the shared Helpers._Security.
            manager.Init(CreateDefaultLayout, Helpers._Security);
            // Each created manager is recorded in _dockingManagers.
            _dockingManagers.Add(manager);
            return manager;
        }

        private static LayoutPanel CreateDefaultLayout()
        {
            // A single horizontal panel, star-sized in both directions, so it fills the space it
            // is given.
            return new LayoutPanel
            {
                DockWidth = new GridLength(100, GridUnitType.Star),
                DockHeight = new GridLength(100, GridUnitType.Star),
                Orientation = Orientation.Horizontal,
            };
        }

        private static FrameworkElement CreateMiniAppsPanel(string pageName)
        {
            var panel = new WrapPanel();
            panel.SetBackgroundKey(BrushKeys.F1);
            string content = ReadMiniAppsConfig();
            // A missing or blank config gives a panel holding only a message text.
            if (string.IsNullOrWhiteSpace(content))
            {
                panel.Children.Add(new TextBlock
                {
                    Text = "未找到 MiniAppsConfig.json",
                    Margin = new Thickness(12)
                });
                return panel;
            }

            // JSON "null" gives an empty list and so an empty panel. Malformed JSON makes
            // DeserializeObject throw, and that propagates out of Open.
            var configList = JsonConvert.DeserializeObject<List<MiniAppConfigItem>>(content) ?? new List<MiniAppConfigItem>();
            foreach (var item in configList)
            {
                panel.Children.Add(CreateMiniAppButton(item, pageName));
            }

            return panel;
        }

        private static string ReadMiniAppsConfig()
        {
            // Lookup order: the resource embedded in LeftSideBarWidget's assembly, then the two
            // files below. The first one found wins, and null is returned if none exists.
            using (var stream = typeof(LeftSideBarWidget).Assembly.GetManifestResourceStream("Product.Voyager.LeftSideBar.config.MiniAppsConfig.json"))
            {
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }

            var paths = new[]
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LeftSideBar", "config", "MiniAppsConfig.json"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MiniAppsConfig.json"),
            };

            foreach (var path in paths)
            {
                if (System.IO.File.Exists(path))
                {
                    return System.IO.File.ReadAllText(path);
                }
            }

            return null;
        }

        private static Border CreateMiniAppButton(MiniAppConfigItem item, string pageName)
        {
            // Tag carries the tile's url. The border has thickness but no brush until MouseEnter
            // sets one.
            var border = new Border()
            {
                BorderThickness = new Thickness(1),
                Tag = item.url,
                Margin = new Thickness(5, 8, 0, 8),
                Width = 80,
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
            };

            var stackPanel = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            stackPanel.Children.Add(Weldalio.Plugins.PluginHelps.CreatePluginDisplayIcon(item.iconkey));

            var textBlock = new TextBlock()
            {
                Text = Languages.GetCurrentLanguageText(item.buttonname, false, false),
                FontSize = Theme.Fonts.Normal,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            }.SetForegroundKey(BrushKeys.Gray8);
            stackPanel.Children.Add(textBlock);

            border.Child = stackPanel;
            // Hover turns the border and label Blue6, and MouseLeave restores a transparent border
            // and a Gray8 label.
            border.MouseEnter += (s, _) =>
            {
                Weldalio.UI.Controls.BorderExtension.SetBorderBrushKey(border, BrushKeys.Blue6);
                textBlock.SetForegroundKey(BrushKeys.Blue6);
            };
            border.MouseLeave += (s, _) =>
            {
                Weldalio.UI.Controls.BorderExtension.SetBorderBrushKey(border, BrushKeys.Transparent);
                textBlock.SetForegroundKey(BrushKeys.Gray8);
            };
            border.MouseLeftButtonUp += (s, _) =>
            {
                // Tiles with an empty url ignore clicks. Otherwise the item's own BratenorID is
                // sent, then the url is asked for with "#common=" and PageLinkHelper.CommonParam
                // appended.
                if (!string.IsNullOrEmpty(item.url))
                {
                    // The page label comes from ModuleHost.CurrentPageName at click time, with no
                    // bottom-menu prefix.
                    WeldalioBratenor.Current.SendActionNew(item.BratenorID, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, ModuleHost.CurrentPageName == PageNames.QuotationPage ? "个股页边栏" : "表格页边栏", Helpers.GetSpecialResourceValue(item.buttonname));
                    App.Irp.Ask(IrpCommands.MSDUrl, false, $"{item.url}#common={PageLinkHelper.CommonParam}");
                }
            };

            return border;
        }
    }
}
