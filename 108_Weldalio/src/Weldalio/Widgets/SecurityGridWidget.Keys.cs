/*
 * Handles keyboard input for a grid of securities and fetches one sorted page of securities.
 * PageUp/PageDown and the Up/Down arrows move through the list by page or by row, and can wrap
 * from one end to the other when the LoopPage setting is on. The arrow keys behave differently
 * when MainAndFollow is set and the function is wind_curve. Other shortcuts open multi-stock
 * layouts, the belongs and sticky windows, quotation pages, Insert/Delete block editing and
 * horizontal scrolling. The handlers share the grid's scroll state (visible_begin, total_count,
 * the selected row) and always move the scrollbar before calling request_securites. On
 * auto-repeated paging keys they skip the request, set is_need_request_after_repeat_keydown and
 * empty the grid instead.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table;
using Weldalio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using SortArgs = Weldalio.Table.SortArgs;

using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

using PageNames = Weldalio.Context.Misc.PageNames;
using good_future_compare_data = Weldalio.Common.good_future_compare_data;
using WeldalioWindow = Weldalio.UI.Controls.WeldalioWindow;
using static Weldalio.UI.Controls.ControlExtension;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable
            , ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp,
        ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable,
        IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation,
        IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable,
        IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe,
        IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable,
        ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI,
        ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, Weldalio.UI.INewThemeColorChangedInterface,
        IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface, IClawContext
    {
        private async void SecurityGridWidget_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // line_count is the number of rows the viewport holds, taken from
            // manager.portview_size, and every paging step below is measured in it.
            var line_count = (short)manager.portview_size;
            if (e.Key == Key.PageUp)
            {
                // The view is already at the top row, so PageUp can only wrap to the end or do
                // nothing; wrapping needs more rows than fit on one screen.
                if (visible_begin <= 0)
                {
                    // 循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage && total_count > line_count)
                    {
                        // Wrapping upward passes the last index, total_count - 1, rather than the
                        // start of the last page.
                        set_scrollbar_value(total_count - 1, true);
                        request_securites();
                    }
                    else
                    {
                        // Without looping, the key is marked handled so the grid does not scroll
                        // on its own, and no data request is made.
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Holding left Shift or left Ctrl while paging adds to the current
                    // multi-selection before the view moves.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        AddMultiSelecties();
                    }
                    // 翻页后减去一行数量
                    set_scrollbar_value(Math.Max(0, visible_begin - line_count), true);
                    // The paging step is clamped at 0, so from visible_begin 25 with 20 rows the
                    // view goes to 5, and from 10 it goes to 0.
                    e.Handled = true;
                    // On an auto-repeated key the view usually keeps moving, so instead of
                    // requesting each page it stops pushes, clears the rows and flags that a
                    // request is still owed; only a repeat that has reached the top requests at
                    // once.
                    if (e.IsRepeat)
                    {
                        if (visible_begin > 0)
                        {
                            is_need_request_after_repeat_keydown = true;
                            PushStop();
                            empty_security_grid_with_index();
                            return;
                        }
                        else
                        {
                            request_securites();
                        }
                    }
                    else
                    {
                        request_securites();
                    }
                }
            }
            else if (e.Key == Key.PageDown)
            {
                // This tests whether the last row is already visible: with total_count 50,
                // line_count 20 and visible_begin 30, 30 + 20 > 49, so PageDown cannot advance.
                if (visible_begin + line_count > total_count - 1)
                {
                    // 循环翻页
                    if (SystemConfig.Instance.BaseSet.LoopPage && total_count > line_count)
                    {
                        // Wrapping from the end of the list goes back to the first row, under the
                        // same LoopPage and more-than-one-page condition as PageUp.
                        set_scrollbar_value(0, true);
                        request_securites();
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

                    // 翻页前加上一行数量
                    set_scrollbar_value(visible_begin + line_count, true);
                    e.Handled = true;
                    // Unlike PageUp, a repeated PageDown always defers its request, because this
                    // branch is reached only when there is still room to move down.
                    if (e.IsRepeat)
                    {
                        is_need_request_after_repeat_keydown = true;
                        PushStop();
                        empty_security_grid_with_index();
                        return;
                    }
                    else
                    {
                        request_securites();
                    }
                }

            }
            else if (e.IsKeyPack(Key.D4, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad4, ModifierKeys.Control))//ctrl+4
            {
				// Layout shortcuts work only for blocks that support the context menu; otherwise
				// the key is left unhandled.
				if (!IsSupportContextMenu(Block))
				{
					return;
				}

                // The multi-stock page is opened when no compare widget exists or when the current
                // one is not named "window".
                if (CompareManager.Instance.CurStockCompareWidget == null)
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
                }

                if (CompareManager.Instance.CurStockCompareWidget.Name != "window")
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
                }

                // The layout change is raised on the window that contains this widget, or on the
                // application's main window when IsgotoMainWindow is set; nothing is raised if
                // neither is a WeldalioWindow.
                var parentWindow = WeldalioWindow.GetParentWindow(this);
                if (IsgotoMainWindow)
                {
                    parentWindow = Application.Current.MainWindow as WeldalioWindow;
                }

                if (parentWindow != null)
                {
                    // Ctrl+4 asks for a 2 by 2 grid, which is four charts.
                    parentWindow.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.MutiStockCountChange, new MutiStockCountChangeArgs { col = 2, row = 2 });
                }

                goto_multi_stock_page();

                e.Handled = true;
                WeldalioBratenor.Current.SendActionInPage(24975, BratenorInputDevice.Keyboard, BratenorUserInput.KeyUp, BratenorBurying.Empty, "4图", "多股同列");
            }
            else if (e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control)) //ctrl+9
            {
				if (!IsSupportContextMenu(Block))
				{
					return;
				}

                if (CompareManager.Instance.CurStockCompareWidget == null)
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
                }

                if (CompareManager.Instance.CurStockCompareWidget.Name != "window")
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
                }

                var parentWindow = WeldalioWindow.GetParentWindow(this);
                if (IsgotoMainWindow)
                {
                    parentWindow = Application.Current.MainWindow as WeldalioWindow;
                }

                if (parentWindow != null)
                {
                    // Ctrl+9 asks for a 3 by 3 grid, which is nine charts.
                    parentWindow.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.MutiStockCountChange, new MutiStockCountChangeArgs { col = 3, row = 3 });
                }

                goto_multi_stock_page();

                e.Handled = true;
                WeldalioBratenor.Current.SendActionInPage(24958, BratenorInputDevice.Keyboard, BratenorUserInput.KeyUp, BratenorBurying.Empty, "9图", "多股同列");
            }
            else if (e.IsKeyPack(Key.D6, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad6, ModifierKeys.Control)) // ctrl+6
            {
				if (!IsSupportContextMenu(Block))
				{
					return;
				}

                if (CompareManager.Instance.CurStockCompareWidget == null)
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
                }

                if (CompareManager.Instance.CurStockCompareWidget.Name != "window")
                {
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
                }

                var parentWindow = WeldalioWindow.GetParentWindow(this);
                if (IsgotoMainWindow)
                {
                    parentWindow = Application.Current.MainWindow as WeldalioWindow;
                }

                if (parentWindow != null)
                {
                    // Ctrl+6 asks for a 4 by 4 grid, which is sixteen charts.
                    parentWindow.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.MutiStockCountChange, new MutiStockCountChangeArgs { col = 4, row = 4 });
                }

                goto_multi_stock_page();
                e.Handled = true;

                WeldalioBratenor.Current.SendActionInPage(24877, BratenorInputDevice.Keyboard, BratenorUserInput.KeyUp, BratenorBurying.Empty, "16图", "多股同列");
            }
            else if (e.IsKeyPack(Key.R, ModifierKeys.Control)) // ctrl+R
            {
                // The belongs window is shown first, and its header is then set and awaited.
                Weldalio.Sdk.Controls.BelongsWindow.Current.getWindow().Visibility = Visibility.Visible;
                await set_belongs_header(true);
                // The Loaded handler is removed before it is added, so pressing Ctrl+R many times
                // leaves only one subscription and the header is not set repeatedly on each load.
                Weldalio.Sdk.Controls.BelongsWindow.Current.getWindow().Loaded -= set_belongs_header;
                Weldalio.Sdk.Controls.BelongsWindow.Current.getWindow().Loaded += set_belongs_header;
            }
            else if (e.IsKeyPackSpecialAlt(Key.Q, ModifierKeys.Alt))  //   Alt + Q
            {
                ShowStickyWindow();
            }
            else if (e.Key == Key.Up)
            {
                // Case where the whole list fits on one screen and the first row is selected: Up
                // can only wrap to the last row.
                if (total_count <= line_count && data_grid.SelectedIndex == 0)
                {
                    // 循环翻页
                    var isLoop = SystemConfig.Instance.BaseSet.LoopPage;
                    // Wrapping is always turned off for the wind_curve function when MainAndFollow
                    // is set, whatever LoopPage says.
                    if (MainAndFollow != null && weldalio_func == weldalio_function.wind_curve)
                    {
                        isLoop = false;
                    }
                    if (isLoop)
                    {
                        set_scrollbar_value(0, true);
                        // All rows are on screen here, so the row index total_count - 1 is also
                        // the last data row.
                        data_grid.SelectedIndex = total_count - 1;
                    }

                    // This case returns whether or not it wrapped, so no scroll or data request
                    // follows.
                    e.Handled = true;
                    return;
                }
                else if (data_grid.SelectedIndex == 0 && visible_begin == 0)
                {
                    // 循环翻页
                    var isLoop = SystemConfig.Instance.BaseSet.LoopPage;
                    if (MainAndFollow != null && weldalio_func == weldalio_function.wind_curve)
                    {
                        isLoop = false;
                    }
                    if (isLoop)
                    {
                        set_scrollbar_value(total_count - 1, true);
                        data_grid.SelectedIndex = line_count - 1;
                    }
                }
                else if (data_grid.SelectedIndex > 0)
                {
                    data_grid.SelectedIndex -= 1;
                    e.Handled = true;
                    return;
                }
                else if (MainAndFollow != null && MainAndFollow.Item1 && !MainAndFollow.Item2 && weldalio_func == weldalio_function.wind_curve)
                {
                    e.Handled = true;
                    if (visible_begin - 1 < line_count)
                    {
                        return;
                    }
                    await SetScrollToSpecifyIndex(visible_begin - 1, (int)line_count, GetSortArgs);
                    if (visible_begin - line_count >= 0)
                    {
                        // After the move, the scroll index is set one page back from
                        // visible_begin, but only when that value is not negative.
                        SetScrollIndexByValue(visible_begin - line_count);
                    }
                    e.Handled = true;
                    return;
                }
                else
                {
                    // Default Up step: scroll one row up, clamped at 0.
                    set_scrollbar_value(Math.Max(0, visible_begin - 1), true);
                }
                // Each scroll step resets followcode to Security.BadSecurity before the grid is
                // refreshed.
                followcode = Security.BadSecurity;
                e.Handled = true;
                // A repeated Up defers its request unless the view is already at the top, in which
                // case it requests immediately.
                if (e.IsRepeat)
                {
                    if (visible_begin > 0)
                    {
                        is_need_request_after_repeat_keydown = true;
                        PushStop();
                        empty_security_grid_with_index();
                        return;
                    }
                    else
                    {
                        request_securites();
                    }
                }
                else
                {
                    request_securites();
                }
            }
            else if (e.Key == Key.Down)
            {
                // Case where the whole list fits on screen and the last row is selected: Down can
                // only wrap to the first row.
                if (total_count <= line_count && data_grid.SelectedIndex == total_count - 1)
                {
                    // 循环翻页
                    var isLoop = SystemConfig.Instance.BaseSet.LoopPage;
                    if (MainAndFollow != null && weldalio_func == weldalio_function.wind_curve)
                    {
                        isLoop = false;
                    }
                    if (isLoop)
                    {
                        if (MainAndFollow != null && weldalio_func == weldalio_function.wind_curve)
                        {
                            if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                            {
                                e.Handled = true;
                                if (visible_begin + line_count > total_count) return;
                                await SetScrollToSpecifyIndex(visible_begin + step_count + 1, (int)line_count, GetSortArgs);
                                if (visible_begin - line_count >= 0)
                                {
                                    SetScrollIndexByValue(visible_begin - line_count + 1);
                                }
                                e.Handled = true;
                                return;
                            }
                            else
                            {
                                if (MainAndFollow.Item1 && MainAndFollow.Item2)
                                {
                                    e.Handled = true;
                                    if (visible_begin + 2 * line_count >= total_count) { return; }
                                    if (total_count - (visible_begin + 2 * line_count) <= 1)
                                    {
                                        int tempIndex = total_count - visible_begin - 2 * line_count;
                                        SetScrollIndexByValue(visible_begin + line_count);
                                        set_scrollbar_value(visible_begin + tempIndex, true);
                                        e.Handled = true;
                                    }
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Wrapping downward returns to the top of the list and selects the
                            // first row.
                            set_scrollbar_value(0, true);
                            data_grid.SelectedIndex = 0;
                        }
                    }

                    // As with Up, this whole-list-visible case returns without a data request.
                    e.Handled = true;
                    return;
                }
                else if (data_grid.SelectedIndex == data_table.Rows.Count - 1 && visible_begin + line_count > total_count - 1)
                {
                    // 循环翻页
                    var isLoop = SystemConfig.Instance.BaseSet.LoopPage;
                    if (MainAndFollow != null && weldalio_func == weldalio_function.wind_curve)
                    {
                        isLoop = false;
                    }
                    if (isLoop)
                    {
                        set_scrollbar_value(0, true);
                        data_grid.SelectedIndex = 0;
                    }
                }
                else if (data_grid.SelectedIndex < data_table.Rows.Count - 1)
                {
                    data_grid.SelectedIndex += 1;
                    e.Handled = true;
                    return;
                }
                else
                {
                    // The selection is on the last loaded row but the list may continue; if the
                    // end is already visible, nothing moves.
                    if (visible_begin + line_count > total_count - 1)
                    {
                        e.Handled = true;
                        return;
                    }
                    else if (MainAndFollow != null && MainAndFollow.Item1 && !MainAndFollow.Item2 && weldalio_func == weldalio_function.wind_curve)
                    {
                        e.Handled = true;
                        if (visible_begin + line_count > total_count) return;
                        await SetScrollToSpecifyIndex(visible_begin + 1, (int)line_count, GetSortArgs);
                        if (visible_begin - line_count >= 0)
                        {
                            SetScrollIndexByValue(visible_begin - line_count);
                        }
                        e.Handled = true;
                        return;
                    }
                    else if (MainAndFollow != null && MainAndFollow.Item1 && MainAndFollow.Item2 && weldalio_func == weldalio_function.wind_curve)
                    {
                        e.Handled = true;
                        if (visible_begin + 2 * line_count >= total_count) return;
                        if (total_count - (visible_begin + 2 * line_count) <= 1)
                        {
                            int tempIndex = total_count - visible_begin - 2 * line_count;
                            SetScrollIndexByValue(visible_begin + line_count);
                            set_scrollbar_value(visible_begin + tempIndex, true);
                            e.Handled = true;
                        }
                        else
                        {
                            // With more than one row left beyond the two pages, the view scrolls
                            // down a single row.
                            set_scrollbar_value(visible_begin + 1, true);
                        }
                        return;
                    }
                    else
                    {
                        // Default Down step: scroll one row down.
                        set_scrollbar_value(visible_begin + 1, true);
                    }
                }
                followcode = Security.BadSecurity;
                e.Handled = true;
                // A repeated Down always defers its request, because this point is reached only
                // after a scroll down.
                if (e.IsRepeat)
                {
                    is_need_request_after_repeat_keydown = true;

                    PushStop();
                    empty_security_grid_with_index();
                    return;
                }
                else
                {
                    request_securites();
                }
            }
            else if (e.Key.IsOneOf(Key.Enter, Key.F5))        // Enter, F5
            {
                // Enter and F5 record the navigation action before opening the quotation page.
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Keyboard, BratenorUserInput.KeyUp);
                GoToQuotationPage();
                e.Handled = true;
                return;
            }
            else if (e.SystemKey == Key.F10)
            {
                // 快捷键触发进入
                e.Handled = true;
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Keyboard, BratenorUserInput.KeyUp);
                // Opening the F10 page is queued on the dispatcher and awaited, so it runs after
                // the current input handling finishes.
                await Dispatcher.BeginInvoke(new Action(GotoQuotationPageF10));
                return;
            }
            else if (e.Key == Key.F1)
            {
                // F1 and F2 open the same page, and the event is not marked handled.
                go_to_price_volume_distribution_page();
                return;
            }
            else if (e.Key == Key.F2)
            {
                go_to_price_volume_distribution_page();
                return;
            }

            else if (e.Key.IsOneOf(Key.Insert, Key.Delete))
            {
                /* │《》的插入删除  */
                var securities = get_selected_securities();
                // Insert or Delete acts on the selected securities of _block only when at least
                // one is selected; the grid is refreshed in either case.
                if (securities.Count > 0)
                {
                    InsetOrDeleteKeyDown(_block, securities, e);
                    set_defaut_selectItem();
                }
                request_securites();
            }
            else if (e.Key == Key.Left)  //left
            {
                // Left and Right scroll the grid columns. For call or put option grids the new
                // horizontal offset is also passed on, so the paired view can follow.
                scroll_data_grid_to_left();
                if (is_calloption || is_putoption)
                {
                    if (scrollView != null)
                    {
                        this.OptionHScrollMoved(scrollView.HorizontalOffset);
                    }
                }

                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Right) //Right
            {
                scroll_data_grid_to_right();
                if (is_calloption || is_putoption)
                {
                    if (scrollView != null)
                    {
                        this.OptionHScrollMoved(scrollView.HorizontalOffset);
                    }
                }

                e.Handled = true;
                return;
            }

            // Keys that fall through to here can leave visible_begin negative, and it is reset to
            // the first row.
            if (visible_begin < 0)
            {
                this.set_scrollbar_value(0, true);
            }
        }


		/// <summary>
		/// Returns null when the sort arguments carry no field, so callers must handle a null
		/// reply.
		/// </summary>
		public async Task<Weldalio.Core.SortedCollectionReplyData> get_add_notify_data_v2(SortArgs grid_sort_args
			, ImmutableHashSet<QuoteField> options)
		{
			if (grid_sort_args.Field != null)
			{
				// Every security is requested with the given fields, and the reply is keyed on the
				// widget's sort_field member rather than on grid_sort_args.Field.
				IEnumerable<DataResponseV2> rsp_v2 = await request_all_securities_v2(options.ToList());
				var reply = new RealtimeReplyData(rsp_v2, new List<QuoteField>{sort_field as QuoteField}, null);
				// When sorting by futures_price_diff, three specific securities are removed from
				// the reply before ordering, and only when the reply has data.
				if (sort_field.Equals(Weldalio.Core.QuoteFields.futures_price_diff) && reply.data != null && reply.data.Count>0)
				{
					reply.data.Remove(Security.FromString("USHI1B0016"));
					reply.data.Remove(Security.FromString("USHI1B0905"));
					reply.data.Remove(Security.FromString("USZI399300"));
				}
				// The ordering step takes begin, count, order and field from the grid's sort
				// arguments, so it returns one page of securities along with the total count used
				// for the scrollbar.
				var sortResult = good_future_compare_data.instance.OrderBy(reply.data, new Weldalio.Core.SortArgs(grid_sort_args.Begin, grid_sort_args.Count, grid_sort_args.Order, grid_sort_args.Field));
				return new SortedCollectionReplyData(sortResult.Securities, sortResult.Total);
			}

			return null;
		}
    }
}
