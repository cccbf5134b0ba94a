/*
 * Hosts a draggable tab control whose tabs get their content only when first selected. Keys found
 * in a fixed name-to-URL map share one embedded CEF browser, information tab names get a tabbed
 * browser widget, and keys that start with the Claw entry prefix get a container from the Lumi
 * container manager. Tab selection and page visibility drive a per-tab timer map: UpdateTimeDic
 * records when a tab was entered, and AddActionInPage reports the elapsed seconds and drops that
 * entry. The page also answers MCP tool and plugin-context queries, and selects a tab on a
 * sub-page-path command. Three smaller user controls each build one widget as their content.
 */
#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Weldalio.Sdk.WebIntegration;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Context.Interface.MCP;
using Microsoft.Scripting.Utils;
using PageNames = Weldalio.Context.Misc.PageNames;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class InformationPage : WidgetLayout, IMcpCapabilityProvider, IClawContext, IClawBasePage
    {
        /// <summary>
        /// One browser shared by every URL-mapped tab; ToUrlChrome creates it on first use and
        /// afterwards only changes its Url.
        /// </summary>
        private CefWinformBrowser _normevikCefWinform = null;
        /// <summary>
        /// Last tab reported through OnUserActionPush; it is compared by reference so that
        /// re-selecting the same tab pushes nothing.
        /// </summary>
        private DragTabItem _selectedDragTab;
        private string _componentId;
        private readonly Dictionary<string, DateTime> _tabAndEnterTimeMap = new Dictionary<string, DateTime>(); // 资讯Tab的切换进入时间，比如从一个tab切到另一个tab，那这个tab的停留时间就要计算上, <tab名称,进入时间>
        /// <summary>
        /// Keys are matched against a tab's QuoteName, and the same entries supply the pages of
        /// GetTabbedBrowserWidget.
        /// </summary>
        private readonly Dictionary<string, string> _defaultSelectedTabItems = new Dictionary<string, string>
        {
            {"问财", CommonDefine.raw_url_to_jump_iwencai_api},
            {"[新闻]-组合", CommonDefine.raw_url_to_jump_choice_news_combination_api},
            {"[新闻]-突发", CommonDefine.raw_url_to_jump_normevik_api},
            {"[新闻]-快讯", CommonDefine.raw_url_to_jump_choice_news_api},
            {"[新闻]-研究报告", CommonDefine.raw_url_to_jump_reseport_macro_strategic_api},
        };

        public string ClawPageName { get; set; }

        public SetableDragControl MainTab { get; set; }

        public string ClawEntryPrefix { get; set; }

        private void HandleLoadedEvent(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
            {
                UpdateTimeDic();
            }
        }
        
        private void UpdateTimeDic()
        {
            // Nothing is recorded when no tab is selected or the selection is not a TabItem.
            if (!(MainTab.SelectedItem is TabItem selectedItem))
            {
                return;
            }

            // Entries are keyed by header text, so a later entry for the same header overwrites
            // the earlier entry time.
            var tabName = selectedItem.Header.ToString();
            _tabAndEnterTimeMap[tabName] = NewProtocol.DataCenter.ServerTimeV2;
        }

        private void AddActionInPage()
        {
            if (_tabAndEnterTimeMap.Count <= 0)
            {
                return;
            }

            // Each call reports only the first entry; if the map holds several, the rest stay
            // until later calls.
            var previousTab = _tabAndEnterTimeMap.FirstOrDefault();
            var tabName = previousTab.Key;
            // Example: an entry time of 10:00:00 and a server time of 10:01:30.5 give 90.5
            // seconds, written as 90.50 by the F2 format.
            var totalSeconds = (NewProtocol.DataCenter.ServerTimeV2 - previousTab.Value).TotalSeconds;
            WeldalioBratenor.Current.SendActionInPage(
                24853,
                default(BratenorInputDevice),
                default(BratenorUserInput),
                default(BratenorBurying),
                $"个股.资讯_{tabName}时长：{totalSeconds:F2}秒");
            // Removing the entry means a second call with no new UpdateTimeDic reports nothing.
            _tabAndEnterTimeMap.Remove(tabName);
        }

        private void InitLayout()
        {
            this.Init();
            // The handler is the page's explicit IClawBasePage implementation, and it is invoked
            // on the UI thread.
            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent,
                ThreadOption.UIThread);
            MainTab.Init();
            foreach (var tabItem in this.MainTab.SaveableDragTabItems)
            {
                // Disables reset on every saved tab item after the control is initialised.
                tabItem.ResetEnable = false;
            }
        }

        protected virtual void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events bubble up from nested selectors, so only events whose source is a
            // SetableDragControl are handled.
            if (!(e.Source is SetableDragControl))
            {
                return;
            }

            if (MainTab.SelectedItem is SaveableDragTabItem tabItem)
            {
                // Content is built even while the page is hidden; only the user-action push below
                // needs the page to be visible.
                CreateTabItemContentByKey(tabItem);
            }

            if (!IsVisible)
            {
                return;
            }
            if (!(MainTab.SelectedItem is SaveableDragTabItem curTab) || curTab == _selectedDragTab)
            {
                return;
            }
            // The first push carries empty text because no earlier tab has been recorded.
            var additionalData = _selectedDragTab?.Header == null ? "" : $"资讯 Tab 切换：{_selectedDragTab.Header} -> {curTab.Header}";
            _selectedDragTab = curTab;
            WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(additionalData, this);
        }
        
        public string[] GetMcpTools()
        {
            return new[]{"getStockInfoEvents"};
        }

        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            // An already-filled tab is not rebuilt; for a URL-mapped tab the shared browser is
            // pointed at its URL again and the stay timer is restarted.
            if (dragTabItem.Content != null)
            {
                if(_defaultSelectedTabItems.TryGetValue(dragTabItem.QuoteName, out var str))
                {
                    ToUrlChrome(str);
                    // The previous stay is reported before this tab's entry time is recorded; in
                    // the reverse order the new entry could be overwritten or reported at once.
                    AddActionInPage();
                    UpdateTimeDic();
                }
                return;
            }

            var dockingName = dragTabItem.QuoteName;
            var frameworkElement = this.CreateTabItemContent(dockingName, dragTabItem);
            dragTabItem.Content = frameworkElement;
        }

        protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            // Cleared first so that only the Claw prefix branch marks the tab as a Lumi item.
            dragTabItem.IsLumiItem = false;
            // A key that matches none of the branches leaves the tab with this empty element.
            FrameworkElement frameworkElement = new FrameworkElement();
            if (_defaultSelectedTabItems.TryGetValue(dockingName, out var str))
            {
                // A WPF element can have only one logical parent, so the shared browser is
                // detached from the tab that hosts it before it is placed in this one.
                if (_normevikCefWinform?.Parent is ContentControl previousOwner)
                {
                    previousOwner.Content = null;
                }
                frameworkElement = this.ToUrlChrome(str);
                this.AddActionInPage();
                this.UpdateTimeDic();
            }
            else if (IsInformationTabKey(dockingName))
            {
                frameworkElement = GetTabbedBrowserWidget();
            }
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                // The text after the prefix is the container key; for example, a prefix "claw_"
                // and a key "claw_abc" look up "abc".
                frameworkElement = LumiWidgetContainerManager.GetInstance().GetContainer(dockingName.Substring(ClawEntryPrefix.Length));
            }

            // The content is also set here, so an override or a direct call fills the tab without
            // relying on the caller.
            dragTabItem.Content = frameworkElement;
            return frameworkElement;
        }

        /// <summary>
        /// Whether the key is one of the information page's tab names (<see cref="TabNames.InformationPage"/>),
        /// whose tabs show the page's tabbed browser.
        /// </summary>
        private static bool IsInformationTabKey(string key)
        {
            // Uses reflection to read the public fields of the nested type and compares each value
            // with the key through object Equals, so only an exact string match counts.
            return typeof(TabNames.InformationPage).GetFields().Any(field => Equals(field.GetValue(null), key));
        }

        /// <summary>
        /// The content of an information tab: a tabbed browser of the page's web pages, each under its
        /// caption. An edition's page gives its own pages.
        /// </summary>
        protected virtual Widget GetTabbedBrowserWidget()
        {
            // Each map entry becomes one page whose caption text and caption key are both the
            // entry's name.
            Widget tabbedBrowser = ModuleHost.CreateWidget(WidgetKeys.TabbedWebBrowser);
            tabbedBrowser.CastGroup = WidgetGroups.InLayout;
            (tabbedBrowser as IUrlsSettable).urls = _defaultSelectedTabItems
                .Select(item => new Tuple<TextMapping, string>(new TextMapping(item.Key, item.Key), item.Value)).ToList();
            return tabbedBrowser;
        }

        private CefWinformBrowser ToUrlChrome(string url)
        {
            if (_normevikCefWinform == null)
            {
                // The browser is built once, with two dispatch types and a white background.
                _normevikCefWinform = new CefWinformBrowser(DispatchType.AddStockexchange, DispatchType.EnableIwencaiStockSelection)
                                       {
                                           Background = System.Windows.Media.Brushes.White
                                       };
            }

            // The instance is reused on every call; only the URL it loads changes.
            _normevikCefWinform.Url = url;
            return _normevikCefWinform;
        }

        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            // The method contains no await, so it completes synchronously. The tab list joins only
            // string headers that are not empty, and a URL is given only for a tab found in the
            // URL map.
            return new Dictionary<string, object>(){
                {"ComponentId", ComponentId},
                {"ComponentName", "资讯页"},
                {"AvaiableTabItem", string.Join("、", MainTab.Items.Select(item => (item as TabItem)?.Header as string).Where(item=>!string.IsNullOrEmpty(item)))},
                {"CurrentTabItem", (MainTab.SelectedItem as TabItem)?.Header as string},
                {"CurrentTabItemUrl", MainTab.SelectedItem is SaveableDragTabItem saveableDragTabItem && _defaultSelectedTabItems.TryGetValue(saveableDragTabItem.QuoteName, out var url) ? url : null},
            }; 
        }

        public string ComponentId
        {
            get
            {
                // The GUID is created on first read and then stays fixed for the page's lifetime.
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }

        private void OnSubPagePathExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            sub_page_path_args args = e.Parameter as sub_page_path_args;
            // Commands aimed at other pages are ignored.
            if (PageNames.InfoPage != args.page_name)
                return;
            foreach (TabItem tab_item in MainTab.Items)
            {
                string header = tab_item.Header as string;
                // The first tab whose header equals the primary key is selected; if none matches,
                // the selection does not change.
                if (header != null && header == args.primary_key)
                {
                    tab_item.IsSelected = true;
                    MainTab.SelectedItem = tab_item;
                    return;
                }
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The page becomes focusable and takes focus each time it is shown.
                Focusable = true;
                Focus();
            }
            // Hiding the page closes the current tab's stay; showing it restarts the tab timer and
            // logs an entry event.
            if (!IsVisible)
            {
                AddActionInPage();
            }
            else
            {
                UpdateTimeDic();
                WeldalioBratenor.Current.SendActionInPage(
                    24853,
                    default(BratenorInputDevice),
                    default(BratenorUserInput),
                    default(BratenorBurying),
                    "个股.资讯_入口");
            }
        }
    }

    public class IntelligentGroupingPage : UserControl
    {
        public IntelligentGroupingPage(PoolType poolType)
        {
            MakeRootLayouter();
            // Widget creation is queued at Loaded priority, so it runs after the constructor
            // returns and replaces whatever content exists at that time.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var c = ModuleHost.CreateWidget(WidgetKeys.KycChoose);
                Content = c;
            }), DispatcherPriority.Loaded);
        }

        public RecursiveLayouter MakeRootLayouter()
        {
            return new RecursiveLayouter { Background = System.Windows.Media.Brushes.Yellow };
        }
    }

    internal class IwencaiPage : UserControl
    {
        public IwencaiPage()
        {
            {
                // A tabbed browser with a single fixed page, captioned by the text mapping.
                var web_tabber = ModuleHost.CreateWidget(WidgetKeys.TabbedWebBrowser);
                web_tabber.CastGroup = WidgetGroups.InLayout;
                (web_tabber as IUrlsSettable).urls = new List<Tuple<TextMapping, string>>
                {
                    new Tuple<TextMapping, string>(new TextMapping("i问财", "Product.Iwencai"),
                        "http://www.Iwencai.com")
                };
                this.Content = web_tabber;

                // Each time the command executes, its string parameter becomes the URL of the
                // tabbed browser's active control; every constructed page adds its own handler.
                ConsoleCommands.Iwencai_url_change_cast.command_binding.Executed += (sender, e)=>{
                    var args = e.Parameter as string;
                    (web_tabber as i_active_gettable).active_conrol.Url = args ;
                };
            }
        }
    }

    public class IwencaiSelectedHomePage : UserControl
    {
        public IwencaiSelectedHomePage()
        {
            var dockPanel = new DockPanel();
            // The selected-securities widget is the DockPanel's only child, so it fills the page.
            var selectionWidget = ModuleHost.CreateWidget(WidgetKeys.IwencaiSelectedSecurities);
            dockPanel.Children.Add(selectionWidget);
            Content = dockPanel;
        }
    }
}
