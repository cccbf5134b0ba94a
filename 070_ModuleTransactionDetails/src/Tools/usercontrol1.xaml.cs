using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Theme = Weldalio.UI.Theme;



namespace Module.TransactionDetails.Tools {
    public partial class UserControl1 : System.Windows.Controls.UserControl {
        /// <summary>
        /// Holds the handler attached in the constructor. Refresh_Data passes this delegate to
        /// requset_market_supercash, which calls it with a map from code to rows of field values
        /// and a flag that picks USHA when true and USZA when false.
        /// </summary>
        public event Weldalio.New.RafatorCenter.OnSuperCashMarketReply market_cash_reply;
        /// <summary>
        /// These two fields remember the last custom sort, so the reply handler can reapply it
        /// after new rows arrive. lastSortMemberPath stays null until a numeric column has been
        /// sorted.
        /// </summary>
        ListSortDirection lastSortDirection;
        string lastSortMemberPath;
        /// <summary>
        /// Holds the seconds left before the next automatic refresh. Every path that starts a new
        /// request sets it back to 30.
        /// </summary>
        private int timer_value = 30;
        /// <summary>
        /// Holds the time the last full reply was shown. Timer ticks repeat it in the status text
        /// while they count down.
        /// </summary>
        private string last_time="";
        /// <summary>
        /// Copied from cb_market. A value of 1 limits the results to securities in list_self.
        /// </summary>
        private int sel_index = 0;
        /// <summary>
        /// Fires every 1000 ms on a pool thread, so its handler reaches tb_state only through the
        /// Dispatcher. Nothing in the constructor starts it; it first runs when the reply handler
        /// restarts it.
        /// </summary>
        private System.Timers.Timer m_reqeuset_timer = new System.Timers.Timer(1000); 
       /// <summary>
       /// Holds the self-selected securities, reloaded on each Refresh_Data. The reply handler
       /// checks it with Contains when sel_index is 1.
       /// </summary>
       List<Security> list_self = new List<Security>();
        /// <summary>
        /// The grid's ItemsSource, changed only on the UI thread. UpdateBySorting refills it in
        /// sorted order instead of relying on view sort descriptions.
        /// </summary>
        private ObservableCollection<TabHeaderClass> list_data = new ObservableCollection<TabHeaderClass>();
        /// <summary>
        /// The threshold in units of 10000. A row is kept only if its amount is at least cb_money *
        /// 10000; with the default 1000 that is 10,000,000.
        /// </summary>
        private double cb_money = 1000;
        public enum color_type { text, rise, fall, rise_fall, blue }
        /// <summary>
        /// Maps a code string to its sums and detail rows for the current refresh. Refresh_Data
        /// clears it, the reply handler fills it, and both the reply callback and the detail click
        /// read it.
        /// </summary>
        private Dictionary<string, table_class> dic_tabclass = new Dictionary<string, table_class>();
        public UserControl1() {
            InitializeComponent();
            br_panel.SetBackgroundKey("Brush.Module");
            br_panel.SetBorderBrushKey("SuperTrade.Static.BorderBrush");
            br_combox_left.SetBorderBrushKey("SuperTrade.Static.BorderBrush");
            br_combox_right.SetBorderBrushKey("SuperTrade.Static.BorderBrush");
            data_grid.SetBorderBrushKey("SuperTrade.Static.BorderBrush");
            br_datagrid.SetBackgroundKey("DataGridRow.Static.Background");
            InitGrid();
            m_reqeuset_timer.Stop();
            // Counts down one second per tick while timer_value is above zero and shows the
            // remaining time. At zero it stops the timer, resets the count to 30 and starts a new
            // request, and the reply handler then restarts the timer.
            m_reqeuset_timer.Elapsed += (sender, e) => {
                if (timer_value > 0) {
                    timer_value=timer_value-1;
                   
                    // Send priority runs the text update and the Start call ahead of other queued
                    // dispatcher work. The handler returns here, so only the zero case below
                    // triggers a refresh.
                    this.Dispatcher.Invoke(() => {
                        tb_state.Text = "请求结束，最后请求时间:" + last_time + "。 （距离下次刷新还剩" + timer_value.ToString() + "s）"; 
                        m_reqeuset_timer.Start(); }, System.Windows.Threading.DispatcherPriority.Send);
                    return;
                }
               
                // The timer stops before the request so no tick fires while the reply is pending.
                m_reqeuset_timer.Stop();
                timer_value = 30;
                this.Dispatcher.Invoke(() => {
                    tb_state.Text = "正在请求，请稍后。。。";
                    Refresh_Data(); }, System.Windows.Threading.DispatcherPriority.Send);
            };
            // For each code, builds a Security in USHA or USZA. Rows of at least four fields are
            // summed into the four buckets only if their amount reaches the threshold. Codes with
            // qualifying rows are recorded in dic_tabclass, and those codes are then queried for
            // display fields.
            market_cash_reply += (list_Data, is_usha) => {
                try {
                    List<Security> list_send = new List<Security>();
                    foreach (var h in list_Data) {
                        string strcode = h.Key;
                        // The Security is built first, so Contains can test list_self and
                        // list_send.Remove can later drop it by value.
                        Security sq0 = new Security(Market.Parse("USHA"), new Code(strcode));
                        if (is_usha == false) {
                            sq0 = new Security(Market.Parse("USZA"), new Code(strcode));
                        }
                        // With sel_index 1, codes missing from list_self are skipped before any of
                        // their rows are read.
                        if ((sel_index == 1) && (!list_self.Contains(sq0))) {
                            continue;
                        }
                        list_send.Add(sq0);
                        List<Dictionary<uint, string>> list_Value = h.Value;
                            double Zhudong_Buy = 0;
                            double Zhudong_Sell = 0;
                            double BeiDong_Buy = 0;
                            double BeiDong_sell = 0;
                            List<big_trade_detail_class> list_show = new List<big_trade_detail_class>();
                        bool is_add = false;
                        // Rows with fewer than four fields are ignored. If one of the four
                        // QuoteField keys is missing from a row, the indexer throws and the outer
                        // catch restarts the timer without updating the grid.
                        foreach (var row in list_Value) {
                            if (row.Count >= 4) {
                                string field_time = row[(uint)QuoteField.date_time.FieldID];
                                string field_pan = row[(uint)QuoteField.volclass.FieldID];
                                string field_volum = row[(uint)QuoteField.transaction_volume.FieldID];
                                string field_amount = row[(uint)QuoteField.transaction_amount.FieldID];
                                // pj is the average price, amount divided by volume. For example,
                                // amount "12000000" and volume "800000" give 15.00. A volume of
                                // "0" gives Infinity instead of throwing, because this is double
                                // division.
                                DateTime dt1 = Weldalio.Sdk.Misc.converter.to_datetime(Convert.ToInt64(field_time),-28800,false);
                                double field_Value = Convert.ToDouble(field_amount);
                                double pj= field_Value/Convert.ToDouble(field_volum);
                                // Example: with cb_money 500, the cut-off is 5,000,000, so an
                                // amount of 4,990,000 is skipped and 5,000,000 is kept.
                                if (field_Value < cb_money * 10000) {
                                    continue;
                                }
                                // is_add is set before the volclass checks. A qualifying row with
                                // a volclass other than "1", "2", "-1" or "-2" still keeps the
                                // code but adds to no sum and no detail row.
                                is_add = true;
                                if (field_pan == "1") {
                                    Zhudong_Buy = Zhudong_Buy + field_Value;
                                    // The amount is shown in units of 10000 with no decimals.
                                    // 12,345,678 becomes "1235" followed by the unit suffix.
                                    list_show.Add(new big_trade_detail_class(dt1.ToString("HH:mm:ss"), "主动买入", (field_Value/10000).ToString("F0")+"万", pj.ToString("F2")));
                                    continue;
                                }
                                if (field_pan == "2") {
                                    BeiDong_Buy = BeiDong_Buy + field_Value;
                                    list_show.Add(new big_trade_detail_class(dt1.ToString("HH:mm:ss"), "被动买入", (field_Value / 10000).ToString("F0") + "万", pj.ToString("F2")));
                                    continue;
                                }
                                if (field_pan == "-1") {
                                    Zhudong_Sell = Zhudong_Sell + field_Value;
                                    list_show.Add(new big_trade_detail_class(dt1.ToString("HH:mm:ss"), "主动卖出", (field_Value / 10000).ToString("F0") + "万", pj.ToString("F2")));
                                    continue;
                                }
                                if (field_pan == "-2") {
                                    BeiDong_sell = BeiDong_sell + field_Value;
                                    list_show.Add(new big_trade_detail_class(dt1.ToString("HH:mm:ss"), "被动卖出", (field_Value / 10000).ToString("F0")+"万", pj.ToString("F2")));
                                    continue;
                                }

                            }
                        }
                        // A code with no qualifying row leaves the request list and gets no
                        // dic_tabclass entry, so it never becomes a grid row.
                        if (!is_add) {
                            list_send.Remove(sq0);
                            continue;
                        }
                            // The net total is both buys minus both sells. For example, 8,000,000
                            // + 2,000,000 − 3,000,000 − 1,000,000 = 6,000,000, which is shown as
                            // "600".
                            double total = Zhudong_Buy + BeiDong_Buy - Zhudong_Sell - BeiDong_sell;
                            table_class ob_add = new table_class(Zhudong_Buy, Zhudong_Sell, BeiDong_Buy, BeiDong_sell, total, list_show);
                            // The indexer overwrites any earlier entry for the same code string.
                            dic_tabclass[strcode] = ob_add;
                    }
                    // Only these four fields are requested for the surviving codes. The sums
                    // themselves come from dic_tabclass.
                    HashSet<Field> set_field =
                    new HashSet<Field>() {
                    QuoteField.full_code,
                    QuoteField.security_name,
                    QuoteField.rise_percentage,
                    QuoteField.LTSZ
            };
                    RealtimeRequestArgs args1 =
            new RealtimeRequestArgs(list_send, set_field);
                    DataService.Current.Provider.SendRequest(args1).
            RequestReplied(
            (req, data) => {
                // Each replied security becomes a row only if dic_tabclass still holds its code
                // string. A Refresh_Data that runs meanwhile clears the map, and such codes are
                // then dropped.
                RealtimeReplyData reply_data =
                    data as RealtimeReplyData;
                List<TabHeaderClass> list_temp = new List<TabHeaderClass>();
                    foreach (var item in reply_data.data) {
                    Security sec = item.Key;
                    string nameStd = reply_data.data[sec][QuoteField.security_name].ValueAs<string>();
                    double zhangfu = reply_data.data[sec][QuoteField.rise_percentage].ValueAs<double>();
                    double zhangfu_s = reply_data.data[sec][QuoteField.LTSZ].ValueAs<double>();
                        table_class tab_data = null;
                    if(dic_tabclass.TryGetValue(sec.Code.ToString(), out tab_data)==true){
                            // The rise is formatted with two decimals and a sign for positive
                            // values: 2.5 becomes "+2.50%", −1.2 becomes "-1.20%", and 0 stays
                            // "0.00%". LTSZ is divided by 100,000,000 and the sums by 10000 before
                            // formatting.
                            string com_zf = zhangfu.ToString("F2")+"%";
                            if (zhangfu > 0) {
                                com_zf = "+" + com_zf;
                            }
                            list_temp.Add(new TabHeaderClass(sec.Code.ToString(), nameStd, (zhangfu_s / 100000000).ToString("F0")+"亿", (tab_data.Zhudong_Buy / 10000).ToString("F0")+ "万", (tab_data.BeiDong_Buy / 10000).ToString("F0") + "万", (tab_data.Zhudong_Sell / 10000).ToString("F0") + "万", (tab_data.BeiDong_sell / 10000).ToString("F0") + "万", (tab_data.total / 10000).ToString("F0") + "万", com_zf, "查看详情"));
                    }
                }
                        // list_data is bound to the grid, so it is changed only on the UI thread.
                        this.Dispatcher.Invoke(() => {
                            // The USHA batch replaces the list and the other batch appends to it.
                            // Only the second batch reapplies the chosen sort, records the time and
                            // restarts the countdown.
                            if (is_usha) {
                                list_data.Clear();
                            }
                            foreach (var o in list_temp) {
                                list_data.Add(o);
                            }
                            if (!is_usha) {
                                if (lastSortMemberPath != null)
                                    UpdateBySorting(lastSortMemberPath, lastSortDirection);
                                last_time = DateTime.Now.ToString("HH:mm:ss");
                                tb_state.Text = "请求结束，最后请求时间:" + DateTime.Now.ToString("HH:mm:ss") + "。 （距离下次刷新还剩30s）";
                                m_reqeuset_timer.Start();
                            }
                        }, System.Windows.Threading.DispatcherPriority.Send);
                    });
                } catch (Exception ) {
                    // A failure while building the batch still restarts the countdown, so
                    // automatic refreshes go on.
                    m_reqeuset_timer.Start();
                }
            };

            // Starts the first request as soon as the control is built. The countdown begins only
            // when its reply arrives.
            Refresh_Data();
         
        }
       
