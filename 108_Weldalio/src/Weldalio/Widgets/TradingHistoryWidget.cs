/*
 * Shows a scrolling list of individual trades for one security in a grid with a fixed number of
 * rows. Records come from four places: an initial history request, a live push subscription,
 * requests for older records when the user scrolls past the top, and a per-day cache when
 * IsDataFromSuperTradeCache is set. SaveaDataToDir formats each record and appends it under _sync
 * to AllBigDataList. BigDataList is the list actually shown: the whole list, or, in last-trade
 * mode, only the entries up to CurTime. Scrolling, resizing and new data all move the window by
 * assigning FirstIndex, which clamps the value and redraws the rows. Selection changes go to a
 * friend widget and, in cache mode, to sibling trade views through CurTime.
 */
using Weldalio.Util;
using Weldalio.Common;
using Weldalio.DataModel.Business;
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.TradeHistory;
using static Weldalio.Table.PushJobsExtension;
using PageNames = Weldalio.Context.Misc.PageNames;
using AppAccessType = Weldalio.Common.AppAccessType;
using Microsoft.Xaml.Behaviors.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
	/// <summary>
	/// The grid is bound to _data_table, which holds exactly RowCount rows. Each redraw copies a
	/// window of BigDataList into those rows rather than binding the list itself, so the table
	/// never grows with the data.
	/// </summary>
	public class TradingHistoryWidget : Widget, ISecuritySettable, ITradeInterface, IWeekEventLanguage, IFriendWidget, ISetHeaderVisibility, ITradeHistoryInterface, IBidCountShowTypeSettable, IShieldFunctionSettable
	{
		/// <summary>
		/// Holds the exchange_local_time setting. SaveaDataToDir reads it when it converts each
		/// trade time into text, so a change only shows after on_applied reloads the data.
		/// </summary>
		private bool _showExchangeTime;

		private Weldalio.Core.Security _security;

		/// <summary>
		/// Live push subscriptions. They are stopped and cleared before a new one is added and
		/// again in StopDataFeed.
		/// </summary>
		private List<DataPushJob> HistoryPushJobs;

		private TradeDataGrid _data_grid;

		/// <summary>
		/// Has one column per entry of list_caption. The COUNT cell holds a TradeHistoryRowValue
		/// and every other cell a TradeHistoryItemDataValue; InitDataGrid, InitDataTable and
		/// insert_to_dr must agree on this.
		/// </summary>
		private DataTable _data_table;

		/// <summary>
		/// The reference price for colouring trade prices in insert_to_dr. It is set by
		/// RequestPreClose in live mode and from the cache by the CurTime setter.
		/// </summary>
		private double pre_close;

		/// <summary>
		/// A format string such as "F3". While it is empty, to_text_convert falls back to two
		/// decimals in a seven-wide field.
		/// </summary>
		private string _price_format;

		/// <summary>
		/// Column captions. Their order in list_caption fixes the column indexes that
		/// ResizeColumnWidth uses: 0 time, 1 price, 2 count, 3 bids count, 4 second count.
		/// </summary>
		private const string DEAL_TIME = "时间";

		private const string PRICE = "成交";

		private const string COUNT = "现量";

		private const string BIDS_COUNT = "笔数";

		private const string COUNT2 = "现量2";

		/// <summary>
		/// The target row height. It starts at 21.5 and is re-measured on Loaded as the font height
		/// of TestStr plus 2. ResizeRowHeight divides the available height by it to get RowCount.
		/// </summary>
		private double row_height;

		private const double BriefHeight = 22.0;

		private TextBlock TipBlock;

		/// <summary>
		/// Sample text measured at size 14 on Loaded to size the rows.
		/// </summary>
		private string TestStr;

		/// <summary>
		/// An overlay at the bottom centre, shown when pushed trades arrive while the user is
		/// scrolled away from the end. Clicking it jumps to the end.
		/// </summary>
		private Border Tipborder;

		/// <summary>
		/// The pending dispatcher call that applies a reply to the view. It is guarded by _sync,
		/// and a new request aborts it so that an older reply cannot move the window afterwards.
		/// </summary>
		private DispatcherOperation _ReplyUIOperation;

		private readonly List<string> list_caption;

		private Brush TextBrush;

		/// <summary>
		/// Fields requested for trade history. The KCB list adds QZXCCBHL, which DoHistoryData and
		/// SaveaDataToDir read for volume classes 16, 17 and 21.
		/// </summary>
		private List<Weldalio.Core.QuoteField> TradeFields;

		private List<Weldalio.Core.QuoteField> TradeFieldsKCB;

		/// <summary>
		/// RowCount as it stood after the last resize. OnSizeChanged compares against it to tell
		/// whether the window grew.
		/// </summary>
		private int PreRowCount;

		/// <summary>
		/// The number of visible grid rows, from ResizeRowHeight. Most methods do nothing, or only
		/// partly run, while it is 0.
		/// </summary>
		private int RowCount;

		/// <summary>
		/// The record count asked of the last request. DoHistoryData compares the reply size
		/// against it to tell whether the reply was full.
		/// </summary>
		private int RequestCount;

		private ModuleBlock module;

		/// <summary>
		/// The previously selected row. The SelectionChanged handler compares against it to record
		/// the scroll direction in Helpers.IsDown.
		/// </summary>
		private int OldSelectIndex;

		/// <summary>
		/// The index in BigDataList of the first visible row. Write it through FirstIndex so that
		/// it is clamped and drawn.
		/// </summary>
		private int _FirstIndex;

		/// <summary>
		/// Chosen in SecurityChanged from the market and the Level2 status. These two flags pick
		/// one of the column layouts in ResizeColumnWidth.
		/// </summary>
		private bool _is_show_bids_count;

		private bool _is_show_count;

		/// <summary>
		/// _lock guards only Helpers.IsDown. _sync guards the trade lists, FirstIndex and
		/// _ReplyUIOperation; Monitor locks are re-entrant, so nested locking of _sync on one
		/// thread is allowed.
		/// </summary>
		private object _lock;

		private bool _EnableBindVisibleChangedHandle;

		/// <summary>
		/// Shown in the second count column for a trade that has a time but no positive volume.
		/// </summary>
		private string NullString;

		private SuperTransBuilder superTrans;

		/// <summary>
		/// Fields for the realtime request in RequestPreClose. pre_settlement is added or removed
		/// there to suit the current market, because the list is reused across securities.
		/// </summary>
		private List<Weldalio.Core.QuoteField> _fields;

		/// <summary>
		/// The cumulative transaction_count of the last record saved going forward. Each new
		/// record's bids count is the difference from it; for example, 1200 then 1203 gives "3".
		/// </summary>
		private int PreBidCount;

		/// <summary>
		/// The same baseline as PreBidCount, used for batches of older records loaded by KeyUp or
		/// PageUp.
		/// </summary>
		private int PreBidCountUp;

		/// <summary>
		/// Set while a request for older records is in flight, so further Up keys and wheel-ups are
		/// ignored. It is cleared by DoReplyDataUI, or by DoHistoryData when the reply is empty.
		/// </summary>
		private bool IsKeyOrPageUp;

		private int PushCount;

		/// <summary>
		/// Running QZXCCBHL values used instead of transaction_count for volume classes 16, 17 and
		/// 21. first_xsd serves backward loads and last_xsd forward ones.
		/// </summary>
		private int first_xsd;

		private int last_xsd;

		/// <summary>
		/// When true, data comes from the per-day cache driven by CurTime instead of the live
		/// history request and push.
		/// </summary>
		private bool _IsDataFromSuperTradeCache;

		private object _sync;

		/// <summary>
		/// The cache subscription handle; -1 means none. StopDataFeed and a day change cancel any
		/// handle above 0.
		/// </summary>
		private int SubScribeId;

		/// <summary>
		/// While true, UpdateSelectChanged does not pass CurTime on to sibling trade views. It is
		/// set around selections that were themselves caused by a CurTime assignment.
		/// </summary>
		private bool UnNotifyCurTime;

		/// <summary>
		/// The selected day and time in cache mode. default(DateTime) means no day is chosen yet,
		/// and its year fails every "&gt; 1970" check.
		/// </summary>
		private DateTime _CurTime;

		private Widget _FriendWidget;

		private Visibility _headerVisibility;

		/// <summary>
		/// The master list of all saved trades, keyed by trade time. DoHistoryData keeps it sorted
		/// ascending.
		/// </summary>
		private List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> AllBigDataList
		{
			get;
		}

		private List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> TempBigDataList
		{
			get;
		}

		/// <summary>
		/// In last-trade mode, returns only the entries at or before CurTime. For example, entries
		/// at 09:30, 09:31 and 09:32 with CurTime 09:31 give the first two. The copy is rebuilt
		/// unless its last key already equals CurTime. Callers hold _sync, because the rebuild
		/// mutates the copy. ClearBigList and DoBigListSort act on whatever this returns, so in
		/// last-trade mode they touch only the copy.
		/// </summary>
		private List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> BigDataList
		{
			get
			{
				if (!IsShowLastTrade)
				{
					return AllBigDataList;
				}
				// When the copy is empty, LastOrDefault yields a default key. So an empty copy is
				// also returned as is while CurTime is still default.
				if (this.TempBigDataList.LastOrDefault().Key.CompareTo(CurTime) == 0)
				{
					return this.TempBigDataList;
				}
				IEnumerable<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> enumerable = from it in AllBigDataList
				where it.Key.CompareTo(CurTime) <= 0
				select it;
				this.TempBigDataList.Clear();
				this.TempBigDataList.AddRange(enumerable);
				return this.TempBigDataList;
			}
		}

		/// <summary>
		/// superTrans is pointed at the new security before SecurityChanged reloads, and the header
		/// text is refreshed last because its unit depends on the market.
		/// </summary>
		public Weldalio.Core.Security Security
		{
			get
			{
				return _security;
			}
			set
			{
				if (!(value == _security))
				{
					superTrans.security = value;
					_security = value;
					SecurityChanged();
					SetModuleText();
				}
			}
		}

		/// <summary>
		/// Assigning this always redraws, even with an unchanged value. That is why RefreshByMoney
		/// reassigns it to itself.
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
					// Clamps to the range 0 to Count minus RowCount. With 100 entries and 20 rows,
					// 95 becomes 80 and -3 becomes 0. With fewer entries than rows, the upper
					// bound is negative and the result is 0.
					_FirstIndex = Math.Max(0, Math.Min(value, BigDataList.Count - RowCount));
					ShowDataToView(_FirstIndex, BigDataList);
				}
			}
		}

		/// <summary>
		/// When set, overrides the Money setting: HowMoney shows the amount in the COUNT column,
		/// and any other value shows the volume.
		/// </summary>
		public Sdk.bid_count_show_type? FixedShowType
		{
			get;
			set;
		}

		/// <summary>
		/// The order matters here. _security must be set before CreateDefaultLayout, which calls
		/// SetModuleText. list_caption must be filled before InitDataGrid, which builds one column
		/// per caption.
		/// </summary>
		public TradingHistoryWidget(ViewableModule parent_module)
			: base(parent_module)
		{
			HistoryPushJobs = new List<DataPushJob>();
			_data_grid = new TradeDataGrid();
			_data_table = new DataTable();
			_price_format = string.Empty;
			row_height = 21.5;
			list_caption = new List<string>();
			TextBrush = Theme.Brushes[BrushKeys.C2];
			TradeFields = new List<Weldalio.Core.QuoteField>
		{
			QuoteFields.date_time,
			QuoteFields.volclass,
			QuoteFields.latest_transaction_volume,
			QuoteFields.latest,
			QuoteFields.transaction_count
		};
			TradeFieldsKCB = new List<Weldalio.Core.QuoteField>
		{
			QuoteFields.date_time,
			QuoteFields.volclass,
			QuoteFields.latest_transaction_volume,
			QuoteFields.latest,
			QuoteFields.transaction_count,
			QuoteFields.QZXCCBHL
		};
			AllBigDataList = new List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>>();
			this.TempBigDataList = new List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>>();
			// Starts as BadSecurity, so the first real assignment to Security differs and triggers
			// a load.
			_security = Weldalio.Core.Security.BadSecurity;
			this.TipBlock = new TextBlock
			{
				Padding = new Thickness(5.0, 2.0, 5.0, 2.0),
				Text = "有新的成交信息，点击查看"
			};
			this.TestStr = "国国国国";
			this.Tipborder = new Border
			{
				CornerRadius = new CornerRadius(3.0),
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Bottom,
				Visibility = Visibility.Collapsed
			};
			_lock = new object();
			NullString = "--";
			superTrans = new SuperTransBuilder();
			_fields = new List<Weldalio.Core.QuoteField>
		{
			QuoteFields.prev_close
		};
			_sync = new object();
			SubScribeId = -1;
			base.Child = CreateDefaultLayout();
			list_caption.Add("时间");
			list_caption.Add("成交");
			list_caption.Add("现量");
			list_caption.Add("笔数");
			list_caption.Add("现量2");
			InitDataGrid();
			base.SizeChanged += OnSizeChanged;
			// Reassigning FirstIndex to itself redraws every row, so the COUNT and COUNT2 cells
			// swap for the new money setting.
			RefreshByMoney.OnRefresh += delegate
			{
				if (base.IsVisible)
				{
					FirstIndex = _FirstIndex;
				}
			};
			// Row height is measured only once the widget has a real size. ResizeColumnWidth runs
			// again because the widths depend on ActualWidth.
			base.Loaded += delegate
			{
				if (!(base.ActualHeight == 0.0) && !(base.ActualWidth == 0.0))
				{
					FormattedText color = Theme.Fonts.MakeFormattedText(TestStr, Brushes.White, 14.0);
					row_height = color.Height + 2.0;
					ResizeColumnWidth();
				}
			};
			// SelectedIndex is -1 after UnselectAll, and that case is ignored. Otherwise the
			// direction of the move is stored before the selection is passed on.
			_data_grid.SelectionChanged += delegate
			{
				if (_data_grid.SelectedIndex != -1)
				{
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
			Tipborder.SetBackgroundKey(BrushKeys.T2);
			this.TipBlock.SetForegroundKey(BrushKeys.C2);
			Tipborder.Child = this.TipBlock;
			// Jumps to the newest trades. The setter clamps the start, and ShowDataToView then
			// hides the tip because the window is at the end.
			Tipborder.PreviewMouseDown += delegate
			{
				lock (_sync)
				{
					FirstIndex = BigDataList.Count - RowCount;
				}
			};
			_showExchangeTime = false;
			base.IsVisibleChanged += DefaultLayout_IsVisibleChanged;
		}

		/// <summary>
		/// Reports the language event as handled without refreshing anything.
		/// </summary>
		public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
		{
			return true;
		}

		private void SetIsDown(bool flag)
		{
			lock (_lock)
			{
				Helpers.IsDown = flag;
			}
		}

		/// <summary>
		/// An index outside the list yields a pair with default(DateTime), whose year is 1. Callers
		/// reject that pair through their Year &lt; 1970 checks.
		/// </summary>
		private KeyValuePair<DateTime, NewTradeHistoryTransactionList> GetCurIndexInfo(int index)
		{
			lock (_sync)
			{
				if (index >= 0 && index < BigDataList.Count)
				{
					return BigDataList[index];
				}
				return new KeyValuePair<DateTime, NewTradeHistoryTransactionList>(default(DateTime), new NewTradeHistoryTransactionList());
			}
		}

		/// <summary>
		/// The inequality check keeps on_applied from being subscribed twice or removed when it was
		/// never added.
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
						ModuleHost.SettingsApplied += new SettingsAppliedHandler(on_applied);
					}
					else
					{
						ModuleHost.SettingsApplied -= new SettingsAppliedHandler(on_applied);
					}
				}
			}
		}

		private void DefaultLayout_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Times are converted to text when a record is saved, so a changed exchange-time setting
		/// needs a full reload through SecurityChanged.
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
		/// In cache mode, _CurTime is reset so that the next CurTime assignment counts as a new day
		/// and loads from the cache. The reload itself only runs while visible; otherwise
		/// StartDataFeed does it later.
		/// </summary>
		private void SecurityChanged()
		{
			if (_IsDataFromSuperTradeCache)
			{
				_CurTime = default(DateTime);
				ClearBigList();
				FirstIndex = 0;
			}
			_data_grid.UnselectAll();
			// Level2 users see the bids-count column for a wider set of markets than other users
			// do.
			if (NewProtocol.CurrentToken.AuthPassport.IsLevel2())
			{
				_is_show_bids_count = (_security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund) || _security.Market.IsOneOfStockB() || _security.Market.IsOneofBonds() || SecurityToBlock.instance.IsCdrSecurity(_security));
			}
			else
			{
				_is_show_bids_count = _security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD, Markets.ShanghaiStockB, Markets.ShenzhenStockB, Markets.ShanghaiCDR);
			}
			_is_show_count = (_security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange) || _security.Market.IsNeedReveal());
			Tipborder.Visibility = Visibility.Collapsed;
			if (base.IsVisible)
			{
				ResizeColumnWidth();
				RequestAllStart();
			}
		}

		/// <summary>
		/// Maps the selected grid row to a list entry through FirstIndex; for example, row 3 with
		/// FirstIndex 40 reads entry 43. The time, price, volume and bids count go to the friend
		/// widget. In cache mode, the time is also pushed to sibling trade views, unless
		/// UnNotifyCurTime is set, no day is chosen, or the time equals _CurTime.
		/// </summary>
		private void UpdateSelectChanged()
		{
			int selectedIndex = _data_grid.SelectedIndex;
			if (selectedIndex >= 0)
			{
				KeyValuePair<DateTime, NewTradeHistoryTransactionList> curIndexInfo = GetCurIndexInfo(selectedIndex + FirstIndex);
				if (curIndexInfo.Key.Year < 1970)
				{
					return;
				}
				DateTime key = curIndexInfo.Key;
				int timestamp = (int)converter.to_timestamp(key);
				if (FriendWidget != null)
				{
					// A failed parse leaves 0 in tradePrice or bidsCount.
					double.TryParse(curIndexInfo.Value.m_price, out double tradePrice);
					int.TryParse(curIndexInfo.Value.m_bidscount, out int bidsCount);
					(FriendWidget as ITradeTimeSettable)?.SetCurTime(timestamp, tradePrice, curIndexInfo.Value.Count, bidsCount);
				}
				if (_IsDataFromSuperTradeCache && !UnNotifyCurTime && _CurTime.Year > 1970 && _CurTime != key)
				{
					ITradeCollection nearest_parent_with_type = Helpers.get_nearest_parent_with_type<ITradeCollection>(this);
					if (nearest_parent_with_type != null)
					{
						foreach (ITradeInterface tradeInterface in nearest_parent_with_type.TradeInterfaces)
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
		/// The order matters here: rows are counted from the height, the table is resized to that
		/// count, then the widths are set. If the window grew beyond the loaded data, everything is
		/// requested again; otherwise the view scrolls to the end. A previous height of 40 or less
		/// lets the first real layout proceed even before any data exists.
		/// </summary>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (!(base.ActualHeight == 0.0) && !(base.ActualWidth == 0.0))
			{
				ResizeRowHeight();
				InitDataTable();
				ResizeColumnWidth();
				if (GetBigDataListCount() != 0 || e.PreviousSize.Height <= 40.0)
				{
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
		}

		/// <summary>
		/// A depth-first search of the visual tree that returns the first ScrollBar with the given
		/// name, or null.
		/// </summary>
		private ScrollBar GetScrollbar(DependencyObject dep, string name)
		{
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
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

		/// <summary>
		/// A double click opens the trade detail page for this security unless TRADE_DETAIL is
		/// shielded. Losing focus clears the selection.
		/// </summary>
		public void InitDataGrid()
		{
			_data_grid.MouseDown += delegate(object sender, MouseButtonEventArgs e)
			{
				if (!ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.TRADE_DETAIL) && e.ClickCount == 2)
				{
					Helpers._Security = Security;
					ModuleHost.Product.MainWidget.GotoPage(PageNames.TradeDetailPage, null);
				}
			};
			_data_grid.LostFocus += delegate
			{
				_data_grid.UnselectAll();
			};
			_data_grid.PreviewKeyDown += GridKeyDown;
			_data_grid.PreviewMouseWheel += OnMouseWheel;
			foreach (string item in list_caption)
			{
				DataColumn dataColumn = null;
				// Only the COUNT column holds TradeHistoryRowValue, which carries a mark and a
				// brush besides the text.
				dataColumn = ((!item.Equals("现量")) ? new DataColumn(item, typeof(TradeHistoryItemDataValue)) : new DataColumn(item, typeof(TradeHistoryRowValue)));
				_data_table.Columns.Add(dataColumn);
			}
			_data_grid.ItemsSource = _data_table;
		}

		/// <summary>
		/// Left and Right are swallowed. PageUp and PageDown move by the current row count, while
		/// Up and Down move by one. Up is ignored while an older-record request is in flight.
		/// </summary>
		private async void GridKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Left || e.Key == Key.Right)
			{
				e.Handled = true;
			}
			if (e.Key == Key.PageUp)
			{
				await this.DoKeyUp(_data_table.Rows.Count);
				e.Handled = true;
			}
			else if (e.Key == Key.PageDown)
			{
				this.DoKeyDown(_data_table.Rows.Count);
				e.Handled = true;
			}
			else if (e.Key == Key.Up)
			{
				e.Handled = true;
				if (!IsKeyOrPageUp)
				{
					await this.DoKeyUp(1);
				}
			}
			else if (e.Key == Key.Down)
			{
				e.Handled = true;
				this.DoKeyDown(1);
			}
		}

		/// <summary>
		/// Each wheel event moves one row; if nothing is selected, the first row is selected and
		/// focused first. The count is capped at RowCount minus 1, so with a single row the wheel
		/// moves by 0.
		/// </summary>
		private void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (RowCount != 0)
			{
				Key key = (e.Delta >= 0) ? Key.Up : Key.Down;
				int count = 1;
				if (_data_grid.SelectedIndex < 0)
				{
					_data_grid.SelectedIndex = 0;
					_data_grid.Focus();
				}
				if (count >= RowCount)
				{
					count = RowCount - 1;
				}
				if (key == Key.Up && !IsKeyOrPageUp)
				{
					DoKeyUp(count);
				}
				else if (key == Key.Down)
				{
					DoKeyDown(count);
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Aborts the dispatcher call of an earlier reply so it cannot reposition the view after a
		/// newer request.
		/// </summary>
		private void CancelReplyUIOperation()
		{
			lock (_sync)
			{
				_ReplyUIOperation?.Abort();
				_ReplyUIOperation = null;
			}
		}

		private void CompleteReplyUIOperation()
		{
			lock (_sync)
			{
				_ReplyUIOperation = null;
			}
		}

		/// <summary>
		/// There are three cases. If the selection can move up within the window, only the
		/// selection moves; for example, row 5 with a count of 1 goes to row 4. If the window is
		/// not at the very top, the selection goes to row 0 and the window start moves back by the
		/// count, clamped by FirstIndex. At the top of a full window in live mode, older records
		/// are requested.
		/// </summary>
		private async Task DoKeyUp(int count)
		{
			if (_data_grid.SelectedIndex >= count)
			{
				_data_grid.SelectedIndex -= count;
			}
			else
			{
				if (_data_grid.SelectedIndex != 0 || FirstIndex != 0)
				{
					_data_grid.SelectedIndex = 0;
					FirstIndex -= count;
					SetIsDown(flag: false);
					UpdateSelectChanged();
					return;
				}
				// The last table row has a time only when the window is full of data.
				if (!(_data_table.Rows[RowCount - 1][TradingHistoryWidget.DEAL_TIME].ToString() == "") && !_IsDataFromSuperTradeCache && GetBigDataListCount() > 0)
				{
					IsKeyOrPageUp = true;
					KeyValuePair<DateTime, NewTradeHistoryTransactionList> key_value_data = GetCurIndexInfo(FirstIndex);
					if (key_value_data.Key.Year < 1970)
					{
						return;
					}
					// count plus 2 records are requested because DoHistoryData drops the newest
					// one, which is the record already shown at this time. It also drops the
					// oldest one once it has served as the PreBidCountUp baseline in a full reply.
					RequestCount = count + 2;
					CancelReplyUIOperation();
					List<Weldalio.Core.QuoteField> list_field = TradeFields;
					if (SecurityToBlock.instance.IsCYB_KCB(_security))
					{
						list_field = TradeFieldsKCB;
					}
					DataResponseV2 rsp_v2 = await NewProtocol.DataCenter.RequestTradeHistoryV2(_security, key_value_data.Key, count + 2, list_field);
					// The reply is parsed off the UI thread. The view update is then queued on the
					// dispatcher, and the handle is kept so a later request can abort it.
					TradeHistoryReplyData dat = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));
					DoHistoryData(dat, KeyAction.KeyUp);
					lock (_sync)
					{
						_ReplyUIOperation = Dispatcher.BeginInvoke(new Action(delegate
						{
							DoReplyDataUI(KeyAction.KeyUp);
							CompleteReplyUIOperation();
						}));
					}
				}
			}
		}

		/// <summary>
		/// Moves the selection inside the window when it can. Otherwise it shifts the window
		/// forward, and at the end of the list the clamp in FirstIndex holds it in place.
		/// </summary>
		private void DoKeyDown(int count)
		{
			if (_data_grid.SelectedIndex + count < RowCount)
			{
				_data_grid.SelectedIndex += count;
				return;
			}
			FirstIndex += count;
			SetIsDown(flag: true);
			UpdateSelectChanged();
		}

		/// <summary>
		/// Grows the table with blank cells of the types the columns expect, or trims rows from the
		/// bottom. An empty time string is how DoKeyUp recognises a blank row.
		/// </summary>
		private void InitDataTable()
		{
			while (_data_table.Rows.Count < RowCount)
			{
				_data_table.Rows.Add(new object[0]);
				DataRow dataRow = _data_table.Rows[_data_table.Rows.Count - 1];
				dataRow[TradingHistoryWidget.DEAL_TIME] = new TradeHistoryItemDataValue("", null);
				dataRow["成交"] = new TradeHistoryItemDataValue("", null);
				dataRow["现量"] = new TradeHistoryRowValue("", "", null, ThickNessHelper.zero, null);
				dataRow["笔数"] = new TradeHistoryItemDataValue("", null);
				dataRow["现量2"] = new TradeHistoryItemDataValue("", null);
			}
			while (_data_table.Rows.Count > RowCount)
			{
				_data_table.Rows.RemoveAt(_data_table.Rows.Count - 1);
			}
		}

		/// <summary>
		/// Columns are indexed in list_caption order. The widths are fractions of ActualWidth that
		/// add up to the whole: with bids count and a width of 400, 7+8+9+7+9 = 40 gives 70, 80,
		/// 90, 70 and 90. At 350 or below, the last column is hidden and the rest share 31 parts.
		/// Nothing is done until the grid has columns.
		/// </summary>
		private void ResizeColumnWidth()
		{
			if (_data_grid.Columns.Count != 0)
			{
				double actualWidth = base.ActualWidth;
				double timeWidth = 50.0;
				_data_grid.Columns[2].Visibility = Visibility.Visible;
				_data_grid.Columns[3].Visibility = Visibility.Visible;
				_data_grid.Columns[4].Visibility = Visibility.Visible;
				if (_is_show_bids_count)
				{
					if (base.ActualWidth > 350.0)
					{
						_data_grid.Columns[0].Width = actualWidth * 7.0 / 40.0;
						_data_grid.Columns[1].Width = actualWidth * 8.0 / 40.0;
						_data_grid.Columns[2].Width = actualWidth * 9.0 / 40.0;
						_data_grid.Columns[3].Width = actualWidth * 7.0 / 40.0;
						_data_grid.Columns[4].Width = actualWidth * 9.0 / 40.0;
					}
					else
					{
						_data_grid.Columns[0].Width = actualWidth * 7.0 / 31.0;
						_data_grid.Columns[1].Width = actualWidth * 8.0 / 31.0;
						_data_grid.Columns[2].Width = actualWidth * 9.0 / 31.0;
						_data_grid.Columns[3].Width = actualWidth * 7.0 / 31.0;
						_data_grid.Columns[4].Visibility = Visibility.Collapsed;
					}
				}
				else if (_is_show_count)
				{
					// Only time and price are shown: time gets 50, and price gets the rest less 5.
					double restWidth = actualWidth - timeWidth;
					_data_grid.Columns[0].Width = timeWidth;
					_data_grid.Columns[1].Width = restWidth - 5.0;
					_data_grid.Columns[2].Visibility = Visibility.Collapsed;
					_data_grid.Columns[3].Visibility = Visibility.Collapsed;
					_data_grid.Columns[4].Visibility = Visibility.Collapsed;
				}
				else if (base.ActualWidth > 350.0)
				{
					// With no bids-count column, 6+8+9+9 = 32 parts are shared and column 3 is
					// hidden. At 350 or below, 6+8+9 = 23 parts fill the first three columns.
					_data_grid.Columns[0].Width = actualWidth * 6.0 / 32.0;
					_data_grid.Columns[1].Width = actualWidth * 8.0 / 32.0;
					_data_grid.Columns[2].Width = actualWidth * 9.0 / 32.0;
					_data_grid.Columns[4].Width = actualWidth * 9.0 / 32.0;
					_data_grid.Columns[3].Visibility = Visibility.Collapsed;
				}
				else
				{
					_data_grid.Columns[0].Width = actualWidth * 6.0 / 23.0;
					_data_grid.Columns[1].Width = actualWidth * 8.0 / 23.0;
					_data_grid.Columns[2].Width = actualWidth * 9.0 / 23.0;
					_data_grid.Columns[3].Visibility = Visibility.Collapsed;
					_data_grid.Columns[4].Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// Fills one table row from a record. A blank record clears the row, keeping the cell
		/// types.
		/// </summary>
		private void insert_to_dr(NewTradeHistoryTransactionList item, DataRow dr)
		{
			dr[TradingHistoryWidget.DEAL_TIME] = new TradeHistoryItemDataValue(item.m_time, BrushKeys.C2);
			dr["笔数"] = new TradeHistoryItemDataValue(item.m_bidscount, BrushKeys.DataFieldValue);
			string key = BrushKeys.DataFall;
			double.TryParse(item.m_price, out double result);
			// Prices within 1e-6 of pre_close count as unchanged. With pre_close 10.00, a price of
			// 10.05 is coloured as a rise and 9.90 as a fall. An empty price parses as 0.
			if (result - pre_close > -1E-06 && result - pre_close < 1E-06)
			{
				key = BrushKeys.DataUnchanged;
			}
			else if (result > pre_close)
			{
				key = BrushKeys.DataRise;
			}
			dr["成交"] = new TradeHistoryItemDataValue(to_text_convert(item, "price"), key);
			// The colour of the volume cell and the arrow from GetMark both follow the record's
			// bids code.
			key = ((item.bids == "5" || item.bids == "16" || item.bids == "21") ? BrushKeys.DataRise : ((!(item.bids == "1") && !(item.bids == "17")) ? BrushKeys.DataUnchanged : BrushKeys.DataFall));
			string mark = GetMark(item);
			bool showMoney = personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true";
			Sdk.bid_count_show_type? fixedShowType = FixedShowType;
			if (fixedShowType.HasValue)
			{
				fixedShowType = FixedShowType;
				Sdk.bid_count_show_type bid_count_show_type = Sdk.bid_count_show_type.HowMoney;
				showMoney = (fixedShowType.GetValueOrDefault() == bid_count_show_type && fixedShowType.HasValue);
			}
			// With money shown, the COUNT cell shows the amount and COUNT2 the volume; otherwise
			// they are the other way round.
			dr["现量"] = new TradeHistoryRowValue(to_text_convert(item, showMoney ? "count2" : "count"), "", mark, ThickNessHelper.zero, key);
			dr["现量2"] = new TradeHistoryItemDataValue(to_text_convert(item, showMoney ? "count" : "count2"), BrushKeys.C2);
		}

		/// <summary>
		/// For example, a height of 440 with row_height 21.5 gives 20 rows, each stretched to 22 so
		/// that the rows fill the grid. Spot markets measure the widget height less 27 instead of
		/// the grid height. When the count is 0, the row height is left alone.
		/// </summary>
		public void ResizeRowHeight()
		{
			double actualHeight = _data_grid.ActualHeight;
			if (Security.Market.IsSpot())
			{
				actualHeight = base.ActualHeight - 27.0;
			}
			RowCount = (int)(actualHeight / row_height);
			if (RowCount > 0)
			{
				_data_grid.RowHeight = actualHeight / (double)RowCount;
			}
		}

		/// <summary>
		/// Price text uses _price_format; with "F3", 12.3456 becomes "12.346". With no format it is
		/// right-aligned in seven characters with two decimals, so the same price becomes "
		/// 12.35".
		/// </summary>
		public string to_text_convert(NewTradeHistoryTransactionList trade, string text_id)
		{
			switch (text_id)
			{
			case "time":
				return trade.m_time;
			case "price":
			{
				if (string.IsNullOrWhiteSpace(trade.m_price))
				{
					return string.Empty;
				}
				double.TryParse(trade.m_price, out double result);
				string text = string.Empty;
				text = ((!string.IsNullOrEmpty(_price_format)) ? result.ToString(_price_format) : $"{result,7:f2}");
				return text;
			}
			case "count":
				return trade.m_count;
			case "count2":
				// A record with a time but no positive volume shows NullString. A record without a
				// time returns m_count2 unchanged.
				if (trade.Count <= 0 && !string.IsNullOrEmpty(trade.m_time))
				{
					return NullString;
				}
				return trade.m_count2;
			default:
				return "";
			}
		}

		/// <summary>
		/// Chooses the arrow resource from the bids code. A code not listed gets an empty key, and
		/// so no arrow.
		/// </summary>
		private string GetMark(NewTradeHistoryTransactionList trade)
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
		/// The header label gets a clickable text only for users without Level2 when the GetL2
		/// configuration allows it, and that text starts collapsed. The data grid is docked below
		/// the header, and Tipborder is layered over the grid.
		/// </summary>
		public UserControl CreateDefaultLayout()
		{
			UserControl userControl = new UserControl();
			userControl.SetDefaultFontConfig();
			Label label = new Label();
			if (!NewProtocol.CurrentToken.AuthPassport.IsLevel2() && Helpers.GetSpecialConfig(Functions.GetL2, true))
			{
				TextBlock textBlock = new TextBlock
				{
					TextDecorations = TextDecorations.Underline,
					Tag = "use"
				};
				textBlock.PreviewMouseDown += delegate(object sender, MouseButtonEventArgs e)
				{
					TextBlock clickedBlock = sender as TextBlock;
					// Guests get a message box instead of the action.
					if (Helpers.GetSpecialConfig(Functions.GuestMessage, true) && NewProtocol.CurrentToken.IsGuest)
					{
						Helpers.ShowGuestUserMessageBox(new List<string>
						{
							"尊敬的用户：",
							"    您好，星图小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n",
							"用户特权：",
							"1.毫秒级的行情数据传输速度",
							"2.星图深一度特色指标牛熊线、神奇九转等",
							"3.新增核心功能抢先体验。",
							"......"
						}, 518.0, 516.0);
						return;
					}
					if (clickedBlock.Tag.Equals("use"))
					{
						// Called back with the user's access to the feature, and sets the text to
						// the free or the open wording to match.
						Action<UserAppAccess> action = delegate(UserAppAccess app)
						{
							if (app == null)
							{
								clickedBlock.set_ui_text("Trading.Open");
							}
							else
							{
								switch (app.AppAccessType)
								{
								case AppAccessType.LimitedTimeFree:
									clickedBlock.set_ui_text("Trading.Free");
									break;
								default:
									clickedBlock.set_ui_text("Trading.Open");
									break;
								}
							}
						};
						Window window = OperationExtension.CreateAppAccessWindow(new OperationAccessWindowContent(superTrans, "supertrans", action), Helpers.GetSpecialResourceKey("Common.SuperTrans"));
						if (window != null)
						{
							window.Show();
						}
						// The builder is started whether or not an access window was created.
						superTrans.Build();
						Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24838, BratenorInputDevice.Mouse, BratenorUserInput.None, BratenorBurying.None, "超级资金运营");
					}
					else if (clickedBlock.Tag.Equals("l2"))
					{
						ExplorerHelper.OpenHttp(Singleton<AdRequester>.GetInstance().get_l2_url());
						Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(24868, BratenorInputDevice.Mouse, BratenorUserInput.None, BratenorBurying.None, "level2介绍", "超级资金运营");
					}
				};
				textBlock.set_ui_text("Trading.Free");
				textBlock.SetForegroundKey(BrushKeys.SecurityName);
				textBlock.VerticalAlignment = VerticalAlignment.Center;
				textBlock.Margin = Thicknesses.Zero;
				textBlock.Visibility = Visibility.Collapsed;
				label.Content = textBlock;
			}
			module = new ModuleBlock("", label);
			label.Margin = new Thickness(0.0, 1.0, 4.0, 0.0);
			SetModuleText();
			RefreshByMoney.OnRefresh += delegate
			{
				SetModuleText();
			};
			Grid grid = new Grid();
			DockPanel dockPanel = new DockPanel();
			module.Visibility = HeaderVisibility;
			dockPanel.AddChild(module, Dock.Top);
			dockPanel.AddChild(_data_grid, Dock.Top);
			grid.Children.Add(dockPanel);
			grid.Children.Add(Tipborder);
			userControl.Content = grid;
			return userControl;
		}

		/// <summary>
		/// The header unit follows the same rule as the COUNT column. Money wins when it is shown;
		/// otherwise bond markets get the denomination text and the rest the hand text.
		/// </summary>
		private void SetModuleText()
		{
			bool flag = personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true";
			Sdk.bid_count_show_type? fixedShowType = FixedShowType;
			if (fixedShowType.HasValue)
			{
				fixedShowType = FixedShowType;
				Sdk.bid_count_show_type bid_count_show_type = Sdk.bid_count_show_type.HowMoney;
				flag = (fixedShowType.GetValueOrDefault() == bid_count_show_type && fixedShowType.HasValue);
			}
			if (flag)
			{
				module.Set_Ui_Text("Trading.Money");
			}
			else if (Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
			{
				module.Set_Ui_Text("Trading.Denomination");
			}
			else
			{
				module.Set_Ui_Text("Trading.Hand");
			}
		}

		/// <summary>
		/// Each reload starts from StopDataFeed, which clears the list and any subscriptions.
		/// Nothing is requested without a valid security and at least one row.
		/// </summary>
		private async void RequestAllStart()
		{
			StopDataFeed();
			if (!Weldalio.Core.Security.IsNullOrBad(Security) && RowCount > 0)
			{
				last_xsd = 0;
				first_xsd = 0;
				await this.RequestPreClose();
				// Builds a fixed-decimal format such as "F2" from the decimals configured for the
				// security.
				_price_format = "F" + collection_profile.GetCodeDecimal(_security);
				Weldalio.Core.Security sesstion_security = _security;
				// The trading session for the security is fetched and stored first when it is not
				// cached yet. The history request follows either way.
				if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sesstion_security)))
				{
					string session_string = (await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sesstion_security)).AsString();
					time_zone_market_info_service.instance.SaveData(sesstion_security, session_string);
					request_transaction_history_data();
				}
				else
				{
					request_transaction_history_data();
				}
			}
		}

		/// <summary>
		/// Skipped in cache mode, where the CurTime setter takes the previous close for the chosen
		/// day from the cache.
		/// </summary>
		private async Task RequestPreClose()
		{
			if (!IsDataFromSuperTradeCache)
			{
				// Futures and spot markets also request pre_settlement; other markets drop it from
				// the shared field list.
				if (Security.Market.IsFutureOrSpot() && !_fields.Contains(QuoteFields.pre_settlement))
				{
					_fields.Add(QuoteFields.pre_settlement);
				}
				if (!Security.Market.IsFutureOrSpot() && _fields.Contains(QuoteFields.pre_settlement))
				{
					_fields.Remove(QuoteFields.pre_settlement);
				}
				IEnumerable<DataResponseV2> rsp_v2 = await NewProtocol.DataCenter.RequestRealtimeV2(Security, _fields);
				RealtimeReplyData reply = new RealtimeReplyData(rsp_v2, null);
				rsp_v2.Reset();
				if (reply.data.ContainsKey(_security))
				{
					Dictionary<Field, object> security_field = reply.data[Security];
					object result_close = null;
					if (security_field.TryGetValue(QuoteFields.prev_close, out result_close))
					{
						// For futures and spot, a numeric pre_settlement replaces the previous
						// close as the colouring reference.
						pre_close = security_field[QuoteFields.prev_close].ValueAsDouble();
						if (Security.Market.IsFutureOrSpot())
						{
							double result = security_field[QuoteFields.pre_settlement].ValueAsDouble();
							if (!double.IsNaN(result))
							{
								pre_close = result;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// In cache mode, reassigning the same day goes through the same-day branch of CurTime,
		/// which only reselects. Live mode asks for the newest RowCount plus 10 records, or 100
		/// plus 10 while there are no rows.
		/// </summary>
		private async void request_transaction_history_data()
		{
			if (_IsDataFromSuperTradeCache)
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
			List<Weldalio.Core.QuoteField> list_field = TradeFields;
			if (SecurityToBlock.instance.IsCYB_KCB(_security))
			{
				list_field = TradeFieldsKCB;
			}
			Weldalio.Core.Security request_security = _security;
			DataResponseV2 rsp_v2 = await NewProtocol.DataCenter.RequestTradeHistoryV2(request_security, 0, RequestCount + 10, list_field);
			TradeHistoryReplyData dat = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));
			// A reply that arrives after the security changed is dropped.
			if (request_security != _security)
			{
				return;
			}
			// Baselines and the list are reset just before storing, so bids counts start again
			// from the oldest record of this reply.
			PreBidCount = 0;
			PreBidCountUp = 0;
			ClearBigList();
			DoHistoryData(dat, KeyAction.None);
			lock (_sync)
			{
				_ReplyUIOperation = Dispatcher.BeginInvoke(new Action(delegate
				{
					DoReplyDataUI(KeyAction.None);
					CompleteReplyUIOperation();
				}));
			}
			// The live subscription is replaced only while the widget is visible.
			HistoryPushJobs?.Stop();
			HistoryPushJobs.Clear();
			if (base.IsVisible)
			{
				DataPushJob historyPushJob = NewProtocol.DataCenter.SubscribeTradeHistoryV2(Security, list_field);
				historyPushJob.Pushed += HistoryPushJobr_Pushed;
				HistoryPushJobs.Add(historyPushJob);
			}
		}

		/// <summary>
		/// Converts the push and hands it to done_subscribe_data, which does its work through
		/// Dispatcher.Invoke.
		/// </summary>
		private void HistoryPushJobr_Pushed(DataPushJob pushjob, DataResponse data_response)
		{
			TradeHistoryReplyData dat = new TradeHistoryReplyData(data_response as DataResponseV2);
			done_subscribe_data(dat, KeyAction.Subscribe);
		}

		/// <summary>
		/// Sorts ascending by time. List.Sort is not stable, so records sharing a time may change
		/// order.
		/// </summary>
		private void DoBigListSort()
		{
			lock (_sync)
			{
				BigDataList.Sort(delegate(KeyValuePair<DateTime, NewTradeHistoryTransactionList> left, KeyValuePair<DateTime, NewTradeHistoryTransactionList> right)
				{
					if (left.Key > right.Key)
					{
						return 1;
					}
					return (!(left.Key == right.Key)) ? (-1) : 0;
				});
			}
		}

		/// <summary>
		/// Prepares a batch before saving it. The oldest record serves as the bids-count baseline,
		/// and is dropped when it only fills that role. For example, a live request for 20 that
		/// returns 30 records sets PreBidCount from the first and stores the other 29. Errors are
		/// reported to APM, and records saved before the error stay in the list.
		/// </summary>
		public void DoHistoryData(TradeHistoryReplyData reply, KeyAction action)
		{
			try
			{
				int count = reply.data.Count;
				// An empty reply still ends any pending older-record request, so the Up key works
				// again.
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
				// count is the size before any removal. A first record dated 1970 or earlier is
				// always dropped.
				if ((action.Equals(KeyAction.None) && count > RequestCount) || tradeHistroyDataItem.date_time.Year <= 1970)
				{
					PreBidCount = (int)oldest_transaction_count;
					reply.data.RemoveAt(0);
				}
				FieldValue fieldValue = FieldValue.bad_value;
				tradeHistroyDataItem.values.TryGetValue(QuoteFields.volclass, out fieldValue);
				int volume_class = fieldValue.ValueAsInt32();
				// A full reply takes the QZXCCBHL baseline for classes 16, 17 and 21 from its
				// first record, and 0 for any other class.
				if (count >= RequestCount)
				{
					if (volume_class == 16 || volume_class == 17 || volume_class == 21)
					{
						tradeHistroyDataItem.values.TryGetValue(QuoteFields.QZXCCBHL, out fieldValue);
						int running_count = fieldValue.ValueAsInt32();
						first_xsd = running_count;
					}
					else
					{
						first_xsd = 0;
					}
				}
				// Older-record loads drop the newest record, which is already shown, and drop the
				// oldest too when the reply was full.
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
				// SaveaDataToDir only appends, so the sort afterwards restores time order.
				foreach (TradeHistroyDataItem datItem in reply.data)
				{
					SaveaDataToDir(datItem, action);
				}
				DoBigListSort();
			}
			catch (Exception ex)
			{
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
				{
					WidgetName = "TradingHistoryWidget",
					Business = "DoHistoryData"
				}, ex);
			}
		}

		/// <summary>
		/// Positions the window for the action, releases the Up block, then passes on the
		/// selection.
		/// </summary>
		private void DoReplyDataUI(KeyAction action)
		{
			GetFirstIndex(action);
			IsKeyOrPageUp = false;
			UpdateSelectChanged();
		}

		/// <summary>
		/// None and Filter scroll to the end; for example, 120 entries with 20 rows give FirstIndex
		/// 100. Subscribe leaves the window as it is. The clamp in FirstIndex keeps every result in
		/// range.
		/// </summary>
		private void GetFirstIndex(KeyAction action)
		{
			if (RowCount > 0)
			{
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
				default:
					FirstIndex = GetBigDataListCount() - RowCount;
					break;
				case KeyAction.Subscribe:
					break;
				}
			}
		}

		public void done_subscribe_data(TradeHistoryReplyData pushdata, KeyAction action)
		{
			// Runs synchronously on the UI thread, and drops pushes for any security other than
			// the one shown.
			base.Dispatcher.Invoke(delegate
			{
				if (!Weldalio.Core.Security.IsNullOrBad(pushdata.Code) && !(pushdata.Code != _security))
				{
					int bigDataListCount = GetBigDataListCount();
					// Taken before the new records are added. With 50 entries and 20 rows, a start
					// of 30 follows the new trades, while a start of 10 keeps its place and shows
					// the tip. A list that fits in one window also follows.
					bool isAtEnd = FirstIndex == bigDataListCount - RowCount;
					foreach (TradeHistroyDataItem datItem in pushdata.data)
					{
						SaveaDataToDir(datItem, action);
					}
					if (RowCount != 0)
					{
						if (isAtEnd || (FirstIndex == 0 && bigDataListCount <= RowCount))
						{
							ShowPushData();
						}
						else
						{
							ShowTipMessage();
						}
					}
				}
			});
		}

		/// <summary>
		/// Turns one raw record into display text and appends it to AllBigDataList. The bids count
		/// is the difference of cumulative counts from the matching baseline.
		/// </summary>
		public void SaveaDataToDir(TradeHistroyDataItem i, KeyAction action)
		{
			lock (_sync)
			{
				try
				{
					DateTime date_time = i.date_time;
					NewTradeHistoryTransactionList newTradeHistoryTransactionList = new NewTradeHistoryTransactionList();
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
					// A volume of double.MinValue skips the record entirely.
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
					newTradeHistoryTransactionList.m_bidscount = string.Empty;
					// A field that the push did not update reuses PreBidCount, giving a bids count
					// of 0.
					if (cumulative_count.IsPushNoUpdate())
					{
						cumulative_count = PreBidCount;
					}
					if (!double.IsNaN(cumulative_count))
					{
						int total_count = Convert.ToInt32(cumulative_count);
						// Older-record batches advance PreBidCountUp and first_xsd, leaving the
						// forward baselines unchanged.
						if (action.Equals(KeyAction.PageUp) || action.Equals(KeyAction.KeyUp))
						{
							int up_count_diff = total_count - PreBidCountUp;
							PreBidCountUp = total_count;
							if (volume_class == 16 || volume_class == 17 || volume_class == 21)
							{
								i.values.TryGetValue(QuoteFields.QZXCCBHL, out value3);
								int up_running_count = value3.ValueAsInt32();
								up_count_diff = up_running_count - first_xsd;
								first_xsd = up_running_count;
							}
							newTradeHistoryTransactionList.m_bidscount = Math.Abs(up_count_diff).ToString();
							newTradeHistoryTransactionList.BidCount = total_count;
						}
						else
						{
							int count_diff = total_count - PreBidCount;
							if (volume_class == 16 || volume_class == 17 || volume_class == 21)
							{
								i.values.TryGetValue(QuoteFields.QZXCCBHL, out value3);
								int running_count = value3.ValueAsInt32();
								count_diff = running_count - last_xsd;
								last_xsd = running_count;
							}
							PreBidCount = total_count;
							newTradeHistoryTransactionList.m_bidscount = Math.Abs(count_diff).ToString();
							newTradeHistoryTransactionList.BidCount = total_count;
						}
					}
					if (date_time.ToString().Length >= 0)
					{
						ConvertTimeArg timeConvertArg = Helpers.GetTimeConvertArg(Security, _showExchangeTime, _security);
						// The result is a count of hours for AddHours. With TimeZoneConvert
						// -28800, TimeZone 0 and no daylight flags, it is 8, so 01:30 is shown as
						// 09:30.
						int second = -timeConvertArg.TimeZoneConvert / 3600 + (timeConvertArg.IsDayLightConvert ? 1 : 0) - (-timeConvertArg.TimeZone / 3600 + (timeConvertArg.IsDayLight ? 1 : 0));
						string time_text = date_time.AddHours(second).ToString("HH:mm");
						newTradeHistoryTransactionList.m_time = time_text;
						// Records dated 1970 get an empty time, which marks them as blank rows.
						if (date_time.Year == 1970)
						{
							newTradeHistoryTransactionList.m_time = "";
						}
					}
					newTradeHistoryTransactionList.bids = volume_class.ToString();
					int volume_count = 0;
					if (volume_text != "")
					{
						volume_count = ((!(volume_value == double.MinValue)) ? ((int)volume_value) : 0);
					}
					// A zero-volume record is dropped when TRADE_COUNT is shielded.
					if (volume_count <= 0 && ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.TRADE_COUNT))
					{
						return;
					}
					newTradeHistoryTransactionList.Count = volume_count;
					string count_text = string.Empty;
					// The listed Hong Kong and US markets show plain numbers below 10000 and whole
					// thousands with K above; 25300 gives "25K". Futures and spot show the plain
					// number, and the rest go through get_volume with the shares per unit.
					count_text = ((_security.Market == Markets.HongkongStock || _security.Market == Markets.UsaNyse || _security.Market == Markets.UsaAmes || _security.Market == Markets.UsaNasdaqQ || _security.Market == Markets.UsaNasdaqS || _security.Market == Markets.HongkongStockG || _security.Market == Markets.USKM || _security.Market == Markets.USKG || _security.Market == Markets.UZKM || _security.Market == Markets.USKT || _security.Market == Markets.UZKT) ? ((volume_count < 10000) ? volume_count.ToString() : (volume_count / 1000).ToString() + "K") : ((!Security.Market.IsFutureOrSpot()) ? FieldTextConverter.get_volume(volume_count, Security.Market.Info.ShareCountPerUnit) : volume_count.ToString()));
					// Integer division by the shares per unit; for example, 2500 shares at 100 per
					// unit give 25.
					newTradeHistoryTransactionList.Volume = volume_count / (int)Security.Market.Info.ShareCountPerUnit;
					newTradeHistoryTransactionList.m_count = count_text;
					if (price_text.Length == 0)
					{
						newTradeHistoryTransactionList.m_count = string.Empty;
						newTradeHistoryTransactionList.m_count2 = string.Empty;
					}
					newTradeHistoryTransactionList.m_price = price_text;
					// The amount is volume times price. For example, 1000 at 12.5 is 12500 and is
					// formatted as a number, while 300 at 12.5 is 3750 and shows the localized
					// short text.
					double amount = (double)volume_count * Weldalio.Core.Extension.FieldValueExtension.ValueAsDouble(price_text);
					newTradeHistoryTransactionList.m_count2 = ((amount >= 10000.0) ? FieldTextConverter.Convert(FieldDataType.Decimal, amount, null) : Theme.Languages.GetCurrentLanguageText("<1万", false));
					AllBigDataList.Add(new KeyValuePair<DateTime, NewTradeHistoryTransactionList>(date_time, newTradeHistoryTransactionList));
				}
				catch (Exception ex)
				{
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
					{
						WidgetName = "TradingHistoryWidget",
						Business = "SaveaDataToDir"
					}, ex);
				}
			}
		}

		private void ShowPushData()
		{
			FirstIndex = GetBigDataListCount() - RowCount;
			UpdateSelectChanged();
		}

		/// <summary>
		/// Slides the tip up from below its own height. It starts only when the tip is hidden, so
		/// repeated pushes do not restart the animation.
		/// </summary>
		private void ShowTipMessage()
		{
			if (Tipborder.Visibility != Visibility.Visible)
			{
				Tipborder.Visibility = Visibility.Visible;
				TranslateTransform translateTransform = new TranslateTransform();
				DoubleAnimation doubleAnimation = AnimationCacheHelper.GetDoubleAnimation(Tipborder.ActualHeight, 0.0, 1000.0, showEasineFunction: true);
				Tipborder.RenderTransform = translateTransform;
				translateTransform.Y = Tipborder.ActualHeight;
				translateTransform.BeginAnimation(TranslateTransform.YProperty, doubleAnimation);
			}
		}

		/// <summary>
		/// Copies RowCount entries starting at CacheIndex into the table rows. A row whose index i
		/// is at or beyond the list count gets a blank record. The tip is hidden once the window
		/// reaches the end, and Plot redraws the grid.
		/// </summary>
		private void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, NewTradeHistoryTransactionList>> DataList)
		{
			if (_data_table.Rows.Count > 0)
			{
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
						insert_to_dr(new NewTradeHistoryTransactionList(), dataRow);
					}
				}
				if (FirstIndex == GetBigDataListCount() - RowCount)
				{
					Tipborder.Visibility = Visibility.Collapsed;
				}
				_data_grid.Plot();
			}
		}

		public override void StartDataFeed()
		{
			// With no rows nothing is requested; OnSizeChanged requests once rows exist. In cache
			// mode, clearing the day makes the next CurTime assignment load afresh.
			if (RowCount != 0)
			{
				if (IsDataFromSuperTradeCache)
				{
					ClearBigList();
					_CurTime = default(DateTime);
				}
				RequestAllStart();
			}
		}

		/// <summary>
		/// Also runs at the start of every RequestAllStart. It releases the cache subscription and
		/// the live pushes and resets the counters.
		/// </summary>
		public override void StopDataFeed()
		{
			if (SubScribeId > 0)
			{
				SuperTradeCache.instance.CancelSubscribe(SubScribeId);
				SubScribeId = -1;
			}
			ClearBigList();
			HistoryPushJobs?.Stop();
			HistoryPushJobs.Clear();
			Tipborder.Visibility = Visibility.Collapsed;
			RequestCount = 0;
			OldSelectIndex = 0;
		}

		/// <summary>
		/// Blanks every visible row while keeping the table size.
		/// </summary>
		private void ClearAllRowData()
		{
			foreach (DataRow row in _data_table.Rows)
			{
				insert_to_dr(new NewTradeHistoryTransactionList(), row);
			}
		}

		public override void MarketChanged(string market)
		{
			// Reloads only when market has two characters and they occur at the second character
			// of the current market's text.
			if (market.Length == 2 && !Weldalio.Core.Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
			{
				ClearAllRowData();
				RequestAllStart();
			}
		}

		public bool IsDataFromSuperTradeCache
		{
			get
			{
				return _IsDataFromSuperTradeCache;
			}
			set
			{
				_IsDataFromSuperTradeCache = value;
			}
		}

		/// <summary>
		/// A linear search for _CurTime. When there is no match it returns the list count, which
		/// then places the window at the end.
		/// </summary>
		private int GetBigDataListCurIndex(DateTime time)
		{
			lock (_sync)
			{
				int num = 0;
				foreach (KeyValuePair<DateTime, NewTradeHistoryTransactionList> bigData in BigDataList)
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
		/// Selects the entry at _CurTime. If it lies outside the window, the window starts there
		/// instead, subject to the clamp. For example, index 95 in 100 entries with 20 rows clamps
		/// the start to 80 and selects row 15.
		/// </summary>
		private void SelectedCurTime()
		{
			if (IsShowLastTrade)
			{
				SelectedLastCurTime();
				return;
			}
			int bigDataListCurIndex = GetBigDataListCurIndex(_CurTime);
			if (bigDataListCurIndex >= FirstIndex && bigDataListCurIndex < FirstIndex + _data_table.Rows.Count)
			{
				_data_grid.SelectedIndex = bigDataListCurIndex - FirstIndex;
			}
			else
			{
				FirstIndex = bigDataListCurIndex;
				if (bigDataListCurIndex - FirstIndex >= 0)
				{
					_data_grid.SelectedIndex = bigDataListCurIndex - FirstIndex;
				}
				else
				{
					_data_grid.SelectedIndex = 0;
				}
			}
			UpdateSelectChanged();
		}

		/// <summary>
		/// Places the entry at _CurTime in view. Within the first page, the window starts at 0 and
		/// selects it there; otherwise it becomes the bottom row. For example, index 30 with 20
		/// rows gives a start of 11 and selects row 19.
		/// </summary>
		private void SelectedLastCurTime()
		{
			int bigDataListCurIndex = GetBigDataListCurIndex(_CurTime);
			if (bigDataListCurIndex < _data_table.Rows.Count)
			{
				FirstIndex = 0;
				_data_grid.SelectedIndex = bigDataListCurIndex;
			}
			else
			{
				FirstIndex = bigDataListCurIndex - _data_table.Rows.Count + 1;
				_data_grid.SelectedIndex = _data_table.Rows.Count - 1;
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

		/// <summary>
		/// Clears the master list even in last-trade mode, where ClearBigList reaches only the
		/// filtered copy.
		/// </summary>
		private void ClearAllBigList()
		{
			lock (_sync)
			{
				AllBigDataList.Clear();
			}
		}

		public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
		{
		}

		/// <summary>
		/// A different calendar day reloads from the cache, while the same day only moves the
		/// selection. Days before 1970 are ignored.
		/// </summary>
		public DateTime CurTime
		{
			get
			{
				return _CurTime;
			}
			set
			{
				if (!(value.ToString("yyyyMMdd") == CurTime.ToString("yyyyMMdd")))
				{
					if (value.Year < 1970)
					{
						return;
					}
					ClearBigList();
					if (SubScribeId > 0)
					{
						SuperTradeCache.instance.CancelSubscribe(SubScribeId);
						SubScribeId = -1;
					}
					_CurTime = value;
					// The previous close for that day comes from the cache. A NaN result keeps the
					// current pre_close.
					double data = SuperTradeCache.instance.GetData(_security, value.ToString("yyyyMMdd"), QuoteFields.prev_close);
					if (!double.IsNaN(data))
					{
						pre_close = data;
					}
					CancelReplyUIOperation();
					List<Weldalio.Core.QuoteField> list_field = TradeFields;
					if (SecurityToBlock.instance.IsCYB_KCB(_security))
					{
						list_field = TradeFieldsKCB;
					}
					// The cache request runs on a background task. An empty date means the current
					// trade date of the security.
					Task.Factory.StartNew(delegate
					{
						string tradeDate = time_zone_market_info_service.instance.GetTradeDate(Security);
						string date = (_CurTime.ToString("yyyyMMdd") != tradeDate) ? _CurTime.ToString("yyyyMMdd") : "";
						SuperTradeCache.instance.RequestDetailTrade(_security, list_field, date, delegate(Weldalio.Core.Security code, string d, TradeHistoryReplyData dat)
						{
							// The master list is cleared inside the callback, so the old day stays
							// on screen until the new data arrives. A reply for a security that is
							// no longer shown is neither stored nor drawn.
							if (!code.Equals(Security)) return;
							ClearAllBigList();
							// Stored with the Filter action, so only a first record dated 1970 or
							// earlier is dropped, and the UI step then scrolls to the end.
							DoHistoryData(dat, KeyAction.Filter);
							Dispatcher.BeginInvoke(new Action(delegate
							{
								// The security may have changed again while the reply was stored.
								if (code.Equals(Security))
								{
									// The selection that follows comes from CurTime, so it is not
									// passed back to the sibling views.
									UnNotifyCurTime = true;
									DoReplyDataUI(KeyAction.None);
									SelectedCurTime();
									UnNotifyCurTime = false;
									CompleteReplyUIOperation();
								}
							}));
						});
					});
					if (!ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.TRADE_SUBSCRIBE))
					{
						DoDetailTradeSubScribe();
					}
				}
				else
				{
					// In full-list mode, a same-day time has nothing to select until data has
					// arrived.
					if (!IsShowLastTrade && GetBigDataListCount() <= 0)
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

		/// <summary>
		/// Subscribes to cache updates for the security. Records are stored only when they belong
		/// to the shown security and to the same day as CurTime. They are not drawn here, and
		/// appear at the next redraw through FirstIndex.
		/// </summary>
		private void DoDetailTradeSubScribe()
		{
			List<Weldalio.Core.QuoteField> list_field = TradeFields;
			if (SecurityToBlock.instance.IsCYB_KCB(_security))
			{
				list_field = TradeFieldsKCB;
			}
			SubScribeId = SuperTradeCache.instance.SubScribeDetailTrade(_security, list_field, delegate(Weldalio.Core.Security code, TradeHistoryReplyData data)
			{
				if (code.Equals(Security))
				{
					TradeHistoryReplyData tradeHistoryReplyData = data;
					if (tradeHistoryReplyData.data.Count > 0 && tradeHistoryReplyData.data[0].date_time.ToString("yyyyMMdd") == CurTime.ToString("yyyyMMdd"))
					{
						UnNotifyCurTime = true;
						foreach (TradeHistroyDataItem datItem in tradeHistoryReplyData.data)
						{
							SaveaDataToDir(datItem, KeyAction.Subscribe);
						}
						UnNotifyCurTime = false;
					}
				}
			});
		}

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

		public Widget FriendWidget
		{
			get
			{
				return _FriendWidget;
			}
			set
			{
				_FriendWidget = value;
			}
		}

		/// <summary>
		/// The value is stored even before the header exists. CreateDefaultLayout applies it when
		/// it creates the header.
		/// </summary>
		public Visibility HeaderVisibility
		{
			get
			{
				return _headerVisibility;
			}
			set
			{
				_headerVisibility = value;
				if (module != null)
				{
					module.Visibility = _headerVisibility;
				}
			}
		}

		/// <summary>
		/// Switches BigDataList to the filtered view that ends at CurTime, and SelectedCurTime to
		/// bottom-aligned selection.
		/// </summary>
		public bool IsShowLastTrade
		{
			get;
			set;
		}

		public IEnumerable<ShieldFunctionType> ShieldFunctions
		{
			get;
			set;
		}

	}
}
