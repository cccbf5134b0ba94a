/*
 * Hosts the UK stock page as a tab control whose tab contents are built lazily, keyed by each
 * tab's QuoteName, the first time the tab is selected. Four fixed names map to block tables, each
 * placed beside two charts in a three-pane layout. Names that start with ClawEntryPrefix map to
 * containers from LumiWidgetContainerManager. Selection and visibility changes report navigation
 * through WeldalioBratenor and push a user-action message for tab switches. The right column width
 * is shared by every layout this page builds and is stored when the splitter is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Weldalio.CompositeControl;
using Weldalio.Context;
using Weldalio.DataVisualization.Component;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using System.Windows;
using Weldalio.Table;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class UKPage : UserControl, IClawBasePage
    {
        public string ClawPageName { get; set; }

        public SetableDragControl MainTab { get; set; }

        public string ClawEntryPrefix { get; set; }

        /// <summary>
        /// Width of the right pane in each layout that make_layouter builds. It is updated when a
        /// splitter drag ends, so tabs built later start at that width.
        /// </summary>
        GridLength right_column_length;

        /// <summary>
        /// Last tab reported in a user-action message. It is compared with the new selection, so
        /// repeated events for the same tab push nothing.
        /// </summary>
        DragTabItem _selectedDragTab;

        /// <summary>
        /// Searched by CreateTabItemContent for a control whose Tag equals the docking name, before
        /// any new one is built.
        /// </summary>
        private readonly List<ModuleGroupContentControl> _moduleGroupsManager = new List<ModuleGroupContentControl>();

        /// <summary>
        /// When the page becomes visible, it reinitializes tracking info and reports the selected
        /// tab as navigation. Becoming hidden does nothing.
        /// </summary>
        private void UKPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.IniBratenorInfo();
                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
            }
        }

        void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selectors inside tab content would also reach this
            // handler. Only events whose source is a TabControl are handled.
            if (e.Source is not TabControl)
                return;

            if (IsVisible)
            {
                //emulate page sdklogger
                this.IniBratenorInfo();

                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
            }

            // Tabs are filled lazily: content is created only when a selected tab still has none.
            var drag = MainTab.SelectedItem as SaveableDragTabItem;
            if (drag != null && drag.Content == null)
            {
                CreateTabItemContentByKey(drag);
            }

            if (IsVisible)
            {
                if (MainTab.SelectedItem is SaveableDragTabItem drag1 && drag1 != _selectedDragTab)
                {
                    // On the first reported switch there is no previous header, so the message is
                    // empty. After that, the message names the old and new headers.
                    var bratenor1 = _selectedDragTab?.Header == null
                        ? ""
                        : $"英股 Tab 切换：{_selectedDragTab.Header} -> {drag1.Header}";
                    _selectedDragTab = drag1;
                    WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(bratenor1, this);
                }
            }
        }

        void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            // Repeats the caller's null check, so a direct call never replaces existing content.
            if (dragTabItem.Content != null)
                return;

            string name = dragTabItem.QuoteName;
            var wd = CreateTabItemContent(name, dragTabItem);
            dragTabItem.Content = wd;
        }
        
        protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            dragTabItem.IsLumiItem = false;

            // Reuses a cached control tagged with this name. The ??= in the fixed branches builds
            // a new control only when no cached one was found.
            FrameworkElement wd =
                _moduleGroupsManager.FirstOrDefault(item => item.Tag is string tag && string.Equals(dockingName, tag));

            if (dockingName == "Product.AllUK")
            {
                wd ??= new ModuleGroupContentControl(make_layouter(create_golobal_by_block_id(Blocks.all_uk_stock1)));
            }
            else if (dockingName == "Product.WellKnownUK")
            {
                wd ??= new ModuleGroupContentControl(
                    make_layouter(create_golobal_by_block_id(Blocks.famous_uk_stock)));
            }
            else if (dockingName == "Product.enGDR")
            {
                wd ??= new ModuleGroupContentControl(make_layouter(create_golobal_by_block_id(Blocks.england_GDR)));
            }
            else if (dockingName == "Product.cnGDR")
            {
                wd ??= new ModuleGroupContentControl(make_layouter(create_golobal_by_block_id(Blocks.cn_GDR)));
            }
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                wd = Singleton<LumiWidgetContainerManager>.GetInstance()
                    .GetContainer(dockingName.Substring(ClawEntryPrefix.Length));
            }

            // Unknown names get an empty element, so Content is non-null and the tab is not
            // rebuilt on later selections.
            wd ??= new FrameworkElement();

            dragTabItem.Content = wd;
            // Tagging with the docking name is what lets the cache lookup above find this control.
            wd.Tag = dockingName;

            return wd;
        }


        /// <summary>
        /// Puts the given widget on the left at 100 star. The right side, sized by
        /// right_column_length, is split evenly top and bottom between two chart containers with
        /// their headers shown.
        /// </summary>
        RecursiveLayouter make_layouter(Widget wid)
        {
            Widget minute_wd = Helpers.MakeChartNumber01(ChartGroupBarTypes.Realtime);
            minute_wd.CastGroup = WidgetGroups.InLayout;
            WidgetContainer contain1 = new WidgetContainer();
            contain1.HideHeader(false);
            contain1.SetSingleWidget(minute_wd, "", "", Visibility.Visible);

            Widget day_wd = Helpers.MakeChartNumber02(ChartGroupBarTypes.Realtime);
            day_wd.CastGroup = WidgetGroups.InLayout;
            WidgetContainer contain2 = new WidgetContainer();
            contain2.HideHeader(false);
            contain2.SetSingleWidget(day_wd, "", "", Visibility.Visible);

            RecursiveLayouter layout = new RecursiveLayouter();
            List<RecursiveLayouter> lo1 = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star),
                right_column_length);
            RecursiveLayouter grid_left = lo1[0];
            List<RecursiveLayouter> lmr = lo1[1].DivideToChildsAverage(Dock.Top);
            RecursiveLayouter grid_middle = lmr[0];
            RecursiveLayouter grid_right = lmr[1];

            // Column 2 gets a 500-pixel minimum; it is also the column whose width the splitter
            // handler below saves.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;

            layout.Splitter.PreviewMouseLeftButtonUp +=
                (sender, e) =>
                {
                    // A zero width is not saved, so an unmeasured column cannot overwrite the
                    // stored width. Otherwise, for example, 612.4 becomes a 612.4-pixel GridLength
                    // here and is stored as the string "612" under UKMarketWidth.
                    if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                    {
                        right_column_length = new GridLength(layout.ActualGrid.ColumnDefinitions[2].ActualWidth, GridUnitType.Pixel);
                        WeldalioFunctionManager.instance.SetValue("UKMarketWidth",
                            layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                    }
                };

            grid_left.SetContent(wid);
            grid_middle.SetContent(contain1);
            grid_right.SetContent(contain2);
            return layout;
        }

        /// <summary>
        /// Creates a block table sorted descending by rise percentage and binds it to the given
        /// block through IBlockSettable.
        /// </summary>
        Widget create_golobal_by_block_id(Block id)
        {
            Widget wd = WeldalioTableHelper.CreateTableWidget(GridBoardTypes.block, QuoteFields.rise_percentage,
                SortOrder.desc, true,
                false,
                true, true);

            (wd as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = id;
            return wd;
        }

        /// <summary>
        /// Subscribes OnLumiDebugWindowEvent on the UI thread. It then initializes the tab control
        /// and turns reset off on each of its saveable tabs.
        /// </summary>
        void InitLayout()
        {
            this.Init();

            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent,
                ThreadOption.UIThread);

            MainTab.Init();
            foreach (SaveableDragTabItem item in MainTab.SaveableDragTabItems)
                item.ResetEnable = false;
        }
    }
}