        /// <summary>
        /// Binds list_data to the grid and wires all grid and combo handlers. Several lambdas
        /// capture locals declared here, such as last_window and last_column, which keep their
        /// values across events for the life of the control.
        /// </summary>
        private void InitGrid() {

            data_grid.ItemsSource = this.list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            data_grid.AutoGeneratingColumn += (sender, e) => {
                string head_name = e.PropertyName;
                // PropertyDescriptor.ComponentType is searched by name to reach the reflected
                // property that carries the DisplayAttribute.
                var desiredProperty = (e.PropertyDescriptor as PropertyDescriptor)
                                                            .ComponentType.GetProperties()
                                                            .FirstOrDefault(x => x.Name == e.PropertyName);
                if (desiredProperty != null) {
                    var desiredAttribute = desiredProperty
                      .GetCustomAttributes(true)
                      .OfType<DisplayAttribute>()
                      .FirstOrDefault();
                    if (desiredAttribute != null) {
                        head_name = desiredAttribute.Name;
                    }
                }
                var columnheader = new System.Windows.Controls.Primitives.DataGridColumnHeader() { Content = head_name };
                columnheader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                if (Bratenor.Current.is_enable_blur == true) {
                    columnheader.SetBackgroundKey("Brush.NotificationCenterWin10");
                }

                // The default width is 77. Below, code is set to 68, shizhi to 69, total to 84 and
                // rise_percent to 65.
                var C = new DataGridTextColumn { Header = columnheader };
                var headerStyle = Theme.MakeCellStyleCopy();
                var C_style = new Style(typeof(TextBlock));
                C_style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
                

                var binding0 = new Binding(e.PropertyName);

                C.Binding = binding0;
                C.Width =new DataGridLength(77);
                var binding = new Binding(e.PropertyName);

                var color = new color_convert();
                
                // Text and link columns are centered with fixed colors. shizhi and both buy
                // columns always use the rise brush, and both sell columns always use the fall
                // brush. Every other column, including total and rise_percent, picks its color
                // from the sign of the value.
                if (e.PropertyName == "code" || e.PropertyName == "name") {
                    color.type_id = color_type.text;
                    if (e.PropertyName == "code") {
                        C.Width = new DataGridLength(68);
                    }
                    C_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));

                } else if (e.PropertyName == "link") {
                    color.type_id = color_type.blue;
                    C_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                } else if (e.PropertyName == "shizhi" || e.PropertyName == "zhudong_buy"||e.PropertyName== "beidong_buy") {
                    color.type_id = color_type.rise;
                    C_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                    if (e.PropertyName == "shizhi") {
                        C.Width = new DataGridLength(69);
                    }
                } else if (e.PropertyName == "zhudong_sell" || e.PropertyName == "beidong_sell") {
                    color.type_id = color_type.fall;
                    C_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                } 
                else {
                    color.type_id = color_type.rise_fall;
                    C_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                    switch (e.PropertyName) {
                        case "total":
                            C.Width = new DataGridLength(84);
                            break;
                        case "rise_percent":
                            C.Width = new DataGridLength(65);
                            break;
                    }
                }
                C.ElementStyle = (Style)C_style;
                binding.Converter = color;
                // The Foreground binding reads the cell's own property, so a rise_fall column
                // turns to the fall brush whenever the value text contains "-".
                headerStyle.Setters.Add(new Setter(Control.ForegroundProperty, binding));
                C.CellStyle = (Style)headerStyle;
                e.Column = C;
            };


