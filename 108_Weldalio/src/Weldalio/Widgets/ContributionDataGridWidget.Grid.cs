/*
 * Shows one page of eight securities for a configured Security, sorted by the server on a chosen
 * quote field. Each row has a name, a colored percentage, a volume, a colored contribution value
 * and an industry string. set_param stores the security, sort field, sort direction and validity
 * range. do_request_security_and_fill_grid then fetches the page starting at sort_begin into the
 * fixed rows of data_table, and after that fetches names and industries for those rows. Header
 * clicks change the sort field or direction, and the page buttons shift sort_begin by eight; both
 * start a new request. A sequence number drops replies overtaken by a newer request, and
 * double-clicking a row opens the quotation page for that row's security.
 */
using System;
using PageNames = Weldalio.Context.Misc.PageNames;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Weldalio.Core.DataModel;
using Weldalio.Core.DataModel;

namespace Weldalio.Widgets
{
    internal class ContributionDataGridWidget : UserControl, ISecuritySettable, IGroupable
    {
        /// <summary>
        /// When set, a row double-click clears this canvas's statistic and the shared drawing state
        /// before navigating away.
        /// </summary>
        public DrawingCanvas releated_module;
        /// <summary>
        /// Header TextBlock that currently shows the sort arrow. Each sortable header click strips
        /// the arrow from it and then points it at the clicked header, so only one header shows an
        /// arrow.
        /// </summary>
        public TextBlock column_sort_head_text;
        /// <summary>
        /// Zero-based offset of the first row of the page sent to the server. The page buttons move
        /// it in steps of 8, and the previous button never takes it below 0.
        /// </summary>
        public int sort_begin;
        /// <summary>
        /// Its FieldID is sent as the sort key. Header clicks compare it with their own field to
        /// decide between flipping the direction and switching field.
        /// </summary>
        public QuoteField sort_id;
        /// <summary>
        /// Passed unchanged, with valid_end, to the contribution request.
        /// </summary>
        public long valid_begin;
        public long valid_end;
        /// <summary>
        /// Holds "D" or "A". Headers show ↓ for "D" and ↑ for any other value, including null.
        /// </summary>
        public string sort_order;

        private DataGrid dg = new DataGrid();
        /// <summary>
        /// Holds a fixed set of eight rows created in the constructor. Pages overwrite these rows
        /// by index and never add or remove rows.
        /// </summary>
        private DataTable data_table = new DataTable();
        private TextBlock txt_content = new TextBlock();
        /// <summary>
        /// Securities of the current page in row order, so an index here is also a row index in
        /// data_table. The double-click handler and the name and industry fill both rely on this.
        /// </summary>
        private List<Security> securities = new List<Security>();
        /// <summary>
        /// Incremented by each request. A reply is applied only while its captured value still
        /// equals this field.
        /// </summary>
        private int request_seq = 0;
        public int sort_count = 8;
        public Security _security = Security.BadSecurity;
        protected WidgetGroup _cast_group = WidgetGroups.Standalone;

        private const string GPMC = "股票名称";
        private const string ZDF = "涨幅";
        private const string CJL = "成交量";
        private const string GXD = "贡献度";
        private const string SSHY = "所属行业";

