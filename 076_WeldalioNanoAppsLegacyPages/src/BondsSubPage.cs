/*
 * Builds a bond quotation page as nested split cells: the left column stacks a chart group above a
 * bottom tab container, and the right column stacks a header, a bid/ask board, a status board and
 * a trading-history widget. The right column's width is written to the personal layout store
 * whenever it resizes. When the column is shown again, its width comes from a cached field first,
 * then from the stored value, and otherwise defaults to 300. A keyboard-result command switches
 * the page to a new security, refreshes the status board's field set, updates the warning
 * controller and makes sure a bottom tab is selected.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.StockWarn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using StockWarn = Weldalio.Sdk.StockWarn;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 主行情页
    /// </summary>
    public class BondsSubPage : QuotationSubPage,ISubPageHandlers 
    {
        /// <summary>
        /// Kept as a field because handled_keyboard_event changes its field set each time the
        /// security changes.
        /// </summary>
        Widget brief_board;
        FuturesLayout middle_right_layouter;
        /// <summary>
        /// Width the right column had when it was last hidden; 0 means nothing is cached. Once set,
        /// it is never reset, so it always wins over the stored width when the column reappears.
        /// </summary>
        double right_layout_wid = 0;
        WidgetContainer bid_ask_container = new WidgetContainer();
        /// <summary>
        /// Holds the last accepted keyboard arguments, which are replaced on each valid security
        /// switch and passed to ChangePage.
        /// </summary>
        KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        /// <summary>
        /// 主行情页构造函数
        /// </summary>
        /// <param name="Key"></param>
        public BondsSubPage(string Key)
        {
            page_name = Key;

            middle_right_layouter = MakeRootLayouter();
            middle_right_layouter.Splitter.IsEnabled = true;
            // Cell 0 takes all remaining space (star) and cell 1 sizes to its content, so only the
            // right column has an explicit width to manage.
            middle_right_layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            // A zero minimum lets the column collapse fully when hidden; the visibility handler
            // raises it to 250 when shown.
            middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
            middle_right_layouter.ColumnDefinitions.Last().MaxWidth = 600;  //解决买卖5档盘口数据缓慢上涨的问题

            var middle = middle_right_layouter.ChildCell_0;
            // right_layouter is an inherited field; both handlers below rely on it being assigned
            // before they are attached.
            right_layouter = middle_right_layouter.ChildCell_1;
            
            //为底层关联容器添加监听器 begin
            right_layouter.SizeChanged += Right_layouter_SizeChanged;

            right_layouter.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Right_layouter_IsVisibleChanged);
            //为底层关联容器添加监听器 end
            middle.DivideToChilds(Dock.Top, new GridLength(100, GridUnitType.Star), GridLength.Auto);
            var temp_dw_charts = middle.ChildCell_0;
            bottom_layouter = middle.ChildCell_1;

            temp_dw_charts.SetContent(MakeChargroup());

            // The right column's top part (header plus bid/ask board) sizes to content, and the
            // bottom part takes the remaining height.
            right_layouter.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            var right_top = right_layouter.ChildCell_0;
            var right_bottom = right_layouter.ChildCell_1;

            right_top.DivideToChilds(Dock.Top, GridLength.Auto, GridLength.Auto);
            // The status board sizes to content, and the trading history fills whatever height is
            // left.
            right_bottom.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));

            right_top.ChildCell_0.SetContent(MakeHeader(Key));       //右边头部
            right_top.ChildCell_1.SetContent(MakeBidAskBoard(Key));  //右边盘口

            right_bottom.ChildCell_0.SetContent(MakeStatusBoard(Key));   //右边明细
            right_bottom.ChildCell_1.SetContent(MakeRightBottomWidget());

            //资讯
            BottomContainer = MakeBottomContainer();
            bottom_layouter.SetContent(BottomContainer);
            // btn_lgt is an inherited control placed at the far right of the bottom container's
            // header.
            BottomContainer.AddRightControl(btn_lgt);   //添加最右边灯箱机构代码  

            //整个左边大容器
            Child = middle_right_layouter;
        }

        /// <summary>
        /// 为右边的盘口栏添加监听器，监听其宽度的变化，以便保存用户的布局操作
        /// </summary>
        private void Right_layouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A hidden column still raises size changes; it is pinned at 0 with the splitter
            // disabled, and nothing is saved, so the stored width is not overwritten with 0.
            if (right_layouter.IsVisible == false)
            {
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                middle_right_layouter.Splitter.IsEnabled = false;
                return;
            }            
            middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(e.NewSize.Width, GridUnitType.Pixel);
            // The width is truncated before saving, e.g. 312.7 is stored as "312", so it can be
            // read back later with Convert.ToInt32.
            personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/right_layout_width_global", ((int)(e.NewSize.Width)).ToString(), "right_layout");
            middle_right_layouter.Splitter.IsEnabled = true;
        }

        /// <summary>
        /// Restores or collapses the right column's grid width whenever its visibility flips.
        /// </summary>
        private void Right_layouter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 250;
                // If the user collapsed the right panel with its button, the column stays at 0
                // width and the saved width is ignored.
                if (personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains("quotation_page_right_button"))
                {
                    middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                    return;
                }

                double width = 0;
                middle_right_layouter.Splitter.IsEnabled = true;

                #region 从class变量中获取布局更新相关的信息，如果存在，使用之
                // A width cached from the last hide takes priority over the stored value, so
                // show/hide within a session returns to the same width.
                if (right_layout_wid > 0)
                {
                    width = right_layout_wid;
                    middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(width, GridUnitType.Pixel);
                    return;
                }
                string wid = personal_center.instance.GetLayoutValue(page_name, "right_layout_width_global");
                // Missing, blank or "bad_value" entries fall back to a 300-pixel column.
                if (string.IsNullOrEmpty(wid) || string.IsNullOrWhiteSpace(wid) || wid.Equals("bad_value"))
                    middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(300, GridUnitType.Pixel);
                else
                {
                    // The stored string is expected to be an integer as written by the size
                    // handler; any other text makes Convert.ToInt32 throw.
                    width = Convert.ToInt32(wid);
                    middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(width, GridUnitType.Pixel);
                }
                #endregion
            }
            else
            {
                // MinWidth must drop to 0 before the width is zeroed, otherwise the 250 minimum
                // would keep the column visible.
                middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
                // The current width is read before it is overwritten with 0, so it can be restored
                // on the next show.
                right_layout_wid = middle_right_layouter.ColumnDefinitions.Last().Width.Value;
                middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);

                middle_right_layouter.Splitter.IsEnabled = false;
            }
        }

        #region 构造左边的行情走势图、K线图，设置他们的元素
        /// <summary>
        /// Each getter in this region returns a fixed flag set and ignores whatever the setter
        /// passed to the base, so assigning these properties has no effect on what this page
        /// reports.
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            set { base.TrendComponentTypes = value; }
            get { return TrendComponentTypes.TimeShare
                    | TrendComponentTypes.Histogram
                    | TrendComponentTypes.EightPrice; }
        }
        public override CandleComponentTypes CandleComponentTypes
        {
            // Candle view: candles, a histogram and the eight-price component.
            get { return CandleComponentTypes.Candle
                  | CandleComponentTypes.Histogram
                  | CandleComponentTypes.EightPrice; }
            set { base.CandleComponentTypes = value; }
        }

        public override CandleMenuToolTypes CandleMenuToolTypes
        {
            // Candle toolbar offers only periods, MA and BOLL.
            get { return CandleMenuToolTypes.Periods | CandleMenuToolTypes.MA | CandleMenuToolTypes.BOLL; }
            set
            {
                base.CandleMenuToolTypes = value;
            }
        }

        public override CandleMenuItemsTypes CandleMenuItemsTypes
        {
            get { return CandleMenuItemsTypes.MainWindowDefault | CandleMenuItemsTypes.Export; }
            set { base.CandleMenuItemsTypes = value; }
        }
        public override TrendMenuItemsTypes TrendMenuItemsTypes
        {
            get { return TrendMenuItemsTypes.TrendChartDefault | TrendMenuItemsTypes.Export; }
            set
            {
                base.TrendMenuItemsTypes = value;
            }
        }
        public override TrendMenuToolTypes TrendMenuToolTypes
        {
            // Trend toolbar offers only periods.
            get { return TrendMenuToolTypes.Periods; }
            set
            {
                base.TrendMenuToolTypes = value;
            }
        }
        #endregion
        /// <summary>
        /// 构造行情走势图K线图
        /// </summary>
        /// <returns></returns>
        Widget MakeChargroup()
        {
            //从本地文件中读取指标列表
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(page_name);
            // Both indicator lists are loaded for this page before MakeChartContainer runs.
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(page_name);
            return MakeChartContainer();
        }

        DockPanel MakeBidAskBoard(string Key)
        {
            DockPanel dockPanel = new DockPanel();
            // Extra tags sit above the bid/ask board in the same dock panel.
            dockPanel.AddChild(Makeothertags(page_name), Dock.Top);

            Widget bid_ask_board = (Widget)PluginInfoFactory.CreatePlugin("NewBidAskBoardMT").AsWidget();

            ((ISetFields)bid_ask_board).SetFields(Key);
            bid_ask_container.SetSingleWidget(bid_ask_board, "Common.Func.BidAskBoard", "买卖盘口", Visibility.Visible);
            bid_ask_board.CastGroup = WidgetGroups.InLayout;
            bid_ask_container.Margin = new Thickness(0, 0, 0, 1);
            dockPanel.AddChild(bid_ask_container, Dock.Top);
            return dockPanel;
        }

        WidgetContainer MakeStatusBoard(string Key)
        {
            // Plugins are created by name and cast to Widget; each is tagged InLayout.
            brief_board =(Widget) PluginInfoFactory.CreatePlugin("KeyStatisticsMT").AsWidget();
            brief_board.CastGroup = WidgetGroups.InLayout;

            ((ISetFields)brief_board).SetFields(Key);

            WidgetContainer container = new WidgetContainer();
            container.SetSingleWidget(brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);
            container.SetBorderBrushKey(BrushKeys.L1);
            // Top and bottom border lines separate this board from the bid/ask board and the
            // history list.
            container.BorderThickness = new Thickness(0, 1, 0, 1);
            return container;
        }

        WidgetContainer MakeRightBottomWidget()
        {
            WidgetContainer container = new WidgetContainer();
            var widget = (Widget)PluginInfoFactory.CreatePlugin("TradingHistoryMT").AsWidget();
            widget.CastGroup = WidgetGroups.InLayout;

            container.SetSingleWidget(widget, "Common.Brief", "明细", Visibility.Visible);

            return container;
        }
        /// <summary>
        /// 非行情走势图下侧的资讯容器（资讯、监控、预警等）
        /// </summary>
        /// <returns></returns>
        WidgetContainer MakeBottomContainer()
        {
            var widget = new WidgetContainer();
            // The container starts at a fixed height of 179.
            widget.Height = 179;
            widget.HeaderDefualtVisibility = Visibility.Visible;
            // The negative top margin overlaps the container by one pixel with the chart area
            // above it.
            widget.Margin = new Thickness(0, -1, 0, 0);

            var thiz = widget;
            AddCollapseBottomBehavor(thiz);
            Widget infoBox = AddNewsBoxTab(thiz);
            // The news tab is made visible only once the container has loaded; the null check
            // covers AddNewsBoxTab returning nothing.
            thiz.Loaded += (sender, e) => 
            {
                if (infoBox != null)
                    infoBox.Visibility = Visibility.Visible;
            };
            return widget;
        }

        /// <summary>
        /// Expects e.Parameter to be KeyboardElfResultCastArgs; no state changes if the bottom
        /// container is missing or the security is null or bad.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            if (BottomContainer == null)
                return;

            Security new_security = ((KeyboardElfResultCastArgs)e.Parameter).new_security;            
            if (Security.IsNullOrBad(new_security))
                return;
            // Convertible-bond securities get the KeZhuan_Bonds field layout; any other security
            // goes back to the page's own layout.
            if (SecurityToBlock.instance.IsAnyKZZSecurity(new_security))
            {
                ((ISetFields)brief_board).SetFields(Weldalio.Core.FieldGridLayoutKeys.KeZhuan_Bonds);
            }
            else
            {
                ((ISetFields)brief_board).SetFields(page_name);
            }
            pre_args = ((KeyboardElfResultCastArgs)e.Parameter);
            // The inherited security is updated before ChangePage, together with pre_args.
            security = new_security;

            ChangePage(pre_args);

            StockWarn.WarnController.Instance.Security = new_security;

            // If no tab is selected, the first visible tab is chosen. For example, if tab 0 is
            // hidden and tab 1 is visible, tab 1 is selected; if none are visible, index 0 is
            // forced.
            if (BottomContainer.SelectedIndex < 0)
            {
                foreach (TabItem item in BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible))
                {
                    item.IsSelected = true;
                    break;
                }
                if (BottomContainer.SelectedIndex < 0)
                    BottomContainer.SelectedIndex = 0;   
            }

            // When the container sits at height 26 with its tab content hidden, the selection is
            // cleared to -1 so no tab appears active.
            if (!BottomContainer.IsTagContentVisible() && BottomContainer.Height == 26)
            {
                BottomContainer.SelectedIndex = -1;
            }
        }
    }
}
