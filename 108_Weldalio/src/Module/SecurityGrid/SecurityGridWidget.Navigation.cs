/*
 * Drives hover tips, navigation and wheel paging for the security grid. The hover tips work in
 * three steps: a handler arms a timer, the timer's tick opens the popup only while the parent
 * window is active, and a window-level MouseMove handler closes the popup and unsubscribes itself
 * once the pointer leaves the grid or moves into its top 25 units. Clicks on a row build a
 * KeyboardElfResultCastArgs holding the list, index, sort and block, switch the main widget to the
 * quotation page and execute the keyboard_elf_result_cast command. In cast mode, wheel paging also
 * pushes a scroll index to the other IScollToVisible widgets in the cast layout, so linked grids
 * move together.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Windows.Interop;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Misc;
using CefSharp;
using Cefbrowser.Entitys;
using Weldalio.Sdk.controls;
using Weldalio.UI.Controls;
using Weldalio.UI;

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
        IShanghaiFuturesGettabe,
        IWeekEventListenerNode,
        IFutureProductSetable,
        ISendMessageToProcess
    {
        /// <summary>
        /// Returns true after arming the hover tip when the cell is in the security-selection
        /// column and holds a TextBlock. Any other column or content returns false and touches
        /// nothing, so the caller can handle that hover another way. The popup's content, the
        /// delay, the placement and all the handlers are built only on the first call, when the
        /// popup still has no child.
        /// </summary>
        private bool handle_extrend_tip_pop(Field column_field, DataGridCell data_grid_cell)
        {
            if (column_field.Equals( QuoteFields.security_selection))
            {
                if (data_grid_cell.Content is TextBlock)
                {
                    var text = (data_grid_cell.Content as TextBlock).Text;
                    // A null child marks first use. Because the setup below runs only then, the
                    // Tick, Loaded, Unloaded and command handlers are attached once per widget
                    // rather than once per hover.
                    if (extrend_cell_popup.Child == null)
                    {
                        extrend_tip = new TextBlock
                        {
                            Padding = new Thickness(3),
                            TextWrapping = TextWrapping.Wrap,
                        };
                        extrend_tip.SetBackgroundKey(BrushKeys.Module);
                        extrend_tip.SetForegroundKey("Brush.Text");
                        extrend_cell_popup.Child = new Border()
                        {
                            Child = extrend_tip,
                            BorderThickness = new Thickness(1),
                            BorderBrush = Theme.ResourceBrush(BrushKeys.Notify)
                        };
                        // Every call below restarts this 500 ms countdown, so the tip appears only
                        // after the pointer has rested on one cell for half a second.
                        ExtrendPopupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);//悬停激活等待时间
                        extrend_cell_popup.Placement = PlacementMode.Left;
                        // When the application-window activation command runs,
                        // on_app_window_active hides an open tip. Unloaded detaches the handler.
                        // Loaded first removes it and then adds it again, so unloading and
                        // reloading leaves exactly one subscription.
                        ConsoleCommands.app_window_active_command.command_binding.Executed += on_app_window_active;
                        Unloaded += (s, a) => ConsoleCommands.app_window_active_command.command_binding.Executed -= on_app_window_active;
                        Loaded += (s, a) =>
                        {
                            ConsoleCommands.app_window_active_command.command_binding.Executed -= on_app_window_active;
                            ConsoleCommands.app_window_active_command.command_binding.Executed += on_app_window_active;
                        };
                        // The parent window is looked up lazily and cached in the window field. If
                        // that window exists but is inactive, the tick returns without stopping
                        // the timer, so it fires again every 500 ms and opens the tip once the
                        // window becomes active, unless a mouse-move handler stops the timer
                        // first.
                        ExtrendPopupTimer.Tick += (sender, e) =>
                        {
                            if (window == null)
                                window = WeldalioWindow.GetParentWindow(data_grid);
                            if (window != null && !window.IsActive)
                            {
                                return;
                            }
                            extrend_cell_popup.IsOpen = true;//文字不做替换新显示。
                            ExtrendPopupTimer.Stop();
                        };//执行计时器
                    }
                    // The window-level MouseMove lets on_extrend_pop_mouse_move close the tip when
                    // the pointer leaves the grid. That handler removes itself once the tip is
                    // closed.
                    if (window == null)
                        window = WeldalioWindow.GetParentWindow(data_grid);
                    if (window != null)
                        window.MouseMove += on_extrend_pop_mouse_move;
                    // The order matters: set the new text, close any open tip, retarget the popup
                    // at the new cell, then restart the timer. Moving from one cell to the next
                    // therefore hides the old tip and shows the new one only after a fresh 500 ms.
                    extrend_tip.Text = text;//赋值
                    ExtrendPopupTimer.Stop();
                    extrend_cell_popup.IsOpen = false;
                    extrend_cell_popup.PlacementTarget = data_grid_cell;
                    ExtrendPopupTimer.Start();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Reacts only when the tip is open. It stops the pending timer first, so a tick cannot
        /// reopen the tip right after it is hidden.
        /// </summary>
        private void on_app_window_active(object sender, ExecutedRoutedEventArgs e)
        {
            if (extrend_cell_popup.IsOpen)
            {
                ExtrendPopupTimer.Stop();
                extrend_cell_popup.IsOpen = false;
            }
        }
        private void SetWindowRect(string wid, string heig)
        {
            if (wid.Length == 0 || heig.Length == 0 || source_popup == null)
                return;
            try
            {
                double width = Convert.ToDouble(wid);
                double height = Convert.ToDouble(heig);
                source_popup.Width = width;
                source_popup.Height = height;
            }
            catch (Exception)
            {
                source_popup.Width = 414;
                source_popup.Height = 328;
            }

        }
        /// <summary>
        /// Runs each time a frame of the popup browser finishes loading; blank pages are ignored.
        /// For the main frame, it reads the page source asynchronously and passes it to
        /// getwindowsize through Dispatcher.BeginInvoke. This is needed because the continuation
        /// may run off the UI thread, and the popup control must be touched on the UI thread.
        /// </summary>
        private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Url.Equals("about:blank"))
                return;
            if (e.Frame.IsMain)
            {
                pop_browser_control.webBrowser.GetSourceAsync().ContinueWith(taskHtml =>
                {
                    // Result does not block here, because ContinueWith runs this delegate only
                    // after GetSourceAsync's task has finished.
                    var html = taskHtml.Result;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        pop_browser_control.getwindowsize(html);
                    }));

                });
            }
            // Unlike the size step above, this tracking action runs for every frame that finishes
            // loading, including subframes, as long as a header field is being hovered.
            if(hover_field.Length > 0)
            {
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Moving, BratenorBurying.CanNotUploadServer, "表头项溯源", hover_field, "表头项");
            }
            
        }
        /// <summary>
        /// Does nothing unless the pointer is over the widget and the parent window is active. Both
        /// early returns leave the timer running, so it retries on the next tick.
        /// </summary>
        private void Source_popup_timer_Tick(object sender, EventArgs e)
        {
            if (!IsMouseOver)
            {
                return;
            }
            if (window == null)
                window = WeldalioWindow.GetParentWindow(data_grid);
            if (window != null && !window.IsActive)
            {
                return;
            }
            if (source_url.Length > 0)
            {
                pop_browser_control.webBrowser.Load(source_url);
                // The popup opens at 1 by 1 rather than at its previous size.
                // WebBrowser_FrameLoadEnd later passes the loaded page source to getwindowsize.
                source_popup.Width = 1;
                source_popup.Height = 1;
                source_popup.IsOpen = true;
            }
            // The timer stops even when source_url is empty, so an empty URL ends the attempt
            // without opening anything.
            SourcePopupTimer.Stop();
        }

        /// <summary>
        /// Window-level MouseMove for the source popup. If the popup is already closed, the handler
        /// detaches itself from the sending window and returns. Otherwise it measures the pointer
        /// against the grid and closes both the source popup and the cell tip, along with their
        /// timers, when the pointer is outside the grid or in its top 25 units.
        /// </summary>
        protected void on_source_pop_mouse_move(object obj, MouseEventArgs e)
        {
            if (!source_popup.IsOpen)
            {
                var window = obj as WeldalioWindow;
                if (window != null)
                    window.MouseMove -= on_source_pop_mouse_move;
                return;
            }
            // For example, on a 600 by 400 grid, the point (100, 10) is inside the rectangle but
            // above 25, so the popups close. The point (100, 410) is outside, so they also close.
            // The point (100, 200) keeps them open.
            var on_grid = e.GetPosition(data_grid);
            var r = new Rect(0, 0, data_grid.ActualWidth, data_grid.ActualHeight);
            if (!r.Contains(on_grid)||on_grid.Y<25)
            {
                SourcePopupTimer.Stop();
                source_popup.IsOpen = false;
                ExtrendPopupTimer.Stop();
                extrend_cell_popup.IsOpen = false;
                var window = obj as WeldalioWindow;
                if (window != null)
                    window.MouseMove -= on_source_pop_mouse_move;//事件解除。
            }
        }
        /// <summary>
        /// Works like on_source_pop_mouse_move, but it closes only the cell tip and its timer.
        /// </summary>
        protected void on_extrend_pop_mouse_move(object obj, MouseEventArgs e)
        {
            if (!extrend_cell_popup.IsOpen)
            {
                var window = obj as WeldalioWindow;
                if (window != null)
                    window.MouseMove -= on_extrend_pop_mouse_move;
                return;
            }
            var on_grid = e.GetPosition(data_grid);
            var r = new Rect(0, 0, data_grid.ActualWidth, data_grid.ActualHeight);
            if (!r.Contains(on_grid) || on_grid.Y < 25)
            {
                ExtrendPopupTimer.Stop();
                extrend_cell_popup.IsOpen = false;
                var window = obj as WeldalioWindow;
                if (window != null)
                    window.MouseMove -= on_extrend_pop_mouse_move;//事件解除。
            }
        }




        /// <summary>
        /// Click handler for the grid. It hit-tests the click point, and clicks on a scroll bar do
        /// nothing. In the China/Hong Kong compare block, the branches below pick between the Hong
        /// Kong and the mainland list. Every other click, and any compare-block click whose
        /// branches do not navigate, goes to the parameterless go_to_quotation_page.
        /// </summary>
        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            var data_grid_point = e.GetPosition(data_grid);
            var inputHit = data_grid.InputHitTest(data_grid_point);
            if(inputHit != null && inputHit is DependencyObject)
            {
                var scrollbar = (inputHit as DependencyObject).get_nearest_parent_with_type<ScrollBar>();
                if (scrollbar != null)
                    return;
                if(_block == Blocks.china_hongkong_compare)
                {
                    var hit_datagid_cell = (inputHit as DependencyObject).get_nearest_parent_with_type<DataGridCell>();
                    //港股的关注列或者AH比价列进入港股页面
                    if (hit_datagid_cell != null)
                    {
                        // The column header's Tag holds the column's Field. A negative ID, or the
                        // AH premium field, opens the Hong Kong counterpart of the selected
                        // security within the Hong Kong list built from the grid's securities.
                        var col_id = (int)((hit_datagid_cell.Column.Header as DataGridColumnHeader).Tag as Field).FieldID;
                        if(col_id<0 ||col_id==QuoteFields.AH_PREMIUM.FieldID)
                        {
                            var local_stock = get_selected_security();
                            if(!local_stock.IsBad)
                            {
                                var hk_stock = china_hongkong_compare_data.instance.get_hk_security(local_stock);
                                var sorted_hk_security_list = china_hongkong_compare_data.instance.get_hk_security_list(securities);
                                handle_go_to_quotation_page(_block, sorted_hk_security_list, hk_stock);
                                return;
                            }
                        }

                    }
                    //港股排序列点击进入内地页面（ AH比价列 或排序列为负）
                    var select_security = get_selected_security();
                    // This is reached only when the Hong Kong branch did not navigate. Here the
                    // choice depends on the grid's sort field, not on the clicked column: a
                    // negative sort ID or AH premium opens the mainland list built from
                    // securities.
                    if (!select_security.IsBad && ((int)sort_field.FieldID < 0 || sort_field.Equals( QuoteFields.AH_PREMIUM)))
                    {
                        var sorted_stock_security = china_hongkong_compare_data.instance.get_stock_security_list(securities);
                        handle_go_to_quotation_page(_block, sorted_stock_security, select_security);
                        return;
                    }
                }
            }
            go_to_quotation_page();
        }

        /// <summary>
        /// True when the current block equals any of the blocks given. With no arguments, Any
        /// returns false.
        /// </summary>
        public bool is_convert_to_bad(params Block[] ids)
        {
            return ids.Any(item => _block == item);
        }

        /// <summary>
        /// Fills the args' block first; handle_go_to_quotation_page later overwrites it with the
        /// block its caller passed.
        /// </summary>
        private Block get_quotation_block_id()
        {
            return _block;
        }
        /// <summary>
        /// 进入key板块kv 数据只能第一次有效,按照模块输入派发数据。 
        /// </summary>
        /// <param name="OnBlock"></param>
        /// <param name="codes"></param>
        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes)
        {
            // Uses followcode as the security to find in codes.
            handle_go_to_quotation_page(OnBlock, codes, followcode);
        }
        /// <summary>
        /// Navigates only when code is found in codes. A null list returns at once, and a security
        /// missing from the list (IndexOf gives -1) does nothing. When found, the args carry the
        /// list, the index, the sort order, the linked security and total_count, the main widget
        /// switches to the quotation page, and the cast command runs. Any exception is swallowed,
        /// so a failed navigation leaves the grid as it was.
        /// </summary>
        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes, Security code)
        {
            try
            {
                if (codes == null) return;
                int index = codes.IndexOf(code);
                var result_cast_args = new KeyboardElfResultCastArgs();
                if (codes != null && index < codes.Count && index >= 0)
                {
                    result_cast_args.new_security = codes[index];
                    result_cast_args.new_security = codes[index];
                    result_cast_args.block = get_quotation_block_id();
                    result_cast_args.index = index;
                    result_cast_args.order = sort_order_type;
                    // 加载排序数据为负的， 进入行情页面直接格式化
                    if ((sort_field as QuoteField) != null && (int)sort_field.FieldID < 0 || sort_field.Equals(QuoteFields.AH_PREMIUM))
                        result_cast_args.sort_id = QuoteFields.zero;
                    else
                        result_cast_args.sort_id = sort_field;
                    result_cast_args.link_security = _security;
                    result_cast_args.from_type = where_from_type.series_quote;
                    result_cast_args.source = this;
                    result_cast_args.total_count = total_count;
                    result_cast_args.block = OnBlock;
                    result_cast_args.securities = codes;

                    (ModuleHost.Current.Product.MainWidget as IMainWidget).GotoPage(PageNames.QuotationPage, null);
                    // The command's target is the application's main window in mini-app mode and
                    // the widget's parent window otherwise.
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(result_cast_args, IsMiniApp ? Application.Current.MainWindow : this.ParentWindow);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Navigates with a given list, choosing the block label first. For the industry block,
        /// when the market of security is JalsavanIndex, it awaits the realtime name of _security
        /// and uses that name as the block name. It then returns whether or not this succeeded, so
        /// a failed lookup silently skips navigation. async void means callers cannot await it or
        /// observe its errors.
        /// </summary>
        private async void handle_goto_security_list(List<Security> data, bool is_reply_sorted_collection = true)
        {
            if (_block == Blocks.industry_type)
            {
                var mk = security.Market;
                if (mk.Equals( Markets.JalsavanIndex))
                {
                    var obsns = new List<Security> { _security };
                    var qfds = new List<QuoteField>() { QuoteFields.security_name };
                    var response = await NewProtocol.DataCenter.RequestRealtimeV2(obsns, qfds);
                    var reply = new RealtimeReplyData(response);//data[obsn][field]=value
                    try
                    {
                        response.Reset();
                        // The indexer lookup throws when the reply lacks the security or the
                        // field. The empty catch then drops the navigation.
                        var name = reply.data[_security][QuoteFields.security_name].ValueAsString();
                        handle_go_to_quotation_page(new Block(_block.id, name), data);

                    }
                    catch (Exception)
                    {
                    }
                    return;
                }
            }

            var block = _block;
            // For local securities, stock pools, multi-tray pools, market type and
            // futures-multiples pages, the block keeps its id but takes the widget's Name as its
            // label.
            if (_block == Blocks.local_securities || _block == Blocks.stock_pool || is_futures_mutiples_page || _block == Blocks.MultitrayStock_pool || _block == Blocks.market_type)
            {
                block = new Block(_block.id, this.Name);
            }

            // For example, if data holds 50 securities and local_securities holds 48, navigation
            // uses _local_securities. With equal counts, or with is_reply_sorted_collection false,
            // it uses data.
            if (is_reply_sorted_collection && local_securities != null && data.Count != local_securities.Count)
            {
                handle_go_to_quotation_page(block, _local_securities);
                return;
            }
            handle_go_to_quotation_page(block, data);
        }
        /// <summary>
        /// Returns false only in mini-app mode when the "window_set" value is "only" and the main
        /// window is minimized. In that case it raises MiniAppEvent with change_security and the
        /// selected name instead of navigating. Other mini-app settings restore a minimized main
        /// window to Normal and return true. Outside mini-app mode the result is always true.
        /// </summary>
        private bool MiniAppCastWindow(Security security)
        {
            if (IsMiniApp)
            {
                if (MiniAppManager.instance.get_key_value("window_set").Equals("only"))
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        MiniAppEvent?.Invoke(MiniAppType.change_security, security, get_selected_security_name());
                        return false;
                    }
                }
                else
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Stops the data feed unless the grid is already on the quotation page or runs as a
        /// mini-app. It stops there if MiniAppCastWindow vetoes. For a valid selection outside the
        /// industry block, it switches to the quotation page with an empty list and the selected
        /// security. It then calls request_go_to_quotation_page when the selected row index lies
        /// within _securities.
        /// </summary>
        public void go_to_quotation_page()
        {
            if (!is_in_quotation_page && !IsMiniApp)
                StopDataFeed();
            var select_index = data_grid.SelectedIndex;
            // The as-cast gives null when _securities is not a List<Security>, and a null list
            // skips the final request step.
            var codes = _securities as List<Security>;
            var code = get_selected_security();
            if (!MiniAppCastWindow(code)) return;

            if(!code.IsBad)
            {
                if (!_block.Equals(Blocks.industry_type))
                {
                    var result_cast_args_cast = new KeyboardElfResultCastArgs()
                    {
                        block = _block,
                        securities = new List<Security>(),
                        new_security = followcode,
                        from_type = where_from_type.else_graph_click_cast
                    };
                    // This overwrites the followcode set in the initializer, so the page always
                    // opens on the selected security.
                    result_cast_args_cast.new_security = code;
                    (ModuleHost.Current.Product.MainWidget as IMainWidget).GotoPage(PageNames.QuotationPage, result_cast_args_cast);
                }
            }

            if (codes != null && select_index < codes.Count && select_index >= 0)
            {
                request_go_to_quotation_page();
            }
            
        }

        

        /// <summary>
        /// Casts the selected row's security together with the block, sort order, sort field and
        /// linked security. The index is the row position offset by visible_begin: for example, row
        /// 3 with visible_begin 40 sends 43. An out-of-range or missing selection sends nothing.
        /// </summary>
        public void go_to_price_volume_distribution_page()
        {
            var select_index = data_grid.SelectedIndex;
            var result_cast_args = new KeyboardElfResultCastArgs();
            var codes = securities as List<Security>;
            if (codes != null && select_index < codes.Count && select_index >= 0)
            {
                result_cast_args.new_security = codes[select_index];
                result_cast_args.block = _block;
                result_cast_args.index = select_index + visible_begin;
                result_cast_args.order = sort_order_type;
                result_cast_args.sort_id = sort_field;
                result_cast_args.link_security = _security;
                result_cast_args.from_type = where_from_type.series_quote;
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(result_cast_args, this.ParentWindow);
            }
        }
        /// <summary>
        /// 是否处理了左键点击
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool is_click_handled(object target)
        {
            if (_block == Blocks.jgc)
            {
                var cell = (target as DependencyObject).get_nearest_parent_with_type<DataGridCell>();
                if (cell != null)
                {
                    var header = cell.Column.Header as DataGridColumnHeader;
                    if (header != null)
                    {
                        var field = header.Tag as Field;
                        if (field != null && field.Equals(QuoteFields.security_selection))
                        {
                            // The row's index from GetIndex is used with get_security to find the
                            // clicked row's security.
                            var index = (cell.get_nearest_parent_with_type<DataGridRow>()).GetIndex();
                            var security = get_security(index);
                            if (!security.IsBad)
                            {
                                var url = jgc_data_sevice.instance.get_selection_url(security);
                                if (!string.IsNullOrEmpty(url))
                                    popup_news_window(url);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
       
        /// <summary>
        /// 响应置顶
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private static void on_security_change_to_top(object o, RoutedEventArgs e)
        {
            var widget = (((o as FrameworkElement).get_nearest_logical_parent_with_type<ContextMenu>()).PlacementTarget as SecurityGridWidget);
            var list = widget.get_selected_securities();
            if (list.Count <= 0) return;
            if (widget._block.Equals(Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesToBegin(list);
            }
            else if (widget._block.isBlockStockId)
            {
                BlockStockManager.current.ChangeSecuritiesToTop(widget._block.id, list);
            }
            widget.set_defaut_selectItem();
            widget.request_securites();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.CanNotUploadServer, "置顶", "右键");
        }

        /// <summary>
        /// 响应置底
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private static void on_security_change_to_down(object o, RoutedEventArgs e)
        {
            var widget = (((o as FrameworkElement).get_nearest_logical_parent_with_type<ContextMenu>()).PlacementTarget as SecurityGridWidget);
            var list = widget.get_selected_securities();
            if (list.Count <= 0) return;
            if (widget._block.Equals(Blocks.my_favourite))
            {
                NewProtocol.SelfStock.MoveSecuritiesToEnd(list);
            }
          
            else if (widget._block.isBlockStockId)
            {
                BlockStockManager.current.ChangeSecuritiesToDown(widget._block.id, list);
            }
            widget.set_defaut_selectItem();
            widget.request_securites();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.LeftClick, BratenorBurying.CanNotUploadServer, "置底", "右键");
        }

        /// <summary>
        /// Handles the click in the preview phase, before the grid changes its selection. Clicks
        /// that is_click_handled takes are marked handled and stop here. In cast mode, the
        /// currently selected security is passed to cast_security.
        /// </summary>
        public void on_preview_mouse_down(object o, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(data_grid);
            var target = data_grid.InputHitTest(point);
            if (is_click_handled(target))
            {
                e.Handled = true;
                return;
            }
            DataGridRow row = null;
            if (target != null)
            {
                // A Run is a text element inside a TextBlock, so the search up to the DataGridRow
                // starts from its parent TextBlock instead.
                if (target is Run)
                {
                    target = (target as Run).Parent as TextBlock;
                }
                row = (target as DependencyObject).get_nearest_parent_with_type<DataGridRow>();
            }

            if (weldalio_func == weldalio_function.Cast)
            {
                var security = get_selected_security();
                if (!security.IsBad)
                {
                    cast_security(security);
                }
            }
            object data_context = data_grid.SelectedItem;
            if (data_context != null && data_grid.Items.Count > 0)
            {
                data_grid.Focus();
                int index1 = data_grid.Items.IndexOf(data_context);
                // Stops when the selected position lies past the end of _securities, for example
                // after the list shrank.
                if (_securities == null || index1 >= _securities.Count) return;
                // Shift-click selects the range between the current selection and the clicked row,
                // adding only the rows that are missing. For example, with row 2 selected, a
                // shift-click on row 6 adds rows 2 to 6. The event is then marked handled so the
                // grid does not replace that selection.
                if (Keyboard.IsKeyDown(Key.LeftShift) && row != null)
                {
                    object data_context1 = row.DataContext;
                    int index2 = data_grid.Items.IndexOf(data_context1);
                    if (index2 != index1)
                    {
                        for (int i = Math.Min(index2, index1);
                            i <= Math.Max(index2, index1); i++)
                        {
                            if (data_grid.SelectedItems.IndexOf(data_grid.Items[i]) == -1)
                            {
                                data_grid.SelectedItems.Add(data_grid.Items[i]);
                            }
                        }
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// In cast mode, sends value and the sort args to every IScollToVisible in the cast layout
        /// except this widget. Outside cast mode it does nothing.
        /// </summary>
        private void SetScrollIndexByValue(int value)
        {
            if(weldalio_func == weldalio_function.Cast)
            {
                var widgets = GetCastWidgetLayout().find_logic_children<IScollToVisible>();
                foreach (var item in widgets)
                {
                    if (item == this) continue;
                    else
                    {
                        item.SetScrollIndex(this, value, GetSortArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a wheel movement into a page step: a negative Delta means PageDown, which is the
        /// same key as Key.Next, and a positive Delta means PageUp, the same key as Key.Prior. Each
        /// step moves visible_begin by step_count. At the top or bottom edge, the list wraps around
        /// only when the personal setting "basic_set/scroll/scroll_wheel" is "true" and the list is
        /// longer than one page.
        /// </summary>
        public async  void on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            var key = e.Delta < 0 ? Key.PageDown : Key.PageUp;
            short visible_row_count = (short) manager.portview_size;
            if (key == Key.Prior)
            {
                // At the top edge: with wrapping on, the grid jumps to total_count - 1. Otherwise
                // the event is swallowed and no rows are requested.
                if (visible_begin <= 0)
                {
                    var is_scroll = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    if (MainAndFollow != null && weldalio_func == weldalio_function.Cast)
                        is_scroll = false;
                    if (is_scroll && total_count > visible_row_count)
                    {
                        if (MainAndFollow != null && weldalio_func == weldalio_function.Cast)
                        {
                            e.Handled = true;//阻止获取焦点
                            if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                            {//主滚动条在第一步的时候需要移动主滚动条
                                if (visible_begin - step_count < visible_row_count)
                                {
                                    return;
                                }
                                await SetScrollToSpecifyIndex(visible_begin - step_count, visible_row_count, GetSortArgs);
                                if (visible_begin - visible_row_count >= 0) 
                                    // 滚动到上页首个位置.
                                    SetScrollIndexByValue(visible_begin - visible_row_count);
                                e.Handled = true;
                                return;
                            }
                            else if (MainAndFollow.Item1 && MainAndFollow.Item2)//滚动到底部
                            {
                                set_scrollbar_value(total_count - 1);
                                SetScrollIndexByValue(total_count - 1 + visible_row_count);
                                return;
                            }
                        }
                        set_scrollbar_value(total_count - 1);
                    }
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Shift or Ctrl held while scrolling first adds rows to the selection through
                    // AddMultiSelecties.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        AddMultiSelecties();
                    }
                    if (MainAndFollow != null && weldalio_func == weldalio_function.Cast)
                    {
                        e.Handled = true;//阻止获取焦点
                        // The main grid of a linked cast steps itself back by step_count. If that
                        // would land within the first page, it stops at index visible_row_count
                        // instead; for example, visible_begin 12, step 3 and 10 rows gives 10. The
                        // followers are then set one page before visible_begin, which is read
                        // again after the await.
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                        {//主滚动条在第一步的时候需要移动主滚动条
                            if (visible_begin - step_count < visible_row_count)
                            {
                                await SetScrollToSpecifyIndex(visible_row_count, visible_row_count, GetSortArgs);
                                if (visible_begin - visible_row_count >= 0)
                                    // 滚动到上页首个位置.
                                    SetScrollIndexByValue(visible_begin - visible_row_count);
                                return;
                            }
                            await SetScrollToSpecifyIndex(visible_begin - step_count, visible_row_count, GetSortArgs);
                            if (visible_begin - visible_row_count >= 0)
                                // 滚动到上页首个位置.
                                SetScrollIndexByValue(visible_begin - visible_row_count);
                            e.Handled = true;
                            return;
                        }
                        else if (MainAndFollow.Item1 && MainAndFollow.Item2)//滚动到底部
                        {
                            // In the other linked state, this grid steps back by step_count,
                            // clamped at 0, and the followers are set one page after it.
                            set_scrollbar_value(Math.Max(0, visible_begin - step_count));
                            SetScrollIndexByValue(Math.Max(0,visible_begin) + visible_row_count);
                            return;
                        }
                    }
                    // Plain case: moves back one step, clamped at 0. For example, visible_begin 2
                    // with step_count 5 gives 0.
                    set_scrollbar_value(Math.Max(0, visible_begin - step_count));
                }
            }
            if (key == Key.Next)
            {
                // This is the bottom edge. For example, with 10 rows per page and total_count 100,
                // a visible_begin of 90 counts as the end (100 > 99), while 80 does not (90 > 99
                // is false).
                if (visible_begin + manager.portview_size > (total_count - 1))
                {
                    var is_scroll = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    if (MainAndFollow != null && weldalio_func == weldalio_function.Cast)
                        is_scroll = false;
                    if (is_scroll && total_count > visible_row_count)
                    {
                        if (MainAndFollow != null && weldalio_func == weldalio_function.Cast)
                        {
                            e.Handled = true;
                            if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                            {
                                if (visible_begin + visible_row_count > total_count) 
                                    return;
                                await SetScrollToSpecifyIndex(visible_begin + step_count + 1, visible_row_count, GetSortArgs);
                                if (visible_begin - visible_row_count >= 0)
                                    // 滚动到上页首个位置.
                                    SetScrollIndexByValue(visible_begin - visible_row_count);
                                e.Handled = true;
                                return;
                            }
                            else if (MainAndFollow.Item1 && MainAndFollow.Item2)//滚动到底部
                            {
                                set_scrollbar_value(0);
                                SetScrollIndexByValue(visible_row_count);
                                return;
                            }
                        }
                        // With wrapping on, scrolling past the end jumps back to the first row.
                        set_scrollbar_value(0);
                    }
                    else
                    {
                        e.Handled = true;
                        return;
                    }

                }
                else
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        AddMultiSelecties();
                    }
                    if (MainAndFollow != null && weldalio_func == weldalio_function.Cast)
                    {
                        // The main grid stops when its page already reaches past total_count.
                        // Otherwise it targets visible_begin + step_count + 1, clamped so the last
                        // page ends at total_count. With 100 rows, 10 per page and a step of 3,
                        // visible_begin 85 targets 89, while 88 would give 102, so it targets 90
                        // instead.
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                        {
                            e.Handled = true;
                            if (visible_begin + visible_row_count > total_count) return;
                            //如果剩余的最后一个结果数位置减去一个滚动步长已经少于当前一个步长的距离，直接按照最后一个标识位置滚动
                            // ABCD 12345 如果AB56项目，按一次向下键 A不应滚动。
                            if (visible_begin + step_count + 1 + visible_row_count > total_count)
                                await SetScrollToSpecifyIndex(total_count - visible_row_count, visible_row_count, GetSortArgs);
                            else
                                await SetScrollToSpecifyIndex(visible_begin + step_count + 1, visible_row_count, GetSortArgs);
                            if (visible_begin - visible_row_count >= 0)
                                    // 滚动到上页首个位置.
                                    SetScrollIndexByValue(visible_begin - visible_row_count);
                            e.Handled = true;//滚动到位之前取消响应滚动
                            return;
                        }
                        else if (MainAndFollow.Item1 && MainAndFollow.Item2)//滚动到距离次栏位一个版位,次栏位在第一版
                        {
                            // The grid stops once it plus one following page reaches the end. With
                            // 100 rows and 10 per page, visible_begin 80 stops, since 80 + 20 >=
                            // 100.
                            if (visible_begin + 2 * visible_row_count >= total_count)
                            {
                                e.Handled = true;
                                return;
                            }
                            // When the rows left are no more than one step, the grid moves by only
                            // that remainder. For example, visible_begin 78 with step 3 leaves 100
                            // - 98 = 2, so the followers go to 88 and this grid to 80. With
                            // visible_begin 70, 10 rows are left, so the grid moves to 73 and the
                            // followers go to 80.
                            if(total_count - (visible_begin + 2 * visible_row_count) <= step_count)
                            {
                                //主栏位到可以展示的最后一版，次栏位到次后一版
                                var delta_length = total_count - visible_begin - 2 * visible_row_count;
                                SetScrollIndexByValue(visible_begin + visible_row_count);
                                set_scrollbar_value(visible_begin + delta_length);
                            }
                            else
                            {
                                //主栏位翻页，次栏位滚动
                                set_scrollbar_value(visible_begin + step_count);
                                SetScrollIndexByValue(visible_begin + visible_row_count);
                            }
                            e.Handled = true;
                            return;
                        }
                    }
                    // Plain case: moves forward one step, for example from 20 to 23 with
                    // step_count 3.
                    set_scrollbar_value(visible_begin + step_count);
                }
            }

            // A negative start is reset to 0, and the followers are set one page further down.
            if (visible_begin<0)
            {
                set_scrollbar_value(0);
                SetScrollIndexByValue(visible_row_count);
            }
            // Marking the event handled stops the grid's own wheel scrolling from also running.
            // The rows for the new window are then requested.
            e.Handled = true;
            request_securites();
        }
    }
}
