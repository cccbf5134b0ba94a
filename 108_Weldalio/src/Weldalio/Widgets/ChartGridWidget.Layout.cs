/*
 * Lays out a grid of chart cells and keeps their securities, periods and tab selection in step.
 * Each cell is a quotation bar in tab_list, matched by index with a trend chart, a candle chart
 * and, where present, a right-side module (trend_list, candle_list, right_list). set_column_row
 * builds the grid, or hosts the single security chart tab bar in main-chart mode.
 * set_lastSecurities then fills the visible cells from chart_securities, and change_selected_code
 * replaces the focused cell's security. Many members index these lists at 0, so at least one
 * container must exist before they run.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using QuotationBar = Weldalio.CompositeControl.QuotationBar;
using QuotationBarCommand = Weldalio.CompositeControl.QuotationBarCommand;
using QuotationBarCommandInfo = Weldalio.CompositeControl.QuotationBarCommandInfo;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Weldalio.Widgets
{
    public partial class ChartGridWidget : Widget,
        ISecuritySettable,
        IQuotationEvent,
        i_jeton_control_setable,
        IQuotationChartSet,
        IChangeCodeNotify,
        ISecuritiesSettable,
        IWeekEventLanguage,
        IGetFocusedSecurity,
        INewThemeColorChangedInterface
    {

        /// <summary>
        /// Stores the period so later layout passes can reapply it. The trend period switches every
        /// bar to its trend chart. Any other period is first pushed to every candle chart, and then
        /// every bar shows its candle chart and selects the candle command.
        /// </summary>
        public void MultiPeriodChanged(Period period)
        {
            // set_column_row reads this back and calls this method again for any non-trend period.
            multiPeriod = period;
            if (period == Periods.trend)
            {
                foreach (var bar in tab_list)
                {
                    bar.SetSelItemByCommand(QuotationBarCommand.TrendPressed);
                    bar.change_show_wigdet(bar.trend_chart);
                }
            }
            else
            {
                // Each candle chart is as-cast to IPeriodSettable and used directly, so every
                // entry of candle_list is expected to implement it.
                foreach (var w in candle_list)
                    (w as IPeriodSettable).module_period = period;
                foreach (var bar in tab_list)
                {
                    bar.change_show_wigdet(bar.candle_chart);
                    bar.SetSelItemByCommand(QuotationBarCommand.CandlePressed);
                }
            }
        }

        /// <summary>
        /// Gives every candle chart the same main index name; trend charts are left as they are.
        /// </summary>
        public void MultiNameChanged(string pack_name)
        {
            foreach (var w in candle_list)
                (w as IChartGroupConfigurable).main_index_name = pack_name;
        }

        /// <summary>
        /// Returns the name of the first candle chart only, which matches the others when the names
        /// were set through MultiNameChanged; an empty candle_list yields an empty string.
        /// </summary>
        public string get_main_index_name
        {
            get
            {
                foreach (var w in candle_list)
                {
                    return (w as IChartGroupConfigurable).main_index_name;
                }
                return "";
            }
        }

        public System.Windows.Controls.Canvas trend_drawing_canvas { get => _trend_drawing_canvas; }

        public System.Windows.Controls.Canvas candle_drawing_canvas { get => _candle_drawing_canvas; }

        public string chart_grid_name
        {
            get => _chart_grid_name;
            set => _chart_grid_name = value;
        }

        /// <summary>
        /// Shows or collapses every right-side module at once. set_lastSecurities and
        /// change_selected_code read this flag before they make a module visible, so cells filled
        /// later follow the same setting.
        /// </summary>
        public bool ShowRightModule
        {
            get => _ShowRightModule;
            set
            {
                _ShowRightModule = value;
                foreach (var w in right_list)
                    w.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Acts only on a change. Turning it on sets the waterfall function on the first trend
        /// chart; turning it off only records the flag.
        /// </summary>
        public bool ShowWaterFallEffect
        {
            get => _ShowWaterFallEffect;
            set
            {
                if (_ShowWaterFallEffect != value)
                {
                    _ShowWaterFallEffect = value;
                    if (value)
                    {
                        (trend_list[0] as IFunctionSettable).weldalio_func = weldalio_function.waterfall;
                    }
                }
            }
        }

        //设定行列数
        public void set_column_row(int Row, int column, bool IsMainChart)
        {
            //如果存在相同配置，那么就退出不做任何修改
            if (Row == main_grid.RowDefinitions.Count && column == main_grid.ColumnDefinitions.Count)
            {
                // The check looks only at the counts, so a call with unchanged counts returns here
                // even when IsMainChart differs from the previous call.
                return;
            }
            // Resizes main_grid's definitions first, so both branches below work with the new
            // counts and a later call with the same values stops at the check above.
            Sdk.Controls.controls_helper.set_grid_column_row(main_grid, column, Row);

            // In main-chart mode the grid holds the security chart tab bar in row 0 and the bar's
            // content grid, set to one cell, in row 1. The per-cell container layout below is
            // skipped.
            if (IsMainChart)
            {
                main_grid.Children.Add(security_chart_tab_bar);
                MakeMainChartContainer();
                Grid.SetRow(security_chart_tab_bar, 0);
                // Row 0 takes the tab bar's own height.
                main_grid.RowDefinitions[0].Height = GridLength.Auto;
                main_grid.Children.Add(security_chart_tab_bar.security_chart_tab_bar_content_grid);
                Grid.SetRow(security_chart_tab_bar.security_chart_tab_bar_content_grid, 1);
                Sdk.Controls.controls_helper.set_grid_column_row(security_chart_tab_bar.security_chart_tab_bar_content_grid, 1, 1);

                //我们需要把Grid Add到DrwingLayoutControl 里面
                if (!is_added_grid_to_layout)
                {
                    // main_grid is placed into the first LayoutTab item only once, and the flag is
                    // shared with the branch below, so whichever mode runs first does it. The item
                    // is handled as a UserControl or a Border. For any other type nothing is
                    // placed, but the flag stays set.
                    is_added_grid_to_layout = true;
                    if (LayoutTab.Items[0] is UserControl)
                    {
                        (LayoutTab.Items[0] as UserControl).Content = main_grid;
                    }
                    else if (LayoutTab.Items[0] is Border)
                    {
                        (LayoutTab.Items[0] as Border).Child = main_grid;
                    }
                }

                // on_applied runs only in this mode, and the return skips the focus border and
                // set_focus(0) below.
                on_applied();
                return;
            }

            // Containers are only added, never removed: after 3×3, a 2×2 call keeps 9 entries in
            // tab_list and collapses the extra 5 below.
            int nCount = column * Row;
            for (int i = tab_list.Count; i < nCount; i++)
            {
                MakeChartContainer();
            }

            // nPos walks tab_list in order and becomes row-major coordinates. Example: Row = 2 and
            // column = 3 give nCount = 6, and nPos 4 lands at row 4 / 3 = 1, column 4 % 3 = 1.
            // Entries 6 to 8 are collapsed, but they still get positions from the same formula.
            int nPos = 0;
            for (int i = 0; i < tab_list.Count; i++)
            {
                var qbar = tab_list[i];
                // The bar and its grid_with_bidask are toggled together because the grid is the
                // element main_grid lays out.
                qbar.Visibility = i < nCount ? Visibility.Visible : Visibility.Collapsed;
                qbar.grid_with_bidask.Visibility = i < nCount ? Visibility.Visible : Visibility.Collapsed;
                int nRow = nPos / column;
                int nColumn = nPos % column;
                Grid.SetColumn(qbar.grid_with_bidask, nColumn);
                Grid.SetRow(qbar.grid_with_bidask, nRow);
                nPos++;
            }

            // Reapplies a non-trend period so every container, including ones just made, shows the
            // candle chart with that period.
            if (multiPeriod != Periods.trend)
                this.MultiPeriodChanged(multiPeriod);

            // The IndexOf check adds each cell grid only once across repeated layout calls; WPF
            // rejects adding an element that already has a parent panel.
            for (int i = 0; i < tab_list.Count; i++)
            {
                var qbar = tab_list[i];
                if (this.main_grid.Children.IndexOf(qbar.grid_with_bidask) < 0)
                {
                    this.main_grid.Children.Add(qbar.grid_with_bidask);
                }
            }

            // The focus border is restyled on every pass but added only once, with ZIndex 100, so
            // it draws above cell grids left at the default z-index.
            focus_border.SetBorderBrushKey(BrushKeys.L4);

            if (this.main_grid.Children.IndexOf(this.focus_border) < 0)
            {
                Panel.SetZIndex(focus_border, 100);
                this.main_grid.Children.Add(focus_border);
            }

            //我们需要把Grid Add到DrwingLayoutControl 里面
            if (!is_added_grid_to_layout)
            {
                is_added_grid_to_layout = true;
                if (LayoutTab.Items[0] is UserControl)
                {
                    (LayoutTab.Items[0] as UserControl).Content = main_grid;
                }
                else if (LayoutTab.Items[0] is Border)
                {
                    (LayoutTab.Items[0] as Border).Child = main_grid;
                }
            }
            // Focus returns to the first cell after every non-main layout pass.
            set_focus(0);
        }

        /// <summary>
        /// Fills the cells as a window on the list: cell i shows securities[i + index]. Example:
        /// with a 2×2 grid, index 3 and 5 securities, cells 0 and 1 get items 3 and 4. Cells 2 and
        /// 3 are collapsed and their right modules get BadSecurity.
        /// </summary>
        public void set_lastSecurities(ICollection<Security> securities, int index)
        {
            // A negative index is clamped to 0, and CurrentSecurityIndex is reset with it.
            if (index < 0)
            {
                index = 0;
                CurrentSecurityIndex = 0;
            }
            int nRowCount = main_grid.RowDefinitions.Count;
            int nColumnCount = main_grid.ColumnDefinitions.Count;
            // Stored through an as-cast to List<Security>; UpdateSecurities and
            // change_selected_code read this field back later.
            chart_securities = securities as List<Security>;
            //获取当前图形代码,记录到相应的快捷访问
            if (index >= 0)
            {
                // The security reported as recently browsed is taken at _currentSelectedIndex, not
                // at index, and only when that position is inside the list. A null or bad security
                // is not reported but is still stored in Helpers._Security.
                if (chart_securities.Count > 0 && index < chart_securities.Count && _currentSelectedIndex < chart_securities.Count)
                {
                    var currentSecurity = chart_securities[_currentSelectedIndex];
                    if (!Security.IsNullOrBad(currentSecurity))
                    {
                        // Reporting happens only when the RecentlyBrowsed setting is on (its
                        // default is false) and a handler is attached to SendProcessMessage.
                        if (Helpers.GetSpecialConfig(Functions.RecentlyBrowsed, false))
                            SendProcessMessage?.Invoke(currentSecurity, null);
                    }
                    Helpers._Security = currentSecurity;
                }
                // Loops over rows × columns of main_grid, so trend_list and candle_list need at
                // least that many entries; right_list may be shorter and is bounds-checked.
                for (int i = 0; i < nRowCount * nColumnCount; i++)
                {
                    if (i + index < securities.Count)
                    {
                        trend_list[i].Visibility = Visibility.Visible;
                        candle_list[i].Visibility = Visibility.Visible;
                        if (i < right_list.Count)
                        {
                            // A right module gets its security even when ShowRightModule is false;
                            // only its visibility follows the flag.
                            if (ShowRightModule)
                                right_list[i].Visibility = Visibility.Visible;
                            (right_list[i] as ISecuritySettable).Security = chart_securities[i + index];
                        }
                        (trend_list[i] as ISecuritySettable).Security = chart_securities[i + index];
                        (candle_list[i] as ISecuritySettable).Security = chart_securities[i + index];
                    }
                    else
                    {
                        if (i < right_list.Count)
                        {
                            (right_list[i] as ISecuritySettable).Security =
                                Security.BadSecurity;
                            right_list[i].Visibility = Visibility.Collapsed;
                        }
                        trend_list[i].Visibility = Visibility.Collapsed;
                        candle_list[i].Visibility = Visibility.Collapsed;
                    }
                    (candle_list[i] as IChartGroupConfigurable).CurrentAttachedViceIndicator = AttachedViceIndicator;
                }
            }
        }

        /// <summary>
        /// Entry point keyed by a security instead of an index. A grid with no rows first gets a
        /// 2×2 layout, a null list becomes an empty one, and the window starts at the position of
        /// currentsecurity.
        /// </summary>
        public void set_lastSecurities(ICollection<Security> securities, Security currentsecurity)
        {
            if (main_grid.RowDefinitions.Count <= 0)
                set_column_row(2, 2, false);
            if (securities == null)
                securities = new List<Core.Security>();
            chart_securities = securities as List<Security>;
            // IndexOf gives -1 when currentsecurity is not in the list, and the index overload
            // then clamps it to 0.
            CurrentSecurityIndex = chart_securities?.IndexOf(currentsecurity) ?? 0;
            set_lastSecurities(securities, CurrentSecurityIndex);
        }

        /// <summary>
        /// Only the first trend chart and the first candle chart get the dock grid. Float windows
        /// may move only when the personal-center setting equals "true" exactly.
        /// </summary>
        public void set_dock_grid(System.Windows.Controls.Grid grid)
        {
            (trend_list[0] as i_set_dock_grid).dock_grid = grid;
            (candle_list[0] as i_set_dock_grid).dock_grid = grid;
            bool can_move = Sdk.personal_center.instance.GetValue("function_set/float_window/allow_drop") == "true";
            (trend_list[0] as i_set_dock_grid).is_can_move_float = can_move;
            (candle_list[0] as i_set_dock_grid).is_can_move_float = can_move;
        }

        /// <summary>
        /// Repaints the cells from the stored chart_securities and CurrentSecurityIndex without
        /// changing either.
        /// </summary>
        public void UpdateSecurities()
        {
            set_lastSecurities(chart_securities, CurrentSecurityIndex);
        }

        /// <summary>
        /// Puts a security into the focused cell. Its slot in the list is focus_index +
        /// CurrentSecurityIndex. If that slot exists it is overwritten; otherwise the code is
        /// appended. Example: with 3 securities, CurrentSecurityIndex 1 and focus 2, slot 3 lies
        /// past the end, so the code is added as item 3. In both cases the cell's charts are set to
        /// the code.
        /// </summary>
        public void change_selected_code(Security code)
        {
            int nIndex = focus_index;
            if (chart_securities == null)
                chart_securities = new List<Core.Security>();

            // The focused cell's charts are shown first, which brings back a cell that
            // set_lastSecurities collapsed.
            trend_list[nIndex].Visibility = Visibility.Visible;
            candle_list[nIndex].Visibility = Visibility.Visible;

            if (nIndex + CurrentSecurityIndex < chart_securities.Count)
            {
                chart_securities[nIndex + CurrentSecurityIndex] = code;
                if (nIndex >= 0 && nIndex < right_list.Count)
                {
                    if (ShowRightModule)
                        right_list[nIndex].Visibility = Visibility.Visible;
                    (right_list[nIndex] as ISecuritySettable).Security = code;
                }
                (trend_list[nIndex] as ISecuritySettable).Security = code;
                (candle_list[nIndex] as ISecuritySettable).Security = code;
            }
            else
            {
                chart_securities.Add(code);
                if (nIndex >= 0 && nIndex < right_list.Count)
                {
                    if (ShowRightModule)
                        right_list[nIndex].Visibility = Visibility.Visible;
                    (right_list[nIndex] as ISecuritySettable).Security = code;
                }
                (trend_list[nIndex] as ISecuritySettable).Security = code;
                (candle_list[nIndex] as ISecuritySettable).Security = code;

            }
            (candle_list[nIndex] as IChartGroupConfigurable).CurrentAttachedViceIndicator = AttachedViceIndicator;
        }

        /// <summary>
        /// Escape turns off the crosshair for both the multi candle view and the multi trend view.
        /// </summary>
        public void handle_esc()
        {
            multi_candle_show_cross_line = false;
            multi_trend_show_cross_line = false;
        }

        /// <summary>
        /// Closes at most one statistic window per call, checking trend before candle, and reports
        /// whether one was closed. Only the candle path also clears the drawing tool state.
        /// </summary>
        public bool hide_statistic_window()
        {
            var trendDrawingCanvas = drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas();
            if (trendDrawingCanvas != null && trendDrawingCanvas.IsVisible && trendDrawingCanvas.result_statistic_window != null && trendDrawingCanvas.result_statistic_window.IsVisible)
            {
                trendDrawingCanvas.remove_statistic();
                trendDrawingCanvas.result_statistic_window.Hide();
                return true;
            }
            var candleDrawingCanvas = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
            if (candleDrawingCanvas != null && candleDrawingCanvas.IsVisible && candleDrawingCanvas.result_statistic_window != null && candleDrawingCanvas.result_statistic_window.IsVisible)
            {
                candleDrawingCanvas.remove_statistic();
                drawline_instance.get_instance().ClearState();
                candleDrawingCanvas.result_statistic_window.Hide();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the first trend chart's menu_is_show_jihe flag from a trade date cached in
        /// time_zone_market_info_service for one fixed security. The flag goes on only when the
        /// trade date is today's local date and server time is between 9:14 and 9:32 inclusive.
        /// Outside that, it is turned off only on calls where is_from_timer is false, so timer
        /// calls never clear it.
        /// </summary>
        private async void update_acution_state(bool is_from_timer)
        {
            // Without a trend chart at index 0 there is nothing to update.
            if (trend_list.Count <= 0)
                return;
            Security userinfo_1a0001_sec = new Security("USHI", "1A0001");
            string session = time_zone_market_info_service.instance.GetSession(userinfo_1a0001_sec);

            //没有获取过，使用协议查询，没有日期则等下次请求
            if (string.IsNullOrEmpty(session))
            {
                // The raw response is cached before any parsing. If the trade date does not parse
                // as yyyyMMdd, the method takes the not-today path below.
                string temp = (await Sdk.NewProtocol.DataCenter.RequestTodayTimeInfoV2(userinfo_1a0001_sec)).AsString();
                time_zone_market_info_service.instance.SaveData(userinfo_1a0001_sec, temp);

                if (DateTime.TryParseExact(time_zone_market_info_service.instance.GetTradeDate(userinfo_1a0001_sec), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var trade_date)
                    &&
                    trade_date.Date.CompareTo(DateTime.Now.Date) == 0)
                {
                    var time = Sdk.NewProtocol.DataCenter.ServerTimeV2;
                    // The window is checked against server time, while the trade date is compared
                    // with the local date.
                    if (time.Hour == 9 && time.Minute >= 14 && time.Minute < 33)
                    {
                        if (!(trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe)
                        {
                            (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = true;
                        }
                        return;
                    }
                }
                if (!is_from_timer)
                {
                    if ((trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe)
                    {
                        (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = false;
                    }

                }
                return;
            }
            else
            {
                // When a session is already cached, the cached trade date is parsed with the same
                // yyyyMMdd format and current culture, and no request is made.
                DateTime tradeDate = DateTime.ParseExact(time_zone_market_info_service.instance.GetTradeDate(userinfo_1a0001_sec), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                if (tradeDate.Date.CompareTo(DateTime.Now.Date) == 0)
                {
                    var time = Sdk.NewProtocol.DataCenter.ServerTimeV2;
                    if (time.Hour == 9 && time.Minute >= 14 && time.Minute < 33)
                    {
                        if (!(trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe)
                        {
                            (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = true;
                        }
                        return;
                    }
                }
                if (!is_from_timer)
                {
                    if ((trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe)
                    {
                        (trend_list[0] as IChartGroupConfigurable).menu_is_show_jihe = false;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the active chart of the first cell. The candle chart is returned when the trend
        /// chart is hidden, the candle chart is visible and no tick chart is visible. The tick
        /// chart is returned when it is the only visible one. In every other case, including when
        /// nothing is visible, the trend chart is returned.
        /// </summary>
        public Widget get_cur_main_chart_widget()
        {
            if (!trend_list[0].IsVisible && candle_list[0].IsVisible)
            {
                if (tick_list.Count == 0 || !tick_list[0].IsVisible)
                    return candle_list[0];
            }
            if (!trend_list[0].IsVisible && !candle_list[0].IsVisible && tick_list.Count > 0 && tick_list[0].IsVisible)
            {
                return tick_list[0];
            }
            return trend_list[0];
        }

        /// <summary>
        /// Returns the candle canvas only when the trend canvas exists but is hidden and the candle
        /// canvas is visible; otherwise it returns the trend canvas, which may be null.
        /// </summary>
        public System.Windows.Controls.Canvas get_DrawingCanvas()
        {
            if (_trend_drawing_canvas != null && !_trend_drawing_canvas.IsVisible && _candle_drawing_canvas.IsVisible)
            {
                return _candle_drawing_canvas;
            }
            return _trend_drawing_canvas;
        }

        /// <summary>
        /// Uses the same visibility rule as get_DrawingCanvas but returns null unless both canvases
        /// exist.
        /// </summary>
        public UserControl get_cur_statistic()
        {
            if (_trend_drawing_canvas == null || _candle_drawing_canvas == null)
                return null;
            if (!_trend_drawing_canvas.IsVisible && _candle_drawing_canvas.IsVisible)
            {
                return candle_statistic;
            }
            return trend_statistic;
        }

        public System.Windows.Controls.Canvas get_candle_DrawingCanvas()
        {
            return _candle_drawing_canvas;
        }

        public System.Windows.Controls.Canvas get_trend_DrawingCanvas()
        {
            return _trend_drawing_canvas;
        }

        // 是否是 简洁版
        public bool IsBriefVersion { get => _IsBriefVersion; set
            {
                // Acts only on a change. Brief mode hides the tool button, the F10 tag and the
                // diagnostic tag. Leaving it always shows the diagnostic tag again, while the
                // other two follow their own checks.
                if (_IsBriefVersion != value)
                {
                    _IsBriefVersion = value;
                    if (value)
                    {
                        if (tool_button != null) tool_button.Visibility = Visibility.Collapsed;
                        if (F10Tag != null) F10Tag.Visibility = Visibility.Collapsed;
                        if (DiagnosticTag != null) DiagnosticTag.Visibility = Visibility.Collapsed;

                    }
                    else
                    {
                        // The tool button and the profile tab come back only where the current
                        // view and the market show them.
                        if (tool_button != null && _drawline_button.Visibility == Visibility.Visible && !Security.IsOtcFund()) tool_button.Visibility = Visibility.Visible;
                        // SetF10TagVisibility decides the F10 tag's state instead of forcing it
                        // visible.
                        SetF10TagVisibility();
                        if (DiagnosticTag != null) DiagnosticTag.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Describes the first bar's selected tab as a name and, where one applies, a period. The
        /// period is trend for the localized trend string and tick for "Tick". Any other non-empty
        /// name outside stockInfomationTagNames takes the first candle chart's current period.
        /// Otherwise the period stays as constructed. With no selection, a fresh ChartInfo is
        /// returned.
        /// </summary>
        public Weldalio.Sdk.ChartInfo get_chart_info()
        {
            ChartInfo chartInfo = new ChartInfo();
            var selItem = tab_list[0].SelectedItem;
            if (selItem == null) return chartInfo;

            //正常的tag
            if (selItem.TagType == TagType.Normal)
            {
                chartInfo.SelectItemName = selItem.Content.ToString();
            }
            else
            {
                // Non-normal tags hold controls. A split button maps to a fixed name, a combo box
                // to its selected item's text, and a label to its text, with null turned into an
                // empty string.
                if (selItem.Content is Split_Button)
                {
                    chartInfo.SelectItemName = "多周期图";
                }
                else if (selItem.Content is ComboBox)
                {
                    chartInfo.SelectItemName = ((selItem.Content as ComboBox).SelectedItem as ComboBoxItem).Content.ToString();
                }
                else if (selItem.Content is Label)
                {
                    string str = (selItem.Content as Label).Content as string;
                    if (str == null) str = string.Empty;
                    chartInfo.SelectItemName = str;
                }
                else
                {
                    chartInfo.SelectItemName = selItem.Content.ToString();
                }
            }

            // The trend name is looked up as a localized resource here, while set_chart_info
            // compares against literal names.
            if (chartInfo.SelectItemName == Helpers.TryFindAppStringResource("Common.Func.Trend"))
            {
                // 分时周期
                chartInfo.period = Periods.trend;
            }
            else if (chartInfo.SelectItemName == "Tick")
            {
                chartInfo.period = Periods.tick;
            }
            else if (!(string.IsNullOrEmpty(chartInfo.SelectItemName) || stockInfomationTagNames.Contains(chartInfo.SelectItemName)))
            {
                // 周期tag
                var candle = candle_list[0] as IPeriodSettable;
                chartInfo.period = candle.module_period;
            }
            return chartInfo;
        }

        /// <summary>
        /// Restores a selection made by get_chart_info. The tab list is rebuilt first so the tags
        /// exist. Then the first tag matching the saved name is selected. Unless the name is one of
        /// the literal non-period names or a stock-information tag, the saved period is applied
        /// afterwards through change_period_and_button.
        /// </summary>
        public void set_chart_info(ChartInfo info)
        {
            bNeedResetTablist = true;
            update_security_tab_by_list_box(true, is_show_period_combobox(false), true);

            foreach (var tag in tab_list[0].list_tab_control)
            {
                //普通tag名称:
                if (tag.TagType == TagType.Normal && tag.Content.ToString() == info.SelectItemName)
                {
                    tab_list[0].SelectedItem = tag;
                    break;
                }
                else if (tag.Content is Split_Button && info.SelectItemName == "多周期图")
                {
                    tab_list[0].SelectedItem = tag;
                    break;
                }
                else if (tag.Content is ComboBox && ((tag.Content as ComboBox).SelectedItem as ComboBoxItem).Content.ToString() == info.SelectItemName)
                {
                    tab_list[0].SelectedItem = tag;
                    break;
                }
                else if (tag.Content is Label)
                {
                    string str = (tag.Content as Label).Content.ToString();
                    if (str == info.SelectItemName)
                    {
                        tab_list[0].SelectedItem = tag;
                        // Selecting the trend label also checks TrendTag.
                        if (str == "分时")
                            TrendTag.IsChecked = true;
                        break;
                    }
                }
                //周期判断名称：
                else if (stockInfomationTagNames.Contains(info.SelectItemName)
                    && stockInfomationTagNames.Contains(tag.Content.ToString()))
                {
                    tab_list[0].SelectedItem = tag;
                    break;
                }
                else if (tag.Content.ToString() == info.SelectItemName)
                {
                    tab_list[0].SelectedItem = tag;
                    break;
                }
            }
            //周期
            if (info.SelectItemName != "分时"
                && info.SelectItemName != "多周期图"
                && !stockInfomationTagNames.Contains(info.SelectItemName)
                && info.SelectItemName != "诊股")
            {
                change_period_and_button(info.period, "");
            }
           
        }
        /// <summary>
        /// Fits the security chart tab bar to a new width by moving between a full row of period
        /// tags and a compact layout with MiniPeriodComboBox. It first estimates the width the tags
        /// need and then rebuilds the list when the bar crosses that estimate. last_all_width holds
        /// the estimate recorded at the last shrink, and -1 otherwise.
        /// </summary>
        private void OnSecurityChartTabSizeChanged(double newSizeWidth, StackPanel panel, Popup pop)
        {
            // Estimate example: a base of 174, plus 40 when the chip button is shown, plus each
            // visible tag's width and side margins, or 39 for a visible tag not yet measured.
            // Three measured tags of 50 with margins of 2 and 2, plus the chip button, give 174 +
            // 40 + 3 × 54 = 376.
            double all_tab_width = 174;
            if (_chipButton.IsVisible)
                all_tab_width += 40;

            foreach (var tag in security_chart_tab_bar.list_tab_control)
            {
                if (tag.IsVisible)
                {
                    if (!double.IsNaN(tag.ActualWidth))
                    {
                        if (tag.ActualWidth <= 0)
                            all_tab_width += 39;
                        else
                            all_tab_width += (tag.ActualWidth + tag.Margin.Left + tag.Margin.Right);
                    }
                }
            }

            // With the combo box shown, growing back also needs room for each configured period.
            // With an estimate of 376 and 5 periods, the width must exceed 376 + 5 × 53 − 74 = 567
            // and also last_all_width. At a width of 600, a last_all_width of 550 restores the
            // full list, but 620 does not.
            if (MiniPeriodComboBox.IsVisible) //小周期展示，说明过小
            {
                //判断大小
                if (newSizeWidth > (all_tab_width + MultiPageSettingInstance.get_instance().list_show_period.Count * 53 - 74) && newSizeWidth > last_all_width)
                {
                    //没有小周期选中的时候，不需要还原
                    bool need_reset_tag = AllPeriodTag == security_chart_tab_bar.SelectedItem;

                    // need_reset_tag is true only when the all-period tag was selected. In that
                    // case the rebuilt tag whose text equals the combo box's period name is
                    // selected. Without a combo box selection nothing is rebuilt, but
                    // last_all_width is still reset.
                    if (MiniPeriodComboBox.SelectedItem != null)
                    {
                        Period min_period = (MiniPeriodComboBox.SelectedItem as ComboBoxItem).Tag as Period;
                        //重建列表
                        update_security_tab_by_list_box(false, false, false);
                        //设置选中的小周期
                        if (need_reset_tag)
                        {
                            foreach (WeldalioTag tag in security_chart_tab_bar.list_tab_control)
                            {
                                if (tag.TagType == TagType.Normal)
                                {
                                    string name = "";
                                    if (tag.Content is ComboBox)
                                    {
                                        name = ((tag.Content as ComboBox).SelectedItem as ComboBoxItem).Content.ToString();
                                    }
                                    else if (tag.Content is Label)
                                    {
                                        name = (tag.Content as Label).Content.ToString();
                                    }
                                    else
                                    {
                                        name = tag.Content.ToString();
                                    }

                                    if (name == min_period.name)
                                    {
                                        security_chart_tab_bar.SelectedItem = tag;
                                        break;
                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        //mini主图不显示
                    }
                    // -1 lets any later growth pass the last_all_width test.
                    last_all_width = -1;

                }
                else
                {
                    // Still too narrow: without a selected tag or a combo box selection the method
                    // leaves everything as it is.
                    WeldalioTag selTag = security_chart_tab_bar.SelectedItem;
                    if (selTag == null || MiniPeriodComboBox.SelectedItem == null)
                    {
                        return;
                    }

                    // main_period starts from the combo box, and a selected normal tag replaces
                    // it. The day-line tag and tags without command info map to Periods.day; other
                    // tags use their QuotationBarCommandInfo period. The combo box is then pointed
                    // at the matching item.
                    Period main_period = (MiniPeriodComboBox.SelectedItem as ComboBoxItem).Tag as Period;
                    //重建列表
                    update_security_tab_by_list_box(false, true, false);
                    //先确定下大周期，告诉小周期添加时利用这个值做检查
                    if (selTag.TagType == TagType.Normal)
                    {
                        if (selTag.Content.ToString() == "日线")
                        {
                            main_period = Periods.day;
                        }
                        //小周期否
                        else if (selTag.Tag != null)
                        {
                            var tag = selTag.Tag as QuotationBarCommandInfo;
                            main_period = tag.period;
                        }
                        //Trend或诊股
                        else
                        {
                            main_period = Periods.day;
                        }
                        //设置默认下拉菜单
                        foreach (ComboBoxItem item_window in MiniPeriodComboBox.Items)
                        {
                            if ((item_window.Tag as Period).name == main_period.name)
                            {
                                MiniPeriodComboBox.SelectedItem = item_window;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // For a non-normal selection the combo box keeps its own period, and
                        // IsCurrentPeriodTagSelected is false only while the item is reassigned.
                        foreach (ComboBoxItem item_window in MiniPeriodComboBox.Items)
                        {
                            if ((item_window.Tag as Period).name == main_period.name)
                            {
                                IsCurrentPeriodTagSelected = false;
                                this.MiniPeriodComboBox.SelectedItem = item_window;
                                IsCurrentPeriodTagSelected = true;
                                break;
                            }
                        }
                    }
                    //记录宽度
                    last_all_width = all_tab_width;
                }
            }
            else //小周期隐藏，说明窗口变宽？
            {
                // Combo box hidden and width below the estimate: the compact list is built, and
                // the combo box is included only when Helpers.GetShowPeriods(false) returns
                // periods.
                if (all_tab_width > 0 && newSizeWidth < all_tab_width)
                {
                    //什么都不显示的时候，不用恢复，直接退出
                    var sel_tag = security_chart_tab_bar.SelectedItem;
                    if (sel_tag == null)
                    {
                        return;
                    }

                    //小周期周期
                    var list_period = Helpers.GetShowPeriods(false);
                    //重建列表
                    update_security_tab_by_list_box(false, list_period.Count == 0 ? false : true, false);

                    //选中的是普通tag，那么就设置上去，表示还是该tag被选中，仅做大小适应
                    if (sel_tag.TagType == TagType.Normal && sel_tag != CandleTag)
                    {
                        // A normal tag other than CandleTag stays selected, and the combo box
                        // moves to the item whose period name equals that tag's text. Otherwise
                        // the combo box defaults to the first shown period, or to the week-line
                        // name when none are shown.
                        WeldalioTag check_tag = sel_tag;
                        foreach (ComboBoxItem item in MiniPeriodComboBox.Items)
                        {
                            //选中项与添加进去的项比较
                            if ((item.Tag as Period).name == check_tag.Content.ToString())
                            {
                                MiniPeriodComboBox.SelectedItem = item;
                                break;
                            }
                        }
                    }
                    else
                    {
                        string default_name = "周线";
                        if (list_period.Count > 0)
                        {
                            default_name = list_period[0].name;
                        }
                        foreach (ComboBoxItem item in MiniPeriodComboBox.Items)
                        {
                            if ((item.Tag as Period).name == default_name)
                            {
                                IsCurrentPeriodTagSelected = false;
                                this.MiniPeriodComboBox.SelectedItem = item;
                                IsCurrentPeriodTagSelected = true;
                                break;
                            }
                        }
                    }
                    // Recorded so the bar must grow past this width before the full list comes
                    // back.
                    last_all_width = all_tab_width;
                }

                else
                {
                    // Wide enough with the combo box hidden, so there is nothing to rebuild.
                    last_all_width = -1;
                }
            }
        }

        /// <summary>
        /// Moves the first candle chart's date axis. With is_move_cross the target is the candle
        /// time that get_candle_next_datetime finds next to datetime, using is_page_up_or_down;
        /// otherwise the target is datetime itself. candle_list[0] must be a ChartGroupWidget.
        /// </summary>
        public void get_datetime(DateTime datetime, bool is_page_up_or_down, bool is_move_cross)
        {
            if (is_move_cross)
            {
                var next_time = (candle_list[0] as ChartGroupWidget).get_candle_next_datetime(datetime, is_page_up_or_down);
                (candle_list[0] as ChartGroupWidget).datetime_axis_unloaded_location(next_time);
            }
            else
            {
                (candle_list[0] as ChartGroupWidget).datetime_axis_unloaded_location(datetime);
            }
        }

        /// <summary>
        /// Only selected_menu is reset on a theme change; this method does nothing else.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            //这个要设置为空，否则无法刷新
            selected_menu = null;
        }
    }
}
