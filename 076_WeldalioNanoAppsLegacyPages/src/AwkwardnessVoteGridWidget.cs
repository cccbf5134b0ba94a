/*
 * Shows up to ten holdings of the current fund in a read-only DataGrid bound to the default view
 * of a DataTable. When the control becomes visible or gets a new Security, it clears the table and
 * starts an async fill: an HTTP GET returns JSON that is read into FundJsonDataReply, and a
 * data-center query turns each holding's first field into a name, display code and market.
 * Overlapping fills share a counter, so an older fill stops once a newer one has started. Clicking
 * the header of one of the three numeric columns cycles its sort, double-clicking a row opens the
 * quotation page for that row's security, and any failure replaces the grid with a text message.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Shape of the JSON reply. The lower-case property names match the JSON keys, which
    /// System.Text.Json compares case-sensitively by default. Each inner list of list is read by
    /// position: item 0 is split on spaces into a query code, and items 1 to 3 go into the CYL, SZ
    /// and ZJZ columns.
    /// </summary>
    public class FundJsonDataReply
    {
        public string tradecode { get; set; }
        public DateTime date { get; set; }
        public List<List<string>> list { get; set; }
    }

    public class AwkwardnessVoteGridWidget : UserControl, Weldalio.Context.ISecuritySettable, IGroupable
    {
        const string GPMC = "股票名称";
        const string GPDM = "股票代码";
        const string CYL = "持有量(万股)";
        const string SZ = "市值(万元)";
        const string ZJZ = "占净值%";
        const string QQDM = "请求代码";
        DataGrid dg = new DataGrid();
        System.Data.DataTable data_table = new System.Data.DataTable();

        TextBlock txt_content = new TextBlock();
        public Security _security = Security.BadSecurity;
        /// <summary>
        /// Holds sort marks for the three numeric columns only. sort_datatable indexes it with a
        /// header name, and only these three columns pass one.
        /// </summary>
        Dictionary<string, string> dic_sort = new Dictionary<string, string>() //是否对字段排序，N(未排序) A(正序) D(反序)
        {
            { CYL,  "N" },
            { SZ,  "N" },
            { ZJZ,  "N" },
        };
        public AwkwardnessVoteGridWidget()
        {
            CastGroup = WidgetGroups.InLayout;
            Content = dg;
            this.SetBackgroundKey(BrushKeys.F1);
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible)
                {
                    // Switching to another fund starts again with 占净值% marked as sorted
                    // descending. The sort state and the view's own Sort are both reset here.
                    dic_sort[CYL] = "N";
                    dic_sort[SZ] = "N";
                    dic_sort[ZJZ] = "D";//多只基金切换时恢复默认排序
                    data_table.DefaultView.Sort = ZJZ + " DESC";
                    do_request_security_and_fill_grid();
                    dg.ItemsSource = data_table.DefaultView;
                }
            };

            // The order columns are added here is the grid's column order; go_to_quotation_page
            // reads column 0 and expects it to show GPMC.
            data_table.Columns.Add(GPMC);
            data_table.Columns.Add(GPDM);
            data_table.Columns.Add(CYL);
            data_table.Columns.Add(SZ);
            data_table.Columns.Add(ZJZ);
            data_table.Columns.Add("market");
            data_table.Columns.Add(QQDM);
            // The numeric columns are typed double so the view sorts them by value. As text, "9.5"
            // would come before "10.2" in a descending sort; as doubles, 10.2 comes first. The
            // reply's strings are converted when assigned, and a string that cannot be converted
            // throws, which ends the fill in its catch block.
            data_table.Columns[CYL].DataType = typeof(double);
            data_table.Columns[SZ].DataType = typeof(double);
            data_table.Columns[ZJZ].DataType = typeof(double);

            dg.IsReadOnly = true;
            dg.CanUserResizeColumns = false;
            dg.CanUserReorderColumns = false;
            dg.BorderThickness = new Thickness(0, 0, 0, 0);
            dg.RowHeight = 34;
            // This is attached before ItemsSource is set below, because that assignment is what
            // generates one column per table column; column_style_customization replaces each
            // generated column.
            dg.AutoGeneratingColumn += (sender, e) =>
            {
                column_style_customization(sender, e);
            };

            dg.ItemsSource = data_table.DefaultView;

            dg.MouseDoubleClick += (sender, e) =>
            {
                // The navigation runs between add_cur_to_module_op and clear_cur_to_module_op for
                // "goto_page", with the mouse and a double-click given as its input.
                Weldalio.Sdk.BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.double_click);
                go_to_quotation_page(sender, e);
                Weldalio.Sdk.BratenorData.clear_cur_to_module_op("goto_page");
            };

            // Replaces the field's first TextBlock. change_grid_content shows this message as
            // Content, and the next fill puts the grid back.
            txt_content = new TextBlock
            {
                Text = "该基金目前无重仓股数据",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
        }

        public void go_to_quotation_page(object o, System.Windows.Input.MouseButtonEventArgs e)
        {
            var position = e.GetPosition(dg);
            var hit_test_result = dg.InputHitTest(position);
            // A double-click whose hit element sits inside a ScrollBar returns without navigating.
            if (hit_test_result != null && hit_test_result is DependencyObject && (hit_test_result as DependencyObject).get_nearest_parent_with_type<ScrollBar>() != null)
            {
                return;
            }
            int select_index = dg.SelectedIndex;
            if (select_index < 0 || select_index >= dg.Items.Count)
                return;

            // The selected item comes from the sorted view, so its position can differ from its
            // row in data_table. The row is found again by matching the GPMC text shown in column
            // 0.
            String gpmc = String.Empty;
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
            var cellContent = dg.Columns[0].GetCellContent(dg.Items[select_index]);
            if (cellContent is TextBlock)
            {
                gpmc = (cellContent as TextBlock).Text;
            }
            if (select_index >= 0 && gpmc.Length > 0)
            {
                // If several rows have the same name, the last match in the loop sets index.
                int index = 0;

                foreach (System.Data.DataRow dr in data_table.Rows)
                {
                    if (dr[GPMC].ToString() == gpmc)
                    {
                        index = data_table.Rows.IndexOf(dr);
                    }
                }

                // The target security is built from the hidden market and QQDM columns, which the
                // fill sets from the data-center reply.
                args.new_security = new Security(data_table.Rows[index]["market"].ToString(), data_table.Rows[index][QQDM].ToString());

                // The page switch runs before the command is executed with args on the main
                // window.
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            }
        }

        void column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Each generated column is replaced by a DataGridTextColumn bound to the same column
            // name. Its header is a TextBlock so it can carry its own margin and click handler.
            DataGridTextColumn dgtc = new DataGridTextColumn();
            Style dgc_cs = Theme.MakeCellStyleCopy();

            Style style01 = new Style(typeof(TextBlock));
            style01.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

            Binding b = new Binding(e.PropertyName);
            dgtc.Binding = b;

            DataGridColumnHeader header_info = new DataGridColumnHeader();
            TextBlock header_info_text = new TextBlock { Text = e.PropertyName };
            header_info.Content = header_info_text;

            if (e.PropertyName == GPMC || e.PropertyName == GPDM) //股票名称 股票代码
            {
                dgtc.Width = (e.PropertyName == GPMC) ? 160 : 110;
                header_info.SetValue(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0));
                style01.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0)));
                style01.Setters.Add(new Setter(TextBlock.ForegroundProperty, Theme.Brushes[BrushKeys.SecurityName]));
            }
            else if (e.PropertyName == "market" || e.PropertyName == QQDM)
            {
                // market and QQDM stay bound but hidden; go_to_quotation_page reads them from
                // data_table.
                dgtc.Visibility = Visibility.Collapsed;
            }
            else //持有量，市值，占净值：点击表头自行排序
            {
                // Built-in sorting is off. A left click on the header text calls sort_datatable
                // with this column's name.
                dgtc.CanUserSort = false;
                header_info_text.MouseLeftButtonDown += (sender1, e1) => { sort_datatable(e.PropertyName); };

                dgtc.Width = 120;
                header_info.SetValue(HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                style01.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                header_info_text.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 8, 0));
                style01.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 0, 8, 0)));
                style01.Setters.Add(new Setter(TextBlock.ForegroundProperty, Theme.Brushes[BrushKeys.DataFieldValue]));
            }

            dgtc.Header = header_info;
            // Marking the header's preview double-click as handled stops it from reaching the
            // grid's MouseDoubleClick, which would navigate to the selected row.
            header_info.PreviewMouseDoubleClick += (sender1, e1) => //屏蔽双击进入行情页
            {
                e1.Handled = true;
            };
            dgtc.CellStyle = dgc_cs;
            dgtc.ElementStyle = style01;

            e.Column = dgtc;
        }

        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Setting the same security does nothing. A new one is fetched at once only while
                // the control is visible; a hidden control fetches it from its IsVisibleChanged
                // handler when shown.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                if (IsVisible)
                {
                    do_request_security_and_fill_grid();
                    dg.ItemsSource = data_table.DefaultView;
                }
            }
        }
        void sort_datatable(String header_name)
        {
            // With zero or one row, both the order and the marks stay as they are.
            if (data_table.Rows.Count <= 1) return;

            DataView dv = data_table.DefaultView;
            // A column that is not sorted descending becomes descending, and a descending one
            // becomes ascending. The other two marks are reset, so at most one column is marked.
            // Example: after the control is shown, ZJZ is D, so a click on ZJZ sorts it ascending;
            // a later click on SZ sorts SZ descending and sets ZJZ back to N.
            if (dic_sort[header_name] == "N" || dic_sort[header_name] == "A")//N,A->D
            {
                dv.Sort = header_name + " DESC";
                dic_sort[CYL] = "N";
                dic_sort[SZ] = "N";
                dic_sort[ZJZ] = "N";
                dic_sort[header_name] = "D";
            }
            else//D->A
            {
                dv.Sort = header_name;
                dic_sort[CYL] = "N";
                dic_sort[SZ] = "N";
                dic_sort[ZJZ] = "N";
                dic_sort[header_name] = "A";
            }

            // The grid shows data_table's sorted default view while data_table keeps fetch
            // order, so rows added later by a running fetch are shown too.
            dg.ItemsSource = dv;
        }

        void change_grid_content()
        {
            Content = txt_content;
        }

        /// <summary>
        /// Each fill increments this and keeps its own number; after an await, a fill stops once
        /// the counter has moved past that number.
        /// </summary>
        int fill_generation = 0;

        async void do_request_security_and_fill_grid()
        {
            // Example: a fill for fund A takes number 1 and waits for the HTTP reply. Switching to
            // fund B starts fill 2, which clears the table. When A's reply arrives, 1 no longer
            // matches 2, so A returns without adding rows.
            int generation = ++fill_generation;
            try
            {
                // A previous failure may have left the message as Content, so the grid is put back
                // first.
                if (Content != dg)
                    Content = dg;

                dg.Visibility = Visibility.Hidden;
                data_table.Rows.Clear();
                dg.Visibility = Visibility.Visible;

                String code = _security.Code.ToString();

                // A null or bad security shows the message without making a request.
                if (Security.IsNullOrBad(_security))
                {
                    change_grid_content();
                    return;
                }

                // The request path is built from the security's code; a null or empty reply shows
                // the message.
                string reply =await Weldalio.Core.Globals.HttpGetStringAsync("http://fund.10jqka.com.cn/" + code + "/holdstock.json", false);
                if (generation != fill_generation)
                    return;
                if (string.IsNullOrEmpty(reply))
                {
                    change_grid_content();
                    return;
                }

                FundJsonDataReply fmd = JsonSerializer.Deserialize<FundJsonDataReply>(reply);
                if (fmd == null)
                {
                    change_grid_content();
                    return;
                }

                var tradecode = fmd.tradecode;

                // Only the first ten entries of list are used.
                var data = fmd.list.Take(10).ToList();

                foreach (var nextData in data)
                {

                    // The row is added before the name lookup is awaited, so the grid can show a
                    // row's numbers before its name and code arrive.
                    var dr = data_table.Rows.Add();
                    dr[CYL] = nextData[1];
                    dr[SZ] = nextData[2];
                    dr[ZJZ] = nextData[3];
                    var tokens = nextData[0].ToString().Split(' ');
                    CodeListReplyData query_json;
                    if (tokens.Length > 1)
                    {
                        // If any token is "HK", the tokens are joined in reverse order, so "abc
                        // HK" becomes "HKabc"; otherwise only the first token is queried.
                        var gpdm = tokens.Contains("HK") ? string.Join("", Enumerable.Reverse(tokens).ToList()) : tokens.FirstOrDefault() ?? "";
                        query_json = new CodeListReplyData(await DataCenterExtension.RequestQuerySecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, gpdm));
                    }
                    else
                    {
                        query_json = new CodeListReplyData(await DataCenterExtension.RequestQuerySecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, tokens.FirstOrDefault()));
                    }
                    // The lookup is awaited once per row, so the generation is checked again after
                    // each one.
                    if (generation != fill_generation)
                        return;

                    if (query_json?.data?.Count < 1)
                    {
                        // A holding the query does not resolve is removed instead of being shown
                        // without a name.
                        data_table.Rows.Remove(dr);
                        continue;
                    }
                    // Only the first match is used. Its code_display fills both GPDM and QQDM.
                    var data_other= query_json.data.FirstOrDefault();
                    dr[GPMC] = data_other.name.ToString();
                    dr[GPDM] = data_other.code_display.ToString();
                    dr["market"] = data_other.market_str;
                    dr[QQDM] = data_other.code_display;
                }

            }
            catch (Exception)
            {
                // Any exception from the request, the parsing, a column conversion or a lookup
                // ends the fill and shows the message.
                change_grid_content();
            }
        }

        /// <summary>
        /// Defaults to Standalone; the constructor sets InLayout.
        /// </summary>
        protected WidgetGroup _cast_group = WidgetGroups.Standalone;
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
    }
}
