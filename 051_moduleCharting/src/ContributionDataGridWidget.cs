/*
 * A widget that shows a paged, server-sorted table of eight securities with their rise, volume,
 * contribution and industry, for the security set through set_param. The constructor builds a
 * header bar with paging buttons above a read-only DataGrid bound to a DataTable of eight fixed
 * rows. column_style_customization replaces each generated column and wires header clicks so they
 * change sort_id and sort_order. do_request_security_and_fill_grid fills the rows from a
 * contribution request, then sends two more requests to fill names and industries. Double-clicking
 * a row opens the quotation page for that row's security.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Data;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.Charting
{
    /// <summary>
    /// Grid widget whose rows are refilled in place on every page change or re-sort, so the eight
    /// DataTable rows are reused rather than re-created.
    /// </summary>
    class ContributionDataGridWidget : UserControl, ISecuritySettable, IGroupable
    {
        DataGrid dg = new DataGrid();
        DataTable data_table = new DataTable();
        TextBlock txt_content = new TextBlock();
        List<Security> securities = new List<Security>();
        /// <summary>
        /// These strings are both the DataTable column names and the header texts; rows are written
        /// by position, so indices 0 to 4 follow the order the columns are added in the
        /// constructor.
        /// </summary>
        static string GPMC = "股票名称";
        static string ZDF = "涨幅";
        static string CJL = "成交量";
        static string GXD = "贡献度";
        static string SSHY = "所属行业";
        /// <summary>
        /// When set, its statistic is removed just before navigating to the quotation page.
        /// </summary>
        public DrawingCanvas releated_module;
        public int sort_count = 8;
        public TextBlock column_sort_head_text;
        /// <summary>
        /// Zero-based offset into the server-side ranking; the paging buttons move it in steps of
        /// 8, matching the 8 items requested and the 8 table rows.
        /// </summary>
        public int sort_begin = 0;
        /// <summary>
        /// Server field the ranking is sorted by; header clicks replace it, and its numeric id is
        /// sent with each request.
        /// </summary>
        public QuoteField sort_id;
        public long valid_begin;
        public long valid_end;
        /// <summary>
        /// Either "D" or "A"; headers show ↓ for "D" and ↑ for anything else.
        /// </summary>
        public string sort_order;
        /// <summary>
        /// The three requestors are kept so the next fill can cancel any that are still
        /// outstanding.
        /// </summary>
        private Requestor name_requestor;
        private Requestor contribution_requestor;
        private Requestor blcok_requestor;

        public ContributionDataGridWidget()
	    {
		    this.CastGroup = WidgetGroups.InLayout;
            // Header bar and grid are both docked to the top, and the header is added first, so it
            // sits above the grid.
            DockPanel ctr = new DockPanel();
            this.Height = 230;
            this.Content = ctr;

            DockPanel header = new DockPanel();
            ctr.Children.Add(header);

            Label label = new Label()
            {
                Content = GXD,
                Margin = new Thickness(0),
                Width=75,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
            };
            header.Children.Add(label);
            // Without this the last added button would stretch to fill the header bar.
            header.LastChildFill = false;
            DockPanel.SetDock(label, Dock.Left);
            label.SetBackgroundKey("Brush.Bar");

            ctr.Children.Add(dg);
            DockPanel.SetDock(dg, Dock.Top);
            DockPanel.SetDock(header, Dock.Top);

            data_table.Columns.Add(GPMC);
            data_table.Columns.Add(ZDF);
            data_table.Columns.Add(CJL);
            data_table.Columns.Add(GXD);
            data_table.Columns.Add(SSHY);
            // ZDF and GXD hold CellData so each cell carries its own text and colour; the other
            // columns hold plain strings.
            data_table.Columns[ZDF].DataType = typeof(CellData);
            data_table.Columns[GXD].DataType = typeof(CellData);

            dg.IsReadOnly = true;
            dg.CanUserResizeColumns = false;
            dg.CanUserReorderColumns = false;
            dg.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
            dg.RowHeight = 22;
            // Attached before ItemsSource is set so every generated column passes through the
            // customization handler.
            this.dg.AutoGeneratingColumn += (sender, e) => this.column_style_customization(sender, e);
            this.dg.ItemsSource = this.data_table.DefaultView;
            dg.MouseDoubleClick += on_grid_double_click;

            // The grid always shows eight rows; fills overwrite them by index and blank the ones a
            // reply does not reach.
            for (int i = 0; i < 8; i++)
            {
                data_table.Rows.Add();
            }

            TransparentButton next_page_btn = new TransparentButton()
            {
                Content = "下一页 >",
                BorderThickness = new System.Windows.Thickness(0),
                Margin = new System.Windows.Thickness(10, 0, 0, 0),
            };
            // There is no upper bound here; a page past the end returns no items and every row is
            // cleared.
            next_page_btn.Click += (sender, e) =>
            {
                sort_begin += 8;
                do_request_security_and_fill_grid();
            };
            header.Children.Add(next_page_btn);
            // Docked right before the previous-page button, so it ends up rightmost.
            DockPanel.SetDock(next_page_btn, Dock.Right);

            TransparentButton prime_page_btn = new TransparentButton()
            {
                Content = "< 上一页",
                BorderThickness = new System.Windows.Thickness(0),
            };
            // From sort_begin 8 this goes back to 0; at 0 nothing is requested.
            prime_page_btn.Click += (sender, e) =>
            {
                if (sort_begin > 0)
                {
                    sort_begin -= 8;
                    if (sort_begin < 0)
                        sort_begin = 0;
                    do_request_security_and_fill_grid();
                }
            };
            header.Children.Add(prime_page_btn);
            DockPanel.SetDock(prime_page_btn, Dock.Right);
	    }

        /// <summary>
        /// Navigates to the quotation page for the selected row. Clicks that hit inside a ScrollBar
        /// are ignored, so double-clicking a scrollbar does not navigate.
        /// </summary>
        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            System.Windows.IInputElement h = dg.InputHitTest(e.GetPosition(dg));
            if (h != null && h is DependencyObject && Helpers.get_nearest_parent_with_type<ScrollBar>(h as DependencyObject) != null)
            {
                return;
            }

            int index = dg.SelectedIndex;
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();

            // Rows can outnumber loaded securities after a short page, so the selected index must
            // also be below securities.Count.
            if (index >= 0 && index < securities.Count)
            {
                if (this.releated_module != null)
                {
                    this.releated_module.remove_statistic(false);
                }

                args.new_security = securities[index];
                ModuleHost.Current.Product.MainWidget.GotoPage(Weldalio.Sdk.PageNames.QuotationPage, null);
                Weldalio.Sdk.ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, System.Windows.Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Only stores the query state; nothing is requested until
        /// do_request_security_and_fill_grid is called.
        /// </summary>
        public void set_param(Security security,
            QuoteField sort_id,
            string sort_order,
            long valid_begin,
            long valid_end)
        {
            this.security = security;
            this.sort_id = sort_id;
            this.sort_order = sort_order;
            this.valid_begin = valid_begin;
            this.valid_end = valid_end;
        }

        private void column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridTextColumn dc = new DataGridTextColumn();
            Style ctrl_style = Theme.MakeCellStyleCopy();
            Style ele_style = new Style(typeof(TextBlock));
            ele_style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            Binding bind = new Binding(e.PropertyName);
            dc.Binding = bind;

            DataGridColumnHeader header = new DataGridColumnHeader();
            TextBlock head_txt = new TextBlock() { Text = e.PropertyName };
            head_txt.SetFontSizeKey("FontSize.Smallest");
            head_txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            dc.CanUserSort = false;
            header.Content = head_txt;

            if (e.PropertyName == GPMC)
            {
                dc.Width = 65;
                header.Margin = new System.Windows.Thickness(8, 0, 0, 0);
                ele_style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0)));
                ele_style.Setters.Add(new Setter(TextBlock.ForegroundProperty, Weldalio.Sdk.QuickBrushes.DataSecurityName));
                ele_style.Setters.Add(new Setter(TextBlock.FontSizeProperty, Weldalio.UI.Theme.SmallestFontSize));
            }
            else if (e.PropertyName == CJL || e.PropertyName == SSHY)
            {
                // SSHY gets 75 and CJL gets 60.
                dc.Width = e.PropertyName == SSHY ? 75 : 60;
                if (e.PropertyName == CJL)
                {
                    // Clicking this header strips the arrow from the current sort header and takes
                    // over as sort header. A first click sorts volume descending, and each later
                    // click flips between "D" and "A".
                    header.Click += (sender2, e2) =>
                    {
                        string a = column_sort_head_text.Text.Replace("↓", "");
                        a = a.Replace("↑", "");
                        column_sort_head_text.Text = a;
                        this.column_sort_head_text = head_txt;
                        if (sort_id == QuoteFields.section_volume)
                        {
                            sort_order = sort_order == "D" ? "A" : "D";
                        }
                        else
                        {
                            sort_id = QuoteFields.section_volume;
                            sort_order = "D";
                        }
                        head_txt.Text = CJL + (sort_order == "D" ? "↓" : "↑");
                        do_request_security_and_fill_grid();
                    };
                }
                header.Margin = new System.Windows.Thickness(8, 0, 0, 0);
                ele_style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0)));
                ele_style.Setters.Add(new Setter(TextBlock.ForegroundProperty, Weldalio.Sdk.QuickBrushes.DataMacro));
                ele_style.Setters.Add(new Setter(TextBlock.FontSizeProperty, Weldalio.UI.Theme.SmallestFontSize));
            }
            else
            {
                // Applies to ZDF and GXD, the two CellData columns: right-aligned and coloured by
                // the value's own brush.
                head_txt.MouseLeftButtonDown += (sender1, e1) => {
                };
                dc.Width = 60;
                if (e.PropertyName == GXD)
                {
                    dc.Width = 60;
                }
                if (e.PropertyName == ZDF)
                {
                    dc.Width = 56;
                }
                if (e.PropertyName == ZDF)
                {
                    // ZDF is the first sortable column generated, so it starts as the marked sort
                    // header, showing an arrow taken from the sort_order in effect when the
                    // columns are generated.
                    head_txt.Text = e.PropertyName + (sort_order == "D" ? "↓" : "↑");
                    column_sort_head_text = head_txt;
                    header.Click += (sender2, e2) =>
                    {
                        string a = column_sort_head_text.Text.Replace("↓", "");
                        a = a.Replace("↑", "");
                        column_sort_head_text.Text = a;
                        this.column_sort_head_text = head_txt;
                        if (sort_id == QuoteFields.section_rise_percentage)
                        {
                            sort_order = sort_order == "D" ? "A" : "D";
                        }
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
                    // Picks the contribution field the same way the fill method does, by the
                    // widget's security. A first click sorts descending by that field, and each
                    // repeat click flips the order.
                    header.Click += (sender2, e2) =>
                    {
                        QuoteField id = QuoteFields.contribution;
                        string a = column_sort_head_text.Text.Replace("↓", "");
                        a = a.Replace("↑", "");
                        column_sort_head_text.Text = a;
                        this.column_sort_head_text = head_txt;

                        if (this.security.Equals(Weldalio.Sdk.releated_securites.sz_cyb_market))
                        {
                            id = QuoteFields.cyb_contribution;
                        }
                        else if (this.security.Equals(Weldalio.Sdk.releated_securites.sz_small_market))
                        {
                            id = QuoteFields.zxb_contribution;
                        }

                        if (sort_id == id)
                        {
                            sort_order = sort_order == "D" ? "A" : "D";
                        }
                        else
                        {
                            sort_id = id;
                            sort_order = "D";
                        }
                        head_txt.Text = GXD + (sort_order == "D" ? "↓" : "↑");
                        do_request_security_and_fill_grid();
                    };
                }
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Right);
                ele_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Right));
                ele_style.Setters.Add(new Setter(TextBlock.FontSizeProperty, Weldalio.UI.Theme.SmallestFontSize));
                head_txt.SetValue(TextBlock.MarginProperty, new Thickness(0, 0, 8, 0));
                ele_style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(0, 0, 8, 0)));

                // Foreground is bound to the cell's CellData, and the converter returns its brush.
                Binding foreground_bind = new Binding(e.PropertyName);
                cell_color_converter ccc = new cell_color_converter();
                foreground_bind.Converter = ccc;
                Setter foreground_setter = new Setter(TextBlock.ForegroundProperty, foreground_bind);
                ele_style.Setters.Add(foreground_setter);
            }
            dc.Header = header;
            header.PreviewMouseDoubleClick += (sender1, e1) =>
            {
                // Double-clicks on a column header are marked handled at the header.
                e1.Handled = true;
            };
            dc.CellStyle = ctrl_style;
            dc.ElementStyle = ele_style;
            e.Column = dc;
        }

        public Security _security = null;
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // A reference-equal value is ignored.
                if (this._security == value)
                {
                    return;
                }

                this._security = value;
            }
        }

        /// <summary>
        /// Requests the page of eight ranked items starting at sort_begin and writes rise, volume
        /// and contribution into rows 1 to 3. It then asks for names (column 0) and industries
        /// (column 4) of the returned securities. The contribution field depends on the security:
        /// sz_cyb_market uses cyb_contribution, sz_small_market uses zxb_contribution, and any
        /// other security uses contribution.
        /// </summary>
        public void do_request_security_and_fill_grid()
        {
            QuoteField id = QuoteFields.contribution;
            if (this.security.Equals(Weldalio.Sdk.releated_securites.sz_cyb_market))
            {
                id = QuoteFields.cyb_contribution;
            }
            else if (this.security.Equals(Weldalio.Sdk.releated_securites.sz_small_market))
            {
                id = QuoteFields.zxb_contribution;
            }

            // Any outstanding requests from an earlier fill are cancelled before the new ones are
            // made.
            if(name_requestor != null)
                name_requestor.Cancel();

            if (contribution_requestor != null)
                contribution_requestor.Cancel();

            if (blcok_requestor != null)
                blcok_requestor.Cancel();

            this.contribution_requestor = DataService.Current.Provider.SendRequest(new Weldalio.Sdk.Quotes.ContributionRequestArgs(security, 
                (int)sort_id.id,
                sort_order,
                sort_begin,
                8,
                valid_begin,
                valid_end,
                new List<QuoteField> { id, QuoteFields.section_rise_percentage, QuoteFields.section_volume }));
            
            // The reply fills rows by index from zero; rows past the last item are cleared
            // after the fill.
            this.contribution_requestor.DoneUI((sender, e) =>
            {
                // The reply's type is not named here, so it is read through dynamic.
                dynamic reply = e;
                List<Security> new_securities = new List<Security>();
                int index = 0;
                foreach (dynamic i in reply.data)
                {
                    // Items without a full code are skipped without advancing index, so the next
                    // item takes that row.
                    if (i.ContainsKey(QuoteFields.full_code))
                    {
                        dynamic code = i[QuoteFields.full_code].ValueAs<string>();
                        new_securities.Add(Security.FromString((string)code));
                        double zz = i.ContainsKey(QuoteFields.section_rise_percentage) ? i[QuoteFields.section_rise_percentage].ValueAs<double>() : Double.NaN;
                        // If more items arrive than there are rows, the handler returns here,
                        // before clearing rows, replacing securities or asking for names and
                        // industries.
                        if (index >= data_table.Rows.Count)
                            return;
                        var row_1 = data_table.Rows[index];
                        System.Windows.Media.Brush color = Weldalio.Sdk.QuickBrushes.DataWhite;
                        // NaN fails both comparisons, so a missing rise stays white and shows
                        // "--".
                        if (zz > 0)
                        {
                            color = Weldalio.Sdk.QuickBrushes.DataRise;
                        }
                        else if (zz < 0)
                        {
                            color = Weldalio.Sdk.QuickBrushes.DataFall;
                        }

                        // For example, 1.234 becomes "1.23%" in the rise colour, and -0.5 becomes
                        // "-0.50%" in the fall colour.
                        row_1[1] = new CellData(Double.IsNaN(zz) ? "--" : zz.ToString("F2") + "%", color);

                        double vv = i.ContainsKey(QuoteFields.section_volume) ? i[QuoteFields.section_volume].ValueAs<double>() : Double.NaN;
                        string vv_string = Double.IsNaN(vv) ? "--" : Weldalio.Sdk.ModuleModel.FieldTextConverter.get_volume(vv, 100);
                        row_1[2] = vv_string;

                        // Looks up the same field id that was requested, so the cyb and zxb
                        // variants are read back correctly.
                        double cc = i.ContainsKey(id) ? i[id].ValueAs<double>() : Double.NaN;
                        color = Weldalio.Sdk.QuickBrushes.DataWhite;
                        if (cc > 0)
                        {
                            color = Weldalio.Sdk.QuickBrushes.DataRise;
                        }
                        else if (cc < 0)
                        {
                            color = Weldalio.Sdk.QuickBrushes.DataFall;
                        }
                        row_1[3] = new CellData(Double.IsNaN(cc) ? "--" : cc.ToString("F2"), color);

                        index++;
                    }
                }
                // With five items, rows 5 to 7 get DBNull in every column, which the colour
                // converter renders transparent.
                for (int r = index; r < data_table.Rows.Count; r++)
                {
                    for (int c = 0; c < data_table.Columns.Count; c++)
                    {
                        data_table.Rows[r][c] = DBNull.Value;
                    }
                }
                // Replaced before the follow-up requests so their replies map securities to rows
                // by position in this new list.
                this.securities = new_securities;

                if (this.securities.Count > 0)
                {
                    this.name_requestor = DataService.Current.Provider.SendRequest(new Weldalio.Sdk.Quotes.RealtimeRequestArgs(new_securities, new List<Field>{
                        QuoteFields.security_name,
                    }));
                    this.name_requestor.DoneUI((_, data) =>
                    {
                        foreach (var d in (data as Weldalio.Sdk.Quotes.RealtimeReplyData).data)
                        {
                            // The captured index is reused here as the row for each returned
                            // security; a missing name writes an empty string.
                            index = securities.IndexOf(d.Key);
                            if (index >= 0)
                            {
                                var row = data_table.Rows[index];
                                string name = d.Value.ContainsKey(QuoteFields.security_name) ? d.Value[QuoteFields.security_name].ValueAs<string>() : String.Empty;
                                row[0] = name;
                            }
                        }
                    });
                    this.blcok_requestor = Weldalio.Sdk.DataService.Current.Provider.SendRequest(new BlockServerRequestReleatedBlockIdArgs(new_securities, BlockServerFuncType.GetBlock));
                    this.blcok_requestor.DoneUI((sender1, e1) =>
                    {
                        dynamic kkk = e1;
                        // The block reply is read as newline-separated records. Each needs more
                        // than two comma-separated parts: the first is parsed as a security and
                        // the second goes into column 4 of its row.
                        foreach (string i in ((string)kkk._data).Split('\n'))
                        {
                            string[] parts = i.Split(',');
                            if (parts.Length > 2)
                            {
                                Security c = Security.FromString(parts[0]);
                                string o = parts[1];
                                index = securities.IndexOf(c);
                                if (index >= 0)
                                {
                                    data_table.Rows[index][4] = o;
                                }
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Set to InLayout in the constructor; otherwise it starts as Standalone.
        /// </summary>
        public WidgetGroup CastGroup
        {
            get
            {
                return _cast_group;
            }
            set
            {
                if (_cast_group != value)
                {
                    _cast_group = value;
                }
            }
        }
        protected Weldalio.Sdk.ModuleModel.WidgetGroup _cast_group = WidgetGroups.Standalone;

        /// <summary>
        /// Cell payload for the ZDF and GXD columns. ToString returns the text, so a text column
        /// bound to the object shows the value, while the converter reads its foreground.
        /// </summary>
        public class CellData
        {
            public string value;
            public System.Windows.Media.Brush foreground;
            public System.Windows.Media.Brush background;
            public CellData extra;
            public CellData(string value, System.Windows.Media.Brush foreground)
            {
                this.value = value;
                this.foreground = foreground;
            }
            public override string ToString()
            {
                return this.value;
            }
        }


        public class cell_color_converter : IValueConverter
        {
            //the method is executed before displaying the data
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Strings and the DBNull of cleared rows are not CellData, so they get a
                // transparent brush.
                if (!(value is CellData))
                {
                    return System.Windows.Media.Brushes.Transparent;
                }

                return (value as CellData).foreground;
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        /// <summary>
        /// Records the double-click as a mouse action, then reports it with the market and code of
        /// the widget's own security, not the clicked row's, before navigating.
        /// </summary>
        private void on_grid_double_click(object sender, MouseButtonEventArgs e)
        {
            BratenorData.add_cur_to_module_op("goto_page", Weldalio.Sdk.BratenorInputDevice.Mouse, Weldalio.Sdk.BratenorUserInput.DoubleClick);
            Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "贡献度.content",
                        Weldalio.Sdk.Bratenor.input_mode_type.DataWidget, "");
            go_to_quotation_page(sender, e);
        }
    }
}
