using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using QuotationBar = Weldalio.CompositeControl.QuotationBar;
using QuotationBarCommandInfo = Weldalio.CompositeControl.QuotationBarCommandInfo;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using FuturesDetailFilter = Weldalio.Common.FuturesDetailFilter;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The chart grid's constructor and the members its other partials call; the constructor,
    /// MakeChartContainer, set_focus, on_applied and on_aync_applied work as in the older grid
    /// (051's Module.Charting.ChartGridWidget).
    /// </summary>
    public partial class ChartGridWidget
    {
        /// <summary>The tab captions of the security's information pages (the profile and diagnosis tabs).</summary>
        static readonly List<string> stockInfomationTagNames = new List<string>() { "个股资料", "诊股" };

        FuturesDetailFilter _filterBigTransaction;
        /// <summary>A language change came while the grid was hidden: handled when it is shown.</summary>
        bool language_changed_while_hidden;
        readonly TransparentButton _chipButton = new TransparentButton() { Content = "筹码", Padding = new Thickness(7, 0, 7, 0), Visibility = Visibility.Collapsed };
        readonly Popup chip_popup = new Popup() { Placement = PlacementMode.Bottom, StaysOpen = false };
        Widget chip_widget;

        public ChartGridWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // the page the grid's layout goes in (set_column_row puts the grid there), made here since a
            // page may lay the grid out before it is first shown
            LayoutTab.Items.Add(new UserControl());
            _drawline_button.Name = "画线";
            Loaded += ChartGridWidget_Loaded;
            PreviewKeyDown += HandlePreviewKeyDown;
            PreviewMouseWheel += HandlePreviewMouseWheel;
            IsVisibleChanged += is_page_visable_change_watcher;
            IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                    handle_nofify_messages();
            };
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            Focusable = true;
            // in the automatic mode the auction view is checked again every 5 seconds
            DrawLineTools_instance.instance.acution_timer.Interval = new TimeSpan(0, 0, 0, 5);
            DrawLineTools_instance.instance.acution_timer.Tick += (sender, e) => update_acution_state(true);
            return new WidgetLayout() { Content = LayoutTab };
        }

        /// <summary>A cell of the multi-chart grid: a bar with a mini trend chart and a mini candle chart.</summary>
        void MakeChartContainer()
        {
            var bar = new QuotationBar();
            tab_list.Add(bar);

            Widget trend = make_cell_chart(chart_family.trend, new HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack });
            (trend as IChartGroupConfigurable).is_show_bid_message = true;
            (trend as IChartGroupConfigurable).show_unusual_button = true;
            (trend as IFunctionSettable).weldalio_func = weldalio_function.quotes;
            (trend as IChartGroupConfigurable).menu_is_show_jihe = false;
            trend_list.Add(trend);
            bar.trend_chart = new UserControl() { Content = trend };
            bar.AddToContentObjectList(bar.trend_chart);

            Widget candle = make_cell_chart(chart_family.candle, new HashSet<string>() { indictorskeys.CandlePack, indictorskeys.candle_volume_pack, indictorskeys.CandleMaPack });
            (candle as IChartGroupConfigurable).is_candle_db_click = false;
            (candle as IChartGroupConfigurable).is_show_deputy_bar = false;
            candle_list.Add(candle);
            bar.candle_chart = new UserControl() { Content = candle };
            bar.AddToContentObjectList(bar.candle_chart);
            bar.change_show_wigdet(bar.trend_chart);

            bar.grid_with_bidask.Child = bar.security_chart_tab_bar_content_grid;
            bar.grid_with_bidask.SetBorderBrushKey(BrushKeys.L2);
            bar.grid_with_bidask.PreviewMouseDown += handle_mouse_down;
        }

        Widget make_cell_chart(chart_family family, HashSet<string> indicators)
        {
            Widget chart = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
            chart.CastGroup = WidgetGroups.InLayout;
            chart.BorderThickness = new Thickness(0);
            var config = chart as IChartGroupConfigurable;
            config.page_name = chart_grid_name;
            config.chart_style_type = ChartGroupType.mini_trend;
            (chart as IChartFamilySettable).family = family;
            (chart as i_indictorKeys_settable).indicatorKeys = indicators;
            config.is_can_be_foucs = true;
            config.show_tag = false;
            config.menu_is_show_info_mine_bar = false;
            config.is_quotation_chart_group = false;
            config.menu_is_show_cross_line = family == chart_family.trend ? multi_trend_show_cross_line : multi_candle_show_cross_line;
            chart.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (e.ClickCount == 2)
                    goto_quotation_page(sender, e);
            };
            return chart;
        }

        /// <summary>
        /// A press on another cell moves the focus there (and is swallowed unless that kind of chart
        /// shows its cross line); a press on the focused cell turns the cross line on for every chart
        /// of its kind.
        /// </summary>
        void handle_mouse_down(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            int index = tab_list.FindIndex(bar => bar.grid_with_bidask == border);
            if (index < 0)
                return;
            bool is_trend = trend_list[index].IsVisible;
            if (index != focus_index)
            {
                set_focus(index);
                if (!(is_trend ? multi_trend_show_cross_line : multi_candle_show_cross_line))
                    e.Handled = true;
                return;
            }
            if (is_trend)
            {
                multi_trend_show_cross_line = true;
                foreach (var chart in trend_list)
                    (chart as IChartGroupConfigurable).menu_is_show_cross_line = true;
            }
            else
            {
                multi_candle_show_cross_line = true;
                foreach (var chart in candle_list)
                    (chart as IChartGroupConfigurable).menu_is_show_cross_line = true;
            }
        }

        /// <summary>A double click on a cell opens the quotation page on its security, with the cell's period.</summary>
        void goto_quotation_page(object sender, MouseButtonEventArgs e)
        {
            int index = trend_list.IndexOf(sender as Widget);
            if (index < 0)
                index = candle_list.IndexOf(sender as Widget);
            if (index < 0 || chart_securities == null || index >= chart_securities.Count)
                return;
            var security = (trend_list[index] as ISecuritySettable).Security;
            if (Security.IsNullOrBad(security))
                return;
            var result = new KeyboardElfResultCastArgs()
            {
                new_security = security,
                securities = chart_securities,
                from_type = where_from_type.is_from_multiStock,
                total_count = chart_securities.Count,
            };
            ModuleHost.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.QuotationPage, null);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(result, Application.Current.MainWindow);
            if (multiPeriod == Periods.trend)
                ConsoleCommands.quotation_active_sub_page_tabitem.command.Execute(new sub_page_path_args("分时", "", ""), Application.Current.MainWindow);
            else
                ConsoleCommands.quotation_period_change_command.command.Execute((candle_list[index] as IPeriodSettable).module_period, Application.Current.MainWindow);
            if (e != null)
                e.Handled = true;
        }

        /// <summary>In the multi-chart grid the wheel pages through the securities.</summary>
        void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (tab_list.Count > 1)
            {
                go_next_page(e.Delta < 0);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A page of the multi-chart grid further down (or up) the securities: down stops when a full
        /// page would pass the last one, up stops at the first.
        /// </summary>
        void go_next_page(bool is_down)
        {
            if (chart_securities == null || chart_securities.Count <= 0)
                return;
            int page_count = main_grid.RowDefinitions.Count * main_grid.ColumnDefinitions.Count;
            int last = chart_securities.Count - 1;
            if (is_down && CurrentSecurityIndex + page_count > last)
                return;
            int index = Math.Min(last, Math.Max(0, CurrentSecurityIndex + (is_down ? page_count : -page_count)));
            if (index != CurrentSecurityIndex)
            {
                CurrentSecurityIndex = index;
                set_lastSecurities(chart_securities, CurrentSecurityIndex);
            }
        }

        /// <summary>
        /// The multi-chart grid's keys: F5 switches every cell between trend and day candles, Enter
        /// opens the focused cell's security, PageUp/PageDown page, and the arrows move the focus
        /// (left to a chart that shows its cross line).
        /// </summary>
        void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (tab_list.Count <= 1)
                return;
            int cells = main_grid.RowDefinitions.Count * main_grid.ColumnDefinitions.Count;
            if (e.Key == Key.F5)
            {
                MultiPeriodChanged(multiPeriod == Periods.trend ? Periods.day : Periods.trend);
                Focus();
            }
            else if (e.Key == Key.Return)
            {
                goto_quotation_page(trend_list[focus_index], null);
            }
            else if (e.Key == Key.Next || e.Key == Key.Prior)
            {
                go_next_page(e.Key == Key.Next);
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                if ((trend_list[focus_index].IsVisible && (trend_list[focus_index] as IChartGroupConfigurable).menu_is_show_cross_line)
                    || (candle_list[focus_index].IsVisible && (candle_list[focus_index] as IChartGroupConfigurable).menu_is_show_cross_line))
                    return;
                int columns = main_grid.ColumnDefinitions.Count;
                int skip = e.Key == Key.Down ? columns : e.Key == Key.Up ? -columns : e.Key == Key.Left ? -1 : 1;
                if ((e.Key == Key.Down && focus_index + skip >= cells) || (e.Key == Key.Up && focus_index + skip < 0))
                {
                    e.Handled = true;
                    return;
                }
                int new_focus_index = Math.Min(Math.Max(0, focus_index + skip), cells - 1);
                if (new_focus_index != focus_index)
                    set_focus(new_focus_index);
                e.Handled = true;
            }
        }

        /// <summary>The focus frame moves to the cell (row by row), whose security the F1/F2 keys then use.</summary>
        void set_focus(int new_focus_index)
        {
            focus_index = new_focus_index;
            int columns = Math.Max(1, main_grid.ColumnDefinitions.Count);
            Grid.SetRow(focus_border, focus_index / columns);
            Grid.SetColumn(focus_border, focus_index % columns);
            if (chart_securities != null && CurrentSecurityIndex + focus_index < chart_securities.Count)
            {
                var args = new KeyboardElfResultCastArgs() { new_security = chart_securities[CurrentSecurityIndex + focus_index] };
                ConsoleCommands.app_setf1f2_Secutity.command.Execute(args, Application.Current.MainWindow);
            }
            if (focus_index < tab_list.Count)
            {
                if (trend_list[focus_index].IsVisible)
                    trend_list[focus_index].Focus();
                else
                    candle_list[focus_index].Focus();
            }
        }

        /// <summary>The settings applied: the float and information-mine settings, then the auction view ("true" on, "auto" by the timer).</summary>
        public void on_applied()
        {
            if (trend_list.Count == 0)
                return;
            on_aync_applied();
            DrawLineTools_instance.instance.acution_timer.Stop();
            var show_action = personal_center.instance.GetValue("function_set/information/show_action");
            if (show_action == "true")
            {
                (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = true;
            }
            else if (show_action == "auto")
            {
                update_acution_state(false);
                DrawLineTools_instance.instance.acution_timer.Start();
            }
        }

        /// <summary>Whether the float windows may be dragged, and (in the one-chart layout) the information mines of each chart.</summary>
        public void on_aync_applied()
        {
            if (trend_list.Count == 0)
                return;
            bool is_allow_drop = personal_center.instance.GetValue("function_set/float_window/allow_drop") == "true";
            (trend_list[0] as i_set_dock_grid).is_can_move_float = is_allow_drop;
            (candle_list[0] as i_set_dock_grid).is_can_move_float = is_allow_drop;
            if (candle_list.Count > 1)
                return;
            (trend_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar = personal_center.instance.GetValue("function_set/information/show_informine_trend") == "true";
            (candle_list[0] as IChartGroupConfigurable).menu_is_show_info_mine_bar = personal_center.instance.GetValue("function_set/information/show_informine_candle") == "true";
        }

        /// <summary>The message kept while the grid was hidden: a language change lays the tab bar out again.</summary>
        void handle_nofify_messages()
        {
            if (language_changed_while_hidden)
                bNeedResetTablist = true;
            language_changed_while_hidden = false;
        }

        /// <summary>A web page of the grid loads the grid's security when it is first shown.</summary>
        void AddDefaultSecurity(object sender, RoutedEventArgs e)
        {
            if (sender is ISecuritySettable page && !Security.IsNullOrBad(_security))
                page.Security = _security;
        }

        /// <summary>The profile tab is shown only for the securities the profile page serves (it hides for the markets the older grid lists).</summary>
        void SetF10TagVisibility()
        {
            if (F10Tag == null || Security.IsNullOrBad(_security))
                return;
            var market = _security.Market;
            bool hide = market.IsOneOf(Markets.UsaIndex, Markets.JalsavanIndex, Markets.IndexFuture, Markets.ShangHaiGold, Markets.HongkongIndex,
                Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.PreciousMetal) || market.IsOneOfForeign();
            F10Tag.Visibility = hide ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Securities that are no China futures have no tick chart: its tab hides and a grid showing
        /// the tick chart goes back to the trend.
        /// </summary>
        void ChangedTickToTrend(bool to_trend)
        {
            foreach (var tag in security_chart_tab_bar.list_tab_control)
            {
                if (tag.Tag is QuotationBarCommandInfo info && info.period == Periods.tick)
                    tag.Visibility = to_trend ? Visibility.Collapsed : Visibility.Visible;
            }
            if (to_trend && TickChartGroup != null && TickChartGroup.IsVisible && TrendTag != null)
                TrendTag.IsChecked = true;
        }

        /// <summary>
        /// Markets without second periods hide the second-period tabs, and a candle chart on a second
        /// period goes back to the trend.
        /// </summary>
        void ChangedSecondToTrend(bool to_trend)
        {
            foreach (var tag in security_chart_tab_bar.list_tab_control)
            {
                if (tag.Tag is QuotationBarCommandInfo info && info.period != null && info.period.IsSecond)
                    tag.Visibility = to_trend ? Visibility.Collapsed : Visibility.Visible;
            }
            if (to_trend && CandleChartGroup is IPeriodSettable candle && candle.module_period != null && candle.module_period.IsSecond && TrendTag != null)
                TrendTag.IsChecked = true;
        }

        /// <summary>
        /// The chips button at the bar's right, shown with the candle chart: it drops the holding-cost
        /// widget under itself, on the grid's security and fed by the candle chart's data.
        /// </summary>
        void InitChipControl()
        {
            if (_chipButton.Parent != null || CandleChartGroup == null)
                return;
            security_chart_tab_bar.right_panel.Children.Add(_chipButton);
            DockPanel.SetDock(_chipButton, Dock.Right);
            chip_popup.PlacementTarget = _chipButton;
            CandleChartGroup.IsVisibleChanged += (sender, e) =>
                _chipButton.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            _chipButton.Visibility = CandleChartGroup.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            _chipButton.Click += (sender, e) =>
            {
                if (chip_widget == null)
                {
                    chip_widget = ModuleHost.CreateWidget(WidgetKeys.ChipsDistribution);
                    chip_widget.Width = 220;
                    chip_widget.Height = Math.Max(200, CandleChartGroup.ActualHeight);
                    chip_popup.Child = chip_widget;
                    get_jeton_control = (chip_widget as i_jeton_control_setable).get_jeton_control;
                }
                (chip_widget as ISecuritySettable).Security = _security;
                chip_popup.IsOpen = !chip_popup.IsOpen;
            };
        }
    }
}
