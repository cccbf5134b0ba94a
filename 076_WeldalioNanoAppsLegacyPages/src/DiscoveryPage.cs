/*
 * Tabbed discovery page that builds each tab's content lazily from the tab's QuoteName key. A key
 * can match one of the built-in pages. It can start with ClawEntryPrefix and map to a container
 * from LumiWidgetContainerManager. Or it can equal the id of a WebAppsData.appList entry, which
 * gets a new browser widget navigating to that app's URL. OpenNewUrl adds app tabs and persists
 * the tab set, and selection changes fill empty tabs and report switches to IClientContextManager.
 * The page also reports its tabs and current URL as context and forwards refreshes to logical
 * children implementing IDiscoveryModifyRec.
 */
using LightweightJsonConverter;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Weldalio.NanoApps.LegacyPages
{
    public class DiscoveryPage : WidgetLayout, IOpenNewWebPage, IDiscoveryModifyNotity, IMcpCapabilityProvider, IClawContext, IClawBasePage
    {
        public string ClawPageName { get; set; }
        public SetableDragControl MainTab { get; set; }
        public string ClawEntryPrefix { get; set; }

        /// <summary>
        /// Last tab reported as selected. It is updated only while the page is visible, so switches
        /// made while hidden are not reported.
        /// </summary>
        private DragTabItem _selectedDragTab;
        /// <summary>
        /// Backing field for ComponentId, filled on first read.
        /// </summary>
        private string _componentId;

        /// <summary>
        /// One instance of each built-in page, created along with this page. CreateTabItemContent
        /// finds them by comparing the tab key with Tag, so these Tags must equal the docking names
        /// the tabs use.
        /// </summary>
        private readonly List<FrameworkElement> _moduleGroupsManager = new List<FrameworkElement>()
        {
            new DefaultPage {Tag="DiscoveryPage.IndexPage"},
            new FinancingPage {Tag="DiscoveryPage.FinancingPage"},
            new CreationPlatformPage{Tag = "DiscoveryPage.CreationPage"},
        };

        #region 插件事件处理
        private void OnCloseWeb(object sender, DragTabItemEventArgs e)
        {
            // Claw tabs, whose QuoteName starts with ClawEntryPrefix, are skipped; for any other
            // closed tab whose content exposes a CEF control, that control is disposed.
            var dragTabItem = e.DragTabItem as SaveableDragTabItem;
            if (dragTabItem != null && !dragTabItem.QuoteName.StartsWith(ClawEntryPrefix))
            {
                (dragTabItem?.Content as IGetCefWebControl)?.GetCefWebControl().CefDisposed();
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) 
        {
            // SelectionChanged bubbles up from nested selectors such as lists or inner tabs; only
            // events raised by a TabControl are handled here.
            if (!(e.Source is TabControl))
            {
                return;
            }

            var currentTabItem = MainTab.SelectedItem as SaveableDragTabItem;
            // A tab that was restored or added without content gets its content the first time it
            // becomes selected.
            if (currentTabItem != null && currentTabItem.Content == null)
            {
                this.CreateTabItemContentByKey(currentTabItem);
            }

            if (this.IsVisible)
            {
                var dragTabItem = MainTab.SelectedItem as SaveableDragTabItem;
                if (dragTabItem != null && dragTabItem != this._selectedDragTab)
                {
                    // The first reported switch has no previous header and pushes empty text;
                    // moving from a tab headed A to one headed B pushes the switch message ending
                    // in A -> B.
                    String actionContent = _selectedDragTab?.Header == null ? "" : $"发现 Tab 切换：{_selectedDragTab.Header} -> {dragTabItem.Header}";

                    this._selectedDragTab = dragTabItem;
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(actionContent, null);
                }
            }
        }
        #endregion
        /// <summary>
        /// Content is built only once per tab; a tab that already has Content is left unchanged.
        /// </summary>
        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            if (dragTabItem.Content != null)
            {
                return;
            }

            var dockingName = dragTabItem.QuoteName;
            // 如果可以找到它的内容，它就会给它的容器添加内容
            var item = this.CreateTabItemContent(dockingName, dragTabItem);
            // CreateTabItemContent already sets Content for most keys, but the app-browser branch
            // returns early, so this assignment is what attaches app browsers.
            dragTabItem.Content = item;
        }

        /// <summary>
        /// 根据停靠控件的 Key的生成它的内容
        /// </summary>
        protected virtual FrameworkElement CreateTabItemContent(String dockingName, SaveableDragTabItem dragTabItem)
        {
            // Reset on each build; only the claw branch marks the tab as a Lumi item.
            dragTabItem.IsLumiItem = false;
            var CreateItem = _moduleGroupsManager.FirstOrDefault(item =>
            {
                var tag = item.Tag as String;
                return tag != null && String.Equals(dockingName, tag);
            });

            // The index page gets a new DefaultPage each time rather than the instance held in the
            // list.
            if (dockingName == "DiscoveryPage.IndexPage")
            {
                CreateItem = new DefaultPage();
            }
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                // The container key is the tab key with the prefix removed; with a prefix of Claw.
                // the key Claw.abc requests container abc.
                CreateItem = Singleton<LumiWidgetContainerManager>.GetInstance().GetContainer(dockingName.Substring(ClawEntryPrefix.Length));
            }
            else
            {
                // App tabs are keyed by the app id as a string, which matches the QuoteName that
                // OpenNewUrl assigns.
                var appState = WebAppsData.appList.FirstOrDefault(item =>
                {
                    return item.id.ToString() == dockingName;
                });
                if (appState != null)
                {
                    // The browser widget navigates with HTTPS enforcement turned off, and its tab
                    // header then follows the page title.
                    var NewWebBrowser = ModuleHost.CreateWidget(WidgetKeys.DiscoveryWebBrower);
                    NewWebBrowser.CastGroup = WidgetGroups.InLayout;

                    (NewWebBrowser as IGetCefWebControl).GetCefWebControl().EnableHttps = false;
                    (NewWebBrowser as IGetCefWebControl).GetCefWebControl().Navigate(appState.Url);
                    (NewWebBrowser as IGetCefWebControl).GetCefWebControl().WebBrowserTitleChanged += (sender, e) =>
                    {
                        // Title updates are ignored until the widget is parented to a tab, and
                        // also while the title is empty.
                        TabItem tabItem = NewWebBrowser.Parent as TabItem;
                        if (tabItem != null && !String.IsNullOrEmpty(e.Title))
                            (tabItem as SaveableDragTabItem).Header = e.Title;
                    };
                    // Tag and Content are not set on this path; CreateTabItemContentByKey assigns
                    // the returned widget as content.
                    return NewWebBrowser;
                }
            }

            // Unknown keys, including app ids missing from appList, get an empty FrameworkElement,
            // so the tab has non-null content and is not rebuilt on later selections.
            if (CreateItem == null)
            {
                CreateItem = new FrameworkElement();
            }
            dragTabItem.Content = CreateItem;
            // Tagging with the docking name keeps the content matchable by key; for the shared
            // built-in pages this writes back the same value.
            CreateItem.Tag = dockingName;
            return CreateItem;
        }

        public void InsertNewWeb(String url)
        {
        }

        public void OpenNewUrl(WebAppItem AppItem)
        {
            try
            {
                // QuoteName carries the app id so CreateTabItemContent can later find the app; the
                // tab starts with no content.
                SaveableDragTabItem saveableDragTabItem = new SaveableDragTabItem() { Header = AppItem.Url, QuoteName = AppItem.id.ToString(), FullName = AppItem.Url, MinWidth = MainTab.NewItemsMinWidth, MaxWidth = MainTab.NewItemsMaxWidth, IsOnlyRemove = true };
                MainTab.Items.Add(saveableDragTabItem);
                saveableDragTabItem.IsSelected = true;

                MainTab.SelectedItem = saveableDragTabItem;
                // 操作上报
                WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>()?.OnUserActionPush("发现页新增Tab页: " + AppItem.name, this);
                // Saving is queued at Background priority, so it runs after the dispatcher has
                // processed the add and the selection.
                MainTab.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    MainTab.SaveSerializedData();
                }));
            }
            catch (Exception ex)
            {
                // Failures are logged here rather than thrown to the caller.
                Weldalio.Core.Protocols.Logger.Error("OpenNewUrl failed: " + ex, true);
            }
        }

        /// <summary>
        /// MCP 能力提供者实现：返回当前页面支持的工具列表
        /// </summary>
        public string[] GetMcpTools()
        {
            // Only one tool name is advertised.
            return new string[]
            {
                "inspectPage"
            };
        }

        public void NotifyToDefault(RefreshType type, Object data)
        {
            // Searches the logical tree below this page, so only widgets currently attached to it
            // are refreshed.
            IEnumerable<IDiscoveryModifyRec> widgets = this.FindLogicChildren<IDiscoveryModifyRec>();
            foreach (IDiscoveryModifyRec recitem in widgets)
            {
                recitem.RefreshDefault(type, data);
            }
        }

        public void NotifyToControl(OpType type, Object data)
        {
            // Same broadcast as NotifyToDefault, but it calls RefreshControl with an operation
            // type.
            IEnumerable<IDiscoveryModifyRec> widgets = this.FindLogicChildren<IDiscoveryModifyRec>();
            foreach (IDiscoveryModifyRec recitem in widgets)
            {
                recitem.RefreshControl(type, data);
            }
        }

        /// <summary>
        /// There is no await, so the dictionary is built synchronously on the calling thread and
        /// returned as a completed task.
        /// </summary>
        public async Task<Dictionary<string, Object>> GetPluginContext()
        {
            var list = new List<string>();
            // Only SaveableDragTabItem tabs contribute their header text.
            foreach (var tabItem in MainTab.Items)
            {
                if (tabItem is SaveableDragTabItem tab)
                {
                    list.Add(tab.Header.ToString());
                }
            }
            var dragTabItem = MainTab.SelectedItem as SaveableDragTabItem;
            string currentSelectedUrl;
            // The URL is read only when the selected tab's content exposes a CEF control;
            // otherwise an empty string is reported.
            if (dragTabItem != null && dragTabItem.Content is IGetCefWebControl control)
            {
                currentSelectedUrl = control.GetCefWebControl().Url;
            }
            else
            {
                currentSelectedUrl = "";
            }

            // With no selected tab, or no header, the current item is reported as --.
            var dictionary = new Dictionary<string, Object>
            {
                { "ComponentId", ComponentId },
                { "ComponentName", "发现页" },
                { "AvaibleTabitem", list },
                { "CurrentSelectItem", (MainTab.SelectedItem as SaveableDragTabItem)?.Header?.ToString() ?? "--" },
                { "CurrentSelectUrl", currentSelectedUrl }
            };
            return dictionary;
        }

        public string ComponentId
        {
            get
            {
                // Generated once per instance, so every context report from the same page carries
                // the same id.
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }
    }
}
