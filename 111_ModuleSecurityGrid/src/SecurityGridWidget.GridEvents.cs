/*
 * Partial class of the security list grid widget that handles scrolling, column changes and UI
 * events. SetScrollToSpecifyIndex fills one visible window of rows. It slices a local list when no
 * sort field is set; otherwise it sends a sorted-list request and fills the grid from the reply.
 * ReloadedType dispatches column commands from the board-type scheme to the drag, delete and add
 * handlers, which share DisableColums, m_conrol_columns_defs and _column_disply_index. Most of
 * those paths end by flagging the request list for recalculation and restarting the data feed. The
 * remaining handlers forward grid input, drive the column-drag popup and debounce relayout on
 * resize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interactivity;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using Weldalio.UI.Controls;
using Weldalio.Core;
namespace Module.SecurityGrid
{
	/// <summary>
	/// SecurityGridWidget.xaml 的交互逻辑
	/// </summary>
   
	public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable,Weldalio.Sdk.ModuleModel.ISpecialTemp,
		ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation,
        IConstituentStock,IGridConf,IMiniAppConfig,ISecondCastGroup,IIndexSettable,IScollToSpecifyIndex,IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable,IShanghaiFuturesGettabe
    {
        /// <summary>
        /// Loads the rows that start at absolute position value into the grid, sorted by sort_Args
        /// when it names a field. A visible_row_count of -1 means "use the manager's current
        /// viewport size".
        /// </summary>
        public void SetScrollToSpecifyIndex(int value, int visible_row_count , sort_args<Field> sort_Args )
        {
            try
            {
                // -1 is the sentinel callers such as UserControl_SizeChanged pass to reuse the
                // viewport size.
                if (visible_row_count == -1)
                {
                    visible_row_count = (int)this.manager.portview_size;
                }
                if (value < 0)
                {
                    return;
                }

                // Selection is reset and the pending follow security is dropped before any early
                // return, so a scroll always clears them.
                set_defaut_selectItem();

                followcode = Security.BadSecurity;

                // The scroll position is stored even when a later guard returns, so the next
                // refresh starts from this row.
                this.visible_begin = value;
                this.manager.scroll_value = value;
             
                if (sort_Args.sort_by != null)
                {
                    // The previous sort field is captured before it is overwritten so the header
                    // update can move the sort marker from the old column to the new one.
                    Field sort_header = this.sort_field;
                    this.update_headerByLinkTable(sort_Args.sort_by, sort_Args.order, sort_header);
                   
                    this.sort_field = sort_Args.sort_by;
                    this.sort_order_type = sort_Args.order;
                }

                // The delayed request is stopped because this call issues the request itself.
                delay_request_timer.Stop();
                if (!this.IsLoaded || !this.IsVisible || this.ActualWidth <= 0)
                {
                    return;
                }
                if (data_grid.SelectedItems.Count > 1)
                {
                    return;
                }
                if (this._block.IsBad)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }
                if (visible_row_count <= 0)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }

                // Scrolling past the end clears the grid and stops the feed instead of sending a
                // request.
                if (value >= this.total_count)
                {
                    this.StopDataFeed();
                    this.securities = new List<Security>();
                    empty_security_grid();
                    return;
                }

                // Clamps the window to the rows that exist, e.g. total_count 100, visible_begin
                // 95, 20 rows gives 5 rows; a zero difference is bumped to 1.
                if (this.visible_begin + (short)visible_row_count > this.total_count)
                {
					visible_row_count = (short)(this.total_count - this.visible_begin) == 0 ? 1 : (short)(this.total_count - this.visible_begin);
                }

                sort_args<Field> prepare_args = sort_args.make_sort_args<Field>(this.visible_begin, (short)visible_row_count, this.sort_order_type, this.sort_field);

                //如果是自选股
                if (this._block == Weldalio.Sdk.Blocks.my_favourite && this.sort_field==QuoteField.zero)
                {
                    // Unsorted favourites are sliced from a local list: the provider's stored
                    // order when the manager's sort type is none, otherwise the manager's own
                    // ordering.
                    var self_stock_list = SelfStockManager.instance.sort_type == SelfStockSortType.none ? DataService.Current.Provider.selfstock.query() : SelfStockManager.instance.query();
                    if (self_stock_list.Count - this.visible_begin <= 0)
                    {
                        this.securities = new List<Security>();
                        this.empty_security_grid();
                        return;
                    }
                    // Example: 30 stocks, visible_begin 25, 10 rows gives GetRange(25, 5). This
                    // path returns before the reply handlers below are attached.
                    this.done_realy_data(self_stock_list.GetRange(this.visible_begin, Math.Max(0, Math.Min(self_stock_list.Count - this.visible_begin, visible_row_count))));
                    return;
                }
                else if (this._block.isBlockStockId)
                {
					// Block-stock ids resolve to a local security list; bad securities are
					// filtered out before the empty check.
					var sss = BlockStockManager.current.GetBlockSecurities(_block.id);
					sss = sss.Where((Security code) => { return !code.IsBad; }).ToList();
					if (sss == null || sss.Count <= 0)
					{
						// With no members, the subscription is cancelled and listeners get -99999
						// for the average and 0 for the count.
						data_subscriptor?.Cancel();
						data_subscriptor = null;
						securities = sss;
						set_scroll_bar_visibility(false);
						if (this.UpdateAvgHandle != null && this.UpdateAvgHandle.GetInvocationList().Count() > 0)
							this.UpdateAvgHandle(-99999);
						if (this.UpdateSecurityLabel != null && this.UpdateSecurityLabel.GetInvocationList().Count() > 0)
							this.UpdateSecurityLabel(0,_block);
						return;
                    }
					// The filtered list is kept in _local_securities for later unsorted slicing.
					_local_securities = sss;
                    if (this.sort_field.Equals(QuoteField.zero))
                    {
						// A customized order from SelfStockManager is applied only when no sort
						// field is selected.
						if (SelfStockManager.instance.sort_type == SelfStockSortType.customize)
							_local_securities = SelfStockManager.instance.CheckSort(_local_securities);
						// The scroll bar maximum and the count label use the full list length, not
						// the visible slice.
						set__scrollbar_maxvalue(_local_securities.Count);
                        if (this.UpdateSecurityLabel != null && this.UpdateSecurityLabel.GetInvocationList().Count() > 0)
                            this.UpdateSecurityLabel(_local_securities.Count, _block);
                        if (this.weldalio_func == weldalio_function.watchers_security)
                            GetRisePercentage(true);
						// Math.Min keeps the start inside the list and Math.Max keeps the length
						// non-negative when visible_begin is past the end.
						done_realy_data(_local_securities.GetRange(Math.Min(this.visible_begin, _local_securities.Count), Math.Max(0, Math.Min(_local_securities.Count - this.visible_begin, visible_row_count))));
                        return;
                    }
					// With a sort field set, the local list is sent to the provider to be sorted
					// server-side for the requested window.
					var by = new SortedSecurityListRequestArgs(sss, prepare_args);
					security_list_requestor = DataService.Current.Provider.SendRequest(by);
                }
                else if (this._block == Weldalio.Sdk.Blocks.my_favourite)
                {
                    // Sorted favourites also go to the provider, but only when the favourites list
                    // is non-empty.
                    var cat = DataService.Current.Provider.selfstock.query();
                    if (cat.Count <= 0)
                    {
                        this.StopDataFeed();
                        this.securities = new List<Security>();
                        this.empty_security_grid();
                        return;
                    }
                    var args = new Weldalio.Sdk.Quotes.SortedSecurityListRequestArgs(cat, prepare_args);
                    security_list_requestor = DataService.Current.Provider.SendRequest(args);
                }
                else
                {
                    // Any other block is requested by its numeric id; an invalid window returns
                    // without sending anything.
                    if (prepare_args.IsBad)
                    {
                        return;
                    }
                    SortedCollectionRequestArgs args = new SortedCollectionRequestArgs((uint)this._block.id, prepare_args);
                    this.security_list_requestor = DataService.Current.Provider.SendRequest(args);
                }
                // Only the request paths reach here, because the local-slice paths already
                // returned.
                this.security_list_requestor.DoneUI((Requestor d, ReplyData data) =>
                {
                    // A reply with total <= 0 and an empty list is treated as a failed sort and
                    // falls back to a default sort.
                    SortedCollectionReplyData s_data = data as SortedCollectionReplyData;
                    #region 添加自选股报错的提示信息
                    //自选股排序报错的问题,添加回到默认模式的操作
                    if (s_data.total <= 0 && s_data.securities != null && s_data.securities.Count <= 0)
                    {
                        // Favourites fall back to no sort field, which sends the next request down
                        // the local-slice path. Other blocks fall back to rise_percentage
                        // descending.
                        if (this._block.Equals(Weldalio.Sdk.Blocks.my_favourite) && !this.sort_field.Equals(QuoteField.zero))
                        { 
                            //颜色调整回默认值
                            if (sort_column_header != null)
                            {
                                // The sort column header text is restored to the field's name, or
                                // to a blank for the column whose UniqueName contains the marker
                                // text. The header reference is then cleared.
                                if (sort_column_header.Content is TextBlock)
                                {
                                    (sort_column_header.Content as TextBlock).Text = ((sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记")) ? " " : ((sort_column_header.Tag as Field).UniqueName);
                                    sort_column_header = null;
                                }
                            }
                            update_header(QuoteField.zero, sort_order.descending);
                        }
                        else
                        {
                            //颜色调整回默认值
                            if (sort_column_header != null)
                            {
                                if (sort_column_header.Content is TextBlock)
                                {
                                    (sort_column_header.Content as TextBlock).Text = ((sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记")) ? " " : ((sort_column_header.Tag as Field).UniqueName);
                                    sort_column_header = null;
                                }
                            }
                            update_header(QuoteField.rise_percentage, sort_order.descending);
                        }
                        #region 对深证通,必须空一下栏
                        // For the sz_t block the grid is emptied so rows from the previous request
                        // do not stay on screen.
                        if (_block.Equals(Weldalio.Sdk.Blocks.sz_t))
                        {
                            this.securities = new List<Security>();
                            empty_security_grid();
                        }
                        #endregion

                        // The requestor is cancelled once its reply is consumed, in both the empty
                        // and the normal case.
                        if(d != null) d.Cancel();
                        return;
                    }
                    #endregion

                    done_realy_data(s_data.securities);
                    if (d != null) d.Cancel();
                });

                // A failed request only shows the provider's message; the grid keeps its current
                // rows.
                this.security_list_requestor.FailUI((Requestor _, FailData data) =>
                {
                    MessageBox.Show(data.message);
                });
            }
            catch
            {

            }
           
        }
        
		/// <summary>
		/// 点击单选框事件
		/// </summary>
		void InitRadioEvent()
		{
			// Checkbox overlay handling applies only to the AI similarity block, and it is wired
			// once: a non-empty list_radio means handlers are already attached.
			if (_block != Weldalio.Sdk.Blocks.ai_similiarty_type) return;

			if (list_radio == null)
			{
				list_radio = new List<CheckBox>();
			}
			if (list_radio.Count != 0)
			{
				return;
			}

			// The checkboxes are found in the grid's visual tree, so rows must already be
			// generated; if none are found, the method returns with list_radio still empty and can
			// try again on a later call.
			list_radio = Weldalio.Sdk.Helpers.find_visual_children<CheckBox>(data_grid).ToList();
			if (list_radio.Count == 0)
			{
				return;
			}
			foreach (var raido in list_radio)
			{
                raido.ToolTip = "点击可以叠加该股票的分时";
                // A left press on any checkbox first passes its row security to the Wave widget as
                // the similarity target.
                raido.PreviewMouseLeftButtonDown += (object _sender, MouseButtonEventArgs _e) =>
                {
                    Weldalio.Sdk.Helpers.exec_NotChangeTemp((Widget)this.ParentWindow.FindWidget("Wave"), (Ctrl) =>
                    {
                        AiWaveApp app = (AiWaveApp)Ctrl;
						app.UpdateUniqueSecurityFromOuslider(weldalio_function.watchers_security);
                        app.SetStockSimiliarty((Weldalio.Sdk.Security)raido.Tag);
                    });
                };
				raido.Checked += (object _sender, RoutedEventArgs _e) =>
				{
					(_sender as CheckBox).IsChecked = true;
					CheckBox boxSender = _sender as CheckBox;
					Security obj = boxSender.Tag as Security;
					// Checking adds the security to the Wave widget's superimpose content.
					Helpers.exec_NotChangeTemp((Widget)this.ParentWindow.FindWidget("Wave"), (Ctrl) =>
					{
						AiWaveApp app = (AiWaveApp)Ctrl;
						app.setSuperimposeContent(obj, (boxSender.IsChecked == true ? "true" : "false"));

						//清除不在superiposeList里的复选框
						System.Reflection.FieldInfo info = app.GetType().GetField("SuperimposeList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
						List<Security> superiposeList = info.GetValue(app) as List<Security>;
						foreach (var item in list_radio)
						{
							bool bIsInSuperiposeList = false;
							foreach (var superiposeItem in superiposeList)
							{
								if ((item.Tag as Security).Equals(superiposeItem))
								{
									bIsInSuperiposeList = true;
								}
							}
							if (!bIsInSuperiposeList)
							{
								item.IsChecked = false;
							}
						}
					});
                     
				};
				// Unchecking removes the security from the overlay by sending "false".
				raido.Unchecked += (object _sender, RoutedEventArgs _e) =>
				{
					CheckBox boxSender = _sender as CheckBox;
                    Security obj = boxSender.Tag as Security;
                    Helpers.exec_NotChangeTemp((Widget)this.ParentWindow.FindWidget("Wave"), (Ctrl) =>
                    {
                        AiWaveApp app = (AiWaveApp)Ctrl;
                        app.setSuperimposeContent(obj, "false");
                    });
                };
			}
		}

		/// <summary>
		/// Reorders the grid's columns to match the order of column_array and records each column
		/// in _column_disply_index by its display index.
		/// </summary>
		internal void reset_column_pos(RelatedQuotationDefinition[] column_array)
		{
			try
			{
				// The flag makes data_grid_ColumnDisplayIndexChanged ignore the index changes made
				// here, so they are not saved as a user drag.
				ColumnDisplayIndexChangedStop = true;

				List<RelatedQuotationDefinition> column_array_list = column_array.ToList();

				// Columns added by the widget itself (id zero with the placeholder name) are
				// stacked from the last display index downward, after the user columns.
				int disable_display_index = data_grid.Columns.Count - 1;
				foreach (var column in this.data_grid.Columns)
				{
					if (column.Header is DataGridColumnHeader)
					{
						DataGridColumnHeader header = column.Header as DataGridColumnHeader;
						Field field = header.Tag as Field;
						// A column whose field is in DisableColums is hidden at width 0 and
						// re-tagged as zero. It is then placed with the system columns at the end.
						if (DisableColums.ContainsKey(field))
						{
							DisableColums[field] = column;
							header.Tag = QuoteField.zero;
							column.MinWidth = 0;
							column.Width = 0;
							field = QuoteField.zero;
						}
						//是系统自己，添加的列
						if (field.Equals(QuoteField.zero) && field.UniqueName == "<字段>")
						{
							column.DisplayIndex = disable_display_index--;
							_column_disply_index[column.DisplayIndex] = column;
						}
						else
						{
							// User columns take the position of their definition in column_array.
							// A definition not found there gives IndexOf -1.
							RelatedQuotationDefinition related = m_conrol_columns_defs[field];
							int index = column_array_list.IndexOf(related);
							column.DisplayIndex = index;
							_column_disply_index[column.DisplayIndex] = column;
						}
					}
				}
			}
			catch (Exception)
			{

				// Any exception in the reordering falls back to a full "reset" rebuild of the
				// columns.
				this.ReloadedType(this.m_board_type, column_array, "reset");
			}
			// The flag is cleared after the try/catch, so later user drags are handled again.
			ColumnDisplayIndexChangedStop = false;
			this.is_need_calc_request_list = true;
			this.RestartDataFeed();
		}
		/// <summary>
		/// 删除列的协议下面的处理方法
		/// </summary>
		/// <param name="column_array"></param>
		internal void delete_column_by_command(RelatedQuotationDefinition[] column_array)
		{
			try
			{
				List<RelatedQuotationDefinition> column_array_list = column_array.ToList();
				foreach (var column in this.data_grid.Columns)
				{
					if (column.Header is DataGridColumnHeader)
					{
						DataGridColumnHeader header = column.Header as DataGridColumnHeader;
						Field field = header.Tag as Field;
						if (!field.Equals(QuoteField.zero))
						{
							RelatedQuotationDefinition related = m_conrol_columns_defs[field];
							int index = column_array_list.IndexOf(related);
							if (index < 0)
							{
								// The column is kept but hidden (width 0, tag zero) and stored in
								// DisableColums, so add_column_by_command can restore it without
								// rebuilding the table.
								header.Tag = QuoteField.zero;
								column.MinWidth = 0;
								column.Width = 0;
								m_conrol_columns_defs.Remove(field);
								DisableColums[field] = column;
								break;
							}
						}
					}
				}
			}
			catch (Exception) //有可能删除到valu的列，这时有可能导致报错
			{
				// An exception here falls back to a full "reset" rebuild.
				this.ReloadedType(this.m_board_type, column_array, "reset");
			}
			this.is_need_calc_request_list = true;
			this.RestartDataFeed();
		}


		/// <summary>
		/// 新建列的方法
		/// </summary>
		/// <param name="column_array"></param>
		internal void add_column_by_command(RelatedQuotationDefinition[] column_array)
		{
			List< RelatedQuotationDefinition> ori_changed_item = list_head_scheme_manager.instance.get_items_defs(m_board_type);
			if (ori_changed_item == null)
			{
				return;
			}
			int ori_index_count = ori_changed_item.Count;
			int new_index_count = column_array.Length;
			// Example: 8 saved definitions and 10 incoming give delta 2, so indices 9 and 8 are
			// processed. Nothing is added when delta <= 0.
			int delta = (new_index_count - ori_index_count);
			if (delta <= 0)
			{
				return;//没有多余的增加项，直接退出
			}
			List<Field> field_list = new List<Field>();
			List<RelatedQuotationDefinition> related_list = new List<RelatedQuotationDefinition>();
			// The walk goes backward from the end, so field_list ends up in reverse array order;
			// reset_column_pos later fixes the display order.
			for (int i = new_index_count - 1;  delta > 0;i--)
			{
				RelatedQuotationDefinition relate = column_array[i];
				// A null entry still uses up one of the delta slots.
				if (relate == null)
				{
					delta--;
					continue;
				}
				Field field;
				// Fields come from the attached related object when present, otherwise they are
				// built from the definition's id and name.
				if (relate.related_obj != null)
				{
					field = relate.related_obj as Weldalio.Sdk.IwencaiField;
				}
				else
				{
					field = Weldalio.Core.QuoteField.FromID((uint)relate.id, relate.name);
				}

				//之前保存过的禁用列
				if (DisableColums.ContainsKey(field))
				{
					DataGridColumn column = DisableColums[field];
					column.MinWidth = 20;
					column.Width = relate.width;
					m_conrol_columns_defs[field] = relate;
					(column.Header as DataGridColumnHeader).Tag = field;
					DisableColums.Remove(field);
					delta--;
					continue;
				}
				field_list.Add(field);
				related_list.Add(relate);
				delta--;
			}
			// When every new item was a restored column, only the positions need updating.
			if (field_list.Count <= 0)
			{
				reset_column_pos(column_array);
				return;
			}
	
			// New definitions and fields are appended to head_list, _fields_array and the cache so
			// the request list includes them.
			List<RelatedQuotationDefinition> temp = head_list.ToList();
			foreach (var item in related_list)
			{
				temp.Add(item);
			}
			head_list = temp.ToArray();

			List<Field> ori_field_list =  _fields_array.ToList();
			ori_field_list.AddRange(field_list);

			this._fields_array = ori_field_list.ToArray();
			// ItemsSource is detached while table columns are added and then reattached to the
			// table's default view.
			this.data_grid.ItemsSource = null;
			this.cache.fields = ori_field_list;

			foreach (var field in field_list)
			{
				this.data_table.fields.Add(field);
				this.data_table.add_field_column(field);
			}
				
			data_grid.ItemsSource = this.data_table.DefaultView;
			reset_column_pos(column_array);
			this.is_need_calc_request_list = true;
			this.RestartDataFeed();
		}
		/// <summary>
		/// 收到板块改变协议时的处理添加的处理
		/// </summary>
		/// <param name="type"></param>
		/// <param name="column_array"></param>
		/// <param name="action"></param>
		public void ReloadedType(board_type type,RelatedQuotationDefinition[] column_array, string action)
		{
			if (type == this.m_board_type)
			{
				if (this.data_grid.Columns.Count == 0)
				{
					return;
				}
				// "drag", "del" and "add" adjust columns in place and return. "reset" and any
				// other action string fall through to a full column rebuild.
				if (action == "drag")
				{
					reset_column_pos(column_array);
					return;
				}
				else if (action == "del")
				{
					delete_column_by_command(column_array);
					return;
				}
				else if (action == "add")
				{
					this.add_column_by_command(column_array);
					return;
				}
				else if (action == "reset")
				{
					// On reset, named-check blocks, block-stock ids and the recent list drop the
					// sort field, so the next load uses the local unsorted path.
					if (this.IsHasCheckNameBlock || this.block.isBlockStockId || this.block == Weldalio.Sdk.Blocks.my_recent)
                    {
                        this.sort_field = QuoteField.zero;
                        this.defaultFiled = QuoteField.zero;
                    }
					else if (this.block == Weldalio.Sdk.Blocks.local_securities)
					{
						// Local securities sort by full code ascending only when one of the three
						// flags is set; otherwise the current sort is kept.
						if (is_auto_set_head_list)
						{
							this.sort_field = QuoteField.full_code;
							this.sort_order_type = sort_order.ascending;
						}
						else if (is_futures_stock_link)
                        {
                            this.sort_order_type = sort_order.ascending;
							this.sort_field = QuoteField.full_code;
                        }
                        else if (is_main_contract)
                        {
                            this.sort_order_type = sort_order.ascending;
                            this.sort_field = QuoteField.full_code;
                        }
                    }
                    else if (this.block == Weldalio.Sdk.Blocks.shang_futures || this.block == Weldalio.Sdk.Blocks.da_shang_futures || this.block == Weldalio.Sdk.Blocks.zheng_shang_futures ||
						this.block.TotalilyEquals(Weldalio.Sdk.Blocks.basic_foregin_exchange) || this.block == Weldalio.Sdk.Blocks.shang_night || this.block == Weldalio.Sdk.Blocks.da_shang_night ||
						this.block == Weldalio.Sdk.Blocks.zheng_shang_night || this.block == Weldalio.Sdk.Blocks.index_futures || this.block == Weldalio.Sdk.Blocks.country_futures || this.block == Weldalio.Sdk.Blocks.GolbalAsia
						|| this.block == Weldalio.Sdk.Blocks.GolbalBigChina || this.block == Weldalio.Sdk.Blocks.GolbalEurope || this.block.TotalilyEquals(Weldalio.Sdk.Blocks.GolbalExrate) || this.block == Weldalio.Sdk.Blocks.GolbalShangping
						|| this.block == Weldalio.Sdk.Blocks.GolbalUsa || this.block == Weldalio.Sdk.Blocks.shanghai_gold_exchange || this.m_board_type == board_type.chatribute)
					{
                        this.sort_order_type = sort_order.ascending;
						this.sort_field = QuoteField.full_code;
					}
					else if (block == Weldalio.Sdk.Blocks.important_index)
					{
						// Important indices sort by rise percentage descending in the special
						// grid, otherwise by code ascending.
						this.sort_field = is_special_grid ? QuoteField.rise_percentage : QuoteField.full_code;
						this.sort_order_type = is_special_grid ? sort_order.descending : sort_order.ascending;
					}
					else
					{
						
						// Every other block defaults to rise percentage descending.
						this.sort_field = QuoteField.rise_percentage;
						this.sort_order_type = sort_order.descending;
					}
				}
				// The rebuild stops the feed, clears the header-modified flag, recreates the
				// columns and requests the securities again.
				StopDataFeed();
				this.is_need_calc_request_list = true;
				this.is_head_modifed = false;
				this.re_create_colums(type, column_array);
				this.request_securites();
			}
		}

        private void data_grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            on_preview_key_down(sender, e);
        }

        private void data_grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            on_preview_mouse_wheel(sender, e);
        }
        
        private void go_to_quotation_page_Click(object sender, MouseButtonEventArgs e)
        {
            // Records a mouse-click operation under "goto_page" before navigating.
            BratenorData.add_cur_to_module_op("goto_page", Weldalio.Sdk.BratenorInputDevice.mouse, Weldalio.Sdk.BratenorUserInput.click);
            go_to_quotation_page(sender, e);
        }
        private void on_preview_mouse_down_Click(object sender, MouseButtonEventArgs e)
        {
            on_preview_mouse_down(sender, e);
        }
        


        /// <summary>
        /// Saves the column order after a display-index change, unless the move put a column over
        /// the sort column.
        /// </summary>
        private void data_grid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            // These flags are set before the stop check, so index changes made by reset_column_pos
            // still mark the request list for recalculation.
            is_need_calc_request_list = true;
            is_head_modifed = true;
			if (ColumnDisplayIndexChangedStop) return;
			DataGridColumn ex;
			// If the column previously recorded at the new index is the id-0 column shown as the
			// sort column, the move is undone with RevertColumns and nothing is saved.
			if (_column_disply_index.TryGetValue(e.Column.DisplayIndex, out ex))
			{
				Field _f = (ex.Header as DataGridColumnHeader).Tag as Field;
				if (_f.id == 0 && _f.DisplayName.Equals("排序"))
				{
					RevertColumns();
					return;
				}
			}
			_column_disply_index[e.Column.DisplayIndex] = e.Column;
            // Saving is queued on the dispatcher at Send priority so it runs after the grid
            // finishes the current reorder.
            this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    save_scheme(is_head_modifed);
                }), DispatcherPriority.Send);
        }

        private void data_grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the grid becomes visible, a follow security set while it was hidden is cast
            // now.
            if ((bool)e.NewValue == true)
            {
                if (!followcode.IsBad)
                {
                    check_cast_security(followcode);
                }//没有做过的话执行卷帘
            }
            else if (m_board_type < board_type.indicator_blk0 || m_board_type > board_type.indicator_blk4)	// 非指标板块
            {
                //专 门为 called_for 写的，当对应 配置窗口变不显示的时候，列表一样也不可见了
                WeldalioWindow list_win = (this.ParentWindow as InstanceWindow).FindWindow(list_head_key);
                if (list_win != null && list_win.IsVisible)
                    list_win.Hide();
            }
            set_grid_focus();
        }

        /// <summary>
        /// Fills in a keyboard-search result from the grid's selected row, but only when the result
        /// has no valid security of its own.
        /// </summary>
        private void OnExcuteKeyBoardGetResult(object sender, ExecutedRoutedEventArgs e)
        {
            if (!IsVisible)
                return;

		   KeyboardElfResultCastArgs re_castArgs= e.Parameter as KeyboardElfResultCastArgs;

		   if (!re_castArgs.new_security.IsBad)
		   {
              return;
		   }

		   // The index sent on is absolute: visible_begin 40 with selected row 3 gives 43. An
		   // out-of-range selection leaves the arguments unchanged.
		   int selectIndex=  data_grid.SelectedIndex;
		   var list= this.securities as List<Security>;
		   if (list != null && selectIndex < list.Count && selectIndex >= 0)
		   {
				re_castArgs.new_security = list[selectIndex];
				re_castArgs.block=this._block;
				re_castArgs.index= selectIndex + visible_begin;
				re_castArgs.order=sort_order_type;
				re_castArgs.sort_id=sort_field;
				re_castArgs.link_security = this._security;
				re_castArgs.from_type = where_from_type.quotation_list;
		   }
           
        }
		#region 移动列表头相关代码
		/// <summary>
		/// Frozen columns are released for the drag so any column can be moved.
		/// </summary>
		private void OnColumnDragStarted(object sender, DragDeltaEventArgs e)
		{
			this.data_grid.FrozenColumnCount = 0;
		}

        private void OnColumnHeaderDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The mouse-up handling is queued so it runs after the grid finishes the drag.
            Dispatcher.BeginInvoke((Action)(on_mouse_up), DispatcherPriority.Send);
        }

        /// <summary>
        /// Shows a popup the size of the dragged column under the drag indicator so the whole
        /// column appears to move with the mouse.
        /// </summary>
        private void OnColumnReordering(object sender, DataGridColumnReorderingEventArgs e)
		{
			e.DropLocationIndicator.Background = Brushes.White;
			DataGridIndicator = e.DragIndicator;
			DataGridIndicator.BorderThickness = new Thickness(0);
			DragedColumn = e.Column;
			DrageColumnLabel.Width = DragedColumn.ActualWidth;

			// The label height is the grid height minus 14.
			DrageColumnLabel.Height = data_grid.ActualHeight - 15 + 1;
			// The popup is created once and reused for later drags.
			if (this._Dragedpopup == null)
			{
				_Dragedpopup = new Popup();
				_Dragedpopup.Child = DrageColumnLabel;
				_Dragedpopup.AllowsTransparency = true;
				_Dragedpopup.Placement = PlacementMode.Bottom;
			}
			if (this.DataGridIndicator != null)
			{
				this._Dragedpopup.PlacementTarget = DataGridIndicator;
				// The negative vertical offset lifts the popup by the header height, so it covers
				// the column from its header down.
				_Dragedpopup.VerticalOffset = -this.header_actual_height;
				_Dragedpopup.HorizontalOffset = 0;
			}
			if (this._Dragedpopup != null)
			{
				this._Dragedpopup.IsOpen = true;
			}
		}

		private void OnColumnDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (this._Dragedpopup != null)
			{
				this._Dragedpopup.HorizontalOffset = e.HorizontalChange;
				// The popup follows the horizontal drag and stays open only while the grid's drag
				// indicator is visible.
				this._Dragedpopup.IsOpen = this.DataGridIndicator.Visibility == Visibility.Visible;
			}
		}

		private void OnColumnDragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (this._Dragedpopup != null)
			{				
				this._Dragedpopup.IsOpen = false;
			}
		}
		#endregion

        /// <summary>
        /// Handles resizing by redoing the row layout and reloading the visible window.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsVisible && IsLoaded)
            {
                // Concept boards with a main/follow pair relayout at once; Item2 chooses between
                // following a scroll index and reloading the current window with the viewport row
                // count.
                if (MainAndFollow != null && this.m_board_type == board_type.concept)
                {
                    if (MainAndFollow.Item2)
                    {
                        updatelayout_rows(null, null);
                        SetScrollIndexByValue(GetVisibleBegin);
                    }
                    else
                    {
                        updatelayout_rowsByBlockSameCol(null, null);
                        SetScrollToSpecifyIndex(this.visible_begin , -1 ,GetSortArgs);
                    }
                    e.Handled = true;
                    return;
                }
				// When maximized, favourites relayout immediately and other blocks use a 10 ms
				// timer interval. Otherwise the timer keeps its existing interval and coalesces
				// repeated resize events.
				if ((ParentWindow as Window).WindowState == WindowState.Maximized)
				{
					//必须自选股系统板块添加这个判断
					if (this._block == Weldalio.Sdk.Blocks.my_favourite)
					{
						updatelayout_rows(null, null);
						return;
					}
					updatelayout_rows_timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
				}
                updatelayout_rows_timer.Start();
            }
        }

        private void data_grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
			// For watchers or floating-scrollbar grids, the horizontal scroll bar is shown only
			// while the mouse is over the grid and hidden again on leave.
			if (this.weldalio_func == weldalio_function.watchers_security || this.is_float_horizontal_scrollbar )
			{
				data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
			}
            
        }

        private void data_grid_PreviewMouseLeave(object sender, MouseEventArgs e)
        {
			if (this.weldalio_func == weldalio_function.watchers_security || this.is_float_horizontal_scrollbar)
			{
				data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			}
        }

        /// <summary>
        /// On load, rows are laid out before the checkbox handlers are wired, because
        /// InitRadioEvent looks for checkboxes in the generated rows.
        /// </summary>
        void SecurityGridWidget_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible && IsLoaded)
            {
                updatelayout_rows(null, null);
                InitRadioEvent();
            }
        }
    }
}
