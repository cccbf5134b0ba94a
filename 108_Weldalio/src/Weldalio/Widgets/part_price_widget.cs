/*
 * Shows a price-volume distribution table for one security: for each price level, the traded
 * volume and its outer and inner parts. RequestAll fetches the previous close and pre-settlement,
 * which become the colour baseline, then calls RequestPartPriceData. An 8-second timer repeats
 * only RequestPartPriceData. Replies are handled on the UI thread, turned into PartPriceItemData
 * rows and written into a DataTable bound to the DataGrid. Each cell stores a
 * PartPriceItemDataValue that supplies both the cell text and, through PriceConvert, the cell's
 * foreground brush. Setting Security or calling StartDataFeed starts updates, and StopDataFeed
 * stops the timer.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Helpers;
using Weldalio.Core.Extension;
using Weldalio.Context;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using QuoteReply = Weldalio.Core.RealtimeReplyData;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 分价表
    /// </summary>
    public class PartPriceWidget : Widget, ISecuritySettable
    {
        double Pre_Close;
        /// <summary>
        /// Set by RequestAll and passed to every row as the price-colour baseline. It falls back to
        /// Pre_Close when the quote has no pre-settlement.
        /// </summary>
        double Pre_Settlement;

        const string StrTransaction = "成交";
        const string StrTotalHand = "总手";
        const string StrOuter = "外盘";
        const string StrInner = "内盘";

        #region 数据表格
        /// <summary>
        /// The nominal row height; resize_cloumn_height fits as many whole rows of it as the
        /// widget's height allows.
        /// </summary>
        const double row_height = 25;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// RequestPartPriceData checks IsUiThread before touching the grid.
        /// </summary>
        System.Timers.Timer _timer = new System.Timers.Timer();
        DataGrid PriceGrid = new DataGrid();
        DataTable PriceGridDatatable = new DataTable();
        #endregion

        #region 颜色刷
        private Brush RiseBrush = Theme.Brushes[BrushKeys.DataRise];
        private Brush MacroBrush = Theme.Brushes[BrushKeys.DataFieldValue];
        private Brush FallBrush = Theme.Brushes[BrushKeys.DataFall];
        #endregion
        public bool IsUiThread => Thread.CurrentThread.ManagedThreadId == UiThread;
        /// <summary>
        /// Captured by the field initializer, so it records the thread that constructs the widget,
        /// taken to be the UI thread.
        /// </summary>
        private int UiThread = Thread.CurrentThread.ManagedThreadId;

		private Core.Security _security = Core.Security.BadSecurity;

        public PartPriceWidget(ViewableModule parent_module) : base(parent_module)
        {
            
            Child = CreateDefaultLayout();
            init_data_table(PriceGridDatatable);
            init_data_grid(PriceGrid, PriceGridDatatable);
            // The interval is set here, but the timer stays off until Security is set while
            // visible or StartDataFeed runs.
            _timer.Interval = 8000;
            _timer.Elapsed += _timer_elapsed;
        }

		#region ISecuritySettable Members

		public Core.Security Security
		{
			get
			{
				return _security;
			}
			set
			{
				_security = value;
				// The timer is stopped on every change and restarted only while the widget is
				// visible. RequestAll returns at its first await, so the timer is re-enabled
				// before the new data arrives.
				_timer.Enabled = false;
				if (IsVisible)
				{
					RequestAll();
					_timer.Enabled = true;
				}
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

        #endregion

        public UserControl CreateDefaultLayout()
        {
         
            var layout = new UserControl() { Content = PriceGrid };

            WidgetExtension.SetDefaultFontConfig(layout);
            return layout;
        }

        /// <summary>
        /// Runs on a thread-pool thread and refreshes only the distribution; the baseline prices
        /// are refreshed only by RequestAll.
        /// </summary>
        private void _timer_elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            RequestPartPriceData();
        }


        #region 初始化表格

        private void init_data_table(DataTable datatable)
        {
            // Every column is typed PartPriceItemDataValue, so each cell carries its display text
            // together with its brush.
            var ct = new DataColumn(StrTransaction, typeof(PartPriceItemDataValue));
            datatable.Columns.Add(ct);

            var tr = new DataColumn(StrTotalHand, typeof(PartPriceItemDataValue));
            datatable.Columns.Add(tr);

            var tb = new DataColumn(StrOuter, typeof(PartPriceItemDataValue));
            datatable.Columns.Add(tb);

            var pb = new DataColumn(StrInner, typeof(PartPriceItemDataValue));
            datatable.Columns.Add(pb);
            datatable.Rows.Clear();
        }

        private void init_data_grid(DataGrid datagrid, DataTable datatable)
        {
            datagrid.IsReadOnly = true;
            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            datagrid.CanUserSortColumns = false;
            datagrid.AutoGenerateColumns = true;
            datagrid.SelectionMode = DataGridSelectionMode.Single;
            datagrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            datagrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            DataGridExtension.SetBackgroundKey(datagrid, BrushKeys.F1);

            datagrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            datagrid.HeadersVisibility = DataGridHeadersVisibility.All;
            datagrid.AutoGeneratingColumn += (sender, e)=>
            {
                DataGridTextColumn col = new DataGridTextColumn();
                Style cellStyle = Theme.MakeCellStyleCopy();

                var elementStyle = new Style(typeof(TextBlock));
                elementStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

                var bind = new Binding(e.PropertyName);
                col.Binding = bind;
                
                var headerTemplate = new DataGridColumnHeader() { Content = e.PropertyName };
                headerTemplate.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                headerTemplate.SetValue(DataGridColumnHeader.BorderThicknessProperty, ThickNessHelper.zero);
                col.Header = headerTemplate;

               
                if (e.PropertyName == StrTransaction)
                {

                    elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                    // Widths are fixed when the columns are generated, at a quarter of the grid's
                    // width at that moment. For example, a 400-pixel grid gives 100-pixel columns.
                    col.Width =  (datagrid.ActualWidth /4);
                 }
                else if (e.PropertyName ==StrTotalHand)
                {
                    col.Width = (datagrid.ActualWidth / 4);
                    elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
                else if (e.PropertyName == StrOuter)
                {
                    elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                    col.Width = (datagrid.ActualWidth / 4);
                    }
                else if (e.PropertyName == StrInner)
                {
                    col.Width = (datagrid.ActualWidth / 4);
                    elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
            

                // The foreground binds to the same cell value, and PriceConvert extracts its
                // brush, so each cell is coloured by its own stored brush.
                var fgBind = new Binding(e.PropertyName);
                var converter = new PriceConvert();
                fgBind.Converter = converter;
                converter.type_id = 0;
                cellStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, fgBind));
                col.CellStyle = cellStyle;
                col.ElementStyle = elementStyle;
                e.Column = col;
            };
            datagrid.SizeChanged += (sender, e) =>
            {
                resize_cloumn_height();
            };
            // Binding to the DefaultView triggers the column generation above.
            datagrid.ItemsSource = datatable.DefaultView;
        }
        #endregion

        public async void RequestAll()
        {
            // Only the previous close and pre-settlement are requested; they set the colour
            // baseline for every later row.
            var serverRsp = await NewProtocol.DataCenter.RequestRealtimeV2(_security, new[] {
					QuoteFields.prev_close,
                    QuoteFields.pre_settlement
				});
            var resp = new Core.RealtimeReplyData(serverRsp, null);
            serverRsp.Reset();
            Dictionary<Field, object> rowDict;
            // If the reply has no row for the current security, the table is emptied and no
            // distribution request is made. ItemsSource is detached while the rows are cleared and
            // then rebound.
            if (!resp.data.TryGetValue(Security, out rowDict))
            {
                PriceGrid.ItemsSource = null;
                PriceGridDatatable.Rows.Clear();
                PriceGrid.ItemsSource = PriceGridDatatable.DefaultView;
                return;
            }

            Pre_Close = rowDict[QuoteFields.prev_close].ValueAsDouble();
            Pre_Settlement = rowDict[QuoteFields.pre_settlement].ValueAsDouble();
            if (double.IsNaN(Pre_Settlement))
            {
                Pre_Settlement = Pre_Close;
            }

            RequestPartPriceData();
        }

        public async void RequestPartPriceData()
        {
            // The inner volume field is requested, but done_realy_data derives the inner figure
            // itself as total minus outer.
            var response = await NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(Security, new QuoteField[]
            {
                QuoteFields.latest,//成交价
                QuoteFields.transaction_volume,//总手
                QuoteFields.out_volume,//外盘
                QuoteFields.in_volume,//内盘
			});
            // When the continuation resumes off the captured UI thread, as it can when called from
            // the timer, Dispatcher.Invoke runs the table update synchronously on the dispatcher
            // thread instead.
            if (IsUiThread)
            {
                var resp = new PriceVolumeStatusReplyData(response);
                done_realy_data(resp);
            }
            else
            {
                Dispatcher.Invoke(new Action<DataResponseV2>(doBeginInvoke), new object[] { response });
            }
            
            
        }
        public void doBeginInvoke(DataResponseV2 rsp_v2)
        {
            var resp = new PriceVolumeStatusReplyData(rsp_v2);
            done_realy_data(resp);
        }

        /// <summary>
        /// Turns each price level into formatted strings and writes them to the table. An empty
        /// reply clears any existing rows and leaves the selection at index 0.
        /// </summary>
        public void done_realy_data(PriceVolumeStatusReplyData reply )
        {
            List<PartPriceItemData> listData = new List<PartPriceItemData>();

            int count = reply.data.Count;
            if (count == 0)
            {
                if (PriceGridDatatable.Rows.Count > count)
                {
                    PriceGrid.ItemsSource = null;
                    PriceGridDatatable.Rows.Clear();
                    PriceGrid.ItemsSource = PriceGridDatatable.DefaultView;
                }
                PriceGrid.SelectedIndex = 0;
                return;
            }

            // The decimal count for the security sets the price format. For example, 2 gives "F2",
            // so 10.5 displays as "10.50".
            string stringFormat = "F" + Core.collection_profile.GetCodeDecimal(_security).ToString();

            foreach (var data in reply.data)
            {
                string str_amount = string.Empty;
                string str_volume = string.Empty;
                string str_Out_volume = string.Empty;
                string str_In_volume = string.Empty;
                double amount, volume, out_volume, in_volume;

                amount = data[QuoteFields.latest].ValueAsDouble();
                volume = data[QuoteFields.transaction_volume].ValueAsDouble();
                out_volume = data[QuoteFields.out_volume].ValueAsDouble();
                // A level is skipped only when price, total volume and outer volume are all NaN.
                // Any other NaN value becomes an empty string.
                if (double.IsNaN(amount) && double.IsNaN(volume) && double.IsNaN(out_volume))
                {
                    continue;
                }
                // Example: total 1200 and outer 700 give an inner volume of 500. If either input
                // is NaN, the result is NaN and the cell stays empty.
                in_volume = volume - out_volume;

                if (!double.IsNaN(amount))
                {
                    str_amount = amount.ToString(stringFormat);
                }
                if (!double.IsNaN(volume))
                {
                    str_volume = volume.ToString();
                }
                if (!double.IsNaN(out_volume))
                {
                    str_Out_volume = out_volume.ToString();
                }
                if (!double.IsNaN(in_volume))
                {
                        str_In_volume = in_volume.ToString();
                }

                listData.Add(new PartPriceItemData(str_amount, str_volume, str_Out_volume, str_In_volume, Pre_Settlement, amount));
            }

        
            fill_data_to_table(listData);
        }
        /// <summary>
        /// Resizes the table to exactly ListData.Count rows, then fills every row. Extra rows are
        /// removed from the front, and new rows are added as empty rows whose cells are written
        /// below.
        /// </summary>
        public void fill_data_to_table(List<PartPriceItemData> ListData)
        {
            PriceGrid.ItemsSource = null;
            var preCount = PriceGridDatatable.Rows.Count;
            PriceGrid.ItemsSource = null;
            for (var i = 0; i < ListData.Count - preCount; i++)
            {
                PriceGridDatatable.Rows.Add(new object[] { });
            }

            if (PriceGridDatatable.Rows.Count > ListData.Count)
            {
                var rowCount = PriceGridDatatable.Rows.Count;
                for (var i = ListData.Count; i < rowCount; i++)
                {
                    PriceGridDatatable.Rows.RemoveAt(0);
                }
            }

            PriceGrid.ItemsSource = PriceGridDatatable.DefaultView;
            var index = PriceGridDatatable.Rows.Count - 1;
            // Items are written bottom-up: the first list item goes to the last row. With 3 items,
            // the rows are filled in the order 2, 1, 0.
            foreach (var data in ListData)
            {
                if (index < 0)
                {
                    return;
                }
                insert_to_dr(PriceGridDatatable.Rows[index], data);
                index--;
            }
        }
        /// <summary>
        /// The price cell is coloured against the baseline, the total volume uses the neutral value
        /// brush, outer volume the rise brush and inner volume the fall brush.
        /// </summary>
        public void insert_to_dr(DataRow dr, PartPriceItemData item)
        {
                dr[StrTransaction] = new PartPriceItemDataValue(item.amount, item.GetBrush());
                dr[StrTotalHand] = new PartPriceItemDataValue(item.volume, MacroBrush);
                dr[StrOuter] = new PartPriceItemDataValue(item.out_volume, RiseBrush);
                dr[StrInner] = new PartPriceItemDataValue(item.in_volume, FallBrush); ;
        }

        /// <summary>
        /// Uses the widget's height minus 2 and spreads it evenly over as many whole 25-pixel rows
        /// as fit. For example, 212 becomes 210, which gives 8 rows of 26.25 pixels. Heights under
        /// 25 leave RowHeight unchanged.
        /// </summary>
        public void resize_cloumn_height()
        {
            double height = ActualHeight - 2;

            if ((int)(height / row_height) != 0)
            {
                int row_count = (int)(height / row_height);
                PriceGrid.RowHeight = height / row_count;
            }
        }

        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Enables the timer and performs a full refresh, including the baseline prices.
        /// </summary>
        public override void StartDataFeed()
        {
                _timer.Enabled = true;
                   RequestAll();
        }

        /// <summary>
        /// Only stops the timer; a request already in flight still updates the table when it
        /// completes.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer.Enabled = false;   
        }
    }

    /// <summary>
    /// Holds one price level's display strings together with the raw price and baseline that
    /// GetBrush compares.
    /// </summary>
    public class PartPriceItemData
    {
        public string amount;
        public string volume;
        public string out_volume;
        public string in_volume;

        private double pre_close;
        private double _amount;
        public PartPriceItemData(string amount, string volume, string out_volume, string in_volume,double close,double _amount)
        {
            this.amount = amount;
            this.volume = volume;
            this.out_volume = out_volume;
            this.in_volume = in_volume;
            this.pre_close = close;
            this._amount = _amount;
        }
        /// <summary>
        /// This copy takes only the strings. pre_close and _amount stay 0, so GetBrush on the copy
        /// returns the unchanged brush.
        /// </summary>
        public PartPriceItemData(PartPriceItemData item)
        {
            amount = item.amount;
            volume = item.volume;
            out_volume = item.out_volume;
            in_volume = item.in_volume;
        }

        /// <summary>
        /// Returns the rise, unchanged or fall brush by comparing the price with the baseline; if
        /// either is NaN it returns a fixed LightSeaGreen. Example: baseline 10.00 and price 10.05
        /// give the rise brush.
        /// </summary>
        public Brush GetBrush()
        {
            if (!double.IsNaN(pre_close) && !double.IsNaN(_amount))
            {
                if (_amount > pre_close)
                {
                    return Theme.Brushes[BrushKeys.DataRise];
                }
                else if (_amount == pre_close)
                {
                    return Theme.Brushes[BrushKeys.DataUnchanged];
                }
                else
                {
                    return Theme.Brushes[BrushKeys.DataFall];
                }
            }
            else
            {
                return System.Windows.Media.Brushes.LightSeaGreen;
            }
        }

    }

    /// <summary>
    /// The cell value stored in every table column. ToString supplies the text the grid shows, and
    /// m_brush is read by PriceConvert.
    /// </summary>
    public class PartPriceItemDataValue
    {
        public string m_value;
        public Brush m_brush;
        public PartPriceItemDataValue(string value,Brush brush)
        {
            this.m_value = value;
            this.m_brush = brush;
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }




    public class PriceConvert : IValueConverter
    {
        public int type_id = 0;

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Non-matching values, such as the empty cells of a freshly added row, give null, so no
        /// brush is applied.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var temp = value as PartPriceItemDataValue;
            if (temp == null)
            {
                return null;
            }
            return temp.m_brush;
        }
    }
}
