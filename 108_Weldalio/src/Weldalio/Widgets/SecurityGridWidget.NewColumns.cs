/*
 * Locates a security picked through a KeyboardElfResultCastArgs inside the grid, and builds the
 * grid's template columns. DealLocation chooses where the block's security list comes from: a
 * server-side block sort, a market list request, a local custom block, a block-id lookup, or the
 * favourites list. It then hands the list either to handle_dealLocation or to
 * locate_by_sercurities. locate_by_sercurities sets followcode, the sort header, the scrollbar and
 * the page of rows given to done_realy_data. The column builders all record a copy of their IDDtos
 * in m_conrol_columns_defs under the column's field, then attach a header from add_header and a
 * cell template.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Util;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
using InitTransXml = Weldalio.Sdk.InitTransXml;

namespace Weldalio.Widgets
{
	public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface, IClawContext
	{
		/// <summary>
		/// Stores the args in tempArgs and returns early for null args or a null or bad
		/// new_security. This is async void, so callers cannot await it, and fields such as _block
		/// and sort_field are already changed before its awaits finish.
		/// </summary>
		public async void DealLocation(KeyboardElfResultCastArgs e)
		{
			tempArgs = e;
			KeyboardElfResultCastArgs args;
			if ((args = tempArgs) == null)
				return;
			KeyboardElfResultCastArgs keyboard_elf_args = args;
			if (keyboard_elf_args == null || keyboard_elf_args.new_security == null ||
			    Security.IsNullOrBad(keyboard_elf_args.new_security))
				return;

			// _block is assigned before any await, so locate_by_sercurities and SetBlockIDToGrid
			// see the new block while the list is still being fetched.
			_block = keyboard_elf_args.block;
			is_first_requset = false;
			Focus();
			if (keyboard_elf_args.block == Weldalio.DataModel.Business.Blocks.jalsavan_hs_bk ||
			    keyboard_elf_args.block == Weldalio.DataModel.Business.Blocks.hy_index_bk ||
			    keyboard_elf_args.block == Weldalio.DataModel.Business.Blocks.dp_fx_bk ||
			    keyboard_elf_args.block == Weldalio.DataModel.Business.Blocks.gn_index_bk ||
			    keyboard_elf_args.block == Weldalio.DataModel.Business.Blocks.dy_index_bk)
			{
				// For these five blocks, only requests from whole_market or security_block take
				// the server-sorted path. Other sources fall through to the generic non-favourite
				// branch below.
				if (keyboard_elf_args.from_type == where_from_type.whole_market ||
				    keyboard_elf_args.from_type == where_from_type.security_block)
				{
					// The feed is stopped before awaiting the sorted result, so updates for the
					// old list don't arrive while the new one is loading.
					StopDataFeed();
					SortedResult sortData = await SortHelper.BlockSortedAsync(
						keyboard_elf_args.block.id,
						new SortArgs(0, 0, sort_order_type, sort_field), BlockSortType.normal);
					handle_dealLocation(keyboard_elf_args, sortData);
					return;
				}
			}

			if (keyboard_elf_args.block != Weldalio.DataModel.Business.Blocks.my_favourite)
			{
				StopDataFeed();
				if (keyboard_elf_args.block.isMarketBlock())
				{
					Market market = null;
					// get_block_market fills market by ref. The list is then requested with the
					// grid's current sort field and order.
					get_block_market(keyboard_elf_args.block, ref market);
					MarketListReplyData marketListReplyData = new MarketListReplyData(
						await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, this.sort_field,
							this.sort_order_type));
					// For ShanghaiEngery, when unusual_type may be sorted on, the list is replaced
					// by the first realtime reply that carries unusual_type for the same
					// securities, tagged with the block's exchange id.
					if (keyboard_elf_args.block == Weldalio.DataModel.Business.Blocks.ShanghaiEngery &&
					    !NotSupportSortFields.Contains(Weldalio.Core.QuoteFields.unusual_type))
					{
						marketListReplyData = new MarketListReplyData(
							(await NewProtocol.DataCenter.RequestRealtimeV2(
								marketListReplyData.securities, new List<QuoteField>()
								{
									Weldalio.Core.QuoteFields.unusual_type
								})).FirstOrDefault(), keyboard_elf_args.block.GetExchangeIdByBlock(), 0, 1024);
					}

					StopDataFeed();
					locate_by_sercurities(marketListReplyData.securities, keyboard_elf_args, false);
				}
				else
				{
					// Looks for a custom block whose id matches _block. The first match handles
					// the request and returns, so the InitTransXml lookup below runs only when no
					// custom block matches.
					List<BlockStockSubItem> block_list = BlockStockManager.current.GetBlockList();
					foreach (BlockStockSubItem item in block_list)
					{
						if (item.id == this._block.id)
						{
							List<Security> block_securities = BlockStockManager.current.GetBlockSecurities(this._block.id);
							StopDataFeed();
							// A sort field equal to zero means no active sort, so the block's
							// stored order is used as is. Any other field is sorted locally and
							// goes through handle_dealLocation instead.
							if (sort_field.FieldID == Weldalio.Core.QuoteFields.zero.FieldID)
							{
								locate_by_sercurities(block_securities, keyboard_elf_args, false);
							}
							else
							{
								SortedResult sortData = await SortHelper.SecuriteisSortedAsync(block_securities,
									new SortArgs(0, 0, this.sort_order_type, this.sort_field), false);
								handle_dealLocation(keyboard_elf_args, sortData);
							}

							return;
						}
					}

					var securities =
						await InitTransXml.GetSecurity(Weldalio.DataModel.Business.Blocks.bad,
							keyboard_elf_args.block.id.ToString());
					locate_by_sercurities(securities.ToList(), keyboard_elf_args, false);
				}
			}
			else
			{
				// Favourites load according to _currentSelfStockShowType and are located with
				// isfavorite true, which keeps the current sort header. The selection is then
				// moved to followcode.
				List<Security> list = await GetSelfSecurities(_currentSelfStockShowType);
				if (sort_field.FieldID == Weldalio.Core.QuoteFields.zero.FieldID)
				{
					this.locate_by_sercurities(list, keyboard_elf_args, true);
					this.data_grid.SelectedIndex = this.find_security_index(this.followcode);
				}
				else
				{
					// The as-cast gives null when the sort result's Securities is not a
					// List<Security>. In that case nothing is located, but request_securites below
					// still runs.
					List<Security> sortedSelfSecurities =
						(await SortHelper.SecuriteisSortedAsync(list,
							new SortArgs(0, 0, this.sort_order_type, this.sort_field), false)).Securities as List<Security>;
					if (sortedSelfSecurities != null)
					{
						this.locate_by_sercurities(sortedSelfSecurities, keyboard_elf_args, true);
						this.data_grid.SelectedIndex = this.find_security_index(this.followcode);
					}
				}

				request_securites();
			}
		}

		/// <summary>
		/// Works on the whole list, not just one page. It returns on a null or empty list, and also
		/// when new_security's code is absent, matching by Code equality.
		/// </summary>
		private void locate_by_sercurities(List<Security> securities, KeyboardElfResultCastArgs args, bool isfavorite)
		{
			if (securities == null || securities.Count == 0)
				return;
			// cast_security_logic runs before the membership check, so the security is cast even
			// when the list does not contain it.
			cast_security_logic(args.new_security);
			if (!securities.Any(it => it.Code.Equals(args.new_security.Code)))
				return;

			int security_index = securities.FindIndex(it => it.Code.Equals(args.new_security.Code));
			// A direct cast, so extra_params must be null or a Dictionary<string, object>; any
			// other type throws InvalidCastException.
			Dictionary<string, object> extra_params = (Dictionary<string, object>)args.extra_params;
			// A "CustomBlock" entry is treated like a favourites list, so the current sort is
			// kept.
			if (extra_params != null && extra_params.ContainsKey("CustomBlock"))
			{
				isfavorite = true;
			}
			// Except for favourites and the five index-type blocks, locating resets the sort to
			// full_code with no order, both in the header and in sort_order_type and sort_field.
			if (!isfavorite && !(args.block == Weldalio.DataModel.Business.Blocks.jalsavan_hs_bk) &&
			    !args.block.Equals(Weldalio.DataModel.Business.Blocks.gn_index_bk) &&
			    !Block.Equals(Weldalio.DataModel.Business.Blocks.dp_fx_bk) &&
			    !Block.Equals(Weldalio.DataModel.Business.Blocks.hy_index_bk) &&
			    !Block.Equals(Weldalio.DataModel.Business.Blocks.dy_index_bk))
			{
				update_header(Weldalio.Core.QuoteFields.full_code, SortOrder.None);
				sort_order_type = SortOrder.None;
				sort_field = Weldalio.Core.QuoteFields.full_code;
			}

			// portview_size is the page size used by every GetRange below, narrowed to short.
			short portview_size = (short)manager.portview_size;
			followcode = args.new_security;
			// When the request comes from whole_market and the grid already shows the code, only
			// the selection moves: nothing is reloaded and the scrollbar stays where it is.
			if (Securities != null && args.from_type == where_from_type.whole_market &&
			    Securities.Any(it => it.Code.Equals(args.new_security.Code)))
			{
				this.data_grid.SelectedIndex = this.find_security_index(this.followcode);
				return;
			}

			// Three cases follow. The whole list fits in one page; the target is within a page of
			// the end; or the page starts at the target. For example, with 50 securities, a page
			// of 20 and the target at index 40, 50 − 40 = 10 is under 20, so visible_begin becomes
			// 10 and the scrollbar is set to 30.
			if (securities.Count <= portview_size)
			{
				set__scrollbar_value_unselected(0);
				done_realy_data(securities.GetRange(0, Math.Max(0, Math.Min(securities.Count - visible_begin, portview_size))));
			}
			else if (securities.Count - security_index < portview_size)
			{
				visible_begin = portview_size - (securities.Count - security_index);
				set__scrollbar_value_unselected(securities.Count - portview_size);
				done_realy_data(securities.GetRange(visible_begin, portview_size));
			}
			else
			{
				set__scrollbar_value_unselected(security_index);
				done_realy_data(securities.GetRange(visible_begin, Math.Min(securities.Count - visible_begin, portview_size)));
			}

			// The scrollbar maximum follows the full list count, so rows outside the loaded page
			// can still be scrolled to.
			SetScrollbarMaxvalue(securities.Count);
		}

		/// <summary>
		/// In PerListPage scroll mode, one step equals the row count currently in data_table;
		/// otherwise it is system_step_count.
		/// </summary>
		private void on_applied()
		{
			if (SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.PerListPage)
			{
				this.step_count = this.data_table.Rows.Count;
				return;
			}

			this.step_count = this.system_step_count;
		}

		/// <summary>
		/// Sets ColumnDisplayIndexChangedStop, then stops and starts RevertColumnTimer, which
		/// restarts its countdown so repeated calls lead to one tick after the last call.
		/// </summary>
		private void RevertColumns()
		{
			this.ColumnDisplayIndexChangedStop = true;
			this.RevertColumnTimer.Stop();
			this.RevertColumnTimer.Start();
		}

		private Label DrageColumnLabel { get; set; }

		/// <summary>
		/// Derives a block from a name and casts it: first_name when it is given, otherwise the
		/// selected security's name. An empty selected name ends the method.
		/// </summary>
		private void SetBlockIDToGrid(string first_name)
		{
			string text = "";
			// With Securities null, the lifted comparison null <= 0 is false, so the method goes
			// on; only a count of zero or less returns here.
			if (this.Securities?.Count <= 0)
				return;
			if (first_name == "")
			{
				text = this.get_selected_security_name();
				if (text == "")
					return;
			}
			else
			{
				text = first_name;
			}
			if (text == "" && this._block == Weldalio.DataModel.Business.Blocks.dp_fx_bk)
			{
				return;
			}
			if (text == "" && this.is_futures_stock_link)
			{
				foreach (object obj in Weldalio.Sdk.Util.VirtualTreeHelpers.FindVisualWigetChildren<IBlockSettable>(this.ParentModuleGroupObject))
				{
					if (obj is IGroupable && obj as IGroupable != this)
						(obj as IBlockSettable as ISecuritiesSettable).Securities = new List<Security>();
				}
				this.replacecounttext("0");
				return;
			}
			// The block id is looked up from the name through InitTransXml.GetBlockIdByBlockName,
			// and the name itself becomes the block's text.
			Block block = new Block(InitTransXml.GetBlockIdByBlockName(text), text);
			this.cast_block_id(block);
		}

		/// <summary>
		/// Each call attaches another handler to the shared app_set_foucs_command binding.
		/// </summary>
		public void app_set_focus_cast_command()
		{
			((ConsoleCommand)ConsoleCommands.app_set_foucs_command).command_binding.Executed += delegate(object sender, ExecutedRoutedEventArgs e)
			{
				// Reacts only to the "search_function" parameter. A hidden widget leaves the event
				// unhandled, so another instance's handler can still take focus.
				if (e.Parameter.ToString() == "search_function")
				{
					if (!IsVisible)
						return;
					
					Focusable = true;
					Focus();
					e.Handled = true;
				}
			};
		}

		/// <summary>
		/// Shows a modal tip that the column cannot be placed before the serial-number column.
		/// isMessageBoxControlShow stays true until ShowDialog returns.
		/// </summary>
		private void ShowColumnChangeTip()
		{
			isMessageBoxControlShow = true;
			MessageBoxControl content = new MessageBoxControl("当前列不可排在序号之前", message_box_button_type.OnlyOk);
			WeldalioWindow module_window = new WeldalioWindow(false, false)
			{
				Content = content,
				Width = 310,
				Height = 170,
				WindowStartupLocation = WindowStartupLocation.CenterScreen
			};
			module_window.HideMaxAndMinBtn();
			module_window.Focus();
			module_window.Loaded += delegate(object sender, RoutedEventArgs e)
			{
				module_window.SetTitleContent("提示");
				module_window.CaptionBar.Title.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);
			};
			// Queued before ShowDialog. The dialog's nested message loop processes it, so
			// OnHeaderSizeChangedMousUp runs while the tip is open.
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				OnHeaderSizeChangedMousUp();
			}), DispatcherPriority.Send);
			module_window.ShowDialog();
			isMessageBoxControlShow = false;
		}

		/// <summary>
		/// The main focus flag ends true only when is_set_secondary_focus_control is false.
		/// </summary>
		private void set_grid_focus()
		{
			is_set_main_focus_control = true;
			if (is_set_secondary_focus_control)
			{
				is_set_main_focus_control = false;
			}
		}
		
		/// <summary>
		/// Marks the event handled for the quotation page, for the AI similarity and ETF holding
		/// blocks and for the abnormalstock board type. It still goes on to cast the selected
		/// security and notify listeners.
		/// </summary>
		private async void DataGridSelectionChanged(object obj, SelectionChangedEventArgs e)
		{
			if (is_in_quotation_page)
				e.Handled = true;
			if (_block == Weldalio.DataModel.Business.Blocks.ai_similiarty_type || _block == Weldalio.DataModel.Business.Blocks.ai_similarty_belong_block_type || _block == Weldalio.DataModel.Business.Blocks.ETF_heavystock || _block == Weldalio.DataModel.Business.Blocks.ETFHoldSharesStock)
				e.Handled = true;
			GridBoardTypes? boardType = this.CurrentGridBoardType.BoardType;
			GridBoardTypes abnormalstock = GridBoardTypes.abnormalstock;
			// Works out to boardType == abnormalstock. For a null boardType, GetValueOrDefault
			// gives the enum default, but the second operand is false, so the whole test is false.
			if (boardType.GetValueOrDefault() == abnormalstock & boardType != null)
			{
				e.Handled = true;
			}

			// Multi-selection is cleared unless LeftShift or LeftCtrl is held; the right-hand
			// modifier keys are not checked.
			if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
			{
				this.MultiSelectSecurities.Clear();
			}
			if (BelongsWindow.Current.CanEidt() && is_releted_page_linkage)
			{
				await this.set_belongs_header(false);
			}
			// UnNeedSelectedChanged stops the handler after the belongs-header update but before
			// any security is cast.
			if (UnNeedSelectedChanged)
				return;
			Security security = get_selected_security();
			if (security != null)
			{
				if (is_quamevik_for_option && this.SendProcessMessage != null)
					SendProcessMessage(security, null);
				cast_security(security);
			}
			// A mini app gets MiniAppEvent and returns when the selected name is neither "" nor
			// "--". Otherwise a futures-stock-linked grid derives a block from the selected name.
			if (IsMiniApp)
			{
				string name = get_selected_security_name();
				if (name != "" && name != "--")
				{
					MiniAppEvent?.Invoke(MiniAppType.FutureStock, security, name);
					return;
				}
			}
			else if (is_futures_stock_link)
			{
				SetBlockIDToGrid("");
			}
		}

		/// <summary>
		/// Builds a column of WeldalioGridJLRCell bound to item.FieldName through
		/// cell_textCellData_converter. The definition is stored under a QuoteField made from
		/// RealID, so a second item with the same RealID key overwrites the first.
		/// </summary>
		protected DataGridTemplateColumn AddJLRNewColumn(IDDtos item, double width)
		{
			QuoteField quoteField = new QuoteField((uint)item.RealID, "", FieldDataType.String, TradeClass.A);
			m_conrol_columns_defs[quoteField] = item.Copy();
			DataTemplate dataTemplate = new DataTemplate();
			Binding binding = new Binding(item.FieldName.ToString())
			{
				Converter = new cell_textCellData_converter()
			};
			DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
			dataGridTemplateColumn.Width = width;
			DataGridColumnHeader dataGridColumnHeader = add_header(quoteField, ColumnAlignment.Right);
			dataGridTemplateColumn.Header = dataGridColumnHeader;
			FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(WeldalioGridJLRCell), "WeldalioGridJLRCell");
			frameworkElementFactory.SetValue(WeldalioGridJLRCell.CellJLRDataTextProperty, binding);
			dataTemplate.VisualTree = frameworkElementFactory;
			dataGridTemplateColumn.CellTemplate = dataTemplate;
			return dataGridTemplateColumn;
		}

		/// <summary>
		/// Builds a right-aligned DoubleDataGridCell column whose width comes from
		/// item.WeldalioWidth. Unlike the other builders, its QuoteField carries item.FieldName as
		/// its name.
		/// </summary>
		protected DataGridTemplateColumn AddDoubleDataColumn(IDDtos item, double width)
		{
			QuoteField quoteField = new QuoteField((uint)item.RealID, item.FieldName, FieldDataType.String, TradeClass.A);
			m_conrol_columns_defs[quoteField] = item.Copy();
			DataTemplate dataTemplate = new DataTemplate();
			Binding binding = new Binding(item.FieldName.ToString())
			{
				Converter = new cell_textCellData_converter()
			};
			DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
			dataGridTemplateColumn.Width = item.WeldalioWidth;
			DataGridColumnHeader dataGridColumnHeader = add_header(quoteField, ColumnAlignment.Right);
			dataGridTemplateColumn.Header = dataGridColumnHeader;
			FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(DoubleDataGridCell), "DoubleDataGridCell");
			frameworkElementFactory.SetValue(DoubleDataGridCell.CellDataTextProperty, binding);
			frameworkElementFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
			if (!string.IsNullOrEmpty(this.FixedFontSizeKey))
			{
				// Here the font size is a resource reference on TextBlock.FontSize, so it follows
				// later changes to that resource. The code and name columns pass the key through
				// GridCellFontSizeKeyProperty instead.
				frameworkElementFactory.SetResourceReference(TextBlock.FontSizeProperty, this.FixedFontSizeKey);
			}
			dataTemplate.VisualTree = frameworkElementFactory;
			dataGridTemplateColumn.CellTemplate = dataTemplate;
			return dataGridTemplateColumn;
		}

		/// <summary>
		/// Each cell is a DockPanel holding a centred CheckBox that starts collapsed and has no
		/// binding; only the header and the stored definition tie it to the field.
		/// </summary>
		protected DataGridTemplateColumn add_ai_similarty_column(IDDtos item, double width)
		{
			QuoteField quoteField = new QuoteField((uint)item.RealID, "", FieldDataType.String, TradeClass.A);
			m_conrol_columns_defs[quoteField] = item.Copy();
			DataTemplate dataTemplate = new DataTemplate();
			FrameworkElementFactory checkBoxFactory = new FrameworkElementFactory(typeof(CheckBox));
			checkBoxFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			checkBoxFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
			checkBoxFactory.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
			DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
			dataGridTemplateColumn.Width = width;
			DataGridColumnHeader dataGridColumnHeader = add_header(quoteField, item.Alignment);
			dataGridTemplateColumn.Header = dataGridColumnHeader;
			FrameworkElementFactory cellPanelFactory = new FrameworkElementFactory(typeof(DockPanel));
			cellPanelFactory.SetValue(DockPanel.LastChildFillProperty, true);
			cellPanelFactory.AppendChild(checkBoxFactory);
			dataTemplate.VisualTree = cellPanelFactory;
			dataGridTemplateColumn.CellTemplate = dataTemplate;
			return dataGridTemplateColumn;
		}

		/// <summary>
		/// Uses the caller's field as both the definition key and the header field.
		/// IsFromMainContractorList is set for futures small windows and main contractor lists.
		/// </summary>
		protected DataGridTemplateColumn add_security_new_column(IDDtos item, Field field)
		{
			m_conrol_columns_defs[field] = item.Copy();
			DataTemplate dataTemplate = new DataTemplate();
			Binding binding = new Binding(item.FieldName.ToString())
			{
				Converter = new cell_textCellData_converter()
			};
			DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
			dataGridTemplateColumn.Width = item.WeldalioWidth;
			DataGridColumnHeader dataGridColumnHeader = add_header(field, item.Alignment);
			dataGridTemplateColumn.Header = dataGridColumnHeader;
			FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(WeldalioGridNameCell), "WeldalioGridNameCell");
			frameworkElementFactory.SetValue(WeldalioGridNameCell.IsFromMainContractorListProperty, this.IsFuturesSmallWindow || this.is_MainContractorList);
			frameworkElementFactory.SetValue(WeldalioGridNameCell.CellNameDataTextProperty, binding);
			if (!string.IsNullOrEmpty(this.FixedFontSizeKey))
			{
				frameworkElementFactory.SetValue(BaseGridCell.GridCellFontSizeKeyProperty, this.FixedFontSizeKey);
			}
			dataTemplate.VisualTree = frameworkElementFactory;
			dataGridTemplateColumn.CellTemplate = dataTemplate;
			return dataGridTemplateColumn;
		}

		/// <summary>
		/// Code column sized by item.WeldalioWidth and bound through WeldalioGridCodeCell, keyed by
		/// a QuoteField built from RealID.
		/// </summary>
		protected DataGridTemplateColumn AddCodeColumn(IDDtos item)
		{
			QuoteField quoteField = new QuoteField((uint)item.RealID, "", FieldDataType.String, TradeClass.A);
			m_conrol_columns_defs[quoteField] = item.Copy();
			DataTemplate dataTemplate = new DataTemplate();
			Binding binding = new Binding(item.FieldName.ToString())
			{
				Converter = new cell_textCellData_converter()
			};
			DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
			dataGridTemplateColumn.Width = item.WeldalioWidth;
			DataGridColumnHeader dataGridColumnHeader = add_header(quoteField, item.Alignment);
			dataGridTemplateColumn.Header = dataGridColumnHeader;
			FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(WeldalioGridCodeCell), "WeldalioGridCodeCell");
			frameworkElementFactory.SetValue(WeldalioGridCodeCell.CellDataTextProperty, binding);
			if (!string.IsNullOrEmpty(this.FixedFontSizeKey))
			{
				frameworkElementFactory.SetValue(BaseGridCell.GridCellFontSizeKeyProperty, this.FixedFontSizeKey);
			}
			dataTemplate.VisualTree = frameworkElementFactory;
			dataGridTemplateColumn.CellTemplate = dataTemplate;
			return dataGridTemplateColumn;
		}

		/// <summary>
		/// Index-text column whose field and width both come from the caller. Its IndexGridCell is
		/// bound through CellDataIndexTextProperty and gets no fixed font size key.
		/// </summary>
		private DataGridTemplateColumn add_indextext_column(IDDtos item, Field field, double width)
		{
			m_conrol_columns_defs[field] = item.Copy();
			DataTemplate dataTemplate = new DataTemplate();
			Binding binding = new Binding(item.FieldName.ToString())
			{
				Converter = new cell_textCellData_converter()
			};
			DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
			dataGridTemplateColumn.Width = width;
			DataGridColumnHeader dataGridColumnHeader = add_header(field, item.Alignment);
			dataGridTemplateColumn.Header = dataGridColumnHeader;
			FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(IndexGridCell), "IndexGridCell");
			frameworkElementFactory.SetValue(IndexGridCell.CellDataIndexTextProperty, binding);
			dataTemplate.VisualTree = frameworkElementFactory;
			dataGridTemplateColumn.CellTemplate = dataTemplate;
			return dataGridTemplateColumn;
		}
	}
}
