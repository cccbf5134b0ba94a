/*
 * Builds a tabbed foreign-exchange page whose tab contents are created lazily on first selection.
 * The tab's name decides its content. The basic, cross and reverse rate names each get a cached
 * layout, with that market's security grid on the left and two charts stacked on the right. Names
 * with the claw entry prefix get a container from the shared container manager, and anything else
 * gets an empty element. While the page is visible, tab changes and becoming visible send
 * navigation, and tab changes also push a user-action record.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.CompositeControl;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Context;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Widgets;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class ForeignExchangePage : UserControl, IClawBasePage
    {
        public string ClawPageName { get; set; } = "RMB.Main/ForeignExchange";

        public SetableDragControl MainTab { get; set; }
        /// <summary>
        /// Tab names starting with this prefix get a container from the container manager; the rest
        /// of the name after the prefix picks which container.
        /// </summary>
        public string ClawEntryPrefix { get; set; } = "RMB.ClawEntry.";

        #region 当前表格...
        /// <summary>
        /// Last tab seen by the selection handler; it is compared with the new selection so that a
        /// user action is pushed only when the tab really changes.
        /// </summary>
        private DragTabItem _selectedDragTab;

        private GridLength right_column_length = new GridLength(450);//报价印象5000 资讯2000 各市场行情综合1450 图表600;
        #endregion

        /// <summary>
        /// Rate-tab contents made by CreateBaseExchangeRate; CreateTabItemContent finds an entry by
        /// its Tag, which holds the tab name.
        /// </summary>
        private readonly List<ModuleGroupContentControl> _moduleGroupsManager;

        private void Main_tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so selectors inside tab content also raise it
            // here; only events whose source is a tab control are handled.
            if (e.Source is not TabControl)
            {
                return;
            }

            if (IsVisible)
            {
                ClawBasePageExtensions.IniBratenorInfo(this);

                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
            }
            //Lazy_Initialize_Tab_Item_Component...
            if (MainTab.SelectedItem is SaveableDragTabItem dragTab && dragTab.Content is null)
            {
                // This runs whether or not the page is visible, so a tab selected while the page
                // is hidden still gets its content.
                CreateTabItemContentByKey(dragTab);
            }

            if (IsVisible)
            {
                if (MainTab.SelectedItem is SaveableDragTabItem item && item != _selectedDragTab)
                {
                    // When no tab has been recorded yet, or its header is null, the pushed message
                    // is empty. The recorded tab is replaced before pushing, so the next switch is
                    // compared with this one.
                    string message = _selectedDragTab?.Header == null ? "" : $"外汇 Tab 切换：{_selectedDragTab.Header} -> {item.Header}";
                    _selectedDragTab = item;
                    //记录一次操作
                    Weldalio.Sdk.WeldalioContextHelper.WeldalioContext
                        .GetInterface<Weldalio.Context.IClientContextManager>()
                        .OnUserActionPush($"{message}", null);
                }
            }
        }

        /// <summary>
        /// 使用的指数行情单元，没有板块过滤
        /// </summary>
        /// <returns></returns>
        private RecursiveLayouter make_layouter(Widget wid)//show ChartNumber01 with securitygrid
        {
            //右侧
            var gzs = Helpers.MakeChartNumber01();
            gzs.CastGroup = WidgetGroups.InLayout;

            //2个Container都直接装载了Chart，没有装载全球指数行情
            var wc = new WidgetContainer();
            wc.HideHeader(false);

            wc.SetSingleWidget(gzs);

            var gzs2 = Helpers.MakeChartNumber02();
            gzs2.CastGroup = WidgetGroups.InLayout;
            var wc2 = new WidgetContainer();
            wc2.HideHeader(false);
            wc2.SetSingleWidget(gzs2);

            var layout = new RecursiveLayouter();

            var left_right = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), right_column_length);//垂直分割
            var left = left_right[0];

            var right = left_right[1].DivideToChildsAverage(Dock.Top);//上下2个分割
            var top = right[0];
            var bottom = right[1];

            // Column index 2 of the layout grid gets a minimum width of 500; the splitter handler
            // below reads the width of the same column.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;
            layout.Splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                // When the splitter is released, the column width is saved rounded to a whole
                // number, so 612.4 becomes "612"; a zero width is not saved.
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    Weldalio.Sdk.WeldalioFunctionManager.instance.SetValue("GlobalMarketWidth", $"{layout.ActualGrid.ColumnDefinitions[2].ActualWidth:F0}", true);
                }
            };
            left.SetContent(wid);

            top.SetContent(wc);

            bottom.SetContent(wc2);
            return layout;
        }

        private void InitLayout()
        {
            ClawBasePageExtensions.Init(this);

            LumiWidgetContainer.Subscribe<LumiDebugWindowEvent>(AggregatorInstance.EventAggregator, ((IClawBasePage)this).OnLumiDebugWindowEvent, ThreadOption.UIThread);

            MainTab.Init();

            foreach (SaveableDragTabItem item in MainTab.SaveableDragTabItems)
            {
                item.ResetEnable = false;

            }
        }


        /// <summary>
        /// 分别创建【基本汇率】，【交叉汇率】，【反向汇率】的表格
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        private Widget create_security_grid_by_market(Market market)
        {
            var sg = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);

            (sg as IFunctionSettable).weldalio_func = weldalio_function.index_quote;
            sg.CastGroup = WidgetGroups.InLayout;
            (sg as IFunctionSettable).weldalio_func = weldalio_function.foreign_exchange_quote;

            (sg as IBlockSettable).Block = Blocks.local_securities;

            ResquestSecurityByMarket(market, sg);
            (sg as IFunctionSettable).weldalio_func = weldalio_function.rmb_main;
            //根据Market类型来命名，因为这样来做保持数据和Market的逻辑正交
            if (market == Markets.CrossForeignExchange)
            {
                sg.Name = "交叉汇率";
            }
            else if (market == Markets.ReverseForeignExchange)
            {
                sg.Name = "反向汇率";
            }
            else
            {
                // Any market other than cross or reverse, including the basic market, gets the
                // basic-rate name.
                sg.Name = "基本汇率";
            }
            return sg;
        }

        /// <summary>
        /// 为⻚面上的指数⾏情组件设置本地数据-市场表
        /// </summary>
        /// <param name="widge">单元内容</param>
        /// <param name="market">市场表格</param>
        private void ResquestSecurityByMarket(Market market, Widget widge)
        {
            // The handler stays subscribed, so the market's securities are requested again, sorted
            // by name in ascending order, each time the widget becomes visible; hiding it does
            // nothing.
            widge.IsVisibleChanged += async (sender, e) =>
            {
                if ((bool)e.NewValue)//可见，就按照参数请求
                {
                    //1.请求本地证券
                    MarketListReplyData data = new MarketListReplyData(await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(
                        NewProtocol.DataCenter, market, 0, 0, QuoteFields.security_name, SortOrder.Ascending));

                    //2.设置本地证券
                    (widge as ILocalSecuritiesSettable).OnlySetSecurities(data.securities);
                }
            };
        }

        /// <summary>
        /// 创建某个Tab项对应的内容
        /// </summary>
        /// <param name="dragTabItem">_selectedDragTab的子类内容显示为空</param>
        private void CreateTabItemContentByKey(SaveableDragTabItem dragTabItem)
        {
            // Tabs that already have content are left alone, so a repeated call does not rebuild
            // them.
            if (dragTabItem.Content != null)
            {
                return;
            }
            var quoteName = dragTabItem.QuoteName;
            var content = CreateTabItemContent(quoteName, dragTabItem);
            dragTabItem.Content = content;
        }

        #region AddTabItem
        /// <summary>
        /// 创建或从Cache中获取
        ///
        /// 之所以没有写成switch模式，是希望在UI调试的时候，能方便添加，注释；
        /// </summary>
        /// <returns></returns>
        protected virtual System.Windows.FrameworkElement CreateTabItemContent(string dockingName, SaveableDragTabItem dragTabItem)
        {
            dragTabItem.IsLumiItem = false;
            // Looks for cached content whose Tag equals the tab name. For example, a second
            // "Product.CrossRate" request finds the tagged control and does not call
            // CreateBaseExchangeRate again.
            FrameworkElement content = _moduleGroupsManager.FirstOrDefault(item => (item.Tag is string tag) && string.Equals(dockingName, tag));
            if (dockingName == "Product.BaseExchangeRate")
            {
                if (content is null)
                {
                    content = CreateBaseExchangeRate(dragTabItem, Markets.BasicForeignExchange);
                }
            }
            else if (dockingName == "Product.CrossRate")
            {
                if (content is null)
                {
                    content = CreateBaseExchangeRate(dragTabItem, Markets.CrossForeignExchange);
                }
            }
            else if (dockingName == "Product.ReverseRate")
            {
                if (content is null)
                {
                    content = CreateBaseExchangeRate(dragTabItem, Markets.ReverseForeignExchange);
                }
            }
            #region 弹性页面
            else if (dockingName.StartsWith(ClawEntryPrefix))
            {
                dragTabItem.ResetEnable = false;
                dragTabItem.IsLumiItem = true;
                // Claw entry tabs replace any cached match with the manager's container, looked up
                // by the name after the prefix: "RMB.ClawEntry.Rates" gives "Rates".
                content = Singleton<LumiWidgetContainerManager>.GetInstance().GetContainer(dockingName[ClawEntryPrefix.Length..]);
            }
            #endregion
            // An unknown tab name, or a container lookup that yields null, ends with an empty
            // element, so the tab still gets content that is not null.
            content ??= new FrameworkElement();

            dragTabItem.Content = content;
            // Tagging the content with the tab name is what lets the lookup above find it again.
            content.Tag = dockingName;
            return content;
        }
        #endregion
        private ModuleGroupContentControl CreateBaseExchangeRate(SaveableDragTabItem dragTabItem, Market markets)
        {
            // The market's grid goes into the left part of the layout; the wrapped control is
            // cached here, and its Tag is set afterwards by the caller.
            ModuleGroupContentControl moduleGroupContentControl = new ModuleGroupContentControl(make_layouter(create_security_grid_by_market(markets)));
            _moduleGroupsManager.Add(moduleGroupContentControl);

            return moduleGroupContentControl;
        }

        #region IClawBasePage lumi choice
        private void ForeignExchangePage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible sends navigation for the current tab; becoming hidden does
            // nothing.
            if ((bool)e.NewValue)
            {
                ClawBasePageExtensions.IniBratenorInfo(this);

                WeldalioBratenor.Current.BRATENORSendNavigation(MainTab.SelectedItem, true);
            }
        }
        #endregion
    }
}
