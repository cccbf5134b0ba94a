/*
 * Handles keyboard input for the security grid: paging and row-by-row navigation, shortcut keys
 * that open other pages and windows, and adding or removing favourites. Navigation moves the
 * scrollbar through set_scrollbar_value and then calls request_securites to reload the visible
 * rows. On auto-repeat it instead stops pushes, empties the grid and sets
 * is_need_request_after_repeat_keydown. Wrapping from one end of the list to the other happens
 * only when the "basic_set/scroll/scroll_wheel" setting is "true". In main-and-follow mode with
 * Clicked_To_Percentage, moves at the edge go through SetScrollToSpecifyIndex, which re-sorts via
 * GetSortArgs, rebuilds data_table and the grid, and recomputes total_count and step_count.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Data;
using System.Reflection;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable,
        ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation,
        IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable,
        ISendMessageToProcess
    {
        /// <summary>
        /// Dispatches on the pressed key. Branches that fully handle a key return early; the others
        /// fall through to the final clamp on visible_begin. Because the method is async void,
        /// control goes back to WPF at the first await.
        /// </summary>
        async void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Rows per page, taken from the viewport size; paging moves visible_begin by this
            // amount.
            short request_count = (short)manager.portview_size;

            // Page Up. At the top, it wraps to the last scroll position only when wheel wrapping
            // is enabled and there is more than a page of data; otherwise the key is swallowed.
            if (e.Key == Key.Prior)
            {
                if (visible_begin <= 0)
                {
                    if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && total_count > request_count)
                        set_scrollbar_value(total_count - 1);
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Holding left Shift or Ctrl extends the multi-selection before the page
                    // moves.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
                        AddMultiSelecties();

                    // Example: visible_begin 15 with 20 rows per page scrolls to 0 rather than -5.
                    set_scrollbar_value(Math.Max(0, visible_begin - request_count));//Math.Max是防止跳到负数
                    e.Handled = true;

                    // On auto-repeat the grid is cleared and pushes are stopped instead of
                    // requesting at every step; is_need_request_after_repeat_keydown records that
                    // a request is still owed.
                    if (e.IsRepeat && visible_begin > 0)
                    {
                        is_need_request_after_repeat_keydown = true;
                        PushStop();
                        empty_security_grid_with_index();
                        return;
                    }
                }

                // Reached after a normal page move or after wrapping to the end; loads the rows
                // for the new visible_begin.
                request_securites();
            }
            else if (e.Key == Key.Next)
            {
                // Page Down counts as being at the end when another page would pass the last
                // index. Example: total_count 100, 20 rows, visible_begin 85 gives 105 > 99, so
                // the view wraps to 0 or the key is swallowed.
                if (visible_begin + request_count > total_count - 1)
                {
                    if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && total_count > request_count)
                        set_scrollbar_value(0);
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
                        AddMultiSelecties();

                    set_scrollbar_value(visible_begin + request_count);
                    e.Handled = true;

                    // Unlike Page Up, the repeat path here does not also require visible_begin >
                    // 0.
                    if (e.IsRepeat)
                    {
                        is_need_request_after_repeat_keydown = true;
                        PushStop();
                        empty_security_grid_with_index();
                        return;
                    }
                }

                request_securites();
            }
            else if(e.IsKeyPack(Key.J,ModifierKeys.Alt,ModifierKeys.Control))
            {
                ShowTradeNode();
            }
            else if (e.IsKeyPack(Key.D4, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad4, ModifierKeys.Control))
            {
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
                //这时以，先通知主窗体，让主窗体通知其它非是widget.因为toppage的计算是依赖主窗体的

                WeldalioWindow window = WeldalioWindow.GetParentWindow(this);
                if (window != null)
                {
                    // The row and column counts give the multi-stock page its layout; the event is
                    // raised only when a parent window is found, while the page switch runs either
                    // way.
                    window.WeldalioRaiseEvent(RaseEventType.InternalRaseEvent, new MutiStockCountChangeArgs() { row = 2, col = 2 });
                }
                goto_multi_stock_page();
                // Records the shortcut use with a tag that names the layout.
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.ShortCutKey,
                    BratenorBurying.Invisible, "4图", "多股同列");
                e.Handled = true;
            }
            else if (e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control))
            {
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
                WeldalioWindow window = WeldalioWindow.GetParentWindow(this);
                if (window != null)
                {
                    window.WeldalioRaiseEvent(RaseEventType.InternalRaseEvent, new MutiStockCountChangeArgs() { row = 3, col = 3 });
                }
                goto_multi_stock_page();
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.ShortCutKey,
                    BratenorBurying.Invisible, "9图", "多股同列");
                e.Handled = true;
            }
            else if (e.IsKeyPack(Key.D6, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad6, ModifierKeys.Control))
            {
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
                WeldalioWindow window = WeldalioWindow.GetParentWindow(this);
                if (window != null)
                {
                    window.WeldalioRaiseEvent(RaseEventType.InternalRaseEvent, new MutiStockCountChangeArgs() { row = 4, col = 4 });
                }
                goto_multi_stock_page();
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.ShortCutKey, 
                    BratenorBurying.Invisible, "16图", "多股同列");
                e.Handled = true;
            }
            else if(e.IsKeyPack(Key.R, ModifierKeys.Control))
            {
                var window = BelongsWindow.Current.getWindow();
                window.Visibility = Visibility.Visible;
                await set_belongs_header(true);
                // Removing the handler before adding it keeps exactly one Loaded subscription,
                // however many times Ctrl+R is pressed.
                window.Loaded -= set_belongs_header;
                window.Loaded += set_belongs_header;
                window = null;
            }
            else if (e.IsKeyPackSpecialAlt(Key.Q,ModifierKeys.Alt))
            {
                ShowStickyWindow();
            }
            else if (e.Key == Key.Up)
            {
                if (total_count <= request_count && data_grid.SelectedIndex == 0)
                {
                    bool scollcheck = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    // In main-and-follow percentage mode, wrapping is turned off whatever the
                    // setting says.
                    var flag = MainAndFollow != null && weldalio_func == weldalio_function.Clicked_To_Percentage;
                    if (flag) scollcheck = false;
                    if (scollcheck)
                    {
                        set_scrollbar_value(0);
                        // Example: with total_count 8 and 20 rows per page, row index 7 is
                        // selected.
                        data_grid.SelectedIndex = total_count - 1;
                    }
                    e.Handled = true;
                    return;
                }

                // Second case: the first row is selected at the top of a longer list. With
                // wrapping, the view jumps to the end and the last visible row is selected. This
                // path does not return, so it also resets followcode and requests data.
                if (data_grid.SelectedIndex == 0 && visible_begin == 0)
                {
                    bool scollcheck = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    var flag = MainAndFollow != null && weldalio_func == weldalio_function.Clicked_To_Percentage;
                    if (flag) scollcheck = false;
                    if (scollcheck)
                    {
                        set_scrollbar_value(total_count - 1);
                        data_grid.SelectedIndex = request_count - 1;
                    }
                }
                else if (data_grid.SelectedIndex > 0)
                {
                    data_grid.SelectedIndex--;
                    e.Handled = true;
                    return;
                }
                else
                {
                    // Fourth case: the first visible row is selected below the top. A main-only
                    // link (Item1 set, Item2 not) in percentage mode re-sorts and rebuilds the
                    // grid instead of scrolling one row.
                    if (MainAndFollow != null && MainAndFollow.Item1 && !MainAndFollow.Item2 && weldalio_func == weldalio_function.Clicked_To_Percentage)
                    {
                        e.Handled = true;
                        // Returns without moving while visible_begin is at most request_count.
                        // Example with 20 rows: visible_begin 20 gives 19 < 20, so it stops.
                        if (visible_begin - 1 < request_count)
                            return;
                        await SetScrollToSpecifyIndex(visible_begin - 1, request_count, GetSortArgs);
                        // After the rebuild, the follow scroll index is placed one page above
                        // visible_begin when that value is not negative.
                        if (visible_begin - request_count >= 0)
                            SetScrollIndexByValue(visible_begin - request_count);
                        e.Handled = true;
                        return;
                    }
                    // Otherwise scrolls up one row, never below 0.
                    set_scrollbar_value(Math.Max(0, visible_begin - 1));
                }

                // followcode is reset once the view has moved.
                followcode = Security.BadSecurity;
                e.Handled = true;
                if (e.IsRepeat && visible_begin > 0)
                {
                    is_need_request_after_repeat_keydown = true;
                    PushStop();
                    empty_security_grid_with_index();
                    return;
                }
                else
                    request_securites();
            }
            else if (e.Key == Key.Down)
            {
                // First case: all data fits on one page and the last row is selected; with
                // wrapping, the selection returns to row 0.
                if (total_count <= request_count && data_grid.SelectedIndex == total_count - 1)
                {
                    bool scollcheck = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    var flag = MainAndFollow != null && weldalio_func == weldalio_function.Clicked_To_Percentage;
                    if (flag) scollcheck = false;
                    if (scollcheck)
                    {
                        if(MainAndFollow != null && weldalio_func == weldalio_function.Clicked_To_Percentage)
                        {
                            // Main-only link: rebuilds through SetScrollToSpecifyIndex starting
                            // past step_count, the position computed by the previous rebuild.
                            if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                            {
                                e.Handled = true;
                                if (visible_begin + request_count > total_count)
                                    return;

                                await SetScrollToSpecifyIndex(visible_begin + step_count + 1, request_count, GetSortArgs);
                                if (visible_begin - request_count >= 0)
                                    SetScrollIndexByValue(visible_begin - request_count + 1);
                                e.Handled = true;
                                return;
                            }
                            else if(MainAndFollow.Item1 && MainAndFollow.Item2)
                            {
                                e.Handled = true;
                                if (visible_begin + 2 * request_count >= total_count)
                                    return;

                                // Given the check above, this holds only when exactly one row
                                // remains past two pages, so rest is 1. Example: total_count 41,
                                // 20 rows, visible_begin 0: 40 < 41 and 41 - 40 = 1, so the follow
                                // index goes to 20 and the scrollbar to 1.
                                if(total_count - (visible_begin + 2 * request_count) <= 1)
                                {
                                    var rest = total_count - visible_begin - 2 * request_count;
                                    SetScrollIndexByValue(visible_begin + request_count);
                                    set_scrollbar_value(visible_begin + rest);
                                    e.Handled = true;
                                }
                                return;
                            }
                            else
                            {  
                                set_scrollbar_value(0);
                                data_grid.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            // Without the main-and-follow link, wraps to the top and selects the
                            // first row.
                            set_scrollbar_value(0);
                            data_grid.SelectedIndex = 0;
                        }
                        
                    }

                    e.Handled = true;
                    return;
                }
                else if (data_grid.SelectedIndex == data_table.Rows.Count - 1 && visible_begin + request_count > total_count - 1)
                {
                    bool scollcheck = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    var flag = MainAndFollow != null && weldalio_func == weldalio_function.Clicked_To_Percentage;
                    if (flag) scollcheck = false;
                    if (scollcheck)
                    {
                        set_scrollbar_value(0);
                        data_grid.SelectedIndex = 0;
                    }
                }
                else if (data_grid.SelectedIndex < data_table.Rows.Count - 1)
                {
                    data_grid.SelectedIndex++;
                    e.Handled = true;
                    return;
                }
                else
                {
                    // Fourth case: the last loaded row is selected; when the view is at the end,
                    // nothing moves.
                    if (visible_begin + request_count > total_count - 1)
                    {
                        e.Handled = true;
                        return;
                    }

                    // Main-only link in percentage mode rebuilds from visible_begin + 1 and places
                    // the follow scroll index one page back, plus one.
                    if (MainAndFollow != null && MainAndFollow.Item1 && !MainAndFollow.Item2 && weldalio_func == weldalio_function.Clicked_To_Percentage)
                    {
                        e.Handled = true;
                        if (visible_begin + request_count > total_count)
                            return;
                        await SetScrollToSpecifyIndex(visible_begin + 1, request_count, GetSortArgs);
                        if (visible_begin - request_count >= 0)
                            SetScrollIndexByValue(visible_begin - request_count + 1);
                        e.Handled = true;
                        return;
                    }
                    else if (MainAndFollow != null && MainAndFollow.Item1 && MainAndFollow.Item2 && weldalio_func == weldalio_function.Clicked_To_Percentage)
                    {
                        e.Handled = true;
                        if (visible_begin + 2 * request_count >= total_count)
                            return;

                        if (total_count - (visible_begin + 2 * request_count) <= 1)
                        {
                            var rest = total_count - visible_begin - 2 * request_count;
                            SetScrollIndexByValue(visible_begin + request_count);
                            set_scrollbar_value(visible_begin + rest);
                            e.Handled = true;
                        }
                        else
                        {
                            set_scrollbar_value(visible_begin + 1);
                        }
                        return;
                    }

                    // Plain case: scrolls down one row.
                    set_scrollbar_value(visible_begin + 1);
                }

                followcode = Security.BadSecurity;
                e.Handled = true;
                // Same repeat handling as Page Down: the grid is cleared and the request is
                // deferred.
                if (e.IsRepeat)
                {
                    is_need_request_after_repeat_keydown = true;
                    PushStop();
                    empty_security_grid_with_index();
                    return;
                }
                else
                    request_securites();
            }
            else if (e.Key.IsOneOf(Key.Return, Key.F5))// 查看
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Keyboard, BratenorUserInput.ShortCutKey);
                go_to_quotation_page();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.F1)//价量分布
            {
                go_to_price_volume_distribution_page();
                return;
            }
            else if (e.Key == Key.F2)
            {
                go_to_price_volume_distribution_page();
                return;
            }
            else if (e.Key.IsOneOf(Key.Insert, Key.Delete))// 自选股增减
            {
                // Insert and Delete act on the selected securities; request_securites runs even
                // when nothing is selected.
                List<Security> secs = get_selected_securities();
                if (secs.Count > 0)
                {
                    if (e.Key == Key.Insert)
                    {
                        // When this setting is "true", each security goes through SelfStock.Add
                        // one at a time; otherwise the whole list is passed to AddRange in one
                        // call.
                        if(personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                        {  
                            foreach (var q in secs)
                            {
                                SelfStock.Add(q, true);
                            }
                        }                      
                        else
                        {
                            SelfStock.AddRange(secs, true);
                        }
                    }
                    else
                    {
                        // Delete removes the securities from the current block when _block is a
                        // block-stock one, and from the favourites otherwise.
                        if (_block.isBlockStockId)
                        {
                            BlockStockManager.current.DelSecurityToBlock(_block.id, secs);
                        }
                        else
                        {
                            SelfStock.RemoveRange(secs);
                        }
                    }

                    // The default selection is restored after the list has changed.
                    set_defaut_selectItem();
                }
                request_securites();
            }
            else if (e.Key == Key.Left)
            {
                // Left and Right scroll the grid columns horizontally and do not touch the rows.
                scroll_data_grid_to_left();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                scroll_data_grid_to_right();
                e.Handled = true;
                return;
            }

            // Guard for branches that fall through: a negative visible_begin is reset to 0.
            if (visible_begin < 0)
                set_scrollbar_value(0);
        }

        #region 根据主联动和从动联动协程排序中的情况调整从动联动快速上滑和下滑的效果

        /// <summary>
        /// Supplies the security order for SetScrollToSpecifyIndex. It returns the sorted list when
        /// there is more than one page and sort arguments from the last load exist. It returns the
        /// unsorted Securites when everything fits on one page, and null when no sort arguments
        /// were recorded.
        /// </summary>
        private async Task<List<Security>> GetSortArgs()
        {
            Dictionary<Security, Dictionary<Field, FieldValue>> results = null;

            // 取消已经停止的任务
            Request.CancelUnnecessaryRequest();
            // In cross-group mode the group list is fetched and its sort key reloaded first;
            // otherwise the widget's own Securites are used.
            short request_count = (short)manager.portview_size;

            //重新排序网络上的所有数据
            List<Security> groupsecurites = (BlockStockInfo.IsModCrossGroupSecurity(extern_weldalio_function))
                ? await GetAuxiliary2SecuritiesAndReloadSortKey()
                : Securites
            ;

            results = SetParameterToPublicField(request_count, groupsecurites, false, results).Item2;
            
            // A sort request is needed only when total_count is larger than one page.
            bool need_request_sort = (total_count > request_count);
            var parameter = (count: (int)request_count, begin: 0);
            // Looks up the sort arguments of the last load for a page that starts at 0 with
            // request_count rows.
            SortArgs sort_args = Request.GetLastLoadSortArgs(parameter);

            //请求计算结果
            if (need_request_sort && sort_args != null)
                return await GetSortedSecuritiesAndReloadSortKey(sort_args, groupsecurites, true);
            else if (!need_request_sort && sort_args != null)
                return Securites;
            return null;
        }

        #endregion

        #region 主从联动平滑滚动

        /// <summary>
        /// Rebuilds the grid from a re-sorted list. It takes the order from the delegate, binds a
        /// fresh DataTable filled from cached field values and repopulates the view. It then
        /// recomputes step_count as the position of mStockSecurity.
        /// </summary>
        public async Task SetScrollToSpecifyIndex(double MainSelectIndex, int viewrows, Func<Task<List<Security>>> GetSortArgs)
        {
            Dictionary<Security, Dictionary<Field, FieldValue>> results;

            var _sortedsecurites = await GetSortArgs();
            request_securities = _sortedsecurites;
            // total_count becomes the number of possible top rows. Example: 50 securities with 20
            // view rows gives 31; 19 or fewer securities give 0.
            total_count = (short)Math.Max((_sortedsecurites.Count - viewrows) + 1, 0);
            // Builds the rows from field values already cached for these securities.
            var dic_security_fieldvalue = Request.GetCachedData(request_securities, manager.fields);//重头 
            results = generate_result(dic_security_fieldvalue);

            DataTable dataTable = GetDataTable(results);
            this.data_table = dataTable;
            this.data_grid.ItemsSource = dataTable.DefaultView;
            // Column widths are set over all result rows; this header handler is passed only when
            // visible_begin > 0.
            var func = new Action(() => { set_column_width(results, 0, results.Count); });

            if (visible_begin > 0)
                await populate_grid_on_view_change(data_table, Fields, true, dataTable.Rows.Count, handle_header: func, type_params: HandleFieldParams.get_parameter_by_weldalio_func(weldalio_func, is_main_follow_link, 1));
            else
                await populate_grid_on_view_change(data_table, Fields, true, dataTable.Rows.Count, type_params: HandleFieldParams.get_parameter_by_weldalio_func(weldalio_func, is_main_follow_link, 1));        

            // step_count and not_insert_empty_data_before_populate are reset only after population
            // has finished.
            step_count = 0;
            not_insert_empty_data_before_populate = false;
            List<Security> _validtrants = new List<Security>();
            Dictionary<Security, Dictionary<Field, FieldValue>> cachedata = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            // Entries listed by NoEffectiveSecurity are dropped from dic_result before counting;
            // when none are listed, dic_result is used as it stands.
            Dictionary<Security, Dictionary<Field, FieldValue>> NoEffectiveSecurity = Request.NoEffectiveSecurity(this.dic_result);
            if (NoEffectiveSecurity != null && NoEffectiveSecurity.Count() > 0)
            {
                cachedata = dic_result.Where(q => !NoEffectiveSecurity.Keys.Contains(q.Key)).ToDictionary(q => q.Key, q => q.Value);
            }
            else
            {
                cachedata = dic_result;
            }
            // Counts the rows with effective data ahead of mStockSecurity in enumeration order. If
            // it is absent, step_count ends as the full count of those rows.
            foreach (var item in cachedata)
            {
                if ((Security)item.Key == mStockSecurity.Security)
                {
                    break;
                }
                step_count += 1;
            }
        }
        /// <summary>
        /// Same rebuild as the index overload; the two differ only in how step_count is counted.
        /// </summary>
        public async Task SetScrollToSpecifyIndex(Security MainSelect, int viewrows, Func<Task<List<Security>>> GetSortArgs)
        {
            Dictionary<Security, Dictionary<Field, FieldValue>> results;

            var _sortedsecurites = await GetSortArgs();
            request_securities = _sortedsecurites;
            // Same top-row count as the other overload. Example: 30 securities with 20 view rows
            // gives 11.
            total_count = (short)Math.Max((_sortedsecurites.Count - viewrows) + 1, 0);
            var dic_security_fieldvalue = Request.GetCachedData(request_securities, manager.fields);//重头 
            results = generate_result(dic_security_fieldvalue);

            DataTable dataTable = GetDataTable(results);
            this.data_table = dataTable;
            this.data_grid.ItemsSource = dataTable.DefaultView;
            var func = new Action(() => { set_column_width(results, 0, results.Count); });

            if (visible_begin > 0)
                await populate_grid_on_view_change(data_table, Fields, true, dataTable.Rows.Count, handle_header: func, type_params: HandleFieldParams.get_parameter_by_weldalio_func(weldalio_func, is_main_follow_link, 1));
            else
                await populate_grid_on_view_change(data_table, Fields, true, dataTable.Rows.Count, type_params: HandleFieldParams.get_parameter_by_weldalio_func(weldalio_func, is_main_follow_link, 1));

            step_count = 0;
            not_insert_empty_data_before_populate = false;
            // Same positional count as the double overload, but over dic_result unfiltered.
            foreach (var item in dic_result)
            {                
                if ((Security)item.Key == mStockSecurity.Security)
                {
                    break;
                }
                step_count += 1;
            }
        }

        #endregion
    }
}
