/*
 * Sorts a locally held securities list and handles keyboard input for a securities grid.
 * get_local_securities loads a list from china_hongkong_compare_data, asks the DataCenter for a
 * server-sorted order and passes the sorted securities to handle_goto_security_list.
 * grid_preview_key_down turns paging, arrow, function and shortcut keys into scrolling, row
 * selection, page navigation and favourites edits. The scrolling branches share visible_begin,
 * total_count and manager.portview_size as the visible window. After a move they call
 * request_securites, except on key auto-repeat, where they stop pushes, blank the grid and set
 * is_need_request_after_repeat_keydown so a request can follow later.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Nano;
using Battlefield.Engine;

namespace Battlefield.Standard.Widgets
{
	public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
	{
		public async Task get_local_securities()
		{
			List<Security> securities = await china_hongkong_compare_data.instance.stock_list;
			// A missing list or an AH_PREMIUM sort returns at once and leaves the grid as it was.
			if (securities == null || this.sort_field.Equals(QuoteFields.AH_PREMIUM))
			{
				return;
			}
			// FieldID is unsigned, so the int cast splits it: ordinary IDs are positive, and IDs
			// stored as a negated field wrap to negative values and are handled by the second
			// branch.
			if ((int)this.sort_field.FieldID > 0)
			{
				// Only this branch caches the list in _local_securities, and it sorts the whole
				// list, from index 0 for securities.Count items.
				this._local_securities = securities;
				SortArgs sortArg = new SortArgs(0, securities.Count, this.sort_order_type, this.sort_field);
				IEnumerable<DataResponseV2> rsp_v2 = await DataCenterExtension.RequestSortedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, securities, sortArg);
				// The reply is built with begin and count 0 and the widget's own sort_field,
				// whatever field was sent in the request.
				SortedCollectionReplyData reply = new SortedCollectionReplyData(rsp_v2, new SortArgs(0, 0, this.sort_order_type, this.sort_field));
				this.handle_goto_security_list(reply.securities, true);
			}
			else if ((int)this.sort_field.FieldID < 0)
			{
				// The negative branch sorts the list returned by get_hk_security_list instead of
				// the loaded list.
				securities = china_hongkong_compare_data.instance.get_hk_security_list(securities);
				Field field = this.sort_field;
				// If latest.FieldID were 10, then (uint)(0 - 10) is 4294967286, which casts to int
				// -10; that ID sorts by latest, and any other negative ID falls back to
				// rise_percentage.
				if (field.FieldID == (uint)(0 - QuoteFields.latest.FieldID))
				{
					field = QuoteFields.latest;
				}
				else
				{
					field = QuoteFields.rise_percentage;
				}
				// Only the visible page is requested here: it starts at visible_begin and counts
				// portview_size rows, truncated to short.
				SortArgs sortArg = new SortArgs(this.visible_begin, (int)((short)this.manager.portview_size), this.sort_order_type, field);
				IEnumerable<DataResponseV2> rsp_v2 = await DataCenterExtension.RequestSortedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, securities, sortArg);
				SortedCollectionReplyData reply = new SortedCollectionReplyData(rsp_v2, new SortArgs(0, 0, this.sort_order_type, this.sort_field));
				this.handle_goto_security_list(reply.securities, true);
			}
		}

		private async void grid_preview_key_down(object sender, KeyEventArgs e)
		{
			// portview_size is the number of rows one page shows, and every paging calculation
			// below uses it.
			short portview_size = (short)this.manager.portview_size;
			if (e.Key == Key.Prior)
			{
				// At the top, wrap-around needs the scroll_wheel setting to be "true" and more
				// rows than one page; it jumps to total_count - 1. Otherwise the key is swallowed
				// and nothing is requested.
				if (this.visible_begin <= 0)
				{
					if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && this.total_count > (int)portview_size)
					{
						this.set_scrollbar_value(this.total_count - 1);
					}
					else
					{
						e.Handled = true;
						return;
					}
				}
				else
				{
					// Holding Shift or Ctrl adds rows to the multi-selection before the window
					// moves.
					if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
					{
						this.AddMultiSelecties();
					}
					// Moves up one page, clamped at 0: with visible_begin 5 and a page of 20, the
					// window goes to 0, not -15.
					this.set_scrollbar_value(Math.Max(0, this.visible_begin - (int)portview_size));
					e.Handled = true;
					// When the key auto-repeats, the grid is blanked and pushes stop instead of
					// requesting each page, and the flag marks that a request is still owed.
					if (e.IsRepeat && this.visible_begin > 0)
					{
						this.is_need_request_after_repeat_keydown = true;
						this.PushStop();
						this.empty_security_grid_with_index();
						return;
					}
				}
				this.request_securites();
				// Every branch that may move the window ends by clamping visible_begin to 0.
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (e.Key == Key.Next)
			{
				// This tests whether the last page is showing: with visible_begin 80, a page of 20
				// and 100 rows, 100 > 99, so a wrap to row 0 is attempted.
				if (this.visible_begin + (int)portview_size > this.total_count - 1)
				{
					if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && this.total_count > (int)portview_size)
					{
						this.set_scrollbar_value(0);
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
						this.AddMultiSelecties();
					}
					this.set_scrollbar_value(this.visible_begin + (int)portview_size);
					e.Handled = true;
					// Unlike Page Up, a repeat always defers the request, because visible_begin is
					// never 0 after moving down.
					if (e.IsRepeat)
					{
						this.is_need_request_after_repeat_keydown = true;
						this.PushStop();
						this.empty_security_grid_with_index();
						return;
					}
				}
				this.request_securites();
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (KeyEventArgsExtension.IsKeyPack(e, Key.J, new ModifierKeys[]
			{
				ModifierKeys.Alt,
				ModifierKeys.Control
			}))
			{
				this.ShowTradeNode();
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (KeyEventArgsExtension.IsKeyPack(e, Key.D4, new ModifierKeys[]
			{
				ModifierKeys.Control
			}) || KeyEventArgsExtension.IsKeyPack(e, Key.NumPad4, new ModifierKeys[]
			{
				ModifierKeys.Control
			}))
			{
				// Ctrl+4, Ctrl+9 and Ctrl+6 share this pattern, differing only in the col and row
				// sent (2×2, 3×3 or 4×4) and in the action code recorded.
				ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
				WeldalioWindow window = WeldalioWindow.GetParentWindow(this);
				if (window != null)
				{
					// The layout size is raised on the parent window before goto_multi_stock_page
					// is called, and only when a parent window exists.
					window.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.WeldalioClosing, new MutiStockCountChangeArgs
					{
						col = 2,
						row = 2
					});
				}
				this.goto_multi_stock_page();
				// Records the shortcut as a keyboard action with its numeric code and two text
				// tags.
				WeldalioBratenor.Current.SendActionInPage(24975, BratenorInputDevice.Keyboard, BratenorUserInput.Ctrl, BratenorBurying.UNorB, new string[]
				{
					"4图",
					"多股同列"
				});
				e.Handled = true;
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (KeyEventArgsExtension.IsKeyPack(e, Key.D9, new ModifierKeys[]
			{
				ModifierKeys.Control
			}) || KeyEventArgsExtension.IsKeyPack(e, Key.NumPad9, new ModifierKeys[]
			{
				ModifierKeys.Control
			}))
			{
				ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
				WeldalioWindow window2 = WeldalioWindow.GetParentWindow(this);
				if (window2 != null)
				{
					window2.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.WeldalioClosing, new MutiStockCountChangeArgs
					{
						col = 3,
						row = 3
					});
				}
				this.goto_multi_stock_page();
				WeldalioBratenor.Current.SendActionInPage(24958, BratenorInputDevice.Keyboard, BratenorUserInput.Ctrl, BratenorBurying.UNorB, new string[]
				{
					"9图",
					"多股同列"
				});
				e.Handled = true;
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (KeyEventArgsExtension.IsKeyPack(e, Key.D6, new ModifierKeys[]
			{
				ModifierKeys.Control
			}) || KeyEventArgsExtension.IsKeyPack(e, Key.NumPad6, new ModifierKeys[]
			{
				ModifierKeys.Control
			}))
			{
				ModuleHost.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
				WeldalioWindow window3 = WeldalioWindow.GetParentWindow(this);
				if (window3 != null)
				{
					window3.WeldalioRaiseEvent(WeldalioWindow.RaseEventType.WeldalioClosing, new MutiStockCountChangeArgs
					{
						col = 4,
						row = 4
					});
				}
				this.goto_multi_stock_page();
				WeldalioBratenor.Current.SendActionInPage(24877, BratenorInputDevice.Keyboard, BratenorUserInput.Ctrl, BratenorBurying.UNorB, new string[]
				{
					"16图",
					"多股同列"
				});
				e.Handled = true;
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (KeyEventArgsExtension.IsKeyPack(e, Key.R, new ModifierKeys[]
			{
				ModifierKeys.Control
			}))
			{
				// Ctrl+R shows the shared belongs window and fills its header.
				Weldalio.UI.Controls.WeldalioWindow window4 = BelongsWindow.Current.getWindow();
				window4.Visibility = Visibility.Visible;
				await this.set_belongs_header(true);
				// Detaching before attaching keeps a single Loaded handler however often Ctrl+R is
				// pressed.
				window4.Loaded -= this.set_belongs_header;
				window4.Loaded += this.set_belongs_header;
				window4 = null;
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (KeyEventArgsExtension.IsKeyPackSpecialAlt(e, Key.Q, new ModifierKeys[]
			{
				ModifierKeys.Alt
			}))
			{
				// Alt+Q is matched with IsKeyPackSpecialAlt, not IsKeyPack.
				this.ShowStickyWindow();
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (e.Key == Key.Up)
			{
				// flag means wrap-around is allowed: the scroll_wheel setting must be "true", and
				// main_and_follow mode with MainAndFollow set always turns it off.
				bool flag;
				// The whole list fits in one page and the first row is selected, so a wrap only
				// needs to select the last row (total_count - 1).
				if (this.total_count <= (int)portview_size && this.data_grid.SelectedIndex == 0)
				{
					flag = (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true");
					if (this.MainAndFollow != null && this.weldalio_func == weldalio_function.main_and_follow)
					{
						flag = false;
					}
					if (flag)
					{
						this.set_scrollbar_value(0);
						this.data_grid.SelectedIndex = this.total_count - 1;
					}
					e.Handled = true;
					return;
				}
				// First row of the first page in a longer list: a wrap scrolls to the end and
				// selects the page's last row, portview_size - 1, then the request below runs.
				if (this.data_grid.SelectedIndex == 0 && this.visible_begin == 0)
				{
					flag = (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true");
					if (this.MainAndFollow != null && this.weldalio_func == weldalio_function.main_and_follow)
					{
						flag = false;
					}
					if (flag)
					{
						this.set_scrollbar_value(this.total_count - 1);
						this.data_grid.SelectedIndex = (int)(portview_size - 1);
					}
				}
				else if (this.data_grid.SelectedIndex > 0)
				{
					GarvitiaDataGrid dataGrid = this.data_grid;
					int selectedIndex = dataGrid.SelectedIndex;
					dataGrid.SelectedIndex = selectedIndex - 1;
					e.Handled = true;
					return;
				}
				else if (this.MainAndFollow != null && this.MainAndFollow.Item1 && !this.MainAndFollow.Item2 && this.weldalio_func == weldalio_function.main_and_follow)
				{
					// Handled is set before the await because WPF reads it once the handler
					// reaches its first await and returns.
					e.Handled = true;
					if (this.visible_begin - 1 >= (int)portview_size)
					{
						// With visible_begin 25 and a page of 20: 24 ≥ 20, so the grid scrolls to
						// index 24, and since 25 - 20 = 5 ≥ 0 the scroll index becomes 5.
						await this.SetScrollToSpecifyIndex(this.visible_begin - 1, (int)portview_size, new Func<List<Tuple<FieldCastArgs, SortArgs>>>(this.GetSortArgs));
						if (this.visible_begin - (int)portview_size >= 0)
						{
							this.SetScrollIndexByValue(this.visible_begin - (int)portview_size);
						}
						e.Handled = true;
					}
					return;
				}
				else
				{
					// Otherwise the window moves up one row, never below 0.
					this.set_scrollbar_value(Math.Max(0, this.visible_begin - 1));
				}
				// Clears followcode before a row-by-row scroll triggers a new request.
				this.followcode = Security.BadSecurity;
				e.Handled = true;
				if (e.IsRepeat && this.visible_begin > 0)
				{
					this.is_need_request_after_repeat_keydown = true;
					this.PushStop();
					this.empty_security_grid_with_index();
					return;
				}
				this.request_securites();
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (e.Key == Key.Down)
			{
				bool flag;
				// Down on the last row of a list that fits in one page can only wrap back to row
				// 0.
				if (this.total_count <= (int)portview_size && this.data_grid.SelectedIndex == this.total_count - 1)
				{
					flag = (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true");
					if (this.MainAndFollow != null && this.weldalio_func == weldalio_function.main_and_follow)
					{
						flag = false;
					}
					if (flag)
					{
						if (this.MainAndFollow == null || this.weldalio_func != weldalio_function.main_and_follow)
						{
							this.set_scrollbar_value(0);
							this.data_grid.SelectedIndex = 0;
						}
						else if (this.MainAndFollow.Item1 && !this.MainAndFollow.Item2)
						{
							e.Handled = true;
							if (this.visible_begin + (int)portview_size <= this.total_count)
							{
								await this.SetScrollToSpecifyIndex(this.visible_begin + this.step_count + 1, (int)portview_size, new Func<List<Tuple<FieldCastArgs, SortArgs>>>(this.GetSortArgs));
								if (this.visible_begin - (int)portview_size >= 0)
								{
									this.SetScrollIndexByValue(this.visible_begin - (int)portview_size + 1);
								}
								e.Handled = true;
							}
							return;
						}
						else if (this.MainAndFollow.Item1 && this.MainAndFollow.Item2)
						{
							e.Handled = true;
							if (this.visible_begin + 2 * (int)portview_size < this.total_count)
							{
								if (this.total_count - (this.visible_begin + 2 * (int)portview_size) <= 1)
								{
									int temp = this.total_count - this.visible_begin - 2 * (int)portview_size;
									this.SetScrollIndexByValue(this.visible_begin + (int)portview_size);
									this.set_scrollbar_value(this.visible_begin + temp);
									e.Handled = true;
								}
							}
							return;
						}
						else
						{
							this.set_scrollbar_value(0);
							this.data_grid.SelectedIndex = 0;
						}
					}
					e.Handled = true;
					return;
				}
				// Last row of the page, with the page reaching the list's end: a wrap sends the
				// window and selection to row 0.
				if (this.data_grid.SelectedIndex == this.data_table.Rows.Count - 1 && this.visible_begin + (int)portview_size > this.total_count - 1)
				{
					flag = (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true");
					if (this.MainAndFollow != null && this.weldalio_func == weldalio_function.main_and_follow)
					{
						flag = false;
					}
					if (flag)
					{
						this.set_scrollbar_value(0);
						this.data_grid.SelectedIndex = 0;
					}
				}
				else if (this.data_grid.SelectedIndex < this.data_table.Rows.Count - 1)
				{
					GarvitiaDataGrid dataGrid2 = this.data_grid;
					int selectedIndex = dataGrid2.SelectedIndex;
					dataGrid2.SelectedIndex = selectedIndex + 1;
					e.Handled = true;
					return;
				}
				else if (this.visible_begin + (int)portview_size > this.total_count - 1)
				{
					e.Handled = true;
					return;
				}
				else if (this.MainAndFollow != null && this.MainAndFollow.Item1 && !this.MainAndFollow.Item2 && this.weldalio_func == weldalio_function.main_and_follow)
				{
					e.Handled = true;
					if (this.visible_begin + (int)portview_size <= this.total_count)
					{
						await this.SetScrollToSpecifyIndex(this.visible_begin + 1, (int)portview_size, new Func<List<Tuple<FieldCastArgs, SortArgs>>>(this.GetSortArgs));
						if (this.visible_begin - (int)portview_size >= 0)
						{
							this.SetScrollIndexByValue(this.visible_begin - (int)portview_size + 1);
						}
						e.Handled = true;
					}
					return;
				}
				else if (this.MainAndFollow != null && this.MainAndFollow.Item1 && this.MainAndFollow.Item2 && this.weldalio_func == weldalio_function.main_and_follow)
				{
					e.Handled = true;
					if (this.visible_begin + 2 * (int)portview_size < this.total_count)
					{
						if (this.total_count - (this.visible_begin + 2 * (int)portview_size) <= 1)
						{
							int temp2 = this.total_count - this.visible_begin - 2 * (int)portview_size;
							this.SetScrollIndexByValue(this.visible_begin + (int)portview_size);
							this.set_scrollbar_value(this.visible_begin + temp2);
							e.Handled = true;
						}
						else
						{
							this.set_scrollbar_value(this.visible_begin + 1);
						}
					}
					return;
				}
				else
				{
					// Default: the window advances one row. The end-of-list checks above keep it
					// inside the list.
					this.set_scrollbar_value(this.visible_begin + 1);
				}
				this.followcode = Security.BadSecurity;
				e.Handled = true;
				if (e.IsRepeat)
				{
					this.is_need_request_after_repeat_keydown = true;
					this.PushStop();
					this.empty_security_grid_with_index();
					return;
				}
				this.request_securites();
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (e.Key.IsOneOf(new Key[]
			{
				Key.Return,
				Key.F5
			}))
			{
				// Return and F5 record the action and then open the quotation page.
				BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Keyboard, BratenorUserInput.Ctrl);
				this.go_to_quotation_page();
				e.Handled = true;
			}
			else if (e.Key == Key.F1)
			{
				// F1 and F2 open the same page and leave the key unhandled.
				this.go_to_price_volume_distribution_page();
			}
			else if (e.Key == Key.F2)
			{
				this.go_to_price_volume_distribution_page();
			}
			else if (e.Key.IsOneOf(new Key[]
			{
				Key.Insert,
				Key.Delete
			}))
			{
				// Insert and Delete act on the selected rows, and re-request even when nothing is
				// selected.
				List<Security> secs = this.get_selected_securities();
				if (secs.Count > 0)
				{
					if (e.Key == Key.Insert)
					{
						// When the "function_set/myfavourte/up" setting is "true", securities are
						// added one by one; otherwise they are added as one range.
						if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
						{
							foreach (Security security in secs)
							{
								NewProtocol.SelfStock.Add(security, true);
							}
						}
						else
						{
							NewProtocol.SelfStock.AddRange(secs, true);
						}
					}
					else if (this._block.isBlockStockId)
					{
						BlockStockManager.current.DelSecurityToBlock(this._block.id, secs);
						BlockStockManager.current.NotifyUpdate();
					}
					else
					{
						NewProtocol.SelfStock.RemoveRange(secs);
					}
					this.set_defaut_selectItem();
				}
				this.request_securites();
				if (this.visible_begin < 0)
				{
					this.set_scrollbar_value(0);
				}
			}
			else if (e.Key == Key.Left)
			{
				// Left and Right scroll the grid's columns, and option grids also report the
				// direction to HScrollMoved (true for right).
				this.scroll_data_grid_to_left();
				if (this.is_calloption || this.is_putoption)
				{
					this.HScrollMoved(false);
				}
				e.Handled = true;
			}
			else if (e.Key == Key.Right)
			{
				this.scroll_data_grid_to_right();
				if (this.is_calloption || this.is_putoption)
				{
					this.HScrollMoved(true);
				}
				e.Handled = true;
			}
			else if (this.visible_begin < 0)
			{
				this.set_scrollbar_value(0);
			}
		}
	}
}