            // Changing the threshold option discards the countdown and requests at once. The new
            // cb_money is read inside Refresh_Data.
            cb_sel.SelectionChanged += (sender, e) => {
                m_reqeuset_timer.Stop();
                timer_value = 30;
                tb_state.Text = "正在请求，请稍后。。。";
                Refresh_Data();
            };
            // Marking double-clicks handled keeps the grid from acting on them.
            data_grid.PreviewMouseDoubleClick += (sender, e) => {
                e.Handled = true;
            };
            // These two captured locals keep the last detail window and its content between
            // clicks. A visible window is reused instead of opening a second one.
            WeldalioWindow last_window = null;
            BigTradeDetail last_Detail = null;
            data_grid.PreviewMouseDown += (sender, e) => {
                // Only a click on a TextBlock whose text equals the link value "查看详情" opens
                // details. Any other click is left unhandled so selection and sorting work as
                // usual.
                if(e.OriginalSource is TextBlock && (e.OriginalSource as TextBlock).Text == "查看详情") {
                    try {
                        DependencyObject parent = e.OriginalSource as DependencyObject;
                        DataGridRow find_row = Helpers.get_nearest_parent_with_type<DataGridRow>(parent);
                        if (find_row != null) {
                            string codestr = (find_row.Item as TabHeaderClass).code;
                            table_class tab_data = null;
                            if (dic_tabclass.TryGetValue(codestr,out tab_data)==true) {
                                // Reuse requires both the window and its BigTradeDetail to be
                                // visible. Otherwise a new window is made and the locals are
                                // pointed at it.
                                if (last_window != null&&last_window.IsVisible==true&&last_Detail!=null&& last_Detail.IsVisible==true) {
                                    last_Detail.SetData(tab_data.list_Value);
                                    string str_title = (find_row.Item as TabHeaderClass).name + "(" + (find_row.Item as TabHeaderClass).code.ToString() + ") 大单详情";
                                    last_window.Title = str_title;
                                    last_window.SetTitleContent(str_title);
                                }
                                else {
                                    // The title is set in Loaded, where CaptionBar and
                                    // MaximizeButton are used; those members are touched only
                                    // after the window has loaded.
                                    var module_window = new WeldalioWindow(true, false);
                                    last_window = module_window;
                                    var testWindow1 = new BigTradeDetail();
                                    last_Detail = testWindow1;
                                    testWindow1.SetData(tab_data.list_Value);
                                    module_window.Content = testWindow1;
                                    module_window.ResizeMode = System.Windows.ResizeMode.NoResize;
                                    module_window.Width = 316;
                                    module_window.Height = 360;
                                    module_window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                                    module_window.Focus();
                                    module_window.Loaded += (sender1, e1) => {
                                        string str_title = (find_row.Item as TabHeaderClass).name + "(" + (find_row.Item as TabHeaderClass).code.ToString() + ") 大单详情";
                                        module_window.Title = str_title;
                                        module_window.SetTitleContent(str_title);
                                        module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                                        module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                                    };
                                    // Clearing Content on unload detaches the BigTradeDetail from
                                    // the closed window.
                                    module_window.Unloaded += (s1, e1) => {
                                        module_window.Content = null;
                                    };
                                    module_window.Show();
                                }
                               
                            }
                        }
                       
                    } catch (Exception ) {
                       
                    }
                    e.Handled =true ;
                }
                else {
                    e.Handled = false;
                }
                };

