/*
 * Shows, for one security, a table of how traded volume is spread across price levels, refreshed
 * every eight seconds while the timer runs. The security setter or StartDataFeed calls
 * security_request_data, which sends the name, previous-close and latest-price requests and then
 * the price-volume request. done_realy_data turns each price-volume reply into string dictionaries
 * plus running maximum and total volume, and fill_data_table writes these into a DataTable bound
 * to a DataGrid, in reversed order, with colours and bar data. Grid columns are generated from the
 * DataTable and restyled in column_style_customization. Each timer tick fetches the latest price
 * and only then the distribution.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Sdk.Controls;
using System.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Windows;
using Weldalio.Sdk.Extensions;
using System;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Data;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Debugging;
using System.Timers;
using System.Windows.Markup;
using Weldalio.Core;

namespace Module.PriceVolumeDistribution
{
    /// <summary>
    /// Exported through MEF as a ViewableModule; it supplies only its key and builds the widget.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class price_volume_distribution_module : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.PriceVolumeDistribution; }
        }

        public price_volume_distribution_module()
        {

        }

        /// <summary>
        /// Each call creates a new widget with this module as parent; no widget instance is kept
        /// here.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new price_volume_distribution_Widget(this);
        }
    }

    /// <summary>
    /// Holds the UI tree, the backing DataTable and the requestors; request callbacks are attached
    /// with DoneUI and FailUI, and the timer path goes through the Dispatcher.
    /// </summary>
    public class price_volume_distribution_Widget : Widget , ISecuritySettable
    {
        Grid page_grid = new Grid();

        TextBlock txt_title = new TextBlock();
        TextBlock txt_last = new TextBlock()
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        DockPanel dockpanel_title = new DockPanel()
        {
            Height = 20,
            Margin = new Thickness(15, 0, 15, 0),
            VerticalAlignment = VerticalAlignment.Center,
            
        };

        /// <summary>
        /// Set by the realtime reply in request_code_name; fill_data_table compares each row price
        /// with it to choose the flat, rise or fall brush.
        /// </summary>
        double pre_close;

        DataGrid data_grid = new DataGrid();
        /// <summary>
        /// Its columns are fixed at construction; rows are reused across refreshes and grown or
        /// trimmed to the number of price levels.
        /// </summary>
        DataTable data_table = new DataTable();
        List<string> list_caption = new List<string>();

        /// <summary>
        /// Largest raw volume in the latest reply, reset in done_realy_data; passed into every cell
        /// and also compared as text with RATIO to find the row to select.
        /// </summary>
        double max_transaction;
        int max_transaction_count;

        /// <summary>
        /// Each caption is at once a DataTable column name, a dictionary key, a binding path and
        /// the header text, so changing one string changes all four.
        /// </summary>
        const string PRICE = "价格";
        const string DEAL_COUNT = "成交量";
        const string RATIO = "占成交总量比例";
        const string BIDDING_RATIO = "竞买率%";

        /// <summary>
        /// Sum of the raw volumes of the nonzero-volume levels in the latest reply; handed to every
        /// RATIO cell.
        /// </summary>
        double total_transaction;

        private string code_name =string.Empty;

        // 报价宽度
        double max_panel_width = 1150;

        /// <summary>
        /// Written by both latest-price callbacks and read in fill_data_table, where it is
        /// formatted with price_decimal and compared as text with each row price.
        /// </summary>
        private double _lastest_price;
        // 商品
        Security _security = Security.BadSecurity;
        // 是否是第一次加载
        bool _is_first_init = true;
        // 自动刷新价格
        System.Timers.Timer _timer = new System.Timers.Timer();

        // 一行
        Dictionary<string, string> dic_data_item = new Dictionary<string, string>();
        /// <summary>
        /// One dictionary per nonzero-volume price level, in reply order; rebuilt on every
        /// non-empty reply.
        /// </summary>
        List<Dictionary<string, string>> list_data_souce = new List<Dictionary<string, string>>();

        // 请求字段
        private List<Field> _fields = new List<Field> { QuoteField.date_time, QuoteField.full_code, QuoteField.prev_close, QuoteField.security_name,QuoteField.market_time_index };
        private Requestor _code_name_requestor;

        // 关键字段
        List<Field> trend_fields = new List<Field> { QuoteField.lead_index, QuoteField.average_price,QuoteField.transaction_amount };
        protected Requestor trend_requestor;

        private Requestor _price_distribution_requestor;
        private Requestor _lastest_price_requestor;

        // 按钮
        private WeldalioIcon QuitImage = new WeldalioIcon("DrawingGroup.Quit");

        /// <summary>
        /// init_data_table runs before init_data_grid, so the DefaultView already has its four
        /// columns when it becomes the grid's ItemsSource.
        /// </summary>
        public price_volume_distribution_Widget(ViewableModule parent_module)
            : base(parent_module)
        {
            txt_last.set_ui_text("Common.PageUpOrDown");

            init_page();

            InitTitleBar();

            init_data_table();
            init_data_grid();

            data_grid.AutoGeneratingColumn += (sender, e) => column_style_customization(sender, e);

            // 8000 ms gives one refresh every 8 seconds while enabled; Enabled is switched by the
            // security setter, StartDataFeed and StopDataFeed.
            _timer.Interval = 8000;
            _timer.Elapsed += _timer_elapsed;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is queued onto
        /// the widget's Dispatcher.
        /// </summary>
        private void _timer_elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(request_lastest_price));
        }

        /// <summary>
        /// Any pending latest-price request is cancelled before a new one replaces it in the same
        /// field.
        /// </summary>
        public void request_lastest_price()
        {
            if (_lastest_price_requestor != null)
            {
                _lastest_price_requestor.Cancel();
            }

            RealtimeRequestArgs realtime_args = new RealtimeRequestArgs(new List<Security> { _security }, new List<Field> { QuoteField.latest });

            _lastest_price_requestor = DataService.Current.Provider.SendRequest(realtime_args);
            // The timer tick is marshalled to the UI thread, and this callback uses DoneUI.
            // The latest price is stored first, and the distribution request
            // is chained after it so the row highlight uses the fresh price.
            _lastest_price_requestor.DoneUI((_, data) =>
            {
                var realtime_data = data as RealtimeReplyData;

                // If the reply lacks this security the previous latest price is kept, and the
                // distribution request below is still sent.
                if(realtime_data.data.ContainsKey(_security))
                    realtime_data.data[_security][QuoteField.latest].TryValueAs(ref _lastest_price);

                request_price_distribution_data();
            });
        }

        /// <summary>
        /// Runs once per DataTable column while the grid generates columns; assigning e.Column
        /// replaces the default column. RATIO becomes a template column; every other caption
        /// becomes a right-aligned text column with auto width and a minimum of 70.
        /// </summary>
        private void column_style_customization(object sender,DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == RATIO)
            {
                this.bind_template_column(e);

                return;
            }

            DataGridTextColumn new_column = new DataGridTextColumn();

            Style cell_style = Theme.MakeCellStyleCopy();

            Style elementstyle = new Style(typeof(TextBlock));
            elementstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
            elementstyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

            new_column.Width = DataGridLength.Auto;
            new_column.MinWidth = 70;

            if (e.PropertyName == BIDDING_RATIO)
            {
                elementstyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, QuickBrushes.DataWhite));
            }

            Binding new_bind = new Binding(e.PropertyName);
            new_column.Binding = new_bind;

            DataGridColumnHeader header = new DataGridColumnHeader();

            TextBlock header_textblock = new TextBlock() { Text = e.PropertyName };

            header.Content = header_textblock;
            header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Right);
            header.SetValue(DataGridColumnHeader.ForegroundProperty, QuickBrushes.DataWhite);

            new_column.Header = header;

            // PRICE and DEAL_COUNT cells take Foreground from a converter with type_id 0 over the
            // bound value; only PRICE also takes Background from a type_id 1 converter. For PRICE
            // the bound value is a ratio_value_data carrying the brush and latest-price flag; for
            // DEAL_COUNT it is a double.
            if (e.PropertyName == PRICE || e.PropertyName == DEAL_COUNT)
            {
                Binding new_cell_binding = new Binding(e.PropertyName);
                color_Convert cell_style_convert = new color_Convert();
                new_cell_binding.Converter = cell_style_convert;
                cell_style_convert.type_id = 0;

                cell_style.Setters.Add(new Setter(Control.ForegroundProperty, new_cell_binding));
            }

            if(e.PropertyName == PRICE)
            {
                Binding new_cell_binding = new Binding(e.PropertyName);
                color_Convert cell_style_convert = new color_Convert();
                new_cell_binding.Converter = cell_style_convert;
                cell_style_convert.type_id = 1;
                
                cell_style.Setters.Add(new Setter(Control.BackgroundProperty, new_cell_binding));
            }

            if (e.PropertyName == DEAL_COUNT)
            {
                elementstyle.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(0, 0, 7, 0)));
            }

            new_column.CellStyle = cell_style;
            new_column.ElementStyle = elementstyle;

            e.Column = new_column;
        }

        /// <summary>
        /// Builds the RATIO cell: an outer DockPanel holding a 17-high bordered box and a text. The
        /// box holds a panel with two rectangles. Every width and the text come from separate
        /// width_Convert instances over the same cell value, chosen by m_width_id: 3 box, 0 inner
        /// panel, 1 fall part, 2 rise part, 4 text. The star width of 100 gives this column the
        /// leftover space.
        /// </summary>
        private void bind_template_column(DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTemplateColumn  new_column = new DataGridTemplateColumn();

            new_column.Width = new DataGridLength(100, DataGridLengthUnitType.Star);
 
            DataTemplate new_template = new DataTemplate();
            FrameworkElementFactory dockpanel_total = new FrameworkElementFactory(typeof(DockPanel));
            dockpanel_total.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);

            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.BorderBrushProperty, QuickBrushes.DataWhite);
            border.SetValue(HeightProperty, (double)17);
            border.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);


            Binding border_width_binding = new Binding(e.PropertyName);
            width_Convert border_width_convert = new width_Convert();
            border_width_convert.m_width_id = 3;
            border_width_convert.max_panel_width = max_panel_width;
            border_width_binding.Converter = border_width_convert;

            border.SetBinding(WidthProperty, border_width_binding);



            FrameworkElementFactory content_dockpanel = new FrameworkElementFactory(typeof(DockPanel));
            content_dockpanel.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
            content_dockpanel.SetValue(HeightProperty, (double)15);

            Binding dockpanel_width_binding = new Binding(e.PropertyName);
            width_Convert dockpanel_width_convert = new width_Convert();
            dockpanel_width_convert.m_width_id = 0;
            dockpanel_width_convert.max_panel_width = max_panel_width;
            dockpanel_width_binding.Converter = dockpanel_width_convert;

            content_dockpanel.SetBinding(WidthProperty, dockpanel_width_binding);

            // Both rectangles dock left in order, so the fall-coloured part is drawn first and the
            // rise-coloured part follows it directly.
            FrameworkElementFactory leftBrush = new FrameworkElementFactory(typeof(Rectangle));
            FrameworkElementFactory rightBrush = new FrameworkElementFactory(typeof(Rectangle));

            leftBrush.SetValue(HeightProperty, (double)15);
            leftBrush.SetValue(DockPanel.DockProperty, Dock.Left);
            leftBrush.SetValue(Rectangle.FillProperty, QuickBrushes.DataFall);

            Binding left_brush_width_binding = new Binding(e.PropertyName);
            width_Convert left_brush_width_convert = new width_Convert();
            left_brush_width_convert.m_width_id = 1;
            left_brush_width_convert.max_panel_width = max_panel_width;
            left_brush_width_binding.Converter = left_brush_width_convert;

            leftBrush.SetBinding(WidthProperty, left_brush_width_binding);

            rightBrush.SetValue(HeightProperty, (double)15);
            rightBrush.SetValue(DockPanel.DockProperty, Dock.Left);
            rightBrush.SetValue(Rectangle.FillProperty, QuickBrushes.DataRise);

            Binding right_brush_width_binding = new Binding(e.PropertyName);
            width_Convert right_brush_width_convert = new width_Convert();
            right_brush_width_convert.m_width_id = 2;
            right_brush_width_convert.max_panel_width = max_panel_width;
            right_brush_width_binding.Converter = right_brush_width_convert;

            rightBrush.SetBinding(WidthProperty, right_brush_width_binding);

            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(HeightProperty, (double)17);
            text.SetValue(Control.ForegroundProperty, QuickBrushes.DataMacro);
            Binding text_Binding = new Binding(e.PropertyName);

            // The text converter gets only m_width_id 4; max_panel_width is not set on it.
            width_Convert width_text = new width_Convert();
            width_text.m_width_id = 4;

            text_Binding.Converter = width_text;

            text.SetBinding(TextBlock.TextProperty, text_Binding);
            text.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            text.SetValue(MarginProperty, new Thickness(6,0,0,0));


            content_dockpanel.AppendChild(leftBrush);
            content_dockpanel.AppendChild(rightBrush);
            border.AppendChild(content_dockpanel);
            dockpanel_total.AppendChild(border);
            dockpanel_total.AppendChild(text);

            DataGridColumnHeader header = new DataGridColumnHeader();
            header.Content = e.PropertyName;
            header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            header.SetValue(DataGridColumnHeader.ForegroundProperty, QuickBrushes.DataWhite);
            new_column.Header = header;

            new_template.VisualTree = dockpanel_total;
            new_column.CellTemplate = new_template;

            e.Column = new_column;
        }

        /// <summary>
        /// When hidden, the value is stored and the timer stopped only. When visible, the timer is
        /// stopped during the new requests, and _is_first_init is reset so the new security's
        /// largest-volume row gets selected; then the timer restarts.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                _security = value;

                if(!this.IsVisible)
                {
                    _timer.Enabled = false;

                    return;
                }

                _timer.Enabled = false;
                _is_first_init = true;

                security_request_data();

                _timer.Enabled = true;
            }
        }

        /// <summary>
        /// The distribution request is sent right after the name and latest-price requests, without
        /// waiting for their replies.
        /// </summary>
        public void security_request_data()
        {
            request_code_name();
            request_price_distribution_data();
        }

        /// <summary>
        /// Asks for date, volume, out volume and trade count per price level; the previous request
        /// is cancelled before the new one is stored.
        /// </summary>
        public void request_price_distribution_data()
        {
            PriceVolumeStatusRequestArgs request = new PriceVolumeStatusRequestArgs(_security, new Field[] 
            { 
                QuoteField.date_time, 
                QuoteField.transaction_volume,
                QuoteField.out_volume,
                QuoteField.transaction_count
            });

            if (_price_distribution_requestor != null)
            {
                _price_distribution_requestor.Cancel();
            }

            _price_distribution_requestor = DataService.Current.Provider.SendRequest(request);
            _price_distribution_requestor.DoneUI((_, data) =>
            {
                done_realy_data(data as PriceVolumeStatusReplyData);

            });
        }

        /// <summary>
        /// An empty reply trims all rows from the front with the grid detached, then adds one blank
        /// row and selects it, so the grid shows one empty row. A non-empty reply rebuilds
        /// list_data_souce and the totals before fill_data_table.
        /// </summary>
        public void done_realy_data(PriceVolumeStatusReplyData reply)
        {
            int data_count = reply.data.Count;

            if (data_count == 0)
            {
                if (data_table.Rows.Count > data_count)
                {
                    data_grid.ItemsSource = null;

                    // Counting down from Rows.Count to data_count removes Rows.Count minus
                    // data_count rows, each at index 0.
                    for (int i = data_table.Rows.Count; i > data_count; --i)
                    {
                        data_table.Rows.RemoveAt(0);
                    }

                    data_grid.ItemsSource = data_table.DefaultView;
                }
                if (data_table.Rows.Count == 0) data_table.Rows.Add();

                data_grid.Focus();
                data_grid.SelectedIndex = 0;


                return;
            }
            
            list_data_souce.Clear();
            max_transaction = 0;
            total_transaction = 0;
            int num = 0;
            // For price_decimal 2 this is "F2", so 10.5 becomes "10.50"; fill_data_table formats
            // the latest price the same way so the two texts can be compared.
            string priceDesc = "F" + _security.profile.price_decimal;

            foreach (var data in reply.data)
            {
                string price = data[QuoteField.latest].ValueAs<double>().ToString(priceDesc);
                double transaction = data[QuoteField.transaction_volume].ValueAs<double>();

                // Out volume as a percentage of volume with at most two decimals: 300 of 1200
                // gives "25", 1 of 3 gives "33.33".
                string ratio = ((data[QuoteField.out_volume].ValueAs<double>() / transaction) * 100).ToString("0.##");

                // Zero-volume levels are skipped, so they get no row and add nothing to the
                // maximum, the total or num.
                if (transaction != 0)
                {
                    dic_data_item.Clear();
                    dic_data_item.Add(PRICE, price);
                    // DEAL_COUNT is volume over volume_unit as whole-number text, e.g. 12345 / 100
                    // = 123.45 gives "123". RATIO keeps the raw volume's ToString so it can later
                    // be matched with max_transaction.ToString().
                    dic_data_item.Add(DEAL_COUNT, (transaction / _security.profile.volume_unit).ToString("0"));
                    dic_data_item.Add(RATIO, transaction.ToString());
                    dic_data_item.Add(BIDDING_RATIO, ratio);

                    // dic_data_item is a reused scratch dictionary, so each row stores its own
                    // copy; keeping the scratch object itself would make every entry the same
                    // dictionary.
                    Dictionary<string, string> item = new Dictionary<string, string>(dic_data_item);
                    list_data_souce.Add(item);

                    max_transaction = Math.Max(max_transaction, transaction);
                    max_transaction_count = Math.Max(max_transaction_count, data[QuoteField.transaction_count].ValueAs<int>());

                    total_transaction += transaction;
                    num++;
                }
            }

            fill_data_table();
        }

        /// <summary>
        /// Grows the table by the shortfall, then trims any excess from the front with the grid
        /// detached. Example: 2 rows and 5 levels adds 3 rows; 5 rows and 3 levels removes 2.
        /// </summary>
        public void fill_data_table()
        {
            int data_table_total_row_count = data_table.Rows.Count;

            for (int i = 0; i < list_data_souce.Count - data_table_total_row_count; i++)
            {
                data_table.Rows.Add();
            }
            
            if (data_table.Rows.Count > list_data_souce.Count)
            {
                data_grid.ItemsSource = null;

                for (int i = data_table.Rows.Count; i > list_data_souce.Count; --i)
                {
                    data_table.Rows.RemoveAt(0);
                }

                data_grid.ItemsSource = data_table.DefaultView;
            }

            string lastest_price_text = _lastest_price.ToString("F" + _security.profile.price_decimal);

            // The list is read backwards while rows are written forwards: level i goes to row
            // Count-1-i, so with 3 levels i=2 fills row 0 and i=0 fills row 2.
            for (int i = list_data_souce.Count - 1; i >= 0; --i)
            {
                DataRow row = data_table.Rows[list_data_souce.Count - 1 - i];
                var data = list_data_souce[i];

                Brush brush = null;
                // The formatted price is parsed back to a number: equal to pre_close gives white,
                // above gives the rise brush, below the fall brush.
                if (Convert.ToDouble(data[PRICE]) == pre_close)
                {
                    brush = QuickBrushes.DataWhite;
                }
                else if (Convert.ToDouble(data[PRICE]) > pre_close)
                {
                    brush = QuickBrushes.DataRise;
                }
                else
                {
                    brush = QuickBrushes.DataFall;
                }

                // The last argument is 1 for the row whose price text equals the latest price
                // formatted with the same decimals, and 0 otherwise; price cells carry 0 as ratio
                // and the current maximum volume.
                if (data[PRICE] == lastest_price_text)
                {
                    row[PRICE] = new ratio_value_data(data[PRICE], 0, max_transaction, brush, 1);
                }
                else
                {
                    row[PRICE] = new ratio_value_data(data[PRICE], 0, max_transaction, brush, 0);
                } 

                double transaction = 0;
                if (double.TryParse(data[DEAL_COUNT], out transaction))
                {
                    row[DEAL_COUNT] = transaction;
                }

                // RATIO holds transaction.ToString() and max_transaction was taken from one such
                // value, so the texts match for the largest-volume level; with ties, the match
                // written last, the highest row index, stays selected. This runs only while
                // _is_first_init.
                if (max_transaction.ToString() == data[RATIO] && _is_first_init)
                {
                    data_grid.Focus();
                    data_grid.SelectedIndex = list_data_souce.Count - 1 - i;
                    data_grid.ScrollIntoView(data_grid.SelectedItem);
                }

                // The RATIO cell carries the raw volume text, the bidding ratio as a number, the
                // maximum volume and the total volume, which the template column's converters
                // read.
                row[RATIO] = new ratio_value_data(data[RATIO], Convert.ToDouble(data[BIDDING_RATIO]), max_transaction, null, total_transaction);

                double ratio;

                if (double.TryParse(data[BIDDING_RATIO], out ratio))
                {
                    row[BIDDING_RATIO] = ratio;
                }
            }

            _is_first_init = false;

            txt_title.Text = code_name + " " + _security.code.ToString() + " 价量分布";
        }

        /// <summary>
        /// Cancels the name, trend and latest-price requestors, then resends the name and
        /// latest-price requests. The realtime reply sets code_name and pre_close for later fills;
        /// a failure shows its message in a MessageBox.
        /// </summary>
        public void request_code_name()
        {
            if (_code_name_requestor != null)
            {
                _code_name_requestor.Cancel();
            }

            if (trend_requestor != null)
            {
                trend_requestor.Cancel();
            }

            if (_lastest_price_requestor != null)
            {
                _lastest_price_requestor.Cancel();
            }
            //趋势分时
            TrendRequestArgs trend_args = new TrendRequestArgs(_security, "0", trend_fields);

            //初始信息
            RealtimeRequestArgs realtime_args = new RealtimeRequestArgs(_security, _fields);
            _code_name_requestor = DataService.Current.Provider.SendRequest(realtime_args);
            _code_name_requestor.DoneUI((_, data) =>
            {

                RealtimeReplyData realtime_data = (data as RealtimeReplyData);

                // A reply without this security leaves code_name and pre_close at their earlier
                // values.
                if(!realtime_data.data.ContainsKey(_security))return;

                var date_time = realtime_data.data[_security][QuoteField.date_time].ValueAs<string>();
                code_name = realtime_data.data[_security][QuoteField.security_name].ValueAs<string>();

                pre_close = realtime_data.data[_security][QuoteField.prev_close].ValueAs<double>();
            });

            _code_name_requestor.FailUI((_, data) =>
            {
                MessageBox.Show(data.message);
            });

            RealtimeRequestArgs realtime_lastest = new RealtimeRequestArgs(new List<Security> { _security }, new List<Field> { QuoteField.latest });

            _lastest_price_requestor = DataService.Current.Provider.SendRequest(realtime_lastest);
            // Unlike request_lastest_price, this callback only stores the price and does not chain
            // a distribution request.
            _lastest_price_requestor.DoneUI((_, data) =>
            {
                var realtime_data = data as RealtimeReplyData;

                if (realtime_data.data.ContainsKey(_security))
                    realtime_data.data[_security][QuoteField.latest].TryValueAs(ref _lastest_price);
            });
        }

        //创建框架
        private void init_page()
        {
            // Row 0 is a fixed 30-pixel title bar; row 1 keeps the default star height and gives
            // the rest to the grid.
            RowDefinition first_row = new RowDefinition();
            page_grid.RowDefinitions.Add(first_row);
            page_grid.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);

            RowDefinition second_row = new RowDefinition();
            page_grid.RowDefinitions.Add(second_row);

            Grid.SetRow(dockpanel_title, 0);
            Grid.SetRow(data_grid, 1);

            page_grid.Children.Add(dockpanel_title);
            page_grid.Children.Add(data_grid);

        }

        /// <summary>
        /// The left panel holds the quit label and the title, and txt_last docks right; with
        /// LastChildFill, txt_last, added last, takes the remaining width and stays right-aligned
        /// within it.
        /// </summary>
        private void InitTitleBar()
        {
            dockpanel_title.LastChildFill = true;
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            Label button = new Label() { Content = QuitImage, BorderThickness = new Thickness(0), Margin = new Thickness(0, 0, 10, 0), ToolTip = "返回" };
            // Clicking the quit label sends a synthetic key event through OS.SendKeyboardEvent
            // rather than closing the widget itself; whatever handles that key decides what
            // happens.
            button.MouseLeftButtonDown += (sender, e) =>
            {
                OS.SendKeyboardEvent(0x71, 0, 0, 0);
            };
            panel.Children.Add(button);
            panel.Children.Add(txt_title);
            DockPanel.SetDock(panel, Dock.Left);
            DockPanel.SetDock(txt_last, Dock.Right);
            dockpanel_title.Children.Add(panel);
            dockpanel_title.Children.Add(txt_last);
            txt_title.HorizontalAlignment = HorizontalAlignment.Center;
            txt_title.VerticalAlignment = VerticalAlignment.Center;
            txt_title.SetFontSizeKey("FontSize.Biggest");
            txt_last.SetFontSizeKey("FontSize.Smallest");
        }

        /// <summary>
        /// Read-only, with clipboard copy off, and bound to the table's DefaultView so row changes
        /// show without rebinding.
        /// </summary>
        private void init_data_grid()
        {
            data_grid.SetBackgroundKey("DataGrid.Static.Background");
            data_grid.BorderThickness = new Thickness(0);
            data_grid.IsReadOnly = true;
            data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            data_grid.ItemsSource = data_table.DefaultView;
        }

        /// <summary>
        /// The order of list_caption sets the column order. DEAL_COUNT and BIDDING_RATIO are double
        /// columns, so fill_data_table parses their text before writing; PRICE and RATIO hold
        /// ratio_value_data objects so their converters get brush, ratio and totals.
        /// </summary>
        private void init_data_table()
        {
            list_caption.Add(PRICE);
            list_caption.Add(DEAL_COUNT);
            list_caption.Add(RATIO);
            list_caption.Add(BIDDING_RATIO);

            foreach (var caption in list_caption)
            {
                if (caption == DEAL_COUNT || caption == BIDDING_RATIO)
                {
                    data_table.Columns.Add(caption);
                    data_table.Columns[caption].DataType = typeof(double);
                }
                else
                {
                    DataColumn col = new DataColumn(caption, typeof(ratio_value_data));
                    data_table.Columns.Add(col);
                }
            }
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout { Content = page_grid };
        }

        /// <summary>
        /// Sends the requests, marks the next fill as a first load so the largest row is selected,
        /// and starts the refresh timer.
        /// </summary>
        public override void StartDataFeed()
        {
            security_request_data();
            _is_first_init = true;
            _timer.Enabled = true;
        }

        /// <summary>
        /// The grid is detached before the rows are cleared and rebound after, so it keeps its
        /// columns and shows no rows.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer.Enabled = false;

            data_grid.ItemsSource = null;
            data_table.Rows.Clear();

            data_grid.ItemsSource = data_table.DefaultView;
        }

        private void clear_data_table()
        {
            data_table.Rows.Clear();
            foreach (DataRow row in data_table.Rows)
            {
                row[PRICE] = new ratio_value_data("", 0, 0, null, 0);
                row[RATIO] = new ratio_value_data("", 0, 0, null, 0);
                row[BIDDING_RATIO] = new ratio_value_data("", 0, 0, null, 0);
                row[DEAL_COUNT] = new ratio_value_data("", 0, 0, null, 0);
            }
        }

        /// <summary>
        /// Restarts only when the market text has two characters, the security is valid, and those
        /// characters appear at index 1 of the security's market text; for example, "AB" against
        /// "XAB" gives IndexOf 1 and restarts.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
                if (!_security.IsBad)
                    if (_security.market.ToString().IndexOf(market) == 1)
                        RestartDataFeed();
        }
    }

    /// <summary>
    /// Value object for PRICE and RATIO cells; its public fields are what the converters read.
    /// m_total_transaction holds the latest-price flag, 0 or 1, in price cells and the total volume
    /// in ratio cells.
    /// </summary>
    public class ratio_value_data
    {

        public string m_value;
        public double m_ratio;
        public double m_max_transaction;
        public Brush m_brush;
        public Brush m_backgroud_brush;
        public double m_total_transaction;

        public ratio_value_data(string value, double ratio, double max_transaction, Brush brush, double total_transaction)
        {
            m_value = value;
            m_ratio = ratio;
            m_max_transaction = max_transaction;
            m_brush = brush;
            m_total_transaction = total_transaction;
        }

        /// <summary>
        /// A text column bound to this object shows m_value, because WPF falls back to ToString
        /// when displaying it.
        /// </summary>
        public override string ToString()
        {
            return m_value.ToString();
        }
    }
}
