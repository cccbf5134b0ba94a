/*
 * A WPF control that runs four scans over lists of securities and writes the hits into text boxes
 * and list controls. Each "All" method requests a sorted block listing, then awaits a per-security
 * method in sequence, pausing with Thread.Sleep and posting status text through the Dispatcher.
 * The per-security methods cover research-report EPS figures scaled by total share capital, counts
 * of distinct trade IDs, a running per-time value cached on disk for each day, and one-minute
 * candle highs. Two timers repeat the kezhuan_bonds scans. The scans share a name cache, a list of
 * securities with empty replies, a right-click block list and a table of stored highs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Threading;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    /// <summary>
    /// researchreportselector.xaml 的交互逻辑
    /// </summary>
    public partial class ResearchReportSelector : UserControl
    {
        public ResearchReportSelector()
        {
            // The date picker defaults to today because StartSelectAsync and StartDiffAsync read
            // SelectedDate.Value, and that would throw if no date were set.
            InitializeComponent();
            this.datePicker.SelectedDate =  DateTime.Today;

            // Elapsed runs on a thread-pool thread. The handler stops the timer, and
            // StartKZZDiffAllAsync starts it again only when a run reaches its end, so a new run
            // begins about 8 s after the last one finished rather than every 8 s.
            timer.Elapsed += (se, e) =>
            {
                timer.Stop();
                this.StartKZZDiffAllAsync(20);
            };
            // Passing true as from_timer makes StartKlineAsync keep the stored LastCount instead
            // of reading the tbCount text box.
            timerKline.Elapsed += (se, e) =>
            {
                timerKline.Stop();
                this.StartKzzKLineAllAsync(30,true);
            };
        }

        /// <summary>
        /// These are the trade-detail fields that StartDiffAsync requests for the selected date.
        /// </summary>
        private List<QuoteField> request_fileds = new List<QuoteField>() { QuoteFields.date_time, 
            QuoteFields.trade_time, QuoteFields.latest, QuoteFields.volclass, QuoteFields.transaction_volume, QuoteFields.latest_transaction_volume };
        /// <summary>
        /// This list collects securities whose transaction-detail or candle reply came back empty.
        /// StartDiffAllAsync replaces it at the start of a run and retries its contents at the end.
        /// Add calls lock unRequsetLock because several scans can add to it.
        /// </summary>
        private List<Security> unRequsetList = new List<Security>();
        private readonly object unRequsetLock = new object();
        /// <summary>
        /// This single-field request fills DicName with display names for bond listings.
        /// </summary>
        private List<QuoteField> request_name = new List<QuoteField>() { QuoteFields.security_name };

        /// <summary>
        /// The scan is started without awaiting the returned Task, so the click handler returns at
        /// once.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            StartSelectAllAsync();

        }

        /// <summary>
        /// The sort arguments ask for rows 0 to 9999 sorted by rise_percentage in descending order.
        /// The sh_a block is scanned first, then sz_a. One counter runs across both blocks, so the
        /// status numbering continues from the first block into the second.
        /// </summary>
        private async Task StartSelectAllAsync()
        {

            var args = new Weldalio.Core.SortArgs(0, 9999, Weldalio.Core.SortOrder.Desc, QuoteFields.rise_percentage, ExcludeOption.None);

            var protocol = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.sh_a.id, args);
            var reply = new SortedCollectionReplyData(protocol, args);
            int count = 1;
            foreach (var sec in reply.securities)
            {
                // Only sh_a codes that begin with "688" are skipped; the sz_a loop below has no
                // such filter.
                if (sec.Code.ToString().IndexOf("688") != 0)
                {
                    await StartSelectAsync(sec);
                    Thread.Sleep(150);
                    // Invoke is synchronous and the lambda captures count itself, so the status
                    // shows the value before the increment. For example, the first request shows
                    // 1.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.tbState.Text = string.Format("正在请求第{0}个数据，{1}", count, sec.Code.ToString());
                    }));

                    count++;
                }

            }
            protocol = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.sz_a.id, args);
            reply = new SortedCollectionReplyData(protocol, args);
            foreach (var sec in reply.securities)
            {
                    await StartSelectAsync(sec);
                    Thread.Sleep(150);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.tbState.Text = string.Format("正在请求第{0}个数据，{1}", count, sec.Code.ToString());
                    }));

                    count++;

            }


        }

        /// <summary>
        /// This method requests advtise-type news items for one security and parses the JSON
        /// embedded in each item's properties text. For every report published on or after the
        /// picked date it rebuilds the url and, when EPS figures are present, writes a line of EPS
        /// values scaled by total capital. A failure in one item is caught by the inner catch, and
        /// the loop moves on to the next item.
        /// </summary>
        private async Task StartSelectAsync(Security sec)
        {
            var title_info = await NewsCenter.Instanse.RequestSecurityInfoNews(InfoType.advtise, sec);
            List<InfoReplyDataItem> list_data = title_info.data;

            var datalist = new List<DataHeader>();
            try
            {
                foreach (var c in list_data)
                {
                  try
                  {
                    // Only the first item is checked for a "head" object. When one is found, the
                    // header list is read and that item is skipped with continue. Otherwise a
                    // fixed key/label list is built, and the first item falls through to be
                    // handled like any report.
                    if (c.Equals(list_data[0]))
                    {
                        var data = list_data[0];
                        string sprop = data.properties;
                        // The match of . stops at a line end, so each match is one "\ninfo=..."
                        // line. The loop keeps only the last one. For example, "a=1\ninfo={...}"
                        // leaves "{...}". With no match, the whole properties text is parsed.
                        foreach (var o in Regex.Matches(sprop, "\\ninfo=.*"))
                        {
                            sprop = ((Match)o).Value.Replace("\ninfo=", "");
                        }
    
                        using (JsonDocument jsonDocument = JsonDocument.Parse(sprop))
                        {
                            JsonElement root = jsonDocument.RootElement;
                            JsonElement headerElement;

                            if (root.TryGetProperty("head", out headerElement))
                            {
                                var headerStr = headerElement.ToString();
                                var head1 = JsonSerializer.Deserialize<List<DataHeader>>(headerStr);
                                continue;
                            }

                            var receiveData = new List<DataHeader>
                            {
                                new DataHeader() { key = "title", name = "标题" },
                                new DataHeader() { key = "org_info", name = "研究机构" },
                                new DataHeader() { key = "res_info", name = "研究员" },
                                new DataHeader() { key = "grade_info", name = "评级" },
                                new DataHeader() { key = "pre_year_eps", name = "去年每股收益" },
                                new DataHeader() { key = "now_year_eps", name = "今年每股收益" },
                                new DataHeader() { key = "next_year_eps", name = "明年每股收益" },
                                new DataHeader() { key = "target_price", name = "预期价" },
                                new DataHeader() { key = "publish_date", name = "日期" }
                            };
                        }
                    }
                    var sInfo = c.properties;
                    foreach (var o in Regex.Matches(sInfo, "\\ninfo=.*"))
                    {
                        sInfo = ((Match)o).Value.Replace("\ninfo=", "");
                    }
                    // This is the same "\ninfo=" extraction as above. A non-JSON payload, or a
                    // mismatched field type such as a string where int news_id is expected, throws
                    // here, and the report is skipped.
                    AfterHeader rstr1 = JsonSerializer.Deserialize<AfterHeader>(sInfo);

                    var url = c.url;

                    // If res_info is absent, reading tip throws and the report is skipped. Commas
                    // in tip become line breaks.
                    var tip = rstr1.res_info.tip;
                    if (tip != null && tip != "")
                    {
                        var newtip = tip.Replace(",", "\n");
                        rstr1.res_info.tip = newtip;
                    }

                    //匹配模式
                    string pattern = "\\/\\d+";
                    string strRst = string.Empty;
                    List<string> rlist = new List<string>();


                    //加/\\d获取斜杆+数字,去掉斜杆
                    foreach (object obj in System.Text.RegularExpressions.Regex.Matches(url, pattern))
                    {
                        // Each "/digits" match is stored without its slash. For example,
                        // ".../12345/678.html" gives rlist ["12345", "678"].
                        strRst = ((System.Text.RegularExpressions.Match)obj).Value.Replace("/", "");
                        rlist.Add(strRst);
                    }


                    // Reports dated before the picked date are skipped. SelectedDate is the start
                    // of the picked day, so reports from that day onward pass.
                    Int64 publish_date = Convert.ToInt64(rstr1.publish_date);
                    var dt = Sdk.Misc.converter.to_datetime(publish_date);
                    if (!(dt < datePicker.SelectedDate))
                    {
                        dt = Sdk.Misc.converter.to_datetime(publish_date);
                        var date = dt.ToString("yyyy-MM-dd");


                        dt = Sdk.Misc.converter.to_datetime(publish_date);
                        var date1 = dt.ToString("yyyyMMdd");
                        string news_id = rstr1.news_id.ToString();


                        Dictionary<string, string> dic = new Dictionary<string, string>();

                        // The url must contain at least two "/digits" segments. The first is
                        // replaced by the publish date as yyyyMMdd and the second by news_id.
                        // Fewer segments throw, and the catch skips this report.
                        dic.Add(rlist[0], date1);
                        // If both url segments are the same text, the second Add throws on the
                        // duplicate key, and the report is skipped.
                        dic.Add(rlist[1], news_id);
                        string strOpt = string.Empty;

                        // string.Replace swaps every occurrence of the key text in the url, not
                        // only the segment the key came from. strOpt ends up holding the url after
                        // both replacements.
                        foreach (var kvp in dic)
                        {
                            url = url.Replace(kvp.Key, kvp.Value);
                            strOpt = url;
                        }
                        rstr1.url = strOpt;
                        // Shares and names are requested only when the current-year and prior-year
                        // EPS are both non-empty and the current-year value is not the "—"
                        // placeholder.
                        if (!string.IsNullOrEmpty(rstr1.now_year_eps) && !string.IsNullOrEmpty(rstr1.pre_year_eps) && rstr1.now_year_eps != "—")
                        {
                            {
                                var req_fields = new List<QuoteField>() { QuoteFields.security_name, QuoteFields.total_capital_stock };
                                var protocol11 = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { sec }, req_fields, "");
                                var Tightdata = new RealtimeReplyDataWithCache(protocol11, req_fields);

                                protocol11.RealTimeResponse.Reset();


                                // If total_capital_stock is missing from the reply, nothing is
                                // written for this report.
                                if (Tightdata.Data[sec].ContainsKey(QuoteFields.total_capital_stock))
                                {
                                    var value = (double)Tightdata.Data[sec][QuoteFields.total_capital_stock];

                                    // The class [^\d.\d] removes every character except digits and
                                    // dots. A leading "-" then restores the sign, for example
                                    // "-1.25x" gives 1.25, which becomes -1.25. A next-year value
                                    // that cannot be converted throws, and the report is skipped.
                                    double inc = Convert.ToDouble(Regex.Replace(rstr1.next_year_eps, "[^\\d.\\d]", ""));

                                    if (rstr1.next_year_eps.IndexOf("-") == 0)
                                    {
                                        inc = -inc;
                                    }
                                    var id = 0.0;
                                    try
                                    {
                                        // A current-year value that cannot be converted is caught
                                        // locally, so id stays 0 and the line is still written.
                                        id = Convert.ToDouble(Regex.Replace(rstr1.now_year_eps, "[^\\d.\\d]", ""));
                                        if (rstr1.now_year_eps.IndexOf("-") == 0)
                                        {
                                            id = -id;
                                        }
                                    }
                                    catch(Exception e)
                                    {
                                    }
                                    // Each EPS is multiplied by total capital, divided by
                                    // 100000000 and truncated to an int. For example, 0.5 ×
                                    // 2,000,000,000 / 100000000 = 10.
                                    var inc1 = (int)(inc * value / 100000000);
                                    var id1 = (int)(id * value / 100000000);
                                    var name = "NULL";
                                    if (Tightdata.Data[sec].ContainsKey(QuoteFields.security_name))
                                    {
                                        name = Tightdata.Data[sec][QuoteFields.security_name].ToString();
                          

                                    }
                                    // The output line is tab-separated: code, name, next-year
                                    // figure, current-year figure. The name is "NULL" when the
                                    // reply has no security_name.
                                    tb_output.AppendText(string.Format("{0}\t{1}\t{2}\t{3}\r\n", sec.Code.ToString(), name, inc1, id1));

                                }

                            }
                        }
                    }
                  }
                  catch (Exception)
                  {
                  }
                }

            }
                        catch (Exception e)
            {

            }

        }

        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            // This runs the transaction-detail scan on up to 9999 securities per block.
            this.StartDiffAllAsync(9999);
        }
        /// <summary>
        /// This method runs the transaction-detail scan over sh_a (skipping "688" codes) and then
        /// sz_a. Both blocks are sorted ascending by rise_percentage and capped at sort_count rows.
        /// It then makes one pass over the securities that came back empty. The list is replaced
        /// here without the lock, so any empty replies from an earlier run are dropped.
        /// </summary>
        private async Task StartDiffAllAsync(int sort_count)
        {
            unRequsetList = new List<Security>();

            var sortArgs = new Weldalio.Core.SortArgs(0, sort_count, Weldalio.Core.SortOrder.Asc, QuoteFields.rise_percentage, ExcludeOption.None);
            var sortProtocol11 = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.sh_a.id, sortArgs);
            var sortReply11 = new SortedCollectionReplyData(sortProtocol11, sortArgs);

            int count = 1;
            foreach (var sec in sortReply11.securities)
            {
                if (sec.Code.ToString().IndexOf("688") != 0)
                {
                    await StartDiffAsync(sec);
                    Thread.Sleep(50);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.tbState.Text = string.Format("正在请求第{0}个数据，{1}", count, sec.Code.ToString());
                    }));

                    count++;
                }

            }

            // 开始sz
            sortArgs = new Weldalio.Core.SortArgs(0, sort_count, Weldalio.Core.SortOrder.Asc, QuoteFields.rise_percentage, ExcludeOption.None);
            sortProtocol11 = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.sz_a.id, sortArgs);
            sortReply11 = new SortedCollectionReplyData(sortProtocol11, sortArgs);


            foreach (var sec in sortReply11.securities)
            {
                await StartDiffAsync(sec);
                Thread.Sleep(50);
                Dispatcher.Invoke(new Action(() =>
                {
                    this.tbState.Text = string.Format("正在请求第{0}个数据，{1}", count, sec.Code.ToString());
                }));

                count++;

            }

            // 开始返回为空的即UNREQUEST
            count = 0;
            List<Security> retryList;
            // A copy of the list is taken under the lock, so StartDiffAsync can add securities
            // that fail again without changing the loop. Those securities are not retried a second
            // time in this run.
            lock (unRequsetLock) retryList = unRequsetList.ToList();
            foreach (var sec in retryList)
            {
                await StartDiffAsync(sec);
                Thread.Sleep(100);
                Dispatcher.Invoke(new Action(() =>
                {
                    // The counter restarts at 0 for the retry pass. The total shown is read from
                    // the live list, so it can grow while the retries run.
                    this.tbState.Text = string.Format("正在请求未返回的第{0}个数据，{1}, 共{2}", count, sec.Code.ToString(), unRequsetList.Count);
                }));

                count++;
            }
        }

        private async Task StartDiffAsync(Security sec)
        {
            // The request window is 9:25 to 15:00 on the picked day. The 9:25 value goes first and
            // the 15:00 value second, the same order request_diff_data uses.
            var tradedatestr = this.datePicker.SelectedDate.Value; 
                var start_time = new DateTime(tradedatestr.Year, tradedatestr.Month, tradedatestr.Day, 15, 0, 0);
                var end_time = new DateTime(tradedatestr.Year, tradedatestr.Month, tradedatestr.Day, 9, 25, 0);

            var protocol = new TransactionDetailReplyData(await NewProtocol.DataCenter.RequestTransactionDetailV2(sec, request_fileds, end_time, start_time, ""));

            // A null reply, missing data or zero rows puts the security in the retry list instead
            // of handing it to OnHandleReply.
            if (protocol == null || protocol.data==null || protocol.data.Count == 0)
            {

                lock (unRequsetLock) unRequsetList.Add(sec);
                Dispatcher.Invoke(new Action(() =>
                {
                    this.tbState.Text = sec.Code.ToString() + ", 未返回";
                }));

            }
            else
            {
                OnHandleReply(protocol, sec);
            }

        }

        /// <summary>
        /// This method turns one security's trade list into a single output line. Every trade adds
        /// (int)(lots × price) to a per-time total in each of two tables. In parallel, the first
        /// time each value of the two ID fields appears is recorded. The line shows the code, the
        /// difference of the two table sums divided by 10000, and the difference of the distinct ID
        /// counts. Any missing field throws, and the catch drops this security without output.
        /// </summary>
        public void OnHandleReply(TransactionDetailReplyData reply,Security sec)
        {
            string stringoutput;
            try
            {
                Dictionary<int, DateTime> DicIdToMachineTime = new Dictionary<int, DateTime>();
                Dictionary<int, DateTime> DicIdToMachineTime1 = new Dictionary<int, DateTime>();
                Dictionary<DateTime, double> DicTimeToAmount = new Dictionary<DateTime, double>();
                Dictionary<DateTime, double> DicTimeToAmount1 = new Dictionary<DateTime, double>();
                foreach (TransactionDetailReplyItem item in reply.data)
                {
                    FieldValue fieldValue = item.field_values[QuoteFields.date_time];
                    var HIT = fieldValue.ValueAsDouble();
                    fieldValue = item.field_values[QuoteFields.latest];
                    double price = fieldValue.ValueAsDouble();
                    fieldValue = item.field_values[QuoteFields.transaction_volume];
                    double lots = fieldValue.ValueAsDouble();
                    fieldValue = item.field_values[QuoteFields.volclass];
                    double volclass = fieldValue.ValueAsDouble();
                    fieldValue = item.field_values[QuoteFields.trade_time];
                    double transactionTime = fieldValue.ValueAsDouble();
                    fieldValue = item.field_values[QuoteFields.QZXCJL];
                    int QZXCJL = fieldValue.ValueAsInt32();
                    fieldValue = item.field_values[QuoteFields.QZXCCBHL];
                    int QZXCCBHL = fieldValue.ValueAsInt32();
                    // The trade_time value is converted to a DateTime and used as the key for both
                    // amount tables. Trades with the same time add into one entry.
                    DateTime time = Sdk.Misc.converter.to_datetime((long)transactionTime);


                    // The first trade seen for an ID records its time and adds to that time's
                    // amount. Later trades with the same ID add to the amount stored under their
                    // own trade time.
                    if (DicIdToMachineTime.TryGetValue(QZXCJL, out DateTime time2))
                    {
                        double inc = 0;
                        DicTimeToAmount.TryGetValue(time, out inc);
                        inc += (int)(lots * price);
                        DicTimeToAmount[time] = inc;
                    }
                    else
                    {
                        DicIdToMachineTime[QZXCJL] = time;
                        DicTimeToAmount.TryGetValue(time, out double prev);
                        DicTimeToAmount[time] = prev + (int)(lots * price);
                    }

                    // This uses the same scheme as the block above, keyed by the QZXCCBHL field
                    // and written to the second pair of tables.
                    if (DicIdToMachineTime1.TryGetValue(QZXCCBHL, out DateTime time3))
                    {
                        double inc = 0;
                        DicTimeToAmount1.TryGetValue(time, out inc);
                        inc += (int)(lots * price);
                        DicTimeToAmount1[time] = inc;
                    }
                    else
                    {
                        DicIdToMachineTime1[QZXCCBHL] = time;
                        DicTimeToAmount1.TryGetValue(time, out double prev);
                        DicTimeToAmount1[time] = prev + (int)(lots * price);
                    }

                }

                double suncj = 0;
                double suncc = 0;
                foreach (var item in DicTimeToAmount)
                {
                    suncj += item.Value;
                }
                foreach (var item in DicTimeToAmount1)
                {
                    suncc += item.Value;
                }
                // The amount difference is cast to int and then integer-divided by 10000, for
                // example 123456 becomes 12. The last column is the count of distinct QZXCJL
                // values minus the count of distinct QZXCCBHL values.
                stringoutput = string.Format("{0}\t{1}\t{2}", sec.Code.ToString(), (int)(suncj - suncc) / 10000, DicIdToMachineTime.Count - DicIdToMachineTime1.Count);
                // A tie goes to the first label. For example, 40 and 35 distinct IDs give a
                // difference of 5 and the first label, while 35 and 40 give -5 and the second
                // label.
                if (DicIdToMachineTime.Count >= DicIdToMachineTime1.Count)
                {
                    stringoutput += "\t利空";
                }
                else
                {
                    stringoutput += "\t利好";
                }
                // This appends to tb_output through the Dispatcher so the TextBox is touched on
                // its own thread.
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.tb_output.AppendText(stringoutput + "\r\n");
                    }));


            }
            catch (Exception e)
            {

            }
        
        }

        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            // This is the same scan as Button_Click1, capped at 500 securities per block.
            this.StartDiffAllAsync(500);
        }

        /// <summary>
        /// This method runs one pass over the first sort_count kezhuan_bonds securities, sorted
        /// ascending by transaction_amount. It fills missing names, marks the start of the pass in
        /// both result lists and calls request_diff_data for each bond 100 ms apart. The timer is
        /// stopped first so Elapsed cannot start an overlapping pass, and it is restarted only
        /// after the last bond.
        /// </summary>
        private async Task StartKZZDiffAllAsync(int sort_count)
        {

            timer.Stop();  //先关闭定时器

            var sortArgs = new Weldalio.Core.SortArgs(0, sort_count, Weldalio.Core.SortOrder.Asc, QuoteFields.transaction_amount, ExcludeOption.None);
            var protocol1 = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.kezhuan_bonds.id, sortArgs);
            var reply_data = new SortedCollectionReplyData(protocol1, sortArgs);

            var bNameCacheEmpty = false;
            // If even one listed bond has no cached name, names are requested again for the whole
            // list, not just the missing ones.
            lock (DicName)
            foreach (var security in reply_data.securities)
            {
                if (!this.DicName.ContainsKey(security))
                {
                    bNameCacheEmpty = true;
                    break;
                }
            }

            if (bNameCacheEmpty)
            {
                var posProtocol = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(reply_data.securities, request_name, "");
                var reply_data1 = new RealtimeReplyDataWithCache(posProtocol, request_name);
                foreach (var sd in reply_data1.Data)
                {
                    var sec = sd.Key;
                    var name = sd.Value[QuoteFields.security_name].ToString();

                    lock (DicName) this.DicName[sec] = name;
                }
            }

            // The two "--" rows separate this pass's hits from the previous pass in tb_output1 and
            // tb_output2.
            Dispatcher.Invoke(new Action(() =>
            {
                this.tb_output1.Items.Add(new ComboBoxItem() { Content = "--"});
                this.tb_output1.Items.Add(new ComboBoxItem() { Content = "--"});
                this.tb_output1.ScrollIntoView(this.tb_output1.Items[this.tb_output1.Items.Count - 1]);

                this.tb_output2.Items.Add(new ComboBoxItem() { Content = "--" });
                this.tb_output2.Items.Add(new ComboBoxItem() { Content = "--" });
                this.tb_output2.ScrollIntoView(this.tb_output2.Items[this.tb_output2.Items.Count - 1]);

            }));

            int count = 1;
            foreach (var sec in reply_data.securities)
            {
                await request_diff_data(sec);
                Thread.Sleep(100);
                Dispatcher.Invoke(new Action(() =>
                {
                    this.tbState1.Text = string.Format("正在请求第{0}个数据，{1}", count, sec.Code.ToString());
                }));

                count++;

            }

            timer.Start();
        }

        /// <summary>
        /// This maps each security to its display name for the result rows. Every read and write
        /// locks the dictionary itself, because the timer-driven scans run off the UI thread.
        /// </summary>
        private Dictionary<Security, string> DicName = new Dictionary<Security, string>();

        private List<QuoteField> request_fileds1 = new List<QuoteField>() { QuoteFields.date_time, 
            QuoteFields.trade_time, QuoteFields.latest, QuoteFields.volclass, QuoteFields.transaction_volume, QuoteFields.latest_transaction_volume };
        /// <summary>
        /// This holds securities right-clicked in tb_output1 or tb_output11. request_diff_data and
        /// StartKlineAsyncLastest check it before adding a row for a security.
        /// </summary>
        private List<Security> list_black_sec = new List<Security>();

        /// <summary>
        /// The timer interval is in milliseconds. This timer drives StartKZZDiffAllAsync, and
        /// timerKline drives StartKzzKLineAllAsync.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer(8000);
        System.Timers.Timer timerKline = new System.Timers.Timer(8000);
        private async Task request_diff_data(Security security)
        {

            var date = DateTime.Today;

            var appDomainPath = System.AppDomain.CurrentDomain.BaseDirectory;
            var tight_file_path = appDomainPath + "users\\public\\TransDetail\\" + date.Date.ToString("yyyyMMdd") + "\\";

            if (!Directory.Exists(tight_file_path))
            {
                Directory.CreateDirectory(tight_file_path);
            }
            var file_path = tight_file_path + security.ToString() + ".dat";

            try
            {
                var start_time = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
                var end_time = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);


                DateTime endTime1 = end_time;

         

                SerializableDictionary<DateTime, int> DicTimeToDiff = new SerializableDictionary<DateTime, int>();

                bool HasNoData = false;

                if (File.Exists(file_path))
                {
                    using (FileStream fs = new FileStream(file_path, FileMode.Open))
                    {
                        XmlSerializer xmlSerializer1 = new XmlSerializer(typeof(SerializableDictionary<DateTime, int>));
                        DicTimeToDiff = (SerializableDictionary<DateTime, int>)xmlSerializer1.Deserialize(fs);
                    }
                    // The last key in the loaded table is taken as the resume point. For example,
                    // a last key of 10:42 leads to a request from 10:37 to 15:00. With no file,
                    // the request starts at 9:25. An empty stored table makes Last() throw, and
                    // the catch ends the call.
                    endTime1 = DicTimeToDiff.Keys.ToList().Last();

                }
                else
                {
                    HasNoData = true;
                }
                //为了衔接放前5分钟
                end_time = endTime1.AddMinutes(-5);


                TransactionDetailReplyData reply_new = null;
       
                // 先取新的数据，比较一下旧的是否需要修改
                {

                    reply_new = new TransactionDetailReplyData(await NewProtocol.DataCenter.RequestTransactionDetailV2(security, request_fileds1, end_time, start_time, ""), true);
                }
                string outputstring = "";
                if (HasNoData)
                {
                    // On the first call for the day, the reply's table is saved without a running
                    // total and no row is shown.
                    DicTimeToDiff = new SerializableDictionary<DateTime, int>(reply_new.DicTimeToDiff);
                }
                else
                {
                    SerializableDictionary<DateTime, int> DicTimeToDifftmp1 = new SerializableDictionary<DateTime, int>();

                    int totaltmp = 0;
                    int maxtmp = Int32.MaxValue;
                    // Old entries whose time is absent from the new reply are kept. totaltmp ends
                    // as the value of the last such entry, and maxtmp as the smallest. For
                    // example, kept values 5 and then 3 give totaltmp 3 and maxtmp 3.
                    foreach (var item in DicTimeToDiff)
                    {
                        if (!reply_new.DicTimeToDiff.ContainsKey(item.Key))
                        {
                            DicTimeToDifftmp1.Add(item.Key, item.Value);  //将之前没有匹配到的给添加进来
                            totaltmp = item.Value;

                            if (maxtmp > totaltmp)
                            {
                                maxtmp = totaltmp;
                            }

                        }
                    }

                    //新老合并
                    string rstr;
                    lock (DicName) this.DicName.TryGetValue(security, out rstr);

                    int pp=0;  //比较 条目总数
                    int bb = 0;   //变化个数

                    // Each new entry is stored as the running total plus its own value, and bb
                    // counts entries whose value is zero or below. Continuing the example, new
                    // values +2 then -4 store 5 and 1. Since 1 is less than 3, outputstring is
                    // set. If no old entry was kept, maxtmp stays Int32.MaxValue and the total
                    // starts at 0, so the first new entry already sets outputstring.
                    foreach (var item in reply_new.DicTimeToDiff)
                    {
                        pp = pp + 1;
                        if (DicTimeToDifftmp1.TryGetValue(item.Key, out int dift))
                        {
                            DicTimeToDifftmp1[item.Key] = dift + item.Value;
                            if (totaltmp >= dift + item.Value)
                            {
                                bb = bb + 1;
                            }
                            if (maxtmp > totaltmp)
                            {
                                outputstring = DateTime.Now.ToString("HH:mm") + "   " + rstr + "   " + security.Code.ToString();
                            }



                        }
                        else {
                            DicTimeToDifftmp1[item.Key] = totaltmp + item.Value;
                            if (totaltmp >= totaltmp + item.Value)
                            {
                                bb = bb + 1;
                            }
                            totaltmp = totaltmp + item.Value;

                            if (maxtmp > totaltmp)
                            {
                                outputstring = DateTime.Now.ToString("HH:mm") + "   " + rstr + "   " + security.Code.ToString();
                            }

                        }
                    }

                    // bb never exceeds pp, so this integer division is above 0 only when every new
                    // entry is zero or negative. An empty reply makes pp 0, and the division
                    // throws before the file is written.
                    if (bb / pp > 0)
                    {
                        string outputstring1 = DateTime.Now.ToString("HH:mm") + "   " + rstr + "   " + security.Code.ToString();
                        Dispatcher.Invoke(new Action(() =>
                        {

                            ComboBoxItem cb = new ComboBoxItem() { Content = outputstring1 };

                            // A double-click opens the quotation page and then runs
                            // keyboard_elf_result_cast with this security.
                            cb.PreviewMouseDoubleClick += (s1, e1) =>
                            {
                                var e3 = new KeyboardElfResultCastArgs()
                                {
                                    new_security = security
                                };
                                Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                                ConsoleCommands.keyboard_elf_result_cast.command.Execute(e3, Application.Current.MainWindow);

                            };

                            this.tb_output2.Items.Add(cb);


                            this.tb_output2.ScrollIntoView(this.tb_output2.Items[this.tb_output2.Items.Count - 1]);
                        }));

                    }
                    // The merged table replaces the loaded one. FileMode.Create below overwrites
                    // the file, so the next call resumes from the newest stored time.
                    DicTimeToDiff = DicTimeToDifftmp1;
                }


                //存储成交数量，以免下次重复请求和耗费计算
                using (FileStream fs = new FileStream(file_path, FileMode.Create))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SerializableDictionary<DateTime, int>));

                    xmlSerializer.Serialize(fs, DicTimeToDiff);
                }

                if (!String.IsNullOrEmpty(outputstring))
                {
                    // The block-list check comes after the file is saved, so a blocked security's
                    // cache is still kept current while its row is hidden.
                    if (list_black_sec.Contains(security))
                    {
                        return;
                    }
                    Dispatcher.Invoke(new Action(() =>
                    {
                        ComboBoxItem cb = new ComboBoxItem() { Content = outputstring };

                        cb.PreviewMouseDoubleClick += (s1, e1) =>
                        {
                            var e3 = new KeyboardElfResultCastArgs()
                            {
                                new_security = security
                            };
                            Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(e3, Application.Current.MainWindow);

                        };

                        // A right-click adds the security to list_black_sec and lists it in
                        // tb_output3. From then on it is left out of tb_output1 rows.
                        cb.PreviewMouseRightButtonDown += (s1, e1) =>
                        {
                            this.list_black_sec.Add(security);

                            this.tb_output3.Items.Add(new ComboBoxItem() { Content = security.ToString() });
                        };


                        this.tb_output1.Items.Add(cb);

                        this.tb_output1.ScrollIntoView(this.tb_output1.Items[this.tb_output1.Items.Count - 1]);
                    }));

                }
             }
             catch (Exception e)
            {

            }

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            StartKZZDiffAllAsync(30);
        }

        /// <summary>
        /// This deletes every file in today's cache folder. The next bond pass for each security
        /// then starts again from 9:25 with no stored table. Errors during deletion are caught, so
        /// a partly cleared folder can remain.
        /// </summary>
        private void Button_Click_Cache(object sender, RoutedEventArgs e)
        {

            //先清除文件
            try
            {
                var date = DateTime.Today;


                var appDomainPath = System.AppDomain.CurrentDomain.BaseDirectory;
                var tight_file_path = appDomainPath + "users\\public\\TransDetail\\" + date.Date.ToString("yyyyMMdd") + "\\";
                if (Directory.Exists(tight_file_path))
                {
                    var list = Directory.GetFiles(tight_file_path);
                    foreach (var path in list)
                    {
                        File.Delete(path);
                    }

                }


            }
            catch (Exception exp)
            {

            }

        }

        private void Button_Click_111(object sender, RoutedEventArgs e)
        {
            // A manual run passes false, which makes StartKlineAsync read the candle count from
            // tbCount.
            StartKzzKLineAllAsync(30, false);
        }

        private List<QuoteField> request_fileds_kline = new List<QuoteField>() { QuoteFields.date_time, QuoteFields.high, QuoteFields.close };

        /// <summary>
        /// This method runs one candle pass over the first sort_count kezhuan_bonds securities,
        /// sorted ascending by rise_percentage, using the same name-cache fill as
        /// StartKZZDiffAllAsync. A bond with no stored high gets a long history to set one. A bond
        /// with a stored high gets only the latest three candles to test for a breakout. timerKline
        /// is stopped at the start and restarted at the end, so passes do not overlap.
        /// </summary>
        private async Task StartKzzKLineAllAsync(int sort_count,bool from_timer)
        {
            //先关闭定时器
            timerKline.Stop();

            var sortArgs = new Weldalio.Core.SortArgs(0, sort_count, Weldalio.Core.SortOrder.Asc, QuoteFields.rise_percentage, ExcludeOption.None);
            var protocol1 = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.kezhuan_bonds.id, sortArgs);
            var reply_data = new SortedCollectionReplyData(protocol1, sortArgs);

            var bNameCacheEmpty = false;
            lock (DicName)
            foreach (var security in reply_data.securities)
            {
                if (!this.DicName.ContainsKey(security))
                {
                    bNameCacheEmpty = true;
                    break;
                }
            }

            if (bNameCacheEmpty)
            {
                var posProtocol = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(reply_data.securities, request_name, "");
                var reply_data1 = new RealtimeReplyDataWithCache(posProtocol, request_name);
                foreach (var sd in reply_data1.Data)
                {
                    var sec = sd.Key;
                    var name = sd.Value[QuoteFields.security_name].ToString();

                    lock (DicName) this.DicName[sec] = name;
                }
            }

  
            Dispatcher.Invoke(new Action(() =>
            {
                this.tb_output11.Items.Add(new ComboBoxItem() { Content = "--" });
                this.tb_output11.Items.Add(new ComboBoxItem() { Content = "--" });
                this.tb_output11.ScrollIntoView(this.tb_output11.Items[this.tb_output11.Items.Count - 1]);

            }));
            int count = 1;
            foreach (var sec in reply_data.securities)
            {
                // This class has no code that removes entries from DicSecurityToHighPrice, so once
                // a high is stored the bond takes the three-candle path on every later pass.
                if (DicSecurityToHighPrice.ContainsKey(sec))
                {
                    await StartKlineAsyncLastest(sec);
                }
                else
                {
                   await StartKlineAsync(sec, from_timer);
                }

                Thread.Sleep(100);
                Dispatcher.Invoke(new Action(() =>
                {
                    this.tbState123.Text = string.Format("正在请求第{0}个数据，{1}", count, sec.Code.ToString());
                }));

                count++;
            }

            timerKline.Start();
        }

        /// <summary>
        /// This is the number of one-minute candles fetched for a bond's first pass. A manual run
        /// replaces it with the tbCount value, and timer runs reuse that value.
        /// </summary>
        private long LastCount = 100;
        private Dictionary<Security, double> DicSecurityToHighPrice = new Dictionary<Security, double>();
        /// <summary>
        /// This method sets the starting high for a bond from its recent one-minute candles,
        /// fetched with ForwardRestoration rights. An empty reply puts the bond in unRequsetList
        /// and shows the status in tbState. Note that this is tbState, not tbState123.
        /// </summary>
        private async Task StartKlineAsync(Security sec,bool second_turn)
        {
            if (!second_turn)
            {
                var timeb = Convert.ToInt64(this.tbCount.Text);
                this.LastCount = timeb;
            }
            var protocol = await NewProtocol.DataCenter.RequestCandleV2(sec, Periods.one_min, LastCount, "0", request_fileds_kline, new RightArgs() { Status = RightStatus.ForwardRestoration });

            var reply = new CandleReplyDataV2(protocol, Periods.one_min);


              
            if (reply == null || reply.data == null || reply.data.Count==0)
            {

                lock (unRequsetLock) unRequsetList.Add(sec);
                Dispatcher.Invoke(new Action(() =>
                {
                    tbState.Text = sec.Code.ToString() + ", 未返回";
                }));
                return;

            }
            double high = 0;
            for (int i = 0; i < reply.data.Count; i++)
            {
                //判断算法
                if (i != reply.data.Count - 1)
                {
                    Dictionary<Field, FieldValue> data = reply.data[i];

                    try
                    {
                        var date = WeldalioHelper.UnixTimeStampToDateTime(data[QuoteFields.date_time].ValueAsInt64());
                        double thishigh = data[QuoteFields.high].ValueAsDouble();

                        if (thishigh > high)
                        {
                            high = thishigh;
                            DicSecurityToHighPrice[sec] = thishigh;
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }


            }
            
        }

        /// <summary>
        /// This method checks a bond's latest three one-minute candles against its stored high.
        /// When a candle's high beats the stored high and is more than 0.4% above the reference
        /// close, the stored high is raised. The bond is then added as a row to tb_output11, unless
        /// it is in the block list.
        /// </summary>
        private async Task StartKlineAsyncLastest(Security sec)
        {

     
            var protocol = await NewProtocol.DataCenter.RequestCandleV2(sec, Periods.one_min, 3, "0", request_fileds_kline, new RightArgs() { Status = RightStatus.ForwardRestoration });

            var reply = new CandleReplyDataV2(protocol, Periods.one_min);



            if (reply == null || reply.data == null || reply.data.Count == 0)
            {

                lock (unRequsetLock) unRequsetList.Add(sec);
                Dispatcher.Invoke(new Action(() =>
                {
                    tbState.Text = sec.Code.ToString() + ", 未返回";
                }));
                return;
            }
            double high ;
            DicSecurityToHighPrice.TryGetValue(sec,out high);
            double lastClose = Double.NaN;
            for (int i = 0; i < reply.data.Count; i++)
            {
                Dictionary<Field, FieldValue> data = reply.data[i];

                try
                {
                    var time = WeldalioHelper.UnixTimeStampToDateTime(data[QuoteFields.date_time].ValueAsInt64());
                    double thishigh = data[QuoteFields.high].ValueAsDouble();

                    double thisclose = data[QuoteFields.close].ValueAsDouble();
                    // The first candle only sets lastClose, and lastClose is not updated
                    // afterwards. So each later candle is measured against that first close. For
                    // example, a close of 100.0 and a high of 100.5 give inc 0.005, which passes
                    // the 0.004 test.
                    if (Double.IsNaN(lastClose))
                    {
                        lastClose = thisclose;
                        continue;
                    }


                    var inc = (thishigh - lastClose) / lastClose;
                    if (thishigh > high)
                    {
                        if (inc > 0.004)
                        {
                            high = thishigh;
                            DicSecurityToHighPrice[sec] = thishigh;

                            // For a blocked bond, the new high is still stored, but the loop stops
                            // without adding a row.
                            if (list_black_sec.Contains(sec))
                            {
                                break;
                            }
                            Dispatcher.Invoke(new Action(() =>
                            {

                                string rstr;
                                lock (DicName) DicName.TryGetValue(sec, out rstr);
                                // The row shows the candle's time, not the current clock time,
                                // followed by the cached name and the code.
                                var input = time.ToString("HH:mm") + "   " + rstr + "   " + sec.Code.ToString();

                                ComboBoxItem cb = new ComboBoxItem() { Content = input };

                                cb.PreviewMouseDoubleClick += (s1, e1) =>
                                {
                                    var e3 = new KeyboardElfResultCastArgs()
                                    {
                                        new_security = sec
                                    };
                                    Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(e3, Application.Current.MainWindow);

                                };

                                // A right-click adds the bond to list_black_sec and lists it in
                                // tb_output13. That hides its later breakout rows here and its
                                // tb_output1 rows in the diff scan.
                                cb.PreviewMouseRightButtonDown += (s1, e1) =>
                                {
                                    this.list_black_sec.Add(sec);

                                    this.tb_output13.Items.Add(new ComboBoxItem() { Content = sec.ToString() });
                                };


                                this.tb_output11.Items.Add(cb);

                                this.tb_output11.ScrollIntoView(this.tb_output11.Items[this.tb_output11.Items.Count - 1]);
                             
                            }));
                               
                        }

                        
                    }
                }
                catch (Exception e)
                {

                }


            }


        }

    }
}
/// <summary>
/// This class is the shape of the JSON "info" payload that StartSelectAsync reads from each report.
/// The int and long properties expect JSON numbers, so a quoted number throws during Deserialize
/// and that report is skipped. publish_date is turned into a date by converter.to_datetime, and
/// news_id replaces the second numeric url segment.
/// </summary>
class AfterHeader
{
    [JsonPropertyName("org_info")]
    public string org_info { get; set; }
    [JsonPropertyName("target_price")]
    public string target_price { get; set; }
    [JsonPropertyName("grade_info")]
    public string grade_info { get; set; }
    [JsonPropertyName("now_year_eps")]
    public string now_year_eps { get; set; }
    [JsonPropertyName("pre_year_eps")]
    public string pre_year_eps { get; set; }
    [JsonPropertyName("min_adjust_sigh")]
    public int min_adjust_sigh { get; set; }
    [JsonPropertyName("title")]
    public string title { get; set; }
    [JsonPropertyName("res_info")]
    public SubDictionary res_info { get; set; }
    [JsonPropertyName("suspension_mark")]
    public string suspension_mark { get; set; }
    [JsonPropertyName("subject_matter")]
    public string subject_matter { get; set; }
    [JsonPropertyName("publish_date")]
    public long publish_date { get; set; }
    [JsonPropertyName("news_type")]
    public int news_type { get; set; }
    [JsonPropertyName("next_year_eps")]
    public string next_year_eps { get; set; }
    [JsonPropertyName("grade_adjust")]
    public string grade_adjust { get; set; }
    [JsonPropertyName("year_adjust")]
    public string year_adjust { get; set; }
    [JsonPropertyName("total_machine_num")]
    public int total_machine_num { get; set; }
    [JsonPropertyName("news_id")]
    public int news_id { get; set; }
    [JsonPropertyName("url")]
    public string url { get; set; }
}
/// <summary>
/// This holds one key/label pair. It is used for the list read from a "head" object and for the
/// fixed list built in StartSelectAsync.
/// </summary>
class DataHeader
{
    [JsonPropertyName("key")]
    public string key { get; set; }
    [JsonPropertyName("name")]
    public string name { get; set; }
}
/// <summary>
/// This is the nested res_info object. StartSelectAsync replaces commas in tip with line breaks.
/// </summary>
class SubDictionary
{
    [JsonPropertyName("tip")]
    public string tip { get; set; }
    [JsonPropertyName("value")]
    public string value { get; set; }
}
