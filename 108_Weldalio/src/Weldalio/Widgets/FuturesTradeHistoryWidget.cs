/*
 * Shows a scrolling, paged list of recent trades for one futures or options security. Rows come
 * from a server history request, followed by live pushes, and an "older" request when the user
 * scrolls above the first cached trade. All trades are kept in the time-sorted BigDataList,
 * guarded by _sync. The visible window starts at FirstIndex, and each change to it re-renders the
 * fixed-size DataTable behind the DataGrid. The combo box picks one of three modes through
 * _currentIndex: all trades (0), big trades filtered by a threshold (1), or TAS detail (2).
 * Changing the mode, the security or the threshold stops the feed, clears the cache and requests
 * everything again.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Border = System.Windows.Controls.Border;
using Color = System.Windows.Media.Color;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DockPanel = System.Windows.Controls.DockPanel;
using Grid = System.Windows.Controls.Grid;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Label = System.Windows.Controls.Label;
using Point = System.Windows.Point;
using RowDefinition = System.Windows.Controls.RowDefinition;
using Style = System.Windows.Style;
using System.Windows.Media.Animation;
using System.Windows.Media;
using FuturesDetailFilter = Weldalio.Common.FuturesDetailFilter;
using BigTransactionGeneralConverter = Weldalio.Widgets.FuturePro.BigTransactionGeneralConverter;
using Weldalio.DataModel.Business;
using Weldalio.Core.Extension;
using Weldalio.Table;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
	/// <summary>
	/// Widget that also accepts a security and big-trade settings from its host; its Security
	/// setter drives all data loading.
	/// </summary>
	public class FuturesTradeHistoryWidget : Widget, ISecuritySettable, IBigTransactionSettable
	{
		/// <summary>
		/// Overlay text shown when pushed trades arrive while the user is scrolled away from the
		/// newest rows; clicking the border jumps to the bottom.
		/// </summary>
		TextBlock TipBlock = new TextBlock
		{
			Padding = new Thickness(5, 2, 5, 2),
			Text = "有新的成交信息，点击查看"
		};
		/// <summary>
		/// Column names double as DataTable column names and DataGrid binding paths, so they must
		/// match the entries in _column_configs.
		/// </summary>
		const string DEAL_TIME = "时间";
		const string PRICE = "成交";
		/// <summary>
		/// Not const, but holds the same text as the third _column_configs entry, which
		/// AutoGeneratingColumn relies on to find its width.
		/// </summary>
		string COUNT = "现手";
		const string RISE = "增仓";
		const string PROPERTY = "开平";
		const string SUMCOUNT = "今日总手";
		readonly DataGrid _data_grid = new DataGrid();
		/// <summary>
		/// Reference price for colouring the price cell: prev_close, or pre_settlement for futures,
		/// spot and options when it is not NaN.
		/// </summary>
		double pre_close;
		readonly DataTable _data_table = new DataTable();
		/// <summary>
		/// Target pixel height per row; ResizeCloumnHeight divides the free height by it to get
		/// RowCount.
		/// </summary>
		const double row_height = 25;
		/// <summary>
		/// Live subscriptions; at most one job is added per history request, and StopDataFeed stops
		/// and clears them.
		/// </summary>
		List<DataPushJob> HistoryPushJobs = new List<DataPushJob>();
		/// <summary>
		/// Index into BigDataList of the trade shown in the top grid row. The setter clamps the
		/// value to the range 0 to Count - RowCount and redraws at once. For example, with 30
		/// cached trades and 11 rows, setting 25 gives 19 and setting -3 gives 0. If fewer trades
		/// than rows are cached, Min goes negative and Max brings it back to 0.
		/// </summary>
		private int FirstIndex { 
			get {
				return _FirstIndex; 
			}
			set {
				lock (_sync)
				{
					_FirstIndex = Math.Max(0, Math.Min(value, BigDataList.Count - RowCount));
					ShowDataToView(_FirstIndex, BigDataList);
				}
			}
		}
		int _FirstIndex;
		/// <summary>
		/// Every cached trade, keyed by its exchange timestamp; HandleHistoryData re-sorts it by
		/// key after each batch so older pages slot in ahead.
		/// </summary>
		List<KeyValuePair<DateTime, row_item_data>> BigDataList = new List<KeyValuePair<DateTime, row_item_data>>();
		/// <summary>
		/// Per-security result of GetYestertodayAverageTransactionCount, so switching back to a
		/// security skips the candle request.
		/// </summary>
		private Dictionary<Security, double> _previousTransactionVolumeCache = new Dictionary<Security, double>();
		/// <summary>
		/// RowCount from the previous resize; SizeChanged compares the two to tell whether the grid
		/// grew.
		/// </summary>
		int PreRowCount = 0;
		int RowCount = 0;
		/// <summary>
		/// Number of rows asked for in the last history request; HandleHistoryData compares it with
		/// the reply size when trimming an older page.
		/// </summary>
		int RequestCount = 0;
		/// <summary>
		/// Set while an older-page request is in flight so further Up/PageUp presses do not start a
		/// second one; HandleHistoryData clears it.
		/// </summary>
		bool IsKeyOrPageUp = false;
		/// <summary>
		/// Realtime fields for the reference price; RequestAllStart adds or removes pre_settlement
		/// depending on the market.
		/// </summary>
		List<QuoteField> _fields = new List<QuoteField>() { QuoteFields.prev_close };
		bool _showExchangeTime = false;
		Border Tipborder = new Border { CornerRadius = new CornerRadius(3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };
		/// <summary>
		/// Column order and base widths; HandleColumnVisiblility indexes Columns[0..5] in this same
		/// order, and the last column is hidden by default.
		/// </summary>
		readonly column_config[] _column_configs = new[]
		{
			new column_config{name=DEAL_TIME,width=61},
			new column_config{name=PRICE,width=55},
			new column_config{name="现手",width=50},
			new column_config{name=RISE,width=45},
			new column_config{name=PROPERTY,width=40},
			new column_config{name=SUMCOUNT,width = 0}
		};
		/// <summary>
		/// Fields for normal and big-trade history; SaveTransactionDataToDir reads them back by
		/// name.
		/// </summary>
		readonly QuoteField[] TradeFields = new[]
		{
			QuoteFields.date_time,
			QuoteFields.latest,
			QuoteFields.volclass,
			QuoteFields.latest_transaction_volume,
			QuoteFields.position_increase,
			QuoteFields.transaction_count
		};
		/// <summary>
		/// Fields for TAS history; SaveTransactionDataToDir stores QZXCJL and QZXCCBHL, and only
		/// the time, volclass and those two reach the grid in mode 2.
		/// </summary>
		readonly QuoteField[] TASTradeFields = new[]
		{
			QuoteFields.date_time,
			QuoteFields.volclass,
			QuoteFields.QZXCJL,
			QuoteFields.QZXCCBHL
		};
		/// <summary>
		/// Shared threshold settings; mode 1 drops trades whose volume is below its threshold
		/// value.
		/// </summary>
		BigTransactionThresholdSetting _bigTransactionThresholdSetting = BigTransactionThresholdSetting.SingletonThresholdSetting;


		/// <summary>
		/// Starts as BadSecurity so RequestAllStart returns early until a real security is set.
		/// </summary>
		Security _security = Security.BadSecurity;

		/// <summary>
		/// Set by IsSecurityTas; mode 2 only uses the TAS requests when this is true.
		/// </summary>
		bool isTAS = false;
		private int PushCount = 0;
		private string temp = AppDomain.CurrentDomain.BaseDirectory;

		FuturesDetailFilter _filterBigTransaction;

		int _currentIndex = 0;
		[Obsolete("暂时不需要这个设置，先废弃")]
		public int CurrentIndex { get { return _currentIndex; } set { _currentIndex = value; if (_menuCombox != null) { _menuCombox.SelectedIndex = _currentIndex; } } }


		ComboBox _menuCombox = new ComboBox();
		Button _filterButton;

		/// <summary>
		/// Builds the layout before InitDataGrid, so the combo box and filter button exist before
		/// any setter or handler touches them.
		/// </summary>
		public FuturesTradeHistoryWidget(Sdk.ModuleModel.ViewableModule parentModule) : base(parentModule)
		{
			Child = CreateDefaultLayout();

			InitDataGrid();


			this.SizeChanged += FuturesTradeHistoryWidget_SizeChanged;
			this.Loaded += FuturesTradeHistoryWidget_Loaded;
			// The subscription is dropped on Unloaded and restored on Loaded, so the singleton
			// setting does not call into a widget that is off screen.
			_bigTransactionThresholdSetting.ThresholdValueChanged += BigTransactionThresholdSetting_ThresholdValueChanged;
			this.Unloaded += (s, e) => _bigTransactionThresholdSetting.ThresholdValueChanged -= BigTransactionThresholdSetting_ThresholdValueChanged;
            Tipborder.SetBackgroundKey(BrushKeys.T2);
			TipBlock.SetForegroundKey(BrushKeys.C2);
			Tipborder.Child = TipBlock;
			// Clicking the tip jumps to the newest page; the FirstIndex setter then hides the tip
			// because the view is at the bottom.
			Tipborder.PreviewMouseDown += (sender, e) => { lock (_sync) { FirstIndex = BigDataList.Count - RowCount; } };
        }

        /// <summary>
        /// A new threshold changes which trades pass the filter at save time, so the cache is
        /// rebuilt only when the big-trade mode is showing.
        /// </summary>
        private void BigTransactionThresholdSetting_ThresholdValueChanged()
		{
			if (IsVisible && _menuCombox != null && _menuCombox.SelectedIndex == 1)
			{
				RequestAllStart();
			}
		}
		private void HandleColorChanged(object sender, EventArgs e)
		{
			_bigTransactionThresholdSetting.SetCurrentWindowNull();
			_bigTransactionThresholdSetting.GetThresholdSetWindow();
		}

		/// <summary>
		/// Removes before adding so repeated Loaded events leave exactly one handler.
		/// </summary>
		private void FuturesTradeHistoryWidget_Loaded(object sender, RoutedEventArgs e)
		{
			_bigTransactionThresholdSetting.ThresholdValueChanged -= BigTransactionThresholdSetting_ThresholdValueChanged;
			_bigTransactionThresholdSetting.ThresholdValueChanged += BigTransactionThresholdSetting_ThresholdValueChanged;
			HandleColumnVisiblility();
		}

		/// <summary>
		/// Recomputes RowCount from the new height, resizes the table to match, and then either
		/// refetches or re-anchors to the newest rows.
		/// </summary>
		void FuturesTradeHistoryWidget_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (ActualHeight == 0 || ActualWidth == 0)
			{
				return;
			}

			ResizeCloumnHeight();
			InitDataTable();

			// When the grid grew and the cache cannot fill it, fetch again with the larger
			// RowCount; otherwise only move the window to the bottom.
			if (RowCount > PreRowCount && GetBigDataListCount() < RowCount)
			{
				RequestAllStart();
			}
			else
			{
				FirstIndex = (GetBigDataListCount() - RowCount);
			}
			PreRowCount = RowCount;
		}

		/// <summary>
		/// Finds the average trade size per transaction for the previous session and passes it to
		/// the threshold setting.
		/// </summary>
		async private void GetYestertodayAverageTransactionCount()
		{
			try
			{
				// Captures the security so a reply that arrives after the user has switched can
				// still be cached but not applied.
				var requestSecurity = _security;
				double yestertodayAverageTransactionCount = 0;
				if (_previousTransactionVolumeCache.ContainsKey(requestSecurity))
				{
					yestertodayAverageTransactionCount = _previousTransactionVolumeCache[requestSecurity];
					_bigTransactionThresholdSetting.SetYestertodayAverageTransactionCount(yestertodayAverageTransactionCount);
					_bigTransactionThresholdSetting.LoadUserSelectedConfig();
				}
				else
				{
					// Asks for one day candle; the code expects two rows back and reads the
					// second.
					var dataResponseV2 = NewProtocol.DataCenter.RequestCandleV2(requestSecurity, Periods.day, 1, "0", new List<QuoteField> { QuoteFields.transaction_count, QuoteFields.transaction_volume }, new RightArgs { Status = RightStatus.None });
					var replyData = new CandleReplyDataV2(await dataResponseV2, Periods.day);
					// If the reply does not have exactly two rows, the average stays 0 and 0 is
					// cached.
					if (replyData.data.Count == 2)
					{
						var count = replyData.data[1][QuoteFields.transaction_count].ValueAsInt32();
						var volume = replyData.data[1][QuoteFields.transaction_volume].ValueAsInt32();

						// A count of zero or less falls back to 5, which also avoids dividing by
						// zero.
						if (count <= 0)
						{
							yestertodayAverageTransactionCount = 5;
						}
						else
						{
							// Both values are ints, so this is integer division: volume 1000 and
							// count 300 give 3.
							yestertodayAverageTransactionCount = volume / count;
						}
						
					}
					
					// Remove then Add replaces any existing entry without throwing on a duplicate
					// key.
					_previousTransactionVolumeCache.Remove(requestSecurity);
					_previousTransactionVolumeCache.Add(requestSecurity, yestertodayAverageTransactionCount);
					if (requestSecurity != _security)
					{
						return;
					}

					_bigTransactionThresholdSetting.SetYestertodayAverageTransactionCount(yestertodayAverageTransactionCount);
					_bigTransactionThresholdSetting.LoadUserSelectedConfig();
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex.ToString(), true);
			}
		}


		/// <summary>
		/// Makes the DataTable hold exactly RowCount rows. Added rows get blank cell objects so the
		/// converters never see a DBNull. The columns must already exist, which InitDataGrid
		/// ensures.
		/// </summary>
		void InitDataTable()
		{
			while (_data_table.Rows.Count < RowCount)
			{
				_data_table.Rows.Add();
				DataRow dr = _data_table.Rows[_data_table.Rows.Count - 1];
				dr[DEAL_TIME] = new TradeHistoryRowValue("", "", null, ThickNessHelper.zero, null);
				dr[PRICE] = new TradeHistoryItemDataValue("", null);
				dr[COUNT] = new TradeHistoryItemDataValue("", null);
				dr[RISE] = new TradeHistoryItemDataValue("", null);
				dr[PROPERTY] = new TradeHistoryItemDataValue("", null);

				dr[SUMCOUNT] = new TradeHistoryItemDataValue("", null);
			}
			while (_data_table.Rows.Count > RowCount)
			{
				_data_table.Rows.RemoveAt(_data_table.Rows.Count - 1);
			}
		}
		/// <summary>
		/// Sets up a read-only, single-select grid with no scroll bars. Scrolling goes only through
		/// the key and wheel handlers, which move FirstIndex. Columns are generated automatically
		/// from the DataTable columns added at the end.
		/// </summary>
		public void InitDataGrid()
		{
			_data_grid.IsReadOnly = true;
			_data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
			_data_grid.AutoGenerateColumns = true;
			_data_grid.SelectionMode = DataGridSelectionMode.Single;
			_data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
			_data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
			_data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			_data_grid.CanUserSortColumns = false;
			_data_grid.MouseDoubleClick += (sender, e) =>
			{
				// Double-clicking any row opens the full trade detail page.
				ModuleHost.Product.MainWidget.GotoPage(PageNames.TradeDetailPage, null);
			};


			// Runs once per DataTable column. It takes the width from _column_configs, gives the
			// time column a template column, and gives the other columns a text column with a
			// converter-bound foreground.
			_data_grid.AutoGeneratingColumn += (sender, e) =>
			{
				column_config config = _column_configs.FirstOrDefault(item => item.name == e.PropertyName);
				DataGridTextColumn text_column = new DataGridTextColumn();

				Style CellStyle = Theme.MakeCellStyleCopy();
				Style TextBlockStyle = new Style(typeof(TextBlock));
				TextBlockStyle.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Center));

				Binding binding = new Binding(e.PropertyName);
				text_column.Binding = binding;

				TextBlock text = new TextBlock() { Text = e.PropertyName };
				DataGridColumnHeader header = new DataGridColumnHeader();
				header.SetValue(Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center);
				header.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 1));
				header.Content = text;
				text_column.Header = header;

				if (e.PropertyName == DEAL_TIME)
				{
					BindTemplateColumnWithTime(e, config.width);
					return;
				}
				else if (e.PropertyName == COUNT)
				{
					TextBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
					// The volume header text follows the combo box: the converter maps
					// SelectedIndex 0, 1 and 2 to the header texts in the parameter.
					Binding bg = new Binding() { Source = _menuCombox, Path = new PropertyPath(ComboBox.SelectedIndexProperty), Converter = new BigTransactionGeneralConverter(), ConverterParameter = "0:现手|1:大单|2:现手" };
					text.SetBinding(TextBlock.TextProperty, bg);
				}
				else
				{
					TextBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
				}

				TextBlockStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
				Binding foregroundBinding = new Binding(e.PropertyName);
				var converter = new transaction_color_convert
				{
					type_id = 0
				};
				foregroundBinding.Converter = converter;

				if (e.PropertyName != DEAL_TIME)
				{
					CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, foregroundBinding));
				}

				text_column.Width = (double)config.width;
				text_column.CellStyle = CellStyle;
				text_column.ElementStyle = TextBlockStyle;
				e.Column = text_column;
			};

			// Clearing the selection on focus loss means the next wheel event starts again from
			// row 0.
			_data_grid.LostFocus += (sender, e) =>
			{
				if (_data_grid.Items.Count > 0 && _data_grid.SelectedIndex >= 0)
				{
					_data_grid.SelectedIndex = -1;
				}
			};

			_data_grid.PreviewKeyDown += GridKeyDown;
			_data_grid.PreviewMouseWheel += OnMouseWheel;


			// Column order here sets the order of the generated grid columns. The time column
			// holds TradeHistoryRowValue and the others hold TradeHistoryItemDataValue.
			foreach (column_config item in _column_configs)
			{
				if (item.name.Equals(DEAL_TIME))
				{
					_data_table.Columns.Add(new DataColumn { ColumnName = item.name, DataType = typeof(TradeHistoryRowValue), });

				}
				else
				{
					_data_table.Columns.Add(new DataColumn { ColumnName = item.name, DataType = typeof(TradeHistoryItemDataValue), });
				}
			}
			_data_grid.ItemsSource = _data_table.DefaultView;
		}



		/// <summary>
		/// Left and Right are swallowed. PageUp and PageDown move by a full page, using the item
		/// count as the page size. Up and Down move by one row.
		/// </summary>
		private void GridKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Left || e.Key == Key.Right)
			{
				e.Handled = true;
			}

			if (e.Key == Key.PageUp)
			{
				if (!IsKeyOrPageUp)
				{
					DoKeyUp(_data_grid.Items.Count);
				}
				e.Handled = true;
			}
			else if (e.Key == Key.PageDown)
			{
				DoKeyDown(_data_grid.Items.Count);
				e.Handled = true;

			}
			else if (e.Key == Key.Up)
			{
				if (!IsKeyOrPageUp)
				{
					DoKeyUp(1);
				}

			}
			else if (e.Key == Key.Down)
			{
				DoKeyDown(1);
			}
		}

		/// <summary>
		/// The wheel always moves one row. If nothing is selected it selects row 0 and focuses the
		/// grid first, so DoKeyUp and DoKeyDown have a selection to move.
		/// </summary>
		void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var key = e.Delta < 0 ? Key.Down : Key.Up;

			var count = 1;
			if (_data_grid.SelectedIndex < 0)
			{
				_data_grid.SelectedIndex = 0;
				_data_grid.Focus();
			}
			// Only has an effect when RowCount is 1 or less; with RowCount 1 the step becomes 0.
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
		}

		/// <summary>
		/// Moves the selection up within the page when possible. At the top of the cache it fetches
		/// an older page from the server; otherwise it scrolls the window up by count, keeping row
		/// 0 selected.
		/// </summary>
		async void DoKeyUp(int count)
		{
			// Example: selection at row 5 with count 1 selects row 4; with count 11 and only 5
			// rows above, it falls through to scrolling.
			if (_data_grid.SelectedIndex > count - 1)
			{
				int index = _data_grid.SelectedIndex - count;
				if (index < 0 || index > _data_grid.Items.Count - 1)
				{
					return;
				}
				_data_grid.SelectedIndex = index;
				return;
			}

			if (_data_grid.SelectedIndex == 0 && FirstIndex == 0)
			{
				// An empty time in the last row means the page is not full, so no older data is
				// asked for.
				if (_data_table.Rows[RowCount - 1][DEAL_TIME].ToString() == "")
				{
					return;
				}


				if (GetBigDataListCount() <= 0)
				{
					return;
				}
				IsKeyOrPageUp = true;
				DateTime date;
				lock (_sync)
				{
					// The timestamp of the oldest cached trade anchors the older-page request.
					date = BigDataList[FirstIndex].Key;
				}

				DataResponseV2 rsp_v2;
				if (_currentIndex == 2 && isTAS)
				{
					// Asks for two more than the visible rows; HandleHistoryData trims the reply
					// before saving it.
					rsp_v2 = await NewProtocol.DataCenter.RequestTASTradeHistoryV2(_security, date, _data_grid.Items.Count + 2, TASTradeFields);
				}
				else 
				{
					rsp_v2 = await NewProtocol.DataCenter.RequestTradeHistoryV2(_security, date, _data_grid.Items.Count + 2, TradeFields); 
				}			
				var reply = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));

				if (!reply.Code.Equals(_security))
				{
					return;
				}
				RequestCount = _data_grid.Items.Count + 2;
				HandleHistoryData(reply, KeyAction.KeyUp);
			}
			else
			{
				_data_grid.SelectedIndex = 0;
				FirstIndex -= count;
			}
		}

		/// <summary>
		/// Moves the selection down within the page, or past the last row shifts FirstIndex by
		/// count. The setter stops it at the newest page.
		/// </summary>
		void DoKeyDown(int count)
		{
			if (_data_grid.SelectedIndex + count < RowCount)
			{
				int index = _data_grid.SelectedIndex + count;
				if (index < 0 || index > _data_grid.Items.Count - 1)
				{
					return;
				}
				_data_grid.SelectedIndex = index;
				return;
			}

			FirstIndex += count;
		}


		/// <summary>
		/// Setting a new security resets threshold data, shows the filter button only for China
		/// futures and options, and then starts the async TAS check. That check reloads the data
		/// itself when the widget is visible.
		/// </summary>
		public Security Security
		{
			get
			{
				return _security;
			}
			set
			{
				if (value == _security)
				{
					return;
				}
				_security = value;
				_bigTransactionThresholdSetting.SetSecurity(value);
				GetYestertodayAverageTransactionCount();

				if (value.Market.IsChinaFutures() || value.Market.IsOption())
				{
					_filterButton.Visibility = Visibility.Visible;
				}
				else
				{
					_filterButton.Visibility = Visibility.Collapsed;
				}

				IsSecurityTas();
			}
		}

		/// <summary>
		/// Marks the security as TAS when its TASCode text contains "TAS" in any letter case. It
		/// then updates the combo box, and if the widget is visible relayouts the columns and
		/// reloads.
		/// </summary>
		async private void IsSecurityTas()
		{
			isTAS = false;
			var tasListFields = new List<QuoteField>
			{
				QuoteFields.TASCode
			};
			var rsp = await NewProtocol.DataCenter.RequestRealtimeV2(Security, tasListFields);
			RealtimeReplyData tasDataRsp = new RealtimeReplyData(rsp, tasListFields);
			// Clears the response after RealtimeReplyData has read it.
			DataResponseV2Extension.Reset(rsp);
			if (tasDataRsp.data.ContainsKey(_security))
			{
				var dict = tasDataRsp.data[_security];
				if (dict[QuoteFields.TASCode] != null && dict[QuoteFields.TASCode].ToString().ToUpper().Contains("TAS"))
				{
					isTAS = true;
				}
			}

			SetTASStatus();
			if (IsVisible)
			{
				HandleColumnVisiblility();
				SecurityChanged();
			}
		}

		/// <summary>
		/// The third combo item exists only for TAS securities. If it is removed while selected,
		/// the selection first falls back to mode 0.
		/// </summary>
		private void SetTASStatus()
		{
			if (isTAS)
			{
				if (!_menuCombox.Items.Contains("TAS明细"))
					_menuCombox.Items.Add("TAS明细");
			}
			else
			{
				if (_currentIndex == 2)
				{
					_menuCombox.SelectedIndex = 0;
				}
				_menuCombox.Items.Remove("TAS明细");
			}
		}



		/// <summary>
		/// Applies column widths and visibility for the current mode and market. It does nothing
		/// until all six columns have been generated. TAS mode shows time, volume and the sixth
		/// column. Foreign, special, Hong Kong and London ICE futures hide the position-change and
		/// open/close columns. Index options use adjusted widths. Every other case uses the base
		/// widths with the sixth column hidden.
		/// </summary>
		private void HandleColumnVisiblility()
		{
			if (_data_grid.Columns.Count > 5)
			{
				if (_currentIndex == 2 && isTAS)
				{
					// Width and Visibility are both set; a 0 width alone would still leave the
					// column in the layout.
					_data_grid.Columns[0].Width = _column_configs[0].width + 30;
					_data_grid.Columns[1].Width = 0;
					_data_grid.Columns[2].Width = _column_configs[2].width + 25;
					_data_grid.Columns[3].Width = 0;
					_data_grid.Columns[4].Width = 0;
					_data_grid.Columns[5].Width = 85;

					_data_grid.Columns[1].Visibility = Visibility.Collapsed;
					_data_grid.Columns[2].Visibility = Visibility.Visible;
					_data_grid.Columns[3].Visibility = Visibility.Collapsed;
					_data_grid.Columns[4].Visibility = Visibility.Collapsed;
					_data_grid.Columns[5].Visibility = Visibility.Visible;
				}
				else if (_security.Market == Markets.ForeignFutures || _security.Market == Markets.SpecialFutures || _security.Market.IsHongKongFutures() || _security.Market == Markets.LondonIce)
				{
					_data_grid.Columns[0].Width = _column_configs[0].width + 30;
					_data_grid.Columns[1].Width = _column_configs[1].width + 25;
					_data_grid.Columns[2].Width = _column_configs[2].width + 35;
					_data_grid.Columns[3].Width = 0;
					_data_grid.Columns[4].Width = 0;
					_data_grid.Columns[5].Width = 0;

					_data_grid.Columns[1].Visibility = Visibility.Visible;
					_data_grid.Columns[2].Visibility = Visibility.Visible;
					_data_grid.Columns[3].Visibility = Visibility.Collapsed;
					_data_grid.Columns[4].Visibility = Visibility.Collapsed;
					_data_grid.Columns[5].Visibility = Visibility.Collapsed;
				}
				else if (_security.Market == Markets.IndexOption)
				{
					_data_grid.Columns[0].Width = _column_configs[0].width;
					_data_grid.Columns[1].Width = _column_configs[1].width + 8;
					_data_grid.Columns[2].Width = _column_configs[2].width - 3;
					_data_grid.Columns[3].Width = _column_configs[3].width - 4;
					_data_grid.Columns[4].Width = _column_configs[4].width - 1;
					_data_grid.Columns[5].Width = 0;

					_data_grid.Columns[1].Visibility = Visibility.Visible;
					_data_grid.Columns[2].Visibility = Visibility.Visible;
					_data_grid.Columns[3].Visibility = Visibility.Visible;
					_data_grid.Columns[4].Visibility = Visibility.Visible;
					_data_grid.Columns[5].Visibility = Visibility.Collapsed;
				}
				else
				{
					for (int i = 0; i < _data_grid.Columns.Count; i++)
					{
						_data_grid.Columns[i].Width = _column_configs[i].width;
					}
					_data_grid.Columns[1].Visibility = Visibility.Visible;
					_data_grid.Columns[2].Visibility = Visibility.Visible;
					_data_grid.Columns[3].Visibility = Visibility.Visible;
					_data_grid.Columns[4].Visibility = Visibility.Visible;
					_data_grid.Columns[5].Visibility = Visibility.Collapsed;
				}
			}
		}


		/// <summary>
		/// Clears the selection and the tip before reloading, so nothing from the old security is
		/// left on screen.
		/// </summary>
		private void SecurityChanged()
		{
			_data_grid.UnselectAll();
			Tipborder.Visibility = Visibility.Collapsed;
			RequestAllStart();
		}
		/// <summary>
		/// Full reload. It clears the cache, fetches the reference price and the trading-session
		/// info if it is not cached yet, and then requests the latest page. It returns early for a
		/// bad security or while RowCount is 0, which means before the first size change.
		/// </summary>
		public async void RequestAllStart()
		{
			StopDataFeed();
			if (Security.IsNullOrBad(Security) || RowCount <= 0)
			{
				return;
			}

			// Futures, spot and options use the previous settlement as their reference, so the
			// field is requested only for them and removed again for other markets.
			if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
			{
				if (!_fields.Contains(QuoteFields.pre_settlement))
				{
					_fields.Add(QuoteFields.pre_settlement);
				}
			}

			if (!(Security.Market.IsFutureOrSpot() || Security.Market.IsOption()))
			{
				if (_fields.Contains(QuoteFields.pre_settlement))
				{
					_fields.Remove(QuoteFields.pre_settlement);
				}
			}

			var _quote = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(Security, _fields));
			// If the realtime reply lacks the current security (for example after a switch during
			// the await), the history request is skipped.
			if (!_quote.data.ContainsKey(_security))
			{
				return;
			}


			if (_quote.data[_security].TryGetValue(QuoteFields.prev_close, out _))
			{
				pre_close = _quote.data[_security][QuoteFields.prev_close].ValueAsDouble();

				if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
				{
					if (_quote.data[_security].ContainsKey(QuoteFields.pre_settlement))
					{
						var settle = _quote.data[_security][QuoteFields.pre_settlement].ValueAsDouble();
						if (!double.IsNaN(settle))
						{
							pre_close = settle;
						}
					}
				}

			}
			var sesstion_security = _security;
			// Session info is requested only once per security; the time helpers later read it
			// from the shared service.
			if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sesstion_security)))
			{
				var _time_zone_market_info_str = (await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sesstion_security)).AsString();
				time_zone_market_info_service.instance.SaveData(sesstion_security, _time_zone_market_info_str);
			}

			request_transaction_history_data();

		}
		/// <summary>
		/// Requests the newest RowCount trades, offset 0. It drops the reply if the security
		/// changed during the await, replaces the cache, shows it at the bottom, and then
		/// subscribes to pushes only while the widget is visible.
		/// </summary>
		async void request_transaction_history_data()
		{
			RequestCount = RowCount;
#pragma warning disable CS4014
			var security = _security;
			DataResponseV2 rsp_v2;
			if (_currentIndex == 2 && isTAS)
			{
				rsp_v2 = await NewProtocol.DataCenter.RequestTASTradeHistoryV2(_security, 0, RowCount, TASTradeFields);
			}
			else
			{
				rsp_v2 = await NewProtocol.DataCenter.RequestTradeHistoryV2(_security, 0, RowCount, TradeFields);
			}
			var reply = new TradeHistoryReplyData(rsp_v2);

			if (security != _security)
			{
				return;
			}
			ClearBigList();
			HandleHistoryData(reply, KeyAction.None);
#pragma warning restore CS4014
			// Old subscriptions are stopped before a new one is added, so only one job pushes into
			// the cache.
			HistoryPushJobs?.Stop();
			HistoryPushJobs.Clear();
			if (IsVisible)
			{
				DataPushJob job = null;
				if (_currentIndex == 2 && isTAS)
				{
					job = NewProtocol.DataCenter.SubscribeTASTradeHistoryV2(security, TASTradeFields);
				}
				else
				{
					job = NewProtocol.DataCenter.SubscribeTradeHistoryV2(security, TradeFields);
				}
				job.Pushed += HistoryPushJobr_Pushed;
				HistoryPushJobs.Add(job);
			}

		}

		/// <summary>
		/// Each push carries new trades; they are appended through done_subscribe_data on the UI
		/// thread.
		/// </summary>
		void HistoryPushJobr_Pushed(Weldalio.Core.Protocols.DataPushJob pushjob, Weldalio.Core.Protocols.DataResponse data_response)
		{
			var reply = new TradeHistoryReplyData(data_response as DataResponseV2);
			done_subscribe_data(reply, KeyAction.Subscribe);
		}

		/// <summary>
		/// Saves a history batch into the cache and repositions the view. On an empty reply it only
		/// clears the in-flight flag, and on an initial load it moves to the top. For older pages
		/// it trims the reply before saving. The list is re-sorted because older trades are
		/// appended at the end.
		/// </summary>
		public void HandleHistoryData(TradeHistoryReplyData reply, KeyAction action)
		{
			if (reply == null || reply.data == null)
			{
				return;
			}

			int count = reply.data.Count;
			if (count == 0)
			{
				IsKeyOrPageUp = false;
				if (action == KeyAction.None)
				{
					FirstIndex = 0;
				}
				return;
			}

			if (action == KeyAction.KeyUp || action == KeyAction.PageUp)
			{
				// The first item is dropped only when the server filled the request, and the last
				// item is always dropped. For example, 13 requested and 13 returned leaves 11.
				if (count >= RequestCount)
				{
					reply.data.RemoveAt(0);
				}
				reply.data.RemoveAt(reply.data.Count - 1);
			}
			int icount = 0;
			foreach (var i in reply.data)
			{
				if (SaveTransactionDataToDir(i, action) == true)
				{
					icount++;
				}
			}
			lock (_sync)
			{
				BigDataList = BigDataList.OrderBy(c => c.Key).ToList();
			}

			// FirstIndex redraws the grid, so repositioning runs on the UI thread.
			Dispatcher.Invoke(new Action(() =>
			{
				GetFirstIndex(action, icount);
				IsKeyOrPageUp = false;
			}));
		}
        /// <summary>
        /// Ignores pushes for any security other than the current one. PushCount records how many
        /// pushed trades passed the filters, and ShowPushData uses it.
        /// </summary>
        public void done_subscribe_data(TradeHistoryReplyData pushdata, KeyAction action)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (!Security.IsNullOrBad(pushdata.Code) && pushdata.Code.Equals(_security))
                {
                    PushCount = 0;
                    foreach (var i in pushdata.data)
                    {
                        if (SaveTransactionDataToDir(i, action) == true)
                        {
                            PushCount++;
                        }
                    }
                    ShowPushData();
                }
            }));
        }
        /// <summary>
        /// Keeps the view at the bottom if it was at the bottom before the push. Otherwise it
        /// leaves the view alone and shows the tip. Example: 50 cached, 10 rows and 2 pushed give a
        /// bottom index of 40; a FirstIndex of 38 was the old bottom, so it follows to 40, while
        /// any other value shows the tip.
        /// </summary>
        void ShowPushData()
        {
            int BigListCount = GetBigDataListCount();
            int ShowDataFirstIndex = BigListCount - RowCount;
            if (ShowDataFirstIndex > PushCount)
            {

                if (FirstIndex != ShowDataFirstIndex - PushCount)
                {
                    ShowTipMessage();
                    return;
                }
            }
            FirstIndex = GetBigDataListCount() - RowCount;
        }

        /// <summary>
        /// Slides the tip up from below its own height into place; a tip that is already visible is
        /// not animated again.
        /// </summary>
        void ShowTipMessage()
        {
            if (Tipborder.Visibility == Visibility.Visible)
            {
                return;
            }
            Tipborder.Visibility = Visibility.Visible;
            TranslateTransform transform = new TranslateTransform();
            DoubleAnimation debt = AnimationCacheHelper.GetDoubleAnimation(Tipborder.ActualHeight, 0.0, 1000.0, true);

            Tipborder.RenderTransform = transform;
            transform.Y = Tipborder.ActualHeight;
            transform.BeginAnimation(TranslateTransform.YProperty, debt);
        }
        /// <summary>
        /// Repositions after a batch. KeyUp moves one row above the old top: the old top moved up
        /// by datacount after sorting, so with FirstIndex 0 and 12 saved the new index is 11.
        /// PageUp steps back one page. Subscribe leaves the view to ShowPushData. None jumps to the
        /// newest page.
        /// </summary>
        void GetFirstIndex(KeyAction action, int datacount)
        {
            if (RowCount <= 0)
            {
                return;
            }
            if (action == KeyAction.KeyUp)
            {
                FirstIndex = FirstIndex + datacount - 1;
            }
            else if (action == KeyAction.KeyDown)
            {
                FirstIndex += 1;
            }
            else if (action == KeyAction.PageUp)
            {
                FirstIndex -= RowCount;
            }
            else if (action == KeyAction.Subscribe)
            {
            }
            else
            {
                FirstIndex = GetBigDataListCount() - RowCount;
            }
        }
        /// <summary>
        /// Turns one server item into a cache entry under _sync and returns whether it was added.
        /// Any exception, including a missing field, counts as not added.
        /// </summary>
        public bool SaveTransactionDataToDir(TradeHistroyDataItem i, KeyAction action)
        {
            lock (_sync)
            {
                try
                {
                    DateTime pushdate = i.date_time;
                    FieldValue columns_col_date_time = FieldValue.bad_value;
                    FieldValue columns_col_latest = FieldValue.bad_value;
                    FieldValue columns_col_latest_transaction_volume = FieldValue.bad_value;
                    FieldValue columns_col_volclass = FieldValue.bad_value;
                    FieldValue columns_col_position_increase = FieldValue.bad_value;

                    FieldValue columns_col_QZXCCBHL = FieldValue.bad_value;
                    FieldValue columns_col_QZXCJL = FieldValue.bad_value;

                    i.values.TryGetValue(QuoteFields.latest, out columns_col_latest);
                    i.values.TryGetValue(QuoteFields.latest_transaction_volume, out columns_col_latest_transaction_volume);
                    i.values.TryGetValue(QuoteFields.volclass, out columns_col_volclass);
                    i.values.TryGetValue(QuoteFields.position_increase, out columns_col_position_increase);

                    i.values.TryGetValue(QuoteFields.QZXCCBHL, out columns_col_QZXCCBHL);
                    i.values.TryGetValue(QuoteFields.QZXCJL, out columns_col_QZXCJL);

                    var timeArg = Helpers.GetTimeConvertArg(Security, _showExchangeTime, _security);
                    // Hour shift between the two time zones in the time argument, each as minus
                    // its seconds divided by 3600 (integer division) plus 1 for daylight saving.
                    // Example: TimeZoneConvert 28800 without DST gives -8, TimeZone 28800 with DST
                    // gives -7, so the shift is -1.
                    int diffHour = -(timeArg.TimeZoneConvert / 3600) + ((timeArg.IsDayLightConvert) ? 1 : 0) - (-(timeArg.TimeZone / 3600) + ((timeArg.IsDayLight) ? 1 : 0));// 是否把交易所时间转换到系统时区时间

                    row_item_data item = new row_item_data
                    {
                        time = pushdate.AddHours(diffHour).ToString("HH:mm:ss"),
                        latest = columns_col_latest.ValueAsDouble(),
                        latest_transaction_volume = columns_col_latest_transaction_volume.ValueAsDouble(),
                        volclass = columns_col_volclass.ValueAsDouble(),
                        position_increase = columns_col_position_increase.ValueAsDouble(),
                        QZXCCBHL = columns_col_QZXCCBHL.ValueAsDouble(),
                        QZXCJL = columns_col_QZXCJL.ValueAsDouble(),
                    };

                    // These filters do not apply in TAS mode, where the rows carry no volume or
                    // position change.
                    if (_currentIndex != 2)
	                {
                        // A missing position change (read as double.MinValue) repeats the one from
                        // the previous cached trade.
                        if (item.position_increase == double.MinValue && BigDataList.Count > 0)
                        {
                            item.position_increase = BigDataList[BigDataList.Count - 1].Value.position_increase;
                        }

                        // Trades without a volume are dropped, except for precious-metal
                        // securities.
                        if (double.IsNaN(item.latest_transaction_volume) && Security.Market.IsNotOneOf(Markets.PreciousMetal))
                        {
                            return false;
                        }

                        // In big-trade mode, only trades at or above the current threshold are
                        // kept.
                        if (_currentIndex == 1 && item.latest_transaction_volume < _bigTransactionThresholdSetting.GetThresholdValue())
                        {
                            return false;
                        }
                    }

                    BigDataList.Add(new KeyValuePair<DateTime, row_item_data>(pushdate, item));
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Copies RowCount entries starting at CacheIndex into the DataTable rows. Rows beyond the
        /// data get a blank item. The tip is hidden once the window reaches the newest rows.
        /// </summary>
        void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, row_item_data>> DataList)
        {

			if (_data_table.Rows.Count <= 0)
			{
				return;
			}

			int len = DataList.Count;
			for (int i = 0; i < RowCount; i++)
			{

				DataRow dr = _data_table.Rows[i];

				if (dr == null)
				{
					return;
				}
				if (i < len)
				{
					insert_to_dr(DataList[i + CacheIndex].Value, dr);
				}
				else
				{
					row_item_data item = new row_item_data
					{
						time = "",
						latest = 0,
						volclass = 0,
						latest_transaction_volume = 0,
						position_increase = 0,
						QZXCCBHL = 0,
						QZXCJL = 0
					};
					item.IsBad = true;
					insert_to_dr(item, dr);
				}
			}
			if (FirstIndex >= GetBigDataListCount() - RowCount)
			{
				Tipborder.Visibility = Visibility.Collapsed;
			}
		}
		/// <summary>
		/// Formats one trade into a grid row. volclass 5 colours the volume as a rise and counts as
		/// a buy side, 1 colours it as a fall, and any other value uses the unchanged colour and
		/// counts as the sell side.
		/// </summary>
		void insert_to_dr(row_item_data item, DataRow dr)
		{
            try
			{
				if (item.IsBad)
				{
					dr[DEAL_TIME] = new TradeHistoryRowValue("", "", null, ThickNessHelper.zero, null);
					dr[PRICE] = new TradeHistoryItemDataValue("", null);
					dr[COUNT] = new TradeHistoryItemDataValue("", null);
					dr[RISE] = new TradeHistoryItemDataValue("", null);
					dr[PROPERTY] = new TradeHistoryItemDataValue("", null);
					dr[SUMCOUNT] = new TradeHistoryItemDataValue("", null);
					return;
				}
				string time_text = item.time;
				int color_int = (int)item.volclass;
				bool isPlus = false;
				string fcount_forecolor_key = BrushKeys.DataUnchanged;
				if (color_int == 5)
				{
					fcount_forecolor_key = BrushKeys.DataRise;
					isPlus = true;
				}
				else if (color_int == 1)
				{
					fcount_forecolor_key = BrushKeys.DataFall;
					isPlus = false;
				}

				if (_currentIndex != 2)
				{
					double latest = item.latest;
					double dvolume = item.latest_transaction_volume;
					double dropen = item.position_increase;

					string property_text = string.Empty;
					string rise_forecolor_key = BrushKeys.DataUnchanged;

					// Position-change text: positive values get a plus sign, and zero also shows
					// as "+0".
					string rise_text = dropen.ToString("F0");
					if (dropen > 0)
					{
						rise_text = "+" + rise_text;
						rise_forecolor_key = BrushKeys.DataRise;
						// A positive change equal to the volume is "双开"; otherwise the side
						// decides. Example: volume 10, change 4, volclass 5 gives "多开".
						if (dvolume != dropen && isPlus)
						{
							property_text = "多开";
						}
						if (dvolume != dropen && !isPlus)
						{
							property_text = "空开";
						}
						if (dvolume == dropen)
						{
							property_text = "双开";
						}
					}
					else if (dropen < 0)
					{
						rise_forecolor_key = BrushKeys.DataFall;
						// A negative change that cancels the volume is "双平"; otherwise the side
						// decides. Example: volume 10, change -3, volclass 1 gives "多平".
						if (dvolume + dropen != 0 && !isPlus)
						{
							property_text = "多平";
						}
						if (dvolume + dropen != 0 && isPlus)
						{
							property_text = "空平";
						}
						if (dvolume + dropen == 0)
						{
							property_text = "双平";
						}

					}
					else
					{
						rise_text = "+" + rise_text;
						if (isPlus)
						{
							property_text = "多换";
						}
						else
						{
							property_text = "空换";
						}
					}
					// NaN fails every comparison above, so it reaches the zero branch; its "NaN"
					// text is then replaced with "--".
					if (double.IsNaN(dropen))
					{
						rise_text = "--";
					}

					string price_forecolor_key = BrushKeys.DataUnchanged;
					// The price is coloured against pre_close, set by RequestAllStart; decimals
					// come from the security's configured precision.
					if (latest > pre_close)
					{
						price_forecolor_key = BrushKeys.DataRise;
					}
					else if (latest < pre_close)
					{
						price_forecolor_key = BrushKeys.DataFall;
					}

					dr[PRICE] = new TradeHistoryItemDataValue(latest.ToString("F" + collection_profile.GetCodeDecimal(Security)), price_forecolor_key);
					dr[COUNT] = new TradeHistoryItemDataValue(dvolume.ToString("F0"), fcount_forecolor_key);
					dr[RISE] = new TradeHistoryItemDataValue(rise_text, rise_forecolor_key);
					dr[PROPERTY] = new TradeHistoryItemDataValue(property_text, BrushKeys.DataFieldValue);
				}
				else
				{
					// In TAS mode only the volume and total cells are written; the other cells
					// keep whatever the row held before.
					double sumcount = item.QZXCCBHL;
					double zongshou = item.QZXCJL;

					dr[COUNT] = new TradeHistoryItemDataValue(sumcount.ToString("F0"), BrushKeys.C2);
					dr[SUMCOUNT] = new TradeHistoryItemDataValue(zongshou.ToString("F0"), BrushKeys.C2);
				}

				dr[DEAL_TIME] = new TradeHistoryRowValue("", time_text, null, ThickNessHelper.zero, null);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Sets RowCount from the control height minus a fixed 55 pixels, then stretches the row
		/// height to fill. Example: height 330 leaves 275, so RowCount is 11 and RowHeight is 25. A
		/// height of 55 or less leaves RowCount unchanged.
		/// </summary>
		public void ResizeCloumnHeight()
		{
			var HeaderHeight = 0;
			var height = ActualHeight - HeaderHeight - 20 - 35;
			if (height <= 0)
			{
				return;
			}
			RowCount = (int)((height) / row_height);
			if (RowCount > 0)
			{
				_data_grid.RowHeight = ((height)) / RowCount;
			}
		}



		/// <summary>
		/// Two rows: the header at auto height, then the grid. The tip border shares the grid's
		/// cell and sits over its bottom edge.
		/// </summary>
		public UserControl CreateDefaultLayout()
		{
			var uc = new UserControl();
			var grid = new Grid();

			ColumnDefinition cd = new ColumnDefinition();
			RowDefinition rd1 = new() { Height = GridLength.Auto };
			RowDefinition rd2 = new() { };

			grid.RowDefinitions.Add(rd1);
			grid.RowDefinitions.Add(rd2);

			grid.ColumnDefinitions.Add(cd);

			var bigTradeHistoryHeader = CreateBigTradeHistoryHeader();

			_bigTransactionThresholdSetting.GetThresholdSetWindow();

			_filterBigTransaction = FuturesDetailFilter.SingletonWindow;

			Grid.SetRow(bigTradeHistoryHeader, 0);
			Grid.SetColumn(bigTradeHistoryHeader, 0);

			Grid.SetRow(_data_grid, 1);
			Grid.SetColumn(_data_grid, 0);

			Grid.SetRow(Tipborder, 1);
			Grid.SetColumn(Tipborder, 0);

			grid.Children.Add(bigTradeHistoryHeader);
			grid.Children.Add(_data_grid);
			grid.Children.Add(Tipborder);

			uc.Content = grid;
			return uc;
		}
		/// <summary>
		/// Header bar with the mode combo box and the settings icon on the left and the filter
		/// button on the right. The settings icon is bound to be visible only when index 1, big
		/// trades, is selected.
		/// </summary>
		private Border CreateBigTradeHistoryHeader()
		{
			Border border = new Border();
			border.BorderThickness = new Thickness(0, 0, 0, 1);
			border.SetBorderBrushKey(BrushKeys.L2);

			DockPanel dockPanel = new DockPanel();
			dockPanel.SetBackgroundKey(BrushKeys.F2);

			Label setLabel = new Label { VerticalAlignment = VerticalAlignment.Center };
			Label settingButton = setLabel;
			settingButton.Background = Brushes.Transparent;
			settingButton.BorderThickness = new Thickness(0);
			settingButton.Margin = new Thickness(10, 0, 0, 0);
			settingButton.Content = new WeldalioIcon("DrawingGroup.Settings");

			settingButton.PreviewMouseLeftButtonDown += SetButton_PreviewMouseLeftButtonDown;

			_filterButton = new Button() { Content = "筛选", HorizontalAlignment = HorizontalAlignment.Right };
			_filterButton.PreviewMouseLeftButtonDown += FilterButton_PreviewMouseLeftButtonDown;

			_menuCombox = new ComboBox() { VerticalContentAlignment = VerticalAlignment.Center };
			_menuCombox.Items.Add("全部明细");
			_menuCombox.Items.Add("大单明细");

			_menuCombox.BorderThickness = new Thickness(0);
			_menuCombox.SelectedIndex = _currentIndex;
			_menuCombox.SetBorderBrushKey(BrushKeys.L2);
			_menuCombox.SetBackgroundKey(BrushKeys.F2);

			_menuCombox.SelectionChanged += MenuCombox_SelectionChanged;

			DockPanel.SetDock(_menuCombox, Dock.Left);
			DockPanel.SetDock(setLabel, Dock.Left);
			DockPanel.SetDock(_filterButton, Dock.Right);
			dockPanel.Children.Add(_menuCombox);

			dockPanel.Children.Add(setLabel);
			dockPanel.Children.Add(_filterButton);

			setLabel.SetBinding(Label.VisibilityProperty, new Binding()
			{ Source = _menuCombox, Path = new PropertyPath(ComboBox.SelectedIndexProperty), Converter = new BigTransactionGeneralConverter(), ConverterParameter = $"0:{Visibility.Collapsed}|1:{Visibility.Visible}|2:{Visibility.Collapsed}" });

			border.Child = dockPanel;
			return border;
		}
		private void FilterButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_filterBigTransaction.ShowWindow(Security);
		}

		private void SetButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_bigTransactionThresholdSetting.SetSettingWindowVis();
		}

		/// <summary>
		/// Reports the click through WeldalioBratenor, stores the new mode, and relayouts columns
		/// only when entering or leaving TAS mode, since only mode 2 changes the column set. It
		/// always reloads, because filters and request types depend on the mode.
		/// </summary>
		private void MenuCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			WeldalioBratenor.Current.SendActionInPage(25130, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.UnExpose,
				"期货通大单筛选-全部明细、大单明细和TAS明细切换");
			ComboBox comboBox = sender as ComboBox;
			var oldIndex = _currentIndex;
			_currentIndex = comboBox.SelectedIndex;

			if (comboBox.SelectedIndex == 2 || oldIndex == 2)
			{
				HandleColumnVisiblility();
			}

			RequestAllStart();
		}





		/// <summary>
		/// Starts only after a size change has set RowCount; before that SizeChanged triggers the
		/// first load.
		/// </summary>
		public override void StartDataFeed()
		{
			if (RowCount != 0)
			{
				RequestAllStart();
			}
		}
		/// <summary>
		/// Clearing the cache also blanks the visible rows through ClearBigList.
		/// </summary>
		public override void StopDataFeed()
		{
			HistoryPushJobs?.Stop();
			HistoryPushJobs.Clear();
			ClearBigList();
		}

		/// <summary>
		/// Restarts when the two-character market code appears at position 1 of the current
		/// security's market text.
		/// </summary>
		public override void MarketChanged(string market)
		{
			if (market.Length == 2 && !Security.IsNullOrBad(Security) && Security.Market.ToString().IndexOf(market) == 1)
			{
				RestartDataFeed();
			}
		}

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
		/// Time column as a template: a Label whose content is the cell value passed through
		/// Count_Convert.
		/// </summary>
		private void BindTemplateColumnWithTime(DataGridAutoGeneratingColumnEventArgs e, double width)
		{
			var header = new DataGridColumnHeader
			{
				Content = e.PropertyName
			};
			header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
			header.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 1));

			var column = new DataGridTemplateColumn()
			{
				Header = header,
			};

			DataTemplate itemTemplate = new DataTemplate();

			FrameworkElementFactory factoriLabel = new FrameworkElementFactory(typeof(Label));

			factoriLabel.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			Binding foregroundBinding = new Binding(e.PropertyName);
			var converter = new Count_Convert();
			foregroundBinding.Converter = converter;
			converter._id = 4;

			factoriLabel.SetValue(ContentControl.ContentProperty, foregroundBinding);
			factoriLabel.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
			factoriLabel.SetValue(Border.PaddingProperty, ThickNessHelper.zero);
			itemTemplate.VisualTree = factoriLabel;

			column.CellTemplate = itemTemplate;

			column.Width = width;
			e.Column = column;
		}

		/// <summary>
		/// Empties the cache and redraws, so every row shows blank.
		/// </summary>
		void ClearBigList()
		{
			lock (_sync)
			{
				BigDataList.Clear();
				ShowDataToView(0, BigDataList);
			}
		}

		int GetBigDataListCount()
		{
			lock (_sync)
			{
				return BigDataList.Count;
			}
		}

		/// <summary>
		/// Guards BigDataList and FirstIndex between push callbacks and UI handlers.
		/// </summary>
		private object _sync = new object();

		/// <summary>
		/// Jumps to the newest page, the same as clicking the tip.
		/// </summary>
		private void OnShowNewestRows(object sender, MouseButtonEventArgs e)
		{
			lock (_sync)
			{
				FirstIndex = BigDataList.Count - RowCount;
			}
		}
	}

}
