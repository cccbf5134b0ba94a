/*
 * Hosts a chart grid widget under a toolbar and keeps them in step as keyboard shortcuts, toolbar
 * events and parent-window events change the grid's period, row and column layout, security list
 * and right-side module. The handlers for the parent window and the toolbar are attached later, in
 * preview_loaded, because the parent window is looked up there. The keyboard elf command handler
 * is attached in the constructor, detached on Unloaded and re-attached on Loaded. Nearly every
 * call casts the widget to IQuotationChartSet without a null check, so the created widget must
 * implement it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 多股同列界面
    /// </summary>
    public class MultiStockScreenPage : Border, IPreviewloaded
    {
        /// <summary>
        /// Created once from ModuleHost and never replaced; each handler below reads it through an
        /// IQuotationChartSet cast.
        /// </summary>
        Widget control;
        MultiStockScreenPageBar bar = new MultiStockScreenPageBar();
        /// <summary>
        /// Lets the first IsVisibleChanged event copy the grid's main index name into the toolbar's
        /// index combo; it is cleared after that one run.
        /// </summary>
        private bool IsFirstVisible { get; set; } = true;
        public MultiStockScreenPage()
        {
            DockPanel myDock = new DockPanel();
            this.Child = myDock;

            control = ModuleHost.CreateWidget(WidgetKeys.ChartGrid);
            // The toolbar is added first; DockPanel fills its remaining space with the last child
            // by default, so the grid takes everything below the toolbar.
            myDock.Children.Add(bar);
            DockPanel.SetDock(bar, Dock.Top);
            myDock.Children.Add(control);
            DockPanel.SetDock(control, Dock.Top);

            //测试个股多股互相切换
            ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += change_selected_code;
            this.PreviewKeyDown += HandlePreviewKeyDown;
            this.KeyDown += handleKeyDown;
            this.IsVisibleChanged += HandleIsVisibleChanged;
            // The command binding lives outside this page, so the handler is detached here and
            // restored in Loaded when the page comes back.
            this.Unloaded += delegate (object sender, RoutedEventArgs e)
            {
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed -= change_selected_code;
            };

            //快捷键家在问题转这里解决临时方案
            this.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                // Removing before adding keeps a single subscription: the constructor already
                // added one, so a plain add on the first Loaded would run change_selected_code
                // twice per command.
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed -= change_selected_code;
                ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += change_selected_code;
                // Focus goes to the grid so later key presses reach it.
                if (IsVisible && IsLoaded)
                {
                    control.Focusable = true;
                    control.Focus();
                }
            };

            #region BRATENOR
            // Checking shows the grid's right module and reports action 25065 with two labels;
            // unchecking only hides the module and reports nothing.
            bar.m_check_box.Checked += delegate (object sender, RoutedEventArgs e)
            {
                (control as IQuotationChartSet).ShowRightModule = true;
                WeldalioBratenor.Current.SendActionInPage(25065, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, new string[]
                {"显示盘口", "多股同列" });
            };
            #endregion

            bar.m_check_box.Unchecked += delegate (object sender, RoutedEventArgs e)
            {
                (control as IQuotationChartSet).ShowRightModule = false;
            };

        }
        /// <summary>
        /// Runs once, from preview_loaded; if no parent window is found then, none of these
        /// handlers are attached, the toolbar's included, and the guard flag stops any retry.
        /// </summary>
        private void BindEventHandler()
        {
            var parent = WeldalioWindow.GetParentWindow(this);
            if (parent != null)
            {
                bar.layoutchanged += new EventHandler(bar_layoutchanged);
                parent.LastSecuritiesChanged += new WeldalioWindow.PageChangedEventHandler(parent_LastSecuritiesChanged);
                parent.MultiStockPeriodChanged += new WeldalioWindow.PageChangedEventHandler(change_period);

                // Toolbar period changes share change_period with the parent window's.
                bar.MultiStockPeriodChanged += new WeldalioWindow.PageChangedEventHandler(change_period);

                parent.MultiStockCountChanged += new WeldalioWindow.PageChangedEventHandler(parent_CountChanged);

            }
        }


        /// <summary>
        /// Focus is only taken once loaded; when becoming visible, ShowRightModule follows the
        /// check box, with an unset (null) IsChecked counting as false.
        /// </summary>
        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && IsLoaded)
            {
                control.Focusable = true;
                control.Focus();
            }
            //打开多股同列，右侧盘口跟随
            if ((bool)e.NewValue)
            {
                (control as IQuotationChartSet).ShowRightModule = bar.m_check_box.IsChecked == true;
            }
            // Runs on the first change whether it shows or hides the page; if several combo items
            // match the name, the last match stays selected.
            if (IsFirstVisible)
            {
                var group_cfg = (control as IQuotationChartSet).chart_group_configurable;
                if (group_cfg != null)
                {
                    string main_index_name = group_cfg.main_index_name;
                    if (!String.IsNullOrEmpty(main_index_name))
                    {
                        foreach (var item in bar.IndexSetCombox.Items)
                        {
                            if (((item as ComboBoxItem).Content).ToString() == main_index_name)
                            {
                                bar.IndexSetCombox.SelectedItem = item as ComboBoxItem;
                            }
                        }
                    }
                }
                IsFirstVisible = false;
            }
        }

        #region preview

        void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F8 is caught in the preview phase, before child elements handle the key.
            if (e.Key == Key.F8)
                change_to_next_period();
        }
        private void handleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                // F5 toggles: with candle combo index 0 it sets day, any other index sets trend.
                if (bar.candle_combo.SelectedIndex == 0)
                    bar.set_period(Periods.day);
                else
                    bar.set_period(Periods.trend);
            }
            else if (e.IsKeyPack(Key.D4, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad4, ModifierKeys.Control) ||
                e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control) ||
                e.IsKeyPack(Key.NumPad6, ModifierKeys.Control) || e.IsKeyPack(Key.D6, ModifierKeys.Control))
            {
                // Ctrl+4 gives 2×2, Ctrl+9 gives 3×3, Ctrl+6 gives 4×4, from top-row digits or the
                // number pad; the default of 2 covers Ctrl+4.
                int v = 2;
                if (e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control))
                    v = 3;
                else if (e.IsKeyPack(Key.D6, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad6, ModifierKeys.Control))
                    v = 4;
                bar.row_count = v;
                bar.col_count = v;

                (control as IQuotationChartSet).set_column_row(v, v, false);
                (control as IQuotationChartSet).UpdateSecurities();
            }

        }
        /// <summary>
        /// Does nothing unless candles are visible and a period setter exists.
        /// </summary>
        public void change_to_next_period()
        {
            IQuotationChartSet chartSet = control as IQuotationChartSet;
            if (!chartSet.CandleVisibility)
                return;

            IPeriodSettable PeriodSettable = chartSet.period_settable;
            if (PeriodSettable == null)
                return;
            bool bstart = false;
            Period new_period = Periods.day;
            // Picks the entry after the current period in the sorted list. With [day, week,
            // month]: current week gives month; current month, or a period not in the list, leaves
            // day; a next entry of candle_financial also leaves day.
            foreach (Period p in Helpers.sort_list_period(Helpers.GetShowPeriods(true)))
            {
                if (bstart)
                {
                    if (p != Periods.candle_financial)
                        new_period = p;
                    bstart = false;
                    break;
                }
                if (PeriodSettable.module_period == p)
                {
                    bstart = true;
                }
            }
            // Both the toolbar and the grid are set, so they show the same period.
            bar.set_period(new_period);
            (control as IQuotationChartSet).change_period_and_button(new_period, "");
        }
        #endregion

        #region change_selected_code
        public void change_selected_code(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a visible page reacts, so hidden pages sharing the command ignore it; the
            // parameter is expected to be KeyboardElfResultCastArgs.
            if (!IsVisible)
                return;
            var cast_param = e.Parameter as KeyboardElfResultCastArgs;
            (control as IQuotationChartSet).change_selected_code(cast_param.new_security);
        }
        #endregion

        /// <summary>
        /// Arguments of any other type skip straight to focusing the grid.
        /// </summary>
        public void change_period(object o, EventArgs e)
        {
            if (e is MutiStockPeriodChangeArgs)
            {
                MutiStockPeriodChangeArgs new_period = e as MutiStockPeriodChangeArgs;

                bar.set_period(new_period.period);
                (control as IQuotationChartSet).change_period_and_button(new_period.period, "");
                // For non-trend periods with no pack name, the grid's current main index name is
                // written into the caller's args object itself.
                if (new_period.period != Periods.trend && string.IsNullOrEmpty(new_period.cur_show_pack_name))
                {
                    new_period.cur_show_pack_name = (control as IQuotationChartSet).get_main_index_name;
                }
                // The period is applied again with the pack name, and the toolbar combo item whose
                // text matches it is selected.
                if (!string.IsNullOrEmpty(new_period.cur_show_pack_name))
                {
                    (control as IQuotationChartSet).change_period_and_button(new_period.period, new_period.cur_show_pack_name);
                    foreach (var item in bar.IndexSetCombox.Items)
                    {
                        if (((item as ComboBoxItem).Content).ToString() == new_period.cur_show_pack_name)
                        {
                            bar.IndexSetCombox.SelectedItem = item as ComboBoxItem;
                        }
                    }
                }
            }

            control.Focus();
        }
        #region IPreviewloaded 成员
        /// <summary>
        /// Guards preview_loaded so BindEventHandler runs only once; the method returns false on
        /// every call.
        /// </summary>
        bool IsLoadedHandled = false;
        public bool preview_loaded()
        {
            if (IsLoadedHandled) return false;
            IsLoadedHandled = true;
            BindEventHandler();
            return false;
        }
        #endregion

        #region ActiveBlackWindow
        public void handle_esc()
        {
            (control as IQuotationChartSet).handle_esc();
        }
        #endregion

        /// <summary>
        /// Stores the new layout on the toolbar, resizes the grid, reloads its securities and
        /// reports action 25074; a 3×3 layout sends the label "9图".
        /// </summary>
        void bar_layoutchanged(object sender, EventArgs e)
        {
            if (e is MutiStockCountChangeArgs)
            {
                var count = e as MutiStockCountChangeArgs;
                bar.row_count = count.row;
                bar.col_count = count.col;

                (control as IQuotationChartSet).set_column_row(count.row, count.col, false);
                (control as IQuotationChartSet).UpdateSecurities();

                WeldalioBratenor.Current.SendActionInPage(25074, BratenorInputDevice.None, BratenorUserInput.None,
                    BratenorBurying.None, new string[] { $"{count.row * count.col }图","多股同列" });
            }
        }
        void parent_LastSecuritiesChanged(object sender, EventArgs e)
        {
            if (e is LastSecuritiesArgs)
            {
                LastSecuritiesArgs args = e as LastSecuritiesArgs;
                // The toolbar shows the block's name while the grid gets the security list and the
                // current security.
                bar.set_name(args.block_id.name);
                (control as IQuotationChartSet).set_lastSecurities(args.lastSecurities, args.CurrentSecurity);
            }
            return;
        }
        /// <summary>
        /// Unlike bar_layoutchanged, this resizes without reloading securities or reporting, and
        /// focuses the grid even for other argument types.
        /// </summary>
        void parent_CountChanged(object sender, EventArgs e)
        {
            if (e is MutiStockCountChangeArgs)
            {
                var size = e as MutiStockCountChangeArgs;
                bar.row_count = size.row;
                bar.col_count = size.col;
                (control as IQuotationChartSet).set_column_row(size.row, size.col, false);
            }

            control.Focus();
        }
    }
}
