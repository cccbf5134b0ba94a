/*
 * Handles keyboard and mouse-wheel navigation for a grid that shows portview_size rows at a time,
 * starting at visible_begin, out of total_count securities. Up, Down and the wheel first move the
 * selection within the loaded rows. Only at an edge row do they shift the window through
 * set_scrollbar_value and reload it with request_securites. When Up, Down, PageUp or PageDown
 * auto-repeat, the live subscription is cancelled and the grid is blanked to row numbers, and
 * is_need_request_after_repeat_keydown is set so on_security_grid_key_up makes one request when
 * the key is released. Other keys switch pages, edit favourites or block stocks, fill the belongs
 * window, or scroll columns horizontally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Module.SecurityGrid.Actions;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid
{
	public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
	{
		/// <summary>
		/// A negative wheel delta counts as Down and a positive one as Up. Example: with 20 loaded
		/// rows and the selection at index 19, scrolling down shifts the window by one row and
		/// refetches, unless visible_begin + portview_size already passes total_count - 1.
		/// </summary>
		public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
		{
			Key key = (e.Delta < 0) ? Key.Down : Key.Up;
			if (key == Key.Up)
			{
				// Moves within the loaded rows only; at index 0 control falls through to shift the
				// window up by one.
				if (data_grid.SelectedIndex != 0 && data_grid.SelectedIndex > 0)
				{
					data_grid.SelectedIndex--;
					e.Handled = true;
					return;
				}
			}
			else if (key == Key.Down)
			{
				short num = (short)manager.portview_size;
				if (data_grid.SelectedIndex < data_table.Rows.Count - 1)
				{
					data_grid.SelectedIndex++;
					e.Handled = true;
					return;
				}
				// The last page is already showing, so the wheel event is consumed without
				// scrolling. Example: visible_begin 80, num 20, total_count 100 gives 100 > 99.
				if (visible_begin + num > total_count - 1)
				{
					e.Handled = true;
					return;
				}
			}
			followcode = Security.BadSecurity;
			if (key == Key.Up)
			{
				// Math.Max keeps the window start from going below row zero.
				set_scrollbar_value(Math.Max(0, visible_begin - 1));
			}
			else if (key == Key.Down)
			{
				set_scrollbar_value(visible_begin + 1);
			}
			e.Handled = true;
			request_securites();
			// Final guard that resets a negative window start to the top.
			if (visible_begin < 0)
			{
				set_scrollbar_value(0);
			}
		}

		/// <summary>
		/// Runs before the grid's own key handling. PageUp and PageDown move by a whole page of num
		/// rows. Up and Down move the selection, then the window. Ctrl+4, Ctrl+9 and Ctrl+6 open
		/// the multi-stock page, Ctrl+R fills the belongs window, Alt+Q shows the sticky window,
		/// and the remaining keys open pages, edit favourites or scroll columns.
		/// </summary>
		public void on_preview_key_down(object sender, KeyEventArgs e)
		{
			short num = (short)manager.portview_size;
			if (e.Key == Key.Prior)
			{
				// PageUp at the top wraps to the end only when the scroll_wheel setting is "true"
				// and there is more than one page; otherwise the key is swallowed.
				if (visible_begin <= 0)
				{
					if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && total_count > num)
					{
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
					// Holding left Shift or left Ctrl extends the multi-selection through
					// AddMultiSelecties before the window moves.
					if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
					{
						AddMultiSelecties();
					}
					set_scrollbar_value(Math.Max(0, visible_begin - num));
					e.Handled = true;
					// While the key auto-repeats, rows are not fetched for each step. The grid is
					// blanked to row numbers, and the single request is left to the key-up
					// handler.
					if (e.IsRepeat && visible_begin > 0)
					{
						is_need_request_after_repeat_keydown = true;
						if (data_subscriptor != null)
						{
							data_subscriptor.Cancel();
							data_subscriptor = null;
						}
						empty_security_grid_with_index();
						return;
					}
				}
				// Reached after a wrap or a single, non-repeating page move.
				request_securites();
			}
			else if (e.Key == Key.Next)
			{
				// Last page reached. Example: visible_begin 90, num 20, total_count 100 gives 110
				// > 99, so the grid either wraps to the top or swallows the key.
				if (visible_begin + num > total_count - 1)
				{
					if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && total_count > num)
					{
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
					set_scrollbar_value(visible_begin + num);
					e.Handled = true;
					// Unlike PageUp, this deferral does not also test visible_begin.
					if (e.IsRepeat)
					{
						is_need_request_after_repeat_keydown = true;
						if (data_subscriptor != null)
						{
							data_subscriptor.Cancel();
							data_subscriptor = null;
						}
						empty_security_grid_with_index();
						return;
					}
				}
				request_securites();
			}
			else if (e.IsKeyPack(Key.D4, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad4, ModifierKeys.Control))
			{
				// Ctrl+4 asks for a 2x2 layout, Ctrl+9 for 3x3 and Ctrl+6 for 4x4. The page switch
				// and the recorded keyboard action happen even if no enclosing WeldalioWindow is
				// found to receive the Tab event.
				ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
				WeldalioWindow nearest_logical_parent_with_type = Helpers.get_nearest_logical_parent_with_type<WeldalioWindow>(this);
				if (nearest_logical_parent_with_type != null)
				{
					nearest_logical_parent_with_type.WeldalioRaiseEvent(RaseEventType.Tab, new MutiStockCountChangeArgs
					{
						col = 2,
						row = 2
					});
				}
				goto_multi_stock_page();
				WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.keyboard, BratenorUserInput.cmd_c_Carriage_return, BratenorBurying.NotBurying, "4图", "多股同列");
				e.Handled = true;
			}
			else if (e.IsKeyPack(Key.D9, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad9, ModifierKeys.Control))
			{
				ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
				WeldalioWindow nearest_logical_parent_with_type2 = Helpers.get_nearest_logical_parent_with_type<WeldalioWindow>(this);
				if (nearest_logical_parent_with_type2 != null)
				{
					nearest_logical_parent_with_type2.WeldalioRaiseEvent(RaseEventType.Tab, new MutiStockCountChangeArgs
					{
						col = 3,
						row = 3
					});
				}
				goto_multi_stock_page();
				WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.keyboard, BratenorUserInput.cmd_c_Carriage_return, BratenorBurying.NotBurying, "9图", "多股同列");
				e.Handled = true;
			}
			else if (e.IsKeyPack(Key.D6, ModifierKeys.Control) || e.IsKeyPack(Key.NumPad6, ModifierKeys.Control))
			{
				ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage, null);
				WeldalioWindow nearest_logical_parent_with_type3 = Helpers.get_nearest_logical_parent_with_type<WeldalioWindow>(this);
				if (nearest_logical_parent_with_type3 != null)
				{
					nearest_logical_parent_with_type3.WeldalioRaiseEvent(RaseEventType.Tab, new MutiStockCountChangeArgs
					{
						col = 4,
						row = 4
					});
				}
				goto_multi_stock_page();
				WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.keyboard, BratenorUserInput.cmd_c_Carriage_return, BratenorBurying.NotBurying, "16图", "多股同列");
				e.Handled = true;
			}
			else if (e.IsKeyPack(Key.R, ModifierKeys.Control))
			{
				// The belongs window is filled at once with the exposed flag. Loaded is
				// unsubscribed before it is subscribed again, so repeated Ctrl+R presses leave a
				// single handler.
				WeldalioWindow window = belongs_window_factory.b_window.getWindow();
				window.Visibility = Visibility.Visible;
				set_belongs_header(isexpose: true);
                window.Loaded -= set_belongs_header;
                window.Loaded += set_belongs_header;
			}
			else if (e.IsKeyPackSpecialAlt(Key.Q, ModifierKeys.Alt))
			{
				ShowStickyWindow();
			}
			else if (e.Key == Key.Up)
			{
				// Every row fits on one page and the top row is selected. With wrapping enabled,
				// and not in customization main/follow mode, the selection jumps to the last row;
				// in every case the key is consumed.
				if (total_count <= num && data_grid.SelectedIndex == 0)
				{
					if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && !(MainAndFollow != null && weldalio_func == weldalio_function.customization))
					{
						set_scrollbar_value(0);
						data_grid.SelectedIndex = total_count - 1;
					}
					e.Handled = true;
					return;
				}
				// Top of a list longer than one page: wrapping scrolls to the end and selects the
				// last visible row, num - 1.
				if (data_grid.SelectedIndex == 0 && visible_begin == 0)
				{
					if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && !(MainAndFollow != null && weldalio_func == weldalio_function.customization))
					{
						set_scrollbar_value(total_count - 1);
						data_grid.SelectedIndex = num - 1;
					}
				}
				else
				{
					if (data_grid.SelectedIndex > 0)
					{
						data_grid.SelectedIndex--;
						e.Handled = true;
						return;
					}
					// In customization mode with Item1 set and Item2 clear, scrolling goes through
					// SetScrollToSpecifyIndex rather than the scrollbar. Nothing moves while
					// visible_begin - 1 < num.
					if (MainAndFollow != null && MainAndFollow.Item1 && !MainAndFollow.Item2 && weldalio_func == weldalio_function.customization)
					{
						e.Handled = true;
						if (visible_begin - 1 < num)
						{
							return;
						}
						SetScrollToSpecifyIndex(visible_begin - 1, num, GetSortArgs);
						if (visible_begin - num >= 0)
						{
							SetScrollIndexByValue(visible_begin - num);
						}
						e.Handled = true;
						return;
					}
					set_scrollbar_value(Math.Max(0, visible_begin - 1));
				}
				// Common tail for an Up step that moved the window, with the same auto-repeat
				// deferral as PageUp.
				followcode = Security.BadSecurity;
				e.Handled = true;
				if (e.IsRepeat && visible_begin > 0)
				{
					is_need_request_after_repeat_keydown = true;
					if (data_subscriptor != null)
					{
						data_subscriptor.Cancel();
						data_subscriptor = null;
					}
					empty_security_grid_with_index();
					return;
				}
				request_securites();
			}
			else if (e.Key == Key.Down)
			{
				// Down mirrors Up: on a single page, the last row wraps to row 0 when wrapping is
				// enabled.
				if (total_count <= num && data_grid.SelectedIndex == total_count - 1)
				{
					if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && !(MainAndFollow != null && weldalio_func == weldalio_function.customization))
					{
						set_scrollbar_value(0);
						data_grid.SelectedIndex = 0;
					}
					e.Handled = true;
					return;
				}
				// Last loaded row on the last window: wrapping returns to the top and selects row
				// 0.
				if (data_grid.SelectedIndex == data_table.Rows.Count - 1 && visible_begin + num > total_count - 1)
				{
					if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && !(MainAndFollow != null && weldalio_func == weldalio_function.customization))
					{
						set_scrollbar_value(0);
						data_grid.SelectedIndex = 0;
					}
				}
				else
				{
					if (data_grid.SelectedIndex < data_table.Rows.Count - 1)
					{
						data_grid.SelectedIndex++;
						e.Handled = true;
						return;
					}
					if (visible_begin + num > total_count - 1)
					{
						e.Handled = true;
						return;
					}
					if (MainAndFollow != null && weldalio_func == weldalio_function.customization)
					{
						// Customization mode with Item1 set and Item2 clear steps one row through
						// SetScrollToSpecifyIndex and stops once visible_begin + num >
						// total_count.
						if (MainAndFollow.Item1 && !MainAndFollow.Item2)
						{
							e.Handled = true;
							if (visible_begin + num > total_count)
							{
								return;
							}
							SetScrollToSpecifyIndex(visible_begin + 1, num, GetSortArgs);
							if (visible_begin - num >= 0)
							{
								SetScrollIndexByValue(visible_begin - num + 1);
							}
							e.Handled = true;
							return;
						}
						// With both flags set, the range checked is 2 * num rows past
						// visible_begin. Example: total_count 100, num 20, visible_begin 59 gives
						// 99 < 100 with one row left over, so num3 = 1, SetScrollIndexByValue gets
						// 79 and the scrollbar goes to 60. Either way this branch returns without
						// calling request_securites.
						if (MainAndFollow.Item1 && MainAndFollow.Item2)
						{
							e.Handled = true;
							if (visible_begin + 2 * num >= total_count)
							{
								return;
							}
							if (total_count - (visible_begin + 2 * num) <= 1)
							{
								int num3 = total_count - visible_begin - 2 * num;
								SetScrollIndexByValue(visible_begin + num);
								set_scrollbar_value(visible_begin + num3);
								e.Handled = true;
								return;
							}
							set_scrollbar_value(visible_begin + 1);
							return;
						}
					}
					set_scrollbar_value(visible_begin + 1);
				}
				followcode = Security.BadSecurity;
				e.Handled = true;
				if (e.IsRepeat)
				{
					is_need_request_after_repeat_keydown = true;
					if (data_subscriptor != null)
					{
						data_subscriptor.Cancel();
						data_subscriptor = null;
					}
					empty_security_grid_with_index();
					return;
				}
				request_securites();
			}
			else
			{
				// Return and F5 record a goto_page action and open the quotation page. F1 and F2
				// both open the price-volume page without marking the key handled.
				if (e.Key.IsOneOf(Key.Return, Key.F5))
				{
					BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.keyboard, BratenorUserInput.cmd_c_Carriage_return);
					go_to_quotation_page();
					e.Handled = true;
					return;
				}
				if (e.Key == Key.F1)
				{
					go_to_price_volume_distribution_page();
					return;
				}
				if (e.Key == Key.F2)
				{
					go_to_price_volume_distribution_page();
					return;
				}
				// Insert adds the selection to favourites: one at a time through insert_at(0) when
				// "function_set/myfavourte/up" is "true", otherwise appended through range. Delete
				// removes the selection from the current block when it is a block-stock id,
				// otherwise from favourites. request_securites runs even when nothing is selected.
				if (e.Key.IsOneOf(Key.Insert, Key.Delete))
				{
					List<Security> selected_securities = get_selected_securities();
					if (selected_securities.Count > 0)
					{
						if (e.Key == Key.Insert)
						{
							if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
							{
								foreach (Security item in selected_securities)
								{
									DataService.Current.Provider.selfstock.insert_at(0u, item);
								}
							}
							else
							{
								DataService.Current.Provider.selfstock.range += selected_securities;
							}
						}
						else if (_block.isBlockStockId)
						{
							BlockStockManager.current.DelSecurityToBlock(_block.id, selected_securities);
						}
						else
						{
							DataService.Current.Provider.selfstock.removes(selected_securities);
						}
						set_defaut_selectItem();
					}
					request_securites();
				}
				else
				{
					if (e.Key == Key.Left)
					{
						scroll_data_grid_to_left();
						e.Handled = true;
						return;
					}
					if (e.Key == Key.Right)
					{
						scroll_data_grid_to_right();
						e.Handled = true;
						return;
					}
				}
			}
			if (visible_begin < 0)
			{
				set_scrollbar_value(0);
			}
		}

        /// <summary>
        /// Uses the last selected security with an empty name and skips BadSecurity. This overload
        /// is called directly from Ctrl+R with the exposed flag.
        /// </summary>
        private void set_belongs_header(bool isexpose)
        {
			if (data_grid.SelectedItems.Count >= 1)
	        {
	            Security selectedSecurities = get_selected_securities().LastOrDefault();
	            if (!selectedSecurities.IsBad)
	            {
	                belongs_window_factory.b_window.setContent(new BelongsConfiguare
	                {
	                    IsExposed = isexpose,
	                    securityName = string.Empty,
	                    security = selectedSecurities
	                });
	            }
	        }
        }

		/// <summary>
		/// Loaded handler: unlike the bool overload, it also needs a non-empty name from the last
		/// selected row and leaves IsExposed unset.
		/// </summary>
		private void set_belongs_header(object sender, RoutedEventArgs e)
		{
			if (data_grid.SelectedItems.Count >= 1)
			{
				Security security = get_selected_securities().LastOrDefault();
				if (!security.IsBad)
				{
					string selected_name = get_selected_name(get_selected_rows().LastOrDefault());
					if (!string.IsNullOrEmpty(selected_name))
					{
						belongs_window_factory.b_window.setContent(new BelongsConfiguare
						{
							securityName = selected_name,
							security = security
						});
					}
				}
			}
		}

		/// <summary>
		/// Completes a deferred auto-repeat move: the one request that was skipped while the key
		/// was held is made on release, and the flag is cleared so later releases do nothing.
		/// </summary>
		public void on_security_grid_key_up(object sender, KeyEventArgs e)
		{
			if (e.Key.IsOneOf(Key.Up, Key.Down))
			{
				if (is_need_request_after_repeat_keydown)
				{
					is_need_request_after_repeat_keydown = false;
					request_securites();
				}
			}
			else if (e.Key.IsOneOf(Key.Prior, Key.Next) && is_need_request_after_repeat_keydown)
			{
				is_need_request_after_repeat_keydown = false;
				request_securites();
			}
		}

		/// <summary>
		/// Walks the non-frozen columns, adding up their widths until it finds the column whose
		/// span contains the current horizontal offset, then brings that column into view. Example:
		/// offset 150 with widths 100 and 80 matches the second column (100 to 180), so num2 = 2
		/// and index frozencolumncount + 1 is scrolled to. Any failure while indexing or scrolling
		/// is ignored.
		/// </summary>
		private void scroll_data_grid_to_left()
		{
			double num = GetScrollbar(data_grid, "PART_HorizontalScrollBar").Value;
			if (num == 0.0)
			{
				return;
			}
			int num2 = 0;
			double num3 = 0.0;
			for (int i = data_grid.FrozenColumnCount; i < _column_disply_index.Count; i++)
			{
				DataGridColumn dataGridColumn = _column_disply_index[i];
				num2++;
				if (num3 <= num && num <= num3 + dataGridColumn.ActualWidth)
				{
					break;
				}
				num3 += dataGridColumn.ActualWidth;
			}
			try
			{
				DataGridColumn dataGridColumn2 = _column_disply_index[frozencolumncount + num2 - 1];
				data_grid.ScrollIntoView(data_grid.SelectedItem, dataGridColumn2);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Already at the maximum offset means there is nothing further right.
		/// </summary>
		private void scroll_data_grid_to_right()
		{
			int i = 0;
			int num = 0;
			ScrollBar scrollbar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
			if (scrollbar.Value == scrollbar.Maximum)
			{
				return;
			}
			double num2 = 0.0;
			int num3 = 0;
			num2 = 0.0;
			for (; i < data_grid.FrozenColumnCount; i++)
			{
				DataGridColumn dataGridColumn = _column_disply_index[i];
				num2 += dataGridColumn.ActualWidth;
			}
			// Frozen columns alone fill the grid's width, so there is no scrollable area.
			if (num2 >= data_grid.ActualWidth)
			{
				return;
			}
			// num4 is the content x of the view's right edge. Columns are counted while the
			// running width, which starts with the frozen columns, stays at or below it once
			// rounded. Example: frozen 100, grid 400, offset 0 and widths 120, 120, 120 give sums
			// 220, 340 and 460, so num3 = 2 and the third non-frozen column, the one crossing the
			// edge, is scrolled in.
			double num4 = data_grid.ActualWidth + scrollbar.Value;
			for (int j = data_grid.FrozenColumnCount + num; j < _column_disply_index.Count; j++)
			{
				DataGridColumn dataGridColumn2 = _column_disply_index[j];
				num2 += dataGridColumn2.ActualWidth;
				if (Math.Round(num2, 0) > Math.Round(num4, 0))
				{
					break;
				}
				num3++;
			}
			int num5 = data_grid.FrozenColumnCount + num3 + num;
			if (num5 <= _column_disply_index.Count - 1)
			{
				try
				{
					DataGridColumn dataGridColumn3 = _column_disply_index[num5];
					data_grid.ScrollIntoView(data_grid.SelectedItem, dataGridColumn3);
				}
				catch
				{
				}
				return;
			}
			// Every remaining column fits, so the last column is scrolled in instead.
			try
			{
				DataGridColumn dataGridColumn4 = _column_disply_index[_column_disply_index.Count - 1];
				data_grid.ScrollIntoView(data_grid.SelectedItem, dataGridColumn4);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Blanks the grid in place without refetching. Each row's bell control is detached by
		/// setting its security to BadSecurity, and each non-empty CellData becomes an empty
		/// plain-brush cell. A grid with no columns is left alone.
		/// </summary>
		private void empty_security_grid()
		{
			if (data_grid.Columns.Count == 0)
			{
				return;
			}
			for (int i = 0; i < data_grid.Items.Count; i++)
			{
				DataGridCell cell = data_grid.GetCell(i, Bell_ColumIndex);
				if (cell != null)
				{
					AnimatableBell first_visual_child = Helpers.get_first_visual_child<AnimatableBell>(cell);
					if (first_visual_child != null)
					{
						first_visual_child.security = Security.BadSecurity;
					}
				}
				DataRow dataRow = data_table.Rows[i];
				for (int j = 0; j < data_table.Columns.Count; j++)
				{
					CellData cellData = dataRow[j] as CellData;
					if (cellData != null && !string.IsNullOrEmpty(cellData.ToString()))
					{
						dataRow[j] = new CellData(string.Empty, "Brush.Plain", ImageType.None);
					}
				}
			}
		}

		/// <summary>
		/// Finds the position of the field named 排序 whose id is 0; if several match, the last one
		/// wins. All bells in SecurityNameLabelsDic are cleared. Without such a field, the plain
		/// blanking is used instead.
		/// </summary>
		private void empty_security_grid_with_index()
		{
			int num = -1;
			int num2 = 0;
			Weldalio.Sdk.Field[] array = _fields_array;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].UniqueName == "排序" && array[i].id == 0)
				{
					num = num2;
				}
				num2++;
			}
			foreach (KeyValuePair<int, SecurityNameLabel> securityNameLabels in SecurityNameLabelsDic)
			{
				securityNameLabels.Value.bell.Clear();
			}
			if (num < 0)
			{
				empty_security_grid();
				return;
			}
			for (int k = 0; k < data_grid.Items.Count; k++)
			{
				DataRow dataRow = data_table.Rows[k];
				for (int l = 0; l < data_table.Columns.Count; l++)
				{
					// The index column gets a 1-based absolute row number so fast scrolling still
					// shows where the window is. Example: visible_begin 40 puts "41" in row 0.
					if (l == num)
					{
						dataRow[l] = 
							new CellData((visible_begin + k + 1).ToString(), "Brush.Plain", ImageType.None);
					}
					else {
						CellData cellData = dataRow[l] as CellData;
						if (cellData != null && !string.IsNullOrEmpty(cellData.ToString()))
						{
	                        dataRow[l] = new CellData(string.Empty,
	                            "Brush.Plain", ImageType.None);
						}
					}
				}
			}
		}
		/// <summary>
		/// True only for a market block when the grid is not on the futures multiples page.
		/// </summary>
		public bool is_market_request => !is_futures_mutiples_page && _block.isMarketBlock;

		public bool is_belongs_location
		{
			get
			{
				return _is_belongs_location;
			}
			set
			{
				_is_belongs_location = value;
			}
		}
	}
}
