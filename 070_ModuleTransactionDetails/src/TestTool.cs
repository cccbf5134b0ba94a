/*
 * Downloads two daily trade-record text files, Shenzhen and then Shanghai, on a worker thread. It
 * keeps the trades at or above a money threshold whose direction is enabled by the four check
 * boxes, and shows them two ways: per-stock text in the left box and a time-ordered grid on the
 * right. Downloads start from a button, from the 15-second timer or from `do_on_timer`. All of
 * them go through `download`, which calls `download_url` once per market and then issues one quote
 * request per code to fetch its name. `is_downloading` stops two downloads from overlapping.
 * `list_Sec` fills as quote replies arrive and feeds the add-to-block and share buttons. The date
 * picker and number box set `str_date` and `limit_money`, which every later download reads.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Context.Misc;
using ReplyData = Weldalio.Sdk.ReplyData;
using SearchLikeSecurityReplyData = Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData;

namespace Module.TransactionDetails
{
    /// <summary>
    /// WPF user control that owns all the UI, the polling timer and the state shared between the UI
    /// thread, the download thread and the quote-reply callbacks.
    /// </summary>
    public class TestTool : UserControl
    {
        TextBlock tb = new TextBlock();
        TextBox tb_box = new TextBox() { MinWidth = 450 };
        DatePicker picker = new DatePicker();
        TextBox number_box = new TextBox();
        /// <summary>
        /// Threshold in units of ten thousand, compared against the raw amount times 10000. The
        /// constructor sets `number_box.Text` to "3000", which overwrites this value, so the first
        /// threshold in use is 3000 × 10000 = 30,000,000.
        /// </summary>
        double limit_money = 2000;
        /// <summary>
        /// Date in yyyyMMdd form, used to build the file names. The constructor selects today's
        /// date, so this is filled before any download can start.
        /// </summary>
        string str_date = "";
        /// <summary>
        /// True while timed mode is on. `download` reads it at the end to decide whether to restart
        /// the timer.
        /// </summary>
        bool is_on_timer = false;
        /// <summary>
        /// Set true on the UI thread before a worker starts and set false by the worker when it
        /// ends. `volatile` makes the UI thread see that change, and every start path checks it to
        /// refuse a second download.
        /// </summary>
        volatile bool is_downloading = false;
        /// <summary>
        /// Securities that had at least one kept trade in the last download. Quote callbacks add to
        /// it and each new download clears it. It is the input for the block button and the share
        /// XML.
        /// </summary>
        List<Security> list_Sec = new List<Security>();
        /// <summary>
        /// Name per security from the quote reply, read when building the share XML.
        /// </summary>
        Dictionary<Security, string> dic_sec_to_name = new Dictionary<Security, string>();
        CheckBox check_zm = new CheckBox() { Content = "主买", IsChecked = true };
        CheckBox check_zm1 = new CheckBox() { Content = "主卖", IsChecked = true };
        CheckBox check_bm = new CheckBox() { Content = "被买", IsChecked = true };
        CheckBox check_bm1 = new CheckBox() { Content = "被卖", IsChecked = true };
        /// <summary>
        /// Copies of the four check boxes' states, kept as plain bools so the worker thread can
        /// read them without touching the controls.
        /// </summary>
        bool zm = true;
        bool zm1 = true;
        bool bm = true;
        bool bm1 = true;
        Button btn_timer = new Button() { Content = "定时下载" };
        DataGrid data_grid = new DataGrid() { IsReadOnly = true, CanUserSortColumns = true, MinWidth = 600 };
        /// <summary>
        /// Bound as the grid's ItemsSource, so it is changed only through the dispatcher.
        /// </summary>
        ObservableCollection<BigTradeTableClass> list_grid_data = new ObservableCollection<BigTradeTableClass>();
        /// <summary>
        /// Code-to-name cache, locked because quote callbacks write it while the worker thread
        /// reads it. On a miss `TryGetValue` yields null, so a code seen for the first time gets no
        /// name in the grid until a later download.
        /// </summary>
        Dictionary<string, string> dic_code_to_name = new Dictionary<string, string>();
        DispatcherTimer m_tip_timer = new DispatcherTimer();
        /// <summary>
        /// Quote fields requested per security: only the security name.
        /// </summary>
        List<Field> ReqFileds = new List<Field>() { QuoteField.security_name };
        /// <summary>
        /// Grid rows ordered by trade time. Shenzhen trades collect here and the Shanghai pass adds
        /// to them, so the grid gets both markets in one time order.
        /// </summary>
        SortedDictionary<DateTime, BigTradeTableClass> dic_time_to_value = new SortedDictionary<DateTime, BigTradeTableClass>();
        /// <summary>
        /// Counter added as ticks to each grid key, so trades with the same timestamp get distinct
        /// keys and keep their file order. Adding a duplicate key to a SortedDictionary would
        /// throw.
        /// </summary>
        long ticks = 0;
        /// <summary>
        /// Used both as the root element name of the share XML and as the function name passed to
        /// the upload.
        /// </summary>
        string Function = "BlockShare";

        /// <summary>
        /// One grid row. All values are preformatted strings, so sorting by a column in the grid
        /// sorts the text.
        /// </summary>
        public class BigTradeTableClass
        {
            [Display(Name = "时间")]
            public string time { get; set; }

            [Display(Name = "股票代码")]
            public string ave { get; set; }

            [Display(Name = "股票名称")]
            public string name { get; set; }
            [Display(Name = "方向")]
            public string fang_xiang { get; set; }
            [Display(Name = "金额")]
            public string money { get; set; }
            /// <summary>
            /// The parameter order (time, direction, money, code, name) differs from the property
            /// order, so check it against the call sites when adding columns.
            /// </summary>
            public BigTradeTableClass(string ti, string fx, string mo, string av, string nam)
            {
                time = ti; fang_xiang = fx; money = mo; ave = av; name = nam;
            }
        }
        /// <summary>
        /// Builds the layout: a status line on top, a bottom button bar, then the text box and grid
        /// side by side.
        /// </summary>
        public TestTool()
        {
            DockPanel dp = new DockPanel();
            Content = dp;
            dp.Children.Add(tb);
            DockPanel dp1 = new DockPanel();
            dp.Children.Add(dp1);
            DockPanel.SetDock(dp1, Dock.Bottom);
            Button btn1 = new Button() { Content = "全市场分析" };
            btn1.Click += delegate (object sender, RoutedEventArgs e)
            {
            };
            dp1.Children.Add(btn1);
            Button btn4 = new Button() { Content = "下载一次" };
            btn4.Click += Btn4_Click;
            dp1.Children.Add(btn4);
            btn_timer.Click += Btn_timer_Click;
            dp1.Children.Add(btn_timer);
            Button btn3 = new Button() { Content = "一键添加到板块" };
            btn3.Click += Btn3_Click;
            dp1.Children.Add(btn3);
            Button btn5 = new Button() { Content = "花口令分享" };
            btn5.Click += Btn5_Click;
            Button btn8 = new Button() { Content = "下载代码" };
            btn8.Click += Btn8_Click;
            // The handler is attached before the date is set, so setting today's date fires it and
            // fills `str_date`.
            picker.SelectedDateChanged += Picker_SelectedDateChanged;
            picker.SelectedDate = DateTime.Today;
            dp1.Children.Add(picker);
            dp1.Children.Add(number_box);
            // As with the picker, the handler is attached first, so setting "3000" on the next
            // line runs it and sets `limit_money`.
            number_box.TextChanged += Number_box_TextChanged;
            number_box.Text = "3000";
            // Keeps the last control in the bottom bar from stretching over the remaining width.
            dp1.LastChildFill = false;
            StackPanel stackpanel = new StackPanel() { Orientation = Orientation.Horizontal };
            stackpanel.Children.Add(tb_box);
            stackpanel.Children.Add(data_grid);
            data_grid.Width = 350;
            DockPanel.SetDock(tb_box, Dock.Left);
            DockPanel.SetDock(data_grid, Dock.Right);
            dp.Children.Add(stackpanel);
            data_grid.MouseDoubleClick += Data_grid_MouseDoubleClick;
            dp1.Children.Add(check_zm);
            dp1.Children.Add(check_zm1);
            dp1.Children.Add(check_bm);
            dp1.Children.Add(check_bm1);
            tb_box.AcceptsReturn = true;
            tb_box.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            DockPanel.SetDock(tb_box, Dock.Top);
            DockPanel.SetDock(tb, Dock.Top);
            // Leaving the visual tree stops only the timer; a download already running still
            // finishes.
            Unloaded += TestBigTrade_Unloaded;
            m_tip_timer.Tick += M_tip_timer_Tick;
            // Each check box writes its mirror bool. The next parse reads the new value, so a
            // change affects only downloads that start after it.
            check_zm.Checked += delegate (object sender, RoutedEventArgs e)
            {
                zm = true;
            };
            check_zm.Unchecked += delegate (object sender, RoutedEventArgs e)
            {
                zm = false;
            };
            check_zm1.Checked += delegate (object sender, RoutedEventArgs e)
            {
                zm1 = true;
            };
            check_zm1.Unchecked += delegate (object sender, RoutedEventArgs e)
            {
                zm1 = false;
            };
            check_bm.Checked += delegate (object sender, RoutedEventArgs e)
            {
                bm = true;
            };
            check_bm.Unchecked += delegate (object sender, RoutedEventArgs e)
            {
                bm = false;
            };
            check_bm1.Checked += delegate (object sender, RoutedEventArgs e)
            {
                bm1 = true;
            };
            check_bm1.Unchecked += delegate (object sender, RoutedEventArgs e)
            {
                bm1 = false;
            };
            data_grid.ItemsSource = list_grid_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;
            // Sets fixed widths on the first four generated columns; any later column keeps its
            // automatic width.
            data_grid.AutoGeneratedColumns += delegate (object sender, EventArgs e)
            {
                data_grid.Columns[0].Width = 60;
                data_grid.Columns[1].Width = 72;
                data_grid.Columns[2].Width = 82;
                data_grid.Columns[3].Width = 97;
            };
            // Rows are virtualized and reused, so the foreground is set on every load in both
            // branches. Setting it only for sell rows would leave reused rows with a stale color.
            data_grid.LoadingRow += delegate (object sender, DataGridRowEventArgs e)
            {
                DataGridRow row = e.Row;
                BigTradeTableClass item = row.DataContext as BigTradeTableClass;
                if (item == null)
                    return;
                // Rows whose direction text contains either sell label get the fall brush; every
                // other row gets the rise brush.
                if (item.fang_xiang.IndexOf("主动卖出") >= 0 || item.fang_xiang.IndexOf("被动卖出") >= 0)
                {
                    row.Foreground = QuickBrushes.DataFall;
                }
                else
                {
                    row.Foreground = QuickBrushes.DataRise;
                }
                // When this flag is set, the row background is made transparent.
                if (Bratenor.Current.is_enable_blur)
                {
                    row.Background = System.Windows.Media.Brushes.Transparent;
                }
            };
        }

        /// <summary>
        /// Toggles timed mode. Turning it off stops the timer without stopping a running download.
        /// Turning it on also starts a download at once.
        /// </summary>
        private void do_on_timer()
        {
            if (is_on_timer)
            {
                is_on_timer = false;
                m_tip_timer.Stop();
                btn_timer.Content = "定时：关";
            }
            else
            {
                btn_timer.Content = "定时：开";
                is_on_timer = true;
                // Polling interval is 15 seconds. The timer is stopped by each tick that starts a
                // download and restarted only when `download` finishes. So the 15 seconds count
                // from the end of one download, and downloads never overlap through the timer. A
                // download already running restarts the timer when it finishes.
                m_tip_timer.Interval = new TimeSpan(0, 0, 0, 15);
                // A running download checks `is_on_timer` when it ends and restarts the timer, so
                // returning here still enters timed mode.
                if (is_downloading)
                {
                    return;
                }
                // Clears the previous results before the new download repopulates them.
                ticks = 0;
                list_Sec.Clear();
                m_tip_timer.Stop();
                m_tip_timer.Start();
                tb_box.Clear();
                list_grid_data.Clear();
                Thread thr = new Thread(download);
                // The flag is set before the thread starts, so a timer tick or click that arrives
                // in between is already refused.
                is_downloading = true;
                thr.Start();
            }
        }
        /// <summary>
        /// Runs a single download. It stops the timer first, but if timed mode is still on, the
        /// download restarts the timer when it ends.
        /// </summary>
        private void do_on_timer_once()
        {
            if (is_downloading)
            {
                return;
            }
            ticks = 0;
            list_Sec.Clear();
            m_tip_timer.Stop();
            tb_box.Clear();
            list_grid_data.Clear();
            Thread thr = new Thread(download);
            is_downloading = true;
            thr.Start();
        }

        /// <summary>
        /// Worker-thread body. Shenzhen is downloaded first because `download_url` with `is_first`
        /// true clears `dic_time_to_value`; the Shanghai pass then adds to it and fills the grid.
        /// </summary>
        private void download()
        {
            try
            {
                // Restarts the key counter for this run's grid rows.
                ticks = 0;
                this.Dispatcher.Invoke(() =>
                {
                    tb.Text = "下载深圳";
                });
                string url = "http://203.0.113.10:1080/select/sourceFile/sz_" + str_date + ".txt";
                download_url(url, true);
                this.Dispatcher.Invoke(() =>
                {
                    tb.Text = "下载上证";
                });
                url = "http://203.0.113.10:1080/select/sourceFile/sh_" + str_date + ".txt";
                download_url(url, false);
            }
            catch (Exception)
            {
                this.Dispatcher.Invoke(() =>
                {
                    tb.Text = "更新失败";
                }, DispatcherPriority.Send);
            }
            // Reached on success and on failure, so a failed download does not block later ones.
            is_downloading = false;
            // Restarting here makes the next tick come 15 seconds after this download ends.
            if (is_on_timer)
            {
                m_tip_timer.Stop();
                m_tip_timer.Start();
            }
        }

        /// <summary>
        /// Downloads one file, parses it into per-code trade lists and grid rows, then requests
        /// each code's name and writes the per-code text. With `is_first` false it also pushes all
        /// collected grid rows to the UI.
        /// </summary>
        private void download_url(string url, bool is_first)
        {
            DateTime n1 = DateTime.Now;
            WebClient wc = new WebClient();
            byte[] data = wc.DownloadData(url);
            string out_put = "下载完成，用时:" + (DateTime.Now - n1).TotalSeconds + "秒";
            // Decodes the bytes with the system default encoding.
            string str = System.Text.Encoding.Default.GetString(data);
            if (is_first)
            {
                out_put = "深圳" + out_put;
                // Starts a fresh set of grid rows for this run; the Shanghai pass keeps these and
                // adds its own.
                dic_time_to_value.Clear();
                this.Dispatcher.Invoke(() =>
                {
                    tb_box.Clear();
                    tb.Text = out_put;
                }, DispatcherPriority.Send);

            }
            else
            {
                out_put = "上证" + out_put;
                this.Dispatcher.Invoke(() =>
                {
                    tb.Text = out_put;
                }, DispatcherPriority.Send);
            }
            Dictionary<string, List<KeyValuePair<string, double>>> dic_for_zs = new Dictionary<string, List<KeyValuePair<string, double>>>();
            try
            {
                // An empty file returns here, which also skips the quote requests, the grid fill
                // and the final status text. For the Shanghai file this leaves the grid empty.
                if (string.IsNullOrEmpty(str))
                {
                    return;
                }
                // Splits the text into lines. A trailing carriage return stays on the last field,
                // which is not used. Blank and short lines fail the six-field check and are
                // skipped.
                str = str.Replace("\n", "@");
                string[] line = str.Split('@');
                if (is_first)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        tb.Text = "解析深圳";
                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        tb.Text = "解析上证";
                    });
                }
                foreach (string item in line)
                {
                    string[] arr = item.Split(',');
                    if (arr.Length >= 6)
                    {
                        string time = arr[0];
                        string code = arr[1]; //代码
                        string trade_kind = arr[2]; //交易方向.    1为主买, 2为被买, -1为主卖, -2为被卖
                        string money = arr[4];
                        string price = arr[5]; //价格
                        // `IndexOf(x) != 0` means the code does not start with x, so codes
                        // starting with "1", "5", "01", "9" or "20" are skipped. For example
                        // "600000" passes and "510050" is skipped.
                        if (code.IndexOf("1") != 0 && code.IndexOf("5") != 0 && code.IndexOf("01") != 0 && code.IndexOf("9") != 0 && code.IndexOf("20") != 0)
                        {
                            // A line whose time or amount does not convert is skipped, and
                            // parsing goes on with the next line.
                            long time_num;
                            double jin_e;
                            if (!long.TryParse(time, out time_num) || !double.TryParse(money, out jin_e))
                            {
                                continue;
                            }
                            // Converts the numeric time field to a DateTime; the grid shows it as
                            // HH:mm.
                            DateTime time_date = converter.to_datetime(time_num, -28800);
                            // With `limit_money` 3000 the cut-off is 30,000,000. A trade of
                            // 35,000,000 is kept, and one of 29,999,999 is dropped.
                            if (jin_e >= limit_money * 10000)
                            {
                                List<KeyValuePair<string, double>> lis_time_to_value = null;
                                // First kept trade for a code starts its list; later trades add to
                                // the same list.
                                if (!dic_for_zs.TryGetValue(code, out lis_time_to_value))
                                {
                                    lis_time_to_value = new List<KeyValuePair<string, double>>();
                                }

                                string code_name = "";
                                // A quote reply from an earlier pass may be writing this
                                // dictionary at the same time.
                                lock (dic_code_to_name)
                                {
                                    dic_code_to_name.TryGetValue(code, out code_name);
                                }
                                // Each direction is kept only while its check box was checked at
                                // parse time. Any other direction value adds nothing.
                                if (trade_kind == "1" && zm)
                                {
                                    KeyValuePair<string, double> kv = new KeyValuePair<string, double>(time_date.ToString("MM月dd日HH:mm") + "  主动买入", jin_e);
                                    lis_time_to_value.Add(kv);
                                    // The grid key is the trade time plus `ticks` ticks. The
                                    // amount is shown in units of ten thousand with no decimals:
                                    // 35,000,000 becomes "3500万元".
                                    dic_time_to_value.Add(time_date.AddTicks(ticks), new BigTradeTableClass(time_date.ToString("HH:mm"), "主动买入", (jin_e / 10000.0).ToString("F0") + "万元", code, code_name));
                                    ticks++;
                                }
                                else if (trade_kind == "2" && bm)
                                {
                                    KeyValuePair<string, double> kv = new KeyValuePair<string, double>(time_date.ToString("MM月dd日HH:mm") + "  被动买入", jin_e);
                                    lis_time_to_value.Add(kv);
                                    dic_time_to_value.Add(time_date.AddTicks(ticks), new BigTradeTableClass(time_date.ToString("HH:mm"), "被动买入", (jin_e / 10000.0).ToString("F0") + "万元", code, code_name));
                                    ticks++;
                                }
                                else if (trade_kind == "-1" && zm1)
                                {
                                    KeyValuePair<string, double> kv = new KeyValuePair<string, double>(time_date.ToString("MM月dd日HH:mm") + "  主动卖出", jin_e);
                                    lis_time_to_value.Add(kv);
                                    dic_time_to_value.Add(time_date.AddTicks(ticks), new BigTradeTableClass(time_date.ToString("HH:mm"), "主动卖出", (jin_e / 10000.0).ToString("F0") + "万元", code, code_name));
                                    ticks++;
                                }
                                else if (trade_kind == "-2" && bm1)
                                {
                                    KeyValuePair<string, double> kv = new KeyValuePair<string, double>(time_date.ToString("MM月dd日HH:mm") + "  被动卖出", jin_e);
                                    lis_time_to_value.Add(kv);
                                    dic_time_to_value.Add(time_date.AddTicks(ticks), new BigTradeTableClass(time_date.ToString("HH:mm"), "被动卖出", (jin_e / 10000.0).ToString("F0") + "万元", code, code_name));
                                    ticks++;
                                }

                                // This runs even when no branch matched, so a code can hold an
                                // empty list. It still gets a quote request but yields no text and
                                // no `list_Sec` entry.
                                dic_for_zs[code] = lis_time_to_value;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            // One quote request per kept code. The replies arrive later through the callback, so
            // `list_Sec` and the text box keep filling after this method returns.
            foreach (KeyValuePair<string, List<KeyValuePair<string, double>>> item in dic_for_zs)
            {
                string startcode = item.Key;
                string weldalio_market = "USHA";
                // Codes starting with "60" map to USHA, "00" or "30" to USZA; any other code keeps
                // the USHA default.
                if (startcode[0] == '6' && startcode[1] == '0')
                {
                    weldalio_market = "USHA";
                }
                else if ((startcode[0] == '0' && startcode[1] == '0') || (startcode[0] == '3' && startcode[1] == '0'))
                {
                    weldalio_market = "USZA";
                }
                Security security = new Security(weldalio_market, startcode);

                List<KeyValuePair<string, double>> data_list = item.Value;
                RealtimeRequestArgs args = new RealtimeRequestArgs(security, ReqFileds);
                // Callback for the name request. Text reaches the UI through `BeginInvoke`, so its
                // order in the box follows the order of the replies.
                DataService.Current.Provider.SendRequest(args).RequestReplied(delegate (Requestor sender, ReplyData e)
                {
                    RealtimeReplyData reply = e as RealtimeReplyData;
                    // A reply without data, or without this security, adds nothing.
                    if (reply.data.Count <= 0)
                    {
                        return;
                    }
                    if (reply.data.ContainsKey(security))
                    {
                        Dictionary<Field, FieldValue> values = reply.data[security];
                        string code_name = "";
                        if (values.ContainsKey(QuoteField.security_name))
                        {
                            values[QuoteField.security_name].TryValueAsString(out code_name);
                        }
                        // The header line, the `list_Sec` entry and the name caches are written
                        // only once per code, at its first trade.
                        bool is_first1 = true;
                        string show_text = "";
                        foreach (var show_item in data_list)
                        {
                            if (is_first1)
                            {
                                show_text = code_name + " " + security.ToString() + "\r\n";
                                list_Sec.Add(security);
                                dic_sec_to_name[security] = code_name;
                                lock (dic_code_to_name)
                                {
                                    dic_code_to_name[startcode] = code_name;
                                }
                                is_first1 = false;
                            }
                            // Each trade line repeats its label and adds a buy or sell word, based
                            // on whether the label contains the sell text. The amount is given in
                            // ten-thousands.
                            show_text = show_text + "    " + show_item.Key + (show_item.Key.IndexOf("卖出") >= 0 ? "  卖出" : "  买入") + (show_item.Value / 10000.0).ToString("F0") + "万元" + "\r\n";
                        }
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            tb_box.AppendText(show_text);
                            tb_box.ScrollToEnd();
                        }));
                    }
                });

            }
            // Only after the Shanghai pass are the rows pushed, so the grid shows both markets in
            // one time order.
            if (!is_first)
            {
                foreach (var item in dic_time_to_value)
                {
                    // Copies the row into a loop-local variable so each queued action adds its own
                    // row.
                    var show_text = item.Value;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                     {
                         list_grid_data.Add(show_text);
                         // Scrolls to the newest row after each add, so the grid ends on the last
                         // trade.
                         data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);

                     }));
                }
            }
            // `Send` priority runs this ahead of the row additions still queued.
            this.Dispatcher.Invoke(() =>
            {
                tb.Text = "最后更新时间" + DateTime.Now.ToString("HH:mm:ss");
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Reads a chosen local file and adds up, per code, the buy and sell amounts of trades at
        /// 09:25. Codes whose net is above 1,000,000 are listed.
        /// </summary>
        private void anylsis_jingjia()
        {
            var dig = new Microsoft.Win32.OpenFileDialog()
            {
                Title = "加载涨停文件",
                DefaultExt = "txt",
                Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
                RestoreDirectory = true,
            };
            Dictionary<string, double> dic_for_zs = new Dictionary<string, double>();
            tb_box.Clear();
            // `ShowDialog` returns a nullable bool; cancelling gives false and nothing is read.
            if ((bool)dig.ShowDialog())
            {
                using (FileStream fs = new FileStream(dig.FileName, FileMode.Open))
                {

                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        string line = "";
                        while ((line = sr.ReadLine()) != null)
                        {
                            string[] arr = line.Split(',');
                            if (arr.Length >= 6)
                            {
                                string time = arr[0];
                                string code = arr[1]; //代码
                                string trade_kind = arr[2]; //交易方向.    1为主买, 2为被买, -1为主卖, -2为被卖
                                string money = arr[4];
                                string price = arr[5]; //价格
                                // Uses a shorter prefix filter than the download path: codes
                                // starting with "9" or "20" are not excluded here.
                                if (code.IndexOf("1") != 0 && code.IndexOf("5") != 0 && code.IndexOf("01") != 0)
                                {
                                    // `Convert` throws on a malformed field, which ends the whole
                                    // read.
                                    DateTime time_date = converter.to_datetime(Convert.ToInt64(time), -28800);
                                    if (time_date.Hour == 9 && time_date.Minute == 25)
                                    {
                                        double jin_e = Convert.ToDouble(money);
                                        // Only trades of at least 300,000 count. Direction "1"
                                        // adds and "-1" subtracts; other directions are ignored.
                                        if (jin_e >= 300000)
                                        {
                                            double temp = 0;
                                            dic_for_zs.TryGetValue(code, out temp);
                                            if (trade_kind == "1")
                                            {
                                                dic_for_zs[code] = temp + jin_e;
                                            }
                                            else if (trade_kind == "-1")
                                            {
                                                dic_for_zs[code] = temp - jin_e;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // For example, buys of 800,000 and 500,000 and a sell of 400,000 net
                        // 900,000, which is not listed. A net of 1,200,000 prints as "120万元".
                        foreach (var item in dic_for_zs)
                        {
                            if (item.Value > 1000000)
                            {
                                tb_box.AppendText(item.Key + "  买入" + (item.Value / 10000.0).ToString("F0") + "万元 " + "\r\n");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans every file in a chosen folder and writes each active-buy trade of at least
        /// 20,000,000 to over_2000.txt in the application directory.
        /// </summary>
        private void find_big_trade_over_2000()
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "选择文件夹";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)//选择文件夹
            {
                // `FileMode.Create` replaces any earlier output file.
                using (FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "//" + "over_2000.txt", FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        foreach (string file_name in Directory.GetFiles(dlg.SelectedPath))
                        {
                            using (FileStream fs1 = new FileStream(file_name, FileMode.Open))
                            {
                                using (StreamReader sr = new StreamReader(fs1, Encoding.Default))
                                {
                                    string line = "";
                                    while ((line = sr.ReadLine()) != null)
                                    {
                                        string[] arr = line.Split(',');
                                        if (arr.Length >= 6)
                                        {
                                            string time = arr[0];
                                            string code = arr[1]; //代码
                                            string trade_kind = arr[2]; //交易方向.    1为主买, 2为被买, -1为主卖, -2为被卖
                                            string money = arr[4];
                                            string price = arr[5]; //价格
                                            if (code.IndexOf("1") != 0 && code.IndexOf("5") != 0 && code.IndexOf("9") != 0 && code.IndexOf("01") != 0)
                                            {
                                                DateTime time_date = converter.to_datetime(Convert.ToInt64(time), -28800);
                                                double jin_e = Convert.ToDouble(money);
                                                // 20,000,000 is written as "2000万元" and prefixed
                                                // with the time in MMddHHmm form.
                                                if (jin_e >= 20000000)
                                                {
                                                    if (trade_kind == "1")
                                                    {
                                                        sw.WriteLine(time_date.ToString("MMddHHmm") + "  " + code + "  买入" + (jin_e / 10000.0).ToString("F0") + "万元");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }

                        }
                    }

                }
            }
        }

        /// <summary>
        /// Downloads `url` into a `.temp` file in a `temp` folder next to `path`, then moves it to
        /// `path`. Returns false on any exception.
        /// </summary>
        public bool HttpDownload(string url, string path)
        {
            string tempPath = Path.GetDirectoryName(path) + @"\temp";
            Directory.CreateDirectory(tempPath);  //创建临时文件目录
            string tempFile = tempPath + @"\" + System.IO.Path.GetFileName(path) + ".temp"; //临时文件
            // An existing temp file is deleted first, so the append mode below always starts from
            // an empty file.
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);    //存在则删除
            }
            try
            {
                using (FileStream fs = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    WebRequest wreq = WebRequest.Create(url);
                    using (HttpWebResponse wresp = (HttpWebResponse)wreq.GetResponse())
                    {
                        Stream s = wresp.GetResponseStream();
                        // Copies the response in 1024-byte chunks until `Read` returns 0.
                        byte[] bytes = new byte[1024];
                        int size = s.Read(bytes, 0, (int)bytes.Length);
                        while (size > 0)
                        {
                            fs.Write(bytes, 0, size);
                            size = s.Read(bytes, 0, (int)bytes.Length);
                        }
                        fs.Close();
                        s.Close();
                    }
                }
                // `File.Move` throws if a file already exists at `path`, and the method then
                // returns false with the temp file left behind.
                File.Move(tempFile, path);  //将文件移到指定目录
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the share XML from the selected date, `limit_money` and `list_Sec`, with one item
        /// per security.
        /// </summary>
        private string CreateHuaCodeSharedContent()
        {

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlElement rootElement = xmlDocument.CreateElement(Function);
            xmlDocument.AppendChild(rootElement);

            // `SelectedDate.Value` throws if the picker has no date.
            string title_str = picker.SelectedDate.Value.ToString("MM月dd日") + limit_money.ToString() + "万大单分享";

            rootElement.SetAttribute("version", "0");
            rootElement.SetAttribute("message", title_str);
            rootElement.SetAttribute("time", picker.SelectedDate.Value.ToString("MM月dd日"));

            XmlElement data = xmlDocument.CreateElement("data");
            // Uses `list_Sec` as it stands, so a share made before the quote replies finish has
            // fewer items.
            foreach (Security item in list_Sec)
            {

                XmlElement el = xmlDocument.CreateElement("item");
                el.SetAttribute("weldalio_market", item.Market.ToString());
                el.SetAttribute("code", item.Code.ToString());
                string pinyin = "";
                // A security with no cached name gets a null value here.
                dic_sec_to_name.TryGetValue(item, out pinyin);
                el.SetAttribute("name", pinyin);
                el.SetAttribute("price", "");
                el.SetAttribute("security_info", "");

                data.AppendChild(el);
            }
            rootElement.AppendChild(data);
            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// Downloads both files and writes one line per code: net amount, buy count and sell count.
        /// </summary>
        private void anylsis_all_code()
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    tb.Text = "下载深圳";
                });
                string url = "http://203.0.113.10:1080/select/sourceFile/sz_" + str_date + ".txt";
                // The header is queued at normal priority, while the Shenzhen pass clears the box
                // with a `Send`-priority invoke, so the header line may be cleared.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    tb_box.AppendText("股票名称" + "\t" + "净流入" + "\t" + "买入笔数" + "\t" + "卖出笔数" + "\r\n");
                    tb_box.ScrollToEnd();
                }));
                download_url_for_all_code(url, true);
                this.Dispatcher.Invoke(() =>
                {
                    tb.Text = "下载上证";
                });
                url = "http://203.0.113.10:1080/select/sourceFile/sh_" + str_date + ".txt";
                download_url_for_all_code(url, false);
            }
            catch (Exception)
            {
                this.Dispatcher.Invoke(() =>
                {
                    tb.Text = "更新失败";
                }, DispatcherPriority.Send);
            }
        }
        /// <summary>
        /// Same download and filter as `download_url`, but each code's trades are reduced to one
        /// summary line and no grid rows or name requests are made.
        /// </summary>
        private void download_url_for_all_code(string url, bool is_first)
        {
            DateTime n1 = DateTime.Now;
            WebClient wc = new WebClient();
            byte[] data = wc.DownloadData(url);
            string out_put = "下载完成，用时:" + (DateTime.Now - n1).TotalSeconds + "秒";
            string str = System.Text.Encoding.Default.GetString(data);
            if (is_first)
            {
                out_put = "深圳" + out_put;
                this.Dispatcher.Invoke(() =>
                {
                    tb_box.Clear();
                    tb.Text = out_put;
                }, DispatcherPriority.Send);

            }
            else
            {
                out_put = "上证" + out_put;
                this.Dispatcher.Invoke(() =>
                {
                    tb.Text = out_put;
                }, DispatcherPriority.Send);
            }
            Dictionary<string, List<KeyValuePair<string, double>>> dic_for_zs = new Dictionary<string, List<KeyValuePair<string, double>>>();
            try
            {
                if (string.IsNullOrEmpty(str))
                {
                    return;
                }
                str = str.Replace("\n", "@");
                string[] line = str.Split('@');
                if (is_first)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        tb.Text = "解析深圳";
                    });
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        tb.Text = "解析上证";
                    });
                }
                foreach (string item in line)
                {
                    string[] arr = item.Split(',');
                    if (arr.Length >= 6)
                    {
                        string time = arr[0];
                        string code = arr[1]; //代码
                        string trade_kind = arr[2]; //交易方向.    1为主买, 2为被买, -1为主卖, -2为被卖
                        string money = arr[4];
                        string price = arr[5]; //价格
                        if (code.IndexOf("1") != 0 && code.IndexOf("5") != 0 && code.IndexOf("9") != 0 && code.IndexOf("01") != 0 && code.IndexOf("20") != 0)
                        {
                            DateTime time_date = converter.to_datetime(Convert.ToInt64(time), -28800);
                            // `Convert` throws on a bad field. The catch below ends parsing there
                            // but keeps the codes already collected.
                            double jin_e = Convert.ToDouble(money);
                            if (jin_e >= limit_money * 10000)
                            {
                                List<KeyValuePair<string, double>> lis_time_to_value = null;
                                if (!dic_for_zs.TryGetValue(code, out lis_time_to_value))
                                {
                                    lis_time_to_value = new List<KeyValuePair<string, double>>();
                                }
                                if (trade_kind == "1" && zm)
                                {
                                    KeyValuePair<string, double> kv = new KeyValuePair<string, double>(time_date.ToString("MM月dd日HH:mm") + "  主动买入", jin_e);
                                    lis_time_to_value.Add(kv);
                                }
                                else if (trade_kind == "2" && bm)
                                {
                                    KeyValuePair<string, double> kv = new KeyValuePair<string, double>(time_date.ToString("MM月dd日HH:mm") + "  被动买入", jin_e);
                                    lis_time_to_value.Add(kv);
                                }
                                else if (trade_kind == "-1" && zm1)
                                {
                                    // Sell amounts are stored negated so that summing gives a net
                                    // value.
                                    KeyValuePair<string, double> kv = new KeyValuePair<string, double>(time_date.ToString("MM月dd日HH:mm") + "  主动卖出", -jin_e);
                                    lis_time_to_value.Add(kv);
                                }
                                else if (trade_kind == "-2" && bm1)
                                {
                                    KeyValuePair<string, double> kv = new KeyValuePair<string, double>(time_date.ToString("MM月dd日HH:mm") + "  被动卖出", -jin_e);
                                    lis_time_to_value.Add(kv);
                                }
                                dic_for_zs[code] = lis_time_to_value;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            // For example, buys of 30,000,000 and 50,000,000 and a sell of 20,000,000 give the
            // line code, 6000, 2, -1. A code with an empty list prints 0, 0, 0.
            foreach (KeyValuePair<string, List<KeyValuePair<string, double>>> item in dic_for_zs)
            {
                string startcode = item.Key;
                List<KeyValuePair<string, double>> data_list = item.Value;
                int count = 0;
                int jian = 0;
                double money = 0;
                foreach (var show_item in data_list)
                {
                    money += show_item.Value;
                    if (show_item.Value >= 0)
                    {
                        count++;
                    }
                    else
                    {
                        // Sells are counted downward, so the third column is zero or negative.
                        jian--;
                    }
                }
                {
                    string show_text = "";
                    show_text = startcode;
                    show_text = show_text + "\t" + (money / 10000.0).ToString("F0").ToString()
                        + "\t" + count.ToString() + "\t" + jian.ToString() + "\r\n";
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tb_box.AppendText(show_text);
                        tb_box.ScrollToEnd();
                    }));
                }

            }

            this.Dispatcher.Invoke(() =>
            {
                tb.Text = "最后更新时间" + DateTime.Now.ToString("HH:mm:ss");
            }, DispatcherPriority.Send);
        }

        private void Btn4_Click(object sender, RoutedEventArgs e)
        {
            do_on_timer_once();
        }

        private void Btn_timer_Click(object sender, RoutedEventArgs e)
        {
            do_on_timer();
        }

        /// <summary>
        /// Creates a block named after the selected date and threshold, then adds the securities
        /// collected by the last download.
        /// </summary>
        private void Btn3_Click(object sender, RoutedEventArgs e)
        {
            string title = picker.SelectedDate.Value.ToString("MM月dd日") + limit_money.ToString() + "万大单";
            Block block = Helpers.ShowCreateNewBlockWindow(Application.Current.MainWindow as WeldalioWindow, title);
            // A bad block, for example from a cancelled window, adds nothing.
            if (block.IsBad == false)
            {
                BlockStockManager.current.AddBlock(block.name, block.id);
                // An empty list creates the block with no securities.
                if (list_Sec.Count > 0)
                {
                    BlockStockManager.current.AddSecurityToBlock(block.id, list_Sec);
                }
            }
        }

        /// <summary>
        /// Uploads the share XML under a new id; a return value of -1 ends here without showing
        /// anything.
        /// </summary>
        private void Btn5_Click(object sender, RoutedEventArgs e)
        {
            string describe = CreateHuaCodeSharedContent();
            string guid = HuaCodeManager.instance.CreateGUid();
            if (HuaCodeManager.instance.UploadHuaCodeText(guid, Function, describe) == -1)
            {
                return;
            }
            string hua_code_content = string.Empty;
            hua_code_content = "这是我近日重点关注的股票";
            // The dialog shows a code built from the uploaded id and a fixed title text.
            HuaCodeCopySharedControl hccSharedC = new HuaCodeCopySharedControl(HuaCodeManager.instance.CreateHuaCodeWithTitile(guid, hua_code_content));
            WeldalioWindow dlg = new WeldalioWindow(false, false)
            {
                Height = 200,
                Width = 345,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Content = hccSharedC,
                BorderThickness = new Thickness(1)
            };


            dlg.EnableEscapeQuit();


            dlg.Loaded += (dialog, args) =>
            {
                (dialog as WeldalioWindow).SetTitleContent("花口令");
                WeldalioWindow window = dialog as WeldalioWindow;
                window.MaximizeButton.Visibility = Visibility.Collapsed;
                window.MinimizeButton.Visibility = Visibility.Collapsed;
                window.ResizeMode = ResizeMode.NoResize;
            };

            // On close, reactivates the owner window when there is one.
            dlg.Closing += (dialog, args) =>
            {
                WeldalioWindow win = (dialog as WeldalioWindow).Owner as WeldalioWindow;
                if (win != null)
                {
                    win.Activate();
                }
            };

            dlg.ShowDialog();
        }

        /// <summary>
        /// Requests a block list, splits the returned string into codes and requests each code's
        /// name, appending code and name to the text box.
        /// </summary>
        private void Btn8_Click(object sender, RoutedEventArgs e)
        {
            BlockServerRequestReleatedBlockIdArgs args = new BlockServerRequestReleatedBlockIdArgs("E", BlockServerFuncType.Get_Current_Block_Hender);
            DataService.Current.Provider.SendRequest(args).DoneUI(
                (blockRequestor, blockReply) =>
                {
                    string str = (blockReply as dynamic)._data;
                    GC_Timer_Instance.GetInstance().AddNewRequest(blockRequestor);
                    // Removes the listed market separators and splits the rest on commas, and each
                    // piece is used as a code. An empty or one-character piece fails the indexing
                    // below.
                    string[] arr = str.Replace(");USZA(", "").Replace("USHA(", "").Replace(",);", "").Split(',');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        string code = arr[i];
                        string weldalio_market = "USHA";
                        // Same market mapping as in `download_url`: "60" to USHA, "00" or "30" to
                        // USZA, otherwise USHA.
                        if (code[0] == '6' && code[1] == '0')
                        {
                            weldalio_market = "USHA";
                        }
                        else if ((code[0] == '0' && code[1] == '0') || (code[0] == '3' && code[1] == '0'))
                        {
                            weldalio_market = "USZA";
                        }
                        Security security = new Security(weldalio_market, code);
                        RealtimeRequestArgs quoteArgs = new RealtimeRequestArgs(security, ReqFileds);
                        // Pauses 5 ms before each quote request, spacing the requests out.
                        System.Threading.Thread.Sleep(5);
                        DataService.Current.Provider.SendRequest(quoteArgs).RequestReplied(delegate (Requestor quoteRequestor, ReplyData quoteReply)
                        {
                            RealtimeReplyData reply = quoteReply as RealtimeReplyData;
                            GC_Timer_Instance.GetInstance().AddNewRequest(quoteRequestor);
                            if (reply.data.Count <= 0)
                            {
                                return;
                            }
                            if (reply.data.ContainsKey(security))
                            {
                                Dictionary<Field, FieldValue> data = reply.data[security];
                                string code_name = "";
                                if (data.ContainsKey(QuoteField.security_name))
                                {
                                    data[QuoteField.security_name].TryValueAsString(out code_name);
                                }

                                // Replies can arrive in any order, so lines are not guaranteed to
                                // follow the code order.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    tb_box.AppendText(code + "\t" + code_name + "\r\n");
                                    tb_box.ScrollToEnd();
                                }));
                            }
                        });
                    }

                }
                );
        }

        private void Picker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared date leaves the previous `str_date` in place.
            if (picker.SelectedDate.HasValue)
            {
                str_date = picker.SelectedDate.Value.ToString("yyyyMMdd");
            }
        }

        /// <summary>
        /// Text that does not parse as a number leaves the previous threshold in place.
        /// </summary>
        private void Number_box_TextChanged(object sender, TextChangedEventArgs e)
        {
            double now;
            if (double.TryParse(number_box.Text, out now))
            {
                limit_money = now;
            }
        }

        /// <summary>
        /// Looks up the double-clicked row's code and, on a valid match, switches to the quotation
        /// page and opens that security.
        /// </summary>
        private void Data_grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            BigTradeTableClass selected = data_grid.SelectedItem as BigTradeTableClass;
            if (selected == null)
            {
                return;
            }
            string code = selected.ave;
            SearchLikeSecurityRequestArgs args = new SearchLikeSecurityRequestArgs(new string[1] { code });
            DataService.Current.Provider.SendRequest(args).DoneUI(delegate (Requestor requestor, ReplyData replyData)
            {
                SearchLikeSecurityReplyData reply = replyData as SearchLikeSecurityReplyData;
                GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                if (reply.securities.Count <= 0)
                {
                    return;
                }
                // Only the first match is used, and a bad security opens nothing.
                Security security = (reply.securities[0]);
                if (!security.IsBad)
                {
                    KeyboardElfResultCastArgs arg = new KeyboardElfResultCastArgs();
                    arg.block = Blocks.iWencai;
                    arg.securities = reply.securities;
                    arg.new_security = security;
                    arg.from_type = where_from_type.Smart;
                    ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg, Application.Current.MainWindow);
                }
            });
            // Marks the event handled so the double-click does not go further.
            e.Handled = true;

        }

        /// <summary>
        /// Only the timer stops. `is_on_timer` stays true, so a download still running restarts the
        /// timer when it ends.
        /// </summary>
        private void TestBigTrade_Unloaded(object sender, RoutedEventArgs e)
        {
            m_tip_timer.Stop();
        }

        /// <summary>
        /// A tick while a download runs does nothing. Otherwise it starts a download; unlike
        /// `do_on_timer`, it keeps `ticks`, which `download` resets itself.
        /// </summary>
        private void M_tip_timer_Tick(object sender, EventArgs e)
        {
            if (is_downloading)
            {
                return;
            }
            list_Sec.Clear();
            list_grid_data.Clear();
            tb_box.Clear();
            Thread thr = new Thread(download);
            is_downloading = true;
            thr.Start();
            // Stopped here and restarted by `download` at its end, so the next tick follows the
            // download's end by the full interval.
            m_tip_timer.Stop();
        }
    }
}
