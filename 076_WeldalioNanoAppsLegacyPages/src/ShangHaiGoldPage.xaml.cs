/*
 * Builds a WPF page for Shanghai Gold Exchange quotes around a tab control whose tab contents are
 * created the first time a tab is selected. While the page is visible, Main_tab_SelectionChanged
 * sends navigation tracking and a tab-switch message. For empty tabs it calls
 * CreateTabItemContentByKey, which calls CreateTabItemContent. The "Product.ShanghaiGold" key
 * yields a module with a gold table to the left of two stacked charts, keys starting with
 * ClawEntryPrefix yield a Lumi container, and any other key gets a blank element. Built gold
 * modules are kept in _moduleGroupsManager and found again by their Tag.
 */
using Weldalio.CompositeControl;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Util;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Widgets;
using Weldalio.Table;
using Weldalio.DataModel.Business;
using Weldalio.Api.Quotes;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
// 文件功能描述： 上海黄金交易页

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 上海黄金交易页面     
    /// </summary>
    public partial class ShangHaiGoldPage : UserControl, IClawBasePage
    {
        /// <summary>
        /// Last tab seen selected while the page was visible; it is the "from" side of the
        /// tab-switch message.
        /// </summary>
        private DragTabItem _selectedDragTab;

        public string ClawPageName { get; set; }

        public SetableDragControl MainTab { get; set; }
        public string ClawEntryPrefix { get; set; }
        /// <summary>
        /// Width given to the right-hand column when make_layouter splits the page into the table
        /// and the charts.
        /// </summary>
        GridLength right_column_length; // 右侧的总宽度

        /// <summary>
        /// Gold modules already built, so CreateTabItemContent can reuse one whose Tag equals the
        /// requested key.
        /// </summary>
        private readonly List<ModuleGroupContentControl> _moduleGroupsManager = new List<ModuleGroupContentControl>();

        #region 生命周期

        public ShangHaiGoldPage()
        {
            InitializeComponent();
            this.IsVisibleChanged += ShangHaiGoldPage_IsVisibleChanged;
        }

        private void ShangHaiGoldPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new visibility; tracking is sent only on becoming visible, for
            // whichever tab is selected at that moment.
            if ((bool)e.NewValue)
            {
                //可见时发送数据埋点
                ClawBasePageExtensions.IniBratenorInfo(this);
                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
                
            }
        }

        private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested inside tab content, such as lists
            // or combo boxes; those events are ignored so only real tab switches act here.
            if (e.Source is not TabControl) return;
            if (this.IsVisible)
            {
                //可见时发送数据埋点
                ClawBasePageExtensions.IniBratenorInfo(this);
                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
            }

            // Content is built only once, the first time a tab without content is selected.
            if (MainTab.SelectedItem is SaveableDragTabItem dragTabItem && dragTabItem.Content is null)
            {
                CreateTabItemContentByKey(dragTabItem);
            }
            if (IsVisible)
            {
                if (MainTab.SelectedItem is SaveableDragTabItem selectedDragTab)
                {
                    // Switches made while the page is hidden leave _selectedDragTab unchanged, so
                    // the next visible switch reports from the last tab seen while visible.
                    if (selectedDragTab != _selectedDragTab)
                    {
                        //埋点
                        var message = _selectedDragTab?.Header is null ? "" : $"现货 Tab 切换：{_selectedDragTab.Header} -> {selectedDragTab.Header}";
                        _selectedDragTab = selectedDragTab;
                        WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(message);
                    }
                }
            }
        }

        private void InitLayout()
        {
            this.Init();
            // Routes Lumi debug-window events to this page's handler on the UI thread; after that
            // the tab control is initialised and reset is turned off for every saveable tab.
            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, Weldalio.EventAggragetor.Abstraction.ThreadOption.UIThread);
            this.MainTab.Init();
            foreach (var item in this.MainTab.SaveableDragTabItems)
            {
                item.ResetEnable = false;
            }
        }

        /// <summary>
        /// 
        /// make_layouter
        /// 
        /// </summary>
        private RecursiveLayouter make_layouter(Widget wid)
        {
            var two_chart = Helpers.MakeChartNumber01(ChartGroupBarTypes.risk);
            
            //两个小的表格图形
            WidgetContainer wc0 = new WidgetContainer();
            wc0.HideHeader(false);
            wc0.SetSingleWidget(two_chart, "", "");

            Widget two_chart1 = Helpers.MakeChartNumber02(ChartGroupBarTypes.risk);
            two_chart1.CastGroup = WidgetGroups.InLayout;
            WidgetContainer wc1 = new WidgetContainer();
            wc1.HideHeader(false);
            wc1.SetSingleWidget(two_chart1, "", "");

            
            // 两个小的Widget 结束
            var layout = new RecursiveLayouter();
            // The left part takes the remaining star space and the right part is sized by
            // right_column_length; the right part is then split into equal top and bottom halves.
            List<RecursiveLayouter> childs1 = layout.DivideToChilds(Dock.Left, new GridLength(100.0, GridUnitType.Star), right_column_length);
            RecursiveLayouter layout0 = childs1[0];
            List<RecursiveLayouter> childs2 = childs1[1].DivideToChildsAverage(Dock.Top);
            RecursiveLayouter layout1 = childs2[0];
            RecursiveLayouter layout2 = childs2[1];

            // Column 2 is the one read back as the right width below, and it is kept at least 500
            // wide.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500.0;
            layout.Splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                var rightWidth = layout.ActualGrid.ColumnDefinitions[2].ActualWidth;
                // A zero width, as before layout has measured, is not saved; otherwise the width
                // is stored without decimals, so 612.4 becomes "612".
                if (rightWidth != 0.0)
                {
                    WeldalioFunctionManager.instance.SetValue("BondsMarketWidth", rightWidth.ToString("F0"), true);
                }
            };

            layout0.SetContent(wid);
            layout1.SetContent(wc0);
            layout2.SetContent(wc1);

            return layout;
        }


        private static Widget create_security_grid_by_collection_id(Weldalio.Sdk.GridBoardTypes type, QuoteField orderby_field, SortOrder orderby_order)
        {
            var widget = WeldalioTableHelper.CreateTableWidget(type, orderby_field, orderby_order, true, false, true, false);
            (widget as ITableWidgetInterface).GetInterface<IBlockSettable>().Block = Blocks.shanghai_gold_exchange;

            return widget;
        }

        #endregion


        #region 绑定板块 produce_board BindDockingPanel

        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            if (dragTabItem.Content is not null) return;
            var key = dragTabItem.QuoteName;
            var module = CreateTabItemContent(key, dragTabItem);
            dragTabItem.Content = module;
        }

        /// <summary>
        /// 现货最源头的板块  创建
        /// </summary>
        /// <param name="dragTabItem"></param>
        private ModuleGroupContentControl CreateShanghaiGold(SaveableDragTabItem dragTabItem)
        {
            // Rows are sorted by full code, descending.
            var buyLayouter = make_layouter(create_security_grid_by_collection_id(Weldalio.Sdk.GridBoardTypes.ShLightCard, Weldalio.Core.QuoteFields.full_code, Weldalio.Core.SortOrder.Desc));
            var control = new ModuleGroupContentControl(buyLayouter);
            _moduleGroupsManager.Add(control);
            return control;
        }
        #endregion

        protected virtual FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            dragTabItem.IsLumiItem = false;
            // Only content built and tagged by this method can match, and only gold modules are
            // ever added to the list.
            FrameworkElement tabItmContent = _moduleGroupsManager.FirstOrDefault(item => item.Tag is string tag && string.Equals(dockingName, tag));
            // For any key other than the gold one, ClawEntryPrefix must be non-null, because
            // string.StartsWith throws ArgumentNullException on a null argument.
            if (dockingName == "Product.ShanghaiGold")
            {
                tabItmContent = tabItmContent ?? CreateShanghaiGold(dragTabItem);
            }
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                // With a prefix of "Lumi.", the key "Lumi.Quotes" would ask the container manager
                // for "Quotes".
                var containerName = dockingName.Substring(ClawEntryPrefix.Length);
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                tabItmContent = Singleton<LumiWidgetContainerManager>.GetInstance().GetContainer(containerName);
            }

            // Unknown keys, or a container lookup returning null, get an empty element, so the tab
            // has non-null content and is not rebuilt on later selections.
            tabItmContent ??= new FrameworkElement();
            dragTabItem.Content = tabItmContent;
            // The lookup at the top of this method matches against this Tag.
            tabItmContent.Tag = dockingName;

            return tabItmContent;
        }
    }
}