            DataGridColumn last_column = null;
            // Takes the arrow off the previous sorted column's header and clears that column's
            // direction if another column was clicked. It then adds an arrow to the clicked header
            // and sends numeric columns to CustomSorting.
            data_grid.Sorting += (sender, e) => {
                if (last_column != null) {
                    if (last_column.Header is System.Windows.Controls.Primitives.DataGridColumnHeader) {
                        string curCol = (last_column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Content.ToString();
                        curCol= curCol.Replace("↑", "");
                        curCol=curCol.Replace("↓", "");
                        (last_column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Content = curCol;
                    }
                    if (last_column != e.Column)
                        last_column.SortDirection = null;
                }
           
                last_column = e.Column;
                if (last_column.Header is System.Windows.Controls.Primitives.DataGridColumnHeader) {
                    var curCol = (last_column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Content;
                    string add_str = "↑";
                    // SortDirection still holds the value from before this click. An ascending
                    // column becomes descending and shows "↓", and any other state shows "↑".
                    if (last_column.SortDirection == ListSortDirection.Ascending) {
                        add_str = "↓";
                    }
                    (last_column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Content = curCol.ToString() + add_str;
                    // curCol is the header text captured before the arrow was added. Headers
                    // containing 代码, 名称 or 操作 are left to the grid's built-in sort, and every
                    // other column is sorted by CustomSorting.
                    string step = curCol.ToString();
                    if (!step.Contains("代码") && !step.Contains("名称") && !step.Contains("操作")) {
                        CustomSorting(e);
                    }
                }
                data_grid.SelectedIndex = -1;
            };
            // Hides the columns at indexes 10 to 16 once there are at least 17. TabHeaderClass
            // declares its seven int_ keys after its ten displayed properties, 17 in all. It also
            // applies a default view sort of int_total, descending.
            data_grid.Loaded += (s1, e1) => {
                if (Bratenor.Current.is_enable_blur == true) {
                    data_grid.Background = Brushes.Transparent;
                }
                if (data_grid.Columns.Count >= 17) {
                    data_grid.Columns[10].Visibility = Visibility.Collapsed;
                    data_grid.Columns[11].Visibility = Visibility.Collapsed;
                    data_grid.Columns[12].Visibility = Visibility.Collapsed;
                    data_grid.Columns[13].Visibility = Visibility.Collapsed;
                    data_grid.Columns[14].Visibility = Visibility.Collapsed;
                    data_grid.Columns[15].Visibility = Visibility.Collapsed;
                    data_grid.Columns[16].Visibility = Visibility.Collapsed;
                }
                var view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription("int_total", ListSortDirection.Descending));
            };
        }

        /// <summary>
        /// Toggles the direction when the same path is clicked again and starts with ascending for
        /// a new path. It then records the choice and reorders list_data itself.
        /// </summary>
        private void CustomSorting(DataGridSortingEventArgs e) {
            // Prevent the built-in sort from sorting
            e.Handled = true;

            if (e.Column.SortMemberPath == lastSortMemberPath) {
                if (lastSortDirection == ListSortDirection.Ascending) {
                    e.Column.SortDirection = ListSortDirection.Descending;
                } else {
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }
            } else {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }

            lastSortDirection = e.Column.SortDirection.Value;

            lastSortMemberPath = e.Column.SortMemberPath;

            // The view's SortDescriptions, including the default int_total sort set in Loaded, are
            // cleared. Otherwise they would override the order that UpdateBySorting writes into
            // list_data.
            CollectionViewSource.GetDefaultView(data_grid.ItemsSource).SortDescriptions.Clear();

            UpdateBySorting(lastSortMemberPath, lastSortDirection);
        }
        /// <summary>
        /// Sorts a copy of list_data on the int_ key that matches the column path and refills
        /// list_data in that order. Comparing integers puts "1200" above "300", where a string
        /// compare would not. OrderBy keeps equal keys in their current order.
        /// </summary>
        private void UpdateBySorting(string path, ListSortDirection direction) {
            List<TabHeaderClass> list_new = new List<TabHeaderClass>(this.list_data);
            List<TabHeaderClass> list_temp = null;
            if (direction == ListSortDirection.Ascending) {
                if (path.Equals("rise_percent")) {
                    list_temp = list_new.OrderBy((it) => it.int_rise_percent).ToList();
                }
                else if (path.Equals("shizhi")) {
                    list_temp = list_new.OrderBy((it) => it.int_shizhi).ToList();
                }
                else if (path.Equals("zhudong_buy")) {
                    list_temp = list_new.OrderBy((it) => it.int_zhudong_buy).ToList();
                }
                else if (path.Equals("zhudong_sell")) {
                    list_temp = list_new.OrderBy((it) => it.int_zhudong_sell).ToList();
                }
                else if (path.Equals("beidong_buy")) {
                    list_temp = list_new.OrderBy((it) => it.int_beidong_buy).ToList();
                }
                else if (path.Equals("beidong_sell")) {
                    list_temp = list_new.OrderBy((it) => it.int_beidong_sell).ToList();
                }
                else if (path.Equals("total")) {
                    list_temp = list_new.OrderBy((it) => it.int_total).ToList();
                }
            }
            else {
                if (path.Equals("rise_percent")) {
                    list_temp = list_new.OrderByDescending((it) => it.int_rise_percent).ToList();
                }
                else if (path.Equals("shizhi")) {
                    list_temp = list_new.OrderByDescending((it) => it.int_shizhi).ToList();
                }
                else if (path.Equals("zhudong_buy")) {
                    list_temp = list_new.OrderByDescending((it) => it.int_zhudong_buy).ToList();
                }
                else if (path.Equals("zhudong_sell")) {
                    list_temp = list_new.OrderByDescending((it) => it.int_zhudong_sell).ToList();
                }
                else if (path.Equals("beidong_buy")) {
                    list_temp = list_new.OrderByDescending((it) => it.int_beidong_buy).ToList();
                }
                else if (path.Equals("beidong_sell")) {
                    list_temp = list_new.OrderByDescending((it) => it.int_beidong_sell).ToList();
                }
                else if (path.Equals("total")) {
                    list_temp = list_new.OrderByDescending((it) => it.int_total).ToList();
                }
            }
            list_data.Clear();
            foreach (var item in list_temp) {
                list_data.Add(item);
            }
            CollectionViewSource.GetDefaultView(data_grid.ItemsSource).Refresh();
        }

        /// <summary>
        /// One grid row. The ten DisplayAttribute properties hold formatted display text, and the
        /// int_ properties hold numbers parsed from that text for sorting.
        /// </summary>
        public class TabHeaderClass {

            [Display(Name = "代码")] public string code { get; set; }
            [Display(Name = "名称")] public string name { get; set; }
            [Display(Name = "流通市值")] public string shizhi { get; set; }
            [Display(Name = "主动买入")] public string zhudong_buy { get; set; }
            [Display(Name = "被动买入")] public string beidong_buy { get; set; }
            [Display(Name = "主动卖出")] public string zhudong_sell { get; set; }
            [Display(Name = "被动卖出")] public string beidong_sell { get; set; }
            [Display(Name = "总买入净额")] public string total { get; set; }
            [Display(Name = "涨幅")] public string rise_percent { get; set; }
            [Display(Name = "操作")] public string link { get; set; }
           

            public int int_shizhi { get; set; }
            public int int_zhudong_buy { get; set; }
            public int int_beidong_buy { get; set; }
            public int int_zhudong_sell { get; set; }
            public int int_beidong_sell { get; set; }
            public int int_total { get; set; }
            public double int_rise_percent { get; set; }

            /// <summary>
            /// Each int_ key is its display string with every character except digits and '-'
            /// removed. "1235万" gives 1235, "-600万" gives -600, and "+2.50%" gives 250. A string
            /// that is empty after stripping, or too large for Int32, throws, and the key becomes
            /// 0.
            /// </summary>
            public TabHeaderClass(string co, string na,string shi,string zhub,string beib, string zhus,string beis, string to,string rise,string li) {
                code = co;name = na;shizhi = shi; zhudong_buy = zhub; beidong_buy = beib;zhudong_sell = zhus; beidong_sell = beis; total = to; rise_percent = rise; link = li;
                try {
                    int_shizhi = Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(shizhi, "[^0-9\\-]", ""));
                }catch(Exception ) {
                    this.int_shizhi = 0;
                }
                try {
                    int_zhudong_buy = Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(zhudong_buy, "[^0-9\\-]", ""));
                }
                catch (Exception ) {
                    this.int_zhudong_buy = 0;
                }
                try {
                    int_zhudong_sell = Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(zhudong_sell, "[^0-9\\-]", ""));
                }
                catch (Exception ) {
                    this.int_zhudong_sell = 0;
                }
                try {
                    int_beidong_sell = Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(beidong_sell, "[^0-9\\-]", ""));
                }
                catch (Exception ) {
                    this.int_beidong_sell = 0;
                }
                try {
                    int_beidong_buy= Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(beidong_buy, "[^0-9\\-]", ""));
                }
                catch (Exception ) {
                    this.int_beidong_buy = 0;
                }
                try {
                    int_total = Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(total, "[^0-9\\-]", ""));
                }
                catch (Exception ) {
                    this.int_total = 0;
                }
                try {
                    // The decimal point is also stripped, so rise percentages compare in
                    // hundredths: "-1.20%" gives -120 and "+0.05%" gives 5.
                    int_rise_percent = Convert.ToInt32(System.Text.RegularExpressions.Regex.Replace(rise_percent, "[^0-9\\-]", ""));
                } catch (Exception ) {
                    this.int_rise_percent = 0;
                }
            }
        }

      

        /// <summary>
        /// Holds the raw sums for one code and the detail rows behind them. The reply callback
        /// formats the sums into a row, and the click handler passes list_Value to
        /// BigTradeDetail.SetData.
        /// </summary>
        public class table_class {
            public double Zhudong_Buy;
            public double Zhudong_Sell;
            public double BeiDong_Buy;
            public double BeiDong_sell;
            public double total;
            public List<Weldalio.Sdk.big_trade_detail_class> list_Value;
           public table_class(double zb, double zs, double bb,double bs,double to, List<Weldalio.Sdk.big_trade_detail_class> Value) {
                this.Zhudong_Buy = zb;
                this.Zhudong_Sell = zs;
                this.BeiDong_Buy = bb;
                this.BeiDong_sell = bs;
                this.total = to;
                this.list_Value = Value;
            }
        }

        /// <summary>
        /// Picks a cell's foreground from its type_id. text, blue, rise and fall give fixed
        /// brushes. rise_fall gives the fall brush if the value string contains "-" and the rise
        /// brush otherwise.
        /// </summary>
        public class color_convert : IValueConverter {
            public object ConvertBack(object value, System.Type targetType,
            object parameter, CultureInfo culture) {
                // The binding only reads, so ConvertBack returns the value unchanged.
                return value;
            }
            public object Convert(object value, System.Type targetType,
             object parameter, CultureInfo culture) {
                if (this.type_id == color_type.text) {
                    return QuickBrushes.StaticText;
                }
                if (this.type_id == color_type.blue) {
                    return Brushes.LightBlue;
                }
                if (this.type_id == color_type.rise) {
                    return QuickBrushes.DataRise;
                }
                if (this.type_id == color_type.fall) {
                    return QuickBrushes.DataFall;
                }
                // Only rise_fall reaches this check, and it expects a string. "+2.50%" and "0.00%"
                // get the rise brush, and "-600" gets the fall brush.
                if ((value as string).IndexOf("-") >= 0) {
                    return QuickBrushes.DataFall;
                }
                else {
                    return QuickBrushes.DataRise;
                }
            }
            public color_type type_id = color_type.text;
        }
        /// <summary>
        /// Only records the market choice. It takes effect on the next reply batch, when the
        /// handler checks sel_index.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            this.sel_index = cb_market.SelectedIndex;
        }

        /// <summary>
        /// A manual refresh resets the countdown and requests at once, as a threshold change does.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            m_reqeuset_timer.Stop();
            timer_value = 30;
            tb_state.Text = "正在请求，请稍后。。。";
            Refresh_Data();
        }
        /// <summary>
        /// Clears the previous per-code data and reloads list_self before requesting, so the reply
        /// handler works only on this round. Index 0 maps to 100, 1 to 500, 2 to 1000 and anything
        /// else to 2000.
        /// </summary>
        public void Refresh_Data() {
            dic_tabclass.Clear();
            list_self = Weldalio.Sdk.DataService.Current.Provider.selfstock.query();
            if (cb_sel.SelectedIndex==0) {
                cb_money = 100;
            }else if (cb_sel.SelectedIndex == 1) {
                cb_money = 500;
            }
            else if (cb_sel.SelectedIndex == 2) {
                cb_money = 1000;
            }else {
                cb_money = 2000;
            }
            // The request runs only when RafatorCenter is enabled. The countdown is restarted only
            // from the reply handler.
            if (Weldalio.New.RafatorCenter.IsEnable()) {
                Weldalio.New.RafatorCenter.Current.requset_market_supercash(this.market_cash_reply, 1000000);
            }
        }
    }
}
