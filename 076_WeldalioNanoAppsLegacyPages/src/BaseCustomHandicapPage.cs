/*
 * Hosts an abstract WPF page of drag tabs, capped at four, where each tab holds its own docking
 * layout. A tab's layout is built only when the tab is first selected: InitDockingManagerPage
 * creates a PluginDockingManager seeded from the subclass's LoadDefaultDockingManager and the
 * page's current Security. Tabs added by the user get an empty layout that is saved at once, and
 * removing a tab deletes its saved configuration. Layout editing events show or hide a state logo
 * on the owning tab. Tab actions, the toolbox button and window closing each report an action
 * under the shared action id.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Layout;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ContentSecurity;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using SecurityAppId = Weldalio.Sdk.ContentSecurity.SecurityAppId;

namespace Weldalio.NanoApps.LegacyPages
{
    public abstract class BaseCustomHandicapPage : Border, ISecuritySettable
    {
        private const int IndividualStockActionId = 24945;

        /// <summary>
        /// Starts as Security.BadSecurity. The setter only stores the value, so children get it
        /// only from the Loaded sync or when a tab's layout is first built.
        /// </summary>
        private Security _security;
        private CustomWidgetSettingBox _customSettingBox;
        /// <summary>
        /// Docking managers created by this page, from the add-tab path and from the lazy
        /// first-selection path; removing a tab takes its manager out again.
        /// </summary>
        private readonly List<SaveableDockingManager> _dockingManagerWrappings;
        protected readonly SaveableDragTabControl _saveableDragTabControl;
        protected readonly WeldalioIcon _toolBoxButton;

        // 当前激活的DragTabItem
        protected DragTabItem _selectedDragTab;

        /// <summary>
        /// Read from the base constructor, before any subclass constructor body runs, so an
        /// override must not depend on subclass fields set there.
        /// </summary>
        protected virtual string QUOTEKEY { get;}
        #region init

        protected BaseCustomHandicapPage()
        {
     
            _security = Security.BadSecurity;
            _dockingManagerWrappings = new List<SaveableDockingManager>();
            _toolBoxButton = new WeldalioIcon("DrawingGroup.ModuleToolBox")
            {
                Margin = new Thickness(0, 0, 8, 0),
                IconStretch = Stretch.Uniform
            };
            // MaxTabCount of 4 limits how many tabs the user can hold at once.
            _saveableDragTabControl = new SaveableDragTabControl(QUOTEKEY)
            {
                BorderThickness = new Thickness(0),
                MaxTabCount = 4,
                NewItemsMaxWidth = 100,
                NewItemsMinWidth = 80,
            };
            _saveableDragTabControl.RightSettingContent = _toolBoxButton;
            // Each content check is passed through CheckBefore, which awaits the content security
            // tip for the Advice app id and returns its result unchanged.
            _saveableDragTabControl.CheckBefore = CheckBefore;
            // Subscribes on Application.Current.MainWindow, so a main window must already exist
            // when the page is constructed.
            Application.Current.MainWindow.Closing += MainWindow_Closing;
            Loaded += BaseCustomEditPage_Loaded;
            _toolBoxButton.PreviewMouseLeftButtonDown += ToolBoxButton_PreviewMouseLeftButtonDown;
            _saveableDragTabControl.SelectionChanged += MainTabControl_SelectionChanged;
            _saveableDragTabControl.OnAddItem += MainTabControl_AddItemHandle;
            _saveableDragTabControl.OnRemoveItem += MainTabControl_RemoveItemHandle;
            _saveableDragTabControl.OnRenameItem += MainTabControl_RenameItemHandle;
            _saveableDragTabControl.OnItemMoved += MainTabControl_MovedItemHandle;
            Child = _saveableDragTabControl;
        }

        #endregion

        #region memthod

        public static async Task<bool> CheckBefore(FrameworkElement frameworkElement, string content)
        {
            return await ContentSecurityTip.ContentSecurityTipAsync(SecurityAppId.Advice, content, frameworkElement);
        }

        // 应用关闭事件
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // 盘口-【标签名】-组件数量
            foreach (var item in _saveableDragTabControl.Items)
            {
                // Tabs never selected still have null Content because layouts are built lazily, so
                // they are skipped and report no count.
                if (item is DragTabItem dragTabItem &&
                    dragTabItem.Content is DockingManager dockingManager)
                {
                    // Counts every LayoutContent under the root panel; for example, a tab holding
                    // three panes reports the string "3".
                    string counts = dockingManager.GetLayoutContentFromRootPanel<LayoutContent>().Count().ToString();
                    WeldalioBratenor.Current.SendActionNew(IndividualStockActionId, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new string[] { "个股", "盘口", dragTabItem.Header.ToString(), "组件数量", counts });
                    //日志统计
                    Logger.Info("个股_盘口_" + dragTabItem.Header.ToString() + "_组件数量." + counts.ToString(), true);
                }
            }
           
        }

        private void BaseCustomEditPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Queued at Background priority instead of running inside the Loaded handler, so it
            // runs after pending work of higher priority.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var groupableWidget in this.FindLogicChildren<ISecuritySettable>())
                {
                    // Only InLayout widgets other than the page itself are touched, and only when
                    // their Security differs, which avoids redundant setter calls.
                    if (groupableWidget is IGroupable groupable &&
                        groupable.CastGroup == WidgetGroups.InLayout &&
                        groupableWidget != this &&
                        groupableWidget.Security != Security)
                    {
                        groupableWidget.Security = Security;
                    }
                }

                foreach (var plugin in this.FindLogicChildren<IPluginBusiness>())
                {
                    // Plugins that cannot take Security directly get it as a PluginSecurityArgs
                    // message instead, so each child is served by at most one of the two loops.
                    if (plugin is IGroupable groupable &&
                        groupable.CastGroup == WidgetGroups.InLayout &&
                        plugin != this &&
                        plugin is not ISecuritySettable)
                    {
                        plugin.ReceviceMessage(new PluginSecurityArgs(null, null) { CastSecurity = Security });
                    }
                }
            }), DispatcherPriority.Background);
        }

        private void MainTabControl_AddItemHandle(object sender, DragTabItemEventArgs e)
        {
            // Assumes the added item is a SaveableDragTabItem, since its QuoteName names the new
            // layout.
            var dragTabItem = e.DragTabItem as SaveableDragTabItem;
            // New tabs get an empty layout with the same LayoutFlag as lazily built ones, and they
            // are wired to the same editing handlers.
            var dockingManager = new CustomEmptyItem(dragTabItem.QuoteName) { LayoutFlag = 1, };
            dockingManager.LayoutEditting += Docking_LayoutEditting;
            dockingManager.LayoutEditted += Docking_LayoutEditted;
            _dockingManagerWrappings.Add(dockingManager);
            dragTabItem.Content = dockingManager;
            // Saved at once so the new tab's configuration exists before any edit.
            dockingManager.Save();
            WeldalioBratenor.Current.SendActionNew(IndividualStockActionId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "盘口", "新建标签"});
        }

        private void MainTabControl_RemoveItemHandle(object sender, DragTabItemEventArgs e)
        {
            var dragTabItem = e.DragTabItem;
            // A loaded layout is closed and deletes its own config. A tab that was never opened
            // has no manager, so its config is deleted by QuoteName instead.
            if (dragTabItem.Content is SaveableDockingManager dockingManager)
            {
                dockingManager.CloseAllElement();
                _dockingManagerWrappings.RemoveAll(it => it == dockingManager);
                dockingManager.DeleteConfig();
            }
            else if (dragTabItem is SaveableDragTabItem dragTabCompetition)
            {
                SaveableDockingManager.DeleteConfig(dragTabCompetition.QuoteName);
            }
            string headerName = dragTabItem.Header.ToString();
            PageMenuItemClickWeldalioBratenor(headerName, "删除 " + headerName + " 页面");
        }

        private void MainTabControl_RenameItemHandle(object sender, DragTabItemEventArgs e)
        {
            var dragTabItem = e.DragTabItem as SaveableDragTabItem;
            PageMenuItemClickWeldalioBratenor(dragTabItem.FullName, "重命名 " + dragTabItem.FullName);
        }
        private void MainTabControl_MovedItemHandle(object sender, DragTabItemEventArgs e)
        {
            var dragTabItem = e.DragTabItem;
            WeldalioBratenor.Current.SendActionNew(IndividualStockActionId, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse, new string[] { "个股", "盘口", dragTabItem.Header.ToString(), "平移" });
        }
        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectDragTabItem = _saveableDragTabControl.SelectedItem as DragTabItem;
            // Selection changes bubble up from nested selectors, so only events from the drag tab
            // control itself are processed; others are marked handled and dropped.
            if (e.Source is not DragTabControl || selectDragTabItem == null)
            {
                e.Handled = true;
                return;
            }
            // First selection is where a tab's layout is built.
            if (selectDragTabItem.Content == null)
            {
                InitDockingManagerPage(selectDragTabItem);
            }
            // _selectedDragTab holds the last reported tab, so reselecting the same tab or a
            // change while hidden sends no action.
            if (IsVisible && selectDragTabItem != _selectedDragTab)
            {
                _selectedDragTab = selectDragTabItem;
                WeldalioBratenor.Current.SendActionNew(IndividualStockActionId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", _selectedDragTab.Header.ToString() });
            }
        }

        private void ToolBoxButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The setting box is a shared instance, so the same button toggles it shown or hidden.
            if (CustomSettingBox.IsVisible)
            {
                CustomSettingBox.Hide();
                return;
            }
            CustomSettingBox.Show();
            WeldalioBratenor.Current.SendActionNew(IndividualStockActionId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "盘口", "组件库" });
        }

        private void Docking_LayoutEditted(object sender, EventArgs e)
        {
            if (sender is SaveableDockingManager docking &&
                IsVisible
                )
            {
                // The logo is hidden through the dispatcher synchronously, on the UI thread that
                // owns the tab.
                Dispatcher.Invoke(() =>
                {
                    if (docking.Parent is DragTabItem dragTabItem)
                    {
                        dragTabItem.SetStateLogoVisible(Visibility.Collapsed);
                    }
                });
            }
        }
        private void Docking_LayoutEditting(object sender, EventArgs e)
        {
            if (sender is SaveableDockingManager docking &&
                IsVisible
                )
            {
                if (docking.Parent is DragTabItem dragTabItem)
                {
                    dragTabItem.SetStateLogoVisible(Visibility.Visible);
                }
            }
        }
        /// <summary>
        /// Supplies the default layout for a tab whose name is dockingName; it is called only
        /// through the factory passed to Init.
        /// </summary>
        protected abstract LayoutPanel LoadDefaultDockingManager(string dockingName);

        private void InitDockingManagerPage(DragTabItem dragTabItem)
        {
            if (dragTabItem is not SaveableDragTabItem saveableDragTabItem) return;
            var dockingName = saveableDragTabItem.QuoteName;
            var pluginDockingManager = new PluginDockingManager(dockingName) { LayoutFlag = 1 };
            pluginDockingManager.LayoutEditting += Docking_LayoutEditting;
            pluginDockingManager.LayoutEditted += Docking_LayoutEditted;
            // The default layout is passed as a factory together with the Security current at this
            // moment; later Security changes are not forwarded here.
            pluginDockingManager.Init(()=>LoadDefaultDockingManager(dockingName),Security);
            dragTabItem.Content = pluginDockingManager;
            _dockingManagerWrappings.Add(pluginDockingManager);
        }

#endregion
        #region property

        /// <summary>
        /// Fetched from CustomPageManager.Instance on first use and cached once it is non-null.
        /// </summary>
        private CustomWidgetSettingBox CustomSettingBox
        {
            get
            {
                if (_customSettingBox == null)
                {
                    _customSettingBox = CustomPageManager.Instance.CustomWidgetSettingBox;
                }
                return _customSettingBox;
            }
        }

        public Security Security
        {
            get { return _security; }
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;
            }
        }
        #endregion
        /// <summary>
        /// Reports a tab menu action, carrying the page name and the menu item text as the last two
        /// parts of the action.
        /// </summary>
        protected static void PageMenuItemClickWeldalioBratenor(string pageName, string menuItemName)
        {
            WeldalioBratenor.Current.SendActionNew(IndividualStockActionId, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "盘口", pageName, "菜单", menuItemName });
        }
    }
}
