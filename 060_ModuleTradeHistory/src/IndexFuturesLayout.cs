/*
 * Shows a scrolling list of individual trades for one security in a WPF DataGrid whose row count
 * follows the control's height. Setting a security or starting the feed first fetches a reference
 * price, then the latest RowCount trades, and then subscribes to pushed trades. Every accepted
 * record is cached in BigDataList, which is re-sorted by time after each history reply. FirstIndex
 * is the window into that cache: assigning it clamps the value and copies RowCount records into
 * the fixed-size DataTable behind the grid. Keys, the mouse wheel and page keys move the selection
 * or the window, and scrolling past the oldest cached record requests an earlier batch. A pushed
 * trade moves the view when the view sits at the end; otherwise a sliding tip appears.
 */
namespace Module.TradeHistory
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Quotes;
    using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
    using TradeHistoryReplyData = Weldalio.Sdk.Quotes.TradeHistoryReplyData;
    using Theme = Weldalio.UI.Theme;
    using Weldalio.UI.Controls;
    using Weldalio.DataModel.Business;
    using Weldalio.Sdk.ModuleModel;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Weldalio.Core;


    /// <summary>
    /// Implements ISecuritySettable so the host can switch the shown security. The widget owns its
    /// requestors and subscription and cancels them in StopDataFeed.
    /// </summary>
    class IndexFuturesLayout : Widget, ISecuritySettable
    {
        /// <summary>
        /// Each of these values is used as the DataTable column name, the binding path and the
        /// header text. The AutoGeneratingColumn handler finds a column's config by comparing
        /// against them.
        /// </summary>
        private const string DEAL_TIME = "时间";
        private const string PRICE = "成交";
        private const string COUNT = "现量";
        private const string OPEN = "开";
        private const string PING = "平";
        private const string PROPERTY = "性质";

        /// <summary>
        /// The order here fixes the DataTable column order, and so the grid column indices 0–5 that
        /// ResizeColumnWidth addresses directly. Each width is the base that the market-specific
        /// layouts add to.
        /// </summary>
        private static readonly column_config[] _column_configs = new column_config[]{
            //name需要为中文,不需要rows
            new column_config(){name=DEAL_TIME,width=61},
            new column_config(){name=PRICE,width=55},
            new column_config(){name=COUNT,width=45},
            new column_config(){name=OPEN,width=30},
            new column_config(){name=PING,width=30},
            new column_config(){name=PROPERTY,width=40},
        };


        /// <summary>
        /// The same fields are used for the history snapshot, the backward requests and the push
        /// subscription. SaveaDataToDir reads latest, volclass, latest_transaction_volume and
        /// position_increase from each record.
        /// </summary>
        private static readonly Field[] TradeFields = new Field[]{
             QuoteField.date_time,
             QuoteField.latest,
             QuoteField.volclass,
             QuoteField.latest_transaction_volume,
             QuoteField.position_increase,
             QuoteField.transaction_count

            };
        
        /// <summary>
        /// Reference price that each trade price is compared with to pick the rise or fall brush.
        /// RequestAllStart sets it from the realtime reply; if both candidate prices are NaN, the
        /// previous security's value stays.
        /// </summary>
        private double _pre_settlement;
        /// <summary>
        /// Minimum row height in pixels. ResizeCloumnHeight divides the available height by it to
        /// get RowCount.
        /// </summary>
        private const double row_height = 25.0;
        private TransactionHistorySubscriptor _history_subscriptor;


        /// <summary>
        /// Only one history request is kept: each new request cancels the previous requestor before
        /// sending.
        /// </summary>
        private Requestor _history_requestor;
        private Requestor _pre_close_requestor;
        private Security _security = Security.BadSecurity;

        //保存未经过转置的数据
        private List<KeyValuePair<System.DateTime, row_item_data>> BigDataList = new List<KeyValuePair<DateTime, row_item_data>>();


        /// <summary>
        /// Tip shown over the bottom of the grid when a pushed trade arrives while the view is away
        /// from the newest rows. Clicking it jumps to the end (see the constructor).
        /// </summary>
        TextBlock TipBlock  = new TextBlock { Padding = new Thickness(5,2,5,2)  , Text = "有新的成交信息，点击查看" };
        Border Tipborder = new Border
        {
            CornerRadius = new CornerRadius(3),
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Bottom,
            Visibility = Visibility.Hidden
            
        };

        readonly DataGrid _data_grid = new DataGrid();
        readonly DataTable _data_table = new DataTable();

        int StepCount = 11;
        /// <summary>
        /// RowCount is the number of visible rows derived from the height. PreRowCount keeps the
        /// previous value so OnSizeChanged can tell whether the grid grew.
        /// </summary>
        int PreRowCount = 0;
        int RowCount = 0;
        /// <summary>
        /// Number of records the last history request asked for. DoHistoryData compares a backward
        /// reply's size with it to decide which edge records to drop.
        /// </summary>
        int RequestCount = 0;
        
        int _FirstIndex = 0;

        /// <summary>
        /// True while a backward (older records) request is pending. Up and wheel-up are ignored
        /// meanwhile so repeated presses don't stack requests; DoHistoryData clears it.
        /// </summary>
        bool IsKeyOrPageUp = false;

        //从那一个位置开始显示

        int FirstIndex
        {
            get { return _FirstIndex; }
            set
            {
                // Clamps to the range 0..Count−RowCount, with Max applied last so a cache shorter
                // than the view yields 0. With 100 cached and 20 rows, 90 becomes 80 and −5
                // becomes 0. With 10 cached and 20 rows, any value becomes 0. Every assignment
                // redraws, even when the value is unchanged.
                _FirstIndex = Math.Max(0, Math.Min(value,BigDataList.Count - RowCount));
                ShowDataToView(_FirstIndex, BigDataList);
            }
        }

        /// <summary>
        /// Columns and the DataTable are built right away. RowCount stays 0 until the first
        /// SizeChanged with a nonzero size, so nothing is requested before layout.
        /// </summary>
        public IndexFuturesLayout(ViewableModule parentModule)
            : base(parentModule)
        {           
            InitDataGrid();
            SizeChanged += (sender, e) => OnSizeChanged();
            Loaded += (sender, e) =>
            {
                 // Columns exist only after the bound grid has generated them, so widths are
                 // applied once loaded. ResizeColumnWidth does nothing while fewer than six
                 // columns exist.
                 ResizeColumnWidth();
            };

            Tipborder.SetBackgroundKey("Brush.ControlPressed");
            TipBlock.SetForegroundKey("Brush.Text");
            Tipborder.Child = TipBlock;
            Tipborder.PreviewMouseDown += (sender, e) => 
            {
                // Jumps to the newest rows. The FirstIndex setter redraws, and ShowDataToView
                // hides the tip once the window is at the end.
                FirstIndex = BigDataList.Count - RowCount;
            };
        }

        void OnSizeChanged()
        {
            // A collapsed or not yet measured control would give zero rows, so the whole recount
            // is skipped.
            if (ActualHeight == 0 || ActualWidth == 0)
                return;
            
            // RowCount must be recomputed before the table is resized and before the
            // fetch-or-scroll decision below reads it.
            ResizeCloumnHeight();

            ResizeColumnWidth();
            //resize DataTable
            InitDataTable();

            // If the view grew and the cache can't fill it, everything is requested again for the
            // new RowCount; otherwise the window is pinned to the newest records. Example: going
            // from 10 to 14 rows with 12 cached refetches; going from 14 to 10 rows with 12 cached
            // sets FirstIndex to 2.
            if (RowCount > PreRowCount && BigDataList.Count < RowCount)    
            {
                RequestAllStart();
            }
            else
            {
                FirstIndex = BigDataList.Count - RowCount;
            }
                

            
            PreRowCount = RowCount;
        }

        /// <summary>
        /// Grows or shrinks the table to exactly RowCount rows, removing from the end. New rows get
        /// blank values of their column types, so every cell holds a typed value rather than
        /// DBNull.
        /// </summary>
        private void InitDataTable()
        {
            while (_data_table.Rows.Count < RowCount)
            {
                _data_table.Rows.Add();
                DataRow dr = _data_table.Rows[_data_table.Rows.Count - 1];
                dr[DEAL_TIME] = new RowValue("","",null,new Thickness(0),null);
                dr[PRICE] = new item_data_value("",null);
                dr[COUNT] = new RowValue("","",null,new Thickness(0),null);
                dr[OPEN] = new item_data_value("", null);
                dr[PING] = new item_data_value("", null);
                dr[PROPERTY] = new item_data_value("", null);
            }


            while (_data_table.Rows.Count > RowCount)
            {
                _data_table.Rows.RemoveAt(_data_table.Rows.Count - 1);
            }


        }

        /// <summary>
        /// The column handler is registered before ItemsSource is set, so every generated column
        /// passes through it.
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


            _data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                column_config conf = _column_configs.Where(item => item.name == e.PropertyName).ToArray()[0];
                var column = new DataGridTextColumn();
                
                var cell_style = Theme.MakeCellStyleCopy();
                var element_style = new Style(typeof(TextBlock));
                element_style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                var binding = new Binding(e.PropertyName);
                column.Binding = binding;
                var dchr = new DataGridColumnHeader();
                dchr.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                dchr.SetValue(Control.BorderThicknessProperty, new Thickness(1)); //未找到取消字母的方法，只能用边框遮住 
                dchr.Content = e.PropertyName;
                column.Header = dchr;
                // COUNT and DEAL_TIME get template columns from the helper methods, which replace
                // e.Column. The text column prepared above is discarded for them.
                if (e.PropertyName == COUNT)
                {
                    bind_template_column(e);
                    return;
                }
                if(e.PropertyName == DEAL_TIME)
                {
                    BindTemplateColumnWithTime(e,conf.width);
                    return;
                }

                // The remaining columns (price, OPEN, PING, PROPERTY) are right-aligned text.
                // Their foreground is derived from the same cell value through
                // transaction_color_convert.
                element_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                element_style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));

                var foreground_binding = new Binding(e.PropertyName);
                var converter = new transaction_color_convert();
                foreground_binding.Converter = converter;
                converter.type_id = 0;


                if (e.PropertyName != DEAL_TIME)
                {
                    cell_style.Setters.Add(new Setter(Control.ForegroundProperty, foreground_binding));
                }
                column.Width = conf.width;

                column.CellStyle = cell_style;
                column.ElementStyle = element_style;

                e.Column = column;

            };

            _data_grid.LostFocus += (sender, e) =>
            {
                if(_data_grid.Items.Count>0 && _data_grid.SelectedIndex>= 0)//必须要增加条件判断，不然会出现奇怪的闪白色(已写bug反馈)
                    _data_grid.SelectedIndex = -1;
            };

            // Preview handlers run before the grid's own key and wheel handling, so the widget
            // moves through the cache instead of the grid scrolling itself.
            _data_grid.PreviewKeyDown += new KeyEventHandler(GridKeyDown);
            _data_grid.PreviewMouseWheel += new MouseWheelEventHandler(OnMouseWheel);

            // Columns are added in config order, and that becomes the grid column order.
            foreach (column_config config in _column_configs)
            {
                if (config.name.Equals(COUNT) || config.name.Equals(DEAL_TIME))
                {
                    _data_table.Columns.Add(new DataColumn(config.name, typeof(RowValue)));  //现量带有特殊标志，判定是主动买入等
                }
                else
                {
                    _data_table.Columns.Add(new DataColumn(config.name, typeof(item_data_value)));
                }

            }
            // Binding to DefaultView triggers column generation from the six DataColumns.
            _data_grid.ItemsSource = _data_table.DefaultView;
         
            
        }


        /// <summary>
        /// Left and Right are swallowed. PageUp and PageDown move by the number of grid rows and
        /// are marked handled. Up and Down are left unhandled, so after DoKeyUp or DoKeyDown runs
        /// the event still reaches the grid.
        /// </summary>
        void GridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
                e.Handled = true;
            else if (e.Key == Key.PageUp)
            {
                DoKeyUp(_data_grid.Items.Count);
                e.Handled = true;
            }
            else if (e.Key == Key.PageDown)
            {
                DoKeyDown(_data_grid.Items.Count);
                e.Handled = true;
            }
            else if (e.Key == Key.Up && !IsKeyOrPageUp)
            {
                DoKeyUp(1);

            }
            else if (e.Key == Key.Down)
            {
                DoKeyDown(1);
            }
        }

        void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The two values only tag the wheel direction: negative Delta leads to DoKeyDown,
            // positive to DoKeyUp.
            int delta = e.Delta < 0 ? 8 + 3 * 6 : 8 + 16;
            int count = 1;
            // With no selection, row 0 is selected and the grid focused, giving the movement below
            // a starting row.
            if (_data_grid.SelectedIndex < 0)
            {
                _data_grid.SelectedIndex = 0;
                _data_grid.Focus();
            }

            // Caps the step below RowCount; with a single visible row the step becomes 0.
            if (count >= RowCount)
                count = RowCount - 1;

            
            // Wheel-up is ignored while a backward request is pending, the same as the Up key.
            if(delta == 8 + 16 && !IsKeyOrPageUp)
            {               
                DoKeyUp(count);               
            }
            else if (delta == 8 + 3 * 6)
            {
                DoKeyDown(count);
            }
        }

        //与上和与下的区别是上需要请求数据，因为Seletec等于
        //_data_grid.SelectedIndex ，FirstIndex 都为零的时候，
        //数据没用发生改变，需要请求数据
        void DoKeyUp(int count)
        {
            // Three cases. If the selection can move count rows up inside the view, it just moves:
            // selection 3 with count 1 gives 2. At the very top of the cache (selection 0,
            // FirstIndex 0), older records are requested. Otherwise the selection goes to row 0
            // and the window scrolls back by count, clamped at 0. Example: PageUp with 20 rows,
            // selection 5 and FirstIndex 50 gives FirstIndex 30.
            if (_data_grid.SelectedIndex > count - 1)
            {
                _data_grid.SelectedIndex -= count;
            }
            else if (_data_grid.SelectedIndex == 0 && FirstIndex == 0)
            {
                // A blank last row means the cache didn't fill the view, so no older records are
                // fetched.
                if (_data_table.Rows[RowCount - 1][DEAL_TIME].ToString() == "") //表格数据为空
                {
                    return;
                }
                
                if (BigDataList.Count <= 0)
                {
                    return;
                }
                // Set before sending so further Up and wheel-up presses are ignored until
                // DoHistoryData finishes.
                IsKeyOrPageUp = true;

                // Anchored at the timestamp of BigDataList[0], the oldest entry since FirstIndex
                // is 0 here. It asks for two more records than the grid shows; RequestCount keeps
                // that size for trimming the reply.
                var args = new TradeHistoryRequestArgs(_security, BigDataList[FirstIndex].Key, _data_grid.Items.Count + 2, TradeFields);
                RequestCount = _data_grid.Items.Count + 2;
                if (_history_requestor != null)
                    _history_requestor.Cancel();
                _history_requestor = DataService.Current.Provider.SendRequest(args);
                _history_requestor.RequestReplied((_, data) => DoHistoryData(data as TradeHistoryReplyData, KeyAction.KeyUp));
                               
            }
            else
            {
                _data_grid.SelectedIndex = 0;
                // Row 0 is selected first and then the window moves back, so the selection stays
                // at the top row.
                FirstIndex -= count;
            }
        }

        void DoKeyDown(int count)
        {
            
                // Moves the selection while it stays within RowCount rows; otherwise scrolls
                // forward by count, and the setter clamps at the newest record. No request is made
                // here.
                if (_data_grid.SelectedIndex + count < RowCount)
                {
                    _data_grid.SelectedIndex += count;
                }
                else
                {
                    FirstIndex += count;
                }
        }

        #region ISecuritySettable Members

        /// <summary>
        /// Explicit interface member forwarding to the public security property, so both paths run
        /// the same setter.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get { return _security; }
            set
            {
                // Assigning the same security again does nothing, so no refetch happens.
                if (value == _security)
                    return;

                _security = value;
                _data_grid.UnselectAll();
                Tipborder.Visibility = Visibility.Hidden;
                // While the widget is hidden, only the field and selection change and no request
                // is sent.
                if (IsVisible)
                {
                    ResizeColumnWidth();
                    RequestAllStart();
                }
            }
        }

        #endregion

        private void ResizeColumnWidth()
        {
            // Runs only once all six columns exist. Indices follow the _column_configs order:
            // time, price, COUNT, OPEN, PING, PROPERTY. Hidden columns also get width 0 so they
            // take no space.
            if (_data_grid.Columns.Count > 5)
            {
                // Foreign futures: time, price and COUNT are widened; OPEN, PING and PROPERTY are
                // hidden.
                if (_security.Market == Markets.ForeignFutures)
                {
                    _data_grid.Columns[0].Width = _column_configs[0].width + 30;
                    _data_grid.Columns[1].Width = _column_configs[1].width + 35;
                    _data_grid.Columns[2].Width = _column_configs[2].width + 35;
               
                    _data_grid.Columns[3].Width = 0;
                    _data_grid.Columns[4].Width = 0;
                    _data_grid.Columns[5].Width = 0;

                     _data_grid.Columns[2].Visibility = Visibility.Visible;
                    _data_grid.Columns[3].Visibility = Visibility.Hidden;
                    _data_grid.Columns[4].Visibility = Visibility.Hidden;
                    _data_grid.Columns[5].Visibility = Visibility.Hidden;


                }
                else if (_security.Market.IsOneOf(Markets.ShangHaiFutures,
                                                  Markets.DaLianFutures,
                                                  Markets.ZhengZhouFutures))
                {
            
                    // Shanghai, Dalian and Zhengzhou futures: the first five columns at base width
                    // + 8, PROPERTY hidden.
                    _data_grid.Columns[0].Width = _column_configs[0].width + 8;
                    _data_grid.Columns[1].Width = _column_configs[1].width + 8;
                    _data_grid.Columns[2].Width = _column_configs[2].width + 8;
                    _data_grid.Columns[3].Width = _column_configs[3].width + 8;
                    _data_grid.Columns[4].Width = _column_configs[4].width + 8;
                    _data_grid.Columns[5].Width = 0;


                    _data_grid.Columns[2].Visibility = Visibility.Visible;
                    _data_grid.Columns[3].Visibility = Visibility.Visible;
                    _data_grid.Columns[4].Visibility = Visibility.Visible;
                    _data_grid.Columns[5].Visibility = Visibility.Hidden;
                }
                else if (_security.Market == Markets.PreciousMetal)
                {
                    
                    // Precious metal: only time and price are shown, both widened.
                    _data_grid.Columns[0].Width =_column_configs[0].width + 75;
                    _data_grid.Columns[1].Width = _column_configs[1].width + 70;
                    _data_grid.Columns[2].Width = 0;
                    _data_grid.Columns[3].Width = 0;
                    _data_grid.Columns[4].Width = 0;
                    _data_grid.Columns[5].Width = 0;

                    _data_grid.Columns[2].Visibility = Visibility.Hidden;
                    _data_grid.Columns[3].Visibility = Visibility.Hidden;
                    _data_grid.Columns[4].Visibility = Visibility.Hidden;
                    _data_grid.Columns[5].Visibility = Visibility.Hidden;
                
                }
                else
                {
                    // Any other market: base widths, all columns visible.
                    for (int i = 0; i < _data_grid.Columns.Count; i++)
                    {
                        _data_grid.Columns[i].Width = _column_configs[i].width;
                    }

                    _data_grid.Columns[2].Visibility = Visibility.Visible;
                    _data_grid.Columns[3].Visibility = Visibility.Visible;
                    _data_grid.Columns[4].Visibility = Visibility.Visible;
                    _data_grid.Columns[5].Visibility = Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Starts from scratch: StopDataFeed cancels everything and clears the cache. The reference
        /// price is fetched before the history request, so rows are colored against the new
        /// security's price.
        /// </summary>
        public void RequestAllStart()
        {
            StopDataFeed();
            if (Security.IsNullOrBad(security) || RowCount <= 0)
                return;
            
            //********************pre_close
            var args = new RealtimeRequestArgs(new[] { security }, new QuoteField[] { QuoteField.pre_settlement, QuoteField.prev_close });
            _pre_close_requestor = DataService.Current.Provider.SendRequest(args);
            _pre_close_requestor.RequestReplied((_, data) =>
            {
                var realtimeReply = data as RealtimeReplyData;
                
                // A reply that lacks the current security is ignored, and then no history request
                // follows.
                if (!realtimeReply.data.ContainsKey(_security))
                    return;
                
                double prev_close = realtimeReply.data[_security][QuoteField.prev_close].ValueAs<double>();
                double prev_settlement = realtimeReply.data[_security][QuoteField.pre_settlement].ValueAs<double>();
                // Futures and spot markets prefer the pre-settlement price. Other markets, or a
                // NaN settlement, fall back to the previous close; if both are NaN the old value
                // stays.
                if (_security.Market.IsFutureOrSpot() && !double.IsNaN(prev_settlement) )
                {
                    _pre_settlement = prev_settlement;
                }
                else
                {
                    if(!double.IsNaN(prev_close))
                    {
                        _pre_settlement = prev_close;
                    }
                }
                // History and subscription start only after the reference price has arrived.
                request_transaction_history_data();
                
            });
        }



        /// <summary>
        /// Fetches the newest RowCount records; the reply is handled as KeyAction.None, which jumps
        /// to the end. It also replaces any subscription with one whose pushes are delivered on the
        /// UI thread.
        /// </summary>
        private void request_transaction_history_data()
        {
            var args = new TradeHistoryRequestArgs(_security, RowCount, TradeFields);
            
            RequestCount = RowCount;
            if (_history_requestor != null)
                _history_requestor.Cancel();

            _history_requestor = DataService.Current.Provider.SendRequest(args);
            _history_requestor.RequestReplied((_, data) => DoHistoryData(data as TradeHistoryReplyData,KeyAction.None));


            var subs_args = new TransactionHistorySubscriptionArgs("index_futures_page.subscribe", _security, TradeFields);

            if (_history_subscriptor != null)
            {
                _history_subscriptor.Cancel();
                _history_subscriptor = null;
            }
              
            _history_subscriptor = DataService.Current.Provider.SendSubscription(subs_args).SetPushHandlerByUiThread(
                 (_, data) => done_subscribe_data(data, KeyAction.Subscribe)
            ) as TransactionHistorySubscriptor;
           
        }

       
        public void DoHistoryData(TradeHistoryReplyData reply,KeyAction action)
        {
            // Re-posts itself to the UI thread when called elsewhere, because it mutates
            // BigDataList and the DataTable.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => DoHistoryData(reply, action)));
                return;
            }
            int count_before = reply.data.Count; //查询出来的数量
            int DataCount = 0;
            int i = reply.data.Count;

            // Empty reply: the pending flag is cleared. For the initial load the view is redrawn
            // at 0, which shows blank rows when the cache is empty.
            if(i == 0)
            {
                IsKeyOrPageUp = false;
                if (action == KeyAction.None)
                {
                    FirstIndex = 0;
                }

                return;
            }
            // Backward replies are trimmed: the last record is always dropped, and the first too
            // when the reply is full. With 20 rows the request asks for 22; a full reply adds 20
            // records, while a reply of 10 adds 9.
            if ((action == KeyAction.KeyUp || action == KeyAction.PageUp))
            {
                if(i >= RequestCount)
                {
                    reply.data.RemoveAt(0);
                }
                reply.data.RemoveAt(reply.data.Count - 1);
            }

            //将数据保存到列表里面
            foreach (var row in reply.data)
            {
                // DataCount counts only accepted records; GetFirstIndex uses it for KeyUp.
                if (SaveaDataToDir(row,action))
                    DataCount++;
            }

            // Records from backward requests were appended at the end, so the cache is re-sorted
            // by full timestamp to keep index 0 the oldest.
            BigDataList = BigDataList.OrderBy(c => c.Key).ToList() ;


            // FirstIndex is moved in a later dispatcher turn, after the list above is sorted.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Uses DataCount to place the window for KeyUp, and jumps to the end for the
                // initial load.
                GetFirstIndex(action, DataCount);
                
                IsKeyOrPageUp = false;
            })); 
        }


        public void done_subscribe_data(PushData data, KeyAction action)
        {
            // Only the first record of each push is used, and it is appended without re-sorting. A
            // rejected record (NaN volume outside precious metals) changes nothing on screen.
            var pushData = data as TransactionHistoryPushData;
            //保存返回来的数据
            if (SaveaDataToDir(pushData.data[0],action))
            {
                ShowPushData();
            }
            

        }

        private void ShowPushData()
        {
            // FirstIndexPosition is the end position after the new record. Example with 20 rows:
            // the cache grows to 51, giving 31. A view at the old end (30) follows to 31; a view
            // at 10 stays and the tip appears. When the cache barely exceeds the view (position 1
            // or less), the view always follows.
            int FirstIndexPosition = BigDataList.Count - RowCount;

            if(FirstIndexPosition <= 1)
            {
                FirstIndex = BigDataList.Count - RowCount;
            }
            else if(FirstIndex == FirstIndexPosition-1 )
            {
                FirstIndex = BigDataList.Count - RowCount;
            }
            else
            {
                ShowTipMessage();
            }
        }

        private void ShowTipMessage()
        {
            // Avoids restarting the slide while the tip is already showing.
            if (Visibility.Visible == Tipborder.Visibility)
                return; ;

            Tipborder.Visibility = Visibility.Visible;

            TranslateTransform transform = new TranslateTransform();
            DoubleAnimation animation = new DoubleAnimation();
            Duration duration = new Duration(TimeSpan.FromSeconds(1));
            Tipborder.RenderTransform = transform;
            // Starts one tip height below its resting place and slides up to 0 over one second.
            transform.Y = Tipborder.ActualHeight;
            animation.To = 0;
            animation.Duration = duration;
            transform.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        /// <summary>
        /// Runs after the sort in DoHistoryData. For KeyUp, the DataCount older records now sit
        /// before the old top row. With FirstIndex 0 and 20 added, the window moves to 19, showing
        /// one new record above the previous top row. Subscribe leaves the window alone; None and
        /// any unlisted action jump to the newest rows.
        /// </summary>
        private void GetFirstIndex(KeyAction action,int datacount)
        {
            if (RowCount > 0)
            {
              switch (action)
                {
                    case KeyAction.KeyUp:
                        FirstIndex = FirstIndex + datacount - 1;
                        break;
                    case KeyAction.KeyDown:
                        FirstIndex += 1;
                        break;
                    case KeyAction.PageUp:
                        FirstIndex -= RowCount;
                        break;
                    case KeyAction.Subscribe:
                        
                        break;
                    default:
                       FirstIndex = BigDataList.Count - RowCount;
                        break;
                }
            }
            
        }

        //获取数据
        public bool SaveaDataToDir(Tuple<DateTime, Dictionary<Field, FieldValue>> i, KeyAction action)
        {
            // The full DateTime is the cache key used for sorting and as the anchor of backward
            // requests; the row keeps only the HH:mm:ss text.
            DateTime qpu  = i.Item1;

            row_item_data item = new row_item_data
            {
                time = i.Item1.ToString("HH:mm:ss"),
                latest = i.Item2[QuoteField.latest].ValueAs<double>() ,
                volclass = i.Item2[QuoteField.volclass].ValueAs<double>(),
                latest_transaction_volume = i.Item2[QuoteField.latest_transaction_volume].ValueAs<double>(),
                position_increase = i.Item2[QuoteField.position_increase].ValueAs<double>(),

            };
            // Records without a trade volume are rejected, except in the precious-metal market,
            // where they are kept.
            if (double.IsNaN(item.latest_transaction_volume))
            {
                if (security.Market.IsNotOneOf(Markets.PreciousMetal))
                {
                    return false;
                }
            }

            //创建时间=>value  的键值对
            BigDataList.Add(new KeyValuePair<DateTime, row_item_data>(qpu, item));

            return true;
        }

        
        //显示数据
        void ShowDataToView(int CacheIndex, List<KeyValuePair<DateTime, row_item_data>> DataList)
        {
            // Nothing is drawn before InitDataTable has created rows.
            if (_data_table.Rows.Count <= 0)
                return;

            //插入view的数据
            int DataListCount = DataList.Count;
            // Fills all RowCount table rows starting at CacheIndex. Rows past the cache size get
            // an IsBad item, which insert_to_dr turns into blank cells.
            for (int i = 0; i < RowCount; i++)
            {
                DataRow dr = _data_table.Rows[i];

                if (dr == null)
                    return;

                if (i < DataListCount)
                {
                    insert_to_dr(DataList[CacheIndex + i].Value, dr);
                }
                else
                {
                    //插入空值
                    row_item_data test = new row_item_data
                    {
                        time = "",
                        latest = 0.0,
                        volclass = 0.0,
                        latest_transaction_volume = 0.0,
                        position_increase = 0.0,
                    };

                    test.IsBad = true;
                    insert_to_dr(test, dr);
                }

            }

            // Reaching the newest rows hides the tip, whichever path moved the window.
            if(FirstIndex == (BigDataList.Count - RowCount))
            {
                Tipborder.Visibility = Visibility.Hidden;
            }

          }


        private void insert_to_dr(row_item_data item, DataRow dr)
        {
            // Any exception while filling the row is swallowed, leaving whatever cells were
            // already written.
            try
            {
                if (item.IsBad)
                {
                    dr[DEAL_TIME] = new RowValue("", "", null, new Thickness(0), null);
                    dr[PRICE] = new item_data_value("", null);
                    dr[COUNT] = new RowValue("", "", null, new Thickness(0),null);
                    dr[OPEN] = new item_data_value("", null);
                    dr[PING] = new item_data_value("", null);
                    dr[PROPERTY] = new item_data_value("", null);
                    return;
                }

                string time = item.time;
                double chengjiao = item.latest;
                int bids = (int)item.volclass;
                double xianliang = item.latest_transaction_volume;
                double change = item.position_increase;

                // Splits the current volume into opened and closed lots using the position change:
                // open = (vol + change)/2 and close = (vol − change)/2. Vol 10 with change 4 gives
                // 7 and 3. The 1e-07 pushes exact halves past Math.Round's default round-to-even:
                // vol 5 with change 0 gives 2.5, which becomes 3 for both instead of 2.
                double open = Math.Round((xianliang + change) / 2 + 1e-07);
                double close = Math.Round((xianliang - change) / 2 + 1e-07);

                string idle_direction = string.Empty;
                // The PROPERTY label depends on the sign of the position change and on volclass.
                // With a positive or negative change, volclass 0, below 4 (1–3 or negative), and 4
                // or more each pick a different label. A zero change gives a single label.
                if (change > 0)
                {
                    if (bids == 0)
                    {
                        idle_direction = "双开";
                    }
                    else if (bids < 4)
                    {
                        idle_direction = "空开";
                    }
                    else
                    {
                        idle_direction = "多开";
                    }
                }
                else if (change < 0)
                {
                    if (bids == 0)
                    {
                        idle_direction = "双平";
                    }
                    else if (bids < 4)
                    {
                        idle_direction = "多平";
                    }
                    else
                    {
                        idle_direction = "空平";
                    }
                }
                else
                {
                    idle_direction = "换手";
                }

                // The price color compares with _pre_settlement: above uses Brush.Rise, below uses
                // Brush.Fall, and equal keeps the highlight brush.
                string abc = "Brush.TextHighlight";//标准色
                if (chengjiao > _pre_settlement) //每次判定上驻色还是下驻色，当改变state的时候，这不会改变
                {
                    abc = "Brush.Rise";
                }
                else if (chengjiao < _pre_settlement)
                {
                    abc = "Brush.Fall";
                }


                string direction_color = "Brush.TextHighlight";
                // volclass 5 and 1 color the COUNT and PROPERTY cells; any other value, including
                // 0, keeps the highlight brush.
                if (bids == 5) //多
                {
                    
                    direction_color = "Brush.Rise";
                }
                else if (bids == 1) //空
                {
                    
                    direction_color = "Brush.Fall";
                }

                
                dr[DEAL_TIME] = new RowValue("", time, null, new Thickness(0), null);
                // Price uses the security's decimal count; COUNT, OPEN and PING are whole numbers.
                dr[PRICE] = new item_data_value(chengjiao.ToString("F" + _security.GetCodeDecimal()), abc);
                dr[COUNT] = new RowValue(xianliang.ToString("F0"), "", getmark(bids), new Thickness(0),  direction_color);
                dr[OPEN] = new item_data_value(open.ToString("F0"), "Brush.Macro");
                dr[PING] = new item_data_value(close.ToString("F0"), "Brush.Macro");
                dr[PROPERTY] = new item_data_value(idle_direction, direction_color);
            }
            catch (Exception)
            {
            }
            
        }

        public void ResizeCloumnHeight()
        {
            double height = base.ActualHeight;
            // 30 pixels are reserved for the header. Example: ActualHeight 300 leaves 270, giving
            // 10 rows (270/25 = 10.8). Each row is stretched to 27 pixels so the rows fill the
            // space.
            height = base.ActualHeight - 30;
            if (height <= 0)
                return;

            RowCount = (int)(height / row_height);
            if (RowCount > 0) //行数大于0，不然会崩溃
            {
                _data_grid.RowHeight = height / RowCount;
            }
        }

        /// <summary>
        /// The tip is added after the grid, so it draws on top, bottom-centered by its own
        /// alignment.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            var layout = new WidgetLayout();
            var grid = new Grid();
            grid.Children.Add(_data_grid);
            grid.Children.Add(Tipborder);
            layout.Content = grid;
            return layout;
        }

        public override void StartDataFeed()
        {
            if (RowCount == 0)
                return;  //不能删掉，第一次加载数据的时候，会触发Silder滚动条，滚到成交明细的行，然后触发是StateChanged事件，如果获取不到数据的条数的时候，会报错

            RequestAllStart();
        }

        public override void StopDataFeed()
        {
            
            // Cancels every outstanding request and the subscription, then drops the cache, so a
            // following RequestAllStart begins empty.
            if (_history_requestor != null)
                _history_requestor.Cancel();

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

            BigDataList.Clear();
            
        }
       
        public override void MarketChanged(string market)
        {
            // Only two-character market codes are considered. The feed restarts when the code
            // appears at index 1 of the security's market text, for example code "BC" against
            // "ABCD".
            if (market.Length == 2)
            {
                if (!Security.IsNullOrBad(security))
                {
                    if (security.Market.ToString().IndexOf(market) == 1)
                    {
                        RestartDataFeed();
                    }
                }

            }
          
        }
        /// <summary>
        /// Maps volclass to a drawing resource key for the arrow in the COUNT column. Any value
        /// other than 1, 5 and 0 gives an empty key.
        /// </summary>
        private string getmark(int bids)
        {
            if (bids == 1)
                return "DrawingGroup.TradeDownArrowGreen"; ;

            if (bids == 5)
                return "DrawingGroup.TradeUpArrowRise"; ;

            if (bids == 0)
                return "DrawingGroup.TradeUpArrowWhite"; ;
            return "";
        }


        private Thickness getThickness(int bids)
        {
            if (bids == 1)
            {
                return new Thickness(5, 1, 1, 1);
            }
            else if (bids == 5 || bids == 0)
            {
                return new Thickness(5, 1, 1, 1);
            }

            return new Thickness(0);
        }


        private void bind_template_column(DataGridAutoGeneratingColumnEventArgs e)
        {
            // COUNT cell: a DockPanel with the arrow image and the number both docked right.
            // Children dock in append order, so the image takes the right edge and the text sits
            // to its left. LastChildFill false keeps the text from stretching.
            var dchr = new DataGridColumnHeader();
            dchr.Content = e.PropertyName;
            dchr.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = dchr;
            var template = new DataTemplate();

            var datapanel = new FrameworkElementFactory(typeof(DockPanel));
            datapanel.SetValue(DockPanel.VerticalAlignmentProperty, VerticalAlignment.Center);
            datapanel.SetValue(DockPanel.LastChildFillProperty, false);

            var textblock = new FrameworkElementFactory(typeof(TextBlock));
            textblock.SetValue(DockPanel.DockProperty, Dock.Right);

            var image = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
            image.SetValue(DockPanel.DockProperty, Dock.Right);


            // Three bindings read the same RowValue cell, each through its own Count_Convert
            // instance with a different _id: 3 for foreground, 1 for text and 2 for the image
            // source.
            var forecolor_binding = new Binding(e.PropertyName);
            var colorconvert = new Count_Convert();
            forecolor_binding.Converter = colorconvert;
            colorconvert._id = 3;


            textblock.SetValue(TextBlock.ForegroundProperty, forecolor_binding);

            var binding = new Binding(e.PropertyName);
            var countConvert = new Count_Convert();
            binding.Converter = countConvert;
            countConvert._id = 1;


            textblock.SetValue(TextBlock.TextProperty, binding);


            //绑定Image
            var photobinding = new Binding(e.PropertyName);
            var converter = new Count_Convert();
            photobinding.Converter = converter;
            converter._id = 2;


            image.SetValue(System.Windows.Controls.Image.SourceProperty, photobinding);
            image.SetValue(FrameworkElement.HeightProperty, 12d);
            image.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 2, 2, 1));
            image.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            datapanel.AppendChild(image);
            datapanel.AppendChild(textblock);

            template.VisualTree = datapanel;
            dgtc.CellTemplate = template;



            e.Column = dgtc;
        }

        private void BindTemplateColumnWithTime(DataGridAutoGeneratingColumnEventArgs e,double width)
        {

            // Time cell: a Label whose content comes from the RowValue through Count_Convert with
            // _id 4. It is left-aligned with no padding, at the configured width.
            var dchr = new DataGridColumnHeader();
            dchr.Content = e.PropertyName;
            dchr.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = dchr;
            var cell_style = Theme.MakeCellStyleCopy();

            var template = new DataTemplate();

            var textblock = new FrameworkElementFactory(typeof(Label));
            textblock.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            var binding = new Binding(e.PropertyName);
            var countConvert = new Count_Convert();
            binding.Converter = countConvert;
            countConvert._id = 4;

            textblock.SetValue(ContentControl.ContentProperty, binding);
            textblock.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            textblock.SetValue(Control.PaddingProperty, new Thickness(0));

            template.VisualTree = textblock;
            dgtc.CellTemplate = template;
            dgtc.Width = width;

            e.Column = dgtc;
        }
    }

}
