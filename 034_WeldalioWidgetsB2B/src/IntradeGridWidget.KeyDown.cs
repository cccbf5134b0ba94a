/*
 * Turns key presses on the security grid into paging, row moves, page jumps and favourites edits,
 * and builds custom-sorted security lists for the grid. on_grid_key_down reads the scroll position
 * from visible_begin and total_count and the page size from the manager. It moves the scrollbar
 * with set_scrollbar_value, then either calls request_securites or, for auto-repeated keys, sets
 * is_need_request_after_repeat_keydown, calls PushStop and empties the grid.
 * request_custom_sorted_securities picks the securities for the current block, fetches the sort
 * field's realtime values, orders them on a worker thread and passes the result to
 * handle_security_list_request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.ISecuritiesSettable, Weldalio.Sdk.ModuleModel.IFieldsSettable, Weldalio.Sdk.ModuleModel.ISecurityCastable, Weldalio.Sdk.ModuleModel.IBlockSettable, Weldalio.Sdk.ModuleModel.ISecuritySettable, Weldalio.Sdk.ModuleModel.ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable, Weldalio.Sdk.ModuleModel.IMarketSupportable, Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.ILocalSecuritiesSettable, Weldalio.Sdk.IIntradeBoardTypeSettable, Weldalio.Sdk.ModuleModel.IBelongsLocation, Weldalio.Sdk.ModuleModel.IConstituentStock, Weldalio.Sdk.ModuleModel.IGridConf, Weldalio.Sdk.ModuleModel.ISecondCastGroup, Weldalio.Sdk.ModuleModel.IIndexSettable, Weldalio.Sdk.ModuleModel.IScollToSpecifyIndex, Weldalio.Sdk.ModuleModel.IMainAndFollow, Weldalio.Sdk.ModuleModel.ISetStockPoolDataSettable, Weldalio.Sdk.ModuleModel.IShanghaiFuturesGettabe, Weldalio.UI.IWeekEventLanguage, Weldalio.Sdk.IIntradeLocalDataSettable, Weldalio.Sdk.ModuleModel.ISecuritiesChangedable, Weldalio.Sdk.ModuleModel.IGotoMainWindow, Weldalio.Sdk.ModuleModel.IFrozenColumnCountSettable, Weldalio.Sdk.ILocalDataChanged, Weldalio.Sdk.IIntradeQueryCountSettable, Weldalio.Sdk.ModuleModel.ISecurityGridVScrollPositionChanged, Weldalio.Sdk.IIntradeGridMenuItems, Weldalio.Sdk.IIntradeRequestFields, Weldalio.Sdk.ModuleModel.ISecurityGridConfig, Weldalio.Sdk.ModuleModel.ISetSecurityGridUI, Weldalio.Sdk.IIntradeGridMouseEvents
    {
        /// <summary>
        /// Branches are tested in order and only the first match runs. Branches that do not return
        /// fall through to the final check, which resets a negative visible_begin to 0.
        /// </summary>
        private async void on_grid_key_down(KeyEventArgs e)
        {
            // The viewport size, narrowed to short, is the step for PageUp and PageDown and the
            // limit used by the wrap-around checks below.
            short page_size = (short)manager.portview_size;
            if (e.Key == Key.PageUp)
            {
                // Already at the top. If the scroll_wheel option is "true" and there is more than
                // one page, PageUp wraps by passing total_count - 1 as the new position: 250 rows
                // gives 249. Otherwise the key is swallowed and nothing is requested.
                if (visible_begin <= 0)
                {
                    if (Weldalio.Sdk.personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && total_count > page_size)
                    {
                        set_scrollbar_value(total_count - 1, true);
                    }
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Holding left Shift or left Ctrl while paging calls AddMultiSelecties before
                    // the view moves.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        AddMultiSelecties();
                    }

                    // Example: visible_begin 45 and page_size 20 give 25; visible_begin 10 would
                    // give -10, which Math.Max clamps to 0.
                    set_scrollbar_value(Math.Max(0, visible_begin - page_size), true);
                    e.Handled = true;
                    // A held key only scrolls. The fetch is deferred through
                    // is_need_request_after_repeat_keydown, PushStop is called and the grid is
                    // emptied, so each step does not trigger its own request. If visible_begin is
                    // no longer above 0 here, the repeat falls through and requests at once.
                    if (e.IsRepeat && visible_begin > 0)
                    {
                        is_need_request_after_repeat_keydown = true;
                        PushStop();
                        empty_security_grid_with_index();
                        return;
                    }
                }

                // Reached after a wrap or a non-repeated page move, and loads the rows for the new
                // position.
                request_securites();
            }
            else if (e.Key == Key.PageDown)
            {
                // End-of-list test. With visible_begin 80, page_size 20 and total_count 100, 100 >
                // 99, so the view already shows the last row. The key then wraps to row 0 if the
                // option is on and there is more than a page, and is swallowed otherwise.
                if (visible_begin + page_size > total_count - 1)
                {
                    if (Weldalio.Sdk.personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && total_count > page_size)
                    {
                        set_scrollbar_value(0, true);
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

                    // No clamp is needed here because the test above guarantees visible_begin +
                    // page_size <= total_count - 1; for example, 60 + 20 = 80 is at most 99.
                    set_scrollbar_value(visible_begin + page_size, true);
                    e.Handled = true;
                    // Unlike PageUp, every repeat defers the request, with no position check.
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
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.J, ModifierKeys.Alt, ModifierKeys.Control))
            {
                // J combined with the Alt and Control modifiers, as matched by IsKeyPack, calls
                // ShowTradeNode.
                ShowTradeNode();
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.D4, ModifierKeys.Control) || Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad4, ModifierKeys.Control))
            {
                // Ctrl+4, on the main row or the numpad, switches to the multi-stock page and
                // raises OnMaximizeWindow with a 2 by 2 layout. The Ctrl+9 and Ctrl+6 branches
                // below do the same with 3 by 3 and 4 by 4.
                Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.MultiStockPage, null);
                Weldalio.UI.Controls.WeldalioWindow window = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this);
                // The event normally goes to the window that hosts this grid. _IsgotoMainWindow
                // redirects it to the application's main window, and if that window is not a
                // WeldalioWindow the cast yields null and no event is raised.
                if (_IsgotoMainWindow)
                {
                    window = Application.Current.MainWindow as Weldalio.UI.Controls.WeldalioWindow;
                }

                if (window != null)
                {
                    window.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.OnMaximizeWindow, new Weldalio.Sdk.MutiStockCountChangeArgs()
                    {
                        col = 2,
                        row = 2
                    });
                }

                goto_multi_stock_page();
                // Reports the shortcut to WeldalioBratenor with a fixed id and labels; each layout
                // branch passes its own id.
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24975, Weldalio.Sdk.BratenorInputDevice.Keyboard, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.ActivateModule, "4图", "多股同列");
                e.Handled = true;
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.D9, ModifierKeys.Control) || Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad9, ModifierKeys.Control))
            {
                // Same sequence as Ctrl+4, with a 3 by 3 layout and its own report id.
                Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.MultiStockPage, null);
                Weldalio.UI.Controls.WeldalioWindow window = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this);
                if (_IsgotoMainWindow)
                {
                    window = Application.Current.MainWindow as Weldalio.UI.Controls.WeldalioWindow;
                }

                if (window != null)
                {
                    window.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.OnMaximizeWindow, new Weldalio.Sdk.MutiStockCountChangeArgs()
                    {
                        col = 3,
                        row = 3
                    });
                }

                goto_multi_stock_page();
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24958, Weldalio.Sdk.BratenorInputDevice.Keyboard, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.ActivateModule, "9图", "多股同列");
                e.Handled = true;
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.D6, ModifierKeys.Control) || Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.NumPad6, ModifierKeys.Control))
            {
                // Same sequence as Ctrl+4, with a 4 by 4 layout and its own report id.
                Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.MultiStockPage, null);
                Weldalio.UI.Controls.WeldalioWindow window = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this);
                if (_IsgotoMainWindow)
                {
                    window = Application.Current.MainWindow as Weldalio.UI.Controls.WeldalioWindow;
                }

                if (window != null)
                {
                    window.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.OnMaximizeWindow, new Weldalio.Sdk.MutiStockCountChangeArgs()
                    {
                        col = 4,
                        row = 4
                    });
                }

                goto_multi_stock_page();
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24877, Weldalio.Sdk.BratenorInputDevice.Keyboard, Weldalio.Sdk.BratenorUserInput.Click, Weldalio.Sdk.BratenorBurying.ActivateModule, "16图", "多股同列");
                e.Handled = true;
            }
            else if (Weldalio.UI.Controls.KeyEventArgsExtension.IsKeyPack(e, Key.R, ModifierKeys.Control))
            {
                // Ctrl+R shows the window from BelongsWindow and fills its header at once.
                // Removing set_belongs_header from Loaded before adding it keeps only one
                // subscription from this handler, however often Ctrl+R is pressed.
                Weldalio.UI.Controls.WeldalioWindow belongs_window = Weldalio.Sdk.Controls.BelongsWindow.Current.getWindow();
                belongs_window.Visibility = Visibility.Visible;
                await set_belongs_header(true);
                belongs_window.Loaded -= new RoutedEventHandler(set_belongs_header);
                belongs_window.Loaded += new RoutedEventHandler(set_belongs_header);
            }
            else if (e.Key == Key.Up)
            {
                // All rows fit in one page and the first row is selected. With scroll_wheel on,
                // the selection wraps to the last row, total_count - 1. In every case the key is
                // consumed without a request.
                if (total_count <= page_size && data_grid.SelectedIndex == 0)
                {
                    if (Weldalio.Sdk.personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true")
                    {
                        set_scrollbar_value(0, true);
                        data_grid.SelectedIndex = total_count - 1;
                    }

                    e.Handled = true;
                    return;
                }

                // At the very top of a list longer than a page. With the option on, the view wraps
                // to the end and the last visible row, page_size - 1, is selected. With it off,
                // nothing moves, but the code still falls through to the request below.
                if (data_grid.SelectedIndex == 0 && visible_begin == 0)
                {
                    if (Weldalio.Sdk.personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true")
                    {
                        set_scrollbar_value(total_count - 1, true);
                        data_grid.SelectedIndex = page_size - 1;
                    }
                }
                else
                {
                    // Moving within the visible rows only changes the selection, so no scroll and
                    // no request are needed.
                    if (data_grid.SelectedIndex > 0)
                    {
                        data_grid.SelectedIndex = data_grid.SelectedIndex - 1;
                        e.Handled = true;
                        return;
                    }

                    // The first visible row is selected but rows exist above it, so the window
                    // shifts up by one row.
                    set_scrollbar_value(Math.Max(0, visible_begin - 1), true);
                }

                // followcode is reset to BadSecurity on every path that reaches the request.
                followcode = Weldalio.Core.Security.BadSecurity;
                e.Handled = true;
                if (e.IsRepeat && visible_begin > 0)
                {
                    is_need_request_after_repeat_keydown = true;
                    PushStop();
                    empty_security_grid_with_index();
                    return;
                }

                request_securites();
            }
            else if (e.Key == Key.Down)
            {
                // Mirror of the Up case: all rows fit and the last row is selected, so the
                // selection wraps to 0 when the option is on.
                if (total_count <= page_size && data_grid.SelectedIndex == total_count - 1)
                {
                    if (Weldalio.Sdk.personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true")
                    {
                        set_scrollbar_value(0, true);
                        data_grid.SelectedIndex = 0;
                    }

                    e.Handled = true;
                    return;
                }

                // The last-row test uses data_table.Rows.Count, the rows actually loaded, while
                // the end-of-list test matches the PageDown test. Both must hold before Down wraps
                // to the top.
                if (data_grid.SelectedIndex == data_table.Rows.Count - 1 && visible_begin + page_size > total_count - 1)
                {
                    if (Weldalio.Sdk.personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true")
                    {
                        set_scrollbar_value(0, true);
                        data_grid.SelectedIndex = 0;
                    }
                }
                else
                {
                    // Inside the loaded rows, Down only moves the selection.
                    if (data_grid.SelectedIndex < data_table.Rows.Count - 1)
                    {
                        data_grid.SelectedIndex = data_grid.SelectedIndex + 1;
                        e.Handled = true;
                        return;
                    }

                    // The last loaded row is selected, but the window already reaches the end of
                    // the list, so nothing moves.
                    if (visible_begin + page_size > total_count - 1)
                    {
                        e.Handled = true;
                        return;
                    }

                    // Scrolls the window down by one row so the next security comes into view.
                    set_scrollbar_value(visible_begin + 1, true);
                }

                followcode = Weldalio.Core.Security.BadSecurity;
                e.Handled = true;
                // Any repeat defers the request, as with PageDown.
                if (e.IsRepeat)
                {
                    is_need_request_after_repeat_keydown = true;
                    PushStop();
                    empty_security_grid_with_index();
                    return;
                }

                request_securites();
            }
            else if (Weldalio.UI.Controls.KeyExtension.IsOneOf(e.Key, Key.Enter, Key.F5))
            {
                // Enter and F5 record a goto_page operation before opening the quotation page.
                Weldalio.Sdk.BratenorData.add_cur_to_module_op("goto_page", Weldalio.Sdk.BratenorInputDevice.Keyboard, Weldalio.Sdk.BratenorUserInput.Click);
                go_to_quotation_page();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.F1)
            {
                // F1 and F2 both open the price-volume distribution page and leave e.Handled
                // unset.
                go_to_price_volume_distribution_page();
                return;
            }
            else if (e.Key == Key.F2)
            {
                go_to_price_volume_distribution_page();
                return;
            }
            else if (Weldalio.UI.Controls.KeyExtension.IsOneOf(e.Key, Key.Insert, Key.Delete))
            {
                // Insert adds the selected securities to SelfStock. Delete removes them from the
                // current block if it is a self or strategy block, and from SelfStock otherwise.
                List<Weldalio.Core.Security> selected = get_selected_securities();
                if (selected.Count > 0)
                {
                    if (e.Key == Key.Insert)
                    {
                        // With the function_set/myfavourte/up option set to "true", each security
                        // is added on its own in selection order; otherwise AddRange adds the
                        // whole list in one call.
                        if (Weldalio.Sdk.personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                        {
                            foreach (Weldalio.Core.Security security in selected)
                            {
                                Weldalio.Sdk.NewProtocol.SelfStock.Add(security, true);
                            }
                        }
                        else
                        {
                            Weldalio.Sdk.NewProtocol.SelfStock.AddRange(selected, true);
                        }
                    }
                    else if (Weldalio.Sdk.BlockExtension.IsSelfBlockOrStrategyBlock(_block))
                    {
                        // Removal is applied to the block by its id, and then
                        // BlockStockManager.NotifyUpdate is called.
                        Weldalio.Sdk.BlockStockManager.current.DelSecurityToBlock(_block.id, selected);
                        Weldalio.Sdk.BlockStockManager.current.NotifyUpdate();
                    }
                    else
                    {
                        Weldalio.Sdk.NewProtocol.SelfStock.RemoveRange(selected);
                    }

                    // The selection is reset only when something was selected, but
                    // request_securites runs even for an empty selection and reloads the grid.
                    set_defaut_selectItem();
                }

                request_securites();
            }
            else if (e.Key == Key.Left)
            {
                // Scrolls the grid horizontally. For call or put option grids, the new
                // HorizontalOffset is passed to OptionHScrollMoved, which is skipped while
                // scrollView is null.
                scroll_data_grid_to_left();
                if (is_calloption || is_putoption)
                {
                    if (scrollView != null)
                    {
                        OptionHScrollMoved(scrollView.HorizontalOffset);
                    }
                }

                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right)
            {
                // Mirror of Left: scrolls right and, on option grids, forwards the offset in the
                // same way.
                scroll_data_grid_to_right();
                if (is_calloption || is_putoption)
                {
                    if (scrollView != null)
                    {
                        OptionHScrollMoved(scrollView.HorizontalOffset);
                    }
                }

                e.Handled = true;
                return;
            }

            // Reached after branches that do not return, such as Ctrl+4, Ctrl+R, Insert or Delete,
            // and non-repeated moves.
            if (visible_begin < 0)
            {
                set_scrollbar_value(0, true);
            }
        }

        /// <summary>
        /// Returns false when no securities can be found, and true once a sorted list has been
        /// handed to handle_security_list_request. visible_row_count is used only when the list has
        /// to come from the data center.
        /// </summary>
        private async Task<bool> request_custom_sorted_securities(Weldalio.Core.SortArgs grid_sort_args, short visible_row_count)
        {
            try
            {
                List<Weldalio.Core.Security> securities = new List<Weldalio.Core.Security>();
                // The first matching source is used. In order: block custom sorting unless this is
                // a market request, market custom sorting for market blocks, the local list for
                // main-contract, option or special grids, favourites, self or strategy blocks, and
                // recent securities.
                if (is_block_custom_sorting && !is_market_request)
                {
                    securities = Weldalio.Sdk.good_future_compare_data.instance.get_stock_list(_block);
                }
                else if (is_market_custom_sorting)
                {
                    if (Weldalio.Core.BlockExtension.isMarketBlock(_block))
                    {
                        // get_block_market fills market through its ref parameter before the
                        // market list is looked up.
                        Weldalio.Core.Market market = null;
                        get_block_market(_block, ref market);
                        securities = Weldalio.Sdk.market_future_compare_data.instance.get_stock_list(market);
                    }
                }
                else if (is_MainContractorKind || is_quamevik_for_option || is_special_grid)
                {
                    securities = _local_securities;
                }
                else if (_block.Equals(Weldalio.Core.Blocks.my_favourite))
                {
                    securities = await GetSelfSecurities();
                }
                else if (Weldalio.Sdk.BlockExtension.IsSelfBlockOrStrategyBlock(_block))
                {
                    // Null or bad codes are dropped from self and strategy blocks before sorting.
                    securities = Weldalio.Sdk.BlockStockManager.current.GetBlockSecurities(_block.id).Where(delegate(Weldalio.Core.Security code)
                    {
                        return !Weldalio.Core.Security.IsNullOrBad(code);
                    }).ToList();
                }
                else if (_block == Weldalio.Core.Blocks.my_recent)
                {
                    securities = Weldalio.Sdk.Internals.UserConfig.Current.securities;
                }

                // No source matched, or the matched source was empty. The data center is asked for
                // a sorted slice of the block that starts at visible_begin, spans
                // visible_row_count rows, and uses the grid's sort_order_type and sort_field.
                if (securities.Count == 0)
                {
                    Weldalio.Core.SortArgs sort_args = new Weldalio.Core.SortArgs(visible_begin, visible_row_count, sort_order_type, sort_field, Weldalio.Core.ExcludeOption.None, null, Weldalio.Core.ExcludeBlockIds.None);
                    Weldalio.Core.Protocols.DataResponseV2 sorted_response = await Weldalio.Core.DataCenterExtension.RequestSortedCollectionV2(Weldalio.Sdk.NewProtocol.DataCenter, _block.id, sort_args, "", null);
                    securities = new Weldalio.Core.SortedCollectionReplyData(sorted_response, sort_args).securities;
                }

                // Still empty, so false is returned and nothing is passed to
                // handle_security_list_request.
                if (!securities.Any())
                {
                    return false;
                }

                // Only the sort field is requested for each security, since ordering needs no
                // other value.
                IEnumerable<Weldalio.Core.Protocols.DataResponseV2> rsp_v2 = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, securities, new List<Weldalio.Core.QuoteField>() { sort_field as Weldalio.Core.QuoteField }, "", null, "");
                // Parsing the reply and ordering run inside Task.Run, and
                // handle_security_list_request is called after the await completes.
                Weldalio.Core.SortedCollectionReplyData reply = await Task.Run(() =>
                {
                    Weldalio.Core.RealtimeReplyData realtime = new Weldalio.Core.RealtimeReplyData(rsp_v2, new List<Weldalio.Core.QuoteField>() { sort_field as Weldalio.Core.QuoteField }, null);
                    // When sorting by futures_price_diff, three fixed codes are removed from the
                    // realtime data, if present, so they are left out of the ordering.
                    if (sort_field.Equals(Weldalio.Core.QuoteFields.futures_price_diff) && realtime.data != null && realtime.data.Count > 0)
                    {
                        realtime.data.Remove(Weldalio.Core.Security.FromString("USHI1B0016"));
                        realtime.data.Remove(Weldalio.Core.Security.FromString("USHI1B0905"));
                        realtime.data.Remove(Weldalio.Core.Security.FromString("USZI399300"));
                    }

                    // Ordering uses grid_sort_args from the caller, not the sort_args built for
                    // the fallback request. The reply carries both the ordered securities and
                    // their total.
                    Weldalio.Sdk.OrderedResult ordered = Weldalio.Sdk.good_future_compare_data.instance.OrderBy(realtime.data, grid_sort_args);
                    return new Weldalio.Core.SortedCollectionReplyData(ordered.Securities, ordered.Total);
                });
                handle_security_list_request(reply);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown, so a failed request reaches the caller instead of
                // returning false.
                throw ex;
            }

            return true;
        }
    }
}
