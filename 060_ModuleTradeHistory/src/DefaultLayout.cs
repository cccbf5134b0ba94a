/*
 * Shows a scrolling list of single trades for one security: time, price, volume and trade count,
 * in a fixed number of grid rows. RequestAllStart first fetches the reference price, then
 * request_transaction_history_data loads the newest trades and subscribes to pushes. Replies go
 * through DoHistoryData and SaveaDataToDir into BigDataList, which is kept in time order and
 * guarded by _sync. The FirstIndex setter picks a window of RowCount entries, and ShowDataToView
 * writes that window into the DataTable rows the grid is bound to. Keys and the mouse wheel move
 * the selection or the window, or fetch older trades. Each selection change is sent to sibling
 * widgets in the same group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using TradeHistoryReplyData = Weldalio.Sdk.Quotes.TradeHistoryReplyData;
using Theme = Weldalio.UI.Theme;
using Weldalio.Sdk.Misc;
using Module.BigTradeHistory;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Module.TradeHistory
{
    // 默认版面
    public partial class DefaultLayout : Widget, ISecuritySettable, IWidgetModeSetable, IHeaderSet, ITradeInterface, IMiniAppConfig, IWeekEventListenerNode, IOperation
    {
        Brush TextBrush = Theme.ResourceBrush("Brush.Text");
        DataGrid _data_grid = new DataGrid();
        /// <summary>
        /// Reference price that insert_to_dr compares each trade price against to pick its colour.
        /// It is set from the previous close or the pre-settlement in RequestAllStart, or from the
        /// cache in the CurTime setter.
        /// </summary>
        double pre_close;
        /// <summary>
        /// These captions are both the DataTable column names and the keys that
        /// AutoGeneratingColumn switches on. Their order in list_caption fixes the grid column
        /// indexes: 0 time, 1 price, 2 volume, 3 trade count. ResizeColumnWidth relies on those
        /// indexes.
        /// </summary>
        const string DEAL_TIME = "时间";
        const string PRICE = "成交";
        const string COUNT = "现量";
        const string BIDS_COUNT = "笔数";
        /// <summary>
        /// Fixed row height in Brief mode, so RowCount there is the grid height divided by 22.
        /// </summary>
        const double BriefHeight = 22;
        DataTable _data_table = new DataTable();
        string _price_format = string.Empty;
        /// <summary>
        /// Starting value only; Loaded and font-size events replace it with the measured height of
        /// TestStr plus 2.
        /// </summary>
        double row_height = 21.5;
        private TransactionHistorySubscriptor _history_subscriptor = null;
        readonly List<string> list_caption = new List<string>();
        /// <summary>
        /// Fields asked for per trade. SaveaDataToDir reads latest, latest_transaction_volume,
        /// volclass and transaction_count from each record, and the same list is passed to the
        /// cache in cache mode.
        /// </summary>
        List<Field> TradeFields = new List<Field>() { QuoteField.date_time, QuoteField.volclass, QuoteField.latest_transaction_volume, QuoteField.latest, QuoteField.transaction_count };
        /// <summary>
        /// Both fields are fetched together so RequestAllStart can choose pre-settlement for
        /// futures and spot, and previous close otherwise.
        /// </summary>
        List<Field> _fields = new List<Field>() { QuoteField.prev_close, QuoteField.pre_settlement };
        /// <summary>
        /// Every trade loaded so far, in ascending time order after DoBigListSort; pushes are
        /// appended at the end. Older pages and pushes make it grow. Always touch it under _sync,
        /// because replies fill it off the UI thread.
        /// </summary>
        private List<KeyValuePair<DateTime, transaction_list>> BigDataList = new List<KeyValuePair<DateTime, transaction_list>>();
        Requestor _history_requestor;
        Requestor _pre_close_requestor;
        /// <summary>
        /// Pending dispatcher step for the latest history reply. Each new request aborts it first,
        /// so the UI step of an older reply cannot run after a newer one has been queued.
        /// </summary>
        private DispatcherOperation _ReplyUIOperation = null;
        /// <summary>
        /// RowCount from the previous size change; OnSizeChanged compares the two to see whether
        /// the grid grew.
        /// </summary>
        int PreRowCount = 0;
        int RowCount = 0;
        /// <summary>
        /// Index in BigDataList of the entry shown in grid row 0. Set it only through FirstIndex,
        /// which clamps and redraws.
        /// </summary>
        private int _FirstIndex = 0;
        bool _is_show_bids_count = false;
        bool _is_show_count = false;
        /// <summary>
        /// Number of records asked for by the latest history request. DoHistoryData compares the
        /// reply size with it to decide which records to drop.
        /// </summary>
        int RequestCount = 0;
        int OldSelectIndex = 0;
        string TestStr = "国国国国";
        Security _security = Security.BadSecurity;

        /// <summary>
        /// Each record carries a running transaction_count, and the trade count shown is its change
        /// from the previous record. PreBidCount is the baseline for the initial load and pushes;
        /// PreBidCountUp is the baseline for older pages. Example: baseline 120, next record 123,
        /// the row shows "3".
        /// </summary>
        int PreBidCount = 0;
        int PreBidCountUp = 0;
        /// <summary>
        /// True while a request for older trades is in flight. It blocks further Up/PageUp presses
        /// until DoReplyDataUI, or an empty reply in DoHistoryData, clears it.
        /// </summary>
        bool IsKeyOrPageUp = false;

        /// <summary>
        /// Banner at the bottom of the grid, shown when pushes arrive while the window is scrolled
        /// away from the newest trades. Clicking it jumps to the end.
        /// </summary>
        TextBlock TipBlock = new TextBlock() { Padding = new Thickness(5, 2, 5, 2), Text = "有新的成交信息，点击查看" };
        Border Tipborder = new Border() { CornerRadius = new CornerRadius(3), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };
        /// <summary>
        /// _lock guards only Helpers.IsDown. _sync guards BigDataList, the FirstIndex window and
        /// _ReplyUIOperation.
        /// </summary>
        object _lock = new object();
        object _sync = new object();
        /// <summary>
        /// Volume text shown for a trade that has a time but zero volume.
        /// </summary>
        string NullString = "--";
        string ZeroString = "0";
        WidgetMode _mode;
        /// <summary>
        /// When true, trades come from SuperTradeCache for the date held in CurTime instead of from
        /// the provider, and paging up to older trades is disabled.
        /// </summary>
        private bool _IsDataFromSuperTradeCache = false;
        /// <summary>
        /// Set while a selection change is caused by a CurTime assignment, so UpdateSelectChanged
        /// does not push that time back to the other trade interfaces.
        /// </summary>
        private bool UnNotifyCurTime = false;
        /// <summary>
        /// Read once at construction; when true, set_operation keeps the operation panel collapsed.
        /// </summary>
        bool is_level2 = DataService.Current.auth_info.IsServicePermission(36, 1);


        /// <summary>
        /// Panel docked above the grid; set_operation decides whether it is shown.
        /// </summary>
        OperationDisplay operation = new OperationDisplay();

        public DefaultLayout(ViewableModule parent_module) : base(parent_module)
        {
            // The captions must be in place before InitDataGrid, because it builds one table
            // column per caption.
            list_caption.Add(DEAL_TIME);
            list_caption.Add(PRICE);
            list_caption.Add(COUNT);
            list_caption.Add(BIDS_COUNT);
            InitDataGrid();
            this.SizeChanged += (_, e) =>
            {
                OnSizeChanged();
            };
            ThemeFontSizeEventMananger.AddListener(Theme.current, this);
            // Remeasures the row height with the real font size once loaded. RowCount itself is
            // only recomputed by OnSizeChanged.
            this.Loaded += (_, e) =>
            {
                var test = OS.make_formatted_text(TestStr, Brushes.White, TextElement.GetFontSize(this));
                row_height = test.Height + 2;
                ResizeColumnWidth();
            };
            // Sets a shared scroll-direction flag by comparing the new row with the previous one,
            // then sends the selection on. Example: row 3 to 4 sets down; 4 to 2 sets up. Index -1
            // from UnselectAll is ignored, so OldSelectIndex keeps the last real row.
            _data_grid.SelectionChanged += (_unused_sender, _unused_e) =>
            {
                if (_data_grid.SelectedIndex == -1) return;
                if (OldSelectIndex >= _data_grid.SelectedIndex)
                {
                    SetIsDown(false);
                }
                else
                {
                    SetIsDown(true);
                }
                OldSelectIndex = _data_grid.SelectedIndex;
                UpdateSelectChanged();
            };
            Tipborder.SetBackgroundKey("Brush.HighLight");
            TipBlock.SetForegroundKey("Brush.Text");
            Tipborder.Child = TipBlock;
            // Jumps the window to the newest entries. The setter clamps the value and redraws, and
            // ShowDataToView hides the banner once the window is at the end. Taking _sync again
            // inside the setter is allowed because Monitor locks are re-entrant.
            Tipborder.PreviewMouseDown += (_, e) =>
            {
                lock (_sync)
                {
                    FirstIndex = BigDataList.Count - RowCount;
                }
            };
        }

        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// Assigning the same security returns at once, so nothing is requested again. Otherwise
        /// the setter updates the operation panel, resets cache state and decides which columns
        /// show. A request is sent only when the widget is visible.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                if (value == _security) return;
                _security = value;

                set_operation(_security.Market.IsOneOfShanghaiShenzhenStockA());
                operation.security = value;

                if (_IsDataFromSuperTradeCache)
                {
                    // Resets to the default DateTime, whose date differs from any real date. The
                    // next CurTime assignment therefore takes the reload branch of its setter.
                    _CurTime = new DateTime();
                    ClearBigList();
                    FirstIndex = 0;
                }
                _data_grid.UnselectAll();
                // With this permission the trade-count column shows for a wider set of markets;
                // without it, only for a fixed list.
                if (DataService.Current.auth_info.IsServicePermission(36, 1))
                {
                    _is_show_bids_count = _security.Market.IsOneOfShanghaiShenzhenStockA() || _security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund) || _security.Market.IsOneOfStockB() || _security.Market.IsOneofBonds();
                }
                else
                {
                    _is_show_bids_count = _security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.ShanghaiStockB, Markets.ShenzhenStockB);
                }
                // For foreign-exchange markets ResizeColumnWidth hides both the volume and the
                // trade-count columns.
                _is_show_count = _security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange);
                Tipborder.Visibility = Visibility.Collapsed;
                if (!IsVisible) return;
                ResizeColumnWidth();
                RequestAllStart();
            }
        }

        /// <summary>
        /// Every assignment clamps to the range 0 to Count minus RowCount and redraws the grid.
        /// Example: Count 50, RowCount 20: 45 becomes 30 and -3 becomes 0. When Count is below
        /// RowCount, the Min gives a negative value and the Max turns it into 0.
        /// </summary>
        private int FirstIndex
        {
            get { return _FirstIndex; }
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
        /// A font-size change only remeasures row_height; RowCount changes at the next size change.
        /// Returning true marks the event as handled.
        /// </summary>
        public bool ForwardWeakEvent(System.Type managerType, object sender, System.EventArgs e)
        {
            if (managerType == typeof(ThemeFontSizeEventMananger))
            {

                var font_size = (e as ThemeFontSizeEventArgs).FontSize;
                var test = OS.make_formatted_text(TestStr, Brushes.White, font_size);
                row_height = test.Height + 2;
            }
            return true;
        }

        private void SetIsDown(bool flag)
        {
            lock (_lock)
            {
                // Helpers.IsDown is static and shared, so it is written under _lock.
                Helpers.IsDown = flag;
            }
        }


        /// <summary>
        /// An index outside the list yields an entry with the default DateTime (year 1). Callers
        /// detect it with Year &lt; 1970 and stop.
        /// </summary>
        private KeyValuePair<DateTime, transaction_list> GetCurIndexInfo(int index)
        {
            lock (_sync)
            {
                if (index >= 0 && index < BigDataList.Count)
                {
                    return BigDataList[index];
                }
                return new KeyValuePair<DateTime, transaction_list>(new DateTime(), new transaction_list(string.Empty, string.Empty, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Maps the grid row to a list index by adding FirstIndex: row 2 with FirstIndex 30 reads
        /// entry 32. The time, price, volume and trade count go to every ITradeTimeSettable in the
        /// parent layout that is IGroupable, shares this CastGroup and is not this widget. Text
        /// that does not parse is sent as 0.
        /// </summary>
        private void UpdateSelectChanged()
        {
            var selindex = _data_grid.SelectedIndex;
            if (selindex >= 0)
            {
                var index = selindex + FirstIndex;
                var info = GetCurIndexInfo(index);
                if (info.Key.Year < 1970) return;
                var time = info.Key;
                var ts = (int)time.to_timestamp();

                foreach (var item in Helpers.find_visual_children<ITradeTimeSettable>(ParentLayout))
                {
                    if (item is IGroupable)
                    {
                        var gitem = item as IGroupable;
                        if (gitem.CastGroup == CastGroup && gitem != this)
                        {
                            double price;
                            double.TryParse(info.Value.m_price, out price);
                            int bids = 0;
                            int.TryParse(info.Value.m_bidscount, out bids);

                            item.SetCurTime(ts, price, info.Value.Count, bids);
                        }
                    }
                }
                // In cache mode, a time different from the current one is copied to the other
                // trade interfaces of the nearest ITradeCollection. This is skipped when the
                // selection came from a CurTime assignment.
                if (_IsDataFromSuperTradeCache && !UnNotifyCurTime && _CurTime.Year > 1970 && _CurTime != time)
                {
                    var pcollection = Helpers.get_nearest_parent_with_type<ITradeCollection>(this);
                    if (pcollection != null)
                    {
                        foreach (var inf in pcollection.TradeInterfaces)
                        {
                            if (inf != this)
                                inf.CurTime = time;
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
        /// RowCount is computed first, because InitDataTable and the FirstIndex clamp both depend
        /// on it. Example: rows grow from 15 to 20 while the list holds 15 entries, so everything
        /// is requested again; with 100 entries the window just moves to FirstIndex 80.
        /// </summary>
        private void OnSizeChanged()
        {
            if (ActualHeight == 0 || ActualWidth == 0) return;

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

        /// <summary>
        /// Depth-first search of the visual tree; returns the first ScrollBar with the given name,
        /// or null.
        /// </summary>
        private ScrollBar GetScrollbar(DependencyObject dep, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(dep, i) as DependencyObject;
                if (child != null && child is ScrollBar && (child as ScrollBar).Name == name)
                    return child as ScrollBar;

                ScrollBar childOfChild = GetScrollbar(child, name);
                if (childOfChild != null) return childOfChild;
            }


            return null;
        }
        /// <summary>
        /// The grid is read-only, single-select and headerless until ShowHeader. Its scrollbars are
        /// hidden because scrolling happens by moving the FirstIndex window over rows that always
        /// stay in place. Columns are generated from the DataTable through the AutoGeneratingColumn
        /// handler.
        /// </summary>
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
            // Double-click opens the trade detail page, except in mini-app mode.
            _data_grid.MouseDoubleClick += (_, e) =>
            {
                if (_is_mini_app) return;

                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.TradeDetailPage, null);
            };
            // Time and volume columns get template columns. Price and trade-count columns get
            // right-aligned text columns whose foreground comes from transaction_color_convert
            // with type_id 0.
            _data_grid.AutoGeneratingColumn += (_, e) =>
            {
                if (e.PropertyName.Equals(COUNT))
                {
                    BindTemplateColumn(e);
                }
                else if (e.PropertyName.Equals(DEAL_TIME))
                {
                    BindTemplateColumnWithTime(e);
                }
                else
                {
                    var cell_style = Theme.MakeCellStyleCopy();
                    var tb_style = new Style(typeof(TextBlock));
                    tb_style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
                    var bind = new Binding(e.PropertyName);
                    var col = new DataGridTextColumn { Binding = bind };
                    //绑定列头
                    var colHeader = new DataGridColumnHeader() { Content = e.PropertyName, };
                    colHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                    colHeader.SetValue(Control.BorderThicknessProperty, new Thickness(0));
                    col.Header = colHeader;
                    tb_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                    tb_style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0)));
                    if (!e.PropertyName.Equals(PRICE) && e.PropertyName.Equals(BIDS_COUNT))
                    {
                        tb_style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0, 0, 10, 0)));
                    }

                    var fc_binding = new Binding(e.PropertyName);
                    var convert = new transaction_color_convert();
                    fc_binding.Converter = convert;
                    convert.type_id = 0;
                    if (e.PropertyName != DEAL_TIME)
                        cell_style.Setters.Add(new Setter(Control.ForegroundProperty, fc_binding));
                    col.CellStyle = cell_style;
                    col.ElementStyle = tb_style;
                    e.Column = col;
                }
            };
            // Losing focus clears the selection, so no row stays highlighted.
            _data_grid.LostFocus += (sender, e_unused) =>
            {
                _data_grid.UnselectAll();
            };

            // Preview events let GridKeyDown and OnMouseWheel act before the grid's own handling.
            // Left and Right are swallowed.
            this._data_grid.PreviewKeyDown += GridKeyDown;
            this._data_grid.PreviewMouseWheel += OnMouseWheel;
            this._data_grid.SetForegroundKey("Brush.Text");
            // Time and volume cells hold RowValue; price and trade-count cells hold
            // item_data_value. The converters rely on these types.
            foreach (var caption in list_caption)
            {
                DataColumn coluntdata = null;
                if (caption.Equals(COUNT) || caption.Equals(DEAL_TIME))
                {
                    coluntdata = new DataColumn(caption, typeof(RowValue));
                    _data_table.Columns.Add(coluntdata);
                }
                else
                {
                    coluntdata = new DataColumn(caption, typeof(item_data_value));
                    _data_table.Columns.Add(coluntdata);
                }

            }
            // Rows are rewritten in place through the DefaultView, never replaced.
            _data_grid.ItemsSource = _data_table.DefaultView;

        }


        /// <summary>
        /// PageUp and PageDown move by the number of visible rows; Up and Down move by one. Up and
        /// PageUp are ignored while an older-page request is in flight.
        /// </summary>
        private void GridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
                e.Handled = true;
            if (e.Key == Key.PageUp)
            {
                if (!IsKeyOrPageUp)
                {
                    DoKeyUp(_data_grid.Items.Count);
                }
                return;
            }
            if (e.Key == Key.PageDown)
            {
                DoKeyDown(_data_grid.Items.Count);
                return;
            }
            if (e.Key == Key.Up)
            {
                if (!IsKeyOrPageUp)
                {
                    DoKeyUp(1);
                }

            }
            if (e.Key == Key.Down)
            {
                DoKeyDown(1);
            }

        }

        /// <summary>
        /// A negative Delta takes the 0x22 branch, which moves down; any other Delta moves up. With
        /// no selection, row 0 is selected and focused first. The step of 1 is capped at RowCount -
        /// 1, so a single-row grid moves by 0.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            int key = (e.Delta < 0) ? 0x22 : 0x21;
            int count = 1;
            if (_data_grid.SelectedIndex < 0)
            {
                _data_grid.SelectedIndex = 0;
                _data_grid.Focus();
            }
            if (count >= RowCount)
                count = RowCount - 1;
            if (key == 0x21 && !IsKeyOrPageUp)
            {
                DoKeyUp(count);
            }
            else if (key == 0x22)
            {
                DoKeyDown(count);
            }
        }

        private void CancelReplyUIOperation()
        {
            lock (_sync)
            {
                if (_ReplyUIOperation != null)
                {
                    _ReplyUIOperation.Abort();
                    _ReplyUIOperation = null;
                }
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
        /// Three cases. If the selection can move up by count inside the window, it does. Else, if
        /// not at the very top, the window scrolls. At row 0 with FirstIndex 0, older trades are
        /// fetched up to the time of the oldest entry.
        /// </summary>
        private void DoKeyUp(int count)
        {
            if (_data_grid.SelectedIndex >= count)
            {
                _data_grid.SelectedIndex -= count;
            }
            else
            {
                if (_data_grid.SelectedIndex == 0 && FirstIndex == 0)
                {
                    // No fetch when the last visible row is blank (the list does not fill the
                    // window) or in cache mode.
                    if (_data_table.Rows[RowCount - 1][DEAL_TIME].ToString() == "" || _IsDataFromSuperTradeCache)
                    {
                        return;
                    }
                    if (GetBigDataListCount() <= 0)
                    {
                        return;
                    }
                    IsKeyOrPageUp = true;
                    var info = GetCurIndexInfo(FirstIndex);
                    if (info.Key.Year < 1970) return;
                    // Asks for count + 2 records. DoHistoryData drops the first record when the
                    // reply is full, and always drops the last. Example: count 1 asks for 3, and a
                    // full reply of 3 adds 1 entry.
                    var request = new TradeHistoryRequestArgs(_security, info.Key, count + 2, TradeFields);
                    RequestCount = count + 2;
                    CancelReplyUIOperation();
                    _history_requestor = DataService.Current.Provider.SendRequest(request);
                    _history_requestor.RequestReplied((_unused, data) =>
                    {
                        // Records are stored off the UI thread, and the window is moved on the
                        // dispatcher. KeyUp makes GetFirstIndex subtract 1, which clamps to 0 and
                        // so shows the records just sorted to the front.
                        DoHistoryData(data as TradeHistoryReplyData, KeyAction.KeyUp); lock (_sync)
                        {
                            _ReplyUIOperation = Dispatcher.BeginInvoke(new Action(() =>
                            {
                                DoReplyDataUI(KeyAction.KeyUp);
                                CompleteReplyUIOperation();
                            }));
                        }
                    });
                }
                else
                {
                    // Example: PageUp with 20 rows, row 5 selected and FirstIndex 40 selects row 0
                    // and moves FirstIndex to 20.
                    _data_grid.SelectedIndex = 0;
                    FirstIndex -= count;
                    SetIsDown(false);
                    UpdateSelectChanged();
                }
            }
        }

        /// <summary>
        /// The selection moves inside the window while it fits. Otherwise the window shifts by
        /// count and the selected row index stays put; the clamp stops it at the newest entries.
        /// Example: 20 rows, row 19 selected, Down moves FirstIndex up by 1.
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
                SetIsDown(true);
                UpdateSelectChanged();
            }
        }

        /// <summary>
        /// Pads with blank rows, or trims from the end, so the table has exactly RowCount rows. New
        /// cells already hold values of their column type for the converters.
        /// </summary>
        private void InitDataTable()
        {
            while (_data_table.Rows.Count < RowCount)
            {
                _data_table.Rows.Add();
                var dr = _data_table.Rows[_data_table.Rows.Count - 1];
                dr[DEAL_TIME] = new RowValue("", "", null, new Thickness(0, 0, 0, 0), null);
                dr[PRICE] = new item_data_value("", null);
                dr[COUNT] = new RowValue("", "", null, new Thickness(0, 0, 0, 0), null);
                dr[BIDS_COUNT] = new item_data_value("", null);
            }

            while (_data_table.Rows.Count > RowCount)
            {
                _data_table.Rows.RemoveAt(_data_table.Rows.Count - 1);
            }
        }

        /// <summary>
        /// Fixed Brief widths of 40, 45, 65 and 40. Column 3 shows only when _is_show_bids_count is
        /// set.
        /// </summary>
        private void ResizeBriefGridColumnWidth()
        {
            _data_grid.Columns[3].Visibility = Visibility.Visible;
            if (_is_show_bids_count == true)
            {
                _data_grid.Columns[3].Visibility = Visibility.Visible;
            }
            else
            {
                _data_grid.Columns[3].Visibility = Visibility.Collapsed;
            }
            _data_grid.Columns[0].Width = 40;
            _data_grid.Columns[1].Width = 45;
            _data_grid.Columns[2].Width = 65;
            _data_grid.Columns[3].Width = 40;
        }
        /// <summary>
        /// Three layouts for a 300-wide widget. With trade count: 50, 100, 100, 50. Foreign
        /// exchange: time 50, price 245, the rest collapsed. Otherwise: time 65, price and volume
        /// 117.5 each, trade count collapsed.
        /// </summary>
        private void ResizeColumnWidth()
        {
            if (_data_grid.Columns.Count == 0) return;

            double LabelWidth = 50;
            if (mode == WidgetMode.Brief)
            {
                LabelWidth = 40;
                ResizeBriefGridColumnWidth();
                return;
            }
            _data_grid.Columns[2].Visibility = Visibility.Visible;
            _data_grid.Columns[3].Visibility = Visibility.Visible;
            if (_is_show_bids_count == true)
            {
                double lastWidth = (ActualWidth - LabelWidth * 2) / 2;
                _data_grid.Columns[0].Width = LabelWidth;
                _data_grid.Columns[1].Width = lastWidth;
                _data_grid.Columns[2].Width = lastWidth;
                _data_grid.Columns[3].Width = LabelWidth;
            }
            else
            {
                if (_is_show_count == true)
                {
                    double lastWidth = ActualWidth - LabelWidth;
                    _data_grid.Columns[0].Width = LabelWidth;
                    _data_grid.Columns[1].Width = lastWidth - 5;
                    _data_grid.Columns[2].Width = 0;
                    _data_grid.Columns[3].Width = 0;
                    _data_grid.Columns[2].Visibility = Visibility.Collapsed;
                    _data_grid.Columns[3].Visibility = Visibility.Collapsed;
                    return;
                }
                double LastWidth = (ActualWidth - LabelWidth - 15) / 2;
                _data_grid.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                _data_grid.HorizontalAlignment = HorizontalAlignment.Stretch;
                _data_grid.Columns[0].Width = LabelWidth + 15;//幅度一定要均分
                _data_grid.Columns[1].Width = LastWidth;
                _data_grid.Columns[2].Width = LastWidth;
                _data_grid.Columns[3].Width = 0;
                _data_grid.Columns[3].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Price colour depends on pre_close with a tolerance of 1e-6: equal gives highlight, above
        /// gives rise, below gives fall. Example: pre_close 10.00 and price 10.02 gives rise.
        /// </summary>
        private void insert_to_dr(transaction_list item, DataRow dr)
        {
            dr[DEAL_TIME] = new RowValue("", item.m_time, null, new Thickness(0, 0, 0, 0), null);
            dr[BIDS_COUNT] = new item_data_value(item.m_bidscount, "Brush.Macro");
            string color_key = "Brush.Fall";
            double price = 0;
            double.TryParse(item.m_price, out price);
            if (price - pre_close > -0.000001 && price - pre_close < 0.000001)
            {
                color_key = "Brush.TextHighlight";
            }
            else if (price > pre_close)
            {
                color_key = "Brush.Rise";
            }
            dr[PRICE] = new item_data_value(to_text_convert(item, "price"), color_key);
            // Volume colour and arrow follow the volclass text: "5" rise, "1" fall, anything else
            // highlight.
            if (item.bids == "5")
            {
                color_key = "Brush.Rise";
            }
            else if (item.bids == "1")
            {
                color_key = "Brush.Fall";
            }
            else
            {
                color_key = "Brush.TextHighlight";
            }

            string mark = GetMark(item);
            RowValue rv = new RowValue(to_text_convert(item, "count"), "", mark, new Thickness(0, 0, 0, 0), color_key);
            rv.mode = mode;
            dr[COUNT] = rv;

        }

        /// <summary>
        /// RowCount is the whole number of rows that fit, and the leftover height is spread over
        /// them so they fill the grid. Example: height 300 and row_height 21.5 give 13 rows of
        /// about 23.08 each. Spot markets measure from the widget height minus 27. A RowCount of 0
        /// leaves RowHeight unchanged.
        /// </summary>
        public void ResizeRowHeight()
        {
            var height = _data_grid.ActualHeight - 2; // 2 为了AXI修正去边框的2像素
            if (mode == WidgetMode.Brief)
            {
                RowCount = (int)(height / BriefHeight);
                return;
            }
            if (security.Market.IsSpot())
                height = this.ActualHeight - 27;
            RowCount = (int)(height / row_height);
            if (RowCount > 0)
            {
                _data_grid.RowHeight = height / RowCount;
            }
        }

        //根据现有的内容取得现量
        //并转换成文本
        public string to_text_convert(transaction_list trade, string text_id)
        {
            // "price" uses the per-security format set in RequestAllStart, "F" plus the code's
            // decimals ("10.5" with F3 gives "10.500"). Without it, the price is padded to 7
            // characters with 2 decimals. "count" gives "--" for a timed trade with no volume;
            // blank rows keep their empty text.
            switch (text_id)
            {
                case "time":
                    return trade.m_time;
                case "price":
                    {
                        if (trade.m_price == string.Empty || trade.m_price.Length == 0)
                            return trade.m_price;
                        double val = Convert.ToDouble(trade.m_price);
                        string text = string.Empty;
                        if (string.IsNullOrEmpty(_price_format))
                        {
                            text = string.Format("{0,7:f2}", val);
                        }
                        else
                        {
                            text = val.ToString(_price_format);
                        }
                        return text;
                    }

                case "count":
                    if (trade.Count > 0 || string.IsNullOrEmpty(trade.m_time))
                    {
                        return trade.m_count;
                    }
                    else
                    {
                        return NullString;
                    }
                default: return "";
            }
        }

        /// <summary>
        /// Returns the resource key of the arrow drawing stored in the volume cell's RowValue;
        /// volclass values other than "1", "5" and "0" get no arrow.
        /// </summary>
        private string GetMark(transaction_list trade)
        {
            if (trade.bids == "1")
            {
                return "DrawingGroup.TradeDownArrowGreen";
            }

            if (trade.bids == "5")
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
        /// Gives a left margin of 5 for volclass "1", "5" or "0", and none otherwise.
        /// </summary>
        private Thickness GetThickness(transaction_list trade)
        {
            if (trade.bids == "1")
            {
                return new Thickness(5, 1, 1, 1);
            }

            if (trade.bids == "5" || trade.bids == "0")
            {
                return new Thickness(5, 1, 1, 1);
            }

            return new Thickness(0);
        }

        /// <summary>
        /// Builds the volume cell as a DockPanel with an image and text, both docked right. The
        /// image is added first, so it sits at the far right with the text to its left. Three
        /// Count_Convert instances with _id 3, 1 and 2 read the same RowValue for foreground, text
        /// and image.
        /// </summary>
        private void BindTemplateColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            //列头
            var colHeader = new DataGridColumnHeader() { Content = e.PropertyName };
            colHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
            colHeader.SetValue(Control.BorderThicknessProperty, new Thickness(0));

            DataGridTemplateColumn col = new DataGridTemplateColumn();
            col.Header = colHeader;
            DataTemplate dtemplate = new DataTemplate();
            FrameworkElementFactory DockPanel_factory = new FrameworkElementFactory(typeof(DockPanel));
            DockPanel_factory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            DockPanel_factory.SetValue(DockPanel.LastChildFillProperty, false);
            FrameworkElementFactory element = new FrameworkElementFactory(typeof(Image));
            element.SetValue(DockPanel.DockProperty, Dock.Right);
            FrameworkElementFactory textElement = new FrameworkElementFactory(typeof(TextBlock));
            textElement.SetValue(DockPanel.DockProperty, Dock.Right);
            textElement.SetValue(TextBlock.PaddingProperty, new Thickness(0));
            Count_Convert count_color = new Count_Convert();

            var binding = new Binding(e.PropertyName) { Converter = count_color };
            count_color._id = 3;
            textElement.SetValue(TextBlock.ForegroundProperty, binding);
            textElement.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);

            Count_Convert valueTextConvert = new Count_Convert();
            var valueTextBinding = new Binding(e.PropertyName) { Converter = valueTextConvert };
            valueTextConvert._id = 1;
            textElement.SetValue(TextBlock.TextProperty, valueTextBinding);
            Count_Convert arrowConvert = new Count_Convert();
            var arrowBinding = new Binding(e.PropertyName) { Converter = arrowConvert };
            arrowConvert._id = 2;
            element.SetValue(Image.SourceProperty, arrowBinding);
            // The mode is read when the column is generated: Brief fixes the arrow width, other
            // modes fix its height and add a margin.
            if (mode == WidgetMode.Brief)
            {
                element.SetValue(FrameworkElement.WidthProperty, 10.0);
            }
            else
            {
                element.SetValue(FrameworkElement.HeightProperty, 12.0);
                element.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 2, 0, 0));
            }

            element.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            DockPanel_factory.AppendChild(element);
            DockPanel_factory.AppendChild(textElement);

            dtemplate.VisualTree = DockPanel_factory;
            col.CellTemplate = dtemplate;
            e.Column = col;
        }
        /// <summary>
        /// Time cell: a left-aligned TextBlock whose text comes from Count_Convert with _id 4.
        /// </summary>
        private void BindTemplateColumnWithTime(DataGridAutoGeneratingColumnEventArgs e)
        {
            //列头
            var colHeader = new DataGridColumnHeader() { Content = e.PropertyName };
            colHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            colHeader.SetValue(Control.BorderThicknessProperty, new Thickness(0));

            DataGridTemplateColumn col = new DataGridTemplateColumn();
            col.Header = colHeader;

            var cell_style = Theme.MakeCellStyleCopy();


            var dtemplate = new DataTemplate();
            FrameworkElementFactory textElement = new FrameworkElementFactory(typeof(TextBlock));
            textElement.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            textElement.SetValue(TextBlock.PaddingProperty, new Thickness(0));
            var timeBinding = new Binding(e.PropertyName);
            Count_Convert timeConvert = new Count_Convert();
            timeBinding.Converter = timeConvert;
            timeConvert._id = 4;
            textElement.SetValue(TextBlock.TextProperty, timeBinding);
            textElement.SetValue(TextBlock.PaddingProperty, new Thickness(0));
            textElement.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);

            dtemplate.VisualTree = textElement;
            col.CellTemplate = dtemplate;
            e.Column = col;
        }

        /// <summary>
        /// The grid sits under the operation panel. Tipborder shares the Grid cell and overlays the
        /// grid's bottom edge.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {

            WidgetLayout layout = new WidgetLayout();
            Grid gd = new Grid();
            DockPanel dockpanel = new DockPanel();
            DockPanel dp1 = new DockPanel();
            dp1.HorizontalAlignment = HorizontalAlignment.Center;
            dockpanel.AddChild(operation, Dock.Top);
            dockpanel.AddChild(_data_grid, Dock.Top);
            gd.Children.Add(dockpanel);
            gd.Children.Add(Tipborder);
            layout.Content = gd;
            return layout;
        }

        /// <summary>
        /// Stops every feed and clears the list before anything else. Nothing is requested for a
        /// bad security or while RowCount is 0. History is requested only from the reference-price
        /// reply, so pre_close is set before the first rows are coloured.
        /// </summary>
        private void RequestAllStart()
        {
            //取消主推
            StopDataFeed();

            if (security.IsBad || RowCount <= 0) return;

            var close_request = new RealtimeRequestArgs(new Security[] { security }, _fields);
            _pre_close_requestor = DataService.Current.Provider.SendRequest(close_request);
            _pre_close_requestor.RequestReplied((_unused_req, data) =>
            {
                var reply_data = data as RealtimeReplyData;
                // If the reply lacks this security, history is never requested.
                if (!reply_data.data.ContainsKey(_security)) return;
                var value = reply_data.data[_security][QuoteField.prev_close].ValueAs<double>();
                var preSettlement = reply_data.data[_security][QuoteField.pre_settlement].ValueAs<double>();
                if (security.Market.IsFutureOrSpot() && !double.IsNaN(preSettlement))
                {
                    pre_close = preSettlement;
                }
                else
                {
                    pre_close = value;
                }
                request_transaction_history_data();
            });
            // Set straight away, without waiting for the reply; for example 3 decimals gives "F3".
            _price_format = "F" + _security.GetCodeDecimal();
        }

        /// <summary>
        /// In cache mode no provider request is made; assigning the date back to CurTime runs its
        /// setter for the same date. Otherwise the newest RowCount trades are requested. The old
        /// request and any queued UI step are cancelled first. A subscription replaces the old one,
        /// and its pushes are handled on the UI thread.
        /// </summary>
        private void request_transaction_history_data()
        {
            if (_IsDataFromSuperTradeCache)
            {
                if (CurTime.Year > 1970)
                {
                    CurTime = _CurTime;
                }
                return;
            }
            var request = new TradeHistoryRequestArgs(_security, RowCount, TradeFields);
            RequestCount = RowCount;
            if (_history_requestor != null)
            {
                _history_requestor.Cancel();
            }
            CancelReplyUIOperation();
            _history_requestor = DataService.Current.Provider.SendRequest(request);
            _history_requestor.RequestReplied((_unused, data) =>
            {
                DoHistoryData(data as TradeHistoryReplyData, KeyAction.None);
                lock (_sync)
                {
                    _ReplyUIOperation = Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DoReplyDataUI(KeyAction.None);
                        CompleteReplyUIOperation();
                    }));
                }
            });

            //发送包含行情数据的详细交易主推请求
            var subr = new TransactionHistorySubscriptionArgs("明细.sub", _security, TradeFields);
            if (_history_subscriptor != null)
            {
                _history_subscriptor.Cancel();
                _history_subscriptor = null;
            }
            _history_subscriptor = DataService.Current.Provider.SendSubscription(subr).SetPushHandlerByUiThread((_, data) =>
            {
                done_subscribe_data(data, KeyAction.Subscribe);
            }) as TransactionHistorySubscriptor;
        }

        /// <summary>
        /// Ascending by time. List.Sort is not stable, so entries with equal times may swap places.
        /// </summary>
        private void DoBigListSort()
        {
            lock (_sync)
            {
                BigDataList.Sort((rep1, rep2) =>
                {
                    return rep1.Key > rep2.Key ? 1
                    : rep1.Key == rep2.Key ? 0
                    : -1;
                });
            }
        }

        /// <summary>
        /// An empty reply only clears the paging flag so Up can retry. On the initial load, a reply
        /// longer than RequestCount uses its first record only as the PreBidCount baseline.
        /// Example: 21 records for 20 rows, first count 500: the next record at 503 shows "3".
        /// Older pages seed and advance only PreBidCountUp, so the push baseline stays intact.
        /// </summary>
        public void DoHistoryData(TradeHistoryReplyData reply, KeyAction action)
        {
            var count = reply.data.Count;
            if (0 == count)
            {
                IsKeyOrPageUp = false;
                return;
            }
            double transacitonCount = reply.data[0].Item2[QuoteField.transaction_count].ValueAs<double>();
            if (!double.IsNaN(transacitonCount))
            {
                if (action.Equals(KeyAction.PageUp) || action.Equals(KeyAction.KeyUp))
                {
                    PreBidCountUp = (int)transacitonCount;
                }
            }
            if (KeyAction.None.Equals(action))
            {

                if (count > RequestCount)
                {
                    PreBidCount = (int)transacitonCount;
                    reply.data.RemoveAt(0);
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
            foreach (var i in reply.data)
            {
                SaveaDataToDir(i, action);
            }
            DoBigListSort();
        }

        /// <summary>
        /// Runs on the dispatcher: moves the window, clears the paging flag, then sends the
        /// selection on.
        /// </summary>
        private void DoReplyDataUI(KeyAction action)
        {
            GetFirstIndex(action);
            IsKeyOrPageUp = false;
            UpdateSelectChanged();
        }

        /// <summary>
        /// A reload shows the newest window, and KeyUp/KeyDown/PageUp shift by one or by a page
        /// through the clamping setter. Subscribe leaves the window where it is; ShowPushData moves
        /// it.
        /// </summary>
        private void GetFirstIndex(KeyAction action)
        {
            if (RowCount <= 0) return;
            switch (action)
            {
                case KeyAction.KeyUp:
                    FirstIndex -= 1;
                    break;
                case KeyAction.KeyDown:
                    FirstIndex += 1;
                    break;
                case KeyAction.PageUp:
                    {
                        FirstIndex -= RowCount;
                        break;
                    }
                case KeyAction.Subscribe:
                    break;
                default:
                    FirstIndex = GetBigDataListCount() - RowCount;
                    break;
            }
        }

        /// <summary>
        /// Id of the cache subscription, or -1 when there is none; cancelled in StopDataFeed and
        /// when CurTime changes date.
        /// </summary>
        private int SubScribeId = -1;

        /// <summary>
        /// Only the first record of a push is stored. It is appended without sorting, and because
        /// this runs on the UI thread, ShowPushData can update the grid directly.
        /// </summary>
        public void done_subscribe_data(PushData data, KeyAction action)
        {
            var reply_data = data as TransactionHistoryPushData;
            SaveaDataToDir(reply_data.data[0], action);
            ShowPushData();
        }
        /// <summary>
        /// Turns one record into a transaction_list and appends it under _sync. NaN fields become
        /// empty text. Any exception, such as a missing field, drops the record silently.
        /// </summary>
        public void SaveaDataToDir(Tuple<DateTime, Dictionary<Field, FieldValue>> i, KeyAction action)
        {
            lock (_sync)
            {
                try
                {
                    var key = i.Item1;
                    var value = new transaction_list("", "", "", "");
                    double price = i.Item2[QuoteField.latest].ValueAs<double>();
                    double volume = i.Item2[QuoteField.latest_transaction_volume].ValueAs<double>();
                    double bids = i.Item2[QuoteField.volclass].ValueAs<double>();
                    double transaction_count = i.Item2[QuoteField.transaction_count].ValueAs<double>();
                    string volume_text = String.Empty;
                    string price_text = String.Empty;
                    string bids_text = String.Empty;
                    string bidcount_text = String.Empty;
                    if (!double.IsNaN(price))
                    {
                        price_text = price.ToString();
                    }
                    if (!double.IsNaN(volume))
                    {
                        volume_text = volume.ToString();
                    }
                    if (!double.IsNaN(bids))
                    {
                        bids_text = bids.ToString();
                    }
                    if (!double.IsNaN(transaction_count))
                    {
                        bidcount_text = transaction_count.ToString();
                    }
                    value.m_bidscount = string.Empty;
                    // The trade count is the size of the change from the baseline for this
                    // direction, and the baseline then moves to this record.
                    if (!double.IsNaN(transaction_count))
                    {
                        var bidcount = Convert.ToInt32(transaction_count);
                        if (action.Equals(KeyAction.PageUp) || action.Equals(KeyAction.KeyUp))
                        {
                            var count = bidcount - PreBidCountUp;
                            PreBidCountUp = bidcount;
                            value.m_bidscount = Math.Abs(count).ToString();
                            value.BidCount = bidcount;
                        }
                        else
                        {
                            var count = bidcount - PreBidCount;
                            PreBidCount = bidcount;
                            value.m_bidscount = Math.Abs(count).ToString();
                            value.BidCount = bidcount;
                        }
                    }
                    if (key.ToString().Length >= 0)
                    {
                        var day_time = key.ToString("HH:mm");
                        value.m_time = day_time;
                        // A key in 1970 gets an empty time, so the row reads as blank.
                        if (key.Year == 1970)
                        {
                            value.m_time = "";
                        }
                    }

                    value.bids = bids.ToString();
                    int nVolume = 0;
                    if (volume_text != "")
                    {
                        nVolume = (int)volume;
                    }
                    value.Count = nVolume;

                    string tmp_count = string.Empty;
                    // Hong Kong and US volumes of 10000 or more are shown in thousands with
                    // integer division: 23456 becomes "23K". Futures and spot show the raw number;
                    // other markets use FieldTextConverter with the shares per unit.
                    if (_security.Market == Markets.HongkongStock || _security.Market == Markets.UsaNyse
                    || _security.Market == Markets.UsaAmes || _security.Market == Markets.UsaNasdaqQ
                    || _security.Market == Markets.UsaNasdaqS || _security.Market == Markets.HongkongStockG)
                    {
                        tmp_count = nVolume < 10000 ? nVolume.ToString() : (nVolume / 1000).ToString() + "K"; ;
                    }
                    else if (_security.Market.IsFutureOrSpot())
                    {
                        tmp_count = nVolume.ToString();
                    }
                    else
                    {
                        tmp_count = FieldTextConverter.get_volume(nVolume, security.Market.Info.ShareCountPerUnit);
                    }
                    // Integer division: 1500 shares at 100 per unit gives 15. A unit size that
                    // casts to 0 throws, and the catch drops the record.
                    value.Volume = nVolume / (int)security.Market.Info.ShareCountPerUnit;
                    value.m_count = tmp_count;

                    // Without a price the volume text is blanked too, so the row shows nothing.
                    if (price_text.Length == 0)
                    {
                        value.m_count = string.Empty;
                    }
                    value.m_price = price_text;
                    BigDataList.Add(new KeyValuePair<DateTime, transaction_list>(key, value));
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Follows the newest trades only if the window was at, or one behind, the end before this
        /// push. Example: 40 entries, 20 rows, FirstIndex 20; after the push changestart is 21 and
        /// FirstIndex moves to 21. If scrolled back, the banner shows instead.
        /// </summary>
        private void ShowPushData()
        {
            int changestart = GetBigDataListCount() - RowCount;
            int FirstRecord = FirstIndex;
            if (changestart <= 1 || FirstIndex == changestart - 1)
            {
                FirstIndex = GetBigDataListCount() - RowCount;
                // The setter has already redrawn the grid; the selection is sent on only when the
                // window actually moved.
                if (FirstRecord == FirstIndex) return;
                UpdateSelectChanged();
            }
            else
            {
                ShowTipMessage();
            }
        }

        /// <summary>
        /// Slides the banner up from its own height to 0 over one second; a banner already showing
        /// is not animated again.
        /// </summary>
        private void ShowTipMessage()
        {
            if (Tipborder.Visibility == Visibility.Visible)
            {
                return;
            }
            Tipborder.Visibility = Visibility.Visible;
            TranslateTransform transform = new TranslateTransform();
            DoubleAnimation animation = new DoubleAnimation();
            Duration duration = new Duration(TimeSpan.FromSeconds(1));
            Tipborder.RenderTransform = transform;
            transform.Y = Tipborder.ActualHeight;
            animation.To = 0;
            animation.Duration = duration;
            transform.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        /// <summary>
        /// Writes RowCount rows from CacheIndex on, and rows past the list length get blank values.
        /// It is called under _sync from the FirstIndex setter. The banner hides once the window
        /// reaches the newest entries.
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, transaction_list>> DataList)
        {
            if (_data_table.Rows.Count <= 0) return;

            int countDatalist = DataList.Count;
            for (int i = 0; i < RowCount; i++)
            {
                DataRow dr = _data_table.Rows[i];
                if (dr == null) return;
                if (i < countDatalist)
                {
                    insert_to_dr(DataList[i + CacheIndex].Value, dr);
                }
                else
                {
                    insert_to_dr(new transaction_list("", "", "", ""), dr);
                }
            }
            if (FirstIndex == GetBigDataListCount() - RowCount)
            {
                Tipborder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Does nothing until a size change has given RowCount a value. In cache mode it resets the
        /// list and sets CurTime to the default, so the next real date assignment reloads.
        /// </summary>
        public override void StartDataFeed()
        {
            if (RowCount == 0) return;
            if (IsDataFromSuperTradeCache)
            {
                ClearBigList();
                CurTime = new DateTime();
            }
            RequestAllStart();
        }

        /// <summary>
        /// Cancels the cache subscription, both requests and the push subscription, then clears the
        /// list and the initial-load baselines.
        /// </summary>
        public override void StopDataFeed()
        {
            if (SubScribeId > 0)
            {
                SuperTradeCache.instance.CancelSubscribe(SubScribeId);
                SubScribeId = -1;
            }
            if (_history_requestor != null)
            {
                _history_requestor.Cancel();
            }
            if (_pre_close_requestor != null)
            {
                _pre_close_requestor.Cancel();
                _pre_close_requestor = null;
            }
            if (_history_subscriptor != null)
            {
                _history_subscriptor.Cancel();
                _history_subscriptor = null;
            }
            ClearBigList();
            Tipborder.Visibility = Visibility.Collapsed;
            PreBidCount = 0;
            RequestCount = 0;
            OldSelectIndex = 0;
        }
        /// <summary>
        /// Blanks the visible rows; BigDataList is left alone.
        /// </summary>
        private void ClearAllRowData()
        {
            foreach (DataRow dr in _data_table.Rows)
            {
                insert_to_dr(new transaction_list("", "", "", ""), dr);
            }
        }
        /// <summary>
        /// Reloads only for a two-character market code that appears in this security's market text
        /// starting at its second character.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !_security.IsBad)
            {
                if (_security.Market.ToString().IndexOf(market) == 1)
                {
                    ClearAllRowData();
                    RequestAllStart();
                }
            }
        }

        public void ShowHeader()
        {
            _data_grid.HeadersVisibility = DataGridHeadersVisibility.Column;
        }

        /// <summary>
        /// Brief mode sets the font to 12 and a fixed row height. Other modes leave both as they
        /// are.
        /// </summary>
        public WidgetMode mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                if (_mode == WidgetMode.Brief)
                {
                    TextElement.SetFontSize(this, 12);
                    _data_grid.RowHeight = DefaultLayout.BriefHeight;
                }
            }
        }

        public bool IsDataFromSuperTradeCache
        {
            get { return _IsDataFromSuperTradeCache; }
            set { _IsDataFromSuperTradeCache = value; }
        }

        /// <summary>
        /// Linear search for the first entry whose time equals the _CurTime field; returns Count
        /// when there is none.
        /// </summary>
        private int GetBigDataListCurIndex(DateTime time)
        {
            lock (_sync)
            {
                int index = 0;
                foreach (var i in BigDataList)
                {
                    if (i.Key == _CurTime)
                    {
                        break;
                    }
                    index++;
                }
                return index;
            }
        }

        /// <summary>
        /// If the entry is visible, its row is selected. Otherwise the window jumps to it through
        /// the clamping setter and the offset is selected. Example: index 95, 100 entries, 20 rows:
        /// FirstIndex clamps to 80 and row 15 is selected.
        /// </summary>
        private void SelectedCurTime()
        {
            var realindex = GetBigDataListCurIndex(_CurTime);
            if (realindex >= FirstIndex && realindex < FirstIndex + _data_grid.Items.Count)
            {
                _data_grid.SelectedIndex = realindex - FirstIndex;
            }
            else
            {
                FirstIndex = realindex;
                if (realindex - FirstIndex >= 0)
                {
                    _data_grid.SelectedIndex = realindex - FirstIndex;
                }
                else
                {
                    _data_grid.SelectedIndex = 0;
                }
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
    }
}
