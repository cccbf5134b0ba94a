/*
 * Scans a list of securities read from a text file, in four modes started by buttons, and lists
 * the hits in the list box lb. One mode looks for one-minute candles that rose against the
 * previous close. Another totals Level2 order money per minute. A third subscribes to trend pushes
 * and flags jumps in transaction amount within a minute. The last computes DMI lines over
 * one-minute candles. The three request-driven modes share list_all_code and cur_index: each reply
 * handler advances cur_index and starts the request for the next security, so only one security is
 * in flight per chain. UI work from timers and callbacks goes through Dispatcher.Invoke, and
 * double-clicking a hit opens the quotation page for that security.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Biz.MainMarket;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Timers;
using Microsoft.Win32;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.Misc;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{    
    /// <summary>
    /// WeiTuoTools.xaml 的交互逻辑
    /// </summary>
    public partial class WeiTuoTools : UserControl
    {
        Dictionary<Security, double> dic_sec_to_pre = new Dictionary<Security, double>();
        
        List<Weldalio.Core.QuoteField> fields = new List<QuoteField> {  QuoteFields.date_time, QuoteFields.rise_percentage };
        /// <summary>
        /// Shared by all four modes. The file loaders fill it only while it is empty, so a second
        /// click in any mode reuses the codes already loaded instead of asking for a file again.
        /// </summary>
        List<Security> list_all_code = new List<Security>();
        /// <summary>
        /// Index of the security being requested. Buttons 1 and 3 and the Level2 button set it to
        /// 0, and each chain's completion step increments it before it starts the next request.
        /// </summary>
        int cur_index;
        /// <summary>
        /// Drives the candle scan from one security to the next. It is restarted around each
        /// request, and its Elapsed handler calls request_all_code_nextAsync1.
        /// </summary>
        System.Timers.Timer m_timer_time_out = new System.Timers.Timer();
        /// <summary>
        /// Once a file is loaded in req_firstAsync, this timer restarts the whole candle scan from
        /// index 0 every 20 seconds.
        /// </summary>
        System.Timers.Timer m_timer = new System.Timers.Timer();
        /// <summary>
        /// Maps a bar's minute timestamp to the securities whose bar rose past the threshold, kept
        /// sorted by time. Nothing here clears it, so results build up across repeated scans, and
        /// Contains checks keep each security once per timestamp.
        /// </summary>
        SortedDictionary<DateTime, List<Security>> dic_result = new SortedDictionary<DateTime, List<Security>>();
        List<DateTime> list_already_time = new List<DateTime>();
        /// <summary>
        /// Guards the single attachment of m_timer_time_out's Elapsed handler. Without it, every
        /// pass through req_firstAsync would add another handler, and each elapse would start
        /// several next-requests.
        /// </summary>
        bool time_out_hooked;
        public WeiTuoTools()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns NaN when the field is absent or flagged IsBad, so callers can fall back to the
        /// close price. For example, a bar with no high field gives NaN here, and the caller then
        /// uses close as the high.
        /// </summary>
        public double get_value(Dictionary<Field, FieldValue> dic, QuoteField field)
        {
            FieldValue value;
            if (!dic.TryGetValue(field, out value) || value.IsBad)
            {
                return double.NaN;
            }

            return value.ValueAsDouble();
        }
        /// <summary>
        /// Loads codes if needed, then requests req_count one-minute candles for
        /// list_all_code[cur_index] and records rising bars in dic_result. Before returning it arms
        /// m_timer_time_out, whose handler hands the rest of the list to
        /// request_all_code_nextAsync1.
        /// </summary>
        private async Task req_firstAsync(int req_count)
        {
            if (list_all_code.Count == 0)
            {
                // If the dialog is cancelled, the list stays empty and the method leaves at the
                // Count check below.
                OpenFileDialog myReader = new OpenFileDialog();
                myReader.Title = "open text Files";
                myReader.DefaultExt = "txt";
                myReader.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                myReader.RestoreDirectory = true;
                if (myReader.ShowDialog().Value)
                {
                    using (FileStream fs = new FileStream(myReader.FileName, FileMode.Open))
                    {
                        using (StreamReader MyStreamReader = new StreamReader(fs, System.Text.Encoding.Default))
                        {
                            string s = (MyStreamReader.ReadToEnd());
                            if (string.IsNullOrEmpty(s)) return;
                            // Each CRLF-separated line must hold at least two characters: a
                            // two-letter market prefix followed by the code. A shorter line is
                            // skipped. A trailing line break leaves an empty last entry.
                            s = s.Replace("\r\n", "@");
                            foreach (string a in s.Split('@'))
                            {
                                if (a.Length < 2) continue;
                                // A line whose first two characters equal MainMarkets.Shanghai
                                // becomes a "USHD" security with the rest of the line as its code.
                                // Any other prefix, including one that is not recognised, becomes
                                // "USZD".
                                string market = a.Substring(0, 2);
                                string code = a.Substring(2);
                                if (market == MainMarkets.Shanghai)
                                {
                                    list_all_code.Add(new Security("USHD", code));
                                }
                                else
                                {
                                    list_all_code.Add(new Security("USZD", code));
                                }
                            }
                            // The interval is 20000 ms, and the timer keeps firing while AutoReset
                            // stays at its default. This block runs only while the list was empty,
                            // so the handler below is added once per loaded file.
                            m_timer.Interval = 20 * 1000;
                            m_timer.Stop();
                            m_timer.Start();
                            // System.Timers.Timer raises Elapsed on a pool thread, so the restart
                            // is marshalled onto the dispatcher. It resets cur_index to 0 and
                            // starts req_firstAsync again without awaiting it.
                            m_timer.Elapsed += delegate
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    cur_index = 0;

                                    req_firstAsync(req_count);
                                }), System.Windows.Threading.DispatcherPriority.Send);
                            };

                        }

                    }
                }
            }
            // Reached with an empty list after a cancelled dialog, an empty file, or a file whose
            // lines were all shorter than two characters.
            if (list_all_code.Count <= 0)
            {
                return;
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                tb.Text = "正在请求" + list_all_code[cur_index].Code;
            }), System.Windows.Threading.DispatcherPriority.Send);
            Security sec = (Security)list_all_code[cur_index];
            List<Field> request_fields = new List<Field> { QuoteFields.high, QuoteFields.low, QuoteFields.open, QuoteFields.close};
            // Requests forward-adjusted prices, with volume not excluded from the adjustment.
            RightArgs r = new RightArgs
            {
                Status = RightStatus.Forward,
                IsVolumeExclude = false,
            };
            var rsp1_v2 = await NewProtocol.DataCenter.RequestCandleV2(sec, Weldalio.Core.Periods.one_min, req_count,  "0", request_fields.ConverListFiled(), r);
            var rsp2_v2 = rsp1_v2;

            // Decoding the reply runs on the thread pool through Task.Run. dx.data holds one field
            // dictionary per bar.
            var dx = await System.Threading.Tasks.Task.Run(() => { return new CandleReplyDataV2(rsp2_v2, Weldalio.Core.Periods.one_min); });
            List<double> close_vect = new List<double>();
            List<DateTime> date_vect = new List<DateTime>();
            List<double> zhangdie = new List<double>();
            double pre = double.NaN;
            foreach (var o in dx.data)
            {
                // The bar time is a Unix timestamp, turned into a DateTime by the
                // UnixTimeStampToDateTime extension.
                var old_datetime = o[Weldalio.Core.QuoteFields.date_time].ValueAsInt64();
                var newTime = old_datetime.UnixTimeStampToDateTime();
                date_vect.Add(newTime);
                var high = get_value(o, QuoteFields.high);
                var low = get_value(o, QuoteFields.low);
                var open = get_value(o, QuoteFields.open);
                var close = get_value(o, QuoteFields.close);
                // Missing high, low or open fall back to close. Only close feeds the percentage
                // change below.
                high = double.IsNaN(high) ? close : high;
                low = double.IsNaN(low) ? close : low;
                open = double.IsNaN(open) ? close : open;
                // zhangdie is the percentage change from the previous bar's close, and NaN for the
                // first bar. Example: pre 10.00 and close 10.10 give (0.10 / 10.00) * 100 = 1.0. A
                // NaN close makes both its own change and the next bar's change NaN, because pre
                // carries the NaN forward.
                if (double.IsNaN(pre))
                    zhangdie.Add(double.NaN);
                else
                    zhangdie.Add(((close - pre) / pre) * 100);
                pre = close;
                close_vect.Add(close);
            }
            for (int i = 0; i < close_vect.Count; i++)
            {
                var t = date_vect[i];
                // The bar qualifies with a change of at least 0.9. A change of 1.0 qualifies and
                // 0.85 does not. i >= 1 leaves out the first bar, whose change is NaN anyway.
                if (!double.IsNaN(zhangdie[i]) && zhangdie[i] >= 0.9 && i >= 1 && zhangdie[i] >= 0.9)
                {
                    // Several securities can hit in the same minute and share one list. The
                    // Contains check stops a security from being added again when the 20-second
                    // rescan sees the same bar.
                    if (dic_result.TryGetValue(t, out List<Security> found))
                    {
                        if (!found.Contains(sec))
                        {
                            found.Add(sec);
                            dic_result[t] = found;
                        }
                    }
                    else
                    {
                        dic_result[t] = new List<Security> { sec };
                    }
                }
            }
            // The interval is 60 ms. Stop followed by Start restarts the countdown, so the next
            // security is requested about 60 ms after this one's results are stored.
            m_timer_time_out.Interval = 60 * 1;
            m_timer_time_out.Stop();
            m_timer_time_out.Start();
            if (!time_out_hooked)
            {
                time_out_hooked = true;
                // The handler stops the timer first, so one elapse yields one next-request.
                // request_all_code_nextAsync1 restarts the timer itself to keep the chain going.
                m_timer_time_out.Elapsed += delegate
                {
                    m_timer_time_out.Stop();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.request_all_code_nextAsync1(req_count);
                    }));
                };
            }
        }

        /// <summary>
        /// Moves cur_index forward, skipping entries whose Market is "USHA", and requests candles
        /// for that security. It records bars whose change is at least 1 and relies on
        /// m_timer_time_out to call it again. When the index runs past the end, it rebuilds lb from
        /// dic_result and returns without restarting the timer. The chain then waits for m_timer's
        /// next full rescan.
        /// </summary>
        public async Task request_all_code_nextAsync1(int req_count)
        {
            Security sec = list_all_code[cur_index];
            // The do-while advances at least once, so the security handled by the previous call is
            // not requested twice.
            do
            {
                cur_index++;
                if (cur_index >= list_all_code.Count)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        lb.Items.Clear();
                        // Lists every accumulated hit, newest timestamp first, keeping only those
                        // dated today. Each line is formatted as "HH:mm:ss", a tab, then the code.
                        // Because dic_result is not cleared, the list is rebuilt from all scans so
                        // far.
                        foreach (var d in dic_result.OrderByDescending(bs => bs.Key))
                        {
                            foreach (var it in d.Value)
                            {
                                if (d.Key.Date == DateTime.Today)
                                {
                                    ListBoxItem l = new ListBoxItem { Content = d.Key.ToString("HH:mm:ss") + "\t" + it.Code };
                                    // Double-clicking switches to PageNames.QuotationPage and then
                                    // executes keyboard_elf_result_cast with the captured
                                    // security. The foreach variable gives each item's handler its
                                    // own security.
                                    l.MouseDoubleClick += delegate (object sender, MouseButtonEventArgs e)
                                    {
                                        KeyboardElfResultCastArgs item = new KeyboardElfResultCastArgs
                                        {
                                            new_security = it,
                                            from_type = where_from_type.auto_chect_turnover_rate_for_security
                                        };
                                        ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                                        ConsoleCommands.keyboard_elf_result_cast.command.Execute(item, Application.Current.MainWindow);
                                    };
                                    lb.Items.Add(l);
                                }
                            }
                        }
                    }), System.Windows.Threading.DispatcherPriority.Send);

                    return;
                }
                sec = list_all_code[cur_index];
            } while (sec.Market == (Market)"USHA");
            if (cur_index < list_all_code.Count)
            {

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The status line shows the code and its zero-based position in the list.
                    tb.Text = "正在请求" + list_all_code[cur_index].Code + "  第" + cur_index + "个";
                }), System.Windows.Threading.DispatcherPriority.Send);
                // The timer is restarted before the await, so the next step is scheduled 60 ms
                // after this request is sent, not after its reply is stored.
                m_timer_time_out.Stop();
                m_timer_time_out.Start();
                List<Field> request_fields = new List<Field> { QuoteFields.high, QuoteFields.low, QuoteFields.open, QuoteFields.close };
                RightArgs r = new RightArgs
                {
                    Status = RightStatus.Forward,
                    IsVolumeExclude = false,
                };
                var rsp1_v2 = await NewProtocol.DataCenter.RequestCandleV2(sec, Weldalio.Core.Periods.one_min, req_count, "0", request_fields.ConverListFiled(), r);

                var rsp2_v2 = rsp1_v2;
                var dx = await System.Threading.Tasks.Task.Run(() => { return new CandleReplyDataV2(rsp2_v2, Weldalio.Core.Periods.one_min); });
                List<double> close_vect = new List<double>();
                List<DateTime> date_vect = new List<DateTime>();
                List<double> zhangdie = new List<double>();
                List<double> low_price = new List<double>();
                double pre = double.NaN;
                foreach (var o in dx.data)
                {
                    var old_datetime = o[Weldalio.Core.QuoteFields.date_time].ValueAsInt64();
                    var newTime = old_datetime.UnixTimeStampToDateTime();
                    date_vect.Add(newTime);
                    var high = get_value(o, QuoteFields.high);
                    var low = get_value(o, QuoteFields.low);
                    var open = get_value(o, QuoteFields.open);
                    var close = get_value(o, QuoteFields.close);
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;
                    low_price.Add(low);
                    if (double.IsNaN(pre))
                        zhangdie.Add(double.NaN);
                    else
                        zhangdie.Add(((close - pre) / pre) * 100);
                    pre = close;
                    close_vect.Add(close);
                }
                for (int i = 0; i < close_vect.Count; i++)
                {
                    var t = date_vect[i];
                    // Because the last term needs at least 1, a bar passes only with a change of 1
                    // or more. A change of 0.95 passes the 0.9 test but fails here.
                    if (!double.IsNaN(zhangdie[i]) && zhangdie[i] >= 0.9 && i >= 1 && zhangdie[i] >= 1)
                    {
                        if (dic_result.TryGetValue(t, out List<Security> found))
                        {
                            if (!found.Contains(sec))
                            {
                                found.Add(sec);
                                dic_result[t] = found;
                            }
                        }
                        else
                        {
                            dic_result[t] = new List<Security> { sec };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the candle scan from the first code with 100 bars per request. The returned task
        /// is not awaited.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            cur_index = 0;
            req_firstAsync(100);
        }

        /// <summary>
        /// Starts the Level2 order scan from the first code.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            cur_index = 0;
            request_orderAsync();

        }
        /// <summary>
        /// Loads codes if needed, then requests the latest Level2 order data for
        /// list_all_code[cur_index]. It passes the reply to OnWeiTuoCacheReply, and from there
        /// InitAllData advances cur_index and calls this method again for the next security. The
        /// chain ends once cur_index reaches Count.
        /// </summary>
        private async Task request_orderAsync()
        {
            if (list_all_code.Count == 0)
            {
                OpenFileDialog myReader = new OpenFileDialog();
                myReader.Title = "open text Files";
                myReader.DefaultExt = "txt";
                myReader.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                myReader.RestoreDirectory = true;
                if (myReader.ShowDialog().Value)
                {
                    using (FileStream fs = new FileStream(myReader.FileName, FileMode.Open))
                    {
                        using (StreamReader MyStreamReader = new StreamReader(fs, System.Text.Encoding.Default))
                        {
                            string s = (MyStreamReader.ReadToEnd());
                            if (string.IsNullOrEmpty(s)) return;
                            s = s.Replace("\r\n", "@");
                            foreach (string a in s.Split('@'))
                            {
                                if (a.Length < 2) continue;
                                string market = a.Substring(0, 2);
                                string code = a.Substring(2);
                                if (market == MainMarkets.Shanghai)
                                {
                                    list_all_code.Add(new Security("USHD", code));
                                }
                                else
                                {
                                    list_all_code.Add(new Security("USZD", code));
                                }
                            }
                        }
                    }
                }
            }
            if (list_all_code.Count <= 0)
            {
                return;
            }
            this.Dispatcher.Invoke(new Action(delegate
            {
                tb.Text = "正在请求" + list_all_code[cur_index].Code;
            }), System.Windows.Threading.DispatcherPriority.Send);
            Security sec = (Security)list_all_code[cur_index];
            var response = await NewProtocol.DataCenter.RequestLevel2OredrV2(sec, new List<QuoteField> { QuoteFields.latest });
            Weldalio.Core.Level2OrderData reply = new Level2OrderData(response);
            this.OnWeiTuoCacheReply(sec, reply);
        }
        /// <summary>
        /// A null reply returns before InitAllData, so cur_index does not advance and the order
        /// chain stops at this security.
        /// </summary>
        public void OnWeiTuoCacheReply(Security sec, Level2OrderData reply)
        {
            if (reply == null)
                return;
            List<Dictionary<Field, FieldValue>> order_list_data = reply.data;

            InitAllData(sec, order_list_data, false);
        }

        object _sync = new object();
        /// <summary>
        /// One BidData per distinct price on each side. A level is found by exact equality of the
        /// double price.
        /// </summary>
        List<BidData> _AllBuyList = new List<BidData>();
        List<BidData> _AllSellList = new List<BidData>();
        /// <summary>
        /// Walks the order rows in order. It adds each row's unit volume to the buy or sell level
        /// at its price and keeps a running money total per minute. The first minute whose total
        /// passes the threshold lists the security and stops reading the reply. Afterwards, whether
        /// or not an exception occurred, it advances cur_index and requests the next security.
        /// </summary>
        public void InitAllData(Security security, List<Dictionary<Field, FieldValue>> data, bool IsInvoke = true)
        {
            try
            {
                // Buy and sell levels are shared by all scanned securities, the minute totals
                // start afresh for each reply, and the lock guards them.
                lock (_sync)
                {
                    dic_time_to_money.Clear();
                    foreach (Dictionary<Field, FieldValue> fieldValues in data)
                    {
                        // The indexer throws if a field is missing. The empty catch then skips the
                        // rest of the reply, and the code after it still moves on to the next
                        // security.
                        int volclass = fieldValues[QuoteFields.volclass].ValueAsInt32();
                        double latest = fieldValues[QuoteFields.latest].ValueAsDouble();
                        int volume = fieldValues[QuoteFields.transaction_volume].ValueAsInt32();
                        // Integer division truncates. With a ShareCountPerUnit of 100, a volume of
                        // 250 gives 2.
                        int real_volume = volume / (int)security.Market.Info.ShareCountPerUnit;
                        var t = fieldValues[QuoteFields.trade_time].ValueAsInt64();
                        long orderNumb = fieldValues[QuoteFields.date_time].ValueAsInt64();
                        var time = t.to_datetime();
                        // volclass is read as bit flags: bit 0 marks a buy and bit 1 a sell. If
                        // both bits are set, the buy branch wins because it is tested first. With
                        // neither set, the row is only logged, but it still counts toward the
                        // minute total below.
                        if ((volclass & 0x00000001) != 0)//b   
                        {                            
                            BidData lump = _AllBuyList.Find(i => i.Price == latest);
                            if (lump != null)
                            {
                                lump.Volume += real_volume;
                            }
                            else
                            {
                                BidData bd = new BidData(real_volume, latest);
                                _AllBuyList.Add(bd);
                            }
                        }
                        else if ((volclass & 0x00000002) != 0)//s
                        {
                            BidData lump = _AllSellList.Find(i => i.Price == latest);
                            if (lump != null)
                            {
                                lump.Volume += real_volume;
                            }
                            else
                            {
                                BidData bd = new BidData(real_volume, latest);
                                _AllSellList.Add(bd);
                            }
                        }
                        else
                        {
                            Logger.Info("time=" + time.ToString("yyyy/MM/dd/HH:mm:ss") + "volclass=" + volclass + "volume=" + real_volume + "latest=" + latest, true);
                        }

                        // A separate BidData per row, used only for its Money value toward the
                        // minute total. The aggregated levels above are not touched by it.
                        BidData bid = new BidData(real_volume, latest);
                        bid.OringinVolume = volume;
                        bid.Volclass = volclass;
                        bid.LongTime = t;
                        bid.OrderNumb = orderNumb;
                        // Truncates to the minute, so 09:31:45 and 09:31:02 both fall into the
                        // 09:31:00 bucket.
                        var newtime = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
                        double cur_money = 0;
                        if (dic_time_to_money.TryGetValue(newtime, out double found))
                        {
                            dic_time_to_money[newtime] = found + bid.Money;
                            cur_money = found + bid.Money;
                        }
                        else
                        {
                            dic_time_to_money[newtime] = bid.Money;
                            cur_money = bid.Money;
                        }
                        // cur_money is the minute's running total, including the order that
                        // opens a new minute bucket.
                        if (cur_money > 9000000)
                        {
                            // Adds one list line for this minute and security. The break leaves
                            // the row loop, so a reply lists a security at most once, and the rows
                            // after it are not added to the buy and sell levels.
                            this.Dispatcher.Invoke(new Action(() =>
                             {
                                 var ab = new ListBoxItem { Content = newtime.ToString("HH:mm:ss") + "\t" + security.Code };
                                 ab.MouseDoubleClick += delegate (object sender, MouseButtonEventArgs e)
                                 {
                                     KeyboardElfResultCastArgs item = new KeyboardElfResultCastArgs
                                     {
                                         new_security = security,
                                         from_type = where_from_type.auto_chect_turnover_rate_for_security
                                     };
                                     ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                                     ConsoleCommands.keyboard_elf_result_cast.command.Execute(item, Application.Current.MainWindow);
                                 };
                                 lb.Items.Add(ab);

                             }), System.Windows.Threading.DispatcherPriority.Send);
                            break;
                        }
                    }
                }
            }
            catch
            { }
            // Runs after the lock is released. When cur_index reaches Count, the chain stops and
            // tb keeps the last status text.
            cur_index++;
            if (cur_index < list_all_code.Count)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    tb.Text = "正在请求" + list_all_code[cur_index].Code + "  第" + cur_index + "个";
                }), System.Windows.Threading.DispatcherPriority.Send);
                // Not awaited. The next request starts and returns at its first await, so the call
                // chain grows one security at a time rather than all at once.
                request_orderAsync();
            }
        }
        /// <summary>
        /// Keys already listed in push mode, built from the "HH:mm" time, a tab and the code. They
        /// stop the same security from being listed twice in one minute, and Button_Click_2 clears
        /// them.
        /// </summary>
        List<string> already_key = new List<string>();
        /// <summary>
        /// Push-mode securities. After the first successful load it refers to the same list object
        /// as list_all_code.
        /// </summary>
        List<Security> securities = new List<Security>();
        List<QuoteField> list_f = new List<QuoteField> { QuoteFields.date_time, QuoteFields.latest, QuoteFields.transaction_amount };
        List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// Per security, the cumulative amount gained between the previous minute's baseline and
        /// the first push of the new minute.
        /// </summary>
        Dictionary<Security, double> dic_last_amount = new Dictionary<Security, double>();
        /// <summary>
        /// Per security, the latest cumulative transaction_amount seen within the current minute.
        /// </summary>
        Dictionary<Security, double> dic_last_all_amount = new Dictionary<Security, double>();
        /// <summary>
        /// Per security, the current minute as "HH:mm" paired with the cumulative amount used as
        /// that minute's baseline.
        /// </summary>
        Dictionary<Security, KeyValuePair<string, double>> dic_new_amount = new Dictionary<Security, KeyValuePair<string, double>>();
        /// <summary>
        /// Clears the list and the listed keys. It loads codes only while securities is empty, then
        /// subscribes to trend pushes for every security. A later click skips the dialog and calls
        /// PushCode for every security again.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            lb.Items.Clear();
            already_key.Clear();
            if (securities.Count == 0)
            {
                OpenFileDialog myReader = new OpenFileDialog();
                myReader.Title = "open text Files";
                myReader.DefaultExt = "txt";
                myReader.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                myReader.RestoreDirectory = true;
                if (myReader.ShowDialog().Value)
                {
                    using (FileStream fs = new FileStream(myReader.FileName, FileMode.Open))
                    {
                        using (StreamReader MyStreamReader = new StreamReader(fs, System.Text.Encoding.Default))
                        {
                            string s = (MyStreamReader.ReadToEnd());
                            if (string.IsNullOrEmpty(s)) return;
                            s = s.Replace("\r\n", "@");
                            foreach (string a in s.Split('@'))
                            {
                                if (a.Length < 2) continue;
                                string market = a.Substring(0, 2);
                                string code = a.Substring(2);
                                // Push mode also skips lines whose code part is shorter than two
                                // characters, so a line of three characters is dropped.
                                if (code.Length < 2) continue;
                                if (market == MainMarkets.Shanghai)
                                {
                                    list_all_code.Add(new Security("USHD", code));
                                }
                                else
                                {
                                    list_all_code.Add(new Security("USZD", code));
                                }
                            }
                        }
                    }
                }
            }
            if (list_all_code.Count <= 0)
            {
                return;
            }
            securities = list_all_code;
            foreach (var security in securities)
            {
                PushCode(security);
            }
        }
        /// <summary>
        /// Money per minute for the Level2 reply being processed. InitAllData clears it at the
        /// start of each reply.
        /// </summary>
        Dictionary<DateTime, double> dic_time_to_money = new Dictionary<DateTime, double>();
        /// <summary>
        /// Subscribes to trend pushes for one security under the job name "weituotools_push"
        /// followed by its code. A null job gets no handler and is not kept.
        /// </summary>
        private void PushCode(Security security)
        {
            DataPushJob job = Weldalio.Core.DataCenterExtension.SubscribeTrendV2(NewProtocol.DataCenter, "weituotools_push" + security.Code, security, list_f);
            if (job != null)
            {
                job.Pushed += new PushedEventHandler<DataResponse>(this.on_pushed);
                push_jobs.Add(job);
            }
        }

        /// <summary>
        /// Flags a security when its cumulative transaction amount rises by more than 4700000
        /// within one minute, but only if the previous minute's gain was at most 5000000. Example:
        /// a baseline of 100M at 09:31, a push at 09:32 of 106M (last gain 6M, baseline becomes the
        /// last 09:31 value of 105M), then 111M at 09:32. The gain is 6M, but the last gain of 6M
        /// is above 5M, so nothing is listed.
        /// </summary>
        public void on_pushed(DataPushJob push_job, DataResponse replied)
        {
            try
            {
                Security sec;
                // Reads only the first data point of each push. Any exception, such as an
                // unexpected response type, is swallowed and the push is ignored.
                TrendPushDataV2 r = new TrendPushDataV2(replied as DataResponseV2);
                var dic = r.data[0].field_values;
                sec = r.FullCode;
                if (dic.TryGetValue(QuoteFields.transaction_amount, out FieldValue k))
                {
                    var money = k.ValueAsDouble();
                    if (!double.IsNaN(money))
                    {
                        dic.TryGetValue(QuoteFields.date_time, out FieldValue d);
                        var dateTime = d.ValueAsInt64().UnixTimeStampToDateTime();
                        var strTime = dateTime.ToString("HH:mm");
                        if (dic_new_amount.TryGetValue(sec, out KeyValuePair<string, double> old_m))//今天找到过
                        {
                            if (old_m.Key != strTime)//比较过，分钟数已经不是同一个了
                            {
                                // On the first push of a new minute, the gain since the old
                                // baseline is stored. The new baseline is the last cumulative
                                // value seen in the previous minute, or the current value if none
                                // was seen.
                                dic_last_amount[sec] = (money - old_m.Value);
                                if (dic_last_all_amount.TryGetValue(sec, out double last_all))
                                {
                                    dic_new_amount[sec] = new KeyValuePair<string, double>(strTime, last_all);
                                }
                                else
                                {
                                    dic_new_amount[sec] = new KeyValuePair<string, double>(strTime, money);
                                }
                            }
                            else//比较过，分钟数仍然是同一个
                            {
                                dic_last_all_amount[sec] = money;
                                if ((money - old_m.Value) > 4700000)
                                {
                                    // With no recorded previous-minute gain, the security cannot
                                    // be flagged yet, because that gain only exists after a minute
                                    // change.
                                    if (!dic_last_amount.TryGetValue(sec, out double last_min) || last_min > 5000000) return;
                                    var strkey = strTime + "\t" + sec.Code;
                                    if (already_key.Contains(strkey)) return;
                                    // Invoke is synchronous, so the key is in already_key before a
                                    // later push for the same minute is checked.
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        ListBoxItem a = new ListBoxItem { Content = strkey };
                                        lb.Items.Add(a);
                                        a.MouseDoubleClick += delegate (object sender, MouseButtonEventArgs e)
                                        {
                                            KeyboardElfResultCastArgs item = new KeyboardElfResultCastArgs
                                            {
                                                new_security = sec,
                                                from_type = where_from_type.auto_chect_turnover_rate_for_security
                                            };
                                            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(item, Application.Current.MainWindow);
                                        };
                                        already_key.Add(strkey);
                                        // Scrolls to the newest line so fresh hits stay in view.
                                        lb.ScrollIntoView(lb.Items[lb.Items.Count - 1]);
                                    }));
                                }
                            }
                        }
                        else
                        {
                            // The first push for a security only sets its baseline and is not
                            // compared.
                            dic_new_amount.Add(sec, new KeyValuePair<string, double>(strTime, money));
                        }
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Starts the DMI scan from the first code, on a cleared list.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            lb.Items.Clear();
            cur_index = 0;
            request_orderAsync1();
        }
        /// <summary>
        /// Loads codes if needed, shows the first code, and starts the Request1Async chain. The
        /// chain advances through on_replied_latest.
        /// </summary>
        private async Task request_orderAsync1()
        {
            if (list_all_code.Count == 0)
            {
                OpenFileDialog myReader = new OpenFileDialog();
                myReader.Title = "open text Files";
                myReader.DefaultExt = "txt";
                myReader.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                myReader.RestoreDirectory = true;
                if (myReader.ShowDialog().Value)
                {
                    using (FileStream fs = new FileStream(myReader.FileName, FileMode.Open))
                    {
                        using (StreamReader MyStreamReader = new StreamReader(fs, System.Text.Encoding.Default))
                        {
                            string s = (MyStreamReader.ReadToEnd());
                            if (string.IsNullOrEmpty(s)) return;
                            s = s.Replace("\r\n", "@");
                            foreach (string a in s.Split('@'))
                            {
                                if (a.Length < 2) continue;
                                string market = a.Substring(0, 2);
                                string code = a.Substring(2);
                                if (market == MainMarkets.Shanghai)
                                {
                                    list_all_code.Add(new Security("USHD", code));
                                }
                                else
                                {
                                    list_all_code.Add(new Security("USZD", code));
                                }
                            }
                        }
                    }
                }
            }
            if (list_all_code.Count <= 0)
            {
                return;
            }
            this.Dispatcher.Invoke(new Action(delegate
            {
                tb.Text = "正在请求" + list_all_code[cur_index].Code;
            }), System.Windows.Threading.DispatcherPriority.Send);
            Request1Async();

        }
        /// <summary>
        /// Forward price adjustment, used for every DMI candle request.
        /// </summary>
        public RightArgs right_opt = new RightArgs
        {
            Status = RightStatus.Forward,
            IsVolumeExclude = false,
        };
        /// <summary>
        /// Seven fields are requested. on_replied_latest reads only high, low, open, close and
        /// date_time.
        /// </summary>
        List<Field> request_fields = new List<Field> { QuoteFields.transaction_volume, QuoteFields.transaction_amount, QuoteFields.turnover_rate, QuoteFields.high, QuoteFields.low, QuoteFields.open, QuoteFields.close };
        /// <summary>
        /// Requests 100 one-minute candles for the current security. Unlike the other modes, it
        /// decodes the reply on the calling context, then passes it to on_replied_latest, which
        /// advances cur_index and calls this method again.
        /// </summary>
        private async Task Request1Async()
        {
            Security sec = list_all_code[cur_index];
            var rsp1_v2 = await NewProtocol.DataCenter.RequestCandleV2(sec, Weldalio.Core.Periods.one_min, 100, "0", request_fields.ConverListFiled(), right_opt);
            var data_ = new Weldalio.Core.CandleReplyDataV2(rsp1_v2, Weldalio.Core.Periods.one_min);
            this.on_replied_latest(data_);
        }

        private void on_replied_latest(CandleReplyDataV2 replied)
        {
            var data_ = replied;
            // An empty reply lists nothing, and cur_index still moves on to the next
            // security.
            if (data_.data != null && data_.data.Count > 0)
            {
                List<double> close_vect = new List<double>();
                List<CandlePoint> candle_data = new List<CandlePoint>();
                foreach (var o in data_.data)
                {
                    // The indexer throws if a field is missing. Nothing catches it, so the
                    // exception ends the unawaited task and the scan stops at this security.
                    double high = o[QuoteFields.high].ValueAsDouble();
                    double low = o[QuoteFields.low].ValueAsDouble();
                    double open = o[QuoteFields.open].ValueAsDouble();
                    double close = o[QuoteFields.close].ValueAsDouble();
                    bool is_daylight = false;
                    // With source_zone -28800 and no daylight flag, to_datetime adds 28800
                    // seconds, eight hours, to the UTC time.
                    int source_zone = -28800;
                    DateTime time = to_datetime((long)o[QuoteFields.date_time].value, source_zone, is_daylight);
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;
                    CandlePoint c = new CandlePoint(time, high, low, open, close, 0);
                    close_vect.Add(close);
                    candle_data.Add(c);
                }
                List<double> di1 = new List<double>();
                List<double> di2 = new List<double>();
                List<double> adx = new List<double>();
                List<double> adxr = new List<double>();
                // Uses 7 bars for the directional sums and 10 for smoothing the ADX.
                this.get_dmi_data(candle_data, di1, di2, adx, adxr, 7, 10);
                // Looks at the last five DMI points, newest first, and stops at index 0 when there
                // are fewer. When cb is checked it tests di2 >= 50, otherwise di1 >= 50. A NaN
                // value fails both tests. The first hit lists the security and breaks, so a
                // security is listed at most once per reply.
                for (int i = di1.Count - 1; i >= di1.Count - 5 && i >= 0; i--)
                {
                    if ((cb.IsChecked.Value && di2[i] >= 50) || ((cb.IsChecked == false) && di1[i] >= 50))
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            // The security is read inside the synchronous Invoke while cur_index
                            // still points at it. The double-click handler then keeps that
                            // security even after cur_index moves on.
                            var hit_sec = list_all_code[cur_index];
                            var lbi = new ListBoxItem { Content = hit_sec.Code };
                            lbi.MouseDoubleClick += delegate (object sender, MouseButtonEventArgs e)
                            {
                                KeyboardElfResultCastArgs item = new KeyboardElfResultCastArgs
                                {
                                    new_security = hit_sec,
                                    from_type = where_from_type.auto_chect_turnover_rate_for_security
                                };
                                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                                ConsoleCommands.keyboard_elf_result_cast.command.Execute(item, Application.Current.MainWindow);
                            };
                            lb.Items.Add(lbi);
                        }), System.Windows.Threading.DispatcherPriority.Send);
                        break;
                    }
                }

            }

            // Advances whether or not there was a hit or any data. Past the end, the chain stops
            // and tb shows the last code requested.
            cur_index++;
            if (cur_index >= list_all_code.Count)
                return;
            this.Dispatcher.Invoke(new Action(() =>
            {
                tb.Text = "正在请求" + list_all_code[cur_index].Code;
            }), System.Windows.Threading.DispatcherPriority.Send);
            Request1Async();

        }
        /// <summary>
        /// Adds the timestamp in seconds to the UTC epoch, then shifts by -timezone seconds, plus
        /// 3600 more when isdaylight is set. The Kind stays Utc. Example: timezone -28800 and
        /// isdaylight false give a shift of +28800 seconds.
        /// </summary>
        public DateTime to_datetime(long timestamp, int timezone, bool isdaylight)
        {
            DateTime dt_1970 = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);
            DateTime newTime = dt_1970.AddSeconds(timestamp);

            int n = -timezone + (isdaylight ? 60 * 60 : 0);
            return newTime.AddSeconds(n);
        }

        /// <summary>
        /// Computes DMI lines from the candles. result_di1 and result_di2 get one value per candle,
        /// and result_adx gets whatever formulas.moving_average returns for DX. result_adxr gets
        /// one value per ADX entry. It returns true on every path.
        /// </summary>
        public bool get_dmi_data(List<CandlePoint> vect_close_price, List<double> result_di1, List<double> result_di2, List<double> result_adx, List<double> result_adxr, int long_N, int long_M)
        {
            int c = vect_close_price.Count;
            List<double> vect_close = new List<double>();
            List<double> high_vect = new List<double>();
            List<double> hd_para = new List<double>();
            List<double> ld_para = new List<double>();
            foreach (CandlePoint v in vect_close_price)
            {
                vect_close.Add(v.close);
            }
            formulas.moving_average(vect_close, long_N);
            for (int i = 0; i < c; i++)
            {
                double high_fn = vect_close_price[i].high; //第N天的最高价格
                double low_fn = vect_close_price[i].low; //第N天的最低价格。
                // Uses the previous bar, or the bar itself for i = 0. For the first bar, hd and ld
                // are therefore 0, since its own high minus its own high is 0.
                double M = vect_close_price[(i - 1) < 0 ? 0 : (i - 1)].close;
                double h_price_recently = vect_close_price[(i - 1) < 0 ? 0 : (i - 1)].high; //前一天的最高价格。
                double l_price_recently = vect_close_price[(i - 1) < 0 ? 0 : (i - 1)].low;

                double p1 = Math.Abs(high_fn - M);
                double p2 = Math.Abs(low_fn - M);


                // The true range is the largest of high minus low, |high − previous close| and
                // |low − previous close|. Example: high 10.5, low 10.0 and previous close 9.8 give
                // max(0.5, 0.7, 0.2) = 0.7.
                double tr_ = Math.Max(Math.Max((high_fn - low_fn), p1), p2);
                high_vect.Add(tr_);

                double h_fn_m_1 = high_fn - h_price_recently;
                double l_m_1_fn = l_price_recently - low_fn;
                // The up move is kept only when it is positive and exceeds the down move by more
                // than 1e-8; ld is the mirror case. Example: an up move of 0.3 and a down move of
                // 0.1 give hd 0.3 and ld 0. Equal moves give 0 for both.
                double hd = ((h_fn_m_1 > 0)&&get_hd_value(h_fn_m_1,l_m_1_fn)) ? h_fn_m_1 : 0;
                double ld = ((l_m_1_fn > 0) && get_hd_value(l_m_1_fn, h_fn_m_1)) ? l_m_1_fn : 0;


                hd_para.Add(hd);
                ld_para.Add(ld);
            }

            for (int i = 0; i < c; i++)
            {
                double sum_h = formulas.Calc_Sum(high_vect, long_N, i);
                double sum_hd = formulas.Calc_Sum(hd_para, long_N, i);
                double sum_ld = formulas.Calc_Sum(ld_para, long_N, i);
                // DI is 100 times the windowed directional sum over the windowed true-range sum. A
                // window where both sums are 0 gives NaN.
                result_di1.Add((sum_hd * 100) / sum_h);
                result_di2.Add((sum_ld * 100) / sum_h);
            }

            List<double> vect_dx = new List<double>();
            List<double> vect_adx = new List<double>();
            for (int i = 0; i < result_di1.Count; i++)
            {
                double v1 = result_di1[i];
                double v2 = result_di2[i];
                // DX = |DI2 − DI1| / (DI1 + DI2) × 100. Example: DI1 30 and DI2 10 give 20 / 40 ×
                // 100 = 50. When both are 0, DX is NaN.
                double result_dx = Math.Abs((v2 - v1) / (v1 + v2) * 100);
                vect_dx.Add(result_dx);
            }
            var valll = formulas.moving_average(vect_dx, long_M);
            foreach (var va in valll)
            {
                result_adx.Add(va);
            }


            for (int i = 0; i < result_adx.Count; i++)
            {
                // ADXR averages each ADX value with the one long_M entries earlier, with the index
                // clamped to 0. With long_M 10, i = 15 uses adx[5] and i = 3 uses adx[0].
                double result = result_adx[(i - long_M) < 0 ? 0 : (i - long_M)];
                result_adxr.Add((result_adx[i] + result) / 2);
            }
            return true;
        }
        /// <summary>
        /// Returns true only when v1 exceeds v2 by more than 1e-8. A difference within 1e-8, or a
        /// smaller v1, gives false, so 0.30 against 0.10 is true and 0.10 against 0.10 is false.
        /// </summary>
        private bool get_hd_value(double v1,double v2)
        {
            if (Math.Abs(v1 - v2) < 0.00000001)
            {
                return false;
            }
            else
            {                
                if ((v1 - v2) > 0.00000001)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
