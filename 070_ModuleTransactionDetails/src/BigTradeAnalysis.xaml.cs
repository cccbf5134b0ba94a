/*
 * Runs several analyses of trade records and fills the shared list_data table with
 * BigTradeTableClass rows; the same partial class also holds the button, key and text handlers
 * that drive them. Most analyses read text the user picks through a file or folder dialog: one
 * comma-separated file of timestamped trades, or a folder of per-security files whose lines are
 * '|'-separated. They filter by security code, time, direction and volume thresholds, then sum per
 * security or per block. A separate request chain starting at req_all_block goes through
 * DataService for block lists, names and sorted related securities, and writes one file per block.
 * Several entry points cancel data_subscriptor first, and the dic_code_to_total_buy/sell fields
 * keep per-code totals between runs.
 */
using Weldalio.UI.Controls;
namespace Module.TransactionDetails
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Misc;
    using Weldalio.Sdk.Quotes;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Weldalio.Core;
    using WarnTag = Weldalio.Sdk.Warn.WarnTag;
    using ReplyData = Weldalio.Sdk.ReplyData;
    using Blocks = Weldalio.DataModel.Business.Blocks;
    using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
    using SortedCollectionReplyData = Weldalio.Sdk.Quotes.SortedCollectionReplyData;

    public partial class BigTradeAnlysis : UserControl, IWeakEventListener
    {
        // 涨停分析、成交分布

        private void anylsis_bigtrade()
        {
            // 分析目录下所有文件中的信息
            if (data_subscriptor != null)
            {
                // Stops the active subscription, if any, before the table is refilled from a file.
                data_subscriptor.Cancel();
            }

            OpenFileDialog op = new OpenFileDialog
            {
                Title = "加载涨停文件",
                DefaultExt = "txt",
                Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            // The table is cleared before the dialog result is checked, so cancelling the dialog
            // still leaves it empty.
            list_data.Clear();

            if (op.ShowDialog().Value)
            {
                // FileMode.Open throws if the chosen file no longer exists, and the exception
                // leaves this method.
                using (FileStream fs = new FileStream(op.FileName, FileMode.Open))
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        string[] ls = line.Split(',');
                        // Lines with fewer than six comma fields are skipped. Only fields 0, 1, 2
                        // and 4 are read, as time, code, direction and value.
                        if (ls.Length >= 6)
                        {
                            string timestamp = ls[0];
                            string security_code = ls[1];
                            string direction = ls[2];
                            string volume = ls[4];

                            // 先去掉基金和指数的内容
                            if (security_code.IndexOf("1") == 0 || security_code.IndexOf("5") == 0 || security_code.IndexOf("01") == 0)
                            {
                                // For example "123456", "512345" and "011234" are skipped here,
                                // while "600000" passes.
                                continue;
                            }

                            // Convert.ToInt64 throws on a non-numeric timestamp, which ends the
                            // whole read; the offset passed is minus eight hours in seconds.
                            DateTime dt = converter.to_datetime(Convert.ToInt64(timestamp), -8 * 60 * 60, false);
                            double v = Convert.ToDouble(volume);
                            // With limit 30 the threshold is 300000, so a value of 350000 is kept
                            // and shown as "35.00万元".
                            if (v >= limit * 10000)
                            {
                                // Only direction "1" produces a row; lines with any other
                                // direction pass the filters but add nothing. The first column is
                                // the converted time as HHmm, e.g. "0931".
                                if (direction == "1")
                                {
                                    // 买入
                                    list_data.Add(new BigTradeTableClass(dt.ToString("HHmm"), "  买入", "  " + (v / 10000).ToString("F2") + "万元", security_code, null));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one comma file like anylsis_bigtrade, but keeps only trades stamped in the minute
        /// 09:25, nets buys against sells per security, and lists the securities whose net is
        /// large.
        /// </summary>
        private void anylsis_jingjia()
        {
            // 真正的竞价
            if (data_subscriptor != null)
            {
                data_subscriptor.Cancel();
            }

            OpenFileDialog op = new OpenFileDialog
            {
                Title = "加载涨停文件",
                DefaultExt = "txt",
                Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            // Maps security code to its running net value over the qualifying 09:25 trades.
            Dictionary<string, double> dic_stock_to_price = new Dictionary<string, double>();
            list_data.Clear();

            if (op.ShowDialog().Value)
            {
                using (FileStream fs = new FileStream(op.FileName, FileMode.Open))
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        string[] ls = line.Split(',');
                        if (ls.Length >= 6)
                        {
                            string timestamp = ls[0];
                            string security_code = ls[1];
                            string direction = ls[2];
                            string volume = ls[4];

                            // 先去掉基金和指数的内容
                            if (security_code.IndexOf("1") == 0 || security_code.IndexOf("5") == 0 || security_code.IndexOf("01") == 0)
                            {
                                continue;
                            }

                            DateTime dt = converter.to_datetime(Convert.ToInt64(timestamp), -8 * 60 * 60, false);

                            // 只取 9：25 分的
                            if (dt.Hour != 9 || dt.Minute != 25)
                            {
                                // Any second within 09:25 passes, from 09:25:00 to 09:25:59.
                                continue;
                            }

                            double v = Convert.ToDouble(volume);
                            // Trades below limit × 10000 are ignored on both sides, so they never
                            // enter the net.
                            if (v >= limit * 10000)
                            {
                                double previous;
                                if (!dic_stock_to_price.TryGetValue(security_code, out previous))
                                {
                                    // The first qualifying trade of a code starts from zero.
                                    previous = 0;
                                }

                                if (direction == "1")
                                {
                                    // Direction "1" adds and "-1" subtracts. Any other direction
                                    // leaves the entry unchanged, and does not create one if it is
                                    // missing.
                                    dic_stock_to_price[security_code] = previous + v;
                                }
                                else if (direction == "-1")
                                {
                                    dic_stock_to_price[security_code] = previous - v;
                                }
                            }
                        }
                    }

                    // Example: buys of 800000 and 500000 and a sell of 100000 give 1200000, which
                    // is over 1000000, so the row shows "120.00万元". Rows come out in the
                    // dictionary's enumeration order, with the code in the first column.
                    foreach (var item in dic_stock_to_price)
                    {
                        // The test is strict, so a net of exactly 1000000 is not listed.
                        if (item.Value > 100 * 10000)
                        {
                            list_data.Add(new BigTradeTableClass(item.Key, "  买入", "  " + (item.Value / 10000).ToString("F2") + "万元", "", null));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in two stages: it loads a reference file of prices keyed by security, then scans a
        /// folder of per-security trade files for buy records above 1000 and labels each one by
        /// price against that reference.
        /// </summary>
        private void anylsis_1000()
        {
            // 查找成交1000手的
            // 1. 打开昨日涨停文件，记录下昨日涨停的列表和昨日成交量
            // 2. 分析各个涨停的文件中是否有1000手的主动买
            // 3. 根据1000手位置信息，判断打板还是抢高位
            OpenFileDialog op = new OpenFileDialog
            {
                Title = "加载涨停文件",
                DefaultExt = "txt",
                Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            // Keys are the ToString form of a Security built from the market prefix and code, so
            // the folder file names must yield that same text.
            Dictionary<string, double> dic_stock_to_yestoday_price = new Dictionary<string, double>();
            // 加载涨停文件
            if (op.ShowDialog().Value)
            {
                using (FileStream fs = new FileStream(op.FileName, FileMode.Open))
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                {
                    string content = sr.ReadToEnd();

                    if (string.IsNullOrEmpty(content))
                    {
                        // An empty reference file ends the method before the folder dialog. A
                        // cancelled reference dialog does not: the folder scan still runs with an
                        // empty dictionary.
                        return;
                    }

                    // Records are split on "\r\n" only, so a file using bare "\n" line ends is
                    // read as one record. The empty record after a final line break has one field
                    // and is skipped.
                    content = content.Replace("\r\n", "@");
                    foreach (var record in content.Split('@'))
                    {
                        string[] info = record.Split('|');
                        // A record is expected as "CODE.SUFFIX|value"; fields after the second are
                        // ignored.
                        if (info.Length >= 2)
                        {
                            string[] code_parts = info[0].Split('.');
                            if (code_parts.Length >= 2)
                            {
                                // Only suffix "SH" maps to USHA; any other suffix maps to USZA.
                                if (code_parts[1] == "SH")
                                {
                                    dic_stock_to_yestoday_price[new Security("USHA", code_parts[0]).ToString()] = Convert.ToDouble(info[1]);
                                }
                                else
                                {
                                    dic_stock_to_yestoday_price[new Security("USZA", code_parts[0]).ToString()] = Convert.ToDouble(info[1]);
                                }
                            }
                        }
                    }
                }
            }

            // 对目录里的逐笔成交进行筛选
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            folder.Description = "选择文件夹";
            // Returning here leaves the table as it was, because list_data is only cleared after a
            // folder is chosen.
            if (folder.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            list_data.Clear();
            // Directory.GetFiles lists only the top level of the folder and returns files of every
            // extension.
            var files = Directory.GetFiles(folder.SelectedPath);
            for (int i = 0; i < files.Length; ++i)
            {
                string file = files[i];

                int txt_index = file.IndexOf(".txt");
                // Takes the ten characters before the first ".txt" as the lookup key. A path
                // without ".txt", or with fewer than ten characters before it, makes Substring
                // throw.
                string security_code = file.Substring(txt_index - 10, 10);

                // Reset per file, so each security gets at most one header row, and only if it has
                // a qualifying trade.
                bool need_header = true;

                using (FileStream fs = new FileStream(file, FileMode.Open))
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                {
                    string content = sr.ReadToEnd();

                    if (string.IsNullOrEmpty(content))
                    {
                        continue;
                    }

                    content = content.Replace("\r\n", "@");
                    foreach (var record in content.Split('@'))
                    {
                        string[] info = record.Split('|');
                        // time, direction,volume.price
                        if (info.Length >= 4)
                        {
                            // 买入的才记录时间
                            string direction = info[1];
                            // The direction must equal "买入" exactly; sell records never reach the
                            // price check.
                            if (direction == "买入")
                            {
                                double volume = Convert.ToDouble(info[2]);
                                double price = Convert.ToDouble(info[3]);
                                //先保留1000+的
                                if (volume > 1000)
                                {
                                    // The header row holds the key in its first column, and the
                                    // trade rows below it belong to that file.
                                    if (need_header)
                                    {
                                        // 写入股票代码作为区分
                                        list_data.Add(new BigTradeTableClass(security_code, "", "  ", "", null));
                                        need_header = false;
                                    }

                                    double z_price;
                                    // A missing key leaves z_price at 0, so both thresholds become
                                    // 0 and any positive price gets the first label.
                                    dic_stock_to_yestoday_price.TryGetValue(security_code, out z_price);
                                    // 根据价格区分打板还是高位
                                    string extra_info = "";
                                    // Example: z_price 11.00 gives 10.00 × 1.09 = 10.90 and 10.00
                                    // × 1.07 = 10.70. A price of 10.95 is labelled "打板", 10.80
                                    // "高位", and 10.50 gets no label.
                                    if (price > z_price / 1.1 * 1.09)
                                    {
                                        extra_info = "打板";
                                    }
                                    else if (price > z_price / 1.1 * 1.07)
                                    {
                                        extra_info = "高位";
                                    }

                                    // The time text and the volume text from the record are shown
                                    // unchanged.
                                    list_data.Add(new BigTradeTableClass(info[0], "  主动买入", "  " + info[2] + "万元", extra_info, null));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums buy and sell volume of records above 100 in each file of a chosen folder, and lists
        /// the files whose buying clearly dominates.
        /// </summary>
        private void anylsis_100()
        {
            // 查找成交100手的
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            folder.Description = "选择文件夹";
            if (folder.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            list_data.Clear();
            var files = Directory.GetFiles(folder.SelectedPath);
            for (int i = 0; i < files.Length; ++i)
            {
                string file = files[i];

                int txt_index = file.IndexOf(".txt");
                // Here the key is the six characters before ".txt", not ten as in anylsis_1000.
                string security_code = file.Substring(txt_index - 6, 6);

                using (FileStream fs = new FileStream(file, FileMode.Open))
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                {
                    // Totals are per file and start again at zero for the next file.
                    double buy_volume = 0;
                    double sell_volume = 0;

                    string content = sr.ReadToEnd();

                    if (string.IsNullOrEmpty(content))
                    {
                        continue;
                    }

                    content = content.Replace("\r\n", "@");
                    foreach (var record in content.Split('@'))
                    {
                        string[] info = record.Split('|');
                        // time, direction,volume.price
                        if (info.Length >= 3)
                        {
                            // Only three fields are needed, because price is not used here. A
                            // non-numeric volume throws and ends the scan.
                            double volume = Convert.ToDouble(info[2]);
                            // 先保留100+的
                            if (volume > 100)
                            {
                                // Every direction other than exactly "买入" counts as selling.
                                if (info[1] == "买入")
                                {
                                    buy_volume = buy_volume + volume;
                                }
                                else
                                {
                                    sell_volume = sell_volume + volume;
                                }
                            }
                        }
                    }

                    // Example: buy 6000 and sell 1500 give a net of 4500, and 6000 ≥ 5000 and 4500
                    // ≥ 4000, so a row is added. Buy 6000 with sell 2500 gives a net of 3500 and
                    // is dropped.
                    if (buy_volume >= 50 * 100 && buy_volume - sell_volume >= 40 * 100)
                    {
                        double v = buy_volume - sell_volume;
                        // The columns hold the code, the buy total, the sell total and the net, in
                        // that order.
                        list_data.Add(new BigTradeTableClass(security_code, buy_volume.ToString(), sell_volume.ToString(), v.ToString(), null));
                    }
                }
            }
        }

        /// <summary>
        /// SelectedDate.Value throws InvalidOperationException when no date is selected.
        /// </summary>
        private void anylsis_count()
        {
            DateTime dt = picker.SelectedDate.Value;
            // 查询15点的时候插入一笔最新的数据
            end_time = new DateTime(dt.Year, dt.Month, dt.Day, 15, 0, 0);
            // The request covers the chosen day from 09:25 to 15:00. The constructor takes the end
            // time before the start time.
            start_time = new DateTime(dt.Year, dt.Month, dt.Day, 9, 25, 0);

            // 开始请求数据
            transaction_detail_RequestArgs request_args = new transaction_detail_RequestArgs(_security, end_time,
                    start_time, request_fileds);
            // The reply is handled by OnCountHandleReply, which sends its UI work through
            // Dispatcher.Invoke.
            DataService.Current.Provider.SendRequest(request_args).RequestReplied(OnCountHandleReply);
        }

        /// <summary>
        /// Checks the reply, stores its records under lock, calls deal_data_to_every_trade, and
        /// then walks list_all_trade_data to net trade counts inside 09:30 to 14:59.
        /// </summary>
        public void OnCountHandleReply(Requestor requestor, ReplyData data)
        {
            var reply_data = data as transaction_detail_ReplyData;
            // 明显和请求不同直接退出
            if (reply_data.code != _security)
            {
                // Each of the three early exits shows the same no-data message through
                // request_next on the UI thread.
                this.Dispatcher.Invoke(() => { request_next("该日期暂无交易数据，请重新选择日期"); ; });
                return;
            }

            RequestArgs args = requestor.request_args;
            if (args == null)
            {
                this.Dispatcher.Invoke(() => { request_next("该日期暂无交易数据，请重新选择日期"); });
                return;
            }

            if (reply_data.data.Count <= 0)
            {
                this.Dispatcher.Invoke(() => { request_next("该日期暂无交易数据，请重新选择日期"); });
                return;
            }

            // lock_obj is static, so this lock is shared by every instance of the control.
            lock (lock_obj)
            {
                // 翻页请求
                foreach (var index_with_detail in reply_data.data)
                {
                    // 从最前面
                    double date_time = index_with_detail.Item2[QuoteField.date_time].ValueAs<double>();
                    // Entries are keyed by date_time, so a later record with the same timestamp
                    // replaces the earlier one.
                    double latest = index_with_detail.Item2[QuoteField.latest].ValueAs<double>();
                    double transaction_volume
                        = index_with_detail.Item2[QuoteField.transaction_volume].ValueAs<double>();
                    double volclass = index_with_detail.Item2[QuoteField.volclass].ValueAs<double>();
                    int index = index_with_detail.Item1;

                    // 假设一秒只有一次闪电大笔交易
                    dic_index_to_price_volume[date_time] = new data_struct(latest, transaction_volume, volclass, index);
                }
            }

            // 分离每笔交易
            deal_data_to_every_trade();

            // Adds the list_money count of trades whose volclass is 1 and subtracts it for every
            // other volclass.
            double net_trade_count = 0;
            foreach (var trade in list_all_trade_data)
            {
                DateTime dt = converter.to_datetime((long)trade.time, -8 * 60 * 60, false);
                // Trades in the 15:00 minute and those from 09:25 to 09:29 are left out of the
                // count.
                if (dt.Hour == 15 && dt.Minute == 0)
                {
                    continue;
                }
                if (dt.Hour == 9 && dt.Minute < 30)
                {
                    continue;
                }

                if (trade.volclass == 1)
                {
                    net_trade_count = net_trade_count + trade.list_money.Count;
                }
                else
                {
                    net_trade_count = net_trade_count - trade.list_money.Count;
                }
            }
        }

        // 分析数据
        private void handle_req_all_block_real_time_sorted_related_securities(Requestor requestor, ReplyData reply)
        {
            // The requested block's Security is used as the key into dic_sec_to_name.
            Security block_security = (requestor.request_args as SortedRelatedSecuritiesRequestArgs).security;  // 100的板块代码
            string name;

            // Every handler in this chain passes its requestor to GC_Timer_Instance once the reply
            // arrives.
            GC_Timer_Instance.GetInstance().AddNewRequest(requestor);

            // Only blocks whose name was stored by handle_req_all_block_real_time get a file.
            if (dic_sec_to_name.TryGetValue(block_security, out name))
            {
                // FileMode.Create overwrites an existing file with the same block name in the
                // application base directory.
                using (FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "//" + name + ".txt", FileMode.Create))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    var data = (reply as SortedRelatedSecuritiesReplyData).securities;
                    foreach (var it in data)
                    {
                        // Writes one security per line, using its ToString form.
                        sw.WriteLine(it.ToString());
                    }
                }
            }
        }

        // 随便发一个加工
        private void handle_req_all_block_real_time(Requestor __, ReplyData dataList)
        {
            // Second step of the chain: it takes the names of the block securities and requests
            // each block's member list.
            RealtimeReplyData data = dataList as RealtimeReplyData;

            GC_Timer_Instance.GetInstance().AddNewRequest(__);

            //开启功能
            foreach (var record in data.data)
            {
                FieldValue fv;
                // Records without a security_name field are skipped and get no follow-up request.
                if (record.Value.TryGetValue(QuoteField.security_name, out fv))
                {
                    string name = fv.ValueAs<string>();
                    // The name is stored before the request is sent, so the sorted-securities
                    // handler can find it when the reply arrives.
                    dic_sec_to_name[record.Key] = name;
                    // 获取他们的两百支股票
                    var order = sort_args.make_sort_args<Field>(0, 200, sort_order.descending, QuoteField.rise_percentage);

                    // Asks for entries 0 to 200 of the block's related securities, sorted by
                    // rise_percentage descending.
                    SortedRelatedSecuritiesRequestArgs req_sec_args = new SortedRelatedSecuritiesRequestArgs(record.Key, order);
                    DataService.Current.Provider.SendRequest(req_sec_args)
                                .DoneUI(handle_req_all_block_real_time_sorted_related_securities);
                }
            }
        }

        // 得到block 列表
        private void handle_req_all_block(Requestor req, ReplyData data)
        {
            // First handler of the chain: it takes the sorted block list and requests
            // rise_percentage and security_name for all blocks in one realtime request.
            ReplyData reply_data = data;

            GC_Timer_Instance.GetInstance().AddNewRequest(req);

            var fields = new List<Field> { QuoteField.rise_percentage, QuoteField.security_name };
            // An empty block list ends the chain here, so no files are written.
            if (((reply_data as SortedCollectionReplyData).securities).Count != 0)
            {
                // 获得对应的名字
                RealtimeRequestArgs rt_req_args = new RealtimeRequestArgs((reply_data as SortedCollectionReplyData).securities, fields);
                DataService.Current.Provider.SendRequest(rt_req_args)
                                .DoneUI(handle_req_all_block_real_time);
            }
        }

        /// <summary>
        /// Starts the block chain: req_all_block, then handle_req_all_block, then
        /// handle_req_all_block_real_time, then one file per block.
        /// </summary>
        private void req_all_block()
        {
            List<Field> fields = new List<Field>();
            fields.Add(QuoteField.rise_percentage);
            fields.Add(QuoteField.security_name);

            // Requests entries 0 to 300 of the collection, sorted by rise_percentage descending.
            var order = sort_args.make_sort_args<Field>(0, 300, sort_order.descending, QuoteField.rise_percentage);

            // 这里改成同花顺的
            SortedCollectionRequestArgs req_sec_args = new SortedCollectionRequestArgs((uint)Blocks.jalsavan_hs_bk.id, order);
            DataService.Current.Provider.SendRequest(req_sec_args).DoneUI(handle_req_all_block);
        }

        /// <summary>
        /// Three stages: load a reference value per security, total buy and sell volume per
        /// security from a folder of trade files, then sum those totals over the codes listed in
        /// each block file. The block rows are shown and also written to a tab-separated file.
        /// </summary>
        private void cal_all_block()
        {
            OpenFileDialog op = new OpenFileDialog
            {
                Title = "加载涨停文件",
                DefaultExt = "txt",
                Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            // Filled by the same "CODE.SUFFIX|value" parsing as in anylsis_1000.
            Dictionary<string, double> dic_stock_to_yestoday_volume = new Dictionary<string, double>();

            // 加载涨停文件
            if (op.ShowDialog().Value)
            {
                using (FileStream fs = new FileStream(op.FileName, FileMode.Open))
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                {
                    string content = sr.ReadToEnd();

                    if (string.IsNullOrEmpty(content))
                    {
                        // An empty reference file ends the whole method; a cancelled dialog
                        // continues with an empty dictionary.
                        return;
                    }

                    content = content.Replace("\r\n", "@");
                    foreach (var record in content.Split('@'))
                    {
                        string[] info = record.Split('|');
                        if (info.Length >= 2)
                        {
                            string[] code_parts = info[0].Split('.');
                            if (code_parts.Length >= 2)
                            {
                                if (code_parts[1] == "SH")
                                {
                                    dic_stock_to_yestoday_volume[new Security("USHA", code_parts[0]).ToString()] = Convert.ToDouble(info[1]);
                                }
                                else
                                {
                                    dic_stock_to_yestoday_volume[new Security("USZA", code_parts[0]).ToString()] = Convert.ToDouble(info[1]);
                                }
                            }
                        }
                    }
                }
            }

            // 对目录里的逐笔成交进行筛选
            System.Windows.Forms.FolderBrowserDialog folder = new System.Windows.Forms.FolderBrowserDialog();
            folder.Description = "选择数据源文件夹";
            // If this dialog is cancelled, no totals are computed, but the block stage still runs
            // on whatever totals remain in the fields.
            if (folder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                list_data.Clear();
                var files = Directory.GetFiles(folder.SelectedPath);
                for (int i = 0; i < files.Length; ++i)
                {
                    string file = files[i];

                    int txt_index = file.IndexOf(".txt");
                    // The ten characters before ".txt" must match a reference key for the
                    // sell-side test below to apply.
                    string security_code = file.Substring(txt_index - 10, 10);

                    using (FileStream fs = new FileStream(file, FileMode.Open))
                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        // Running buy and sell volume for this one file.
                        double code_buy = 0;
                        double code_sell = 0;

                        string content = sr.ReadToEnd();
                        if (string.IsNullOrEmpty(content))
                        {
                            continue;
                        }

                        content = content.Replace("\r\n", "@");

                        string[] cs = content.Split('@');

                        double yestoday_volume = 0;
                        // A missing key leaves yestoday_volume at 0.
                        dic_stock_to_yestoday_volume.TryGetValue(security_code, out yestoday_volume);

                        foreach (string record in cs)
                        {
                            string[] info = record.Split('|');

                            //time, direction, volume.price
                            if (info.Length >= 4)
                            {
                                double volume = Convert.ToDouble(info[2]);
                                // Records with direction "买入" always count as buys, whatever their
                                // price.
                                if (info[1] == "买入")
                                {
                                    code_buy = code_buy + volume;
                                }
                                else
                                {
                                    // A non-buy record counts as a buy when its price field equals
                                    // the reference value exactly. With a reference of 12.10, a
                                    // sell at "12.10" adds to code_buy and a sell at "12.09" adds
                                    // to code_sell.
                                    if (yestoday_volume == Convert.ToDouble(info[3]))
                                    {
                                        code_buy = code_buy + volume;
                                    }
                                    else
                                    {
                                        code_sell = code_sell + volume;
                                    }
                                }
                            }
                        }

                        // 每个股票的总共的买入卖出
                        dic_code_to_total_buy[security_code] = code_buy;
                        // These dictionaries are fields. Each run overwrites the entries for the
                        // codes it reads but never removes others, so codes from earlier runs
                        // still count in block totals.
                        dic_code_to_total_sell[security_code] = code_sell;
                    }
                }
            }

            // 把板块读取一遍，然后进行计算然后 排序等
            System.Windows.Forms.FolderBrowserDialog block_folder = new System.Windows.Forms.FolderBrowserDialog();
            block_folder.Description = "选择板块文件夹";
            if (block_folder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Clearing again means the table ends up holding only block rows.
                list_data.Clear();
                // The output file in the application base directory is recreated on each run.
                using (FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "//0927_bk.txt"
                , FileMode.Create))
                using (StreamWriter sw = new StreamWriter(
                    fs, Encoding.Default))

                {
                    var block_files = Directory.GetFiles(block_folder.SelectedPath);
                    for (int i = 0; i < block_files.Length; ++i)
                    {
                        string file = block_files[i];
                        int txt_index = file.IndexOf(".txt");
                        int slash_index = file.LastIndexOf("\\");

                        // The block name is the text between the last backslash and ".txt"; for
                        // example "C:\\data\\bank.txt" gives "bank".
                        string block = file.Substring(slash_index + 1, txt_index - slash_index - 1);
                        using (FileStream block_stream = new FileStream(file, FileMode.Open))
                        using (StreamReader sr = new StreamReader(block_stream, Encoding.Default))
                        {
                            string content = sr.ReadToEnd();
                            if (string.IsNullOrEmpty(content))
                            {
                                // An empty block file produces neither a table row nor an output
                                // line.
                                continue;
                            }

                            content = content.Replace("\r\n", "@");

                            string[] cs = content.Split('@');

                            double block_buy = 0;
                            double block_sell = 0;
                            // Each line must be a code that exactly matches a key in the totals.
                            // Lines with extra spaces, and the empty trailing record, match
                            // nothing and add zero.
                            foreach (string s in cs)
                            {
                                double buy_volue = 0;
                                double sell_value = 0;

                                if (dic_code_to_total_buy.TryGetValue(s, out buy_volue))
                                {
                                    block_buy += buy_volue;
                                }

                                if (dic_code_to_total_sell.TryGetValue(s, out sell_value))
                                {
                                    block_sell += sell_value;
                                }
                            }

                            // Example: codes A (buy 300, sell 100) and B (buy 50, sell 200) give
                            // buy 350, sell 300 and net 50. Values are rounded with F0 and
                            // right-aligned to widths 8, 8 and 7.
                            list_data.Add(new BigTradeTableClass(block, block_buy.ToString("F0").PadLeft(8), block_sell.ToString("F0").PadLeft(8), (block_buy - block_sell).ToString("F0").PadLeft(7), null));
                            // Writes the same four values to the output file, tab-separated.
                            sw.WriteLine(block + "\t" + block_buy.ToString("F0").PadLeft(8) + "\t" + block_sell.ToString("F0").PadLeft(8) + "\t" +
(block_buy - block_sell).ToString("F0").PadLeft(7));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static, so all instances of this control share one lock.
        /// </summary>
        private static object lock_obj = new object();

        /// <summary>
        /// Turns on the time filter for both the control and the slider, enables the reset button,
        /// and redraws the data and the trade map. Its body is the same as mu.
        /// </summary>
        private void mt()
        {
            _is_filter_time = true;
            slider.is_filter = true;
            btn_reset_push.IsEnabled = true;
            out_put_data(false);
            out_put_trade_map();
        }

        /// <summary>
        /// Same steps as mt: enables time filtering and the reset button, then redraws.
        /// </summary>
        private void mu()
        {
            _is_filter_time = true;
            slider.is_filter = true;
            btn_reset_push.IsEnabled = true;
            out_put_data(false);
            out_put_trade_map();
        }

        /// <summary>
        /// Resets the control's state through reset_state, then redraws the data and the trade map.
        /// </summary>
        private void mv(object sender, RoutedEventArgs e)
        {
            reset_state();
            out_put_data(false);
            out_put_trade_map();
        }

        /// <summary>
        /// Toggles the right-hand distribution panel. It swaps the icon and tooltip, saves the
        /// state as "true" or "false" under a personal_center key, and sets the parent window width
        /// to 670 when collapsed or 910 when expanded.
        /// </summary>
        private void mw(object sender, RoutedEventArgs e)
        {
            // 展开或收起右侧分布图
            if (br_expand.IsVisible)
            {
                // Collapse branch: runs when the panel is currently visible.
                WeldalioIcon icon_right = InitRightImage(ImageType.Right);
                lb_right_image.Content = icon_right;
                br_expand.Visibility = Visibility.Collapsed;
                personal_center.instance.SetValue("layout_set/layout_btn_state/bigtrade_collapsed_button", "false", true);
                lb_right_image.ToolTip = "显示分布图";
                // The parent window is looked up only once and then cached in parent_window.
                if (parent_window == null)
                {
                    parent_window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                }
                ((FrameworkElement)parent_window).Width = 670;
                // Only this collapse branch sends a WeldalioBratenor action; the expand branch
                // does not.
                WeldalioBratenor.Current.SendActionInPage(default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "隐藏分布", "超级资金" });
                return;
            }

            WeldalioIcon icon_left = InitRightImage(ImageType.Left);
            lb_right_image.Content = icon_left;
            br_expand.Visibility = Visibility.Visible;
            personal_center.instance.SetValue("layout_set/layout_btn_state/bigtrade_collapsed_button", "true", true);
            lb_right_image.ToolTip = "隐藏分布图";
            if (parent_window == null)
            {
                parent_window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
            }
            ((FrameworkElement)parent_window).Width = 910;
        }

        /// <summary>
        /// Button handler that runs the 09:25 net analysis.
        /// </summary>
        private void mx(object sender, RoutedEventArgs e)
        {
            // 查看竞价1000+的股票
            anylsis_jingjia();
        }

        /// <summary>
        /// Button handler that runs the per-file 100+ volume analysis.
        /// </summary>
        private void my(object sender, RoutedEventArgs e)
        {
            anylsis_100();
        }

        /// <summary>
        /// Button handler that runs the three-stage block aggregation.
        /// </summary>
        private void mz(object sender, RoutedEventArgs e)
        {
            // 计算板块资金流入，流出
            cal_all_block();
        }

        /// <summary>
        /// Button handler that calls req_5day_data.
        /// </summary>
        private void nb(object sender, RoutedEventArgs e)
        {
            // 全体板块的逐笔成交买入金额（近5日）
            req_5day_data();
        }

        /// <summary>
        /// Resets the view: clears results and labels, selects today, sets the slider range back to
        /// 09:30–15:00 today, turns off time filtering and scroll watching, recalculates through
        /// btn_cal_click, and reports the action.
        /// </summary>
        private void nc(object sender, RoutedEventArgs e)
        {
            // 重置
            list_data.Clear();
            tb_total.Text = "";
            tb_total_right.Text = "";
            lb.Content = "";
            picker.SelectedDate = DateTime.Today;
            ((TextBox)tb1).Text = "30";

            _is_filter_time = false;
            slider.is_filter = false;
            btn_reset_push.IsEnabled = false;
            // The minimum and current value of each slider end are both set, so the range and the
            // selection match before slider.reset runs.
            slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            slider.right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            slider.reset();

            _is_watch_scroll_change = false;
            // Recalculates only after every field above is reset, so the new calculation uses the
            // default inputs.
            btn_cal_click();
            WeldalioBratenor.Current.SendActionInPage(default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "重置", "超级资金" });
        }

        /// <summary>
        /// Text-change handler: clears all results and state and stops the subscription, so nothing
        /// left on screen belongs to the old input.
        /// </summary>
        private void nd(object sender, TextChangedEventArgs e)
        {
            list_data.Clear();
            tb_total.Text = "";
            tb_total_right.Text = "";
            lb.Content = "";
            reset_state();
            if (data_subscriptor != null)
            {
                data_subscriptor.Cancel();
            }
        }

        /// <summary>
        /// Mouse handler: if main_textbox carries a WarnTag, it fills the box with that security's
        /// code and name.
        /// </summary>
        private void ne(object sender, MouseButtonEventArgs e)
        {
            WarnTag tag = main_textbox.Tag as WarnTag;
            if (tag != null)
            {
                // 设置好当前的
                main_textbox.Text = tag.WarnSecurity.Code + " " + tag.Name;
            }
        }

        /// <summary>
        /// Stops the subscription, forces a garbage collection, and queues
        /// GC_Timer_Instance.ClearNow on the dispatcher.
        /// </summary>
        private void nf(object sender, RoutedEventArgs e)
        {
            if (data_subscriptor != null)
            {
                data_subscriptor.Cancel();
            }

            // GC.Collect forces a collection of all generations right away.
            GC.Collect();
            // BeginInvoke only queues the clear, so it runs after this handler returns.
            this.Dispatcher.BeginInvoke(new Action(() => { GC_Timer_Instance.GetInstance().ClearNow(); }));
        }

        /// <summary>
        /// Treats Return, including Return handled by an input method editor, as a request to
        /// recalculate.
        /// </summary>
        private void ng(object sender, KeyEventArgs e)
        {
            // 输入框数字改变的时候
            if (e.Key == Key.Return || e.ImeProcessedKey == Key.Return)
            {
                // Return pressed inside main_textbox is ignored by this handler.
                if (e.OriginalSource == main_textbox)
                {
                    return;
                }
                btn_cal_click();
            }
        }
    }
}
