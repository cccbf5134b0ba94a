/*
 * Builds a WPF panel that lists large trades for Shanghai and Shenzhen stocks, with file and
 * download helpers around them. A button press or the 15 s DispatcherTimer clears the shown
 * results and starts a worker thread. That thread asks RafatorCenter for trade records above the
 * amount typed in number_box, with market_cash_reply as the callback. The handler filters and
 * totals the records per code, requests names for the kept securities, and posts rows sorted
 * newest first to the DataGrid on the UI thread. The direction check boxes, limit_money and
 * str_date are shared with worker threads as plain fields. The remaining methods parse
 * comma-separated trade files or downloads into text in tb_box or a file, or build a block-share
 * XML string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Xml;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk;
using System.Windows.Data;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Context.Misc;
using ReplyData = Weldalio.Sdk.ReplyData;
using SearchLikeSecurityReplyData = Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData;

namespace Module.TransactionDetails
{
    /// <summary>
    /// The constructor builds every control in code and wires all handlers; the state shared
    /// between handlers, worker threads and reply callbacks lives in the fields below.
    /// </summary>
    public class TestToolNew : UserControl
    {
        /// <summary>
        /// Set while repeating download is on; download() reads it after each pass to decide
        /// whether to restart m_tip_timer, so clearing it ends the chain.
        /// </summary>
        bool is_on_timer = false;
        long ticks = 0;
        /// <summary>
        /// Single-line status text (progress, failure, last update time) docked at the top of the
        /// panel.
        /// </summary>
        TextBlock tb = new TextBlock();
        /// <summary>
        /// Multi-line text output for the file and all-code analyses; the timer path only clears
        /// it.
        /// </summary>
        TextBox tb_box = new TextBox() { MinWidth = 450 };
        DatePicker picker = new DatePicker();
        TextBox number_box = new TextBox();
        /// <summary>
        /// Threshold in units of 10,000 (万); code multiplies it by 10000 before comparing with
        /// amounts, so 2000 means 20,000,000. The constructor sets number_box to 3000, which
        /// overwrites this default at start.
        /// </summary>
        double limit_money = 2000;
        /// <summary>
        /// Selected date as yyyyMMdd, kept in sync by the picker handler and used to build the
        /// sz_/sh_ file names in anylsis_all_code.
        /// </summary>
        string str_date = "";
        /// <summary>
        /// Securities for the add-to-block button and the share XML; the timer and button paths
        /// clear it before each pass.
        /// </summary>
        List<Security> list_Sec = new List<Security>();
        /// <summary>
        /// Names read by CreateHuaCodeSharedContent for each security in list_Sec.
        /// </summary>
        Dictionary<Security,string> dic_sec_to_name = new Dictionary<Security,string>();

        /// <summary>
        /// Direction filters; each box's Checked/Unchecked handler copies its state into the
        /// matching show_ flag below.
        /// </summary>
        private CheckBox check_active_buy = new CheckBox() { Content = "主买", IsChecked = true };
        private CheckBox check_active_sell = new CheckBox() { Content = "主卖", IsChecked = true };
        private CheckBox check_passive_buy = new CheckBox() { Content = "被买", IsChecked = true };
        private CheckBox check_passive_sell = new CheckBox() { Content = "被卖", IsChecked = true };
        /// <summary>
        /// Plain copies of the check box states, so worker threads and reply callbacks can read the
        /// filter; reading IsChecked there would fail the WPF thread check.
        /// </summary>
        bool show_active_buy = true;
        bool show_active_sell = true;
        bool show_passive_buy = true;
        bool show_passive_sell = true;

        private Button btn_timer = new Button() { Content = "定时下载" };
        int timer_value = 30;
        string last_time = "";

        /// <summary>
        /// Orders DateTime keys newest first. Compare never returns 0, so SortedList.Add never sees
        /// two keys as equal: trades with the same time stamp are all kept instead of raising a
        /// duplicate-key error.
        /// </summary>
        public class MySort : IComparer<DateTime>
        {
            public int Compare(DateTime x, DateTime y)
            {
                long lx = x.Ticks;
                long ly = y.Ticks;
                if (lx > ly)
                    return -1;
                else
                    return 1;
            }
        }
        /// <summary>
        /// Per-code totals from trade callbacks, keyed by code text without market. Entries are
        /// overwritten per code but never removed, so a code from an earlier pass stays until the
        /// same code arrives again.
        /// </summary>
        Dictionary<string, table_class> dic_tabclass = new Dictionary<string, table_class>();
        /// <summary>
        /// Holds one code's summed amounts per direction, the net total (both buys minus both
        /// sells), and the detail rows that passed the threshold and the direction filter.
        /// </summary>
        public class table_class
        {
            public double Zhudong_Buy;
            public double Zhudong_Sell;
            public double BeiDong_Buy;
            public double BeiDong_sell;
            public double total;
            public List<big_trade_detail_class> list_Value;
            public table_class(double zb,double zs, double bb, double bs, double to, List<big_trade_detail_class> Value)
            {
                Zhudong_Buy = zb;
                Zhudong_Sell = zs;
                BeiDong_Buy = bb;
                BeiDong_sell = bs;
                total = to;
                list_Value = Value;
            }
        }

        DataGrid data_grid = new DataGrid() { IsReadOnly = true,CanUserSortColumns = true, MinWidth = 600 };
        /// <summary>
        /// Rows shown in the grid; changed only on the UI thread, from button and timer handlers or
        /// through Dispatcher.Invoke in the realtime reply.
        /// </summary>
        ObservableCollection<BigTradeTableClass> list_grid_data = new ObservableCollection<BigTradeTableClass>();
        public class BigTradeTableClass
        {
            public string code;
            [System.ComponentModel.DataAnnotations.Display(Name = "时间")]
            public string time { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Name = "股票代码")]
            public string ave { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Name = "股票名称")]
            public string name { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Name = "方向")]
            public string fang_xiang { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Name = "金额")]
            public string money { get; set; }
            /// <summary>
            /// Argument order differs from property order: the reply handler passes time,
            /// direction, amount text, average price, name and code, so ave receives the average
            /// price text.
            /// </summary>
            public BigTradeTableClass(string ti,string fx,string mo,string av,string nam,string co)
            {
                time = ti;
                fang_xiang = fx;
                money = mo;
                ave = av;
                name = nam;
                code = co;
            }
        }
        Dictionary<string,string> dic_code_to_name = new Dictionary<string,string>();

        /// <summary>
        /// Drives repeating download; do_on_timer sets its 15 s interval and its Tick handler stops
        /// it before each pass.
        /// </summary>
        DispatcherTimer m_tip_timer = new DispatcherTimer();

        List<Field> ReqFileds = new List<Field>() { QuoteField.security_name };

        SortedDictionary<DateTime, BigTradeTableClass> dic_time_to_value = new SortedDictionary<DateTime,BigTradeTableClass>();
        /// <summary>
        /// Used as the root element name of the XML built by CreateHuaCodeSharedContent.
        /// </summary>
        string Function = "BlockShare";
        /// <summary>
        /// Builds the layout, wires all handlers and subscribes market_cash_reply; nothing is
        /// downloaded until a button is pressed.
        /// </summary>
        public TestToolNew()
        {
            // The root DockPanel holds, in order, the status text, the bottom toolbar and the
            // results panel; as last child, the results panel fills the remaining space.
            var m_tip_rootPanel = new DockPanel();
            this.Content = m_tip_rootPanel;

            m_tip_rootPanel.Children.Add(tb);
            DockPanel dp = new DockPanel();
            m_tip_rootPanel.Children.Add(dp);

            DockPanel.SetDock(dp, Dock.Bottom);

            // One pass: clears results and downloads once without changing the timer flag.
            var xz = new Button() { Content = "下载一次" };
            xz.Click += (sender, e) =>
            {
                do_on_timer_once();
            };
            dp.Children.Add(xz);

            btn_timer.Click += (sender, e) =>
            {
                do_on_timer();
            };
            dp.Children.Add(btn_timer);

            //添加板块
            Button update_all_button = new Button() { Content = "一键添加到板块" };
            // Creates a block named after the selected date, then adds list_Sec to it when that
            // list is not empty. SelectedDate.Value requires a selected date.
            update_all_button.Click += (sender, e) =>
            {
                // M and d are format specifiers and the other characters are copied literally, so
                // 15 March gives 03月15日2000万大单; the 2000 is fixed text, not limit_money.
                string add_date = picker.SelectedDate.Value.ToString("MM月dd日2000万大单");
                var sc_new_page = Helpers.ShowCreateNewBlockWindow((WeldalioWindow)System.Windows.Application.Current.MainWindow, add_date);
                // Only a result whose IsBad is false registers the block and fills it.
                if (!sc_new_page.IsBad)
                {
                    BlockStockManager.current.AddBlock(sc_new_page.name, sc_new_page.id);
                    if (list_Sec.Count > 0)
                    {
                        BlockStockManager.current.AddSecurityToBlock(sc_new_page.id, list_Sec);
                    }
                }
            };
            dp.Children.Add(update_all_button);
           

            // Keeps str_date in yyyyMMdd form; clearing the picker leaves the previous value.
            picker.SelectedDateChanged += (sender, e) =>
            {
                if (picker.SelectedDate.HasValue)
                    str_date = picker.SelectedDate.Value.ToString("yyyyMMdd");
            };
            // Assigned after the handler is attached, so the handler fires and initialises
            // str_date to today.
            picker.SelectedDate = DateTime.Today;
            dp.Children.Add(picker);
            dp.Children.Add(number_box);
            // Invalid or empty text leaves limit_money at its last parsed value.
            number_box.TextChanged += (sender, e) =>
            {
                string str_limit = number_box.Text;
                double nm;
                if (double.TryParse(str_limit, out nm))
                    limit_money = nm;
            };
            // Setting the text raises TextChanged, so limit_money starts at 3000, not the field's
            // 2000.
            number_box.Text = "3000";
            // Keeps toolbar controls at their natural width instead of stretching the last one.
            dp.LastChildFill = false;

            StackPanel results_panel = new StackPanel() { Orientation = Orientation.Horizontal };
            results_panel.Children.Add(data_grid);

            DockPanel.SetDock(tb_box, Dock.Left);
            DockPanel.SetDock(data_grid, Dock.Right);

            m_tip_rootPanel.Children.Add(results_panel);

            // Opens the quotation page for the double-clicked row: resolves its code through a
            // search request, then casts the result as the keyboard-elf result.
            data_grid.MouseDoubleClick += (sender, e) =>
            {
                var selected = data_grid.SelectedItem as BigTradeTableClass;
                if (selected == null)
                    return;
                string tb_text = selected.code;
                List<string> codes = new List<string>() { tb_text };
                SearchLikeSecurityRequestArgs args = new SearchLikeSecurityRequestArgs(codes);
                DataService.Current.Provider.SendRequest(args).DoneUI(delegate(Requestor x, ReplyData reply)
                {
                    // The callback hands the requestor to GC_Timer_Instance and acts only if the
                    // search returned at least one security and the first is not IsBad.
                    SearchLikeSecurityReplyData cc = reply as SearchLikeSecurityReplyData;
                    GC_Timer_Instance.GetInstance().AddNewRequest(x);
                    if (cc.securities.Count > 0)
                    {
                        Security first_security = cc.securities[0];
                        if (!first_security.IsBad)
                        {
                            var cast_args = new KeyboardElfResultCastArgs()
                            {
                                block = Blocks.iWencai,
                                securities = cc.securities,
                                new_security = first_security,
                                from_type = where_from_type.TransactionDetails_Page
                            };
                            // Switches to the quotation page first; the cast command then delivers
                            // the found securities with first_security as new_security.
                            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, (KeyboardElfResultCastArgs)null);
                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(cast_args,System.Windows.Application.Current.MainWindow);
                        }
                    }
                });
                // Marks the double-click handled so it does not bubble to parent elements.
                e.Handled = true;
            };

            dp.Children.Add(check_active_buy);
            dp.Children.Add(check_active_sell);
            dp.Children.Add(check_passive_buy);
            dp.Children.Add(check_passive_sell);

            tb_box.AcceptsReturn = true;
            tb_box.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            DockPanel.SetDock(tb_box, Dock.Top);
            DockPanel.SetDock(tb, Dock.Top);

            // Sorts the grid by the time text, newest first. HH:mm:ss has fixed-width fields, so
            // text order matches time order, e.g. 14:02:11 sorts above 09:31:05.
            data_grid.Loaded += (sender, e) =>
            {
                ICollectionView dataView = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
                dataView.SortDescriptions.Clear();
                dataView.SortDescriptions.Add(new SortDescription("time", ListSortDirection.Descending));
            };

            // Stops only the timer and leaves is_on_timer set, so a pass already running restarts
            // it through download().
            this.Unloaded += (sender, e) =>
            {
                m_tip_timer.Stop();
            };

            m_tip_timer.Tick += (sender, e) =>
            {
                // Clears the old results and stops the timer on the UI thread before the worker
                // starts, and download() restarts it when the pass ends. The 15 s interval is
                // therefore counted from the end of a pass, not from its start.
                list_Sec.Clear();
                list_grid_data.Clear();
                tb_box.Clear();
                m_tip_timer.Stop();
                Thread th = new Thread(download);
                th.Start();
            };

            // Each handler only updates its flag; the filter applies from the next callback, and
            // rows already in the grid stay as they are.
            check_active_buy.Checked += (sender, e) =>
            {
                show_active_buy = true;
            };
            check_active_buy.Unchecked += (sender, e) =>
            {
                show_active_buy = false;
            };
            check_active_sell.Checked += (sender, e) =>
            {
                show_active_sell = true;
            };
            check_active_sell.Unchecked += (sender, e) =>
            {
                show_active_sell = false;
            };
            check_passive_buy.Checked += (sender, e) =>
            {
                show_passive_buy = true;
            };
            check_passive_buy.Unchecked += (sender, e) =>
            {
                show_passive_buy = false;
            };
            check_passive_sell.Checked += (sender, e) =>
            {
                show_passive_sell = true;
            };
            check_passive_sell.Unchecked += (sender, e) =>
            {
                show_passive_sell = false;
            };
            // Binding the collection makes every Add and Clear on list_grid_data show in the grid
            // immediately.
            data_grid.ItemsSource = list_grid_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;

            // Virtualization realises only visible rows and columns, which matters when a pass
            // adds many rows.
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;
            // Fixed widths for the first four generated columns, applied after each
            // auto-generation.
            data_grid.AutoGeneratedColumns += (sender, e) =>
            {
                data_grid.Columns[0].Width = 70;
                data_grid.Columns[1].Width = 72;
                data_grid.Columns[2].Width = 82;
                data_grid.Columns[3].Width = 97;
            };
            // Colours each row when it is realised: a direction containing 主动卖出 or 被动卖出 gets the
            // fall brush, all others the rise brush. Virtualised rows are reused, so both branches
            // set the colour every time.
            data_grid.LoadingRow += (sender, e) =>
            {
                DataGridRow row = e.Row;
                BigTradeTableClass dd = row.DataContext as BigTradeTableClass;
                if (dd == null)
                {
                    return;
                }
                if (dd.fang_xiang.IndexOf("主动卖出") >= 0 || dd.fang_xiang.IndexOf("被动卖出") >= 0)
                {
                    row.Foreground = QuickBrushes.DataFall;
                }
                else
                {
                    row.Foreground = QuickBrushes.DataRise;
                }
                // With blur enabled the row background is set to Transparent.
                if (Bratenor.Current.is_enable_blur)
                    row.Background = System.Windows.Media.Brushes.Transparent;
            };
            // Handles one market's trade records: the dictionary maps code text to records, and
            // is_usha selects USHA, otherwise USZA. Any exception inside, including a failed
            // number conversion, is swallowed, so one bad record drops the whole batch silently.
            market_cash_reply += delegate(Dictionary<string, List<Dictionary<uint, string>>> list_Data, bool is_usha)
            {
                try
                {
                    // Collects only securities with at least one record at or above the threshold;
                    // these go to the realtime request below.
                    List<Security> list_empt_sec = new List<Security>();
                    foreach (var pair in list_Data)
                    {
                        string key = pair.Key;
                        Security sec = new Security(Market.Parse("USHA"), new Code(key));
                        if (!is_usha)
                        {
                            sec = new Security(Market.Parse("USZA"), new Code(key));
                        }
                        list_empt_sec.Add(sec);
                        List<Dictionary<uint, string>> list_sec_values = pair.Value;
                        double Zhudong_Buy = 0;
                        double Zhudong_Sell = 0;
                        double BeiDong_Buy = 0;
                        double BeiDong_sell = 0;
                        List<big_trade_detail_class> list_all_value = new List<big_trade_detail_class>();
                        bool is_big = false;
                        foreach (Dictionary<uint, string> vm in list_sec_values)
                        {
                            // Only records with four entries are read, as keys 0 to 3: time,
                            // direction code, volume and amount.
                            if (vm.Count != 4)
                                continue;
                            DateTime dt = Weldalio.Sdk.Misc.converter.to_datetime(Convert.ToInt64(vm[0]), -28800);
                            string com = vm[1];
                            string volume_text = vm[2];
                            double pp = Convert.ToDouble(vm[3]);
                            double vv = Convert.ToDouble(volume_text);
                            // Average price = amount / volume, e.g. 30,000,000 over 2,000,000
                            // gives 15.00. Because these are doubles, a zero volume yields
                            // Infinity or NaN rather than an exception.
                            double ave_value = pp / vv;
                            // Threshold in yuan: with limit_money 3000, records under 30,000,000
                            // are skipped.
                            if (pp < limit_money * 10000)
                                continue;
                            // is_big is set before the direction filter, so a code whose large
                            // trades are all filtered out is still kept, with zero totals and no
                            // detail rows.
                            is_big = true;
                            // Direction codes map to labels: 1 active buy, 2 passive buy, -1
                            // active sell, -2 passive sell. Amounts are shown in 万 rounded, e.g.
                            // 30,000,000 becomes 3000万.
                            if (com == "1" && show_active_buy)
                            {
                                Zhudong_Buy += pp;
                                list_all_value.Add(new big_trade_detail_class(dt.ToString("HH:mm:ss"), "主动买入", (pp / 10000).ToString("F0") + "万", ave_value.ToString("F2")));
                            }
                            else if (com == "2" && show_passive_buy)
                            {
                                BeiDong_Buy += pp;
                                list_all_value.Add(new big_trade_detail_class(dt.ToString("HH:mm:ss"), "被动买入", (pp / 10000).ToString("F0") + "万", ave_value.ToString("F2")));
                            }
                            else if (com == "-1" && show_active_sell)
                            {
                                Zhudong_Sell += pp;
                                list_all_value.Add(new big_trade_detail_class(dt.ToString("HH:mm:ss"), "主动卖出", (pp / 10000).ToString("F0") + "万", ave_value.ToString("F2")));
                            }
                            else if (com == "-2" && show_passive_sell)
                            {
                                BeiDong_sell += pp;
                                list_all_value.Add(new big_trade_detail_class(dt.ToString("HH:mm:ss"), "被动卖出", (pp / 10000).ToString("F0") + "万", ave_value.ToString("F2")));
                            }
                        }
                        if(!is_big)
                        {
                            list_empt_sec.Remove(sec);
                            continue;
                        }
                        // Net amount: both buys minus both sells; e.g. 50,000,000 active buy and
                        // 20,000,000 passive sell give 30,000,000.
                        double Total = Zhudong_Buy + BeiDong_Buy - Zhudong_Sell - BeiDong_sell;

                        table_class ddc = new table_class(Zhudong_Buy,Zhudong_Sell,BeiDong_Buy,BeiDong_sell,Total,list_all_value);
                        // Overwrites any earlier entry for the same code; the realtime reply finds
                        // it by code text.
                        dic_tabclass[key] = ddc;
                    }
                    // Realtime fields for the kept securities; of these, only security_name ends
                    // up in the rows.
                    HashSet<Field> rdl = new HashSet<Field>(){
                    QuoteField.full_code,
                    QuoteField.security_name,
                    QuoteField.rise_percentage,
                    QuoteField.LTSZ
                };
                    RealtimeRequestArgs rele = new RealtimeRequestArgs(list_empt_sec, rdl);
                    // The callback builds the rows when the reply arrives, then hands them to the
                    // UI thread through Dispatcher.Invoke.
                    DataService.Current.Provider.SendRequest(rele).RequestReplied(delegate(Requestor _, ReplyData data)
                    {
                        RealtimeReplyData rcex = data as RealtimeReplyData;
                        // One list across all securities of this market, sorted newest first by
                        // MySort.
                        SortedList<DateTime, BigTradeTableClass> list_temp = new SortedList<DateTime, BigTradeTableClass>(new MySort());
                        foreach (var pair in rcex.data)
                        {
                            Security sec = pair.Key;
                            string name = rcex.data[sec][QuoteField.security_name].ValueAs<string>();
                            double rise = rcex.data[sec][QuoteField.rise_percentage].ValueAs<double>();
                            double ltsz = rcex.data[sec][QuoteField.LTSZ].ValueAs<double>();
                            table_class ttc = null;
                            // Securities without an entry in dic_tabclass add no rows.
                            if (dic_tabclass.TryGetValue(sec.Code.ToString(), out ttc))
                            {
                                string rise_text = rise.ToString("F2") + "%";
                                if (rise > 0)
                                    rise_text = "+" + rise_text;
                                foreach (var vm in ttc.list_Value)
                                {
                                    DateTime dt;
                                    // Parses the HH:mm:ss text back into a DateTime on today's
                                    // date to serve as the sort key; text that fails to parse is
                                    // skipped.
                                    bool is_parsed = DateTime.TryParseExact(vm.time, "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
                                    if (!is_parsed)
                                        continue;
                                    list_temp.Add(dt, new BigTradeTableClass(vm.time, vm.fangxiang, vm.money, vm.ave_price, name, sec.Code.ToString()));
                                }
                            }
                        }

                        // Invoke at Send priority blocks this callback until the rows are in the
                        // collection. A USHA batch clears the grid before adding; any other batch
                        // is appended to what is shown.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (is_usha)
                                list_grid_data.Clear();
                            foreach (KeyValuePair<DateTime, BigTradeTableClass> pp in list_temp)
                            {
                                list_grid_data.Add(pp.Value);
                            }
                        }), DispatcherPriority.Send);
                    });
                }
                catch (Exception)
                {
                }
            };
        }

        /// <summary>
        /// Toggles repeating download. Turning off only clears the flag and caption; a pending tick
        /// can still run, but after that pass download() no longer restarts the timer. Turning on
        /// clears results, starts the 15 s timer and runs a first pass at once on a new thread.
        /// </summary>
        void do_on_timer()
        {
            if (is_on_timer)
            {
                is_on_timer = false;
                btn_timer.Content = "定时：关";
                return;
            }
            btn_timer.Content = "定时：开";
            is_on_timer = true;
            ticks = 0;

            list_Sec.Clear();
            m_tip_timer.Stop();
            m_tip_timer.Interval = new TimeSpan(0, 0, 0, 15);
            m_tip_timer.Start();
            tb_box.Clear();
            list_grid_data.Clear();
            Thread th = new Thread(download);
            th.Start();
        }

        /// <summary>
        /// Runs one pass on a new thread after clearing results. It stops the timer but leaves
        /// is_on_timer as it is, so in timed mode download() restarts the timer after this pass.
        /// </summary>
        void do_on_timer_once()
        {
            ticks = 0;

            list_Sec.Clear();
            
            m_tip_timer.Stop();
            tb_box.Clear();
            list_grid_data.Clear();
            Thread th = new Thread(download);
            th.Start();
        }

        /// <summary>
        /// Worker-thread entry for all three download paths. A failure from download_url shows 更新失败
        /// through the dispatcher. Either way, in timed mode the timer is stopped and started
        /// again, so the next tick comes a full interval after this point.
        /// </summary>
        void download()
        {
            try
            {
                download_url();
            }
            catch (Exception)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    tb.Text = "更新失败";
                }), DispatcherPriority.Send);
            }
            if (is_on_timer)
            {
                m_tip_timer.Stop();
                m_tip_timer.Start();
            }
        }

        /// <summary>
        /// Callback passed to RafatorCenter; the constructor attaches the handler shown here. Its
        /// arguments are code-to-records data and a flag for the USHA market.
        /// </summary>
        public event Weldalio.New.RafatorCenter.OnSuperCashMarketReply market_cash_reply;

        void download_url()
        {
            // The threshold is sent in yuan. The cast applies to limit_money before the multiply,
            // so a fractional limit is truncated first: 2500.7 becomes 25,000,000.
            Weldalio.New.RafatorCenter.Current.requset_market_supercash(market_cash_reply, (int)limit_money * 10000);
        }

        /// <summary>
        /// Reads a chosen comma-separated trade file and nets, per code, the fifth field of records
        /// at 09:25 whose value is at least 300,000: direction 1 adds, -1 subtracts, and other
        /// directions are ignored. Codes with a net above 1,000,000 go to tb_box in 万, e.g.
        /// 1,500,000 prints 150万元. tb_box is cleared even if the dialog is cancelled.
        /// </summary>
        void anylsis_jingjia()
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = "加载涨停文件";
            ofd.DefaultExt = "txt";
            ofd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            ofd.RestoreDirectory = true;

            Dictionary<string, double> dc = new Dictionary<string, double>();
            tb_box.Clear();

            if (ofd.ShowDialog() == true)
            {
                using (FileStream fs = new FileStream(ofd.FileName, FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        string text = "";
                        while ((text = sr.ReadLine()) != null)
                        {
                            string[] items = text.Split(new char[] { ',' });
                            // Lines with fewer than six fields are skipped.
                            if (items.Length < 6)
                                continue;
                            string time_text = items[0];
                            string code = items[1];
                            string ma = items[2];
                            string volume_text = items[4];
                            string value = items[5];
                            // IndexOf(...) == 0 means the code starts with that prefix; codes
                            // starting with 1, 5 or 01 are excluded.
                            if (code.IndexOf("1") == 0 || code.IndexOf("5") == 0 || code.IndexOf("01") == 0)
                            {
                                continue;
                            }
                            DateTime dt = Weldalio.Sdk.Misc.converter.to_datetime(Convert.ToInt64(time_text), -28800);
                            // Only records whose converted time falls in the minute 09:25 are
                            // kept.
                            if (dt.Hour != 9 || dt.Minute != 25)
                            {
                                continue;
                            }
                            double vv = Convert.ToDouble(volume_text);
                            if (vv < 300000)
                            {
                                continue;
                            }
                            double my_vv = 0;
                            // TryGetValue leaves my_vv at 0 for a new code, so the first record
                            // starts the sum.
                            dc.TryGetValue(code,out my_vv);
                            if (ma == "1")
                            {
                                dc[code] = my_vv + vv;
                            }
                            else if (ma == "-1")
                            {
                                dc[code] = my_vv - vv;
                            }
                        }
                        foreach (var pp in dc)
                        {
                            if (pp.Value > 1000000)
                            {
                                tb_box.AppendText(pp.Key + "  买入" + (pp.Value / 10000).ToString("F0") + "万元 \r\n");
                            }
                        }
                    }
                }
            }
       }

        /// <summary>
        /// Scans each file directly in the chosen folder, not its subfolders. It writes every
        /// direction-1 record whose fifth field is at least 20,000,000 to over_2000.txt in the
        /// application folder, recreating that file on each run. This threshold is fixed and does
        /// not follow limit_money.
        /// </summary>
        void find_big_trade_over_2000()
        {
            System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
            ofd.Description = "选择文件夹";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (FileStream out_stream = new FileStream(System.AppDomain.CurrentDomain.BaseDirectory + "//over_2000.txt", FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(out_stream, Encoding.Default))
                    {
                        string[] file_list = Directory.GetFiles(ofd.SelectedPath); 

                        foreach (var pp in file_list)
                        {
                            using (FileStream fs = new FileStream(pp, FileMode.Open))
                            {
                                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                                {
                                    string text = "";
                                    while ((text = sr.ReadLine()) != null)
                                    {
                                        string[] items = text.Split(new char[] { ',' });
                                        if (items.Length < 6)
                                            continue;
                                        string time_text = items[0];
                                        string code = items[1];
                                        string ma = items[2];
                                        string volume_text = items[4];
                                        string value = items[5];
                                        // Excludes codes starting with 1, 5, 9 or 01.
                                        if (code.IndexOf("1") == 0 || code.IndexOf("5") == 0 || code.IndexOf("9") == 0 || code.IndexOf("01") == 0)
                                        {
                                            continue;
                                        }
                                        DateTime dt = Weldalio.Sdk.Misc.converter.to_datetime(Convert.ToInt64(time_text), -28800);
                                        double vv = Convert.ToDouble(volume_text);
                                        if (vv < 20000000)
                                        {
                                            continue;
                                        }
                                        if (ma == "1")
                                        {
                                            // Line format: MMddHHmm time, code and amount in 万,
                                            // e.g. 25,000,000 prints 2500万元.
                                            sw.WriteLine(dt.ToString("MMddHHmm") +"  "+ code + "  买入" + (vv/10000) .ToString("F0")+ "万元");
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
        /// Downloads url into a temp file in a temp subfolder next to path and moves it into place
        /// only after the whole body is written, so this method never leaves a partial file at
        /// path. Returns false on any exception, including File.Move failing when path already
        /// exists; a partial temp file then stays until the next call for the same path deletes it.
        /// </summary>
        public Boolean HttpDownload(string url, string path)
        {
            // 设置参数
            string tempFilePath = Path.GetDirectoryName(path) + "\\temp";
            Directory.CreateDirectory(tempFilePath);
            string tempFile = tempFilePath + "\\" + Path.GetFileName(path) + ".temp";
            // FileMode.Append below would otherwise add to a leftover file.
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);    //存在则删除
            }
            FileStream fs = null;
            try
            {
                //创建写入文件流（创建.temp文件，读取网页返回的数据流，写入.temp文件）
                fs = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                using (Stream ns = (request.GetResponse() as HttpWebResponse).GetResponseStream())
                {
                    // Copies in 1 KB chunks until Read returns 0, which marks the end of the
                    // stream.
                    byte[] nbytes = new byte[1024];
                    int nReadSize = 0;
                    nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                    while (nReadSize > 0)
                    {
                        fs.Write(nbytes, 0, nReadSize);
                        nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                    }
                    // The file must be closed before File.Move can move it.
                    fs.Close();
                    ns.Close();
                }
                File.Move(tempFile, path);
                return true;
            }
            catch (Exception)
            {
                if (fs != null)
                    fs.Close();
                return false;
            }
        }

        /// <summary>
        /// Builds the share XML: a root element named by Function with version, message and date
        /// attributes, and a data element with one item per security in list_Sec carrying market,
        /// code and name; price and security_info stay empty. For 15 March with limit 3000 the
        /// message reads 03月15日3000万大单分享. Needs a selected date.
        /// </summary>
        string CreateHuaCodeSharedContent()
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlElement propertyNode = document.CreateElement(Function);
            document.AppendChild(propertyNode);
            propertyNode.SetAttribute("version", "0");
            string str_message = picker.SelectedDate.Value.ToString("MM月dd日")+limit_money.ToString()+"万大单分享";

            propertyNode.SetAttribute("message", str_message);
            propertyNode.SetAttribute("time", picker.SelectedDate.Value.ToString("MM月dd日"));
            
            XmlElement dataNode = document.CreateElement("data");
            foreach (var vm in list_Sec)
            {
                XmlElement itemNode = document.CreateElement("item");
                itemNode.SetAttribute("weldalio_market", vm.Market.ToString());
                itemNode.SetAttribute("code", vm.Code.ToString());
                string name = "";
                dic_sec_to_name.TryGetValue(vm, out name);
                itemNode.SetAttribute("name", name);
                itemNode.SetAttribute("price", "");
                itemNode.SetAttribute("security_info", "");
                dataNode.AppendChild(itemNode);
            }
            propertyNode.AppendChild(dataNode);
            return document.InnerXml;
        }

        /// <summary>
        /// Fetches the Shenzhen file and then the Shanghai file for str_date; the second starts
        /// only after the first returns, and any exception stops both and shows 更新失败. Status text
        /// goes through Dispatcher.Invoke, so this can run on a worker thread.
        /// </summary>
        void anylsis_all_code()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    tb.Text = "下载深圳";
                }));
                string url = "http://quotes.example:1080/select/sourceFile/sz_" + str_date + ".txt";
                download_url_for_all_code(url, true);
                Dispatcher.Invoke(new Action(() =>
                {
                    tb.Text = "下载上证";
                }));
                url = "http://quotes.example:1080/select/sourceFile/sh_" + str_date + ".txt";
                download_url_for_all_code(url, false);
            }
            catch (Exception)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    tb.Text = "更新失败";
                }), DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Downloads one market's file for the day, groups records at or above the threshold by
        /// code, and appends one line per code to tb_box with the net amount in 万 and buy and sell
        /// counts. is_first marks the Shenzhen call, which clears tb_box and writes the header; the
        /// Shanghai call appends below it.
        /// </summary>
        void download_url_for_all_code(string url,bool is_first)
        {
            DateTime download_start = DateTime.Now;
            WebClient wc = new WebClient();
            byte[] data = wc.DownloadData(url);
            // Elapsed download time in seconds, shown with the market name in the status text.
            string jg = "下载完成，用时:" + (DateTime.Now - download_start).TotalSeconds + "秒";
            string PageData = Encoding.Default.GetString(data);
            string out_put = jg;
            if (is_first)
            {
                out_put = "深圳" + jg;
                Dispatcher.Invoke(new Action(() =>
                {
                    tb_box.Clear();
                    tb_box.AppendText("股票名称\t净流入\t买入笔数\t卖出笔数" + "\r\n");
                    tb.Text = out_put;
                }), DispatcherPriority.Send);
            }
            else
            {
                out_put = "上证" + jg;
                Dispatcher.Invoke(new Action(() =>
                {
                    tb.Text = out_put;
                }), DispatcherPriority.Send);
            }
            Dictionary<string, List<KeyValuePair<string, double>>> dc = new Dictionary<string, List<KeyValuePair<string, double>>>();
            try
            {
                if(String.IsNullOrEmpty(PageData))
                {
                    return;
                }
                // Each line becomes one item; any @ already in the text also acts as a separator.
                PageData = PageData.Replace("\n", "@");
                string[] items = PageData.Split(new char[] { '@' });
                if (is_first)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        tb.Text = "解析深圳";
                    }));
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        tb.Text = "解析上证";
                    }));
                }
                foreach (string str in items)
                {
                    string[] values = str.Split(new char[] { ',' });
                    if (values.Length < 6)
                        continue;
                    string time_text = values[0];
                    string code = values[1];
                    string ma = values[2];
                    string volume_text = values[4];
                    string value = values[5];
                    // Excludes codes starting with 1, 5, 9, 01 or 20.
                    if (code.IndexOf("1") == 0 || code.IndexOf("5") == 0 || code.IndexOf("9") == 0 || code.IndexOf("01") == 0 || code.IndexOf("20") == 0)
                    {
                        continue;
                    }
                    DateTime dt = Weldalio.Sdk.Misc.converter.to_datetime(Convert.ToInt64(time_text), -28800);
                    double vv = Convert.ToDouble(volume_text);
                    // Same threshold as the grid path, in yuan: limit 3000 keeps records of
                    // 30,000,000 and up.
                    if (vv < limit_money * 10000)
                    {
                        continue;
                    }
                    List<KeyValuePair<string, double>> ll = null;
                    if (!dc.TryGetValue(code, out ll))
                    {
                        ll = new List<KeyValuePair<string, double>>();
                    }
                    // Buys are stored positive and sells negative, so summing gives the net and
                    // the sign tells buys from sells.
                    if (ma == "1" && show_active_buy)
                    {
                        KeyValuePair<string, double> entry = new KeyValuePair<string, double>(dt.ToString("MM月dd日HH:mm") + "  " + "主动买入", vv);
                        ll.Add(entry);
                    }
                    else if (ma == "2" && show_passive_buy)
                    {
                        KeyValuePair<string, double> entry = new KeyValuePair<string, double>(dt.ToString("MM月dd日HH:mm") + "  " + "被动买入", vv);
                        ll.Add(entry);
                    }
                    else if (ma == "-1" && show_active_sell)
                    {
                        KeyValuePair<string, double> entry = new KeyValuePair<string, double>(dt.ToString("MM月dd日HH:mm") + "  " + "主动卖出", -vv);
                        ll.Add(entry);
                    }
                    else if (ma == "-2" && show_passive_sell)
                    {
                        KeyValuePair<string, double> entry = new KeyValuePair<string, double>(dt.ToString("MM月dd日HH:mm") + "  " + "被动卖出", -vv);
                        ll.Add(entry);
                    }
                    // Stored even when the direction filter added nothing, so such a code still
                    // prints with 0 net and zero counts.
                    dc[code] = ll;
                }
            }
            catch (Exception)
            {
                throw;
            }
            foreach (var pp in dc)
            {               
                string code = pp.Key;
                List<KeyValuePair<string, double>> ll = pp.Value;
                int buy_count = 0;
                int sell_count = 0;
                double total_value = 0;
                // E.g. entries +30,000,000 and -20,000,000 give a total of 10,000,000, printed as
                // 1000, with one buy and one sell.
                foreach(var vm in ll)
                {
                    total_value += vm.Value;
                    if (vm.Value >= 0)
                        buy_count++;
                    else
                        sell_count++;
                }
                string show_text = "";
                show_text = code;
                show_text = show_text + "\t" + (total_value / 10000).ToString("F0").ToString() + "\t" +
                buy_count.ToString() + "\t" + sell_count.ToString() + "\r\n";

                // BeginInvoke queues each line without waiting, so the worker keeps going while
                // the UI appends the lines in queue order.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    tb_box.AppendText(show_text);
                    tb_box.ScrollToEnd();
                }));
            }
            // Final status once all lines are queued; at Send priority it can run before the
            // queued lines have been appended.
            Dispatcher.Invoke(new Action(() =>
            {
                tb.Text = "最后更新时间" + DateTime.Now.ToString("HH:mm:ss");
            }),DispatcherPriority.Send);
        }
    }
}
