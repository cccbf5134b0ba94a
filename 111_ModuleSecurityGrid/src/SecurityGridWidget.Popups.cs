/*
 * Shows hover popups and handles double-click navigation for the security grid. A mouse-move
 * handler finds the cell under the pointer and offers it to three popup handlers in turn: a small
 * intraday chart for the name column, a browser page for IwencaiField and JLR_NEW columns, and a
 * text tip for the selection column. Each handler stops its delay timer, closes its popup, points
 * it at the new cell and restarts the timer, so a popup opens only after the pointer rests. Timer
 * ticks, the mouse-leave handlers and the shared precell and window fields decide when popups stay
 * open. Double-click resolves a security and casts it to the quotation page, with extra routing
 * for the China–Hong Kong comparison block.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using Weldalio.Sdk.Controls;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Windows;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media.Effects;
using CefSharp;
using System.Windows.Controls.Primitives;

using System.Windows.Threading;
using System.Linq;
using System.Windows.Interactivity;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget,
    ISecuritiesSettable,
    IFieldsSettable,
    ISecurityCastable,
    IBlockSettable,
    ISecuritySettable,
    ISpecialTemp,
    ISecurityGridConfigurable,
    IMarketSupportable,
    IFunctionSettable,
    ILocalSecuritiesSettable,
    IFavoriteSchemeSettable,
    IBoardTypeSettable,
    IBelongsLocation,
    IConstituentStock,
    IGridConf,
    IMiniAppConfig,
    ISecondCastGroup,
    IIndexSettable,
    IScollToSpecifyIndex,
    IMainAndFollow,
    ISecuritySearchConfig,
    ISetStockPoolDataSettable,
    IShanghaiFuturesGettabe
    {
        #region datagrid回调函数
        /// <summary>
        /// Runs on every mouse move over the grid but does work only when the pointer enters a
        /// different cell. The handlers are tried in a fixed order and the first one that returns
        /// true claims the cell. If none does, every popup is closed and its timer stopped, so
        /// moving onto an ordinary cell clears whatever was pending.
        /// </summary>
        public void on_datagrid_mouse_move(object sender, MouseEventArgs e)
        {

            // Hit-test at the pointer; a null result means nothing hit-testable is under it.
            Point cur_point = e.GetPosition(data_grid);
            IInputElement input = data_grid.InputHitTest(cur_point);
            if (input == null) return;
            // Walks up the visual tree to the enclosing cell; points outside any cell, such as the
            // header row, end here.
            DataGridCell cell = (input as DependencyObject).get_nearest_parent_with_type<DataGridCell>();
            if (cell == null)
                return;

            // Same cell as last time: a pending or open popup for it is left untouched rather than
            // restarted.
            if (cell == precell) return;
            // When the pointer sits exactly at X = -1 relative to the previous cell, the move is
            // ignored and precell is kept.
            if (precell != null && e.GetPosition(precell).X == -1) return;
            // Each column header carries its Field in Tag, which is how the column is identified.
            Field column_field = (cell.Column.Header as DataGridColumnHeader).Tag as Field;
            // The parent window is looked up once and cached in the shared window field, which the
            // timer ticks also use.
            if (window == null) window = data_grid.get_nearest_parent_with_type<WeldalioWindow>();
            // While the window is inactive, new cells are handled only if the source or
            // selection-tip popup is already open.
            if (!window.IsActive && !source_popup.IsOpen && !extrend_cell_popup.IsOpen) return;
            // precell is set only after the checks above, so an ignored move does not count as a
            // visit to the cell.
            precell = cell;

            // Mini Trend
            if (is_show_mini_trend &&
            column_field.id == QuoteField.security_name.id &&
            handle_mini_trend_pop(cell)) return;
            // The source popup applies only to IwencaiField columns and the JLR_NEW field;
            // handle_source_pop relies on this to cast safely.
            if ((column_field is IwencaiField || column_field.id == QuoteField.JLR_NEW.id) &&
                handle_source_pop(column_field, cell)) return;
            // Tried last; it tests the column itself and returns false for anything but the
            // selection column.
            if (handle_extrend_tip_pop(column_field, cell)) return;


            // mini_trend_pop stays null until the first name-column hover, hence this check; the
            // other two popups and timers are used directly.
            if (mini_trend_pop != null)
            {
                mini_trend_pop.IsOpen = false;
                mini_trend_popup_timer.Stop();
            }
            extrend_cell_popup.IsOpen = false;
            extrend_popup_timer.Stop();
            source_popup.IsOpen = false;
            source_popup_timer.Stop();
        }
        /// <summary>
        /// 处理名称提示框
        /// </summary>
        /// <param name="sec"></param>
        private void HandleNamePopup(Security sec)
        {
            // Closes the popup and empties the panel before new rows arrive, so rows from an
            // earlier security are not shown.
            PopName.IsOpen = false;
            PopName.Child = PopNamePanel;
            PopNamePanel.Children.Clear();
            //定时器 
            //防止频繁的弹出关闭popup_name_tip
            if (PopName_popup_timer == null)
            {
                // Created once. ApplicationIdle priority means ticks run only after pending UI
                // work. The tick never stops the timer, so it keeps setting IsOpen every interval
                // until the next call stops it.
                PopName_popup_timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
                PopName_popup_timer.Tick += delegate(Object obj, EventArgs e)
                {
                    if (!this.IsMouseOver) return;//鼠标不在控件里面就return

                    if (window == null) window = data_grid.get_nearest_parent_with_type<WeldalioWindow>();
                    if (window != null && !window.IsActive) return;
                    PopName.IsOpen = true;
                };

            }
            PopName_popup_timer.Stop();
            PopName_popup_timer.Interval = new TimeSpan(0, 0, 0, 0, 300);//调300效果最好
            // Earlier requests that have not replied yet are cancelled and the list is emptied, so
            // only this call's requests are tracked.
            foreach (Requestor tmp in list_pre_requestor)
            {
                if (tmp != null && tmp._state != RequestState.replied) tmp.Cancel();
            }
            list_pre_requestor.Clear();
            

            // Related securities sorted by rise percentage, highest first, so the head of the
            // reply holds the top risers.
            sort_args<Field> ss = sort_args.make_sort_args<Field>(SortOrder: Weldalio.Sdk.Misc.sort_order.desc, SortField: QuoteField.rise_percentage);
            SortedRelatedSecuritiesRequestArgs args = new SortedRelatedSecuritiesRequestArgs(sec, ss);
            Requestor hrequestor = DataService.Current.Provider.SendRequest(args);
            list_pre_requestor.Add(hrequestor);
            hrequestor.DoneUI((d, data) =>
            {
                // The finished requestor is handed to GC_Timer_Instance, as is done again for each
                // realtime reply below.
                SortedCollectionReplyData reply = data as SortedCollectionReplyData;
                GC_Timer_Instance .GetInstance().AddNewRequest(d);

                // Takes at most the first three: total 7 gives 3 requests, total 2 gives 2, total
                // 0 gives none.
                for (int i = 0; i < reply.total && i < 3; i++)
                {
                    Security security = reply.securities[i];

                    // One realtime request per security for name and rise percentage. Each reply
                    // appends its own row, so rows appear in reply order, not in rank order.
                    Requestor realtimeRequest = DataService.Current.Provider.SendRequest(
                        new RealtimeRequestArgs(new List<Security> { security }, new List<Field> { QuoteField.security_name, QuoteField.rise_percentage })
                    );

                    list_pre_requestor.Add(realtimeRequest);
                    realtimeRequest.DoneUI((_, data2) =>
                    {
                        // Any exception while reading the reply or building a row, such as a
                        // missing field, drops that row silently.
                        try
                        {

                            RealtimeReplyData reply2 = data2 as RealtimeReplyData;

                            GC_Timer_Instance.GetInstance().AddNewRequest(_);
                            foreach (KeyValuePair<Security, Dictionary<Field, FieldValue>> item in reply2.data)
                            {
                                string SecurityName = item.Value[QuoteField.security_name].ValueAs<String>();
                                double RisePercentage = item.Value[QuoteField.rise_percentage].ValueAs<double>();
                                // Each row is a StackPanel holding a DockPanel with two text
                                // blocks: the name padded to 12 characters, then the change.
                                StackPanel one_info_panel = new StackPanel
                                {
                                    Focusable = false,
                                };

                                DockPanel root = new DockPanel
                                {
                                    Focusable = false,
                                };
                                //将数据添加panel
                                root.Children.Add(new TextBlock
                                {
                                    Text = SecurityName.PadRight(12) + " ",
                                    Focusable = false,
                                    Foreground = QuickBrushes.StaticText,
                                    FontSize = 15
                                });

                                // Zero and positive values get an explicit plus sign; negatives
                                // already carry their minus from ToString. 2.5 becomes "+2.50%",
                                // -1.234 becomes "-1.23%" and 0 becomes "+0.00%". Zero is coloured
                                // as a rise.
                                string flag = RisePercentage >= 0 ? "+" : "";
                                root.Children.Add(new TextBlock
                                {
                                    Text = flag + RisePercentage.ToString("F2") + "%",
                                    Focusable = false,
                                    Foreground = RisePercentage >= 0 ? QuickBrushes.DataRise : QuickBrushes.DataFall,
                                    FontSize = 16
                                });

                                one_info_panel.Children.Add(root);
                                PopNamePanel.Children.Add(one_info_panel);

                            }

                        }
                        catch (Exception)
                        {

                        }
                    });
                }

                // Opens at the mouse as soon as the sorted reply arrives, before the realtime rows
                // fill in; the timer then keeps it open while the guards in its tick hold.
                PopName.Placement = PlacementMode.Mouse;
                PopName.IsOpen = true;

                PopName_popup_timer.Start();
            });
        }
        /// <summary>
        ///处理左右滑弹出分时图
        /// </summary>
        /// <param name="data_grid_cell"></param>
        /// <returns></returns>
        private bool handle_mini_trend_pop(DataGridCell data_grid_cell)
        {
            // Returns true when a chart popup has been scheduled for the row. It returns false
            // when the row has no security or setup throws, which lets the other handlers try the
            // cell.
            bool ret = false;
            try
            {
                int rowid = (data_grid_cell).get_nearest_parent_with_type<DataGridRow>().GetIndex();
                // An index past the end of the list gives Security.BadSecurity, and the popup is
                // then not shown.
                Security showing = ((rowid >= _securities.Count) ? Security.BadSecurity : (_securities as List<Security>)[rowid]);
                if (!showing.IsBad)
                {
                    // The chart widget and its 50 ms timer are built together on first use, keyed
                    // on the chart being null. Unlike the other ticks, this one opens without
                    // checking mouse or window state, and it repeats until stopped.
                    if (mini_trend_chart_group == null)
                    {
                        mini_trend_popup_timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle) { Interval = new TimeSpan(0, 0, 0, 0, 50) };
                        mini_trend_popup_timer.Tick += delegate
                        {
                            mini_trend_pop.IsOpen = true;
                        };
                        // The chart comes from the host's ChartGroup module. It is configured as a
                        // tick chart with the trend/MA and volume packs, a small y-axis style, two
                        // grids, and the info bar, bid, event, limit-analysis and tag extras
                        // turned off.
                        mini_trend_chart_group = ModuleHost.GetViewableModule(Weldalio.Sdk.ModuleModel.InternalKeys.ChartGroup).CreateWidget();
                        mini_trend_chart_group.CastGroup = WidgetGroups.InLayout;
                        (mini_trend_chart_group as IChartFamilySettable).family = Weldalio.Sdk.chart_family.tick;
                        (mini_trend_chart_group as i_indictorKeys_settable).indicatorKeys = new List<string> { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
                        (mini_trend_chart_group as IChartGroupConfigurable).y_axis_style = "small_helper";
                        (mini_trend_chart_group as IChartGroupConfigurable).set_grid_or_axes_cout = 2;
                        (mini_trend_chart_group as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
                        (mini_trend_chart_group as IChartGroupConfigurable).is_quotation_chart_group = false;
                        (mini_trend_chart_group as IChartGroupConfigurable).is_show_bid_message = false;
                        (mini_trend_chart_group as IChartGroupConfigurable).is_show_important_event = false;
                        (mini_trend_chart_group as IChartGroupConfigurable).is_show_limit_analysis = false;
                        (mini_trend_chart_group as Widget).BorderThickness = new Thickness(0);
                        (mini_trend_chart_group as Widget).Margin = new Thickness(7, 5, 7, 2);
                        (mini_trend_chart_group as IChartGroupConfigurable).show_tag = false;
                    }



                    // Built once: a 300 by 220 transparent popup with a rounded, theme-keyed
                    // border, placed 5 units left of the target cell.
                    if (mini_trend_pop == null)
                    {
                        mini_trend_pop = new Popup { AllowsTransparency = true };
                        {
                            mini_trend_pop.Width = 300;
                            mini_trend_pop.Height = 220;
                            var p = new DockPanel();
                            p.Children.Add(mini_trend_chart_group);
                            var d_border = new Border
                            {
                                CornerRadius = new CornerRadius(6),
                                BorderThickness = new Thickness(1),
                            };
                            BorderExtension.SetBackgroundKey(d_border, "datagrid.changeRowColor");
                            BorderExtension.SetBorderBrushKey(d_border, "pop_window_border");

                            d_border.Child = p;

                            mini_trend_pop.Child = d_border;

                            mini_trend_pop.Placement = PlacementMode.Left;
                            mini_trend_pop.HorizontalOffset = -5;
                            mini_trend_pop.PlacementTarget = data_grid_cell;
                            // Clearing precell on close lets a later move back onto the same cell
                            // reopen the chart; otherwise the same-cell check in the mouse-move
                            // handler would skip it.
                            mini_trend_pop.Closed += delegate
                            {
                                precell = null;
                            };
                        }
                    }

                    (mini_trend_chart_group as ISecuritySettable).security = showing;
                    // Restart sequence: the chart already has the new security, the old popup
                    // closes, it is retargeted, and the timer reopens it about 50 ms later.
                    mini_trend_popup_timer.Stop();
                    mini_trend_pop.IsOpen = false;
                    mini_trend_pop.PlacementTarget = data_grid_cell;

                    mini_trend_popup_timer.Start();
                    ret = true;
                }
            }
            catch
            {
                // On failure the pending open is cancelled and false is returned.
                mini_trend_popup_timer.Stop();
            }

            return ret;
        }
        /// <summary>
        /// 处理证券来源是问财、资金流向名称的
        /// </summary>
        /// <param name="column_field"></param>
        /// <param name="data_grid_cell"></param>
        /// <returns></returns>
        private bool handle_source_pop(Field column_field, DataGridCell data_grid_cell)
        {
            // Returns true both when a page is scheduled and when the row's market is unsupported.
            // In the second case the popup is closed and the cell is still claimed, so the other
            // handlers do not run.
            bool ret = false;
            try
            {
                // The JLR_NEW test comes first, so a JLR_NEW column is accepted without the
                // IwencaiField cast being evaluated.
                if (column_field.id == QuoteField.JLR_NEW.id ||
                    (column_field as IwencaiField).tracesource_flag)
                {
                    // A row index past the end of _securities gives BadSecurity, and the method
                    // then returns false.
                    int rowid = (data_grid_cell).get_nearest_parent_with_type<DataGridRow>().GetIndex();
                    Security showing = ((rowid < _securities.Count) ? (_securities as List<Security>)[rowid] : Security.BadSecurity);
                    if (!showing.IsBad)
                    {
                        Market mar = showing.market;
                        // Only Shanghai A, Shenzhen A, ShanghaiRisk and the four US markets get a
                        // page.
                        if (!mar.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA,
                            Markets.ShanghaiRisk, Markets.UsaNyse, Markets.UsaAmes,
                            Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                        {
                            source_popup_timer.Stop();
                            source_popup.IsOpen = false;
                            return true;
                        }

                        // The embedded browser is created on first need; hover_field is kept for
                        // the load-end report.
                        if (pop_browser_control == null) create_pop_broser_control();
                        hover_field = column_field.DisplayName;
                        // market_index is a fixed code per market group, used only as a URL
                        // segment.
                        string market_index = string.Empty;
                        mar = showing.market;
                        if (mar.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiRisk))
                            market_index = "17";
                        else
                        {
                            mar = showing.market;
                            if (mar.IsOneOf(Markets.ShenzhenStockA))
                                market_index = "33";
                            else
                            {
                                mar = showing.market;
                                if (mar.IsOneOf(Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                                    market_index = "168";
                                else
                                {
                                    mar = showing.market;
                                    if (mar.IsOneOf(Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                                        market_index = "184";
                                }
                            }
                        }

                        // Two named themes and an empty theme name select one skin value; every
                        // other theme selects the other.
                        string skin = string.Empty;
                        if (Theme.LastThemeName.Equals("远航深灰") || Theme.LastThemeName.Equals("怀旧经典") || Theme.LastThemeName.Length == 0)
                        {
                            skin = "核新风格";
                        }
                        else
                        {
                            skin = "白色风格";
                        }

                        // JLR_NEW pages are addressed by code, market and skin. Traced Iwencai
                        // fields also pass the field's index_name and timestamp.
                        if (column_field.id == QuoteField.JLR_NEW.id)
                           source_url = string.Format("http://trace.example/trace/stock/index/indexid/723604/code/{0}/market/{1}/skinname/{2}/", showing.code.ToString(), market_index, skin);
                        else if((column_field as IwencaiField).tracesource_flag)
                           source_url = string.Format("http://trace.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/", showing.code.ToString(), (column_field as IwencaiField).index_name, (column_field as IwencaiField).timestamp,market_index, skin);
                        // Only the URL and target are set here; the page is loaded when the timer
                        // ticks.
                        source_popup_timer.Stop();
                        source_popup.IsOpen = false;
                        source_popup.PlacementTarget = data_grid_cell;
                        source_popup_timer.Start();
                        ret = true;
                    }
                }
            }
            catch
            {
                // On failure the pending open is cancelled and false is returned.
                source_popup_timer.Stop();
            }
            return ret;
        }
        /// <summary>
        /// 处理外推厅的证券浮动提示框
        /// </summary>
        /// <param name="column_field"></param>
        /// <param name="data_grid_cell"></param>
        /// <returns></returns>
        private bool handle_extrend_tip_pop(Field column_field, DataGridCell data_grid_cell)
        {
            // Applies only to the selection column when the cell shows a TextBlock; the tip
            // repeats that cell's text.
            if (column_field.Equals(QuoteField.security_selection) &&
                data_grid_cell.Content is TextBlock)
            {
                string tip = (data_grid_cell.Content as TextBlock).Text;
                // One-time setup keyed on the popup having no child. It sets a 500 ms delay and
                // left placement, closes the popup when the pointer leaves the grid, and closes it
                // when the app-window-active command runs. Because this runs once, the handlers
                // are not attached twice.
                if (extrend_cell_popup.Child == null)
                {
                    extrend_cell_popup.Child = new Border
                    {
                        Child = extrend_tip,
                        BorderThickness = new Thickness(1),
                        BorderBrush = Theme.ResourceBrush("Brush.Notify"),
                    };
                    extrend_popup_timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    extrend_cell_popup.Placement = PlacementMode.Left;
                    if (window == null) window = data_grid.get_nearest_parent_with_type<WeldalioWindow>();
                    if (window != null) window.MouseMove += on_extrend_pop_mouse_move;
                    ConsoleCommands.app_window_active_command.command_binding.Executed += (sender, e) =>
                    {
                        if (extrend_cell_popup.IsOpen)
                        {
                            extrend_popup_timer.Stop();
                            extrend_cell_popup.IsOpen = false;
                        }
                    };
                    // Same guards as the name popup's tick: the widget must be under the mouse and
                    // the window active. The tick does not stop the timer, so it repeats until
                    // stopped.
                    extrend_popup_timer.Tick += delegate
                    {

                        if (!this.IsMouseOver) return;
                        if (window == null) window = data_grid.get_nearest_parent_with_type<WeldalioWindow>();
                        if (window != null && !window.IsActive) return;
                        extrend_cell_popup.IsOpen = true;
                    };
                }
                // The text is updated before the stop, close, retarget and restart sequence, so
                // the reopened tip shows the new cell's text.
                extrend_tip.Text = tip;

                extrend_popup_timer.Stop();
                extrend_cell_popup.IsOpen = false;
                extrend_cell_popup.PlacementTarget = data_grid_cell;
                extrend_popup_timer.Start();

                return true;
            }
            return false;
        }
        private void SetWindowRect(string wid, string heig)
        {
            if (wid.Length == 0 || heig.Length == 0 ||
                source_popup == null) return;
            try
            {
                double rect_width = Convert.ToDouble(wid);
                double rect_heigth = Convert.ToDouble(heig);

                source_popup.Width = rect_width;
                source_popup.Height = rect_heigth;
            }
            catch (Exception)
            {
                source_popup.Width = 414;
                source_popup.Height = 328;
            }

        }
        private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Blank-page loads are ignored entirely, including the report below.
            if (e.Url.Equals("about:blank")) return;
            // For the main frame, the page source is fetched asynchronously. The continuation runs
            // off the UI thread, so the HTML is handed to getwindowsize through the dispatcher.
            if (e.Frame.IsMain)
            {
                pop_browser_control.webBrowser.GetSourceAsync().ContinueWith(taskHtml =>
                {
                    var html = taskHtml.Result;

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        pop_browser_control.getwindowsize(html);
                    }));
                });
            }
            // Runs for every frame that finishes loading, not only the main one, and reports a
            // hover-cell action with the hovered column name.
            if (hover_field.Length != 0)
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.related_source, BratenorUserInput.hover_cell, BratenorBurying.technique,
                    new string[] { "表头项溯源", hover_field, "表头项" });
        }
        /// <summary>
        /// Returning early leaves the timer running, so it retries on the next tick until the mouse
        /// and window checks pass. After that the timer is stopped, so the page loads once per
        /// hover.
        /// </summary>
        private void Source_popup_timer_Tick(object sender, EventArgs e)
        {
            if (!this.IsMouseOver) return;
            if (window == null) window = data_grid.get_nearest_parent_with_type<WeldalioWindow>();
            if (window != null && !window.IsActive) return;
            if (source_url.Length != 0)
            {
                this.pop_browser_control.webBrowser.Load(source_url);
                // The popup opens at 1 by 1 until a size is given, for which SetWindowRect is the
                // sizing method here.
                source_popup.Width = 1;
                source_popup.Height = 1;

                source_popup.IsOpen = true;


            }
            source_popup_timer.Stop();
        }
        /// <summary>
        /// Closes both the source and the selection-tip popups when the pointer leaves the grid's
        /// bounds or enters its top 25 units; for example, Y = 10 closes them.
        /// </summary>
        protected void on_source_pop_mouse_move(object obj, MouseEventArgs e)
        {
            if (!source_popup.IsOpen)
            {
                return;
            }
            Point cur_point = e.GetPosition(data_grid);

            Rect r1 = new Rect(0, 0, data_grid.ActualWidth, data_grid.ActualHeight);
            if (!r1.Contains(cur_point) || cur_point.Y < 25)
            {
                source_popup_timer.Stop();
                source_popup.IsOpen = false;

                extrend_popup_timer.Stop();
                extrend_cell_popup.IsOpen = false;
            }
        }
        /// <summary>
        /// Same bounds test as the source handler, but it closes only the selection-tip popup.
        /// </summary>
        protected void on_extrend_pop_mouse_move(object obj, MouseEventArgs e)
        {
            if (!extrend_cell_popup.IsOpen) return;
            Point cur_point = e.GetPosition(data_grid);
            Rect r1 = new Rect(0, 0, data_grid.ActualWidth, data_grid.ActualHeight);
            if (!r1.Contains(cur_point) || cur_point.Y < 25)
            {
                extrend_popup_timer.Stop();
                extrend_cell_popup.IsOpen = false;
            }
        }

        /// <summary>
        /// 处理点击双击跳转行情界面
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        public void go_to_quotation_page(Object o, MouseButtonEventArgs e)
        {
            // Double-clicks that land on a scroll bar are ignored so scrolling never navigates.
            Point cur_point = e.GetPosition(data_grid);
            IInputElement input = data_grid.InputHitTest(cur_point);
            if (input != null && input is DependencyObject)
            {
                if ((input as DependencyObject).get_nearest_parent_with_type<ScrollBar>() != null) return;

                // In the China–Hong Kong comparison block, double-clicking a column with a
                // negative id or the AH premium column opens the Hong Kong counterpart within the
                // Hong Kong list. Otherwise the grid's sort field decides whether the stock-side
                // list is used.
                if (this._block == Blocks.china_hongkong_compare)
                {
                    DataGridCell cell = (input as DependencyObject).get_nearest_parent_with_type<DataGridCell>();

                    if (cell != null)
                    {
                        Field column_field = (cell.Column.Header as DataGridColumnHeader).Tag as Field;
                        if ((int)column_field.id < 0 || column_field.id == QuoteField.AH_PREMIUM.id)
                        {
                            Security ah_hk_sec = get_selected_security();
                            if (!ah_hk_sec.IsBad)
                            {
                                ah_hk_sec = china_hongkong_compare_data.instance.get_hk_security(ah_hk_sec);
                                List<Security> origin_ah_hk_list = china_hongkong_compare_data.instance.get_hk_security_list(securities);
                                handle_go_to_quotation_page(Blocks.china_hongkong_compare, origin_ah_hk_list, ah_hk_sec);
                                return;
                            }
                        }
                    }
                    Security stock_sec = get_selected_security();
                    if (!stock_sec.IsBad && (int)sort_field.id < 0 || sort_field.Equals(QuoteField.AH_PREMIUM))
                    {
                        List<Security> origin_ah_stock_list = china_hongkong_compare_data.instance.get_stock_security_list(securities);
                        handle_go_to_quotation_page(Blocks.china_hongkong_compare, origin_ah_stock_list, stock_sec);
                        return;
                    }
                }
            }
            // Every other case goes to the parameterless overload.
            go_to_quotation_page();
        }
        /// <summary>
        /// True when the current block equals any of the given ones; called with no arguments it
        /// returns false.
        /// </summary>
        public bool is_convert_to_bad(params Block[] ids)
        {
            return ids.Any(item => this._block == item);
        }
        private Block get_quotation_block_id()
        {
            //双击之后跳转单证券界面，切回来块的是啥子
            return _block;
        }
        /// <scumm>
        /// 点击双击跳转行情界面所使用的公共方法
        /// </scumm>
        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes)
        {
            // Uses followcode as the security to open.
            handle_go_to_quotation_page(OnBlock, codes, followcode);
        }
        /// <summary>
        /// Does nothing unless the security is found in the list.
        /// </summary>
        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes, Security code)
        {
            // Index of the security in the list, or -1 when the list is null or lacks it. For
            // codes [A, B, C] and code B, the index is 1 and B is cast with index 1.
            int new_security_index = codes != null ? codes.IndexOf(code) : -1;

            KeyboardElfResultCastArgs e = new KeyboardElfResultCastArgs();
            if (codes != null && new_security_index < codes.Count && new_security_index >= 0)
            {
                e.new_security = codes[new_security_index];
                e.new_security = codes[new_security_index];
                e.block = get_quotation_block_id();
                e.index = new_security_index;


                e.order = sort_order_type;
                // A QuoteField sort field with a negative id, or AH_PREMIUM, is passed as
                // QuoteField.zero; any other sort field passes through unchanged.
                if (sort_field is QuoteField && (int)sort_field.id < 0 || sort_field.Equals(QuoteField.AH_PREMIUM))
                {
                    e.sort_id = QuoteField.zero;
                }
                else
                {
                    e.sort_id = sort_field;
                }


                e.link_security = _security;
                e.from_type = where_from_type.block_grid;
                e.source = this;
                e.total_count = total_count;
                // OnBlock replaces the block set earlier from get_quotation_block_id, so the
                // caller's block is what gets cast.
                e.block = OnBlock;

                e.securities = codes;

                // The main widget switches to the quotation page first, and only then is the cast
                // executed. The target is the application main window in mini-app mode and the
                // parent window otherwise.
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, (KeyboardElfResultCastArgs)null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(e, IsMiniApp ? Application.Current.MainWindow : ParentWindow);
            }
        }
        #endregion
    }
} 
