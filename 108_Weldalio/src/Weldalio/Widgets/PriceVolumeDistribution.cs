using Weldalio.Api.Quotes.Cache;
using Weldalio.Api.Quotes.Request;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using TickDataMarketCore;
using HWidget = Weldalio.Sdk.ModuleModel.Widget;
using Timer = System.Timers.Timer;

namespace Weldalio.Widgets
{
    public class PriceVolumeDistribution : HWidget, ISecuritySettable
    {
        /// <summary>
        /// Index in list_data_souce of the highest-volume item; fill_data_table turns it into a
        /// grid row index for the first selection.
        /// </summary>
        private int _currentIndex;
        private bool _isFromVolumeStatistic;
        private bool _isShow = false;
        /// <summary>
        /// The field initializer runs on the thread that constructs the widget, so this holds that
        /// thread's id for the IsUi check.
        /// </summary>
        private int UiThread = Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// Always reports true, and the setter discards any value.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        private Grid page_grid = new Grid();
        private TextBlock txt_title = new TextBlock();
        private TextBlock txt_last = new TextBlock() { VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right };
        private DockPanel dockpanel_title = new DockPanel() { Height = 20, Margin = new Thickness(15, 0, 15, 0), VerticalAlignment = VerticalAlignment.Bottom };
        private DataGrid data_grid = new DataGrid();
        private DataTable data_table = new DataTable();
        private List<String> list_caption = new List<String>();
        private string code_name = string.Empty;
        private Double pre_close;
        private Double max_transaction;
        /// <summary>
        /// Passed to every width_Convert except the one for the text label in the volume cell
        /// template.
        /// </summary>
        private Double max_panel_width = 1150;
        private Int32 max_transaction_count;
        /// <summary>
        /// These four strings serve at once as DataTable column names, keys in the per-price
        /// dictionaries, and header text, because headers are built from the property name.
        /// </summary>
        private const String PRICE = "价格";
        private const String DEAL_COUNT = "成交量";
        private const String RATIO = "占成交总量比例";
        private const String BIDDING_RATIO = "竞买率%";
        private Double total_transaction;
        private double _lastest_price;

        private Security _security = Security.BadSecurity;
        private bool _is_first_init = true;
        private Timer _timer = new Timer();
        /// <summary>
        /// Scratch dictionary that is cleared and refilled for each price, then copied, so
        /// list_data_souce entries don't share one instance.
        /// </summary>
        private Dictionary<string, string> dic_data_item = new Dictionary<string, string>();
        private List<Dictionary<string, string>> list_data_souce = new List<Dictionary<string, string>>();
        private TopMostPopup _dataGridRowPopup = new TopMostPopup() { IsOpen = false, Topmost = false };
        /// <summary>
        /// Fields asked for by request_code_name: the name and both previous-close kinds used for
        /// the rise and fall colours.
        /// </summary>
        private List<QuoteField> _fields = new(){
            QuoteFields.date_time,
            QuoteFields.full_code,
            QuoteFields.prev_close,
            QuoteFields.security_name,
            QuoteFields.market_time_index,
            QuoteFields.pre_settlement,
            };
        private WeldalioIcon QuitImage = new WeldalioIcon("DrawingGroup.Quit");
        private HWidget _turnOverWidget;

        public PriceVolumeDistribution(ViewableModule parent_module) : base(parent_module)
        {
            // Builds the page grid and wraps it. init_page runs next and also creates the popup,
            // so _turnOverWidget exists before any visibility change reaches it.
            Child = CreateDefaultLayout();
            txt_last.set_ui_text("Common.PageUpOrDown");
            init_page();
            InitTitleBar();
            // Columns are added before init_data_grid binds the view, in the order PRICE,
            // DEAL_COUNT, RATIO, BIDDING_RATIO.
            init_data_table();
            init_data_grid();
            data_grid.AutoGeneratingColumn += delegate (object sender, DataGridAutoGeneratingColumnEventArgs e)
            {
                column_style_customization(sender, e);
            };
            // System.Timers.Timer raises Elapsed on a thread-pool thread. That is why later
            // replies are checked against the UI thread id.
            _timer.Interval = 8000;
            _timer.Elapsed += new ElapsedEventHandler(_timer_elapsed);
            IsVisibleChanged += PriceVolumeDistributionWidget_VisibleChanged;
        }

