/*
 * Builds a foreign-exchange page with three tabs: base rates, cross rates and reverse rates. Each
 * tab puts a security grid on the left and a right column that holds a day line chart above a
 * daily candle chart. The base-rate grid is bound to a block. The cross and reverse grids fetch
 * their market's security list from the data center each time they become visible. Dragging the
 * splitter pauses chart resizing and, on release, stores the right column's width as a setting.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Product.B2B
{
    class ForeignExchangePage : System.Windows.Controls.UserControl
    {
        private RecursiveLayouter root_layouter;
        private RecursiveLayouter right, left;
        private RecursiveLayouter right_top, right_bottom;
        /// <summary>
        /// Tab container for the three layouts; InitLayout adds its tabs.
        /// </summary>
        WidgetContainer main_tab = new WidgetContainer { HeaderDefualtVisibility = Visibility.Visible };
        System.Windows.Controls.TabItem JCHL;
        bool first_visiable = true;
        /// <summary>
        /// Starting width of the right column. GridLength is a struct, so each layout gets its own
        /// copy.
        /// </summary>
        GridLength right_column_length = new GridLength(500, GridUnitType.Pixel);

        public ForeignExchangePage()
        {
            this.InitLayout();
            ConsoleCommands.active_sub_page_tabitem.command_binding.Executed += (sender, e) =>
            {
                var param = e.Parameter as sub_page_path_args;
                switch (param.target_type)
                {
                    case var target when target == PageNames.GlobalMarketPage: break;
                    default: return;
                }
            };
            this.Content = main_tab;
        }

        /// <summary>
        /// Builds one tab's layout around the given grid: a star-sized left pane holds the grid,
        /// and a 500 pixel right pane is split evenly between two charts.
        /// </summary>
        RecursiveLayouter make_layouter(Widget wid)
        {
            // Upper chart: day line family with trend/MA and volume indicators, four grid lines or
            // axes, and the cross line and double-click turned on.
            Widget tend_chart = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            (tend_chart as IChartFamilySettable).family = chart_family.day_line;
            (tend_chart as i_indictorKeys_settable).indicatorKeys = new HashSet<string>()
                                    {
                                        indictorskeys.TrendAndMaPack,
                                        indictorskeys.VolumePack
                                    };
            (tend_chart as IChartGroupConfigurable).set_grid_or_axes_cout = 4;
            (tend_chart as IChartGroupConfigurable).show_tag = false;
            (tend_chart as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (tend_chart as IChartGroupConfigurable).is_have_cross_line = true;
            (tend_chart as IChartGroupConfigurable).IsEnableDoubleClick = true;
            tend_chart.CastGroup = WidgetGroups.InLayout;
            var top_widget = new WidgetContainer();
            top_widget.HideHeader();
            top_widget.SetSingleWidget(tend_chart);

            // Lower chart: daily candles with candle, volume and MA indicators; the deputy bar is
            // hidden.
            Widget candle_chart = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            (candle_chart as IChartFamilySettable).family = chart_family.day_k_line;
            (candle_chart as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() 
                                        { 
                                            indictorskeys.CandlePack, 
                                            indictorskeys.candle_volume_pack, 
                                            indictorskeys.CandleMaPack
                                        };
            (candle_chart as IChartGroupConfigurable).show_tag = false;
            (candle_chart as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (candle_chart as IChartGroupConfigurable).is_have_cross_line = true;
            (candle_chart as IChartGroupConfigurable).is_show_deputy_bar = false;
            (candle_chart as IChartGroupConfigurable).IsEnableDoubleClick = true;
            candle_chart.CastGroup = WidgetGroups.InLayout;
            var bot_widget = new WidgetContainer();
            bot_widget.HideHeader();
            bot_widget.SetSingleWidget(candle_chart);

            RecursiveLayouter layout = new RecursiveLayouter();
            var children = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star)
                                      , right_column_length
                                      );
            var left = children[0];
            children = children[1].DivideToChildsAverage(Dock.Top);
            var right_top = children[0];
            var right_bottom = children[1];
            // Column 2 is the column whose width is saved below; its 500 minimum keeps it from
            // being dragged narrower than its starting width.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;
            // Size-change requests on both charts are off from splitter press to release and are
            // turned back on at release.
            layout.Splitter.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                (tend_chart as IChartGroupConfigurable).is_sizechanged_request = false;
                (candle_chart as IChartGroupConfigurable).is_sizechanged_request = false;
            };
            layout.Splitter.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                (tend_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                (candle_chart as IChartGroupConfigurable).is_sizechanged_request = true;
                if (layout.ActualGrid.ColumnDefinitions[2].ActualWidth != 0)
                {
                    // Saved as a whole number, so 612.4 becomes "612". A zero width is skipped.
                    WeldalioFunctionManager.instance.SetValue("GlobalMarketWidth", layout.ActualGrid.ColumnDefinitions[2].ActualWidth.ToString("F0"), true);
                }
            };
            left.SetContent(wid);
            right_top.SetContent(top_widget);
            right_bottom.SetContent(bot_widget);
            return layout;
        }
        void InitLayout()
        {
            // Base-rate grid, sorted by full code in ascending order.
            Widget wid = this.create_security_grid_by_collection_id(board_type.ForeignExchangeDisplayType, Blocks.basic_foregin_exchange, QuoteFields.full_code, SortOrder.Sort_ASC);
            main_tab.add_tag_and_item("Product.BaseExchangeRate", new ModuleGroupContentControl(make_layouter(wid)));
            main_tab.add_tag_and_item("Product.CrossRate", new ModuleGroupContentControl(make_layouter(create_security_grid_by_market(Markets.CrossForeignExchange))));
            main_tab.add_tag_and_item("Product.ReverseRate", new ModuleGroupContentControl(make_layouter(create_security_grid_by_market(Markets.ReverseForeignExchange))));
        }
        /// <summary>
        /// Grid bound to a fixed board type and block, with a default sort field and order.
        /// </summary>
        Widget create_security_grid_by_collection_id(board_type type, Block blockid, QuoteField field, SortOrder order)
        {
            Widget local_sercurity_grid = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            local_sercurity_grid.CastGroup = WidgetGroups.InLayout;
            (local_sercurity_grid as IBoardTypeSettable).SetBoardType(type);
            (local_sercurity_grid as IBoardTypeSettable).SetDefaultFields(field, order);
            (local_sercurity_grid as IFunctionSettable).weldalio_func = weldalio_function.security_level;
            (local_sercurity_grid as IBlockSettable).block = blockid;
            return local_sercurity_grid;
        }
        Widget create_security_grid_by_market(Market market)
        {
            Widget local_sercurity_grid = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            local_sercurity_grid.CastGroup = WidgetGroups.InLayout;
            (local_sercurity_grid as IFunctionSettable).weldalio_func = weldalio_function.block_componets;
            (local_sercurity_grid as IBlockSettable).block = Blocks.local_securities;
            // Only registers a visibility handler. The request runs later, by which time the
            // function has been reset to security_level on the next line.
            ResquestSecurityByMarket(market, local_sercurity_grid);
            (local_sercurity_grid as IFunctionSettable).weldalio_func = weldalio_function.security_level;
            // Only these two markets get a name; any other market leaves Name unchanged.
            if (market == Markets.CrossForeignExchange)
            {
                local_sercurity_grid.Name = "交叉汇率";
            }
            else if (market == Markets.ReverseForeignExchange)
            {
                local_sercurity_grid.Name = "反向汇率";
            }
            return local_sercurity_grid;
        }
        void ResquestSecurityByMarket(Market market, Widget widge)
        {
            // Runs on every change to visible, so the list is fetched again each time the grid is
            // shown, and the result replaces local_securities.
            widge.IsVisibleChanged += async (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    List<Security> local_securites = new MarketListReplyData(
                        await NewProtocol.DataCenter.RequestMarketSecurityListV2(
                            market, 0, 0, QuoteFields.full_code, SortOrder.Sort_ASC)).securities;
                    (widge as ILocalSecuritiesSettable).local_securities = local_securites;
                }
            };
        }
    }
}
