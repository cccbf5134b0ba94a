/*
 * Shows the current security's traded prices as a table: volume, each price's share of total
 * volume drawn as a split bar, and the out-volume ratio, refreshed every 8 seconds. Setting
 * security or StartDataFeed calls request_code_name, which fetches the name, previous close and
 * latest price and then requests the distribution. The timer only refreshes the latest price
 * before making that same request. Replies are passed to the dispatcher, where done_realy_data
 * turns them into list_data_souce dictionaries and fill_data_table rewrites the data_table rows in
 * reverse order. Columns are generated from data_table, and column_style_customization swaps in
 * styled or template columns that draw ratio_value_data through width_Convert and color_Convert.
 */
using Weldalio.Core.Extension;
using OS = Weldalio.Util.OS;
using DataGridExtension = Weldalio.UI.Controls.DataGridExtension;
using TextBlockExtension = Weldalio.UI.Controls.TextBlockExtension;
using ThickNessHelper = Weldalio.UI.Controls.ThickNessHelper;
using QuickBrushes = Weldalio.UI.QuickBrushes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using System.Timers;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel.Composition;
using System.Data;
using Weldalio.UI;

namespace Module.PriceVolumeDistribution
{
    public class PriceVolumeDistribution : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.ISecuritySettable
    {
        Grid page_grid = new Grid();
        TextBlock txt_title = new TextBlock();
        TextBlock txt_last = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Right };
        DockPanel dockpanel_title = new DockPanel() { Height = 20, Margin = new Thickness(15, 0, 15, 0), VerticalAlignment = VerticalAlignment.Center };
        DataGrid data_grid = new DataGrid();
        DataTable data_table = new DataTable();
        System.Collections.Generic.List<String> list_caption = new System.Collections.Generic.List<string>();
        String code_name = string.Empty;
        /// <summary>
        /// Compared with each row's price to pick the rise, fall or flat brush; keeps its old value
        /// when request_code_name finds the security missing from its reply.
        /// </summary>
        double pre_close = 0;
        /// <summary>
        /// Largest single-price volume in the last non-empty reply; every bar width is scaled
        /// against it.
        /// </summary>
        double max_transaction = 0;
        /// <summary>
        /// Raised by done_realy_data but never reset between replies.
        /// </summary>
        int max_transaction_count = 0;
        /// <summary>
        /// Handed to each width-mode width_Convert, so the row with the largest volume gets a bar
        /// this wide.
        /// </summary>
        double max_panel_width = 1150;
        Security _security = Security.BadSecurity;
        /// <summary>
        /// While true, fill_data_table selects and scrolls to the largest-volume row. It is cleared
        /// after every fill and set again by the security setter and StartDataFeed.
        /// </summary>
        bool _is_first_init = true;
        private const string PRICE = "价格";
        private const string DEAL_COUNT = "成交量";
        private const string RATIO = "占成交总量比例";
        private const string BIDDING_RATIO = "竞买率%";
        /// <summary>
        /// Sum of all kept volumes, used as the denominator of the percentage label.
        /// </summary>
        double total_transaction = 0;
        System.Timers.Timer _timer = new System.Timers.Timer();
        /// <summary>
        /// Scratch dictionary reused for every price; done_realy_data copies it before storing it.
        /// </summary>
        Dictionary<String, String> dic_data_item = new Dictionary<string, string>();
        List<Dictionary<string, string>> list_data_souce = new List<Dictionary<string, string>>();
        List<QuoteField> _fields = new List<QuoteField>(){QuoteFields.date_time , QuoteFields.full_code, QuoteFields.prev_close, QuoteFields.security_name,QuoteFields.market_time_index};
        List<Field> trend_fields = new List<Field>(){ QuoteFields.lead_index, QuoteFields.average_price, QuoteFields.transaction_amount };
        /// <summary>
        /// The row whose price equals this value gets the highlight background.
        /// </summary>
        double _lastest_price = 0;
        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get { return true; } set { } }
        public PriceVolumeDistribution(ViewableModule parent_module)
            : base(parent_module)
        {
            txt_last.set_ui_text("Common.PageUpOrDown");
            init_page();
            InitTitleBar();
            init_data_table();
            init_data_grid();
            data_grid.AutoGeneratingColumn += (sender, e) => { column_style_customization(sender, e); };
            // Every 8 seconds; the timer runs only while enabled by the security setter or
            // StartDataFeed.
            _timer.Interval = 8 * 1000;
            _timer.Elapsed += _timer_elapsed;
        }
        Weldalio.UI.Controls.WeldalioIcon QuitImage = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.Quit");
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread; the grid itself is only
        /// touched later, through Dispatcher.BeginInvoke.
        /// </summary>
        void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            request_lastest_price();
        }
        /// <summary>
        /// If the reply lacks the security, _lastest_price keeps its previous value and the
        /// distribution is still requested.
        /// </summary>
        public async void request_lastest_price()
        {
            var data = await NewProtocol.DataCenter.RequestRealtimeV2(_security, new QuoteField[] { QuoteFields.latest });
            RealtimeReplyData reply_data = new RealtimeReplyData(data);
            data.Reset();
            if (reply_data.data.ContainsKey(_security))
            {
                reply_data.data[_security][QuoteFields.latest].TryValueAsDouble(out _lastest_price);
            }
            this.request_price_distribution_data();
        }
        /// <summary>
        /// Replaces each generated column: RATIO becomes the bar template column, and every other
        /// column becomes a right-aligned text column with its own header.
        /// </summary>
        void column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == RATIO)
            {
                bind_template_column(e);
            }
            else
            {
                DataGridTextColumn dataColumn = new DataGridTextColumn();
                Style CellStyle = Theme.MakeCellStyleCopy();
                Style ElementStyle = new Style(typeof(TextBlock));
                ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));//设置对答用右对齐
                ElementStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
                dataColumn.Width = DataGridLength.Auto;
                dataColumn.MinWidth = 70;
                if (e.PropertyName == BIDDING_RATIO)//设置竞买率单元格的字体颜色
                {
                    ElementStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, QuickBrushes.DataWhite));
                }
                // Binds to the DataRowView column with the same name as the property.
                System.Windows.Data.Binding o = new System.Windows.Data.Binding(e.PropertyName);
                dataColumn.Binding = o;
                //修改表头居右并设置背景色
                System.Windows.Controls.Primitives.DataGridColumnHeader dg_header = new System.Windows.Controls.Primitives.DataGridColumnHeader();
                TextBlock txt = new TextBlock() { Text = e.PropertyName };
                dg_header.Content = txt;
                dg_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                dg_header.SetValue(Control.ForegroundProperty, QuickBrushes.DataWhite);
                dataColumn.Header = dg_header;
                // PRICE cells bind twice to the same ratio_value_data: type_id 0 sets the
                // foreground to the row's brush, and the next block's type_id 1 sets the
                // background highlight.
                if (e.PropertyName == PRICE)//设置价格值的字体颜色
                {
                    System.Windows.Data.Binding binding = new System.Windows.Data.Binding(e.PropertyName);
                    color_Convert col_convert = new color_Convert();
                    binding.Converter = col_convert;
                    col_convert.type_id = 0;
                    CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, binding));
                }
                if (e.PropertyName == PRICE)//g给价格单元格的背景色设置一个binding使第一列随着价格变化
                {
                    System.Windows.Data.Binding binding = new System.Windows.Data.Binding(e.PropertyName);
                    color_Convert col_convert = new color_Convert();
                    binding.Converter = col_convert;
                    col_convert.type_id = 1;
                    CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, binding));
                }
                // DEAL_COUNT cells hold doubles, not ratio_value_data, so color_Convert takes its
                // null branch and the foreground is always the DataMacro brush.
                if (e.PropertyName == DEAL_COUNT)//设置成交量单元格的颜色和右边距
                {
                    System.Windows.Data.Binding binding = new System.Windows.Data.Binding(e.PropertyName);
                    color_Convert col_convert = new color_Convert();
                    binding.Converter = col_convert;
                    col_convert.type_id = 0;
                    CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, binding));
                    ElementStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 0, 7, 0)));
                }
                dataColumn.CellStyle = CellStyle;
                dataColumn.ElementStyle = ElementStyle;
                e.Column = dataColumn;
            }
        }
        /// <summary>
        /// Builds the cell template for RATIO: a bordered bar made of two rectangles, followed by a
        /// percentage label. All of them bind to the same ratio_value_data in different
        /// width_Convert modes.
        /// </summary>
        void bind_template_column(DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTemplateColumn column = new DataGridTemplateColumn();
            // Star width lets this column take the space left over after the auto-sized text
            // columns.
            column.Width = new DataGridLength(100, DataGridLengthUnitType.Star);
            DataTemplate dtm = new DataTemplate();
            FrameworkElementFactory dockpanel = new FrameworkElementFactory(typeof(DockPanel));
            dockpanel.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            FrameworkElementFactory backgroud_border = new FrameworkElementFactory(typeof(Border));//设置背景框
            backgroud_border.SetValue(Control.BorderThicknessProperty, new Thickness(1));
            backgroud_border.SetValue(Control.BorderBrushProperty, QuickBrushes.DataWhite);
            backgroud_border.SetValue(FrameworkElement.HeightProperty, 17d);
            backgroud_border.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            // Mode 3 makes the border 2 units wider than the bar, which matches its 1-unit
            // thickness on each side.
            System.Windows.Data.Binding binding_background_border = new System.Windows.Data.Binding(e.PropertyName);
            width_Convert background_border_convert = new width_Convert();
            background_border_convert.m_width_id = 3;
            background_border_convert.max_panel_width = max_panel_width;
            binding_background_border.Converter = background_border_convert;
            backgroud_border.SetBinding(FrameworkElement.WidthProperty, binding_background_border);
            FrameworkElementFactory bar_panel = new FrameworkElementFactory(typeof(DockPanel));
            bar_panel.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            bar_panel.SetValue(FrameworkElement.HeightProperty, 15d);
            // Mode 0 gives the panel the full bar width, which the two rectangles then share.
            System.Windows.Data.Binding binding_bar_panel = new System.Windows.Data.Binding(e.PropertyName);
            width_Convert bar_panel_convert = new width_Convert();
            bar_panel_convert.m_width_id = 0;
            bar_panel_convert.max_panel_width = max_panel_width;
            binding_bar_panel.Converter = bar_panel_convert;
            bar_panel.SetBinding(FrameworkElement.WidthProperty, binding_bar_panel);
            FrameworkElementFactory outer_rect = new FrameworkElementFactory(typeof(Rectangle));
            // Both rectangles dock left inside a panel sized to the full bar width. outer_rect is
            // appended first, so its remainder segment sits left of inner_rect's ratio segment, and
            // together they fill the bar.
            FrameworkElementFactory inner_rect = new FrameworkElementFactory(typeof(Rectangle));
            outer_rect.SetValue(FrameworkElement.HeightProperty, 15d);
            outer_rect.SetValue(DockPanel.DockProperty, Dock.Left);
            outer_rect.SetValue(Shape.FillProperty, QuickBrushes.DataFall);//设置外盘柱状颜色
            System.Windows.Data.Binding binding_outer_rect = new System.Windows.Data.Binding(e.PropertyName);//外盘柱状宽度binding
            width_Convert outer_rect_convert = new width_Convert();
            outer_rect_convert.m_width_id = 1;
            outer_rect_convert.max_panel_width = max_panel_width;
            binding_outer_rect.Converter = outer_rect_convert;
            outer_rect.SetBinding(FrameworkElement.WidthProperty, binding_outer_rect);
            inner_rect.SetValue(FrameworkElement.HeightProperty, 15d);
            inner_rect.SetValue(DockPanel.DockProperty, Dock.Left);
            inner_rect.SetValue(Shape.FillProperty, QuickBrushes.DataRise);//设置以成交量和柱状颜色
            System.Windows.Data.Binding binding_inner_rect = new System.Windows.Data.Binding(e.PropertyName);//内盘柱状宽度binding
            width_Convert inner_rect_convert = new width_Convert();
            // Mode 2 gives the BIDDING_RATIO share, e.g. ratio 40 on a 575-wide bar is 230 here
            // and 345 for outer_rect.
            inner_rect_convert.m_width_id = 2;
            inner_rect_convert.max_panel_width = max_panel_width;
            binding_inner_rect.Converter = inner_rect_convert;
            inner_rect.SetBinding(FrameworkElement.WidthProperty, binding_inner_rect);
            FrameworkElementFactory percent_text = new FrameworkElementFactory(typeof(TextBlock));
            percent_text.SetValue(FrameworkElement.HeightProperty, 17d);
            percent_text.SetValue(Control.ForegroundProperty, QuickBrushes.DataMacro);
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding(e.PropertyName);   // 输出成交量百分比 
            width_Convert percent_text_convert = new width_Convert();
            // Mode 4 matches no width branch, so the converter returns the percentage text;
            // max_panel_width is not needed for it.
            percent_text_convert.m_width_id = 4;
            binding.Converter = percent_text_convert;
            percent_text.SetBinding(TextBlock.TextProperty, binding);
            percent_text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            percent_text.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 0, 0));
            bar_panel.AppendChild(outer_rect);
            bar_panel.AppendChild(inner_rect);
            backgroud_border.AppendChild(bar_panel);
            dockpanel.AppendChild(backgroud_border);
            dockpanel.AppendChild(percent_text);
            System.Windows.Controls.Primitives.DataGridColumnHeader dg_header = new System.Windows.Controls.Primitives.DataGridColumnHeader() { Content = e.PropertyName };
            dg_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            dg_header.SetValue(Control.ForegroundProperty, QuickBrushes.DataWhite);
            column.Header = dg_header;
            dtm.VisualTree = dockpanel;
            column.CellTemplate = dtm;
            e.Column = column;
        }
        /// <summary>
        /// Explicit interface member that forwards to security, so both ways of setting it run the
        /// same setter logic.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get
            {
                return _security;
            }
            // When hidden, the setter only stops the timer and requests nothing. When visible, it
            // stops the timer, resets _is_first_init so the largest row is selected again, and
            // starts the requests. Because request_code_name is async void, the timer is
            // re-enabled before its replies arrive.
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
                    this.security_request_data();
                    _timer.Enabled = true;
                }
            }
        }
        public void security_request_data()
        {
            // request_code_name requests the distribution once the name and previous close are
            // set.
            this.request_code_name();
        }

        public async void request_price_distribution_data()//请求价量分布的数据,并填充之
        {
            var data = await NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(_security, new QuoteField[]{
                QuoteFields.date_time,QuoteFields.transaction_volume,QuoteFields.transaction_count,QuoteFields.out_volume,QuoteFields.in_volume
            });
            var rd = new PriceVolumeStatusReplyData(data);
            // The reply is applied on the UI thread, because done_realy_data changes the DataTable
            // bound to the grid.
            await Dispatcher.BeginInvoke(
            new Action(() =>
            {
                done_realy_data(rd);
            }
            ));
        }

        public void done_realy_data(PriceVolumeStatusReplyData reply)
        {
            int count = reply.data.Count;
            // Empty reply: all rows are removed while the grid is detached, then one blank row is
            // added and selected. Its DBNull cells are not ratio_value_data, so width_Convert
            // returns 0 for them.
            if (count == 0)
            {
                if (data_table.Rows.Count > count)
                {
                    data_grid.ItemsSource = null;
                    for (int i = data_table.Rows.Count; i > count; i--)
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
            // Reset on every non-empty reply, so widths and percentages only describe the current
            // reply.
            list_data_souce.Clear();
            max_transaction = 0;
            total_transaction = 0;
            int row_lim = 0;
            // E.g. DecimalDigits 2 gives "F2", so 10.5 is shown as "10.50".
            string format = "F" + _security.Market.Info.DecimalDigits;
            foreach (var price in reply.data)
            {
                var current_price = price[QuoteFields.latest].ValueAsDouble().ToString(format);
                double transaction_volume = price[QuoteFields.transaction_volume].ValueAsDouble();
                var transaction_count = price[QuoteFields.transaction_count].ValueAsString();
                // Out volume as a percent of the row volume, e.g. 300 of 1200 gives "25"; "0.##"
                // keeps at most two decimals.
                var out_volume = (price[QuoteFields.out_volume].ValueAsDouble() / transaction_volume * 100).ToString("0.##");
                // Prices with zero volume are left out of the table, max and total.
                if (transaction_volume != 0)
                {
                    dic_data_item.Clear();
                    dic_data_item.Add(PRICE, current_price);
                    // Volume converted to units and rounded, e.g. 12345 with 100 shares per unit
                    // gives "123".
                    dic_data_item.Add(DEAL_COUNT, (transaction_volume / _security.Market.Info.ShareCountPerUnit).ToString("0"));
                    // RATIO keeps the raw volume as text; fill_data_table compares it with
                    // max_transaction.ToString() to find the largest row.
                    dic_data_item.Add(RATIO, transaction_volume.ToString());
                    dic_data_item.Add(BIDDING_RATIO, out_volume);
                    // A copy is needed because dic_data_item is cleared for the next price.
                    Dictionary<string, string> dic_data = new Dictionary<string, string>(dic_data_item);
                    list_data_souce.Add(dic_data);
                    max_transaction = Math.Max(max_transaction, transaction_volume);
                    max_transaction_count = Math.Max(max_transaction_count, price[QuoteFields.transaction_count].ValueAsInt32());
                    total_transaction += transaction_volume;
                    row_lim++;
                }
            }
            fill_data_table();
        }
        /// <summary>
        /// Makes data_table hold exactly one row per list_data_souce entry, then fills the rows in
        /// reverse. The grid's selection and scroll move only on the first fill after
        /// _is_first_init is set.
        /// </summary>
        public void fill_data_table()
        {
            // i is fixed at the starting count, so e.g. 3 rows and 5 entries add 2 rows.
            for (int i = data_table.Rows.Count, j = 0; j < list_data_souce.Count - i; j++)
            {
                data_table.Rows.Add();
            }
            if (data_table.Rows.Count > list_data_souce.Count)//删除多余的行
            {
                data_grid.ItemsSource = null;
                // Removes the surplus from the front, e.g. 7 rows and 4 entries remove 3, with the
                // grid detached meanwhile.
                for (int i = data_table.Rows.Count, j = list_data_souce.Count; j < i; j++)
                {
                    data_table.Rows.RemoveAt(0);
                }
                data_grid.ItemsSource = data_table.DefaultView;
            }
            for (int i = list_data_souce.Count - 1; i >= 0; i--)
            {
                // Reverses the order: with 5 entries, entry 4 goes to row 0 and entry 0 to row 4.
                DataRow dr = data_table.Rows[list_data_souce.Count - 1 - i];
                Dictionary<string, string> data_item = list_data_souce[i];
                Brush col = null;
                // The price is parsed back from its formatted text, so equality with pre_close
                // holds only at the market's decimal precision.
                if (Convert.ToDouble(data_item[PRICE]) == pre_close)
                {
                    col = QuickBrushes.DataWhite;
                }
                else if (Convert.ToDouble(data_item[PRICE]) > pre_close)
                {
                    col = QuickBrushes.DataRise;
                }
                else
                {
                    col = QuickBrushes.DataFall;
                }
                // A total of 1 is the flag color_Convert reads to highlight the latest-price row.
                if (Convert.ToDouble(data_item[PRICE]) == _lastest_price)//现价背景色
                {
                    dr[PRICE] = new ratio_value_data(data_item[PRICE], 0, max_transaction, col, 1);
                }
                else
                {
                    dr[PRICE] = new ratio_value_data(data_item[PRICE], 0, max_transaction, col, 0);
                }
                double value = 0;
                if (double.TryParse(data_item[DEAL_COUNT], out value))
                {
                    //成交量单元格的值颜色
                    dr[DEAL_COUNT] = value;
                }
                // max_transaction is one of the row volumes and both sides are formatted by
                // double.ToString, so the strings match for the largest row. If several rows tie,
                // the last one processed, the highest row index, stays selected.
                if (max_transaction.ToString() == data_item[RATIO] && _is_first_init)//跳动到在成交量最大的那一行
                {
                    data_grid.Focus();
                    data_grid.SelectedIndex = list_data_souce.Count - 1 - i;
                    data_grid.ScrollIntoView(data_grid.SelectedItem);
                }
                // The BIDDING_RATIO percent sets how the bar is split, and total_transaction feeds
                // the percentage label.
                dr[RATIO] = new ratio_value_data(data_item[RATIO], Convert.ToDouble(data_item[BIDDING_RATIO]), max_transaction, null, total_transaction);
                double bidding_ratio = 0;
                if (double.TryParse(data_item[BIDDING_RATIO], out bidding_ratio))
                {
                    dr[BIDDING_RATIO] = bidding_ratio;
                }
            }
            _is_first_init = false;
        }

        /// <summary>
        /// If the reply lacks the security, the distribution is still requested, but the title,
        /// name and previous close are left unchanged.
        /// </summary>
        public async void request_code_name()//请求量频对应的证券名称
        {
            var data = await NewProtocol.DataCenter.RequestRealtimeV2(_security, _fields);
            RealtimeReplyData reply_data = new RealtimeReplyData(data);
            data.Reset();
            if (reply_data.data.ContainsKey(_security) == false)
            {
                this.request_price_distribution_data();
                return;
            }
            code_name = reply_data.data[_security][QuoteFields.security_name].ValueAsString();
            pre_close = reply_data.data[_security][QuoteFields.prev_close].ValueAsDouble();
            //获取现价
            var data_latest = await NewProtocol.DataCenter.RequestRealtimeV2(_security, new QuoteField[] { QuoteFields.latest });
            reply_data = new RealtimeReplyData(data_latest);
            data_latest.Reset();
            if (reply_data.data.ContainsKey(_security))
            {
                reply_data.data[_security][QuoteFields.latest].TryValueAsDouble(out _lastest_price);
            }
            txt_title.Text = code_name + " " + _security.Code.ToString() + " 价量分布"; ;//在标题上显示股票代码以及名称
            this.request_price_distribution_data();
        }
        private void init_page()
        {
            // Two rows: a 30-pixel title bar, and the grid filling the rest.
            RowDefinition title_row = new RowDefinition();//一共分两行 ，第一行为标题栏，第二行为表
            page_grid.RowDefinitions.Add(title_row);
            page_grid.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
            RowDefinition table_row = new RowDefinition();
            page_grid.RowDefinitions.Add(table_row);
            Grid.SetRow(dockpanel_title, 0);
            Grid.SetRow(data_grid, 1);
            page_grid.Children.Add(dockpanel_title);
            page_grid.Children.Add(data_grid);
        }
        private void InitTitleBar()//标题栏
        {
            dockpanel_title.LastChildFill = true;
            //左侧
            StackPanel dp_left = new StackPanel() { Orientation = Orientation.Horizontal };
            Label img_quit = new Label()
            {
                Content = QuitImage,
                BorderThickness = ThickNessHelper.zero,
                Margin = new Thickness(0, 0, 10, 0),
                ToolTip = "返回",
            };
            // Clicking the quit icon passes the F2 key code to OS.SendKeyboardEvent.
            img_quit.MouseLeftButtonDown += (sender, e) =>
                {
                    OS.SendKeyboardEvent((byte)System.Windows.Forms.Keys.F2, 0, 0, 0);
                };
            dp_left.Children.Add(img_quit);
            dp_left.Children.Add(txt_title);
            DockPanel.SetDock(dp_left, Dock.Left);
            DockPanel.SetDock(txt_last, Dock.Right);
            dockpanel_title.Children.Add(dp_left);
            dockpanel_title.Children.Add(txt_last);
            txt_title.HorizontalAlignment = HorizontalAlignment.Center;
            txt_title.VerticalAlignment = VerticalAlignment.Center;
            TextBlockExtension.SetFontSizeKey(txt_title, FontKeys.Biggest);
            TextBlockExtension.SetFontSizeKey(txt_last, FontKeys.Smallest);
        }

        private void init_data_grid()//初始化DataGrid.设置表格样式
        {
            DataGridExtension.SetBackgroundKey(data_grid, "DataGrid.Static.Background");
            data_grid.BorderThickness = ThickNessHelper.zero;
            data_grid.IsReadOnly = true;
            data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            // The grid shows data_table through its DefaultView; the methods that remove rows
            // detach and reattach it around the changes.
            data_grid.ItemsSource = data_table.DefaultView;
        }

        private void init_data_table()
        {
            list_caption.Add(PRICE);
            list_caption.Add(DEAL_COUNT);
            list_caption.Add(RATIO);
            list_caption.Add(BIDDING_RATIO);
            foreach (String caption in list_caption)
            {
                // DEAL_COUNT and BIDDING_RATIO are typed double; PRICE and RATIO hold
                // ratio_value_data objects for the converters to read.
                if (caption == DEAL_COUNT || caption == BIDDING_RATIO)
                {
                    data_table.Columns.Add(caption);
                    data_table.Columns[caption].DataType = typeof(double);
                }
                else
                {
                    DataColumn dc = new DataColumn(caption, typeof(ratio_value_data));
                    data_table.Columns.Add(dc);
                }
            }
        }
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            layout.Content = page_grid;
            return layout;
        }
        public override void StartDataFeed()
        {
            security_request_data();//请求量频
            _is_first_init = true;
            _timer.Enabled = true;
        }
        /// <summary>
        /// Stops refreshing and empties the table, leaving the grid bound to an empty view.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer.Enabled = false;
            data_grid.ItemsSource = null;
            data_table.Rows.Clear();
            data_grid.ItemsSource = data_table.DefaultView;
        }

        public override void MarketChanged(string market)
        {
            // Restarts only for a two-character market that appears in the security's market text
            // starting at index 1; a first match at index 0 or further on does not restart.
            if (market.Length == 2 && Security.IsGood(_security))
            {
                if (_security.Market.ToString().IndexOf(market) == 1)
                {
                    RestartDataFeed();
                }
            }
        }
    }
}
