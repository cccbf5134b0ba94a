/*
 * Hosts a chart-grid widget under a MultiStockScreenPageBar and keeps the two in step. Bar and
 * window events for layout, period, security list and grid count are routed into the widget
 * through its IQuotationChartSet interface. The page then copies the results back into the bar's
 * row and column counts, period combo and indicator combo. Page shortcuts change the period (F5,
 * F8) or the grid size (Ctrl+4/6/9). Window events are attached only on the first preview_loaded
 * call, by finding the nearest WeldalioWindow among the page's logical parents.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;
namespace Product.Voyager
{
    internal class MultiStockScreenPage : WidgetLayout, IPreviewloaded
    {
        /// <summary>
        /// Toolbar docked above the chart grid; the page reads and writes its public fields (check
        /// box, combos, row and column counts) directly.
        /// </summary>
        MultiStockScreenPageBar bar = new MultiStockScreenPageBar();
        /// <summary>
        /// Chart-grid widget created from the ChartGrid module; every operation on it goes through
        /// a cast to IQuotationChartSet, so the created widget must implement that interface.
        /// </summary>
        Widget control;
        public MultiStockScreenPage()
        {
            {
                var DP = new DockPanel();
                Content = DP;
                control = ModuleHost.GetViewableModule(InternalKeys.ChartGrid).CreateWidget();
                // Both children dock to Top, with the bar added first, so the bar sits above the
                // grid.
                DP.Children.Add(bar);
                DockPanel.SetDock(bar,Dock.Top);
                DP.Children.Add(control);
                DockPanel.SetDock(control, Dock.Top);
                // This is a global command binding, so it fires for security picks made anywhere;
                // change_selected_code ignores them while the page is hidden.
                Weldalio.Sdk.ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += this.change_selected_code;
                // F8 is caught in the tunnelling preview phase, before child controls see it,
                // while F5 and the Ctrl shortcuts are handled in the bubbling KeyDown.
                PreviewKeyDown += HandlePreviewKeyDown;
                KeyDown += handleKeyDown;
                // Captured by the lambda below so the indicator combo is synced from the chart's
                // main indicator name only on the first visibility change, whether that change
                // shows or hides the page.
                bool is_first = true;
                IsVisibleChanged += (sender, e) => 
                {
                    // Focus is taken only once the page is both shown and loaded; the Loaded
                    // handler below covers a page that becomes visible before loading completes.
                    if ((bool)e.NewValue && IsLoaded)
                    {
                        control.Focusable = true;
                        control.Focus();
                    }
                    // Reapplies the check box state on every show, since ShowRightModule is
                    // otherwise set only by the check box events.
                    if ((bool)e.NewValue)
                    {
                        (control as IQuotationChartSet).ShowRightModule = bar.m_check_box.IsChecked == true ? true : false;
                    }
                    if (is_first)
                    {
                        var temp = (control as IQuotationChartSet).chart_group_configurable;
                        if (temp != null)
                        {
                            var index_name = temp.main_index_name;
                            if (!string.IsNullOrEmpty(index_name))
                            {
                                foreach (var item in bar.IndexSetCombox.Items)
                                {
                                    // Entries are matched by their displayed text; for example, a
                                    // main_index_name of BOLL selects the BOLL entry, and a name
                                    // not in the combo leaves the selection unchanged.
                                    if ((item as ComboBoxItem).Content.ToString() == index_name)
                                    {
                                        bar.IndexSetCombox.SelectedItem = item as ComboBoxItem;
                                    }
                                }
                            }
                        }
                        is_first = false;
                    }
                };
                Loaded += (sender, e) => 
                {
                    if (IsVisible && IsLoaded)
                    {
                        control.Focusable = true;
                        control.Focus();
                    }
                };

                // Checking or unchecking toggles the grid's right-hand module and sends a usage
                // action; only the Checked path also sends the in-page action.
                bar.m_check_box.Checked += (sender, e) =>
                {
                    (control as IQuotationChartSet).ShowRightModule = true;
                    Bratenor.Current.SendAction("", "", "列表.多股同列", Bratenor.input_mode_type.click, "盘口", "显示", "");
                    WeldalioBratenor.Current.SendActionInPage(default(BratenorInputDevice), default(BratenorUserInput), BratenorBurying.非埋点, new string[] { "显示盘口", "多股同列" });
                };
                bar.m_check_box.Unchecked += (sender, e) =>
                {
                    (control as IQuotationChartSet).ShowRightModule = false;
                    Bratenor.Current.SendAction("", "", "列表.多股同列", Bratenor.input_mode_type.click, "盘口", "隐藏", "");
                };
            }
            // Removes the focus rectangle the grid would otherwise draw when the handlers above
            // give it focus.
            control.FocusVisualStyle = null;
        }
        /// <summary>
        /// Set on the first preview_loaded call; later calls return early even if that first call
        /// found no window.
        /// </summary>
        bool IsLoadedHandled = false;
        private void BindEventHandler()
        {
            // All event sources are attached only when a WeldalioWindow is found among the logical
            // parents; without one, not even the bar's own layout and period events are handled.
            var _win = Helpers.get_nearest_logical_parent_with_type<WeldalioWindow>(this);
            if(_win != null)
            {
                bar.layoutchanged += layout_changed;
                _win.LastSecuritiesChanged += change_lastSecurities;
                _win.MultiStockPeriodChanged += change_period;
                // The window and the bar's period and indicator combos all feed the same
                // change_period handler.
                bar.MultiStockPeriodChanged += change_period;
                _win.MultiStockCountChanged += change_count;
            }
        }

        private void HandlePreviewKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F8)
            {
                change_to_next_period();
            }
        }
        private void handleKeyDown(Object sender, KeyEventArgs e)
        {
            if(e.Key == Key.F5)
            {
                // F5 toggles the period: with the first period entry selected it switches to day,
                // otherwise to trend; set_period updates only the bar's combos.
                if(bar.candle_combo.SelectedIndex == 0)
                {
                    bar.set_period(Periods.day);
                }
                else
                {
                    bar.set_period(Periods.trend);
                }
                return;
            }
            // Ctrl with 4, 9 or 6 (top row or keypad) sets a square grid: 4 gives 2x2, 9 gives 3x3
            // and 6 gives 4x4. The bar's counts are updated too, so its layout popup opens on the
            // current size.
            if (e.IsKeyPack(Key.D4, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad4, ModifierKeys.Control)
                    || e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control)
                    || e.IsKeyPack(Key.NumPad6, ModifierKeys.Control) || e.IsKeyPack(Key.D6, ModifierKeys.Control))
            {
                int num = 2;
                if(e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control))
                {
                    num = 3;
                }
                else if (e.IsKeyPack(Key.D6, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad6, ModifierKeys.Control))
                {
                    num = 4;
                }
                bar.row_count = num;
                bar.col_count = num;
                (control as IQuotationChartSet).set_column_row(num, num, false);
                (control as IQuotationChartSet).UpdateSecurities();

            }
        }
        /// <summary>
        /// Moves the grid to the period after its current one in the sorted list of shown periods.
        /// Day is used when the current period is last or not found, and when the next one is
        /// candle_financial; for example, with day, week, candle_financial and a current period of
        /// week, the result is day. Nothing happens while candles are hidden or when there is no
        /// period-settable panel.
        /// </summary>
        public void change_to_next_period()
        {
            var chart_set = control as IQuotationChartSet;
            if (!chart_set.CandleVisibility)
            {
                return;
            }
            var chart_panel = chart_set.period_settable;
            if (chart_panel == null) return;
            var next_period = false;
            var next = Weldalio.Sdk.Periods.day;
            var all_peried = Weldalio.Sdk.Helpers.sort_list_period(Weldalio.Sdk.Helpers.GetShowPeriods(true));
            foreach (var p in all_peried)
            {
                if (next_period)
                {
                    if(p != Weldalio.Sdk.Periods.candle_financial)
                    {
                        next = p;
                    }
                    next_period = false;
                    break;
                }
                if (p == chart_panel.module_period)
                {
                    next_period = true;
                }
            }
            bar.set_period(next);
            (control as IQuotationChartSet).change_period_and_button(next,"");
        }

        /// <summary>
        /// The command parameter is expected to be a KeyboardElfResultCastArgs carrying the picked
        /// security.
        /// </summary>
        public void change_selected_code(Object sender, ExecutedRoutedEventArgs params_args)
        {
            if (!IsVisible)
            {
                return;
            }
            var newsecurity_args = params_args.Parameter as Weldalio.Sdk.KeyboardElfResultCastArgs;
            (control as IQuotationChartSet).change_selected_code(newsecurity_args.new_security);
        }
        /// <summary>
        /// Handles period changes from the window and from the bar. For a non-trend period with no
        /// indicator name, the chart's current main indicator name is filled in. When a name is
        /// known, the period is applied a second time with that name, and the indicator combo moves
        /// to the matching entry. Other EventArgs types only refocus the grid.
        /// </summary>
        public void change_period(Object o, EventArgs e)
        {
            if (e is Weldalio.Sdk.MutiStockPeriodChangeArgs)
            {
                var temp = e as Weldalio.Sdk.MutiStockPeriodChangeArgs;
                bar.set_period(temp.period);
                (control as IQuotationChartSet).change_period_and_button(temp.period, "");
                if (temp.period != Periods.trend && string.IsNullOrEmpty(temp.cur_show_pack_name))
                {
                    temp.cur_show_pack_name = (control as IQuotationChartSet).get_main_index_name;
                }
                if (!string.IsNullOrEmpty(temp.cur_show_pack_name))
                {
                    (control as IQuotationChartSet).change_period_and_button(temp.period, temp.cur_show_pack_name);
                    // Selecting a different entry raises the combo's SelectionChanged, which sends
                    // a new period event back here; on that second pass the same entry is selected
                    // again, so no further change is raised.
                    foreach(var item in bar.IndexSetCombox.Items)
                    {
                        if((item as ComboBoxItem).Content.ToString() == temp.cur_show_pack_name)
                        {
                            bar.IndexSetCombox.SelectedItem = item as ComboBoxItem;
                        }
                    }
                }
            }
            control.Focus();
        }
        /// <summary>
        /// Called through IPreviewloaded; only the first call binds the window and bar events.
        /// </summary>
        public void preview_loaded()
        {
            if (IsLoadedHandled)
                return;
            IsLoadedHandled = true;
            BindEventHandler();
        }

        /// <summary>
        /// Forwards Escape handling to the grid.
        /// </summary>
        public void handle_esc()
        {
            (control as IQuotationChartSet).handle_esc();
        }

        /// <summary>
        /// Applies a grid size picked in the bar's layout popup, then reloads the securities into
        /// the new cells. The usage label is the cell count: 3 rows by 3 columns sends 9图.
        /// </summary>
        private void layout_changed(object sender2, EventArgs e2)
        {
            if (e2 is Weldalio.Sdk.MutiStockCountChangeArgs)
            {
                var temp = e2 as Weldalio.Sdk.MutiStockCountChangeArgs;
                bar.row_count = temp.row;
                bar.col_count = temp.col;
                (control as IQuotationChartSet).set_column_row(temp.row, temp.col, false);
                (control as IQuotationChartSet).UpdateSecurities();
                WeldalioBratenor.Current.SendActionInPage(default(BratenorInputDevice), default(BratenorUserInput), BratenorBurying.非埋点, new string[] {temp.row * temp.col + "图"   ,"多股同列"});
            }
        }
        /// <summary>
        /// Shows the block name in the bar title and passes the security list and the current
        /// security to the grid.
        /// </summary>
        private void change_lastSecurities(Object sender2, EventArgs e2)
        {
            if(e2 is Weldalio.Sdk.LastSecuritiesArgs)
            {
                var temp = e2 as Weldalio.Sdk.LastSecuritiesArgs;
                bar.set_name(temp.block_id.name);
                (control as IQuotationChartSet).set_lastSecurities(temp.lastSecurities, temp.CurrentSecurity);
            }
        }
        /// <summary>
        /// Like layout_changed but for count changes from the window: there is no UpdateSecurities
        /// call and no usage action, and the grid is refocused even for other EventArgs types.
        /// </summary>
        private void change_count(Object sender2, EventArgs e2)
        {
            if(e2 is Weldalio.Sdk.MutiStockCountChangeArgs)
            {
                var temp = e2 as Weldalio.Sdk.MutiStockCountChangeArgs;
                bar.row_count = temp.row;
                bar.col_count = temp.col;
                (control as IQuotationChartSet).set_column_row(temp.row, temp.col, false);
            }
            control.Focus();
        }
    }
} 
