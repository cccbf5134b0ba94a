using Theme = Weldalio.UI.Theme;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using PriceVolumeStatusReplyData = Weldalio.Sdk.Quotes.PriceVolumeStatusReplyData;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Runtime.Remoting;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace Module.PartPrice
{
    /// <summary>
    /// The MEF export lets a composition container discover this class as a ViewableModule.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class PartPriceModule : ViewableModule
    {
        public PartPriceModule() : base()
        {
        }

        public override ModuleKey key
        {
            get
            {
                return InternalKeys.PartPrice;
            }
        }

        /// <summary>
        /// Each call returns a new widget with this module as its parent.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new PartPriceWidget(this);
        }
    }

    public class PartPriceWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Holds the in-flight price-volume request so the next request or StopDataFeed can cancel
        /// it, keeping at most one outstanding.
        /// </summary>
        private Requestor _requestor;
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// This is a System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than the
        /// UI thread.
        /// </summary>
        private Timer _timer = new Timer();


        private DataGrid PriceGrid = new DataGrid();
        
        /// <summary>
        /// These rows are the grid's items source; each cell holds an item_data_value that carries
        /// both its text and its brush.
        /// </summary>
        private DataTable PriceGridDatatable = new DataTable();

        /// <summary>
        /// These strings serve as column names in the DataTable, as binding paths and as header
        /// text, so the column generator matches on them.
        /// </summary>
        private const string StrTransaction = "成交";
        private const string StrTotalHand = "总手";
        private const string StrOuter = "外盘";
        private const string StrInner = "内盘";

        /// <summary>
        /// Smallest row height in pixels; resize_cloumn_height fits as many whole rows of at least
        /// this height as the grid allows.
        /// </summary>
        private const double row_height = 25;

        private double Pre_Close = 0;
        /// <summary>
        /// Price that GetBrush compares against; RequestAll sets it to the previous close when the
        /// settlement value is NaN.
        /// </summary>
        private double Pre_Settlement = 0;

        /// <summary>
        /// The brushes are resolved from the theme once, when the widget is built.
        /// </summary>
        private System.Windows.Media.Brush RiseBrush = Theme.ResourceBrush("Brush.Rise");
        private System.Windows.Media.Brush MacroBrush = Theme.ResourceBrush("Brush.Macro");
        private System.Windows.Media.Brush FallBrush = Theme.ResourceBrush("Brush.Fall");
        private System.Windows.Media.Brush WhiteBrush = Theme.ResourceBrush("Brush.TextHighlight");

        public PartPriceWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            init_data_table(PriceGridDatatable);

            init_data_grid(PriceGrid, PriceGridDatatable);

            // The interval is in milliseconds, so the part-price data refreshes every 8 seconds
            // while the timer is enabled.
            _timer.Interval = 8000;
            _timer.Elapsed += _timer_elapsed;
        }

        /// <summary>
        /// The explicit interface property forwards to the public one, so setting it through the
        /// interface also runs the restart logic.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
                // The timer is stopped before the new request, and it restarts only when the
                // widget is visible.
                _timer.Enabled = false;
                if (IsVisible)
                {
                    RequestAll();
                    _timer.Enabled = true;
                }
            }
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout { Content = PriceGrid };
        }

        void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            RequestPartPriceData();
        }

        void init_data_table(DataTable datatable)
        {
            // Every column is typed item_data_value, so one cell object can supply both the text
            // and the foreground colour.
            DataColumn amoumt = new DataColumn(StrTransaction, typeof(item_data_value));
            datatable.Columns.Add(amoumt);

            DataColumn volume = new DataColumn(StrTotalHand, typeof(item_data_value));
            datatable.Columns.Add(volume);

            DataColumn out_volume = new DataColumn(StrOuter, typeof(item_data_value));
            datatable.Columns.Add(out_volume);

            DataColumn in_volume = new DataColumn(StrInner, typeof(item_data_value));
            datatable.Columns.Add(in_volume);

            datatable.Rows.Clear();
        }

        void init_data_grid(DataGrid datagrid, DataTable datatable)
        {
            datagrid.IsReadOnly = true;

            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            datagrid.CanUserSortColumns = false;
            // Auto-generation fires AutoGeneratingColumn once per DataTable column, and the
            // handler below replaces each generated column.
            datagrid.AutoGenerateColumns = true;
            datagrid.SelectionMode = DataGridSelectionMode.Single;
            datagrid.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
            datagrid.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
            DataGridExtension.SetBackgroundKey(datagrid, "Brush.Module");

            datagrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            datagrid.HeadersVisibility = DataGridHeadersVisibility.All;

            // Builds a text column bound to the column name, with a left-aligned header and its
            // cell text vertically centred.
            datagrid.AutoGeneratingColumn += (sender, e) =>
            {
                DataGridTextColumn column = new DataGridTextColumn();

                Style cellstyle = Theme.MakeCellStyleCopy();
                Style estyle = new Style(typeof(TextBlock));
                estyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

                Binding binding = new Binding(e.PropertyName);
                column.Binding = binding;

                DataGridColumnHeader header = new DataGridColumnHeader { Content = e.PropertyName };
                header.SetValue(Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Left);
                header.SetValue(Control.BorderThicknessProperty, new System.Windows.Thickness(0));
                column.Header = header;

                if (e.PropertyName == StrTransaction)
                {
                    estyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Left));
                    // Each width is a quarter of the grid's ActualWidth at the moment the column
                    // is generated; nothing shown resizes the columns afterwards.
                    column.Width = datagrid.ActualWidth / 4;
                }
                else if (e.PropertyName == StrTotalHand)
                {
                    column.Width = datagrid.ActualWidth / 4;
                    estyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Left));
                }
                else if (e.PropertyName == StrOuter)
                {
                    estyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Left));
                    column.Width = datagrid.ActualWidth / 4;
                }
                else if (e.PropertyName == StrInner)
                {
                    column.Width = datagrid.ActualWidth / 4;
                    estyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Left));
                }


                // The second binding reads the same cell, and PriceConvert returns that cell's
                // brush as the Foreground.
                Binding backbingding = new Binding(e.PropertyName);
                PriceConvert converter = new PriceConvert();
                backbingding.Converter = converter;
                converter.type_id = 0;

                cellstyle.Setters.Add(new Setter(Control.ForegroundProperty, backbingding));
                column.CellStyle = cellstyle;

                column.ElementStyle = estyle;
                


                e.Column = column;
            };

            // Row heights are recomputed each time the grid changes size.
            datagrid.SizeChanged += (sender, e) =>
            {
                resize_cloumn_height();
            };

            datagrid.ItemsSource = datatable.DefaultView;
        }

        public void RequestAll()
        {
            // A one-shot realtime request for the two reference prices; the reply handler cancels
            // it after use.
            RealtimeRequestArgs args = new RealtimeRequestArgs(_security, new Field[] { QuoteField.prev_close, QuoteField.pre_settlement });

            DataService.Current.Provider.SendRequest(args).DoneUI((r, data) =>
            {
                RealtimeReplyData d = data as RealtimeReplyData;
                // The requestor is passed to GC_Timer_Instance before the reply is read.
                GC_Timer_Instance.GetInstance().AddNewRequest(r);

                Dictionary<Field, FieldValue> dic;
                // If the reply has no entry for this security, the handler empties the table,
                // cancels the request and skips the price-volume request.
                if (!d.data.TryGetValue(security, out dic))
                {
                    // The items source is detached before clearing and reattached afterwards, and
                    // the other table rebuilds in this file follow the same pattern.
                    PriceGrid.ItemsSource = null;

                    PriceGridDatatable.Rows.Clear();
                    PriceGrid.ItemsSource = PriceGridDatatable.DefaultView;

                    r.Cancel();
                    return;
                }

                Pre_Close = dic[QuoteField.prev_close].ValueAs<double>();
                Pre_Settlement = dic[QuoteField.pre_settlement].ValueAs<double>();
                // If settlement is NaN it falls back to the previous close, giving GetBrush a
                // reference price whenever the close is known.
                if (Double.IsNaN(Pre_Settlement))
                {
                    Pre_Settlement = Pre_Close;
                }

                // The reference prices must be stored before this call, because done_realy_data
                // copies Pre_Settlement into every item_data.
                RequestPartPriceData();
                r.Cancel();
            });
        }

        public void RequestPartPriceData()
        {
            PriceVolumeStatusRequestArgs request = new PriceVolumeStatusRequestArgs(_security, new Field[] { QuoteField.latest, QuoteField.transaction_volume, QuoteField.out_volume, QuoteField.in_volume });

            // Cancelling the previous requestor keeps a late reply from an older request from
            // overwriting newer data.
            if (_requestor != null) _requestor.Cancel();
            _requestor = DataService.Current.Provider.SendRequest(request);

            _requestor.DoneUI((_, data) =>
            {
                done_realy_data(data as PriceVolumeStatusReplyData);
            });
        }

        public void done_realy_data(PriceVolumeStatusReplyData reply)
        {
            List<item_data> datas = new List<item_data>();

            // An empty reply clears any existing rows and leaves the grid empty.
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

            // For example, if the market has 2 decimal digits the format is "F2", and a latest
            // price of 3.456 shows as "3.46".
            string format = "F" + _security.Market.Info.DecimalDigits;
            foreach (var dic in reply.data)
            {
                string amount = string.Empty;
                string volume = string.Empty;
                string out_volume = string.Empty;
                string in_volume = string.Empty;

                double latest = dic[QuoteField.latest].ValueAs<double>();
                double buy = dic[QuoteField.transaction_volume].ValueAs<double>();
                double sell = dic[QuoteField.out_volume].ValueAs<double>();

                // A row is kept if at least one of the three values is a number; cells whose value
                // is NaN stay empty strings.
                if (!Double.IsNaN(latest) || !Double.IsNaN(buy) || !Double.IsNaN(sell))
                {
                    // The inner figure is transaction volume minus outer volume, for example 1200
                    // - 700 = 500; it is NaN, and so left empty, if either operand is NaN.
                    double total_volume = buy - sell;
                    if (!Double.IsNaN(latest)) amount = latest.ToString(format);

                    if (!Double.IsNaN(buy)) volume = buy.ToString();
                    if (!Double.IsNaN(sell)) out_volume = sell.ToString();
                    if (!Double.IsNaN(total_volume)) in_volume = total_volume.ToString();

                    datas.Add(new item_data(amount, volume, out_volume, in_volume, Pre_Settlement, latest));
                }
            }
            fill_data_to_table(datas);
        }

        /// <summary>
        /// Resizes the table to exactly ListData.Count rows, then fills them from the last row
        /// upward, so the table shows ListData in reverse order.
        /// </summary>
        public void fill_data_to_table(List<item_data> ListData)
        {
            PriceGrid.ItemsSource = null;
            int now_count = PriceGridDatatable.Rows.Count;
            PriceGrid.ItemsSource = null;

            // Adds only the shortfall; for example, 3 existing rows and 5 items add 2 rows, and
            // the loop does nothing when the table already has enough.
            for (int i = 0; i < ListData.Count - now_count; i++)
            {
                PriceGridDatatable.Rows.Add();
            }

            if (PriceGridDatatable.Rows.Count > ListData.Count)
            {
                int temp = PriceGridDatatable.Rows.Count;
                // Removes the surplus from the front; for example, 5 rows and 2 items remove the
                // first row three times, leaving 2.
                for (int i = ListData.Count; i < temp; i++)
                {
                    PriceGridDatatable.Rows.RemoveAt(0);
                }
            }

            PriceGrid.ItemsSource = PriceGridDatatable.DefaultView;
            int index = PriceGridDatatable.Rows.Count - 1;

            foreach (var item in ListData)
            {
                // This guard stops the loop once every row has been filled.
                if (index < 0) return;
                DataRow dr = PriceGridDatatable.Rows[index];

                insert_to_dr(dr, item);

                index--;
            }
        }

        public void insert_to_dr(DataRow dr, item_data item)
        {

            // Only the price cell is coloured by its comparison with the reference price; the
            // other three cells always use fixed theme brushes.
            dr[StrTransaction] = new item_data_value(item.amount, item.GetBrush());
            dr[StrTotalHand] = new item_data_value(item.volume, MacroBrush);
            dr[StrOuter] = new item_data_value(item.out_volume, RiseBrush);
            dr[StrInner] = new item_data_value(item.in_volume, FallBrush);

        }


        public void resize_cloumn_height()
        {
            // Fits whole rows into the widget height less 2 pixels. For example, a height of 112
            // gives 110 / 25 = 4 rows, so RowHeight becomes 27.5. Below 25 pixels the integer
            // count is 0, and the height is left unchanged.
            double row_count_height = ActualHeight - 2;

            if ((int)(row_count_height / row_height) != 0)
            {
                int new_row_height = (int)(row_count_height / row_height);
                PriceGrid.RowHeight = row_count_height / new_row_height;
            }
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // The timer is enabled before the first request, so it starts counting at once.
            _timer.Enabled = true;
            RequestAll();
        }

        public override void StopDataFeed()
        {
            // Stops both the periodic refresh and any price-volume request still pending.
            _timer.Enabled = false;
            if (_requestor != null) _requestor.Cancel();
        }
    }

    /// <summary>
    /// One display row: formatted strings for the four cells plus the raw reference and latest
    /// prices that GetBrush uses.
    /// </summary>
    public class item_data
    {
        public string amount;
        public string volume;
        public string out_volume;
        public string in_volume;

        double pre_close;
        double _amount;

        public item_data(string amount, string volume, string out_volume, string in_volume, double close,double _amount)
        {
            this.amount = amount;
            this.volume = volume;
            this.out_volume = out_volume;
            this.in_volume = in_volume;
            this.pre_close = close;
            this._amount = _amount;
        }

        /// <summary>
        /// This copy constructor copies only the four strings, so the copy's two prices keep their
        /// default value of 0.
        /// </summary>
        public item_data(item_data item)
        {
            this.amount = item.amount;
            this.volume = item.volume;
            this.out_volume = item.out_volume;
            this.in_volume = item.in_volume;
        }

        /// <summary>
        /// Returns the rise, highlight or fall brush when the latest price is above, equal to or
        /// below the reference price. For example, a reference of 10.0 and a latest price of 10.5
        /// gives the rise brush. If either price is NaN, it returns LightSeaGreen.
        /// </summary>
        public System.Windows.Media.Brush GetBrush()
        {
            if (!Double.IsNaN(pre_close) && !Double.IsNaN(_amount))
            {
                if (_amount > pre_close)
                {
                    return Theme.ResourceBrush("Brush.Rise");
                }
                else if (_amount == pre_close)
                {
                    return Theme.ResourceBrush("Brush.TextHighlight");
                }
                else
                {
                    return Theme.ResourceBrush("Brush.Fall");
                }
            }

            return Brushes.LightSeaGreen;
        }
    }

    /// <summary>
    /// Cell value stored in the DataTable; text columns display it through ToString, and
    /// PriceConvert reads its brush.
    /// </summary>
    public class item_data_value
    {
        public string m_value;
        public System.Windows.Media.Brush m_brush;

        public item_data_value(string value, System.Windows.Media.Brush brush)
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
        //0 For Foreground
        public int type_id;
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Returns the cell's brush for the Foreground binding, or null when the bound value is not
        /// an item_data_value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            item_data_value temp = value as item_data_value;
            if (temp == null) return null;

            return temp.m_brush;
        }
    }
}
