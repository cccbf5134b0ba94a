/*
 * Shows a fund's holdings in a read-only grid and refreshes them from a web request when the
 * control becomes visible, or when its security changes while it is visible. Both refresh paths
 * clear the shared data_table, send an HTTP request built from the security code, and rebind the
 * grid to data_table's default view. A bad security, a failed request or an exception swaps the
 * control's content for a message text block. Clicking a numeric column header re-sorts through
 * dic_sort and binds the grid to a sorted snapshot. Double-clicking a row records the action and
 * opens the quotation page for that row's security.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using System.Data;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using F = Weldalio.Sdk.QuickBrushes;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Misc;
using Weldalio.Core;

namespace Product.Voyager
{
    internal partial class AwkwardnessVoteGridWidget : UserControl, ISecuritySettable, IGroupable
    {
        #region variable declaration

        /// <summary>
        /// Hosted grid. It is the control's content except when change_grid_content replaces it
        /// with txt_content, and each refresh puts it back.
        /// </summary>
        private DataGrid dg = new DataGrid();

        private const string GPMC = "股票名称";
        private const string GPDM = "股票代码";
        private const string CYL = "持有量(万股)";
        private const string SZ = "市值(万元)";
        private const string ZJZ = "占净值%";

        /// <summary>
        /// Shared by both refresh paths and the sort handler. Its rows are cleared on each refresh,
        /// and its DefaultView is what the grid shows until a header click binds the grid to a
        /// sorted copy.
        /// </summary>
        private DataTable data_table = new DataTable();

        public Security _security;

        private TextBlock txt_content = new TextBlock();

        /// <summary>
        /// Sort state for each numeric column: N unsorted, D descending, A ascending. Only these
        /// three keys exist, so sort_datatable may only be called with one of these column names.
        /// </summary>
        private Dictionary<string, string> dic_sort = new Dictionary<string, string> 
        {
            {CYL,"N"},
            {SZ,"N"},
            {ZJZ,"N"}                               
        };

        #endregion

        #region cotr
        /// <summary>
        /// ctor
        /// </summary>
        public AwkwardnessVoteGridWidget()
        {
            // Replaces the field's Standalone default with InLayout.
            this.CastGroup = WidgetGroups.InLayout;
            this.Content = dg;
            this.SetBackgroundKey("DataGrid.Static.Background");
            // Each time the control becomes visible, the sort resets to ZJZ descending and
            // dic_sort is set to match. The next click on that header therefore sorts ascending,
            // and the data is requested again.
            this.IsVisibleChanged += (sender, e) => { 
                if (this.IsVisible)
                {
                    dic_sort[CYL] = "N";
                    dic_sort[SZ] = "N";
                    dic_sort[ZJZ] = "D";
                    data_table.DefaultView.Sort = ZJZ + " DESC";
                    do_request_security_and_fill_grid();
                    // Rebinding is needed because sort_datatable may have left the grid bound to a
                    // detached snapshot table that the refresh does not touch.
                    dg.ItemsSource = data_table.DefaultView;
                }
            };
            data_table.Columns.Add(GPMC);
            data_table.Columns.Add(GPDM);
            data_table.Columns.Add(CYL);
            data_table.Columns.Add(SZ);
            data_table.Columns.Add(ZJZ);
            data_table.Columns.Add("market");
            // Typed as double so the view sorts numerically: 9 comes before 10, whereas as strings
            // "10" would sort before "9". This must happen while the table has no rows, because a
            // DataColumn's type cannot change once it holds data.
            data_table.Columns[CYL].DataType = typeof(double);
            data_table.Columns[SZ].DataType = typeof(double);
            data_table.Columns[ZJZ].DataType = typeof(double);

            dg.IsReadOnly = true;
            dg.CanUserResizeColumns = false;
            dg.CanUserReorderColumns = false;
            dg.BorderThickness = new Thickness(0, 0, 0, 0);
            dg.RowHeight = 34;
            dg.AutoGeneratingColumn += (sender, e) => { 
                this.column_style_customization(sender, e);
            };
            dg.ItemsSource = data_table.DefaultView;
            // Double-clicks anywhere on the grid go through on_grid_double_click, and
            // go_to_quotation_page filters out scroll bar hits.
            dg.MouseDoubleClick+=new MouseButtonEventHandler(on_grid_double_click); 

            // Message that change_grid_content shows in place of the grid when there is no
            // holdings data to show.
            txt_content = new TextBlock() {
                Text = "该基金目前无重仓股数据",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// 跳转到选中证券的行情页
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            // Hit-tests the click point so that double-clicks on the grid's scroll bar are ignored
            // instead of opening the selected row.
            var pt = e.GetPosition(dg);
            IInputElement dep = dg.InputHitTest(pt);

            //如果是滚动条
            if (dep != null && dep is DependencyObject &&
                Weldalio.Sdk.Helpers.get_nearest_parent_with_type<System.Windows.Controls.Primitives.ScrollBar>(dep as DependencyObject) != null)
            {
                return;
            }
            // Navigation needs both a selected index and a DataRowView, so a double-click with no
            // selection does nothing.
            int rowIndex = dg.SelectedIndex;
            DataRowView selected_row = dg.SelectedItem as DataRowView;
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
            if (rowIndex >= 0 && selected_row != null)
            {
                // Market and code come from the hidden market column and the code column of the
                // selected row, not from the widget's own security.
                args.new_security = new Security((Weldalio.Sdk.Market)selected_row["market"].ToString(), (Weldalio.Sdk.Code)selected_row[GPDM].ToString());
                // The page switch comes first, so the keyboard elf command executes with the
                // quotation page already current.
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                (ConsoleCommands.keyboard_elf_result_cast as ConsoleCommand).command.Execute(args, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// 双击表格：记录操作后跳转行情页
        /// </summary>
        private void on_grid_double_click(object sender, MouseButtonEventArgs e)
        {
            // The recorded goto_page operation brackets the navigation and is cleared after it.
            // The action sent names the widget's own security, not the clicked row.
            BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.Mouse, BratenorUserInput.DoubleClick);
            Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "重仓股.content", Bratenor.input_mode_type.goto_page, "");
            go_to_quotation_page(sender, e);
            BratenorData.clear_cur_to_module_op("goto_page");
        }

        /// <summary>
        /// 每个列得配置工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Runs once per data_table column. It builds a text column bound to the property name,
            // uses the same name as header text, and picks the layout by column kind.
            DataGridTextColumn col = new DataGridTextColumn();
            //单元格样式
            Style cell_style = Weldalio.UI.Theme.MakeCellStyleCopy();
            //单元格内textblock样式
            Style cell_content_style = new Style(typeof(TextBlock));
            cell_content_style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
            //header textblock
            Binding bind = new Binding(e.PropertyName);
            col.Binding = bind;

            var header = new DataGridColumnHeader();
            var header_content = new TextBlock();
            header_content.Text = e.PropertyName;
            header.Content = header_content;

            // Name and code columns get fixed widths of 160 and 110, an 8-pixel left inset on
            // header and cell text, and the security-name brush.
            if (e.PropertyName == GPMC || e.PropertyName == GPDM)
            {
                col.Width = (e.PropertyName == GPMC ? 160 : 110);

                header.SetValue(DataGridColumnHeader.MarginProperty, new Thickness(8, 0, 0, 0));
                // DataGridColumnHeader.MarginProperty is the shared FrameworkElement margin, so in
                // this TextBlock style it sets the margin of the cell text.
                cell_content_style.Setters.Add(new Setter(DataGridColumnHeader.MarginProperty, new Thickness(8, 0, 0, 0)));
                cell_content_style.Setters.Add(new Setter(TextBlock.ForegroundProperty, F.DataSecurityName));
            }
            else if (e.PropertyName == "market")
            {
                // The market column only carries data for navigation and is never shown.
                col.Visibility = Visibility.Collapsed;
            }
            else
            { 
                // Numeric columns turn off built-in sorting, and a left click on the header text
                // sorts through sort_datatable instead, which keeps dic_sort in step with the
                // view. Their cells are right-aligned with an 8-pixel right inset.
                col.CanUserSort = false;
                header_content.MouseLeftButtonDown += (sender1, e1) => sort_datatable(e.PropertyName);
                col.Width = 120;
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                cell_content_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                header_content.SetValue(DataGridColumnHeader.MarginProperty, new Thickness(0, 0, 8, 0));
                cell_content_style.Setters.Add(new Setter(DataGridColumnHeader.MarginProperty, new Thickness(0, 0, 8, 0)));
                cell_content_style.Setters.Add(new Setter(TextBlock.ForegroundProperty, F.DataMacro));
            }
            col.Header = (header);
            header.PreviewMouseDoubleClick += (sender1, e1) => e1.Handled = true;
            col.CellStyle = cell_style;
            col.ElementStyle = cell_content_style;
            e.Column = col;
        }
        #endregion

        #region ISecuritySettable 成员

        /// <summary>
        /// 切换证券
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Assigning the same security does nothing. A new one triggers a refresh only
                // while visible; otherwise the IsVisibleChanged handler refreshes when the control
                // is shown.
                if (_security == value)
                {
                    return;
                }

                this._security = value;

                if (this.IsVisible)
                {
                    do_request_security_and_fill_grid();
                    dg.ItemsSource = data_table.DefaultView;
                }
            }
        }
        #endregion

        #region 内部实现
        private void sort_datatable(string header_name)
        {
            // With zero or one row there is nothing to reorder.
            if (data_table.Rows.Count <= 1)
            { 
                return;
            }

            DataTable dt = data_table.Copy();
            // The sort is set on data_table's own default view, so that order stays there for
            // later refreshes, while the grid is bound to a sorted copy.
            DataView dv = data_table.DefaultView;
            //数据默认 N
            if (dic_sort[header_name] == "N" || dic_sort[header_name] == "A")
            { 
                //降序
                dv.Sort = header_name + " DESC";
                // N or A switches to descending and D switches to ascending, and every other
                // column resets to N. Example: the first click on SZ gives SZ DESC with SZ = D,
                // the second gives ascending with A, and the third gives descending again.
                // Clicking ZJZ afterwards starts it at descending because it was reset to N.
                dic_sort[CYL] = "N";
                dic_sort[SZ] = "N";
                dic_sort[ZJZ] = "N";
                dic_sort[header_name] = "D";
            }
            else
            { 
                //升序
                dv.Sort = header_name;
                dic_sort[CYL] = "N";
                dic_sort[SZ] = "N";
                dic_sort[ZJZ] = "N";
                dic_sort[header_name] = "A";
            }
            // ToTable copies the view's rows in sorted order. The grid shows this detached copy
            // until the next refresh rebinds data_table's view.
            dt = dv.ToTable();
            dg.ItemsSource = dt.DefaultView;
        }

        private void change_grid_content()
        {
            // Replaces the whole grid with the message; do_request_security_and_fill_grid restores
            // the grid at its start.
            this.Content = this.txt_content;
        }

        /// <summary>
        /// 向后台取得重仓股数据并进行显示
        /// </summary>
        private void do_request_security_and_fill_grid()
        {
            try
            {
                // Puts the grid back if an earlier failure swapped in the message.
                if (this.Content != dg)
                {
                    this.Content = dg;
                }
                dg.Visibility = Visibility.Hidden;
                // Rows from the previous security are cleared before the new request, so the grid
                // is empty until the reply is handled.
                data_table.Rows.Clear();
                dg.Visibility = Visibility.Visible;
                http_request http_req = new http_request();
                string holdStockURL = @"http://fund.10jqka.com.cn/000001/holdstock.json";
                // _security is read here, before the IsBad check. A null security throws, and the
                // catch below shows the message.
                string codeStr = _security.code.ToString();//取得基金代码
                if (_security.IsBad)
                {
                    this.change_grid_content();
                    return;
                }
                // The placeholder segment in the URL template is replaced by the security's code
                // to form the request address.
                http_RequestArgs http_args = new http_RequestArgs(holdStockURL.Replace(@"000001", codeStr));
                var request = DataService.Current.Provider.SendRequest(http_args);
                // Success is passed to na, and failure shows the message. Exceptions thrown while
                // building or sending the request land in the catch.
                request.DoneUI(na);
                request.FailUI((_, __) =>
                {
                    this.change_grid_content();
                });
            }
            catch (Exception)
            {
                this.change_grid_content();
            } 
        }
        
        /// <summary>
        /// 将内部的股票信息按照持仓市值，进行客观的排序
        /// </summary>
        /// <param name="code_str_list"></param>
        /// <returns></returns>
        private string[] sort_code_str_list(string[] code_str_list)
        { 
            // The result has the input's length, but only the first ten entries are ranked. With
            // 12 inputs, slots 10 and 11 stay null.
            string[] arr_after_sort = new string[code_str_list.Length];
            Dictionary<string, double> dic_code_sz = new Dictionary<string, double>();
            
            int maxCount = 0;
            foreach (var s in code_str_list)
            {
                // The check runs before the increment, so the loop stops after the tenth entry.
                if (maxCount > 9)
                {
                    break;
                }
                maxCount++;
                // Each entry has every '[' removed, its first remaining character dropped and its
                // double quotes removed before splitting on commas. Field 3 is the value ranked
                // on.
                var item = s.Replace("[", "");
                string[] data_item = item.Substring(1, item.Length - 1).Replace("\"", "").Split(',');
                // An entry with three or fewer fields aborts the whole ranking: the message
                // replaces the grid and null is returned. Duplicate entries make Add throw, and a
                // non-numeric field 3 makes the conversion throw.
                if (data_item.Length <= 3)
                {
                    this.change_grid_content();
                    return null;
                }
                dic_code_sz.Add(s,Convert.ToDouble(data_item[3]));
            }

            // Entries are ordered by the parsed value, largest first.
            var ordered_sz = dic_code_sz.OrderByDescending ((objdic) => { return objdic.Value; });
            
            int i = 0;
            foreach (KeyValuePair<string, double> p in ordered_sz)
            { 
                arr_after_sort[i] = p.Key;
                i++;
            }
            return arr_after_sort;
        }

        /// <summary>
        /// Pads short codes with leading zeros to four digits, e.g. "HK700" gives "0700"; codes
        /// longer than four lose leading zeros down to four digits and are otherwise kept.
        /// </summary>
        private string deal_hk_code(string input_code)
        {
            input_code = input_code.Replace("HK", "");
            input_code = input_code.Trim();
            // The loop ends only at exactly four characters, or at a longer code whose first
            // character is not '0'. That break keeps a code such as 12345 from looping forever. An
            // empty input pads to 0000.
            while (input_code.Length != 4)
            {
                if (input_code.Length > 4)
                {
                    if (input_code[0] != '0')
                    {
                        break;
                    }
                    input_code = input_code.Substring(1);
                }
                else if (input_code.Length < 4)
                {
                    input_code = "0" + input_code;
                }
            }
            return input_code;
        }
        /// <summary>
        /// 数据显示的方法
        /// </summary>
        /// <param name="reply"></param>
        /// <param name="data_item"></param>
        private void fill_data_grid(CodeListReplyData reply, string[] data_item, bool is_hk)
        {
            //0安全1 code => 数量2市值3净值
            if (reply.data.Count == 0)
            {
                // An empty reply counts as no data, and the message replaces the grid.
                this.change_grid_content();
                return;
            }

            // Only the first reply item is used, and only the first row whose code column equals
            // data_item[0] is updated. No row is added when none matches.
            CodeListItem item = reply.data[0];
            foreach (DataRow dr in data_table.Rows)
            {
                if (dr[GPDM].ToString() == data_item[0].ToString())
                {
                    dr[GPMC] = item.name.ToString();
                    // When is_hk is set, the row takes the item's code; otherwise it takes the
                    // display code.
                    dr[GPDM] = is_hk ? item.code.ToString() : item.code_display.ToString();
                    // These go into double-typed columns, so the DataTable converts the strings on
                    // assignment.
                    dr[CYL] = data_item[1];
                    dr[SZ] = data_item[2];
                    dr[ZJZ] = data_item[3];
                    dr["market"] = item.market;
                    break;
                }
            }
        }
        #endregion

        #region IGroupable 成员

        /// <summary>
        /// Stays Standalone until the constructor sets InLayout.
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

        #endregion
    }
}