        public ContributionDataGridWidget()
        {
            CastGroup = WidgetGroups.InLayout;
            DockPanel dockPanel = new DockPanel();
            base.Height = 230;
            base.Content = dockPanel;
            DockPanel panel = new DockPanel();
            dockPanel.Children.Add(panel);
            Label lab_gxd = new Label();
            lab_gxd.Content = GXD;
            lab_gxd.Margin = ThickNessHelper.zero;
            lab_gxd.Width = 75;
            lab_gxd.HorizontalContentAlignment = HorizontalAlignment.Center;
            lab_gxd.FontSize = Theme.Fonts.Normal;
            panel.Children.Add(lab_gxd);
            panel.LastChildFill = false;
            DockPanel.SetDock(lab_gxd, Dock.Left);
            lab_gxd.SetBackgroundKey(BrushKeys.F3);
            dockPanel.Children.Add(dg);
            DockPanel.SetDock(dg, Dock.Top);
            DockPanel.SetDock(panel, Dock.Top);
            // The order of columns fixes the indexes written by the fill method: GPMC 0, ZDF 1,
            // CJL 2, GXD 3, SSHY 4.
            data_table.Columns.Add(GPMC);
            data_table.Columns.Add(ZDF);
            data_table.Columns.Add(CJL);
            data_table.Columns.Add(GXD);
            data_table.Columns.Add(SSHY);
            // These two columns hold CellData, so cell_color_converter can read a per-cell brush.
            // The others hold plain strings.
            data_table.Columns[ZDF].DataType = typeof(CellData);
            data_table.Columns[GXD].DataType = typeof(CellData);
            dg.IsReadOnly = true;
            dg.CanUserResizeColumns = false;
            dg.CanUserReorderColumns = false;
            dg.BorderThickness = new Thickness(0, 0, 0, 0);
            dg.RowHeight = 22;
            // Attached before ItemsSource is set so that columns generated from data_table pass
            // through column_style_customization.
            dg.AutoGeneratingColumn += (sender, e) => column_style_customization(sender, e);
            dg.ItemsSource = data_table.DefaultView;
            dg.MouseDoubleClick += (sender, e) =>
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.DoubleClick);
                go_to_quotation_page(sender, e);
            };
            // Eight blank rows keep the grid at a fixed size. The fill method writes into these
            // rows by index instead of creating rows.
            for (int i = 0; i < 8; i++)
            {
                data_table.Rows.Add();
            }
            TransparentButton next_page_button = new TransparentButton();
            next_page_button.Content = "下一页 >";
            next_page_button.BorderThickness = ThickNessHelper.zero;
            next_page_button.Margin = new Thickness(10, 0, 0, 0);
            next_page_button.FontSize = Theme.Fonts.Normal;
            next_page_button.Click += (sender, e) =>
            {
                // Paging forward has no upper bound. A page past the end gets an empty reply, and
                // the rows are cleared.
                sort_begin += 8;
                do_request_security_and_fill_grid();
            };
            panel.Children.Add(next_page_button);
            DockPanel.SetDock(next_page_button, Dock.Right);
            TransparentButton pre_page_button = new TransparentButton();
            pre_page_button.Content = "< 上一页";
            pre_page_button.BorderThickness = ThickNessHelper.zero;
            pre_page_button.FontSize = Theme.Fonts.Normal;
            pre_page_button.Click += (sender, e) =>
            {
                // From 0 nothing happens. From 8 the page moves to 0 and is requested. The clamp
                // covers offsets that are not multiples of 8, e.g. 5 becomes -3 and then 0.
                if (sort_begin > 0)
                {
                    sort_begin -= 8;
                    if (sort_begin < 0) sort_begin = 0;
                    do_request_security_and_fill_grid();
                }
            };
            panel.Children.Add(pre_page_button);
            DockPanel.SetDock(pre_page_button, Dock.Right);
        }

        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            // Double-clicks that land on a scrollbar inside the grid are ignored, so scrolling
            // quickly does not navigate.
            Point p = e.GetPosition(dg);
            IInputElement element = dg.InputHitTest(p);
            if (element != null && element is DependencyObject && (((DependencyObject)element)).get_nearest_parent_with_type<ScrollBar>() !=null)
            {
                return;
            }
            // The range check stops navigation from blank rows after a short page. For example,
            // with three securities returned, double-clicking row 5 does nothing.
            int idx = dg.SelectedIndex;

            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
            if (idx >= 0 && idx < securities.Count)
            {
                if(releated_module != null)
                {
                    // The statistic state on the related canvas and the current candle page is
                    // cleared before switching pages, and a visible result statistic window is
                    // hidden.
                    releated_module.remove_statistic(false);

                    drawline_instance.get_instance().ClearState();
                    DrawingCanvas cur_page_candle = drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas();
                    if (cur_page_candle != null && cur_page_candle.IsVisible && cur_page_candle.result_statistic_window != null && cur_page_candle.result_statistic_window.IsVisible)
                        cur_page_candle.result_statistic_window.Hide();
                }

                // The target page is opened first, and then the keyboard result command is
                // executed on the main window with the chosen security.
                args.new_security = securities[idx];
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Only stores values. It does not reset sort_begin or start a request, so the caller must
        /// call do_request_security_and_fill_grid afterwards.
        /// </summary>
        public void set_param(Security security,QuoteField sort_id,string sort_order,long valid_begin,long valid_end)
        {
            Security = security;
            this.sort_id = sort_id;
            this.sort_order = sort_order;
            this.valid_begin = valid_begin;
            this.valid_end = valid_end;
        }
        /// <summary>
        /// Replaces each generated column with a text column bound to the column name, with a
        /// custom header. GPMC gets a left-aligned name style, CJL and SSHY get fixed widths, and
        /// the rest are centered and colored through cell_color_converter.
        /// </summary>
        private void column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {

            DataGridTextColumn column = new DataGridTextColumn();

            Style cell_style = Theme.MakeCellStyleCopy();
            Style element_style = new Style(typeof(TextBlock));
            element_style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
            Binding binding = new Binding(e.PropertyName);
            column.Binding = binding;

            DataGridColumnHeader head = new DataGridColumnHeader();
            TextBlock head_txt = new TextBlock();
            head_txt.FontSize = Theme.Fonts.Smaller;
            head_txt.Text = e.PropertyName;
            head_txt.HorizontalAlignment = HorizontalAlignment.Stretch;
            // The grid's own sorting is turned off. Sorting is done on the server when a header
            // click sends a new request.
            column.CanUserSort = false;
            head.Content = head_txt;
            if (e.PropertyName == GPMC)
            {
                column.MinWidth = 65;
                head.SetValue(TextBlock.MarginProperty, new Thickness(0, 0, 0, 0));
                head.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                head.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty,HorizontalAlignment.Center);
                element_style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(8, 0, 0, 0)));

                element_style.Setters.Add(new Setter(TextBlock.ForegroundProperty, Theme.Brushes[BrushKeys.SecurityName]));
                element_style.Setters.Add(new Setter(TextBlock.FontSizeProperty, Theme.Fonts.Smaller));
            }
            else if (e.PropertyName == CJL || e.PropertyName == SSHY)
            {
                column.Width = e.PropertyName == SSHY ? 75 : 60;
                if (e.PropertyName == CJL)
                {
                    // The same toggle is used by the CJL, ZDF and GXD headers. For example, with
                    // ZDF sorted "D", clicking CJL sets sort_id to section_volume and "D" and
                    // shows CJL↓. Clicking CJL again flips to "A" and shows CJL↑.
                    head.Click += (clicked, clickArgs) =>
                {
                    string head_text = column_sort_head_text.Text.Replace("↓", "");
                    head_text = head_text.Replace("↑", "");
                    column_sort_head_text.Text = head_text;
                    column_sort_head_text = head_txt;
                    if (sort_id == QuoteFields.section_volume)
                        sort_order = sort_order == "D" ? "A" : "D";
                    else
                    {
                        sort_id = QuoteFields.section_volume;
                        sort_order = "D";
                    }
                    head_txt.Text = CJL + (sort_order == "D" ? "↓" : "↑");
                    do_request_security_and_fill_grid();
                };
                }
                head.SetValue(TextBlock.MarginProperty, new Thickness(0, 0, 0, 0));
                head.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
                head.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                element_style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(8, 0, 0, 0)));
               
                element_style.Setters.Add(new Setter(TextBlock.ForegroundProperty, Theme.Brushes[BrushKeys.DataFieldValue]));  
                element_style.Setters.Add(new Setter(TextBlock.FontSizeProperty, Theme.Fonts.Smaller));
            }
            else
            {
                column.Width = 60;
                if (e.PropertyName == GXD)
                {
                    column.Width = 60;
                }
                if (e.PropertyName == ZDF)
                {
                    column.Width = 56;
                }
                if (e.PropertyName == ZDF)
                {
                    // The ZDF header takes its first arrow from sort_order when the column is
                    // generated and becomes the first column_sort_head_text, whatever sort_id
                    // holds at that time.
                    head_txt.Text = e.PropertyName + (sort_order == "D" ? "↓" : "↑");
                    column_sort_head_text = head_txt;
                    head.Click += (clicked, clickArgs) =>
                {
                    string head_text = column_sort_head_text.Text.Replace("↓","");
                    head_text = head_text.Replace("↑","");
                    column_sort_head_text.Text = head_text;
                    column_sort_head_text = head_txt;
                    if (sort_id == QuoteFields.section_rise_percentage)
                        sort_order = sort_order == "D" ? "A" : "D";
                    else
                    {
                        sort_id = QuoteFields.section_rise_percentage;
                        sort_order = "D";
                    }
                    head_txt.Text = ZDF + (sort_order == "D" ? "↓" : "↑");
                    do_request_security_and_fill_grid();
                };
                }
                if (e.PropertyName == GXD)
                {
                    head.Click += (clicked, clickArgs) =>
                {
                    // The sort field depends on Security, using the same mapping as the request
                    // method. Two market securities use their own contribution fields, and
                    // comparing against the mapped field decides whether to flip or switch.
                    var sort_filed = QuoteFields.contribution;
                    string head_text = column_sort_head_text.Text.Replace("↓", "");
                    head_text = head_text.Replace("↑", "");
                    column_sort_head_text.Text = head_text;
                    column_sort_head_text = head_txt;
                    if(Security.Equals(releated_securites.sz_cyb_market))
                        sort_filed =  QuoteFields.cyb_contribution;
                    else if(Security.Equals(releated_securites.sz_small_market))
                        sort_filed = QuoteFields.zxb_contribution;
                    if (sort_id == sort_filed)
                        sort_order = sort_order == "D" ? "A" : "D";
                    else
                    {
                        sort_id = sort_filed;
                        sort_order = "D";
                    }
                    head_txt.Text = GXD + (sort_order == "D" ? "↓" : "↑");
                    do_request_security_and_fill_grid();
                };
                }
                head.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty,HorizontalAlignment.Center);
                
                element_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty,TextAlignment.Center));
                element_style.Setters.Add(new Setter(TextBlock.FontSizeProperty, Theme.Fonts.Smaller));
                head_txt.SetValue(TextBlock.MarginProperty, new Thickness(0, 0, 0, 0));
                element_style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(0, 0, 8, 0)));
                // The cell text color is bound to the same cell value. CellData supplies its own
                // brush, and anything else, such as DBNull in cleared rows, becomes transparent.
                Binding colorBinding = new Binding(e.PropertyName);
                cell_color_converter converter = new cell_color_converter();
                colorBinding.Converter = converter;
                Setter setter = new Setter(TextBlock.ForegroundProperty, colorBinding);
                element_style.Setters.Add(setter);
            }
            column.Header = head;
            head.PreviewMouseDoubleClick += (clicked, clickArgs) =>
            {
                clickArgs.Handled = true;
            };
            column.CellStyle = cell_style;
            column.ElementStyle = element_style;
            e.Column = column;
        }
        /// <summary>
        /// Setting this only stores the value. A new security shows up only after the next request.
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                if (_security == value)
                    return;

                _security = value;
            }
        }
       

        /// <summary>
        /// async void, so callers cannot await it. Each call takes a new sequence number and checks
        /// it after every await, so a stale reply stops before touching the table. For example, two
        /// quick next-page clicks start requests 1 and 2, and if reply 1 arrives last it is
        /// dropped.
        /// </summary>
        public async void do_request_security_and_fill_grid()
        {
            int seq = ++request_seq;
            // The contribution field is chosen per market security, as in the GXD header click, so
            // the value read back matches the field requested.
            QuoteField request_filed = QuoteFields.contribution;
            if (Security.Equals(releated_securites.sz_cyb_market))
                request_filed = QuoteFields.cyb_contribution;
            else if (Security.Equals(releated_securites.sz_small_market))
                request_filed = QuoteFields.zxb_contribution;
            // Asks for 8 items starting at sort_begin, sorted by sort_id in sort_order, with the
            // contribution, percentage and volume fields.
            var result = await NewProtocol.DataCenter.RequestContributionV2(Security, (ushort)sort_id.FieldID, sort_order, sort_begin, 8, valid_begin, valid_end, new List<QuoteField>
            {
                request_filed,
                QuoteFields.section_rise_percentage,
                QuoteFields.section_volume,
            });
            if (seq != request_seq)
                return;
            var data = new ContributionReplyData(result);
            List<Security> new_securities = new List<Security>();
            int i = 0;
            // Items without full_code are skipped completely. They take no row and do not advance
            // i.
            foreach (var item in data.data)
            {
                if (item.ContainsKey((Field)QuoteFields.full_code))
                {
                    string code = item[(Field)QuoteFields.full_code].ValueAsString();
                    new_securities.Add(Security.FromString(code));
                    double rise_percentage = item.ContainsKey(QuoteFields.section_rise_percentage) == false
                        ? double.NaN : item[(Field)QuoteFields.section_rise_percentage].ValueAsDouble();
                    // If the reply holds more coded items than there are rows, the method returns
                    // here. The clearing, the securities update and the name and industry requests
                    // then do not run for this reply.
                    if(i<data_table.Rows.Count)
                    {
                        var row = data_table.Rows[i];
                        Brush foreground = Theme.Brushes[BrushKeys.DataUnchanged];
                        // Comparisons with NaN are false, so a missing value keeps the
                        // DataUnchanged brush and shows "--".
                        if (rise_percentage > 0)
                        {
                            foreground = Theme.Brushes[BrushKeys.DataRise];
                        }
                        else if (rise_percentage < 0)
                        {
                            foreground = Theme.Brushes[BrushKeys.DataFall];
                        }
                        // Two decimals with a percent sign, e.g. 1.234 is shown as "1.23%".
                        row[1] = new CellData(double.IsNaN(rise_percentage) ? "--" : rise_percentage.ToString("F2") + "%", foreground);
                        double volume = item.ContainsKey(QuoteFields.section_volume) ==false ? double.NaN : item[QuoteFields.section_volume].ValueAsDouble();
                        string vol_txt = double.IsNaN(volume) ? "--" : FieldTextConverter.get_volume(volume,100);
                        row[2] = vol_txt;

                        // Read with the same field chosen above, so values for market securities
                        // come from their own contribution field.
                        double contribution = item.ContainsKey(request_filed) == false ? double.NaN : item[(Field)request_filed].ValueAsDouble();
                        foreground = Theme.Brushes[BrushKeys.DataUnchanged];
                        if (contribution > 0)
                        {
                            foreground = Theme.Brushes[BrushKeys.DataRise];
                        }
                        else if (contribution < 0)
                        {
                            foreground = Theme.Brushes[BrushKeys.DataFall];
                        }
                        row[3] = new CellData(double.IsNaN(contribution) ? "--" : contribution.ToString("F2"), foreground);
                        i++;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            // Rows beyond the reply count are cleared, because only rows 0..i-1 are overwritten.
            for (int j = i; j < data_table.Rows.Count; j++)
            {
                for (int k = 0; k < data_table.Columns.Count; k++)
                    data_table.Rows[j][k] = DBNull.Value;
            }
            // Replaced only after the rows are written. Each security was added together with its
            // row, so list index and row index stay equal.
            securities = new_securities;

            if(securities.Count > 0)
            {
                // Names come from a second, cached request and are matched to rows by IndexOf
                // instead of reply order.
                var nameReply = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, new List<QuoteField>
                {
                    QuoteFields.security_name,
                });
                if (seq != request_seq)
                    return;
                var nameData = new RealtimeReplyDataWithCache(nameReply);
                foreach (var item in nameData.Data)
                {
                    i = securities.IndexOf(item.Key);
                    if (i >= 0)
                    {
                        var row = data_table.Rows[i];
                        // A reply entry without a name writes an empty string, which replaces the
                        // previous page's name in that row.
                        string name = item.Value.ContainsKey(QuoteFields.security_name) ? item.Value[(Field)QuoteFields.security_name].ValueAsString() : string.Empty;
                        row[0] = name;
                    }
                }
                var industryReply = await NewProtocol.DataCenter.RequestIndustryNameV2(securities);
                if (seq != request_seq)
                    return;
                // The industry reply is treated as newline-separated lines of comma-separated
                // fields. The first field is parsed as a security and the second is written as its
                // industry. Lines with two or fewer fields, and securities not on this page, are
                // ignored.
                string[] lines = industryReply.AsString().Split('\n');
                foreach (string line in lines)
                {
                    string[] datas = line.Split(',');
                    if (datas.Length > 2)
                    {
                        Security id = Security.FromString(datas[0]);
                        string industry = datas[1];
                        i = securities.IndexOf(id);
                        if (i >= 0)
                        {
                            var row = data_table.Rows[i];
                            row[4] = industry;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A plain stored value. The constructor sets it to WidgetGroups.InLayout in place of the
        /// field's initial Standalone.
        /// </summary>
        public WidgetGroup CastGroup
        {
            get
            {
                return _cast_group;
            }
            set
            {
                _cast_group = value;
            }
        }
        /// <summary>
        /// Cell value for the colored columns. ToString returns value, so the text column shows the
        /// text, while cell_color_converter reads foreground for the color.
        /// </summary>
        public class CellData
        {
            public string value;
            public Brush foreground;
            public Brush background;
            public CellData extra;
            public CellData(string value, Brush foreground)
            {
                this.value = value;
                this.foreground = foreground;
            }
            public override string ToString()
            {
                return value;
            }
        }
        /// <summary>
        /// One-way use only. ConvertBack hands the value back unchanged, and the grid is read-only,
        /// so no edits flow back.
        /// </summary>
        public class cell_color_converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is CellData)
                {
                    return (value as CellData).foreground;
                }
                else
                {
                    return Brushes.Transparent;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }
    }
}
