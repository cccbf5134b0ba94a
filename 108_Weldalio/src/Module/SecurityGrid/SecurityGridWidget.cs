/*
 * Builds a read-only WPF DataGrid of securities, with a separate vertical ScrollBar docked to its
 * right inside a DockPanel, and wires grid, header-drag, size, mouse and visibility events in the
 * constructor. The grid's AutoGeneratingColumn handler replaces or styles each column by matching
 * its position against head_list and _fields_array, and records it in _column_index and
 * _column_disply_index. The display-index map is later used to undo a reorder or to save the
 * header scheme. Becoming visible subscribes global handlers and applies queued notifications,
 * while hiding unsubscribes them, clears the cache and queues the widget for resource release.
 * Theme-language changes are applied at once when visible and are queued otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid
{
	public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp,
		ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf,
		IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe,
		IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess
	{
		#region 成员

		public scroll_bar_manager manager = new scroll_bar_manager();
		Dictionary<int, DataGridColumn> _column_index = new Dictionary<int, DataGridColumn>();
		/// <summary>
		/// Keys are display positions. RevertColumnTimer writes each key back as its column's
		/// DisplayIndex to restore this order after a rejected drag.
		/// </summary>
		Dictionary<int, DataGridColumn> _column_disply_index = new Dictionary<int, DataGridColumn>(); //顺序替代_column_index
		/// <summary>
		/// Filled only for ordinary text columns in AutoGeneratingColumn, each value a copy of that
		/// column's head definition, keyed by field.
		/// </summary>
		private Dictionary<Field, RelatedQuotationDefinition> m_conrol_columns_defs = new Dictionary<Field, RelatedQuotationDefinition>();
		private Dictionary<IwencaiField, TextBlock> Iwencai_update_headers = new Dictionary<IwencaiField, TextBlock>();
		private readonly WeldalioIcon sort_setting = new WeldalioIcon("DrawingGroup.Settings") { Height = 16 };
		private DockPanel root_layout_panel = new DockPanel();
		public Dictionary<Weldalio.Core.Field, DataGridColumn> DisableColums = new Dictionary<Field, DataGridColumn>();
		public List<DataGridColumn> DisableWencaiColumnList = new List<DataGridColumn>();
		private StackPanel PopNamePanel = new StackPanel() { Margin = new Thickness(5), Focusable = false };
		private Popup PopName = new Popup() { StaysOpen = false, Focusable = false };
		private string source_url = string.Empty;  //数据源链接
		private string hover_field = string.Empty; //鼠标悬停列
		/// <summary>
		/// Ticks every 200 ms at Send priority. The Tick handler stops it only after the columns
		/// are restored, so a thrown exception leaves it running to retry on the next tick.
		/// </summary>
		private readonly DispatcherTimer RevertColumnTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = new TimeSpan(0, 0, 0, 0, 200) };
		private HashSet<Security> MultiSelectSecurities = new HashSet<Security>();
		private SortOrder sort_order_type = SortOrder.Descending;  //默认序列
		public Field _sort_field = QuoteFields.rise_percentage; //当前排序字段
		/// <summary>
		/// Matches the FrozenColumnCount of 5 set in the constructor, and columns generated at an
		/// index below it get a MaxWidth of 160.
		/// </summary>
		public int frozencolumncount = 5;  //冻结最左边的5列
		public bool is_first_requset = true;	//是否第一次请求用于保存左侧行宽高度
		public bool is_first_requset_selected_first = true;  //是否第一次设置选中中间，在加载完会请求然后才设置我的自选，有网络延时，所以会出现移动
		private List<IDataPushJob> push_jobs = new List<IDataPushJob>();
		private List<QuoteField> SubScribe_fields = new List<QuoteField>();
		private readonly object thisLock = new object();
		/// <summary>
		/// Starts at 1 and is reset to the position of the name column when that column is
		/// generated.
		/// </summary>
		private int Bell_ColumIndex = 1;

		private DataGrid data_grid = new DataGrid();
		private ScrollBar scroll_bar = new ScrollBar();
		public security_table data_table = new security_table();

		private List<Field> _request_list = new List<Field>();

		public bool is_need_calc_request_list = true;

		private bool is_first_change = true;
		List<Security> reqList_current = new List<Security>();//联动时可选任意更改
		List<Security> reqList_main = new List<Security>();  //联动时首次
		List<Security> reqList_same = new List<Security>();   //联动时
		private bool is_releted_page_linkage = true;  //取代IsMainAndFollow
		protected WidgetGroup _SecondCastGroup = WidgetGroups.Standalone;
		private bool is_mouse_click_checked = true;
		private Dictionary<int, SecurityNameLabel> SecurityNameLabelsDic = new Dictionary<int, SecurityNameLabel>();

		#endregion 成员

		public SecurityGridWidget(ViewableModule parent_module)
			: base(parent_module)
		{
			BaseDotNetControlInstance.instance.AddCount(nameof(SecurityGridWidget));
			step_count = Helpers.system_scrollwheel_length;
			system_step_count = step_count;

			PreviewKeyDown += on_preview_key_down;
			KeyUp += on_security_grid_key_up;
			PreviewMouseWheel += on_preview_mouse_wheel;
			data_grid.MouseDoubleClick += Blockmouse_down;
			data_grid.MouseMove += new System.Windows.Input.MouseEventHandler(on_datagrid_mouse_move);
			data_grid.PreviewMouseLeftButtonDown += (sender, e) => on_preview_mouse_down(sender, e);
			// Refer to UpdateLayoutRows
			UpdateLayoutRowsTimer.Interval = 10;
			UpdateLayoutRowsTimer.Elapsed += HandleUpdateLayoutRowsTimerElapsed;
			DelayRequestTimer.Interval = 50;
			DelayRequestTimer.Elapsed += HandleDelayRequestTimerElapsed;
			ViewableModule.SettingsApplied += on_applied;

			cache = new GridCache(this);
			// The request list and header flags are set before the early return, so even a
			// suppressed change forces recalculation. If the column previously at the new position
			// is the sort-index column (field id 0, named 排序), every column is reverted instead.
			// Otherwise the move is recorded and the scheme is saved later on the dispatcher,
			// after the grid has finished this change.
			data_grid.ColumnDisplayIndexChanged += (sender, e) =>
			{
				is_need_calc_request_list = true;
				is_head_modifed = true;
				if (ColumnDisplayIndexChangedStop)
				{
					return;
				}
				if (_column_disply_index.TryGetValue(e.Column.DisplayIndex, out DataGridColumn vprevcol))
				{
					var tagField = (vprevcol.Header as DataGridColumnHeader).Tag as Weldalio.Core.Field;
					if (tagField.FieldID == 0 && tagField.GetFieldDisplayName().Equals("排序"))
					{
						RevertColumns();
						return;
					}
				}

				_column_disply_index[e.Column.DisplayIndex] = e.Column;
				Dispatcher.BeginInvoke(new Action(() =>
				{
					save_scheme(is_head_modifed);
				}), DispatcherPriority.Send);
			};

			IsVisibleChanged += OnVisibleChanged;

			// Frozen columns are switched off for the whole header drag. The completion handler
			// then calls on_mouse_up through the dispatcher.
			data_grid.ColumnHeaderDragDelta += (sender, e) =>
			{
				data_grid.FrozenColumnCount = 0;
			};
			data_grid.ColumnHeaderDragCompleted += (sender, e) =>
			{
				Dispatcher.BeginInvoke(new Action(on_mouse_up), DispatcherPriority.Send);
			};
			// Draws an outline of the dragged column. The label, created once, is as wide as the
			// column and 14 less than the grid's height, and it sits in a popup below the drag
			// indicator, shifted up by the header height so it covers the column. Any exception
			// here is swallowed.
			data_grid.ColumnReordering += (sender, e) =>
			{
				try
				{
					e.DropLocationIndicator.Background = Brushes.White;
					DataGridIndicator = e.DragIndicator;
					DataGridIndicator.BorderThickness = ThickNessHelper.zero;

					DragedColumn = e.Column;

					if (DrageColumnLabel == null)
					{
						DrageColumnLabel = new System.Windows.Controls.Label() { BorderThickness = new System.Windows.Thickness(1), BorderBrush = Brushes.White };
					}
					DrageColumnLabel.Width = DragedColumn.ActualWidth;
					DrageColumnLabel.Height = data_grid.ActualHeight - 14;
					if (_Dragedpopup == null)
					{
						_Dragedpopup = new Popup() { Child = DrageColumnLabel };
						_Dragedpopup.AllowsTransparency = true;
						_Dragedpopup.Placement = PlacementMode.Bottom;
					}
					if (DataGridIndicator != null)
					{
						_Dragedpopup.PlacementTarget = DataGridIndicator; // first thing you need to make the popup know where to "start".
						_Dragedpopup.VerticalOffset = -header_actual_height;
						_Dragedpopup.HorizontalOffset = 0;
					}
					if (_Dragedpopup != null)
					{
						_Dragedpopup.IsOpen = true;
					}
				}
				catch (Exception)
				{
				}
			};
			// Runs alongside the other DragDelta handler. It moves the outline by the drag's
			// horizontal change and shows it only while the indicator set in ColumnReordering is
			// visible.
			data_grid.ColumnHeaderDragDelta += (sender, e) =>
			{
				if (_Dragedpopup != null)
				{
					_Dragedpopup.HorizontalOffset = e.HorizontalChange;
					_Dragedpopup.IsOpen = (DataGridIndicator.Visibility == Visibility.Visible);
				}
			};
			data_grid.ColumnHeaderDragCompleted += (sender, e) =>
			{
				if (_Dragedpopup != null)
				{
					_Dragedpopup.IsOpen = false;
				}
			};

			// Ignored until the widget is visible and loaded. For Shanghai futures with a
			// main/follow pair, rows are relaid at once: if Item2 is true, a full row layout runs
			// and the scroll position is restored; otherwise a same-column layout runs and the
			// view scrolls to visible_begin. All other cases only start the debounce timer.
			SizeChanged += async (sender, e) =>
			{
				if (!IsVisible || !IsLoaded)
				{
					return;
				}
				if (MainAndFollow != null && m_board_type == board_type.sh_futures)
				{
					e.Handled = true;
					if (MainAndFollow.Item2)
					{
						UpdateLayoutRows();
						SetScrollIndexByValue(GetVisibleBegin);
					}
					else
					{
						updatelayout_rowsByBlockSameCol(null, null);
						await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
					}
				}
				else
				{
					if (ParentWindow.WindowState == WindowState.Maximized)
					{
						UpdateLayoutRowsTimer.Interval = 20;
					}
					UpdateLayoutRowsTimer.Start();
				}
			};

			// For blk_hq or a floating horizontal scrollbar, the bar is shown only while the
			// pointer is over the widget.
			MouseEnter += (sender, e) =>
			{
				if (weldalio_func == weldalio_function.blk_hq || is_float_horizontal_scrollbar)
				{
					data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
				}
			};
			MouseLeave += (sender, e) =>
			{
				if (weldalio_func == weldalio_function.blk_hq || is_float_horizontal_scrollbar)
				{
					data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
				}
			};

			// Uses the same visibility guard and timer start as SizeChanged, then initialises the
			// radio events.
			Loaded += (sender, e) =>
			{
				if (!IsVisible || !IsLoaded)
				{
					return;
				}
				if (ParentWindow.WindowState == WindowState.Maximized)
				{
					UpdateLayoutRowsTimer.Interval = 20;
				}
				UpdateLayoutRowsTimer.Start();
				InitRadioEvent();
			};
			push_ui_cellchanged = Push_ui;

			// The grid's own vertical scrollbar is hidden because the docked scroll_bar drives
			// vertical movement.
			data_grid.SelectionMode = DataGridSelectionMode.Extended;
			data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
			data_grid.IsReadOnly = true;
			data_grid.FrozenColumnCount = 5;
			data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
			data_grid.SelectionChanged += DataGridSelectionChanged;

			root_layout_panel.LastChildFill = true;
			DockPanel.SetDock(scroll_bar, Dock.Right);
			// Commands run on scroll_bar pass through excuted_page_down before they execute.
			CommandManager.AddPreviewExecutedHandler(scroll_bar, excuted_page_down);

			init_bar();

			// scroll_bar is added first and the grid last, so LastChildFill gives the grid all the
			// space left of the bar.
			root_layout_panel.Children.Add(scroll_bar);
			DockPanel.SetDock(data_grid, Dock.Left);
			root_layout_panel.Children.Add(data_grid);
			data_grid.IsReadOnly = true;

			// Columns found in DisableColums, or for HQ boards in DisableWencaiColumnList, are
			// returned unchanged. ii is the current column count, which is the position of the
			// column being generated, so head_list and _fields_array must line up with generation
			// order.
			data_grid.AutoGeneratingColumn += (sender, e) =>
			{
				var text_column = e.Column as DataGridTextColumn;
				foreach (KeyValuePair<Field, DataGridColumn> entry in DisableColums)
				{
					if (Equals(entry.Value, text_column))
					{
						return;
					}
				}
				if (m_board_type == board_type.HQ)
				{
					if (DisableWencaiColumnList.IndexOf(text_column) >= 0)
					{
						return;
					}
				}

				var ii = data_grid.Columns.Count;
				var rqd = head_list[ii];
				var fl = _fields_array[ii];

				// Field ids listed as unsupported are collapsed instead of being sized from the
				// definition.
				if (list_head_scheme_manager.UnSurportIds.IndexOf(fl.FieldID) >= 0)
				{
					e.Column.Visibility = Visibility.Collapsed;
				}
				else
				{
					e.Column.Width = rqd.width;
				}

				if (ii < frozencolumncount)
				{
					e.Column.MaxWidth = 160;
				}
				var cell_style = Theme.MakeCellStyleCopy();
				// The sort-index column is pinned in place and flags that the grid has an index
				// column.
				if (rqd.name == "排序" && rqd.id == 0)
				{
					is_has_index = true;
					e.Column.CanUserReorder = false;
				}
				if (rqd.name == "名称" && rqd.id == QuoteFields.security_name.FieldID)
				{
					Bell_ColumIndex = ii;
				}

				// Special fields swap the generated column for a custom one, and every branch
				// stores the result at ii in both maps. For example, a JLR_NEW definition at
				// position 2 puts the add_JLR_New_column result at key 2.
				if (rqd.id == QuoteFields.JLR_NEW.FieldID)
				{
					e.Column = add_JLR_New_column(rqd, rqd.width);
					_column_index[ii] = e.Column;
					_column_disply_index[ii] = e.Column;
				}
				else if (rqd.id == QuoteFields.AISimiliartyIsOverlap.FieldID && _block == Blocks.ai_similiarty_type)
				{
					e.Column = add_ai_similarty_column(rqd, rqd.width);
					e.Column.CanUserReorder = false;
					_column_index[ii] = e.Column;
					_column_disply_index[ii] = e.Column;
					e.Column.MaxWidth = 30;
				}
				else if (ii > 0 && fl.Equals(QuoteFields.zero))
				{
					_column_index[ii] = e.Column;
					_column_disply_index[ii] = e.Column;
				}
				else if (rqd.id == QuoteFields.security_name.FieldID && _block != Blocks.ai_similarty_belong_block_type && _block != Blocks.ai_similiarty_type)
				{
					e.Column = add_security_column(rqd);
					if (ii < frozencolumncount)
					{
						e.Column.MaxWidth = 160;
					}
					_column_index[ii] = e.Column;
					_column_disply_index[ii] = e.Column;
				}
				else if (fl is IwencaiField)
				{
					e.Column = add_iwencai_column(rqd, rqd.width);
					_column_index[ii] = e.Column;
					_column_disply_index[ii] = e.Column;
				}
				else
				{
					// Ordinary text column. For the latest-price field, a converter binds the cell
					// background to the property named by the definition. Every such column gets a
					// foreground setter from the definition.
					m_conrol_columns_defs[fl] = rqd.Copy();

					if (rqd.id == QuoteFields.latest.FieldID)
					{
						Binding b = new Binding(rqd.name.ToString());
						background_color_converter CC = new background_color_converter();
						b.Converter = CC;
						cell_style.Setters.Add(new Setter(Control.BackgroundProperty, b));
					}
					cell_style.Setters.Add(get_forground_setter(rqd));

					_column_index[ii] = text_column;
					_column_disply_index[ii] = text_column;

					text_column.Header = add_header(fl);

					var cell_style1 = new Style(typeof(TextBlock));

					cell_style1.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
					cell_style1.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));

					// Names and selections truncate with an ellipsis. Code, name and LKYY are
					// left-aligned, and all other fields are right-aligned.
					if (fl.Equals(QuoteFields.security_name) || fl.Equals(QuoteFields.security_selection))
					{
						cell_style1.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
					}
					if (fl.Equals(QuoteFields.full_code) || fl.Equals(QuoteFields.security_name) || fl.Equals(QuoteFields.LKYY))
					{
						cell_style1.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
					}
					else
					{
						cell_style1.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
					}
					text_column.ElementStyle = cell_style1;
					text_column.CellStyle = cell_style;
				}
			};
			app_set_focus_cast_command();
			// Skipped while a message box is shown. If ColumnDisplayIndexChangedStop is set, the
			// display-index handler returns before recording, so these reassignments do not
			// overwrite the map. The flag is cleared only after the loop.
			RevertColumnTimer.Tick += delegate
			{
				if (isMessageBoxControlShow) return;
				try
				{
					foreach (var item in _column_disply_index)
					{
						item.Value.DisplayIndex = item.Key;
					}

					ColumnDisplayIndexChangedStop = false;
					ShowColumnChangeTip();
				}
				catch (Exception)
				{
					return;
				}
				RevertColumnTimer.Stop();
			};

			// Language changes arrive through ForwardWeakEvent.
			ThemeLanguageEventManager.AddListener(Theme.current, this);

			// Cache replies and Iwencai header updates are routed to this widget's handlers.
			cache.DataReplyed += CacheReply;
			cache.IwencaiDataReplyed += CacheIwencaiReply;
			cache.IwencaiHeaderUpdated += IwencaiHeadUpdate;
		}

		/// <summary>
		/// Subscriptions made when the widget is shown are removed when it is hidden, so repeated
		/// toggling never stacks handlers. On show, followcode is re-cast unless it is bad or
		/// is_new_three_self is set; on a multi-page futures view, only the main page re-casts.
		/// Both branches end by resetting grid focus.
		/// </summary>
		private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				Weldalio.Sdk.Warn.ResultTriggered += Do_ResultTriggered;
				ConsoleCommands.get_security_args_command.command_binding.Executed += OnGetSecurityArgsExecuted;
				handle_nofify_messages();
				if (!followcode.IsBad)
				{
					if (!is_new_three_self)
					{
						if (is_futures_mutiples_page)
						{
							if (is_futures_main)
							{
								check_cast_security(followcode);
							}
						}
						else
						{
							check_cast_security(followcode);
						}
					}
				}
				SecurityGridReleaseResourceManager.Current.RemoveQue(this);
			}
			else
			{
				// Board types numbered 34 to 38 keep their header window. For others, for example
				// 10 or 40, a visible header window found by list_head_key is hidden.
				if ((int)m_board_type < 34 || (int)m_board_type > 38)
				{
					var window =
						Helpers.get_nearest_logical_parent_with_type<InstanceWindow>(this);
					if (window != null)
					{
						var header = window.FindWindow(list_head_key);
						// 通过窗体等于list_head_key来过滤报价表头
						if (header != null && header.IsVisible)
						{
							header.Hide();
						}
					}
				}
				// Clearing the cache and queueing the widget for release is undone by RemoveQue
				// when it is shown again.
				cache.Clear();
				SecurityGridReleaseResourceManager.Current.AddQue(this);
				Weldalio.Sdk.Warn.ResultTriggered -= Do_ResultTriggered;
				ConsoleCommands.get_security_args_command.command_binding.Executed -= OnGetSecurityArgsExecuted;
			}

			set_grid_focus();
		}

		/// <summary>
		/// Fills the args only when no security has been chosen yet (new_security is bad) and
		/// securities is a List. The selected index is relative to the visible rows, so
		/// visible_begin is added. For example, row 3 with visible_begin 100 reports index 103.
		/// </summary>
		private void OnGetSecurityArgsExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (!IsVisible) { return; }
			var results = e.Parameter as KeyboardElfResultCastArgs;
			if (!results.new_security.IsBad)
			{
				return;
			}

			var index = data_grid.SelectedIndex;
			if (securities is List<Security> list)
			{
				if (index < list.Count && index >= 0)
				{
					results.new_security = list[index];
					results.block = _block;
					results.index = index + visible_begin;
					results.order = sort_order_type;
					results.sort_id = sort_field;
					results.link_security = _security;
					results.from_type = where_from_type.SecurityGridWidget;
				}
			}
		}

		/// <summary>
		/// Applies notifications queued while the widget was hidden, then empties the queue.
		/// </summary>
		private void handle_nofify_messages()
		{
			foreach (var x in nofity_messages)
			{
				if (x == NotifyMessageCode.ThemeLanguageChanged)
					handle_language_evnet();
			}
			nofity_messages.Clear();

		}

		/// <summary>
		/// Rewrites the text of each visible header from its field's display name, converted for
		/// zh_tw. Headers whose name contains 股票分类标记 are left unchanged. The sort column gets an
		/// arrow suffix, for example "涨幅↓" when sorting descending.
		/// </summary>
		private void handle_language_evnet()
		{
			foreach (var v in data_grid.Columns)
			{
				if (v.Header is DataGridColumnHeader)
				{
					var dch = v.Header as DataGridColumnHeader;

					if (dch?.Content != null && dch.Content is TextBlock)
					{
						var tb = dch.Content as TextBlock;

						if (tb.IsVisible)
						{
							var field = dch.Tag as Weldalio.Core.Field;

							if (Theme.CurrentLanguageID == "zh_tw")
							{
								if (field.GetFieldDisplayName().Contains("股票分类标记"))
								{
									continue;
								}

								tb.Text = Helpers.SC2TC(field.GetFieldDisplayName());
							}
							else
							{
								if (field.GetFieldDisplayName().Contains("股票分类标记"))
								{
									continue;
								}
								tb.Text = field.GetFieldDisplayName().Contains("股票分类标记") ? " " : field.GetFieldDisplayName();
							}


							if (!string.IsNullOrEmpty(tb.Text) && field.Equals(sort_field))
							{
								tb.Text = tb.Text + (sort_order_type == SortOrder.Descending ? "↓" : "↑");
							}
						}
					}
				}
			}
		}

		#region ThemeLanguageChanged
		private List<NotifyMessageCode> nofity_messages = new List<NotifyMessageCode>();
		/// <summary>
		/// Always reports the event as handled. When hidden, the language change is queued at most
		/// once, because IndexOf blocks duplicates, and it is applied on the next show.
		/// </summary>
		public bool ForwardWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(ThemeLanguageEventManager))
			{
				if (IsVisible)
					handle_language_evnet();
				else
				{
					if (nofity_messages.IndexOf(NotifyMessageCode.ThemeLanguageChanged) == -1)
						nofity_messages.Add(NotifyMessageCode.ThemeLanguageChanged);
				}
			}
			return true;
		}

		#endregion ThemeLanguageChanged
	}
}
