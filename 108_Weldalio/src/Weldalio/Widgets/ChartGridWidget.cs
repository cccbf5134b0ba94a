/*
 * Builds the security chart tab bar for a chart grid and connects it to the pages it switches
 * between. It creates a trend chart group, an optional tick chart group and a candle chart group
 * through ModuleHost, plus a multi-period page, an F10 web page and a diagnostic web page, and
 * registers each as tab content. It then wires the period drop-down popup, the custom-period
 * dialog, the tab bar's RadioChanged dispatcher and several command bindings that select tabs or
 * periods. Lambdas share local state (last_period, last_sel_tab_item, tip_timer, ToolsMenu) and
 * fields such as bNeedResetTablist, which marks the tab list for rebuilding before each
 * update_security_tab_by_list_box or OnSecurityChartTabSizeChanged call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.ComponentModel.Design;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using CefSharp;
using CefSharp.WinForms;

using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataModel;
using Weldalio.Common;
using Weldalio.Sdk;
using QuotationBar = Weldalio.CompositeControl.QuotationBar;
using QuotationBarCommand = Weldalio.CompositeControl.QuotationBarCommand;
using QuotationBarEventArgs = Weldalio.CompositeControl.QuotationBarEventArgs;
using QuotationBarCommandInfo = Weldalio.CompositeControl.QuotationBarCommandInfo;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.ConsoleCommands;
using Weldalio.Core;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using Weldalio.DataModel.Business;
using Weldalio.Widgets;
namespace Weldalio.Widgets
{
    public partial class ChartGridWidget
    {
        /// <summary>
        /// Creates and wires every chart page and tab of the security chart tab bar; handlers
        /// attached here stay attached, so each call adds another set of subscriptions.
        /// </summary>
        private void MakeMainChartContainer()
        {
            // tab_list gets the tab bar itself; trend_list, tick_list and candle_list each collect
            // the chart widgets of one kind for the MouseMove handlers below.
            tab_list.Add(security_chart_tab_bar);
            // CreateWidget is cast twice, once to IChartGroup for chart settings and once to
            // Widget for layout and events; both references point to the same object.
            IChartGroup trend_chart_group = ModuleHost.CreateWidget(WidgetKeys.ChartGroup) as IChartGroup;
            Widget trend_chart_group_widget = trend_chart_group as Widget;
            trend_chart_group_widget.CastGroup = WidgetGroups.InLayout;
            if (trend_chart_group != null)
            {
                trend_chart_group.page_name = chart_grid_name;                
            }
            trend_list.Add(trend_chart_group_widget);

            // Moving the mouse over this trend chart calls hide_all on the grid_mask of every
            // other visible widget in trend_list, so only the chart under the mouse keeps its
            // mask. Each listed widget is treated as a ChartGroupWidget.
            trend_chart_group_widget.MouseMove += (sender, e) =>
            {
                foreach (Widget wig in trend_list)
                {
                    if (sender != wig && wig.IsVisible)
                    {
                        ((wig as ChartGroupWidget).grid_mask).hide_all();
                    }
                }
            };
           

            // The multi-period page gets this widget as its owner; it is docked and added to the
            // tab bar further down.
            m_mutil_period_page = new MutilPeirodStock(this);            
            trend_chart_group.chart_style_type = ChartGroupType.trend;
            trend_chart_group.family = chart_family.trend;

            // An indicator set stored in _TrendIndicator takes precedence; otherwise the trend
            // chart starts with the trend/MA pack and the volume pack.
            if (this._TrendIndicator != null)
            {
                trend_chart_group.indicatorKeys = _TrendIndicator;
            }
            else
            {
                trend_chart_group.indicatorKeys = new HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
            }
            trend_chart_group.set_is_in_quotation = true;
            trend_chart_group.is_show_bid_message = true;
            trend_chart_group.show_unusual_button = true;
            trend_chart_group.weldalio_func = weldalio_function.quotes;
            trend_chart_group.is_can_be_foucs = true;
            // Double-clicking the trend chart is routed to change_page.
            trend_chart_group.WeldalioDoubleClick += change_page;
            DockPanel.SetDock(trend_chart_group_widget, Dock.Top);
            // AddButton returns the tag for the time-sharing tab; checking it makes trend the
            // starting page, and TrendTag also seeds last_sel_tab_item below.
            TrendTag = security_chart_tab_bar.AddButton("Common.TimeSharing", "分时", QuotationBarCommand.trend, Periods.trend);//分时
            TrendTag.IsChecked = true;
            TrendTag.Focusable = true;
            // AddToContentObjectList registers the widget as content that the tab bar shows or
            // hides through change_show_wigdet.
            security_chart_tab_bar.AddToContentObjectList(trend_chart_group_widget);
            trend_chart_group_widget.Visibility = Visibility.Visible;

            IChartGroup tick_chart_group = null;
            // The tick chart exists only when the TickPage special config is on (default false);
            // otherwise tick_chart_group stays null and TickChartGroup is not assigned here. No
            // tab button for it is added in this method.
            if (Helpers.GetSpecialConfig(Functions.TickPage, false))
            {
                tick_chart_group = ModuleHost.CreateWidget(WidgetKeys.ChartGroup) as IChartGroup;
                TickChartGroup = tick_chart_group as Widget;
                TickChartGroup.CastGroup = WidgetGroups.InLayout;
                if (tick_chart_group != null)
                {
                    tick_chart_group.page_name = chart_grid_name;
                }
                tick_list.Add(TickChartGroup);
                // This handler walks tick_list, so moving over the tick chart clears the masks on
                // the other tick charts.
                TickChartGroup.MouseMove += (sender, e) =>
                {
                    foreach (Widget wig in tick_list)
                    {
                        if (sender != wig && wig.IsVisible)
                        {
                            ((wig as ChartGroupWidget).grid_mask).hide_all();
                        }
                    }
                };
               
                // The tick chart draws in candle style but belongs to the tick family, and
                // defaults to the tick indicator pack.
                tick_chart_group.chart_style_type = ChartGroupType.candle;
                tick_chart_group.family = chart_family.tick;

                if (this._TickIndicator != null)
                {
                    tick_chart_group.indicatorKeys = this._TickIndicator;
                }
                else
                {
                    tick_chart_group.indicatorKeys = new HashSet<string>() { indictorskeys.TickPack };
                }
                tick_chart_group.is_can_be_foucs = true;
                tick_chart_group.is_quotation_chart_group = true;
                DockPanel.SetDock(TickChartGroup, Dock.Top);
                security_chart_tab_bar.AddToContentObjectList(TickChartGroup);
            }

            // The candle chart serves the daily tab and every other period chosen from the period
            // panel, popup or combo box; its module_period is changed rather than creating a new
            // chart per period.
            IChartGroup candle_chart_group = ModuleHost.CreateWidget(WidgetKeys.ChartGroup) as IChartGroup;
            CandleChartGroup = candle_chart_group as Widget;
            if (candle_chart_group != null)
            {
                candle_chart_group.page_name = chart_grid_name;
            }
            candle_list.Add(CandleChartGroup);
            CandleChartGroup.MouseMove += (sender, e) =>
            {
                foreach (Widget wig in candle_list)
                {
                    if (sender != wig && wig.IsVisible)
                    {
                        ((wig as ChartGroupWidget).grid_mask).hide_all();
                    }
                }
            };
            CandleChartGroup.CastGroup = WidgetGroups.InLayout;
            candle_chart_group.chart_style_type = ChartGroupType.candle;
            candle_chart_group.family = chart_family.candle;
            candle_chart_group.set_is_in_quotation = true;
            if (this._CandleIndicator != null)
            {
                candle_chart_group.indicatorKeys = this._CandleIndicator;
            }
            else
            {
                // Default candle indicators are the candle pack, the candle volume pack and the
                // candle MA pack.
                candle_chart_group.indicatorKeys = new HashSet<string>() { 
                    indictorskeys.CandlePack, 
                    indictorskeys.candle_volume_pack, 
                    indictorskeys.CandleMaPack};
            }
            candle_chart_group.is_can_be_foucs = true;
            DockPanel.SetDock(CandleChartGroup, Dock.Top);
            // CandleTag is the daily-period tab; selecting other periods also raises
            // QuotationBarCommand.day, with the period carried in the event args.
            CandleTag = security_chart_tab_bar.AddButton("Common.DailyCandle", "日线", QuotationBarCommand.day, Periods.day);
            security_chart_tab_bar.AddToContentObjectList(CandleChartGroup);

            // AddPeriodPanel creates period_panel, which the day branch of RadioChanged searches
            // to check the tag matching the selected period.
            security_chart_tab_bar.AddPeriodPanel();
            
            // Each time the tab bar becomes visible, pending notify messages are handled first and
            // then the tabs are refreshed from the period list box.
            security_chart_tab_bar.IsVisibleChanged += (s1, e1) => {
                if ((bool)e1.NewValue)
                {                   
                    handle_nofify_messages();
                    update_security_tab_by_list_box(true, is_show_period_combobox(false));
                }
            };
            PeriodSelector.SetBorderBrushKey(Weldalio.UI.BrushKeys.L2);
            PeriodSelector.SetBackgroundKey(Weldalio.UI.BrushKeys.F2);
            PeriodDropDownPopup.Child = PeriodSelector;
            PeriodDropDownPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            // MorePeriodTag is assigned only further down, where PlacementTarget is set again to
            // the created button.
            PeriodDropDownPopup.PlacementTarget = this.MorePeriodTag;
            PeriodDropDownPopup.Width = (double)(80);
            // tip_timer runs once 200 ms after the popup opens and sets StaysOpen to false, so
            // clicks within that window do not close the popup while later clicks outside it do,
            // as a Popup with StaysOpen false closes on outside clicks.
            System.Windows.Threading.DispatcherTimer tip_timer = new System.Windows.Threading.DispatcherTimer();
            tip_timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            tip_timer.Tick += (sender, e) => {
                PeriodDropDownPopup.StaysOpen = false;
                tip_timer.Stop();
            };
            btn_ok.SetBackgroundKey(Weldalio.UI.BrushKeys.T3);
            // Confirming the period list marks the tab list for reset, rebuilds the tabs with the
            // extra true argument, closes the popup and recomputes which tabs fit in the bar's
            // current width.
            btn_ok.Click += (sender, e) => {
                bNeedResetTablist = true;
                update_security_tab_by_list_box(false, is_show_period_combobox(false), true);
                PeriodDropDownPopup.IsOpen = false;
                OnSecurityChartTabSizeChanged(security_chart_tab_bar.ActualWidth, PeriodSelector.Content as StackPanel, PeriodDropDownPopup);
            };
            // Opens a modal custom-period dialog owned by this widget's window; only when the
            // dialog reports isChanged are the period list and tabs rebuilt.
            btn_diy.Click += (sender, e) => {
                WeldalioWindow demo = new WeldalioWindow();
                demo.Title = "自定义周期";
                demo.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                demo.ResizeMode = ResizeMode.NoResize;
                Weldalio.CompositeControl.CustomPeriodSetCtrol window1 = new Weldalio.CompositeControl.CustomPeriodSetCtrol();
                demo.Content = window1;
                demo.Owner = WeldalioWindow.GetParentWindow(this);
                demo.SizeToContent = SizeToContent.WidthAndHeight;
                demo.EnableEscapeQuit();
                demo.EnableDragging();
                demo.ShowInTaskbar = false;
                demo.HideMaxAndMinBtn();
                demo.Loaded += (sender1,e1)=>
                {
                    WeldalioWindow window = sender1 as WeldalioWindow;
                    window.CaptionBar.BorderThickness = ThickNessHelper.zero;
                    window.ResizeMode = System.Windows.ResizeMode.NoResize;
                    window.SetTitleContent("自定义周期");
                };
                // ShowDialog blocks until the dialog closes, so isChanged and CurrentPeriod are
                // read only after the user finishes.
                demo.ShowDialog();
                if (window1.isChanged)
                {
                    reset_period_list_box(PeriodSelector, PeriodDropDownPopup);
                    // Each shared checkbox whose text equals the name of a period in CurrentPeriod
                    // is checked and given a 1-pixel border; checkboxes with no match keep their
                    // previous state.
                    foreach (CheckBox checkbox in MultiPageSettingInstance.get_instance().list_check_box)
                    {
                        foreach (var p in window1.CurrentPeriod)
                        {
                            if (p.name == checkbox.Content.ToString())
                            {
                                checkbox.IsChecked = true;
                                checkbox.BorderThickness = new Thickness(1);
                            }
                        }
                    }
                    bNeedResetTablist = true;
                    update_security_tab_by_list_box(false, is_show_period_combobox(false));
                }
            };
            trend_chart_group.is_quotation_chart_group = true;
            candle_chart_group.is_quotation_chart_group = true;

            //指数   上证 深证需要弹幕
            if (chart_grid_name == QuotationLayoutKeys.INDEX || chart_grid_name == QuotationLayoutKeys.SHSZ)
            {
                trend_chart_group.is_show_danmaku_input_box = true;
            }

            // on_applied runs whenever ModuleHost applies settings.
            ModuleHost.SettingsApplied += on_applied;
            // Forwards every candle visibility change to QuotationCandleNotify subscribers, if
            // any.
            CandleChartGroup.IsVisibleChanged += (sender, e) =>
            {
                QuotationCandleNotify?.Invoke(sender, e);
            };
            // When the candle chart becomes visible, a pending FocusState.is_form_list flag is
            // consumed (reset to false) instead of pulling focus; without the flag the chart is
            // asked to take focus back.
            CandleChartGroup.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (candle_chart_group != null)
                    {
                        if (FocusState.is_form_list)
                        {
                            FocusState.is_form_list = false;
                        }
                        else
                        {
                            candle_chart_group.foucs_return_to_chart_group = true;
                        }
                    }
                }
            };


            // Same focus rule as the candle chart, but checked on Loaded and only if the trend
            // widget is visible at that moment.
            trend_chart_group_widget.Loaded += (sender, e) =>
            {
                if (trend_chart_group_widget.IsVisible)
                {
                    if (trend_chart_group != null)
                    {
                        if (FocusState.is_form_list)
                        {
                            FocusState.is_form_list = false;
                        }
                        else
                        {
                            trend_chart_group.foucs_return_to_chart_group = true;
                        }
                    }
                }
            };
           

            // AllPeriodTag wraps MiniPeriodComboBox in a chart-title tag so the combo box can act
            // as a period tab.
            WeldalioTag period_tab = new WeldalioTag();
            period_tab.TagType = Weldalio.UI.Controls.TagType.ChartTitleTag;
            period_tab.VerticalAlignment = VerticalAlignment.Center;
            period_tab.Padding = new Thickness(0);
            period_tab.BorderThickness = new Thickness(0);
            period_tab.Name = "PeriodSelector";
            AllPeriodTag = period_tab;
            
            MiniPeriodComboBox.SetFontSizeKey(Weldalio.UI.FontKeys.Smaller);
            AllPeriodTag.Content = MiniPeriodComboBox;
            // While AllPeriodTag is unchecked, a mouse press runs OnPeriodComboboxClick(false) and
            // is marked handled, so it does not reach the combo box; once checked, presses pass
            // through to open it.
            AllPeriodTag.PreviewMouseDown += (sender, e) =>
            {
                if (AllPeriodTag.IsChecked.Value != true)
                {
                    this.OnPeriodComboboxClick(false);
                    e.Handled = true;
                }
            };

            // last_period lives in the closure below and survives between selections, starting at
            // the daily period.
            Period last_period = Periods.day;//上次选择的周期
            // Reacts only when the period tag is the current tab and an item is selected. With the
            // combo box visible it defers to OnPeriodComboboxClick(false); when hidden it switches
            // only on a new period. Example: last_period is day, week is selected, so CandleTag is
            // checked, OnPeriodComboboxClick(true) runs and last_period becomes week; selecting
            // week again does nothing.
            MiniPeriodComboBox.SelectionChanged += (sender, e) =>
            {
                if (this.IsCurrentPeriodTagSelected && MiniPeriodComboBox.SelectedItem != null)
                {
                    AllPeriodTag.IsChecked = true;
                    if (MiniPeriodComboBox.IsVisible)
                    {
                        this.OnPeriodComboboxClick(false);
                    }
                    else
                    {
                        var item = MiniPeriodComboBox.SelectedItem as ComboBoxItem;
                        // Items whose Tag is not a Period are ignored.
                        if (item.Tag is Weldalio.Core.Period)
                        {
                            if (!(item.Tag as Weldalio.Core.Period).Equals(last_period))
                            {
                                CandleTag.IsChecked = true;
                                this.OnPeriodComboboxClick(true);
                                last_period = item.Tag as Weldalio.Core.Period;
                            }
                        }
                    }
                }
            };

            // Every resize of the tab bar marks the tab list for reset and recomputes which period
            // tabs fit in the new width.
            security_chart_tab_bar.SizeChanged += (sender, e) =>
            {
                bNeedResetTablist = true;
                OnSecurityChartTabSizeChanged(e.NewSize.Width, PeriodSelector.Content as StackPanel, PeriodDropDownPopup);
            };
          
            // Both web pages fill in a default security through AddDefaultSecurity once they load.
            F10WebPage m_f10_page = new F10WebPage() { CastGroup = WidgetGroups.InLayout };
            DockPanel.SetDock(m_f10_page, Dock.Top);
            m_f10_page.Loaded += new RoutedEventHandler(AddDefaultSecurity);
            SecurityWebPage diagonostic_page = new DiagnosticWebPage() { CastGroup = WidgetGroups.InLayout };
            DockPanel.SetDock(diagonostic_page, Dock.Top);
            diagonostic_page.Loaded += new RoutedEventHandler(AddDefaultSecurity);

            MorePeriodTag = security_chart_tab_bar.AddButton("Common.MorePeriod", "▪▪▪", QuotationBarCommand.MorePeriod, Periods.day);
            PeriodDropDownPopup.PlacementTarget = this.MorePeriodTag;
            DockPanel.SetDock(m_mutil_period_page, Dock.Top);
            // The brief version gets no multi-period, F10 or diagnostic tab buttons, though their
            // pages are still added as content below; the diagnostic tab also needs the jbzl
            // config, which defaults to true.
            if (!_IsBriefVersion)
            {
                MultiPeriodModeTag = security_chart_tab_bar.AddTabItem(m_mutil_period_page.tab_item, "多周期图", QuotationBarCommand.multiple_period, Periods.day);
                MultiPeriodModeTag.Name = "多周期图";
                F10Tag = security_chart_tab_bar.AddButton("Common.StockProfile","个股资料", QuotationBarCommand.F10, Periods.day);
                if (Helpers.GetSpecialConfig(Functions.jbzl, true))
                {
                    DiagnosticTag = security_chart_tab_bar.AddButton("Common.StockDiagnostic","诊股", QuotationBarCommand.Diagnostic, Periods.day);
                }
            }
            // DiagnosticTag is null here when the brief version or the config left it uncreated.
            if (DiagnosticTag != null)
            {
                // Whenever the diagnostic tag becomes visible, it collapses itself again if the
                // current security's market is one of the listed markets or market groups.
                // Collapsing raises the event with false, which this handler ignores.
                DiagnosticTag.IsVisibleChanged += (s1, e1) =>
                {
                    if ((bool)e1.NewValue)
                    {
                        if (Security.Market.IsOneOf(Markets.UsaIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.IndexFuture, Markets.ShangHaiGold, Markets.HongkongIndex, 
                            Markets.HongkongStock, Markets.USKI, Markets.UZKI, Markets.USKM, Markets.USKG, Markets.UZKM, Markets.ShanghaiFund, Markets.ShenzhenFund,
                            Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.SpecialFutures, Markets.PreciousMetal)
                            || Security.Market.IsOneOfUsa() || Security.Market.IsOneOfNewThreeOrBeiJing() || Security.Market.IsOneOfForeign()
                            || Security.Market.IsNeedReveal() || Security.IsOtcFund() || Security.Market.IsHongKongFutures() || Security.Market == Markets.USKT || Security.Market == Markets.UZKT)
                        {
                            DiagnosticTag.Visibility = Visibility.Collapsed;
                        }
                    }
                };
            }
            security_chart_tab_bar.AddToContentObjectList(m_mutil_period_page);
            security_chart_tab_bar.AddToContentObjectList(m_f10_page);
            security_chart_tab_bar.AddToContentObjectList(diagonostic_page);
            // Pressing the more-period button rebuilds the period list and opens the popup with
            // StaysOpen true, restarting tip_timer. The press is marked handled and the button
            // unchecked, so it never becomes the checked tab this way.
            MorePeriodTag.PreviewMouseLeftButtonDown += (sender, e) => {

                tip_timer.Stop();
                reset_period_list_box(PeriodSelector, PeriodDropDownPopup);
                PeriodDropDownPopup.StaysOpen = true;
                PeriodDropDownPopup.IsOpen = true;
                tip_timer.Start();

                e.Handled = true;
                MorePeriodTag.IsChecked = false;

            };
            
            // Remembers the last real page tab so that selecting MorePeriodTag can be undone at
            // the end of RadioChanged.
            WeldalioTag last_sel_tab_item = TrendTag;
            // Dispatches tab changes on the command type in QuotationBarEventArgs: each branch
            // shows its page through change_show_wigdet, and most also report the click to
            // WeldalioBratenor with labels. Shared button visibility and focus handling follows
            // the branches.
            security_chart_tab_bar.RadioChanged += (sender, e) => {
                QuotationBarEventArgs quotation_bar_args = (QuotationBarEventArgs)e;
                if (quotation_bar_args.type == QuotationBarCommand.trend)
                {
                    trend_chart_group.menu_is_show_cross_line = false;
                    security_chart_tab_bar.change_show_wigdet(trend_chart_group_widget);

                    // _is_trend tells the shared overlap control of the drawing tools which chart
                    // is active; the day branch sets it back to false.
                    DrawLineTools_instance.instance.m_overlap_control._is_trend = true;
                    Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(25012, Weldalio.Sdk.BratenorInputDevice.Input, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.Normal, new string[] { "分时", "周期" });
                }
                else if (quotation_bar_args.type == QuotationBarCommand.tick)
                {
                    tick_chart_group.menu_is_show_cross_line = false;
                    security_chart_tab_bar.change_show_wigdet(TickChartGroup);
                    // Leaving for the tick page hides the drawing-tools window if it is showing.
                    if (DrawLineTools_instance.instance.m_draw_line_tools_window != null && DrawLineTools_instance.instance.m_draw_line_tools_window.IsVisible)
                    {
                        DrawLineTools_instance.instance.m_draw_line_tools_window.Hide();
                    }
                    Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(25101, Weldalio.Sdk.BratenorInputDevice.Input, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.Normal, new string[] { "Tick图" });
                }
                else if (quotation_bar_args.type == QuotationBarCommand.multiple_period)
                {
                    security_chart_tab_bar.change_show_wigdet(m_mutil_period_page);
                    this.Focus();
                }
                else if (quotation_bar_args.type == QuotationBarCommand.F10)
                {
                    security_chart_tab_bar.change_show_wigdet(m_f10_page);
                    Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24941, Weldalio.Sdk.BratenorInputDevice.Input, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.Normal, new string[] { "个股资料" });
                }
                else if (quotation_bar_args.type == QuotationBarCommand.Diagnostic)
                {
                    security_chart_tab_bar.change_show_wigdet(diagonostic_page);
                    Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24955, Weldalio.Sdk.BratenorInputDevice.Input, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.Normal, new string[] { "诊股" });
                }
                else if (quotation_bar_args.type == QuotationBarCommand.MorePeriod)
                {
                    tip_timer.Stop();
                    reset_period_list_box(PeriodSelector, PeriodDropDownPopup);
                    PeriodDropDownPopup.StaysOpen = true;
                    PeriodDropDownPopup.IsOpen = true;
                    tip_timer.Start();
                }
                else if (quotation_bar_args.type == QuotationBarCommand.day)
                {
                    // Without a candle chart the handler returns at once, skipping the button,
                    // focus and last_sel_tab_item updates below.
                    IPeriodSettable wich_candle = candle_chart_group;
                    if (wich_candle == null)
                    {
                        return;
                    }
                    else
                    {
                        candle_chart_group.foucs_return_to_chart_group = true;
                        // The period is written and its tag rechecked when the period changed, or
                        // when coming from the visible trend page. Example: candle shows day and
                        // week arrives, so module_period becomes week and the week tag in
                        // period_panel is checked.
                        if (wich_candle.module_period != quotation_bar_args.period || trend_chart_group_widget.IsVisible)
                        {
                            wich_candle.module_period = quotation_bar_args.period;
                            // The search stops at the first WeldalioTag whose period matches, or
                            // at the first WeldalioTag with no QuotationBarCommandInfo; other
                            // child types are skipped.
                            foreach (var child_item in security_chart_tab_bar.period_panel.Children)
                            {
                                if (child_item is WeldalioTag)
                                {
                                    var tabitem = child_item as WeldalioTag;
                                    var commandinfo = tabitem.Tag as QuotationBarCommandInfo;
                                    if (commandinfo == null)
                                    {
                                        break;
                                    }
                                    if (commandinfo.period == quotation_bar_args.period)
                                    {
                                        tabitem.IsChecked = true;
                                        break;
                                    }
                                }
                            }
                        }
                        security_chart_tab_bar.change_show_wigdet(CandleChartGroup);
                        candle_chart_group.menu_is_show_cross_line = false;
                        DrawLineTools_instance.instance.m_overlap_control._is_trend = false;
                        Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(25018, Weldalio.Sdk.BratenorInputDevice.Input, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.Normal, new string[] { quotation_bar_args.period.name, "周期" });
                    }
                }

                // The multi-period, F10, diagnostic and tick pages hide the tool and draw-line
                // buttons and select the multi-period split button. Trend and candle pages show
                // the draw-line button, and the tool button unless the security is an OTC fund.
                if (quotation_bar_args.type == QuotationBarCommand.multiple_period ||
                    quotation_bar_args.type == QuotationBarCommand.F10 ||
                    quotation_bar_args.type == QuotationBarCommand.Diagnostic ||
                    quotation_bar_args.type == QuotationBarCommand.tick)
                {
                    m_mutil_period_page.MultiPeriodSplitButton.is_selected = true;
                    tool_button.Visibility = Visibility.Collapsed;
                    _drawline_button.Visibility = Visibility.Collapsed;
                }
                else
                {
                    m_mutil_period_page.MultiPeriodSplitButton.is_selected = false;
                    if (Security.IsOtcFund())
                    {
                        tool_button.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        tool_button.Visibility = Visibility.Visible;
                    }
                    _drawline_button.Visibility = Visibility.Visible;
                }

                // F10 and diagnostic ask subscribers to collapse the right-bottom button, make the
                // tab bar unfocusable and give focus to this widget; every other type sends false
                // instead.
                if (quotation_bar_args.type == QuotationBarCommand.F10 || quotation_bar_args.type == QuotationBarCommand.Diagnostic)
                {
                    if (CollapsRightBottomButtonNotify != null)
                    {
                        CollapsRightBottomButtonNotify(true, e);
                    }
                    security_chart_tab_bar.Focusable = false;
                    _tool_button.Visibility = Visibility.Collapsed;
                    _drawline_button.Visibility = Visibility.Collapsed;
                    this.Focusable = true;
                    this.Focus();
                }
                else
                {
                    if (CollapsRightBottomButtonNotify != null)
                    {
                        CollapsRightBottomButtonNotify(false, e);
                    }
                }

                // With no selected tab, last_sel_tab_item and the zoom flag are left unchanged.
                if (security_chart_tab_bar.SelectedItem == null)
                {
                    return;
                }
                if (security_chart_tab_bar.SelectedItem.IsMouseOver)
                {
                    var nn = (security_chart_tab_bar.SelectedItem.Content).ToString();
                }

                // If the more-period button ended up selected, the previous tab is selected again.
                // Otherwise the selection is recorded and the candle zoom lock's is_key_raised
                // flag is reset.
                if (security_chart_tab_bar.SelectedItem == MorePeriodTag && last_sel_tab_item != null)
                {
                    security_chart_tab_bar.SelectedItem = last_sel_tab_item;
                }
                else
                {
                    last_sel_tab_item = security_chart_tab_bar.SelectedItem;
                   candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = false;
                }
            };
            

            // The F10 URL command is deferred at Background priority. It always selects the F10
            // tab, then stops on a null or empty parameter. A parameter containing ".html" is
            // navigated to directly; any other text makes the F10 page load the candle chart's
            // security instead.
            F10_url_change_cast.command_binding.Executed += (sender, e) =>
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action( () => {
                
                F10Tag.IsChecked = true;
                security_chart_tab_bar.SelectedItem = F10Tag;
                string url_str = e.Parameter as string;

                if (string.IsNullOrEmpty(url_str))
                    return;
                if (url_str.Contains(".html"))
                {
                    m_f10_page.NavigateUrl = url_str;
                }
                else
                {
                    m_f10_page.Security = candle_chart_group.Security;
                }
                
                })    );
            };
            // Checks the first tab whose key equals primary_key. The key is a Label's content, the
            // selected item of a ComboBox, or the content itself as a string; later tabs with the
            // same key are not reached.
            quotation_active_sub_page_tabitem.command_binding.Executed += (sender, e) => {
                
                sub_page_path_args tab_item_args = e.Parameter as sub_page_path_args;

                foreach (var my_child_item in security_chart_tab_bar.list_tab_control)
                {
                    string tab_key = "";
                    if (my_child_item.Content is Label)
                    {
                        tab_key = (my_child_item.Content as Label).Content.ToString();
                    }
                    else if (my_child_item.Content is ComboBox)
                    {
                        tab_key = ((my_child_item.Content as ComboBox).SelectedItem as ComboBoxItem).Content.ToString();
                    }
                    else
                    {
                        tab_key = my_child_item.Content as string;
                    }
                        
                        
                    if (tab_key == tab_item_args.primary_key)
                    {
                        my_child_item.IsChecked = true;
                        break;
                    }
                }
            };
            quotation_period_change_command.command_binding.Executed += (sender, e) => {
                // The parameter must be a Period, since a direct cast is used;
                // change_period_and_button switches to it and focus returns to this widget.
                Period period = (Weldalio.Core.Period)e.Parameter;
                this.change_period_and_button(period, null);
                this.Focus();
            };

            // The futures shortcut starts line drawing only while this widget is visible and the
            // parameter's text parses to the DrawLine shortcut.
            future_quotes_command.command_binding.Executed += (sender, e) =>
            {
                Weldalio.Sdk.FuturePro.ShortCutType shortcut;
                if (this.IsVisible && Enum.TryParse<Weldalio.Sdk.FuturePro.ShortCutType>(e.Parameter.ToString(), out shortcut) && shortcut == Weldalio.Sdk.FuturePro.ShortCutType.DrawLine)
                {
                    draw_line_click();
                }
            };

            _drawline_button.DrawLineEvent += () => {
                draw_line_click();
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(25003, Weldalio.Sdk.BratenorInputDevice.Input, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.Normal, new string[] { "画线" });
            };
            // Warning-line drawing first resets the shared canvas drawing state to none and then
            // selects the WarningLine tool.
            _drawline_button.WarningDrawLineEvent += () =>
            {
                DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;

                ToolType _toolType = ToolType.WarningLine;
                drawline_instance.get_instance().set_tool_type(_toolType);
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24898, Weldalio.Sdk.BratenorInputDevice.Input, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.Normal, new string[] { "画线预警" });
            };
            // The tools menu is built on the first click only and reused by later clicks, each of
            // which reopens it below tool_button.
            ContextMenu ToolsMenu = null;
            tool_button.Click += (sender, e) =>
            {
                if (ToolsMenu == null)
                {
                    ToolsMenu = MakeToolsMenu();
                }

                ToolsMenu.PlacementTarget = tool_button;
                ToolsMenu.Placement = PlacementMode.Bottom;
                ToolsMenu.IsOpen = true;
            };
            tool_button.set_ui_text("Charting.Tool");
            // Collapses each chart-title tab whose QuotationBarCommandInfo period is not in the
            // configured show periods; tabs without a Tag keep their visibility.
            var show_periods = Helpers.GetShowPeriods(false);
            foreach (var potion in this.security_chart_tab_bar.list_tab_control)
            {
                if (potion.TagType == Weldalio.UI.Controls.TagType.ChartTitleTag)
                {
                    var quote_option = potion.Tag;
                    if (quote_option != null)
                    {
                        if (!show_periods.Contains((quote_option as QuotationBarCommandInfo).period))
                        {
                            potion.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }
       
   }
}
