/*
 * Hosts a tab page whose tab contents are built only when a tab is first selected. The selection
 * handler calls CreateTabItemContentByKey, which asks the overridable CreateTabItemContent for a
 * widget container keyed by the tab's QuoteName with ClawEntryPrefix cut off. While the page is
 * visible, each switch to a different tab is also pushed to the client context manager as a user
 * action. InitLayout initialises the page and MainTab, subscribes to debug-window events and turns
 * off reset on every saved tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Api.Quotes;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.LayoutManager;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;

using IDockingPoolCenter = Weldalio.LayoutManager.IDockingPoolCenter;
using IFloatingDockCenter = Weldalio.LayoutManager.IFloatingDockCenter;
using IStyleCenter = Weldalio.LayoutManager.IStyleCenter;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Weldalio.UI;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Widgets;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class CustomPage : WidgetLayout, IClawBasePage
    {
        #region MyRegion

        public string ClawPageName { get; set; }

        /// <summary>
        /// Tab control whose selected item drives lazy content creation and action reporting.
        /// </summary>
        public SetableDragControl MainTab { get; set; }

        /// <summary>
        /// Cut from the front of each tab's QuoteName to form the container key, so every QuoteName
        /// must be at least this long.
        /// </summary>
        public string ClawEntryPrefix { get; set; }

        #endregion

        #region 成员变量

        /// <summary>
        /// Last tab reported as a user action; it is compared by reference, so reselecting the same
        /// tab pushes nothing.
        /// </summary>
        DragTabItem _selectedDragTab;
        #endregion

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as list boxes inside a tab,
            // so only events raised by a TabControl are handled.
            if (!(e.Source is TabControl))
            {
                return;
            }
            SaveableDragTabItem selectedTab = MainTab.SelectedItem as SaveableDragTabItem;
            // Content stays null until first selection, so a tab's container is only built when
            // the tab is shown.
            if (selectedTab != null && selectedTab.Content == null)
            {
                CreateTabItemContentByKey(selectedTab);
            }

            if (IsVisible)
            {
                SaveableDragTabItem dragTabItem = MainTab.SelectedItem as SaveableDragTabItem;
                if (dragTabItem != null && dragTabItem != _selectedDragTab)
                {
                    // The first reported switch has no previous header and pushes an empty action;
                    // going from tab A to tab B pushes text ending in "A -> B".
                    var action = _selectedDragTab?.Header == null ? "" : $"环球 Tab 切换：{_selectedDragTab.Header} -> {dragTabItem.Header}";
                    _selectedDragTab = dragTabItem;
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(action, null);
                }
            }
        }

        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            if (dragTabItem.Content != null)
            {
                return;
            }

            string key = dragTabItem.QuoteName;
            var tabItemContent = CreateTabItemContent(key, dragTabItem);
            dragTabItem.Content = tabItemContent;
        }

        protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            dragTabItem.ResetEnable = false;
            dragTabItem.IsLumiItem = true;
            // Example: with prefix "G_" and QuoteName "G_Chart" the container key is "Chart"; a
            // name shorter than the prefix makes Substring throw.
            var container = LumiWidgetContainerManager.GetInstance().GetContainer(dockingName.Substring(ClawEntryPrefix.Length));
            dragTabItem.Content = container;
            // Tag keeps the full name, prefix included.
            container.Tag = dockingName;
            return container;
        }

        private void InitLayout()
        {
            this.Init();
            // Debug-window events are delivered on the UI thread, so the handler may touch
            // controls directly.
            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);
            MainTab.Init();
            foreach (var item in MainTab.SaveableDragTabItems)
            {
                item.ResetEnable = false;
            }
        }
    }
}