        /// <summary>
        /// Decides whether the turnover popup may show. It may for option markets and the five
        /// listed gold and futures markets, but not for the commodity index market or any code
        /// containing "8888". The popup opens only when the widget becomes visible and that check
        /// passes, and it is closed in every other case.
        /// </summary>
        private void PriceVolumeDistributionWidget_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _isShow = _security.Market.IsOption() || _security.Market.IsOneOf(
                Markets.ShangHaiGold,
                Markets.IndexFuture,
                Markets.ShangHaiFutures,
                Markets.DaLianFutures,
                Markets.ZhengZhouFutures);
            if (_security.Market.Equals(Markets.CommodityIndex) || _security.Code.ToString().Contains("8888"))
            {
                _isShow = false;
            }
            if ((bool)e.NewValue && _isShow == true)
            {
                Focus();
                (_turnOverWidget as ISecuritySettable).Security = _security;
                _dataGridRowPopup.IsOpen = true;
            }
            else
            {
                _dataGridRowPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// True only on the thread that constructed the widget.
        /// </summary>
        private bool IsUi => Thread.CurrentThread.ManagedThreadId == UiThread;

        private void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            request_lastest_price();
        }

        /// <summary>
        /// Runs on each timer tick. It stores the latest price first and then refreshes the
        /// distribution, so fill_data_table can flag the row whose price equals that latest price.
        /// If the reply lacks the security, the previous _lastest_price is kept.
        /// </summary>
        public async void request_lastest_price()
        {
            var protocol = await Sdk.NewProtocol.DataCenter.RequestRealtimeV2(_security, new List<QuoteField> { QuoteFields.latest });
            var reply = new RealtimeReplyData((IEnumerable<DataResponse>)protocol, null);
            // The protocol is reset once its data has been copied into the reply object.
            protocol.Reset();
            if (reply.data.ContainsKey(_security))
            {
                reply.data[_security][QuoteFields.latest].TryValueAsDouble(out _lastest_price);
            }
            request_price_distribution_data();
        }

