/*
 * Shows a scrolling list of intraday trade ticks for one security in a read-only DataGrid whose
 * rows are a fixed-size DataTable of time, price, volume and bid-count cells. Every fetched tick
 * is kept, sorted by time, in BigDataList, and FirstIndex picks which RowCount consecutive entries
 * ShowDataToView copies into the table. Ticks come from a one-shot tick request plus a push
 * subscription or, when IsDataFromSuperTradeCache is set, from TrendDetailsDataCache for the day
 * in CurTime. BigDataList, FirstIndex and the pending dispatcher callback are shared between UI
 * handlers and background continuations under _sync.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using TradeHistoryReplyData = Weldalio.Context.Misc.TradeHistoryReplyData;
using TradeHistroyDataItem = Weldalio.Context.Misc.TradeHistroyDataItem;

namespace Weldalio.Widgets
{
	/// <summary>
	/// Besides showing ticks, it exchanges the selected time with sibling ITradeInterface widgets
	/// through CurTime and passes the selected tick to FriendWidget.
	/// </summary>
	public class DefaultLayout : Widget, ISecuritySettable, IWidgetModeSetable, IHeaderSet, ITradeInterface, IMiniAppConfig, IWeekEventLanguage, IFriendWidget, IBidCountShow
	{
		/// <summary>
		/// Placed inside the new-trades tip; clicking it moves the window to the newest rows.
		/// </summary>
		private WeldalioLinkButton _tipOperationButton = new WeldalioLinkButton
		{
			ContentKey = "Trading.NewTradingNewsClickToView"
		};

		/// <summary>
		/// Mirrors the exchange-local-time setting read in on_applied; a change re-runs
		/// SecurityChanged.
		/// </summary>
		private bool _showExchangeTime;

		private DataGrid _data_grid = new()
		{
			BorderThickness = new Thickness(0.0)
		};

		/// <summary>
		/// Holds one row per visible grid line; InitDataTable keeps its row count equal to
		/// RowCount, and the grid's columns are generated from its four columns.
		/// </summary>
		private DataTable _data_table = new DataTable();

		/// <summary>
		/// Reference price for colouring prices in insert_to_dr: prev_close, replaced by
		/// pre_settlement on markets that compute rise from the pre-settle price, or the cached
		/// day's prev_close in CurTime.
		/// </summary>
		private double pre_close;

		/// <summary>
		/// Built in RequestAllStart as "F" followed by the security's decimal count; while empty,
		/// to_text_convert falls back to two decimals right-aligned in seven characters.
		/// </summary>
		private string _price_format = string.Empty;

		private const string DEAL_TIME = "时间";

		private const string PRICE = "成交";

		private const string COUNT = "现量";

		private const string BIDS_COUNT = "笔数";

		/// <summary>
		/// Preferred row height; the Loaded handler resets it to the rendered height of TestStr at
		/// size 14 plus 2, and ResizeRowHeight divides the available height by it.
		/// </summary>
		private double row_height = 21.5;

		private const double BriefHeight = 22.0;

		/// <summary>
		/// Dispatcher callback that applies the latest reply to the view; CancelReplyUIOperation
		/// aborts it before a new request so an older reply cannot move the window afterwards.
		/// </summary>
		private DispatcherOperation _ReplyUIOperation;

		private readonly List<string> list_caption = new List<string>();

		/// <summary>
		/// Fields asked for with each tick request; TradeFieldsKCB adds QZXCCBHL, which
		/// SaveaDataToDir reads for volume classes 16, 17 and 21.
		/// </summary>
		private List<QuoteField> TradeFields = new List<QuoteField>
		{
			QuoteFields.date_time,
			QuoteFields.volclass,
			QuoteFields.latest_transaction_volume,
			QuoteFields.latest,
			QuoteFields.transaction_count
		};

		private List<QuoteField> TradeFieldsKCB = new List<QuoteField>
		{
			QuoteFields.date_time,
			QuoteFields.volclass,
			QuoteFields.latest_transaction_volume,
			QuoteFields.latest,
			QuoteFields.transaction_count,
			QuoteFields.QZXCCBHL
		};

		/// <summary>
		/// Every tick held for the current security or cache day, keyed by tick time and kept
		/// ascending by DoBigListSort; accessed under _sync.
		/// </summary>
		private List<KeyValuePair<DateTime, TradeHistoryTransactionList>> BigDataList = new List<KeyValuePair<DateTime, TradeHistoryTransactionList>>();

		/// <summary>
		/// RowCount from the previous size change, used by OnSizeChanged to tell whether the grid
		/// grew.
		/// </summary>
		private int PreRowCount;

		private int RowCount;

		/// <summary>
		/// Index in BigDataList of the tick shown in the first table row.
		/// </summary>
		private int _FirstIndex;

		/// <summary>
		/// Set in SecurityChanged; chooses whether ResizeColumnWidth shows the bid-count column.
		/// </summary>
		private bool _is_show_bids_count;

		/// <summary>
		/// Set in SecurityChanged; when bid counts are off, selects the narrow two-column layout.
		/// </summary>
		private bool _is_show_count;

		private Security _security = Security.BadSecurity;

		/// <summary>
		/// Sample text measured on Loaded to derive row_height.
		/// </summary>
		private string TestStr = "国国国国";

		/// <summary>
		/// Tip shown when pushed ticks arrive while the window is not at the newest end.
		/// </summary>
		private MildTip _newMessageAlert;

		/// <summary>
		/// How many ticks the last request aimed to keep; DoHistoryData compares the reply size
		/// with it to decide whether the oldest tick only seeds a baseline.
		/// </summary>
		private int RequestCount;

		/// <summary>
		/// Previously selected row, compared with the new one to set the scroll direction flag.
		/// </summary>
		private int OldSelectIndex;

		/// <summary>
		/// Guards only the shared Helpers.IsDown flag written by SetIsDown.
		/// </summary>
		private object _lock = new object();

		private bool _EnableBindVisibleChangedHandle;

		private Sdk.bid_count_show_type _bidCountType;

		/// <summary>
		/// Realtime fields requested in RequestAllStart; pre_settlement is added or removed there
		/// per market.
		/// </summary>
		private List<QuoteField> _fields = new List<QuoteField> { QuoteFields.prev_close };

		private Weldalio.Core.Interfaces.Interface.IPushWrapper<IQuoteSubscribeData> pushWrapper;

		/// <summary>
		/// Cumulative transaction count of the last tick saved in forward order; each row's bid
		/// count is the difference from it.
		/// </summary>
		private int PreBidCount;

		/// <summary>
		/// Same baseline as PreBidCount, but for older ticks loaded by Up or PageUp.
		/// </summary>
		private int PreBidCountUp;

		/// <summary>
		/// True while a request for older ticks is in flight; Up keys and upward wheel moves are
		/// ignored until DoReplyDataUI or an empty reply clears it.
		/// </summary>
		private bool IsKeyOrPageUp;

		/// <summary>
		/// Running QZXCCBHL value used instead of transaction_count for volume classes 16, 17 and
		/// 21 when loading older ticks.
		/// </summary>
		private int first_xsd;

		/// <summary>
		/// Running QZXCCBHL value for the same volume classes when appending newer ticks.
		/// </summary>
		private int last_xsd;

		private WidgetMode _mode;

		/// <summary>
		/// Guards BigDataList, FirstIndex changes and _ReplyUIOperation.
		/// </summary>
		private object _sync = new object();

		/// <summary>
		/// Id of the TrendDetailsDataCache subscription, cancelled when the day changes or the
		/// widget is hidden.
		/// </summary>
		private Guid SubScribeId;

		/// <summary>
		/// While true, UpdateSelectChanged does not pass the selected time to sibling widgets, so a
		/// time received from them is not sent back.
		/// </summary>
		private bool UnNotifyCurTime;

		/// <summary>
		/// Resolved from the shared context on every access.
		/// </summary>
		private static IDataAccessor DataAccessor => WeldalioContextHelper.WeldalioContext?.DataAccessor;

		/// <summary>
		/// Assigning a different security runs SecurityChanged; assigning the current one does
		/// nothing.
		/// </summary>
		public Security Security
		{
			get
			{
				return _security;
			}
			set
			{
				if (!(value == _security))
				{
					_security = value;
					SecurityChanged();
				}
			}
		}

		/// <summary>
		/// The setter clamps to 0 through BigDataList.Count - RowCount and redraws at once. With 30
		/// ticks and RowCount 20, a value of 25 becomes 10; with 5 ticks, Math.Min gives -15 and
		/// Math.Max raises it to 0.
		/// </summary>
		private int FirstIndex
		{
			get
			{
				return _FirstIndex;
			}
			set
			{
				lock (_sync)
				{
					_FirstIndex = Math.Max(0, Math.Min(value, BigDataList.Count - RowCount));
					ShowDataToView(_FirstIndex, BigDataList);
				}
			}
		}

		/// <summary>
		/// Captions must be in list_caption before InitDataGrid, which creates the DataTable
		/// columns from them.
		/// </summary>
		public DefaultLayout(ViewableModule parent_module)
			: base(parent_module)
		{
			Child = CreateDefaultLayout();
			list_caption.Add("时间");
			list_caption.Add("成交");
			list_caption.Add("现量");
			list_caption.Add("笔数");
			InitDataGrid();
			SizeChanged += delegate
			{
				OnSizeChanged();
			};
			base.Loaded += delegate
			{
				// Row height follows the theme font, so it can only be measured once loaded.
				FormattedText formattedText = Theme.Fonts.MakeFormattedText(TestStr, Brushes.White, 14.0);
				row_height = formattedText.Height + 2.0;
				ResizeColumnWidth();
			};
			_data_grid.SelectionChanged += delegate
			{
				if (_data_grid.SelectedIndex != -1)
				{
					// Selecting a higher row than before marks the movement as downward.
					if (OldSelectIndex >= _data_grid.SelectedIndex)
					{
						SetIsDown(flag: false);
					}
					else
					{
						SetIsDown(flag: true);
					}
					OldSelectIndex = _data_grid.SelectedIndex;
					UpdateSelectChanged();
				}
			};
			_tipOperationButton.Click += delegate
			{
				// Setting FirstIndex past the end clamps to the last full page.
				lock (_sync)
				{
					FirstIndex = BigDataList.Count - RowCount;
				}
			};
			_showExchangeTime = false;
			base.IsVisibleChanged += DefaultLayout_IsVisibleChanged;
		}

		/// <summary>
		/// Reports the language change as handled without other work.
		/// </summary>
		public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
		{
			return true;
		}

		/// <summary>
		/// Records the scroll direction in the shared Helpers.IsDown flag.
		/// </summary>
		private void SetIsDown(bool flag)
		{
			lock (_lock)
			{
				Helpers.IsDown = flag;
			}
		}

		/// <summary>
		/// Out-of-range indexes yield a placeholder keyed by the default DateTime (year 1), which
		/// callers reject through their year 1970 check.
		/// </summary>
		private KeyValuePair<DateTime, TradeHistoryTransactionList> GetCurIndexInfo(int index)
		{
			lock (_sync)
			{
				if (index >= 0 && index < BigDataList.Count)
				{
					return BigDataList[index];
				}
				return new KeyValuePair<DateTime, TradeHistoryTransactionList>(default(DateTime), new TradeHistoryTransactionList(string.Empty, string.Empty, string.Empty, string.Empty));
			}
		}

		/// <summary>
		/// Hooks on_applied only when the value actually changes, so setting true twice does not
		/// subscribe twice.
		/// </summary>
		public bool EnableBindVisibleChangedHandle
		{
			get
			{
				return _EnableBindVisibleChangedHandle;
			}
			set
			{
				if (_EnableBindVisibleChangedHandle != value)
				{
					_EnableBindVisibleChangedHandle = value;
					if (_EnableBindVisibleChangedHandle)
					{
						ModuleHost.SettingsApplied += on_applied;
					}
					else
					{
						ModuleHost.SettingsApplied -= on_applied;
					}
				}
			}
		}

		/// <summary>
		/// Acts only in cache mode. On showing, _CurTime is reset first so the CurTime setter sees
		/// a new day and reloads the time stashed in TempTime while hidden; on hiding, the cache
		/// subscription and held ticks are dropped.
		/// </summary>
		private void DefaultLayout_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			bool flag = (bool)e.NewValue;
			if (IsDataFromSuperTradeCache)
			{
				if (flag)
				{
					_CurTime = default(DateTime);
					ClearBigList();
					CurTime = TempTime;
					TempTime = default(DateTime);
					RequestAllStart();
				}
				else
				{
					TrendDetailsDataCache.instance.CancelSubData(SubScribeId);
					ClearBigList();
					FirstIndex = 0;
				}
			}
		}

		/// <summary>
		/// Only the exact text "true" turns exchange-local time on.
		/// </summary>
		private void on_applied()
		{
			bool flag = personal_center.instance.GetValue("function_set/other_settle/exchange_local_time") == "true";
			if (flag != _showExchangeTime)
			{
				_showExchangeTime = flag;
				SecurityChanged();
			}
		}

		/// <summary>
		/// In cache mode the held ticks are dropped. Level-2 permission widens the set of markets
		/// that show bid counts. Before the widget is loaded nothing is requested here; the first
		/// size change, which raises RowCount above PreRowCount with an empty list, starts the
		/// request.
		/// </summary>
		private void SecurityChanged()
		{
			if (IsDataFromSuperTradeCache)
			{
				_CurTime = default(DateTime);
				ClearBigList();
				FirstIndex = 0;
			}
			_data_grid.UnselectAll();
			_is_show_bids_count = (NewProtocol.CurrentToken.AuthPassport.IsLevel2() ? (_security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund) || _security.Market.IsOneOfStockB() || _security.Market.IsOneofBonds() || SecurityToBlock.instance.IsCdrSecurity(_security)) : _security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD, Markets.ShanghaiStockB, Markets.ShenzhenStockB, Markets.ShanghaiCDR));
			_is_show_count = _security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange, Markets.PreciousMetal) || _security.Market.IsNeedReveal();
			_newMessageAlert?.CloseTip();
			if (base.IsLoaded)
			{
				ResizeColumnWidth();
				RequestAllStart();
			}
		}

		/// <summary>
		/// Maps the selected row to BigDataList by adding FirstIndex (row 3 with FirstIndex 40
		/// reads entry 43) and passes its Unix time, price, count and bid count to FriendWidget
		/// when it takes a trade time.
		/// </summary>
		private void UpdateSelectChanged()
		{
			int selectedIndex = _data_grid.SelectedIndex;
			if (selectedIndex >= 0)
			{
				int curIndex = selectedIndex + FirstIndex;
				KeyValuePair<DateTime, TradeHistoryTransactionList> curIndexInfo = GetCurIndexInfo(curIndex);
				// Rejects blank rows and placeholders, whose year is below 1970.
				if (curIndexInfo.Key.Year >= 1970)
				{
					DateTime key = curIndexInfo.Key;
					int time = (int)converter.to_timestamp(key);
					if (FriendWidget != null)
					{
						// Parse failures leave price and bid count at 0.
						double.TryParse(curIndexInfo.Value.m_price, out var result);
						int.TryParse(curIndexInfo.Value.m_bidscount, out var result2);
						(FriendWidget as ITradeTimeSettable)?.SetCurTime(time, result, curIndexInfo.Value.Count, result2);
					}
					// In cache mode the selected time goes to every other ITradeInterface in the
					// nearest ITradeCollection ancestor, unless suppressed or equal to _CurTime.
					if (IsDataFromSuperTradeCache && !UnNotifyCurTime && _CurTime.Year > 1970 && _CurTime != key && Helpers.get_nearest_parent_with_type<ITradeCollection>(this) is ITradeCollection tradeCollection)
					{
						foreach (ITradeInterface tradeInterface in tradeCollection.TradeInterfaces)
						{
							if (tradeInterface != this)
							{
								tradeInterface.CurTime = key;
							}
						}
					}
				}
			}
		}

		private int GetBigDataListCount()
		{
			lock (_sync)
			{
				return BigDataList.Count;
			}
		}

		/// <summary>
		/// Zero size is ignored. RowCount is recomputed first because InitDataTable and the column
		/// widths depend on it. If RowCount rose from 15 to 20 while only 12 ticks are held, a new
		/// request runs; with 100 ticks the window is pinned to the newest, FirstIndex 80.
		/// </summary>
		private void OnSizeChanged()
		{
			if (base.ActualHeight != 0.0 && base.ActualWidth != 0.0)
			{
				ResizeRowHeight();
				InitDataTable();
				ResizeColumnWidth();
				if (RowCount > PreRowCount && GetBigDataListCount() < RowCount)
				{
					RequestAllStart();
				}
				else
				{
					FirstIndex = GetBigDataListCount() - RowCount;
				}
				PreRowCount = RowCount;
			}
		}

		/// <summary>
		/// Depth-first search of the visual tree for a ScrollBar with the given name; null when
		/// none matches.
		/// </summary>
		private ScrollBar GetScrollbar(DependencyObject dep, string name)
		{
			int childrenCount = VisualTreeHelper.GetChildrenCount(dep);
			for (int i = 0; i < childrenCount; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(dep, i);
				if (child != null && child is ScrollBar && ((ScrollBar)child).Name == name)
				{
					return child as ScrollBar;
				}
				ScrollBar scrollbar = GetScrollbar(child, name);
				if (scrollbar != null)
				{
					return scrollbar;
				}
			}
			return null;
		}

		public void InitDataGrid()
		{
			_data_grid.IsReadOnly = true;
			_data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
			_data_grid.CanUserResizeColumns = false;
			_data_grid.CanUserReorderColumns = false;
			_data_grid.CanUserSortColumns = false;
			_data_grid.AutoGenerateColumns = true;
			_data_grid.HeadersVisibility = DataGridHeadersVisibility.None;
			_data_grid.SelectionMode = DataGridSelectionMode.Single;
			_data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
			_data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
			_data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			_data_grid.CanUserAddRows = false;
			_data_grid.MouseDoubleClick += delegate
			{
				// Opens the trade detail page unless hosted as a mini app.
				if (!IsMiniApp)
				{
					KeyboardElfResultCastArgs keyboardElfResultCastArgs = new KeyboardElfResultCastArgs();
					keyboardElfResultCastArgs.new_security = Security;
					ModuleHost.Product.MainWidget.GotoPage(PageNames.TradeDetailPage, null);
				}
			};
			_data_grid.AutoGeneratingColumn += delegate(object sender, DataGridAutoGeneratingColumnEventArgs e)
			{
				// The volume column gets an arrow image beside its text; the time column gets a
				// left-aligned text template.
				if (e.PropertyName.Equals("现量"))
				{
					BindTemplateColumn(e);
				}
				else if (e.PropertyName.Equals("时间"))
				{
					BindTemplateColumnWithTime(e);
				}
				else
				{
					DataGridTextColumn dataGridTextColumn = new DataGridTextColumn();
					Style style = Theme.MakeCellStyleCopy();
					Style style2 = new Style(typeof(TextBlock));
					style2.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
					Binding binding = new Binding(e.PropertyName);
					dataGridTextColumn.Binding = binding;
					DataGridColumnHeader dataGridColumnHeader = new DataGridColumnHeader
					{
						Content = e.PropertyName
					};
					dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
					dataGridColumnHeader.SetValue(Border.BorderThicknessProperty, ThickNessHelper.zero);
					dataGridTextColumn.Header = dataGridColumnHeader;
					style2.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
					style2.Setters.Add(new Setter(TextBlock.PaddingProperty, ThickNessHelper.zero));
					if (!e.PropertyName.Equals("成交"))
					{
						// The bid-count column keeps 10 units of right padding.
						if (e.PropertyName.Equals("笔数"))
						{
							style2.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0.0, 0.0, 10.0, 0.0)));
						}
					}
					// Text colour comes from the cell value through transaction_color_convert; the
					// time column is excluded.
					Binding binding2 = new Binding(e.PropertyName)
					{
						Converter = new transaction_color_convert
						{
							type_id = 0
						}
					};
					if (e.PropertyName != "时间")
					{
						style.Setters.Add(new Setter(Control.ForegroundProperty, binding2));
					}
					dataGridTextColumn.CellStyle = style;
					dataGridTextColumn.ElementStyle = style2;
					e.Column = dataGridTextColumn;
				}
			};
			_data_grid.LostFocus += delegate
			{
				// Losing focus clears the selection.
				_data_grid.UnselectAll();
			};
			_data_grid.PreviewKeyDown += GridKeyDown;
			_data_grid.PreviewMouseWheel += OnMouseWheel;
			ControlExtension.SetForegroundKey(_data_grid, BrushKeys.C2);
			foreach (string item in list_caption)
			{
				DataColumn dataColumn = null;
				// Time and volume cells hold TradeHistoryRowValue and price and bid count hold
				// TradeHistoryItemDataValue; the column converters read these objects.
				if (item.Equals("现量") || item.Equals("时间"))
				{
					dataColumn = new DataColumn(item, typeof(TradeHistoryRowValue));
					_data_table.Columns.Add(dataColumn);
				}
				else
				{
					dataColumn = new DataColumn(item, typeof(TradeHistoryItemDataValue));
					_data_table.Columns.Add(dataColumn);
				}
			}
			_data_grid.ItemsSource = _data_table.DefaultView;
		}

		/// <summary>
		/// Left and Right are swallowed. PageUp and PageDown move by the current visible row count;
		/// Up is ignored while an older-ticks request is in flight.
		/// </summary>
		private async void GridKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Left || e.Key == Key.Right)
			{
				e.Handled = true;
			}
			if (e.Key == Key.PageUp)
			{
				await DoKeyUp(_data_grid.Items.Count);
			}
			else if (e.Key == Key.PageDown)
			{
				DoKeyDown(_data_grid.Items.Count);
			}
			else if (e.Key == Key.Up)
			{
				if (!IsKeyOrPageUp)
				{
					await DoKeyUp(1);
				}
			}
			else if (e.Key == Key.Down)
			{
				DoKeyDown(1);
			}
		}

		/// <summary>
		/// Moves one row per wheel event. If nothing is selected the first row is selected so
		/// DoKeyUp and DoKeyDown have a position; the step is kept below RowCount, so a single-row
		/// grid moves by 0.
		/// </summary>
		private void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (RowCount != 0)
			{
				Key key = ((e.Delta < 0) ? Key.Down : Key.Up);
				int num = 1;
				if (_data_grid.SelectedIndex < 0)
				{
					_data_grid.SelectedIndex = 0;
					_data_grid.Focus();
				}
				if (num >= RowCount)
				{
					num = RowCount - 1;
				}
				if (key == Key.Up && !IsKeyOrPageUp)
				{
					DoKeyUp(num);
				}
				else if (key == Key.Down)
				{
					DoKeyDown(num);
				}
			}
		}

		private void CancelReplyUIOperation()
		{
			lock (_sync)
			{
				_ReplyUIOperation?.Abort();
				_ReplyUIOperation = null;
			}
		}

		/// <summary>
		/// Clears the reference without aborting; called from inside the finished callback itself.
		/// </summary>
		private void CompleteReplyUIOperation()
		{
			lock (_sync)
			{
				_ReplyUIOperation = null;
			}
		}

		/// <summary>
		/// Moves the selection up inside the visible rows when it can; at the very top of the list
		/// in non-cache mode it fetches older ticks; otherwise it shifts the window up by count
		/// (clamped at 0) and selects the first row.
		/// </summary>
		private async Task DoKeyUp(int count)
		{
			if (_data_grid.SelectedIndex >= count)
			{
				_data_grid.SelectedIndex -= count;
			}
			else if (_data_grid.SelectedIndex == 0 && FirstIndex == 0)
			{
				// Older ticks are fetched only when the table is full (its last row has a time),
				// outside cache mode, and with ticks held.
				if (!(_data_table.Rows[RowCount - 1]["时间"].ToString() == "") && !IsDataFromSuperTradeCache && GetBigDataListCount() > 0)
				{
					IsKeyOrPageUp = true;
					KeyValuePair<DateTime, TradeHistoryTransactionList> curIndexInfo = GetCurIndexInfo(FirstIndex);
					if (curIndexInfo.Key.Year >= 1970)
					{
						// Two extra ticks are asked for: DoHistoryData drops the newest reply tick
						// and, for a full reply, the oldest, whose transaction count only seeds
						// PreBidCountUp, leaving up to count new rows.
						RequestCount = count + 2;
						CancelReplyUIOperation();
						List<QuoteField> list_field = TradeFields;
						if (SecurityToBlock.instance.IsCYB_KCB(_security))
						{
							list_field = TradeFieldsKCB;
						}
						long unixTimeStamp = curIndexInfo.Key.DateTimeToUnixTimeStamp();
						// The request ends at the time of the oldest tick held.
						ITickQuoteParameter parameter = DataAccessor.ParameterFactory.Tick.Create(_security, list_field, (uint)(count + 2), unixTimeStamp);
						Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData realtimeData = await DataAccessor.RequestIntradayTickDataAsync(parameter);
						TradeHistoryReplyData data = TrendDetailsDataCache.FromTickMarketReplyData(realtimeData);
						DoHistoryData(data, KeyAction.KeyUp);
						lock (_sync)
						{
							// DoReplyDataUI moves the window on the UI thread and clears
							// IsKeyOrPageUp.
							_ReplyUIOperation = this.Dispatcher.BeginInvoke((Action)delegate
							{
								DoReplyDataUI(KeyAction.KeyUp);
								CompleteReplyUIOperation();
							});
							return;
						}
					}
				}
			}
			else
			{
				_data_grid.SelectedIndex = 0;
				FirstIndex -= count;
				SetIsDown(flag: false);
				UpdateSelectChanged();
			}
		}

		/// <summary>
		/// Moves the selection down while it stays below RowCount, else shifts the window. With
		/// RowCount 20, row 18 goes to 19; from row 19, FirstIndex rises by 1 (clamped at the
		/// newest) and the selected row stays.
		/// </summary>
		private void DoKeyDown(int count)
		{
			if (_data_grid.SelectedIndex + count < RowCount)
			{
				_data_grid.SelectedIndex += count;
			}
			else
			{
				FirstIndex += count;
				SetIsDown(flag: true);
				UpdateSelectChanged();
			}
		}

		/// <summary>
		/// Grows with blank cells and trims from the end so Rows.Count equals RowCount; blank cell
		/// objects give the converters empty text rather than missing values.
		/// </summary>
		private void InitDataTable()
		{
			while (_data_table.Rows.Count < RowCount)
			{
				_data_table.Rows.Add();
				DataRow dataRow = _data_table.Rows[_data_table.Rows.Count - 1];
				dataRow["时间"] = new TradeHistoryRowValue("", "", null, ThickNessHelper.zero, null);
				dataRow["成交"] = new TradeHistoryItemDataValue("");
				dataRow["现量"] = new TradeHistoryRowValue("", "", null, ThickNessHelper.zero, null);
				dataRow["笔数"] = new TradeHistoryItemDataValue("");
			}
			while (_data_table.Rows.Count > RowCount)
			{
				_data_table.Rows.RemoveAt(_data_table.Rows.Count - 1);
			}
		}

		/// <summary>
		/// Brief mode uses fixed widths of 40, 45, 65 and 40, 190 in all, and shows the bid-count
		/// column only when bid counts apply.
		/// </summary>
		private void ResizeBriefGridColumnWidth()
		{
			_data_grid.Columns[3].Visibility = Visibility.Visible;
			_data_grid.Columns[3].Visibility = (_is_show_bids_count ? Visibility.Visible : Visibility.Collapsed);
			_data_grid.Columns[0].Width = 40.0;
			_data_grid.Columns[1].Width = 45.0;
			_data_grid.Columns[2].Width = 65.0;
			_data_grid.Columns[3].Width = 40.0;
		}

		/// <summary>
		/// Does nothing before columns exist. Three layouts: with bid counts, an inner width of 300
		/// gives 54, 96, 96, 54; count-only gives 54 and 241 with the last two columns collapsed;
		/// otherwise 69, 115.5, 115.5 and a collapsed bid-count column.
		/// </summary>
		private void ResizeColumnWidth()
		{
			if (_data_grid.Columns.Count == 0)
			{
				return;
			}
			double widget_width = base.ActualWidth;
			double inner_width = widget_width - (_data_grid.BorderThickness.Left + _data_grid.BorderThickness.Right);
			double narrow_width = 54.0;
			if (mode == WidgetMode.Brief)
			{
				ResizeBriefGridColumnWidth();
				return;
			}
			_data_grid.Columns[2].Visibility = Visibility.Visible;
			_data_grid.Columns[3].Visibility = Visibility.Visible;
			if (_is_show_bids_count)
			{
				double split_width = (inner_width - narrow_width * 2.0) / 2.0;
				_data_grid.Columns[0].Width = narrow_width;
				_data_grid.Columns[1].Width = split_width;
				_data_grid.Columns[2].Width = split_width;
				_data_grid.Columns[3].Width = narrow_width;
				return;
			}
			if (_is_show_count)
			{
				double rest_width = inner_width - narrow_width;
				_data_grid.Columns[0].Width = narrow_width;
				_data_grid.Columns[1].Width = rest_width - 5.0;
				_data_grid.Columns[2].Width = 0.0;
				_data_grid.Columns[3].Width = 0.0;
				_data_grid.Columns[2].Visibility = Visibility.Collapsed;
				_data_grid.Columns[3].Visibility = Visibility.Collapsed;
				return;
			}
			double price_volume_width = (inner_width - narrow_width - 15.0) / 2.0;
			_data_grid.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			_data_grid.HorizontalAlignment = HorizontalAlignment.Stretch;
			_data_grid.Columns[0].Width = narrow_width + 15.0;
			_data_grid.Columns[1].Width = price_volume_width;
			_data_grid.Columns[2].Width = price_volume_width;
			_data_grid.Columns[3].Width = 0.0;
			_data_grid.Columns[3].Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Fills one table row from a tick. Price colour compares with pre_close within 1e-06: with
		/// pre_close 10.00, 10.0000005 is unchanged, 10.01 rises, 9.99 falls. Volume colour and
		/// arrow follow the bids code: 5, 16 and 21 rise; 1 and 17 fall; anything else is
		/// unchanged.
		/// </summary>
		private void insert_to_dr(TradeHistoryTransactionList item, DataRow dr)
		{
			dr["时间"] = new TradeHistoryRowValue("", item.m_time, null, ThickNessHelper.zero, null);
			dr["笔数"] = new TradeHistoryItemDataValue(item.m_bidscount, BrushKeys.DataFieldValue);
			string brushKey = BrushKeys.DataFall;
			double.TryParse(item.m_price, out var result);
			if (result - pre_close > -1E-06 && result - pre_close < 1E-06)
			{
				brushKey = BrushKeys.DataUnchanged;
			}
			else if (result > pre_close)
			{
				brushKey = BrushKeys.DataRise;
			}
			dr["成交"] = new TradeHistoryItemDataValue(to_text_convert(item, "price"), brushKey);
			if (item.bids == "5" || item.bids == "16" || item.bids == "21")
			{
				brushKey = BrushKeys.DataRise;
			}
			else if (item.bids == "1" || item.bids == "17")
			{
				brushKey = BrushKeys.DataFall;
			}
			else
			{
				brushKey = BrushKeys.DataUnchanged;
			}
			string mark = GetMark(item);
			string txt;
			// Volume cells show the traded amount or the share count, per the type set in
			// SetBidCountShowType.
			if (_bidCountType == Weldalio.Sdk.bid_count_show_type.show_amount)
			{
				txt = ToAmountConvert(item);
			}
			else
			{
				txt = to_text_convert(item, "count");
			}
			dr["现量"] = new TradeHistoryRowValue(txt, "", mark, ThickNessHelper.zero, brushKey)
			{
				mode = mode
			};
		}

		/// <summary>
		/// Available height is the widget height minus borders and 4 (height minus 27 on spot
		/// markets). Brief mode fits rows of 22. Otherwise RowHeight is stretched to fill: 400
		/// available with row_height 21.5 gives 18 rows of about 22.2.
		/// </summary>
		public void ResizeRowHeight()
		{
			double num = base.ActualHeight - (_data_grid.BorderThickness.Top + _data_grid.BorderThickness.Bottom) - 4.0;
			if (mode == WidgetMode.Brief)
			{
				RowCount = (int)(num / 22.0);
				return;
			}
			if (MarketTypeExtension.IsSpot(Security.Market))
			{
				num = base.ActualHeight - 27.0;
			}
			RowCount = (int)(num / row_height);
			if (RowCount > 0)
			{
				_data_grid.RowHeight = num / (double)RowCount;
			}
		}

		/// <summary>
		/// Example: Count 300 at price 25.5 is 7650 and shows the fixed text; Count 500 gives
		/// 12750, shown as currency text.
		/// </summary>
		private string ToAmountConvert(TradeHistoryTransactionList item)
		{
			if (string.IsNullOrEmpty(item.m_count))
			{
				return "";
			}
			// Amount is the share count times price; under 10000 a fixed "<1万" text is shown rather
			// than a number.
			double num = (double)item.Count * FieldValueExtension.ValueAsDouble(item.m_price);
			if (!(num >= 10000.0))
			{
				return Theme.Languages.GetCurrentLanguageText("<1万");
			}
			return FieldTextConverter.Convert(FieldDataType.Currency, num);
		}

		/// <summary>
		/// Price text uses _price_format, so "F3" turns 12.3456 into 12.346; without it, 12.3456
		/// becomes "  12.35". An unparsable price formats as 0; an empty price is returned as is.
		/// </summary>
		public string to_text_convert(TradeHistoryTransactionList trade, string text_id)
		{
			string m_price = trade.m_price;
			switch (text_id)
			{
			case "time":
				return trade.m_time;
			case "price":
				if (m_price == string.Empty || m_price.Length == 0)
				{
					return m_price;
				}
				double.TryParse(m_price, out var result);
				_ = string.Empty;
				if (!string.IsNullOrEmpty(_price_format))
				{
					return result.ToString(_price_format);
				}
				return $"{result,7:f2}";
			case "count":
				return trade.m_count;
			default:
				return "";
			}
		}

		/// <summary>
		/// Returns the drawing resource key for the arrow, using the same bids codes as the
		/// colouring; code 0 gets a white up arrow and other codes none.
		/// </summary>
		private string GetMark(TradeHistoryTransactionList trade)
		{
			if (trade.bids == "1" || trade.bids == "17")
			{
				return "DrawingGroup.TradeDownArrowGreen";
			}
			if (trade.bids == "5" || trade.bids == "16" || trade.bids == "21")
			{
				return "DrawingGroup.TradeUpArrowRise";
			}
			if (trade.bids == "0")
			{
				return "DrawingGroup.TradeUpArrowWhite";
			}
			return "";
		}

		/// <summary>
		/// Builds the volume cell: a DockPanel whose image and text both dock right, so the image
		/// takes the right edge and the text sits to its left without stretching. Three
		/// Count_Convert bindings, with _id 3, 1 and 2, take colour, text and image source from the
		/// same cell value. Image size depends on mode at generation time.
		/// </summary>
		private void BindTemplateColumn(DataGridAutoGeneratingColumnEventArgs e)
		{
			DataGridColumnHeader dataGridColumnHeader = new DataGridColumnHeader
			{
				Content = e.PropertyName
			};
			dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
			dataGridColumnHeader.SetValue(Border.BorderThicknessProperty, ThickNessHelper.zero);
			DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn
			{
				Header = dataGridColumnHeader
			};
			DataTemplate dataTemplate = new DataTemplate();
			FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(DockPanel));
			frameworkElementFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			frameworkElementFactory.SetValue(DockPanel.LastChildFillProperty, false);
			FrameworkElementFactory frameworkElementFactory2 = new FrameworkElementFactory(typeof(TextBlock));
			frameworkElementFactory2.SetValue(DockPanel.DockProperty, Dock.Right);
			frameworkElementFactory2.SetValue(TextBlock.PaddingProperty, ThickNessHelper.zero);
			FrameworkElementFactory frameworkElementFactory3 = new FrameworkElementFactory(typeof(Image));
			frameworkElementFactory3.SetValue(DockPanel.DockProperty, Dock.Right);
			frameworkElementFactory3.SetValue(Border.PaddingProperty, new Thickness(2.0));
			Binding binding = new Binding(e.PropertyName)
			{
				Converter = new Count_Convert()
			};
			((Count_Convert)binding.Converter)._id = 3L;
			frameworkElementFactory2.SetValue(TextBlock.ForegroundProperty, binding);
			frameworkElementFactory2.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			Binding binding2 = new Binding(e.PropertyName)
			{
				Converter = new Count_Convert()
			};
			((Count_Convert)binding2.Converter)._id = 1L;
			frameworkElementFactory2.SetValue(TextBlock.TextProperty, binding2);
			Binding binding3 = new Binding(e.PropertyName)
			{
				Converter = new Count_Convert()
			};
			((Count_Convert)binding3.Converter)._id = 2L;
			frameworkElementFactory3.SetValue(Image.SourceProperty, binding3);
			if (mode == WidgetMode.Brief)
			{
				frameworkElementFactory3.SetValue(FrameworkElement.WidthProperty, 10.0);
			}
			else
			{
				frameworkElementFactory3.SetValue(FrameworkElement.HeightProperty, 12.0);
				frameworkElementFactory3.SetValue(FrameworkElement.MarginProperty, new Thickness(2.0, 2.0, 0.0, 0.0));
			}
			frameworkElementFactory3.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			frameworkElementFactory.AppendChild(frameworkElementFactory3);
			frameworkElementFactory.AppendChild(frameworkElementFactory2);
			dataTemplate.VisualTree = frameworkElementFactory;
			dataGridTemplateColumn.CellTemplate = dataTemplate;
			e.Column = dataGridTemplateColumn;
		}

		/// <summary>
		/// Builds the time cell as a left-aligned text block with the C2 brush, its text from
		/// Count_Convert with _id 4.
		/// </summary>
		private void BindTemplateColumnWithTime(DataGridAutoGeneratingColumnEventArgs e)
		{
			DataGridColumnHeader dataGridColumnHeader = new DataGridColumnHeader
			{
				Content = e.PropertyName
			};
			dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
			dataGridColumnHeader.SetValue(Border.BorderThicknessProperty, ThickNessHelper.zero);
			DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn
			{
				Header = dataGridColumnHeader
			};
			DataTemplate dataTemplate = new DataTemplate();
			FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(TextBlock));
			frameworkElementFactory.SetResourceReference(Control.ForegroundProperty, BrushKeys.C2);
			frameworkElementFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			frameworkElementFactory.SetValue(TextBlock.PaddingProperty, new Thickness(4.0, 0.0, 0.0, 0.0));
			frameworkElementFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
			Binding binding = new Binding(e.PropertyName)
			{
				Converter = new Count_Convert()
			};
			((Count_Convert)binding.Converter)._id = 4L;
			frameworkElementFactory.SetValue(TextBlock.TextProperty, binding);
			dataTemplate.VisualTree = frameworkElementFactory;
			dataGridTemplateColumn.CellTemplate = dataTemplate;
			e.Column = dataGridTemplateColumn;
		}

		public UserControl CreateDefaultLayout()
		{
			UserControl userControl = new UserControl();
			userControl.SetDefaultFontConfig();
			Grid grid = new Grid();
			DockPanel dockPanel = new DockPanel();
			dockPanel.AddChild(_data_grid, Dock.Top);
			grid.Children.Add(dockPanel);
			userControl.Content = grid;
			return userControl;
		}

		/// <summary>
		/// Stops the feed first, then acts only for a valid security and RowCount above zero. It
		/// reads prev_close (pre_settlement overrides it when not NaN on markets that use it), sets
		/// the price format, and makes sure session info for the security is cached before
		/// requesting ticks.
		/// </summary>
		private async void RequestAllStart()
		{
			StopDataFeed();
			if (!Security.IsNullOrBad(Security))
			{
				if (RowCount > 0)
				{
					last_xsd = 0;
					first_xsd = 0;
					// pre_settlement is requested only for markets that compute rise from it and
					// removed again for others.
					if (_security.Market.IsCalRisePercentByPreSettle() && !_fields.Contains(QuoteFields.pre_settlement))
					{
						_fields.Add(QuoteFields.pre_settlement);
					}
					if (!_security.Market.IsCalRisePercentByPreSettle() && _fields.Contains(QuoteFields.pre_settlement))
					{
						_fields.Remove(QuoteFields.pre_settlement);
					}
					IRealtimeQuoteParameters parameters = DataAccessor.ParameterFactory.Realtime.Create(Security, _fields);
					IRealtimeReplyData replyData = await DataAccessor.RequestRealtimeDataAsync(parameters);
					if (replyData.Data != null && replyData.Data.TryGetValue(_security, out var value))
					{
						if (value.TryGetValue(QuoteFields.prev_close, out var _))
						{
							pre_close = value[QuoteFields.prev_close].ValueAsDouble();
							if (_security.Market.IsCalRisePercentByPreSettle())
							{
								double num = value[QuoteFields.pre_settlement].ValueAsDouble();
								if (!double.IsNaN(num))
								{
									pre_close = num;
								}
							}
						}
						_price_format = "F" + collection_profile.GetCodeDecimal(_security);
						Security sesstion_security = _security;
						if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sesstion_security)))
						{
							string data = ((DataResponse)(await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sesstion_security, "", null))).AsString();
							time_zone_market_info_service.instance.SaveData(sesstion_security, data);
							request_transaction_history_data();
						}
						else
						{
							request_transaction_history_data();
						}
					}
				}
			}
		}

		/// <summary>
		/// In cache mode it only re-applies the current time when one is set. Otherwise it requests
		/// RowCount + 10 newest ticks (110 when RowCount is 0): with RowCount 20, 30 are asked for
		/// and the oldest only seeds the bid-count baseline.
		/// </summary>
		private async void request_transaction_history_data()
		{
			if (IsDataFromSuperTradeCache)
			{
				if (CurTime.Year > 1970)
				{
					CurTime = _CurTime;
				}
				return;
			}
			RequestCount = RowCount;
			if (RowCount == 0)
			{
				RequestCount = 100;
			}
			CancelReplyUIOperation();
			List<QuoteField> fields = TradeFields;
			if (SecurityToBlock.instance.IsCYB_KCB(_security))
			{
				fields = TradeFieldsKCB;
			}
			ITickQuoteParameter parameters = DataAccessor.ParameterFactory.Tick.Create(Security, fields, (uint)(RequestCount + 10), 0L);
			Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData realtimeData = await DataAccessor.RequestIntradayTickDataAsync(parameters);
			TradeHistoryReplyData data = TrendDetailsDataCache.FromTickMarketReplyData(realtimeData);
			// Baselines reset before the list is rebuilt so the first bid count is measured
			// against this reply.
			PreBidCount = 0;
			PreBidCountUp = 0;
			ClearBigList();
			DoHistoryData(data, KeyAction.None);
			lock (_sync)
			{
				_ReplyUIOperation = this.Dispatcher.BeginInvoke((Action)delegate
				{
					DoReplyDataUI(KeyAction.None);
					CompleteReplyUIOperation();
				});
			}
			// The push subscription is replaced after each load and only opened while visible.
			pushWrapper?.Close();
			if (IsVisible)
			{
				ITickQuoteParameter parameters2 = DataAccessor.ParameterFactory.Tick.Create(Security, fields);
				pushWrapper = DataAccessor.SubscribeIntradayTick(parameters2);
				pushWrapper.ParseDataPushed += HistoryPushJobr_Pushed;
			}
		}

		/// <summary>
		/// Ignores pushes with no data for the current Security.
		/// </summary>
		private void HistoryPushJobr_Pushed(IPushWrapper<IQuoteSubscribeData> pushWrapper, IQuoteSubscribeData subScribeData)
		{
			if (subScribeData.Data == null || !subScribeData.Data.TryGetValue(Security, out var value) || value == null || value.Count <= 0)
			{
				return;
			}
			List<IDictionary<QuoteField, object>> topData = value.ConvertAll<IDictionary<QuoteField, object>>((Dictionary<QuoteField, object> x) => x);
			TradeHistoryReplyData pushdata = TrendDetailsDataCache.FromTickReplyData(Security, topData);
			done_subscribe_data(pushdata, KeyAction.Subscribe);
		}

		private void DoBigListSort()
		{
			lock (_sync)
			{
				BigDataList.Sort((KeyValuePair<DateTime, TradeHistoryTransactionList> rep1, KeyValuePair<DateTime, TradeHistoryTransactionList> rep2) => (rep1.Key > rep2.Key) ? 1 : ((rep1.Key == rep2.Key) ? 0 : (-1)));
			}
		}

		/// <summary>
		/// Turns a reply into BigDataList entries. Null does nothing; an empty reply clears
		/// IsKeyOrPageUp and stops. For a first load, RequestCount 20 and 30 ticks with the oldest
		/// count at 1500, PreBidCount becomes 1500 and 29 ticks are saved, so a next count of 1503
		/// shows 3. Exceptions are reported and swallowed, leaving what was already added.
		/// </summary>
		public void DoHistoryData(TradeHistoryReplyData reply, KeyAction action)
		{
			try
			{
				if (reply == null)
				{
					return;
				}
				int count = reply.data.Count;
				if (count == 0)
				{
					IsKeyOrPageUp = false;
					return;
				}
				TradeHistroyDataItem tradeHistroyDataItem = reply.data[0];
				FieldValue value = FieldValue.bad_value;
				tradeHistroyDataItem.values.TryGetValue(QuoteFields.transaction_count, out value);
				double oldest_transaction_count = value.ValueAsDouble();
				if (!double.IsNaN(oldest_transaction_count) && (action.Equals(KeyAction.PageUp) || action.Equals(KeyAction.KeyUp)))
				{
					PreBidCountUp = (int)oldest_transaction_count;
				}
				if (action.Equals(KeyAction.None) && count > RequestCount)
				{
					PreBidCount = (int)oldest_transaction_count;
					reply.data.RemoveAt(0);
				}
				FieldValue value2 = FieldValue.bad_value;
				tradeHistroyDataItem.values.TryGetValue(QuoteFields.volclass, out value2);
				int volume_class = value2.ValueAsInt32();
				// A full reply seeds first_xsd from the oldest tick's QZXCCBHL for volume classes
				// 16, 17 and 21.
				if (count >= RequestCount)
				{
					if (volume_class == 16 || volume_class == 17 || volume_class == 21)
					{
						tradeHistroyDataItem.values.TryGetValue(QuoteFields.QZXCCBHL, out var value3);
						int running_count = value3.ValueAsInt32();
						first_xsd = running_count;
					}
					else
					{
						first_xsd = 0;
					}
				}
				if (action == KeyAction.KeyUp || action == KeyAction.PageUp)
				{
					if (count >= RequestCount)
					{
						reply.data.RemoveAt(0);
					}
					reply.data.RemoveAt(reply.data.Count - 1);
				}
				else if (volume_class == 16 || volume_class == 17 || volume_class == 21)
				{
					last_xsd = first_xsd;
				}
				// Entries are appended under _sync and sorted afterwards.
				lock (_sync)
				{
					foreach (TradeHistroyDataItem dataItem in reply.data)
					{
						SaveaDataToDir(dataItem, action);
					}
				}
				DoBigListSort();
			}
			catch (Exception exceptionObject)
			{
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
				{
					WidgetName = "DefaultLayout",
					Business = "DoHistoryData"
				}, exceptionObject);
			}
		}

		/// <summary>
		/// Runs on the UI thread after a reply has been stored.
		/// </summary>
		private void DoReplyDataUI(KeyAction action)
		{
			GetFirstIndex(action);
			IsKeyOrPageUp = false;
			UpdateSelectChanged();
		}

		/// <summary>
		/// Up loads move the window back, Subscribe leaves it, and every other action pins it to
		/// the newest page.
		/// </summary>
		private void GetFirstIndex(KeyAction action)
		{
			if (RowCount <= 0)
			{
				return;
			}
			switch (action)
			{
			case KeyAction.KeyUp:
				FirstIndex--;
				break;
			case KeyAction.KeyDown:
				FirstIndex++;
				break;
			case KeyAction.PageUp:
				FirstIndex -= RowCount;
				break;
			case KeyAction.Subscribe:
				break;
			default:
				FirstIndex = GetBigDataListCount() - RowCount;
				break;
			}
		}

		/// <summary>
		/// Runs synchronously on the UI thread. Whether the window sat at the newest end is noted
		/// before appending; if so, or if everything fits one page, the view follows the new ticks,
		/// otherwise the tip is shown.
		/// </summary>
		public void done_subscribe_data(TradeHistoryReplyData pushdata, KeyAction action)
		{
			this.Dispatcher.Invoke((Action)delegate
			{
				if (!Security.IsNullOrBad(pushdata.Code) && pushdata.Code == _security)
				{
					int bigDataListCount = GetBigDataListCount();
					bool flag = FirstIndex == bigDataListCount - RowCount;
					foreach (TradeHistroyDataItem datum in pushdata.data)
					{
						SaveaDataToDir(datum, action);
					}
					if (flag || (FirstIndex == 0 && bigDataListCount <= RowCount))
					{
						ShowPushData();
					}
					else
					{
						ShowTipMessage();
					}
				}
			});
		}

		/// <summary>
		/// Converts one tick into a row model appended to BigDataList without sorting. Its bid
		/// count is the absolute difference of cumulative transaction counts; for volume classes
		/// 16, 17 and 21 it is the QZXCCBHL difference against first_xsd or last_xsd.
		/// </summary>
		public void SaveaDataToDir(TradeHistroyDataItem i, KeyAction action)
		{
			lock (_sync)
			{
				try
				{
					DateTime time = i.date_time;
					TradeHistoryTransactionList tradeHistoryTransactionList = new TradeHistoryTransactionList("", "", "", "");
					FieldValue value = FieldValue.bad_value;
					FieldValue value2 = FieldValue.bad_value;
					FieldValue value3 = FieldValue.bad_value;
					FieldValue value4 = FieldValue.bad_value;
					i.values.TryGetValue(QuoteFields.latest, out value);
					i.values.TryGetValue(QuoteFields.latest_transaction_volume, out value2);
					i.values.TryGetValue(QuoteFields.volclass, out value3);
					i.values.TryGetValue(QuoteFields.transaction_count, out value4);
					double price_value = value.ValueAsDouble();
					double volume_value = value2.ValueAsDouble();
					int volume_class = value3.ValueAsInt32();
					double cumulative_count = value4.ValueAsDouble();
					string price_text = string.Empty;
					string volume_text = string.Empty;
					// A tick whose volume is double.MinValue is skipped.
					if (volume_value == double.MinValue)
					{
						return;
					}
					if (!double.IsNaN(price_value))
					{
						price_text = price_value.ToString();
					}
					if (!double.IsNaN(volume_value))
					{
						volume_text = volume_value.ToString();
					}
					tradeHistoryTransactionList.m_bidscount = string.Empty;
					// A push field marked as not updated reuses PreBidCount, so its bid count is
					// 0.
					if (cumulative_count.IsPushNoUpdate())
					{
						cumulative_count = PreBidCount;
					}
					if (!double.IsNaN(cumulative_count))
					{
						int total_count = Convert.ToInt32(cumulative_count);
						if (action.Equals(KeyAction.PageUp) || action.Equals(KeyAction.KeyUp))
						{
							// Loading older ticks, 1500 seeded from the oldest tick and a next
							// count of 1502 give a bid count of 2.
							int up_count_diff = total_count - PreBidCountUp;
							// A difference of int.MinValue is dropped because Math.Abs would throw
							// on it.
							if (up_count_diff == int.MinValue)
							{
								return;
							}
							PreBidCountUp = total_count;
							if (volume_class == 16 || volume_class == 17 || volume_class == 21)
							{
								i.values.TryGetValue(QuoteFields.QZXCCBHL, out var value5);
								int up_running_count = value5.ValueAsInt32();
								up_count_diff = up_running_count - first_xsd;
								first_xsd = up_running_count;
							}
							tradeHistoryTransactionList.m_bidscount = Math.Abs(up_count_diff).ToString();
							tradeHistoryTransactionList.BidCount = total_count;
						}
						else
						{
							int count_diff = total_count - PreBidCount;
							if (count_diff == int.MinValue)
							{
								return;
							}
							if (volume_class == 16 || volume_class == 17 || volume_class == 21)
							{
								i.values.TryGetValue(QuoteFields.QZXCCBHL, out var value6);
								int running_count = value6.ValueAsInt32();
								count_diff = running_count - last_xsd;
								last_xsd = running_count;
							}
							PreBidCount = total_count;
							tradeHistoryTransactionList.m_bidscount = Math.Abs(count_diff).ToString();
							tradeHistoryTransactionList.BidCount = total_count;
						}
					}
					if (time.ToString().Length >= 0)
					{
						// Times show as HH:mm; year-1970 times show blank.
						tradeHistoryTransactionList.m_time = time.ToString("HH:mm");
						if (time.Year == 1970)
						{
							tradeHistoryTransactionList.m_time = "";
						}
					}
					tradeHistoryTransactionList.bids = volume_class.ToString();
					int count;
					if (volume_text != "")
					{
						count = ((volume_value == double.MinValue) ? 0 : ((int)volume_value));
					}
					else
					{
						count = 0;
					}
					tradeHistoryTransactionList.Count = count;
					string count_text = string.Empty;
					// Hong Kong and US markets show counts of 10000 or more in thousands by
					// integer division, so 12345 becomes "12K"; pre-settle markets show the raw
					// count, and others use per-unit volume text.
					if (_security.Market == Markets.HongkongStock || _security.Market == Markets.UsaNyse || _security.Market == Markets.UsaAmes || _security.Market == Markets.UsaNasdaqQ || _security.Market == Markets.UsaNasdaqS || _security.Market == Markets.HongkongStockG || _security.Market == Markets.USKM || _security.Market == Markets.USKG || _security.Market == Markets.UZKM || _security.Market == Markets.USKT || _security.Market == Markets.UZKT)
					{
						count_text = ((count >= 10000) ? (count / 1000 + "K") : count.ToString());
					}
					else if (_security.Market.IsCalRisePercentByPreSettle())
					{
						count_text = count.ToString();
					}
					else
					{
						count_text = FieldTextConverter.get_volume(count, Security.Market.Info.ShareCountPerUnit);
					}
					// Integer division: 250 shares at 100 per unit gives 2.
					tradeHistoryTransactionList.Volume = count / (int)Security.Market.Info.ShareCountPerUnit;
					tradeHistoryTransactionList.m_count = count_text;
					// A tick without a price also gets no volume text.
					if (price_text.Length == 0)
					{
						tradeHistoryTransactionList.m_count = string.Empty;
					}
					tradeHistoryTransactionList.m_price = price_text;
					KeyValuePair<DateTime, TradeHistoryTransactionList> item = new KeyValuePair<DateTime, TradeHistoryTransactionList>(time, tradeHistoryTransactionList);
					BigDataList.Add(item);
				}
				catch (Exception exceptionObject)
				{
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
					{
						WidgetName = "DefaultLayout",
						Business = "SaveaDataToDir"
					}, exceptionObject);
				}
			}
		}

		private void ShowPushData()
		{
			FirstIndex = GetBigDataListCount() - RowCount;
			UpdateSelectChanged();
		}

		private void ShowTipMessage()
		{
			if (_newMessageAlert == null || !_newMessageAlert.IsVisible)
			{
				_newMessageAlert = this.ShowOnlyButtonTipUseOneWindow(DirectionType.LeftTop, Application.Current.MainWindow, _tipOperationButton, BubbleCloseType.noQuoteQuotation);
			}
		}

		/// <summary>
		/// Copies RowCount entries starting at CacheIndex, so CacheIndex 10 and RowCount 20 fill
		/// rows from entries 10 to 29; rows past the held count are blanked. The tip closes once
		/// the window reaches the newest end.
		/// </summary>
		private void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, TradeHistoryTransactionList>> DataList)
		{
			if (_data_table.Rows.Count <= 0)
			{
				return;
			}
			int count = DataList.Count;
			for (int i = 0; i < RowCount; i++)
			{
				DataRow dataRow = _data_table.Rows[i];
				if (dataRow == null)
				{
					return;
				}
				if (i < count)
				{
					insert_to_dr(DataList[i + CacheIndex].Value, dataRow);
				}
				else
				{
					insert_to_dr(new TradeHistoryTransactionList("", "", "", ""), dataRow);
				}
			}
			if (FirstIndex == GetBigDataListCount() - RowCount)
			{
				_newMessageAlert?.CloseTip();
			}
		}

		/// <summary>
		/// Cache mode and an unsized grid start nothing here.
		/// </summary>
		public override void StartDataFeed()
		{
			if (RowCount != 0 && !IsDataFromSuperTradeCache)
			{
				RequestAllStart();
			}
		}

		/// <summary>
		/// Cache mode keeps its list, subscription and tip.
		/// </summary>
		public override void StopDataFeed()
		{
			if (!IsDataFromSuperTradeCache)
			{
				ClearBigList();
				pushWrapper?.Close();
				_newMessageAlert?.CloseTip();
				RequestCount = 0;
				OldSelectIndex = 0;
			}
		}

		/// <summary>
		/// Blanks the visible rows and leaves BigDataList as is.
		/// </summary>
		private void ClearAllRowData()
		{
			foreach (DataRow row in _data_table.Rows)
			{
				insert_to_dr(new TradeHistoryTransactionList("", "", "", ""), row);
			}
		}

		/// <summary>
		/// Reloads only for a two-character market string found at position 1 of the current
		/// market's name.
		/// </summary>
		public override void MarketChanged(string market)
		{
			if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
			{
				ClearAllRowData();
				RequestAllStart();
			}
		}

		public void ShowHeader()
		{
			_data_grid.HeadersVisibility = DataGridHeadersVisibility.Column;
		}

		/// <summary>
		/// Brief mode also sets a smaller font and a row height of 22, matching the divisor in
		/// ResizeRowHeight.
		/// </summary>
		public WidgetMode mode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode = value;
				if (_mode == WidgetMode.Brief)
				{
					ControlExtension.SetFontSizeKey(_data_grid, FontKeys.Smaller);
					_data_grid.RowHeight = 22.0;
				}
			}
		}

		/// <summary>
		/// Switches between the widget's own requests and pushes and ticks taken from
		/// TrendDetailsDataCache.
		/// </summary>
		public bool IsDataFromSuperTradeCache { get; set; }

		/// <summary>
		/// Linear search for the first entry whose time equals _CurTime; returns BigDataList.Count
		/// when none matches.
		/// </summary>
		private int GetBigDataListCurIndex(DateTime time)
		{
			lock (_sync)
			{
				int num = 0;
				foreach (KeyValuePair<DateTime, TradeHistoryTransactionList> bigData in BigDataList)
				{
					if (bigData.Key == _CurTime)
					{
						break;
					}
					num++;
				}
				return num;
			}
		}

		/// <summary>
		/// Selects the entry at _CurTime, moving the window when it is outside. With the entry at
		/// 50 and RowCount 20, 100 ticks give FirstIndex 50 and row 0; 60 ticks clamp FirstIndex to
		/// 40 and select row 10.
		/// </summary>
		private void SelectedCurTime()
		{
			int bigDataListCurIndex = GetBigDataListCurIndex(_CurTime);
			if (bigDataListCurIndex >= FirstIndex && bigDataListCurIndex < FirstIndex + _data_grid.Items.Count)
			{
				_data_grid.SelectedIndex = bigDataListCurIndex - FirstIndex;
			}
			else
			{
				FirstIndex = bigDataListCurIndex;
				_data_grid.SelectedIndex = ((bigDataListCurIndex - FirstIndex >= 0) ? (bigDataListCurIndex - FirstIndex) : 0);
			}
			UpdateSelectChanged();
		}

		private void ClearBigList()
		{
			lock (_sync)
			{
				BigDataList.Clear();
			}
		}

		public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
		{
		}

		/// <summary>
		/// Time received while hidden, applied when the widget is shown again.
		/// </summary>
		private DateTime TempTime { get; set; }

		public event MiniAppDelegate MiniAppEvent;

		/// <summary>
		/// While hidden the value is only stashed. A new day drops the held ticks, cancels the old
		/// subscription, takes that day's prev_close from the cache and loads in the background; a
		/// time on the same day only moves the selection.
		/// </summary>
		public DateTime CurTime
		{
			get
			{
				return _CurTime;
			}
			set
			{
				if (!IsVisible)
				{
					TempTime = value;
					return;
				}
				if (value.Date != CurTime.Date)
				{
					_CurTime = value;
					ClearBigList();
					FirstIndex = 0;
					// A year below 1970 means no day, leaving the list empty.
					if (_CurTime.Year < 1970)
					{
						return;
					}
					TrendDetailsDataCache.instance.CancelSubData(SubScribeId);
					_CurTime = value;
					double extraDataAsDouble = TrendDetailsDataCache.instance.GetExtraDataAsDouble(_security, value, QuoteFields.prev_close);
					if (!double.IsNaN(extraDataAsDouble))
					{
						pre_close = extraDataAsDouble;
					}
					CancelReplyUIOperation();
					DateTime requestTime = _CurTime;
					Task.Factory.StartNew(async delegate
					{
						// The subscription starts before the fetch so pushes during the request
						// are not missed.
						DoDetailTradeSubScribe();
						TradeHistoryReplyData reply = await TrendDetailsDataCache.instance.RequestData(_security, requestTime);
						lock (_sync)
						{
							// A reply for a day that is no longer current is dropped.
							if (_CurTime.Date != requestTime.Date)
							{
								return;
							}
							ClearBigList();
							DoHistoryData(reply, KeyAction.None);
							_ReplyUIOperation = this.Dispatcher.BeginInvoke((Action)delegate
							{
								// Suppressed so the time just received is not sent back to sibling
								// widgets.
								UnNotifyCurTime = true;
								DoReplyDataUI(KeyAction.None);
								SelectedCurTime();
								UnNotifyCurTime = false;
								CompleteReplyUIOperation();
							});
						}
					});
				}
				else
				{
					if (GetBigDataListCount() <= 0)
					{
						return;
					}
					_CurTime = value;
					UnNotifyCurTime = true;
					SelectedCurTime();
					UnNotifyCurTime = false;
				}
			}
		}

		private void DoDetailTradeSubScribe()
		{
			SubScribeId = TrendDetailsDataCache.instance.SubData(_security, CurTime, OnPushedDataHandler);
		}

		/// <summary>
		/// Takes only pushes for the current Security whose first tick is on CurTime's day; they
		/// are appended without a redraw, which follows the next FirstIndex change.
		/// </summary>
		private void OnPushedDataHandler(Security code, TradeHistoryReplyData reply)
		{
			if (code.Equals(Security) && reply.data.Count > 0 && reply.data[0].date_time.ToString("yyyyMMdd") == CurTime.ToString("yyyyMMdd"))
			{
				UnNotifyCurTime = true;
				foreach (TradeHistroyDataItem datum in reply.data)
				{
					SaveaDataToDir(datum, KeyAction.Subscribe);
				}
				UnNotifyCurTime = false;
			}
		}

		private DateTime _CurTime { get; set; }

		public bool IsMiniApp { get; set; }

		/// <summary>
		/// Always true; assignments are ignored.
		/// </summary>
		public override bool isLogicSealMember
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// Receives the selected tick in UpdateSelectChanged and the bid-count display type.
		/// </summary>
		public Widget FriendWidget { get; set; }

		/// <summary>
		/// Reassigning FirstIndex while visible redraws the rows so volume cells switch between
		/// amount and count.
		/// </summary>
		public void SetBidCountShowType(Sdk.bid_count_show_type _bidCountShowType)
		{
			_bidCountType = _bidCountShowType;
			(FriendWidget as IBidCountShow)?.SetBidCountShowType(_bidCountShowType);
			if (base.IsVisible)
			{
				FirstIndex = _FirstIndex;
			}
		}
	}
}
