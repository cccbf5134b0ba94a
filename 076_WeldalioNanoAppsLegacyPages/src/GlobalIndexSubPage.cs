/*
 * Builds the global-index quotation page: a wide chart column on the left and a resizable right
 * column whose width is remembered when it is hidden, shown or dragged. The constructor nests
 * FuturesLayout cells to build the right column. From top to bottom it holds a header with a
 * linked status board, a key-statistics board, a fixed-height chart panel on the daily period, and
 * a titled constituent-stock grid. Two handlers on the right cell share the field right_layout_wid
 * and the persisted "right_layout_width_global" value to save and restore the column width.
 * handled_keyboard_event switches the page to a newly chosen security and repairs the bottom
 * container's tab selection.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.LayoutManager;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using StockWarn = Weldalio.Sdk.StockWarn;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Quotation sub-page for global indices; it reacts to keyboard-wizard security picks through
    /// ISubPageHandlers.
    /// </summary>
    public class GlobalIndexSubPage : QuotationSubPage, ISubPageHandlers
    {
        /// <summary>
        /// Root two-column layouter; its last ColumnDefinition is the right column that both
        /// visibility and size handlers resize.
        /// </summary>
        private FuturesLayout middle_right_layouter;
        /// <summary>
        /// Pixel width of the right column saved when it was last hidden; 0 means nothing has been
        /// saved in this session yet.
        /// </summary>
        private double right_layout_wid;
        private Widget brief_board;
        /// <summary>
        /// Last accepted keyboard-wizard arguments, kept after a valid security pick.
        /// </summary>
        private KeyboardElfResultCastArgs pre_args = new KeyboardElfResultCastArgs();
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public GlobalIndexSubPage(string Key)
        {
            this.page_name = Key;
            
            // Left cell takes all remaining width as star; the right cell is Auto-sized, so its
            // width is driven by the explicit pixel values set in the handlers.
            this.middle_right_layouter = this.MakeRootLayouter();
            this.middle_right_layouter.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), GridLength.Auto);

            FuturesLayout middle_layouter = this.middle_right_layouter.ChildCell_0;
            this.right_layouter = this.middle_right_layouter.ChildCell_1;

            middle_layouter.SetContent(this.MakeChargroup());
            this.BottomContainer = this.MakeBottomContainer();

            //右边融合板块
            var rightcontainer = new WidgetContainer() { TabItemMinWidth = 50, HeaderDefualtVisibility = Visibility.Visible };
            this.right_layouter.SetContent(rightcontainer);

            //融合这个板块以后展示的layout
            var rightshowlayout = this.MakeRootLayouter();

            // The visible tab carries the whole right-hand layout.
            TabItem tab_item = TabItemHelp.MakeTemp("Product.Handicap", rightshowlayout, rightcontainer);
            rightcontainer.AddTag(tab_item);

            //创建一个隐藏的tab条目
            var tab_item2 = TabItemHelp.MakeTemp("Product.Handicap", null, rightcontainer);
            tab_item2.Visibility = Visibility.Collapsed;
            rightcontainer.AddTag(tab_item2);

            //行情板块
            rightshowlayout.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            FuturesLayout top_layout = rightshowlayout.ChildCell_0;
            var bottom_layout = rightshowlayout.ChildCell_1;

            var statusBoard = ModuleHost.CreateWidget(WidgetKeys.LinkGlobal);
            statusBoard.CastGroup = WidgetGroups.InLayout;

            StackPanel stackPanel = new StackPanel();
            stackPanel.Children.Add(this.MakeHeader(Key));
            stackPanel.Children.Add(statusBoard);
            top_layout.SetContent(stackPanel);

            bottom_layout.DivideToChilds(Dock.Top, GridLength.Auto, new GridLength(100, GridUnitType.Star));
            bottom_layout.ChildCell_0.SetContent(MakeStatusBoard());

            FuturesLayout futures_layout = bottom_layout.ChildCell_1;
            // The chart-number panel gets a fixed 272 px height, and the correlated-index area
            // below fills what remains.
            futures_layout.DivideToChilds(Dock.Top, new GridLength(272), new GridLength(100, GridUnitType.Star));

            var chart_number = Helpers.MakeChartNumber02(ChartGroupBarTypes.GlobalIndex);
            (chart_number as IPeriodSettable).module_period = Periods.day;
            futures_layout.ChildCell_0.SetContent(chart_number);

            DockPanel dockpanel = new DockPanel();

            Label label = new Label() { Content = "", VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(8, 2, 0, 2) };
            label.set_ui_text("GlobalIndex.CorrelateIndex");
            DockPanel title_dock = new DockPanel() { LastChildFill = false };
            title_dock.AddChild(label, Dock.Left);
            title_dock.SetBackgroundKey(BrushKeys.F3);
            label.SetFontSizeKey(FontKeys.Smaller);

            dockpanel.AddChild(title_dock, Dock.Top);
            dockpanel.AddChild(this.MakeRightBottomWidget(), Dock.Top);

            futures_layout.ChildCell_1.SetContent(dockpanel);

            // The page's visual root is set only after all cells are filled.
            this.Child = this.middle_right_layouter;

            //限制addr_layout的最大宽度为600
            this.middle_right_layouter.ColumnDefinitions.Last().MaxWidth = 600;

            //添加对addr_layout的width的changed事件，点击右侧隐藏按钮之后，自动记录一次新的width
            //方便点击自动恢复后使用
            this.right_layouter.SizeChanged += Middle_right_layouter_SizeChanged;

            //添加右侧隐藏按钮的点击事件
            //当点击一次之后 设置min＝0，设置宽度为0
            //当再次点击时，还原值
            this.right_layouter.IsVisibleChanged += Right_layouter_IsVisibleChanged;
        }

        /// <summary>
        /// Fires when the right cell resizes, for example after a splitter drag. While the cell is
        /// visible it pins the column to the new pixel width and persists it truncated to an int,
        /// so 351.7 is stored as "351". While hidden it forces the width to 0 and disables the
        /// splitter so the hidden column cannot be dragged open.
        /// </summary>
        private void Middle_right_layouter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.right_layouter.IsVisible)
            {
                this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(e.NewSize.Width, GridUnitType.Pixel);
                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/right_layout_width_global", ((int)e.NewSize.Width).ToString(), "right_layout");
                this.middle_right_layouter.Splitter.IsEnabled = true;
            }
            else
            {
                this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                this.middle_right_layouter.Splitter.IsEnabled = false;
            }
        }

        /// <summary>
        /// Restores or collapses the right column when its visibility flips. On show the order of
        /// preference is: 0 width if the right button is recorded as collapsed, then the width
        /// saved at the last hide in this session, then the persisted width, then 350.
        /// </summary>
        private void Right_layouter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (System.Convert.ToBoolean(e.NewValue))
            {
                // The 350 minimum also applies before the collapsed-button check below, so that
                // early return still leaves the minimum in place.
                this.middle_right_layouter.ColumnDefinitions.Last().MinWidth = 350;
                string collapsed_button_list = personal_center.instance.GetLayoutValue(page_name, "collapsed_button");
                if (collapsed_button_list.Contains("quotation_page_right_button"))
                {
                    this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                    return;
                }

                double col_wid = 0;
                this.middle_right_layouter.Splitter.IsEnabled = true;
                if (this.right_layout_wid > 0)
                {
                    col_wid = this.right_layout_wid;
                    this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(col_wid, GridUnitType.Pixel);
                    return;
                }

                string right_wid = personal_center.instance.GetLayoutValue(page_name, "right_layout_width_global");
                // Empty, whitespace-only or the "bad_value" marker all fall back to the default
                // width.
                if (string.IsNullOrEmpty(right_wid) || string.IsNullOrWhiteSpace(right_wid) || right_wid.Equals("bad_value"))
                {
                    this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(350, GridUnitType.Pixel);
                    return;
                }
                // The persisted text is parsed with Convert.ToInt32, so non-numeric text throws
                // FormatException here.
                col_wid = System.Convert.ToInt32(right_wid);

                this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(col_wid, GridUnitType.Pixel);
            }
            else
            {
                // MinWidth must drop to 0 before Width is set to 0, because WPF grid columns never
                // render narrower than MinWidth.
                this.middle_right_layouter.ColumnDefinitions.Last().MinWidth = 0;
                // The current width is captured before zeroing, so the next show can restore it
                // without reading the persisted value.
                this.right_layout_wid = this.middle_right_layouter.ColumnDefinitions.Last().Width.Value;
                this.middle_right_layouter.ColumnDefinitions.Last().Width = new GridLength(0, GridUnitType.Pixel);
                this.middle_right_layouter.Splitter.IsEnabled = false;
            }
        }

        /// <summary>
        /// The saved trend and candle indicators for this page_name are assigned before
        /// MakeChartContainer is called, so the chart is built with them.
        /// </summary>
        private Widget MakeChargroup()
        {
            //恢复上次的技术指标
            TrendIndicator = IndicatorConfigManager.Instance.GetTrendIndicators(this.page_name);
            CandleIndicator = IndicatorConfigManager.Instance.GetCandleIndicators(this.page_name);
            return this.MakeChartContainer();
        }

        /// <summary>
        /// Returns an empty container; the constructor stores it as BottomContainer but never
        /// places it in a layout cell.
        /// </summary>
        private WidgetContainer MakeBottomContainer()
        {
            return new WidgetContainer();
        }

        /// <summary>
        /// Builds the key-statistics board from the "KeyStatisticsMT" plugin and keeps it in
        /// brief_board. The casts assume the plugin implements IPluginBusiness and the widget
        /// implements ISetFields; SetFields receives the page name.
        /// </summary>
        private WidgetContainer MakeStatusBoard()
        {
            var plugin = PluginInfoFactory.CreatePlugin("KeyStatisticsMT");
            this.brief_board = (plugin as IPluginBusiness).AsWidget();
            (this.brief_board as ISetFields).SetFields(this.page_name);
            this.brief_board.CastGroup = WidgetGroups.InLayout;

            WidgetContainer container = new WidgetContainer();
            container.SetSingleWidget(this.brief_board, "Common.Func.QuotationBoard", "行情盘口", Visibility.Visible);

            return container;
        }

        /// <summary>
        /// 趋势图所包含的业务类型
        /// </summary>
        public override TrendComponentTypes TrendComponentTypes
        {
            get { return TrendComponentTypes.CommoditySpot; }
            set { base.TrendComponentTypes = value; }
        }

        /// <summary>
        /// K线图所包含的业务类型
        /// </summary>
        public override CandleComponentTypes CandleComponentTypes
        {
            get { return CandleComponentTypes.Academy; }
            set { base.CandleComponentTypes = value; }
        }

        /// <summary>
        /// 创建附加区右侧下方的控件
        /// </summary>
        /// <returns></returns>
        private WidgetContainer MakeRightBottomWidget()
        {
            // Constituent grid for the important-index block; it casts the widget group to
            // SelectCode.
            Widget widget5 = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (widget5 as IFunctionSettable).weldalio_func = weldalio_function.Security_Grid_SpecialCell;
            widget5.CastGroup = WidgetGroups.InLayout;
            (widget5 as ISpecialTemp).is_special_grid = true;
            (widget5 as IBlockSettable).Block = Blocks.important_index;
            widget5.CastGroupType = WidgetGroupType.SelectCode;
            (widget5 as IFunctionSettable).weldalio_func = weldalio_function.Security_Grid;

            WidgetContainer container = new WidgetContainer();
            container.SetSingleWidget(widget5, "Common.ConstitutStock", "成分股", Visibility.Visible);
            container.BorderThickness = new Thickness(0, 1, 0, 0);
            container.SetBorderBrushKey(BrushKeys.L2);

            return container;
        }

        /// <summary>
        /// Ignores null or bad securities; otherwise it records the args, switches the page and
        /// points the warning controller at the new security.
        /// </summary>
        public void handled_keyboard_event(object sender, ExecutedRoutedEventArgs e)
        {
            Security sec = (e.Parameter as KeyboardElfResultCastArgs).new_security;
            if (Security.IsNullOrBad(sec))
            {
                return;
            }
            pre_args = (e.Parameter as KeyboardElfResultCastArgs);
            this.security = sec;
            this.ChangePage(pre_args);

            StockWarn.WarnController.Instance.Security = sec;
            // A negative SelectedIndex means no bottom tab has been chosen yet. The loop selects
            // the first visible tab and stops; if none is visible, index 0 is chosen.
            if (this.BottomContainer.SelectedIndex < 0)	//没有选中，说明第一次加载
            {
                foreach (TabItem tab_item in this.BottomContainer.Items.Cast<TabItem>().Where(nextitem => nextitem.IsVisible == true))
                {
                    tab_item.IsSelected = true;
                    break;
                }
                if (this.BottomContainer.SelectedIndex < 0)	//如果还是=-1，就选第一个
                {
                    this.BottomContainer.SelectedIndex = 0;
                }
            }
            // A 26-pixel height with hidden tab content is treated as the collapsed, header-only
            // state, so the selection is cleared to keep it collapsed.
            if (!this.BottomContainer.IsTagContentVisible() && this.BottomContainer.Height == 26)
            {
                this.BottomContainer.SelectedIndex = -1;
            }
        }
    }
}
