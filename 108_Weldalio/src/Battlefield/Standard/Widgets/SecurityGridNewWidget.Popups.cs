/*
 * Handles the grid's row layout on resize, the delayed data-request tick, three hover popups over
 * grid cells (a mini trend chart, a web-page source popup and a plain text tip) and click
 * navigation to the quotation page. Hovering flows from on_datagrid_mouse_move, which hit-tests
 * the cell under the pointer, skips repeats of precell and then tries the mini trend, source and
 * text-tip handlers in that order. Each handler closes its popup, retargets it to the new cell and
 * restarts a timer; the timer's tick opens the popup only if the pointer is still over the widget
 * (mini trend and source) and the host window is active. Window MouseMove handlers and
 * app-activation command handlers close the popups again and unsubscribe themselves. precell,
 * window, source_url, hover_field and IsInternaleApiSet are shared between these handlers.
 */
using System.Windows.Interop;
using Battlefield.Engine;
using CefSharp;
using Weldalio.Core;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Threading;

namespace Battlefield.Standard.Widgets
{ 
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable,
        INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable,  IMarketSupportable, IFunctionSettable,
        ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2,
        IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, 
        IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, 
        ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// Runs from UpdateLayoutRowsTimer. It works out how many rows fit in the current height,
        /// stretches RowHeight to fill the leftover space, then grows or shrinks data_table to
        /// exactly that many placeholder rows. Stopping the timer first means one burst of resizing
        /// leads to one pass.
        /// </summary>
        public void updatelayout_rowsByBlockSameCol(object sender, EventArgs e)
        {
            this.UpdateLayoutRowsTimer.Stop();
            // Any later restart of the timer waits 150 ms.
            this.UpdateLayoutRowsTimer.Interval = 150;
            // Heights within 0.1 of the last handled height count as unchanged. For example, a
            // previous height of 400.05 and a current height of 400.0 return at once without
            // touching rows.
            if (preActualHeight < this.ActualHeight + 0.1 && preActualHeight > this.ActualHeight - 0.1) return;
            preActualHeight = this.ActualHeight;
            int current_visible_row_count = this.cacluate_current_visible_row_count();
            // preActualHeight is already updated, so a count of 200 or more is skipped for good
            // until the height changes again.
            if (current_visible_row_count >= 200)
            {
                return;
            }
            if (current_visible_row_count > 0)
            {
                // This is the space left after the header, the horizontal bar, 2 pixels and the
                // whole rows. Example: height 500, header 30, bar 18, row_height 24 and 18 rows
                // give 500-30-18-2-432 = 18. That adds 18/18 = 1 pixel per row, so RowHeight
                // becomes 25.
                double row_rest_height = this.ActualHeight - this.header_actual_height - this.horical_bar_height - 2 -
                                         this.row_height * current_visible_row_count;

                // For this function a fixed 15 replaces both the horizontal bar height and the
                // 2-pixel margin.
                if (this.weldalio_func == weldalio_function.hkTradePreferenceStockings)
                {
                    row_rest_height = this.ActualHeight - this.header_actual_height - 15 -
                                      this.row_height * current_visible_row_count;
                }
                
                // A positive remainder is spread evenly over the rows, except on the industry
                // quotation page and in a mini app, where rows keep their height.
                if (row_rest_height > 0)
                {
                    if (!this.is_industry_in_quotion_page && !this.IsMiniApp)
                        this.data_grid.RowHeight = this.row_height + (row_rest_height) / current_visible_row_count;

                }
                else
                {
                    // Only this function applies a negative remainder, shrinking every row so that
                    // all counted rows still fit.
                    if (this.weldalio_func == weldalio_function.hkTradePreferenceStockings)
                    {
                        this.data_grid.RowHeight = this.row_height + (row_rest_height) / current_visible_row_count;
                    }
                }
                // A mini app always ends with the unscaled row_height, whatever was set above.
                if (IsMiniApp)
                {
                    this.data_grid.RowHeight = row_height;
                }
            }
            // A negative count stops here. A count of zero goes on and removes every row.
            if (current_visible_row_count < 0)
            {
                return;
            }

            // When the row count already matches, the scrollbar and rows are left alone.
            if (current_visible_row_count == this.data_table.Rows.Count)
            {
                return;
            }
            // The scrollbar viewport is sized to the new page of rows before the rows themselves
            // change.
            set_scrollbar_view_port_size(current_visible_row_count);
            // The grid stays hidden while rows are removed or added one at a time, and is shown
            // again once the count matches.
            this.data_grid.Visibility = Visibility.Hidden;
            while (this.data_table.Rows.Count > current_visible_row_count)
            {
                if (this.data_table.Rows.Count > 0)
                {
                    this.data_table.Rows.RemoveAt(this.data_table.Rows.Count - 1);
                }
            }
            while (this.data_table.Rows.Count < current_visible_row_count)
            {
                // Added rows are empty; their cells are filled by the grid's data code.
                this.data_table.Rows.Add(new object[] { });                
            }
            this.data_grid.Visibility = Visibility.Visible;
            // With the one-screen scroll setting equal to "true", a scroll step moves exactly one
            // screenful of rows.
            if ((personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true") ? true : false)
            {
                this.step_count = this.data_table.Rows.Count;
            }
        }

        /// <summary>
        /// DelayRequestTimer tick; the body runs on the UI thread through Dispatcher.Invoke. For
        /// the UnlistedStockPool block the timer is stopped and securities is assigned its own
        /// current value. For every other block request_securites runs, and this handler leaves the
        /// timer running.
        /// </summary>
        public void HandleDelayRequestTimerElapsed(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (this._block==Blocks.UnlistedStockPool)
                {
                    this.DelayRequestTimer.Stop();
                    var securities = this.securities;
                    this.securities = securities;
                }
                else
                {
                    this.request_securites();
                }
            });
        }
        //客户端跳转行情详情
        void go_to_quotation_page(Security code)
        {
            var  clickindex = this.data_grid.SelectedIndex;
           
            // The main widget switches to the quotation page first. Then the security is cast
            // through the keyboard-elf result command, with ParentWindow as the target, so the
            // page that is now showing receives it.
            var args1 = new KeyboardElfResultCastArgs
            {
                new_security = code
            };
          var quotePage=  ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args1, this.ParentWindow);
           
        
           }
        /// <summary>
        /// Created on first access, so this getter never returns null. It is shared by the hover
        /// handler, the timer tick, SetWindowRect and the activation handlers.
        /// </summary>
        private WeldalioPopUp source_popup
        {
            get
            {
                if (this._source_popup == null)
                {
                    this._source_popup = new WeldalioPopUp();                    
                }
                return this._source_popup;
            }
        }
        /// <summary>
        /// Created on first access at default column width; its content is built by
        /// handle_extrend_tip_pop the first time a tip is shown.
        /// </summary>
        private Popup extrend_cell_popup
        {
            get
            {
                if (this._extrend_cell_popup == null)
                {
                    this._extrend_cell_popup = new Popup() { Width = default_column_width, MinHeight = default_column_width };
                }
                return this._extrend_cell_popup;
            }
        }
        /// <summary>
        /// If no handler claims the cell, or the pointer is not over a cell, all popups are hidden.
        /// An exception anywhere in the body skips HideAllPopups and leaves the popups as they
        /// were.
        /// </summary>
        public void on_datagrid_mouse_move(object sender, MouseEventArgs e)
        {         
            try
            {
                var point = e.GetPosition(this.data_grid);
                var result = this.data_grid.InputHitTest(point);
                if (result != null)
                {
                    var cell = Helpers.get_nearest_parent_with_type<DataGridCell>(result as DependencyObject);
                    if (cell != null)
                    {
                        //排除查到同一个单元格中
                        if (cell == precell)
                        {
                            return;
                        }

                        // An X of exactly -1 relative to the previous cell ends handling here,
                        // before precell or any popup changes.
                        if (precell != null)
                        {

                            if (e.GetPosition(precell).X == -1)
                            {
                                return;
                            }
                        }

                        // The column's Field comes from its header's Tag. A header that is not a
                        // DataGridColumnHeader, or has no Field tag, makes the FieldID reads below
                        // throw into the catch.
                        var cell_column_field = (cell.Column.Header as DataGridColumnHeader).Tag as Field;

                        if (this.window == null)
                        {
                            this.window = WeldalioWindow.GetParentWindow(this.data_grid);
                        }

                        // While the window is inactive and neither the source nor the tip popup is
                        // open, hovering is ignored. precell is not updated, so the same cell is
                        // handled again once the window is active.
                        if (this.window != null && !this.window.IsActive && !this.source_popup.IsOpen && !this.extrend_cell_popup.IsOpen)
                        {
                            return;
                        }

                        // precell is set before the handlers run, so further moves inside this
                        // cell return early until it changes. The mini trend popup's Closed event
                        // also clears it.
                        precell = cell;

                        if (this.is_show_mini_trend)
                        {
                            // The mini trend chart is offered only on the security-name column,
                            // and only when is_show_mini_trend is set.
                            if (cell_column_field.FieldID == QuoteFields.security_name.FieldID)
                            {

                                if (this.handle_mini_trend_pop(cell))
                                {

                                    return;
                                }
                            }
                        }
                        //溯源
                        if (cell_column_field is IwencaiField || cell_column_field.FieldID == QuoteFields.JLR_NEW.FieldID)
                        {
                            // The source handler also returns true for an unsupported market after
                            // closing its popup, which keeps the text tip from being tried on that
                            // cell.
                            if (this.handle_source_pop(cell_column_field, cell))
                            {
                                return;
                            }
                        }
                        //字段联动 任务联动研究··等
                        if (this.handle_extrend_tip_pop(cell_column_field, cell))
                        {
                            return;
                        }
                    }
                }
                // Reached when the pointer is off the grid's cells or no handler took the cell.
                HideAllPopups();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so its handler has to go
        /// back through the Dispatcher. The two DispatcherTimers tick on the UI thread at
        /// ApplicationIdle priority.
        /// </summary>
        private System.Timers.Timer MiniTrendPopupTimer { get; } = new System.Timers.Timer();
        private DispatcherTimer SourcePopupTimer { get; } = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        private DispatcherTimer ExtrendPopupTimer { get; } = new DispatcherTimer(DispatcherPriority.ApplicationIdle);

        /// <summary>
        /// The text element inside the tip popup, created once together with the popup's content.
        /// </summary>
        private TextBlock extrend_tip { get;  set; }
        /// <summary>
        /// Prepares the mini trend popup for the hovered row and restarts its 50 ms timer; returns
        /// true only when the row maps to a valid security. Rows map to _securities by position, so
        /// an index past the end gives BadSecurity and false. If _securities is not a
        /// List&lt;Security&gt;, the cast yields null and the catch returns false.
        /// </summary>
        private bool handle_mini_trend_pop(DataGridCell data_grid_cell)
        {
            var ret = false;
            try
            {
                int row_index = Helpers.get_nearest_parent_with_type<DataGridRow>(data_grid_cell).GetIndex();
                Security security = (row_index < this._securities.Count) ? ((this._securities as List<Security>)[row_index]) : Security.BadSecurity;
                if (!security.IsBad)
                {
                    // The chart group is built and Elapsed is hooked only inside this null check,
                    // so the handler is attached exactly once.
                    if (this.mini_trend_chart_group == null)
                    {
                        this.MiniTrendPopupTimer.Interval = 50;
                        this.MiniTrendPopupTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.HandleMiniTrendPopupTimerElapsed);
                        this.mini_trend_chart_group = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);
                        // The chart is set up as a small in-layout K chart with trend/MA and
                        // volume packs, a compact y axis, two grid/axis areas, and the info bar,
                        // bid messages, events, limit analysis and tag all off.
                        this.mini_trend_chart_group.CastGroup = WidgetGroups.InLayout;
                        (this.mini_trend_chart_group as IChartFamilySettable).family = Weldalio.Sdk.chart_family.chart_family_k;
                        (this.mini_trend_chart_group as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
                        (this.mini_trend_chart_group as IChartGroupConfigurable).y_axis_style = "small_helper";

                        (this.mini_trend_chart_group as IChartGroupConfigurable).set_grid_or_axes_cout = 2;

                        (this.mini_trend_chart_group as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
                        (this.mini_trend_chart_group as IChartGroupConfigurable).is_quotation_chart_group = false;
                        (this.mini_trend_chart_group as IChartGroupConfigurable).is_show_bid_message = false;
                        (this.mini_trend_chart_group as IChartGroupConfigurable).is_show_important_event = false;
                        (this.mini_trend_chart_group as IChartGroupConfigurable).is_show_limit_analysis = false;
                        this.mini_trend_chart_group.BorderThickness = ThickNessHelper.zero;

                        this.mini_trend_chart_group.Margin = new Thickness(2, 2, 2, 2);
                        (this.mini_trend_chart_group as IChartGroupConfigurable).show_tag = false;
                    }
                   

                    // The popup is built once: 300 by 220, placed 5 pixels to the left of the
                    // hovered cell, with a themed 1-pixel border.
                    if (this.mini_trend_pop == null)
                    {
                        this.mini_trend_pop = new Popup();
                        this.mini_trend_pop.AllowsTransparency = true;

                        this.mini_trend_pop.Width = 300;
                        this.mini_trend_pop.Height = 220;

                        var mini_trend_pop_content = new DockPanel();
                        mini_trend_pop_content.Children.Add(this.mini_trend_chart_group);

                        var border = new Border();
                        border.SetBorderBrushKey("pop_window_border");
                        border.BorderThickness = new Thickness(1);

                        border.Child = mini_trend_pop_content;
                        this.mini_trend_pop.Child = border;
                        this.mini_trend_pop.Placement = PlacementMode.Left;

                        this.mini_trend_pop.HorizontalOffset = -5;
                        this.mini_trend_pop.PlacementTarget = data_grid_cell;

                        // Clearing precell on close lets the same name cell reopen the chart when
                        // it is hovered again.
                        this.mini_trend_pop.Closed += (sender, e) =>
                        {

                            this.precell = null;
                        };
                    }
                    
                    (this.mini_trend_chart_group as ISecuritySettable).security = security;

                    // Close, retarget and restart, so the chart opens 50 ms after the pointer
                    // settles. Moving across several names restarts the delay each time.
                    this.MiniTrendPopupTimer.Stop();
                    this.mini_trend_pop.IsOpen = false;
                    this.mini_trend_pop.PlacementTarget = data_grid_cell;
                    this.MiniTrendPopupTimer.Start();
                    ret = true;

                }
            }
            catch (Exception ex)
            {
                // On any failure only the timer is stopped, and false is returned so the other
                // handlers can try the cell.
                this.MiniTrendPopupTimer.Stop();
            }
            return ret;
        }

        /// <summary>
        /// Runs on the pool thread and marshals to the UI thread. If the pointer has left the
        /// widget, it returns without stopping the auto-resetting timer, so the check repeats every
        /// 50 ms. Once the popup opens, the timer is stopped.
        /// </summary>
        void HandleMiniTrendPopupTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {

                if (!this.IsMouseOver)
                {
                    return;
                }

                if (this.window == null)
                {
                    this.window = WeldalioWindow.GetParentWindow(this.data_grid);
                }

                if (this.window != null && !this.window.IsActive)
                {
                    return;
                }
                this.mini_trend_pop.IsOpen = true;
                this.MiniTrendPopupTimer.Stop();


            });
        }
        /// <summary>
        /// Builds the source page address for the hovered cell and schedules the source popup.
        /// Returns true once scheduled, and true after closing the popup for an unsupported market.
        /// Returns false when the field is not flagged, the row has no valid security, or an
        /// exception occurs.
        /// </summary>
        private bool handle_source_pop(Field column_field, DataGridCell data_grid_cell)
        {
            var ret = false;
            try
            {
                // JLR_NEW is tested first, so the IwencaiField cast is reached only for fields the
                // caller has already found to be IwencaiField.
                if (column_field.FieldID == QuoteFields.JLR_NEW.FieldID || (column_field as IwencaiField).tracesource_flag)
                {
                    int row_index = Helpers.get_nearest_parent_with_type<DataGridRow>(data_grid_cell).GetIndex();
                    Security security = (row_index < this._securities.Count) ? ((this._securities as List<Security>)[row_index]) : Security.BadSecurity;
                    if (!security.IsBad)
                    {
                        var mkt = security.Market;
                        // Only Shanghai and Shenzhen A shares, ShanghaiRisk and the listed US
                        // markets get a source popup.
                        if (!(mkt.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS)))
                        {
                            this.SourcePopupTimer.Stop();
                            this.source_popup.IsOpen = false;
                            return true;
                        }

                        // The browser control is created on the first supported hover and then
                        // reused.
                        if (this.pop_browser_control == null)
                        {
                            this.create_pop_broser_control();
                        }
                        // hover_field is kept for the tracking call in WebBrowser_FrameLoadEnd.
                        hover_field = FieldEx.GetFieldDisplayName(column_field);
                        var marketid = string.Empty;
                        mkt = security.Market;
                        // For JLR_NEW the market id is picked per market group from these fixed
                        // values.
                        if (mkt.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiRisk))
                        {
                            marketid = "17";
                        }
                        else if (mkt.IsOneOf(Markets.ShenzhenStockA))
                        {
                            marketid = "33";
                        }
                        else if (mkt.IsOneOf(Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                        {
                            marketid = "168";
                        }
                        else if (mkt.IsOneOf(Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                        {
                            marketid = "184";
                        }
                        var skinname = string.Empty;
                        // The two named themes and an empty theme name select the first skin name;
                        // any other theme selects the second.
                        if (Theme.LastThemeName.Equals("远航深灰") || Theme.LastThemeName.Equals("怀旧经典") || Theme.LastThemeName.Length == 0)
                        {
                            skinname = "核新风格";
                        }
                        else
                        {
                            skinname = "白色风格";
                        }
                        // JLR_NEW uses a fixed index path with the market id chosen above.
                        // Trace-source fields instead use their own index name and timestamp and
                        // the market's OldID.
                        if (column_field.FieldID == QuoteFields.JLR_NEW.FieldID)
                        {
                            this.source_url = string.Format("http://ai.tracesource.example/trace/stock/index/indexid/723604/code/{0}/market/{1}/skinname/{2}/", security.Code.ToString(), marketid, skinname);
                        }
                        else if ((column_field as IwencaiField).tracesource_flag)
                        {
                            mkt = security.Market;
                            marketid = mkt.Info.OldID.ToString();
                            this.source_url = string.Format("http://ai.tracesource.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/", security.Code.ToString(), (column_field as IwencaiField).index_name, (column_field as IwencaiField).timestamp, marketid, skinname);
                        }
                       
                        // Close, retarget and restart: the page itself is loaded in
                        // Source_popup_timer_Tick only when the timer fires.
                        this.SourcePopupTimer.Stop();
                        this.source_popup.IsOpen = false;
                        this.source_popup.PlacementTarget = data_grid_cell;
                        this.SourcePopupTimer.Start();
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.SourcePopupTimer.Stop();
            }
            return ret;
        }
        /// <summary>
        /// For the security_selection column, when the cell shows a TextBlock, its text is copied
        /// into the tip and the 500 ms timer is restarted; returns true. Every other cell returns
        /// false.
        /// </summary>
        private bool handle_extrend_tip_pop(Field column_field, DataGridCell data_grid_cell)
        {          
            if (column_field.Equals(QuoteFields.security_selection) && data_grid_cell.Content is TextBlock)
            {
            string the_text=(data_grid_cell.Content as TextBlock).Text;
                // A null Child marks first use. The tip content, border, interval, placement and
                // both event hooks are set up once here.
                if (this.extrend_cell_popup.Child == null)
                {
                    this.extrend_tip = new TextBlock() { Padding = new Thickness(3) ,TextWrapping= TextWrapping.Wrap};
                    this.extrend_tip.SetBackgroundKey(BrushKeys.Module);
                    this.extrend_tip.SetForegroundKey("PalleteBrush.Foreground.Static");
                    this.extrend_cell_popup.Child = new Border() { Child = extrend_tip,BorderThickness=new Thickness(1), BorderBrush = Theme.ResourceBrush(BrushKeys.Notify) };
                    this.ExtrendPopupTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 500);
                    this.extrend_cell_popup.Placement = PlacementMode.Left;
                    // Each opening subscribes HandleWhenWindowActieve, which closes the tip on the
                    // next app activation.
                    this.extrend_cell_popup.Opened += new EventHandler(this.BindingExtrendCellPopup);
                    // The tip opens only while the host window is active. It stops the timer only
                    // after opening, so an inactive window means the check repeats every 500 ms.
                    this.ExtrendPopupTimer.Tick += (sender, e) =>
                    {
                       
                        if (this.window == null)
                        {
                            this.window = WeldalioWindow.GetParentWindow(this.data_grid);
                        }
                        if (this.window != null && !this.window.IsActive)
                        {
                            return;
                        }
                        this.extrend_cell_popup.IsOpen = true;
                        this.ExtrendPopupTimer.Stop();
                    };
                }
                if (this.window == null)
                {
                    this.window = WeldalioWindow.GetParentWindow(this.data_grid);
                }
                // on_extrend_pop_mouse_move detaches itself once the tip is closed or the pointer
                // leaves the grid body.
                if (this.window != null) { this.window.MouseMove += this.on_extrend_pop_mouse_move; }
                this.extrend_tip.Text = the_text;
                this.ExtrendPopupTimer.Stop();
                this.extrend_cell_popup.IsOpen = false;
                this.extrend_cell_popup.PlacementTarget = data_grid_cell;
                this.ExtrendPopupTimer.Start();                
                return true;
            }
            return false;            
        }
        
        /// <summary>
        /// Closes the tip on app activation and then unsubscribes itself, so it acts once per
        /// opening of the tip.
        /// </summary>
        void HandleWhenWindowActieve(object obj, EventArgs e)
        {
            if (this.extrend_cell_popup.IsOpen)
            {
                this.ExtrendPopupTimer.Stop();
                this.extrend_cell_popup.IsOpen = false;
            }
            ConsoleCommands.app_window_active_command.command_binding.Executed -= this.HandleWhenWindowActieve;
        }
        void BindingExtrendCellPopup(object obj, EventArgs e)
        {
            ConsoleCommands.app_window_active_command.command_binding.Executed += this.HandleWhenWindowActieve;          
        }
        
        /// <summary>
        /// Same pattern for the source and mini trend popups: close on activation, then
        /// unsubscribe.
        /// </summary>
        void HandleWhenWindowActieveSourcePopup(object obj, EventArgs e)
        {
            if (this.source_popup.IsOpen)
            {
                this.SourcePopupTimer.Stop();
                this.source_popup.IsOpen = false;
            }

            if (this.mini_trend_pop != null && this.mini_trend_pop.IsOpen)
            {
                this.MiniTrendPopupTimer.Stop();
                this.mini_trend_pop.IsOpen = false;
            }

            ConsoleCommands.app_window_active_command.command_binding.Executed -= this.HandleWhenWindowActieveSourcePopup;
        }
        /// <summary>
        /// Subscribes HandleWhenWindowActieveSourcePopup, which removes itself after it runs.
        /// </summary>
        void BindingSourcePopupPopup(object obj, EventArgs e)
        {
            ConsoleCommands.app_window_active_command.command_binding.Executed += this.HandleWhenWindowActieveSourcePopup;
        }

        /// <summary>
        /// Sets the source popup size from width and height strings; an empty string leaves the
        /// size unchanged. A size from the API path (isFromeMeta false) sets IsInternaleApiSet, and
        /// later sizes from page metadata are ignored until Source_popup_timer_Tick clears the flag
        /// for the next page.
        /// </summary>
        void SetWindowRect(string wid, string heig, bool isFromeMeta)
        {
            if (wid.Length == 0 || heig.Length == 0 || this.source_popup == null)
            {
                return;
            }
            try
            {
                if (!isFromeMeta)
                {
                    this.IsInternaleApiSet = true;
                }
                if (isFromeMeta && this.IsInternaleApiSet)
                {
                    return;
                }
                double wide = Convert.ToDouble(wid);
                double height = Convert.ToDouble(heig);
                this.source_popup.Width = wide;
                this.source_popup.Height = height;
            }
            catch (Exception ex)
            {
                //获取设置的宽高出错时，自动设置宽高
                this.source_popup.Width = 414;
                this.source_popup.Height = 328;
            }
        }

        /// <summary>
        /// Called after a frame finishes loading; about:blank is ignored. For the main frame, the
        /// page HTML is fetched asynchronously and passed to getwindowsize on the UI thread.
        /// </summary>
        void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Url.Equals("about:blank"))
            {
                return;
            }

            if (e.Frame.IsMain)
            {
                // The continuation runs off the UI thread, so the control is only touched inside
                // Dispatcher.Invoke. If fetching the source failed, Result throws in the
                // continuation.
                this.pop_browser_control.webBrowser.GetSourceAsync().ContinueWith((taskHtml) =>
                    {
                        var html = taskHtml.Result;

               
                           this.Dispatcher.Invoke(() =>
                           {
                               this.pop_browser_control.getwindowsize(html);
                           });
                           });
                      
                           }
            // This sits outside the IsMain check, so a tracking action is sent for each non-blank
            // frame load while hover_field is set.
            if (this.hover_field.Length != 0)
            {
                ///virtualid	vname
                //24936	表头项溯源
                // hover_field
                //secondary_page	表头项               
                WeldalioBratenor.Current.SendActionInPage(24936, BratenorInputDevice.Unknown, BratenorUserInput.Click, BratenorBurying.None, "表头项溯源", this.hover_field, "表头项");
            }
        }
        
        /// <summary>
        /// Opens the source popup only while the pointer is over the widget and the window is
        /// active; otherwise the timer keeps ticking and retries. The popup starts at 1 by 1 while
        /// the page loads, and SetWindowRect resizes it later. IsInternaleApiSet is cleared so the
        /// new page's size can apply. The timer stops after a check that passes, even when
        /// source_url is empty.
        /// </summary>
        void Source_popup_timer_Tick(object sender, EventArgs e)
        {
            if (!this.IsMouseOver)
            {
                return;
            }

            if (this.window == null)
            {
                this.window = WeldalioWindow.GetParentWindow(this.data_grid);
            }

            if (this.window != null && !this.window.IsActive)
            {
                return;
            }

            if (this.source_url.Length != 0)
            {
                this.IsInternaleApiSet = false;
                this.pop_browser_control.webBrowser.Load(this.source_url);
                this.source_popup.Width = 1;
                this.source_popup.Height = 1;
                this.source_popup.IsOpen = true;
            }
            this.SourcePopupTimer.Stop();
        }
        /// <summary>
        /// Window MouseMove handler. It closes the source and tip popups when the pointer leaves
        /// the grid or enters its top 25 pixels; for example, Y = 10 inside the grid closes them.
        /// It detaches itself when it closes them, or when the source popup is already closed.
        /// </summary>
        protected void on_source_pop_mouse_move(object obj, MouseEventArgs e)
        {
            if (!this.source_popup.IsOpen)
            {
                var window = obj as WeldalioWindow;
                if (window != null)
                {
                    window.MouseMove -= this.on_source_pop_mouse_move;
                }
                return;
            }
            var run_area = new Rect(0, 0, this.data_grid.ActualWidth, this.data_grid.ActualHeight);

            var current_position = e.GetPosition(this.data_grid);
            if (!(run_area.Contains(current_position) && current_position.Y >= 25))
            {           
                this.SourcePopupTimer.Stop();
                this.source_popup.IsOpen = false;
                this.ExtrendPopupTimer.Stop();
                this.extrend_cell_popup.IsOpen = false;
                var window = obj as WeldalioWindow;
                if (window != null)
                {
                    window.MouseMove -= this.on_source_pop_mouse_move;
                }
            }
        }

         /// <summary>
         /// Same rule as on_source_pop_mouse_move, applied only to the text tip.
         /// </summary>
         protected void on_extrend_pop_mouse_move(object obj, MouseEventArgs e)
        {
            if (!this.extrend_cell_popup.IsOpen)
            {
                var window = obj as WeldalioWindow;
                if (window != null)
                {
                    window.MouseMove -= this.on_extrend_pop_mouse_move;
                }
                return;
            }
            var run_area = new Rect(0, 0, this.data_grid.ActualWidth, this.data_grid.ActualHeight);

            var current_position = e.GetPosition(this.data_grid);
            if (!(run_area.Contains(current_position) && current_position.Y >= 25))
            {
                this.ExtrendPopupTimer.Stop();
                this.extrend_cell_popup.IsOpen = false;
                var window = obj as WeldalioWindow;
                if (window != null)
                {
                    window.MouseMove -= this.on_extrend_pop_mouse_move;
                }
            }
        }
        //客户端跳转行情详情
        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            // The click position is hit-tested. Special redirects are tried first; otherwise the
            // parameterless go_to_quotation_page runs.
            var point = e.GetPosition(this.data_grid);
            var result = this.data_grid.InputHitTest(point);            
            if (!HandleSpecialRedirect(result))
            {
                go_to_quotation_page();
            }
        }

        /// <summary>
        /// Returns true when the click is fully handled. Clicks on a scrollbar are swallowed, and
        /// in the china_hongkong_compare block certain columns or sort orders open the Hong Kong or
        /// stock-side list instead.
        /// </summary>
        private bool HandleSpecialRedirect(IInputElement hit_obj)
        {
            if (null != hit_obj && hit_obj is DependencyObject)
            {
                //排除scrollbar的点击操作
                var scroll_bar = Helpers.get_nearest_parent_with_type<ScrollBar>(hit_obj as DependencyObject);
                if (null != scroll_bar)
                {
                    return true;
                }
                if (this._block == Blocks.china_hongkong_compare)
                {
                    // A clicked column with a negative field id, or AH_PREMIUM, opens the selected
                    // security's Hong Kong counterpart within the Hong Kong list.
                    int field = GetCurrentInputField(hit_obj);
                    if (field != int.MinValue)
                    {
                        if (field < 0 || field == QuoteFields.AH_PREMIUM.FieldID)
                        {
                            var cur_sec = this.get_selected_security();
                            if (!cur_sec.IsBad)
                            {
                                cur_sec = china_hongkong_compare_data.instance.get_hk_security(cur_sec);
                                List<Security> news = china_hongkong_compare_data.instance.get_hk_security_list(this.securities);
                                handle_go_to_quotation_page(this._block, news, cur_sec);                           
                                return true;
                            }
                        }
                    }
                    // If the clicked column did not decide it, the current sort field does,
                    // opening the selected security within the stock-side list.
                    var cur_sec2 = this.get_selected_security();
                    if (!cur_sec2.IsBad && (int)sort_field.FieldID < 0 || sort_field.Equals(QuoteFields.AH_PREMIUM))
                    {
                        List<Security> news = china_hongkong_compare_data.instance.get_stock_security_list(this.securities);
                        handle_go_to_quotation_page(this._block, news, cur_sec2);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the field id of the clicked cell's column, or int.MinValue when the hit is not
        /// inside a cell. The caller checks that value before its own negative-id test.
        /// </summary>
        private int GetCurrentInputField(IInputElement hit_obj)
        {
            var parent = Helpers.get_nearest_parent_with_type<DataGridCell>(hit_obj as DependencyObject);
            if (parent != null)
            {
                return (int)((parent.Column.Header as DataGridColumnHeader).Tag as Field).FieldID;
            }
            else
            {
                return int.MinValue;
            }
        }

        /// <summary>
        /// True when the current block equals any given block; no arguments gives false.
        /// </summary>
        public bool is_convert_to_bad(params Weldalio.Core.Block[] ids)
        {
            return ids.Any(item => (this._block == item));
        }

        private Block get_quotation_block_id()
        {
            return this._block;
        }

        /// <summary>
        /// Uses followcode as the security to show within the given list.
        /// </summary>
        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes)
        {
            handle_go_to_quotation_page(OnBlock, codes, this.followcode);

        }
    }
}