        private void column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == RATIO)
            {
                bind_template_column(e);
            }
            else
            {
                var clum = new DataGridTextColumn();
                var cell_style = Theme.MakeCellStyleCopy();
                var element_style = new Style(typeof(TextBlock));
                element_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                element_style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                clum.Width = DataGridLength.Auto;
                clum.MinWidth = 70;
                Binding column_binding = new(e.PropertyName);
                clum.Binding = column_binding;
                var header = new DataGridColumnHeader();
                header.Content = new TextBlock() { Text = e.PropertyName };
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                clum.Header = header;
                // Price and volume cells get their foreground from color_Convert with type_id 0,
                // fed the cell's own value.
                if (e.PropertyName == PRICE || e.PropertyName == DEAL_COUNT)
                {
                    Binding binding = new(e.PropertyName);
                    color_Convert convert = new();
                    binding.Converter = convert;
                    convert.type_id = 0;
                    cell_style.Setters.Add(new Setter(TextBlock.ForegroundProperty, binding));
                }
                // The price column also binds its cell background through color_Convert with
                // type_id 1.
                if (e.PropertyName == PRICE)
                {
                    Binding binding = new(e.PropertyName);
                    color_Convert convert = new();
                    binding.Converter = convert;
                    convert.type_id = 1;
                    cell_style.Setters.Add(new Setter(Border.BackgroundProperty, binding));
                }
                if (e.PropertyName == DEAL_COUNT)
                {
                    element_style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(0, 0, 7, 0)));
                }
                clum.CellStyle = cell_style;
                clum.ElementStyle = element_style;
                e.Column = clum;
            }
        }

        /// <summary>
        /// Builds the bar cell for the ratio column: a 17-high bordered box whose width comes from
        /// width_Convert id 3, and inside it a 15-high panel (id 0) holding a fall-brush rectangle
        /// (id 1) and then a rise-brush rectangle (id 2), both docked left. After the box comes a
        /// text label (id 4). Each binding reads the same cell value, so every width and the text
        /// come from one object.
        /// </summary>
        private void bind_template_column(DataGridAutoGeneratingColumnEventArgs e)
        {
            // Star width lets the bar column take the space left over by the auto-width columns.
            var template_clum = new DataGridTemplateColumn() { Width = new DataGridLength(100d, DataGridLengthUnitType.Star) };
            DataTemplate dataTemplate = new DataTemplate();

            FrameworkElementFactory dockpanel = new FrameworkElementFactory(typeof(DockPanel));
            dockpanel.SetValue(DockPanel.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);

            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetResourceReference(Border.BorderBrushProperty, BrushKeys.DataUnchanged);
            border.SetValue(DockPanel.HeightProperty, (double)17);
            border.SetValue(DockPanel.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left);
            Binding width_bind = new(e.PropertyName);
            width_Convert con_vert = new()
            {
                m_width_id = 3,
                max_panel_width = this.max_panel_width
            };
            width_bind.Converter = con_vert;
            border.SetBinding(DockPanel.WidthProperty, width_bind);
            //data_style
            FrameworkElementFactory DataDockPanel = new FrameworkElementFactory(typeof(DockPanel));
            DataDockPanel.SetValue(DockPanel.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left);
            DataDockPanel.SetValue(DockPanel.HeightProperty, (double)15);
            Binding datadockpanel_binding = new(e.PropertyName);
            width_Convert datadockpanelm_convert = new()
            {
                m_width_id = 0,
                max_panel_width = this.max_panel_width
            };
            datadockpanel_binding.Converter = datadockpanelm_convert;
            DataDockPanel.SetBinding(DockPanel.WidthProperty, datadockpanel_binding);
            FrameworkElementFactory rectangle_r = new FrameworkElementFactory(typeof(Rectangle));
            FrameworkElementFactory rectangle_m = new FrameworkElementFactory(typeof(Rectangle));
            rectangle_m.SetValue(DockPanel.HeightProperty, (double)15);
            rectangle_m.SetValue(DockPanel.DockProperty, System.Windows.Controls.Dock.Left);
            rectangle_m.SetResourceReference(Shape.FillProperty, BrushKeys.DataFall);
            Binding rectangle_binding_m = new(e.PropertyName);
            width_Convert convert_m = new()
            {
                m_width_id = 1,
                max_panel_width = this.max_panel_width
            };
            rectangle_binding_m.Converter = convert_m;
            rectangle_m.SetBinding(DockPanel.WidthProperty, rectangle_binding_m);

            rectangle_r.SetValue(DockPanel.HeightProperty, (double)15);
            rectangle_r.SetValue(DockPanel.DockProperty, System.Windows.Controls.Dock.Left);
            rectangle_r.SetResourceReference(Shape.FillProperty, BrushKeys.DataRise);
            Binding rectangle_binding_r = new(e.PropertyName);
            width_Convert convert_r = new()
            {
                m_width_id = 2,
                max_panel_width = this.max_panel_width
            };
            rectangle_binding_r.Converter = convert_r;
            rectangle_r.SetBinding(DockPanel.WidthProperty, rectangle_binding_r);

            FrameworkElementFactory Data = new FrameworkElementFactory(typeof(TextBlock));
            Data.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataFieldValue);
            Data.SetValue(DockPanel.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            Binding colum_binding = new(e.PropertyName);
            width_Convert convert = new()
            {
                m_width_id = 4,
            };
            colum_binding.Converter = convert;
            Data.SetBinding(TextBlock.TextProperty, colum_binding);
            Data.SetValue(DockPanel.MarginProperty, new Thickness(6, 0, 0, 0));
            // Child order matters: both rectangles dock left, so the fall part is drawn before the
            // rise part.
            DataDockPanel.AppendChild(rectangle_m);
            DataDockPanel.AppendChild(rectangle_r);

            border.AppendChild(DataDockPanel);
            dockpanel.AppendChild(border);
            dockpanel.AppendChild(Data);

            DataGridColumnHeader headr = new DataGridColumnHeader() { Content = e.PropertyName };
            headr.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            template_clum.Header = headr;


            dataTemplate.VisualTree = dockpanel;
            template_clum.CellTemplate = dataTemplate;
            e.Column = template_clum;
        }

        /// <summary>
        /// Turns the timer off before anything else so a tick cannot request data for the old
        /// security mid-switch. When hidden, the timer stays off and nothing is requested. When
        /// visible, the first-selection and volume-statistic flags are reset so the next fill
        /// selects the highest-volume row, a new request is started and the timer turned back on.
        /// </summary>
        public Security Security
        {
            get=> _security;
            set
            {
                _security = value;
                if (IsVisible == false)
                {
                    _timer.Enabled = false;
                }
                else
                {
                    _timer.Enabled = false;
                    _is_first_init = true;
                    _isFromVolumeStatistic = false;
                    security_request_data();
                    _timer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Both calls are async void and are not awaited, so the name and previous-close lookup and
        /// the distribution request finish in any order.
        /// </summary>
        public void security_request_data()
        {
            request_code_name();
            request_price_distribution_data();
        }

        /// <summary>
        /// Builds the semi-transparent popup hosting a TurnoverStatistic widget. It is placed below
        /// the page-hint text, 30 further down, 85 to the left and 220 wide.
        /// </summary>
        private void InitailizePopUpWindow()
        {
            var border = new Border();
            border.BorderThickness = new Thickness(1);
            border.SetBorderBrushKey(BrushKeys.L3);
            border.SetBackgroundKey(BrushKeys.F1);
            border.Opacity = 0.9;
            _turnOverWidget = ModuleHost.CreateWidget(WidgetKeys.TurnoverStatistic);
            border.Child = _turnOverWidget;
            _dataGridRowPopup.Child = border;
            _dataGridRowPopup.AllowsTransparency = true;
            _dataGridRowPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            _dataGridRowPopup.PlacementTarget = txt_last;
            _dataGridRowPopup.VerticalOffset = 30;
            _dataGridRowPopup.HorizontalOffset = -85;
            _dataGridRowPopup.Width = 220;
        }

        /// <summary>
        /// Requests the distribution fields and builds the reply. The continuation after await may
        /// not be on the UI thread, so the reply is applied directly only when IsUi holds and is
        /// otherwise queued with Dispatcher.BeginInvoke.
        /// </summary>
        public async void request_price_distribution_data()
        {

            var protocol = await Sdk.NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(_security, new List<QuoteField> {
                QuoteFields.date_time,
                QuoteFields.transaction_volume,
                QuoteFields.transaction_count,
                QuoteFields.out_volume,
                QuoteFields.in_volume  });
            PriceVolumeStatusReplyData reply_data = new(protocol);
            if (IsUi == true)
            {
                done_realy_data(reply_data);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    done_realy_data(reply_data);
                }));
            }
        }

        /// <summary>
        /// Turns a reply into list_data_souce and refreshes totals, then calls fill_data_table. An
        /// empty reply instead removes every existing row, adds one blank row and selects it, so
        /// the grid always keeps exactly one row.
        /// </summary>
        public void done_realy_data(PriceVolumeStatusReplyData reply)
        {
            var reply_count = reply.data.Count;
            if (reply_count == 0)
            {
                if (data_table.Rows.Count > reply_count)
                {
                    data_grid.ItemsSource = null;
                    for (int i = data_table.Rows.Count, j = reply_count; j < i; j++)
                    {
                        data_table.Rows.RemoveAt(0);
                    }
                    data_grid.ItemsSource = data_table.DefaultView;
                }
                if (data_table.Rows.Count == 0)
                {
                    data_table.Rows.Add();
                }
                data_grid.Focus();
                data_grid.SelectedIndex = 0;
                return;
            }
            list_data_souce.Clear();
            max_transaction = 0;
            total_transaction = 0;
            int count = 0;
            // Price format from the security's decimal count, for example 2 gives "F2", so 12.5 is
            // stored as "12.50".
            string format = "F" + Core.collection_profile.GetCodeDecimal(_security).ToString();

            foreach (Dictionary<Field, FieldValue> data in reply.data)
            {
                string price = data[QuoteFields.latest].ValueAsDouble().ToString(format);
                Double amount = data[QuoteFields.transaction_volume].ValueAsDouble();
                string count_value = data[QuoteFields.transaction_count].ValueAsString();
                // Active-buy percentage as out volume over total volume. For out 600 and volume
                // 2500 this is 24. It is computed before the zero check, but rows with zero volume
                // are skipped and never use it.
                string buy_sale_ratio = ((data[QuoteFields.out_volume].ValueAsDouble() / amount) * 100d).ToString("0.##");
                if (amount != 0)
                {
                    dic_data_item.Clear();
                    dic_data_item.Add(PRICE, price);
                    // Volume in trading units rounded to whole numbers: 2500 shares with 100 per
                    // unit gives "25".
                    dic_data_item.Add(DEAL_COUNT, (amount / _security.Market.Info.ShareCountPerUnit).ToString("0"));
                    // The raw volume is kept as a string so fill_data_table can match it against
                    // max_transaction.ToString() to find the peak row.
                    dic_data_item.Add(RATIO, amount.ToString());
                    dic_data_item.Add(BIDDING_RATIO, buy_sale_ratio);
                    Dictionary<string, string> dic = new(dic_data_item);
                    list_data_souce.Add(dic);
                    max_transaction = Math.Max(max_transaction, amount);
                    max_transaction_count = Math.Max(max_transaction_count, data[QuoteFields.transaction_count].ValueAsInt32());
                    total_transaction += amount;
                    count += 1;
                }
            }
            fill_data_table();
        }

        /// <summary>
        /// Makes data_table hold exactly as many rows as list_data_souce, then writes the items in
        /// reverse order. Surplus rows are removed from the front while the grid is detached from
        /// the view, and the view is reattached afterwards.
        /// </summary>
        public void fill_data_table()
        {
            var table_count = data_table.Rows.Count;
            for (int i = 0; i < list_data_souce.Count - table_count; i++)
            {
                data_table.Rows.Add();
            }
            if (data_table.Rows.Count > list_data_souce.Count)
            {
                data_grid.ItemsSource = null;
                for (int i = data_table.Rows.Count, j = list_data_souce.Count; j < i; j++)
                {
                    data_table.Rows.RemoveAt(0);
                }
                data_grid.ItemsSource = data_table.DefaultView;
            }
            // Item i goes to row Count-1-i. With three items, item 2 fills row 0 and item 0 fills
            // row 2, so the reply order is shown reversed.
            for (int i = list_data_souce.Count - 1; i >= 0; i--)
            {


                DataRow row = data_table.Rows[list_data_souce.Count - 1 - i];
                Dictionary<string, string> saveDic = list_data_souce[i];

                Brush brush;
                // Colour by comparison with the previous close or settlement: equal is unchanged,
                // higher is rise, lower is fall. The price is parsed back from its formatted
                // string, so it is compared at the security's decimal places.
                if (Convert.ToDouble(saveDic[PRICE]) == pre_close)
                {
                    brush = Theme.Brushes[BrushKeys.DataUnchanged];
                }
                else if (Convert.ToDouble(saveDic[PRICE]) > pre_close)
                {
                    brush = Theme.Brushes[BrushKeys.DataRise];
                }
                else
                {
                    brush = Theme.Brushes[BrushKeys.DataFall];
                }
                // The last constructor argument is 1 only for the row whose price equals the
                // latest price, and 0 otherwise.
                if (Convert.ToDouble(saveDic[PRICE]) == _lastest_price)
                {
                    row[PRICE] = new ratio_value_data(saveDic[PRICE], 0, max_transaction, brush, 1);
                }
                else
                {
                    row[PRICE] = new ratio_value_data(saveDic[PRICE], 0, max_transaction, brush, 0);
                }
                double count;
                if (double.TryParse(saveDic[DEAL_COUNT], out count))
                {
                    row[DEAL_COUNT] = count;
                }
                // Both strings come from the same double's ToString, so this matches the row or
                // rows holding the largest volume.
                if (max_transaction.ToString() == saveDic[RATIO])
                {
                    if (_isFromVolumeStatistic == false)
                    {
                        _currentIndex = i;
                    }
                    // Only the first fill after a reset moves the selection. It converts
                    // _currentIndex into its row with the same Count-1-i mapping, scrolls that row
                    // into view, and then clears the flag so later timer refreshes keep the user's
                    // selection.
                    if (_is_first_init == true)
                    {
                        var index = list_data_souce.Count - 1 - _currentIndex;
                        if (index < 0)
                        {
                            index = 0;
                        }

                        if (index >= 0)
                        {
                            data_grid.Focus();
                            data_grid.SelectedIndex = index;
                            data_grid.ScrollIntoView(data_grid.SelectedItem);

                            _is_first_init = false;
                        }
                    }
                }


                // The ratio cell gets this price's volume, its active-buy percentage, the peak
                // volume and the total volume. The bar template's converters work from this
                // object.
                row[RATIO] = new ratio_value_data(saveDic[RATIO], Convert.ToDouble(saveDic[BIDDING_RATIO]), max_transaction, null, total_transaction);
                double ratio;
                if (double.TryParse(saveDic[BIDDING_RATIO], out ratio))
                {
                    row[BIDDING_RATIO] = ratio;
                }
            }
        }

        /// <summary>
        /// Makes two cached realtime requests. The first gives the name and previous close:
        /// pre-settlement for futures and spot, otherwise prev_close when present. The second gives
        /// the latest price. The title is updated only after both; if the first reply lacks the
        /// security, the method returns and nothing changes.
        /// </summary>
        public async void request_code_name()
        {
            var cacheInfo = await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { _security }, _fields);
            var reply = new RealtimeReplyDataWithCache(cacheInfo);
            cacheInfo.RealTimeResponse.Reset();
            if (!reply.Data.ContainsKey(_security))
            {
                return;
            }
            code_name = reply.Data[_security][QuoteFields.security_name].ValueAsString();
            if (_security.Market.IsFutureOrSpot())
            {
                pre_close = reply.Data[_security][QuoteFields.pre_settlement].ValueAsDouble();
            }
            else if (reply.Data[_security].ContainsKey(QuoteFields.prev_close))
            {
                pre_close = reply.Data[_security][QuoteFields.prev_close].ValueAsDouble();
            }
            var lastestCacheInfo = await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { _security }, new[] { QuoteFields.latest });
            reply = new RealtimeReplyDataWithCache(lastestCacheInfo);
            lastestCacheInfo.RealTimeResponse.Reset();
            if (reply.Data.ContainsKey(_security))
            {
                reply.Data[_security][QuoteFields.latest].TryValueAsDouble(out _lastest_price);
            }
            // Title is the name, the code, then a fixed label.
            txt_title.Text = code_name + " " + _security.Code.ToString() + " 价量分布";
        }

        private void init_page()
        {
            // Row 0 is a fixed 30-pixel title strip; row 1 takes the rest for the grid.
            RowDefinition row1 = new RowDefinition();
            page_grid.RowDefinitions.Add(row1);
            page_grid.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
            RowDefinition row2 = new RowDefinition();
            page_grid.RowDefinitions.Add(row2);

            Grid.SetRow(dockpanel_title, 0);
            Grid.SetRow(data_grid, 1);

            page_grid.Children.Add(dockpanel_title);
            page_grid.Children.Add(data_grid);
            InitailizePopUpWindow();
        }

        private void InitTitleBar()
        {
            dockpanel_title.LastChildFill = true;
            var header_panel = new StackPanel() { Orientation = Orientation.Horizontal };
            var exit_logo = new Label()
            {
                Content = QuitImage,
                BorderThickness = ThickNessHelper.zero,
                Margin = new Thickness(0, 0, 10, 0),
                ToolTip = "返回",
            };
            // Clicking the quit icon focuses the main window and sends virtual-key 0x1b (Escape)
            // through keybd_event.
            exit_logo.MouseLeftButtonDown += (sender, e) =>
            {
                Application.Current.MainWindow.Focus();
                WinApi.keybd_event((byte)0x1b, 0, 0, 0);
            };
            header_panel.Children.Add(exit_logo);
            header_panel.Children.Add(txt_title);

            // Docking the header left and the hint right, with LastChildFill set, lets the hint
            // take the remaining width and align right.
            DockPanel.SetDock(header_panel, Dock.Left);
            DockPanel.SetDock(txt_last, Dock.Right);
            dockpanel_title.Children.Add(header_panel);
            dockpanel_title.Children.Add(txt_last);
            txt_title.HorizontalAlignment = HorizontalAlignment.Center;
            txt_title.VerticalAlignment = VerticalAlignment.Center;
            txt_title.SetFontSizeKey(FontKeys.Bigger);
            txt_last.SetFontSizeKey(FontKeys.Smaller);
        }
        private void init_data_grid()
        {
            data_grid.SetBackgroundKey(BrushKeys.F1);
            data_grid.BorderThickness = ThickNessHelper.zero;
            // Read-only with clipboard copy off; the grid only displays refreshed rows.
            data_grid.IsReadOnly = true;
            data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            data_grid.ItemsSource = data_table.DefaultView;
        }

        private void init_data_table()
        {
            list_caption.Add(PRICE);
            list_caption.Add(DEAL_COUNT);
            list_caption.Add(RATIO);
            list_caption.Add(BIDDING_RATIO);

            foreach (string captions in list_caption)
            {
                // Volume and active-buy columns are doubles so they sort numerically. Price and
                // ratio hold ratio_value_data objects for the converters.
                if (captions == DEAL_COUNT || captions == BIDDING_RATIO)
                {
                    data_table.Columns.Add(captions);
                    data_table.Columns[captions].DataType = System.Type.GetType("System.Double");
                }
                else
                {
                    DataColumn col = new DataColumn(captions, typeof(ratio_value_data));
                    data_table.Columns.Add(col);
                }
            }

        }
        public UserControl CreateDefaultLayout()
        {
            UserControl my_page = new UserControl();
            my_page.Content = page_grid;
            my_page.SetDefaultFontConfig();
            return my_page;
        }

        //对外widget接口
        public override void StartDataFeed()
        {
            security_request_data();
            _is_first_init = true;
            _timer.Enabled = true;
        }
        /// <summary>
        /// Stops refreshing and empties the table, detaching the grid while rows are cleared and
        /// reattaching the empty view.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer.Enabled = false;
            data_grid.ItemsSource = null;
            data_table.Rows.Clear();
            data_grid.ItemsSource = data_table.DefaultView;
        }

        /// <summary>
        /// Restarts the feed only for a two-character market code found at position 1 of the
        /// current security's market string. Null or bad securities are ignored.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Core.Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }
    }
}
