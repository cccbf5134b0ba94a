/*
 * Nested types and handlers behind a trade-analysis user control. Row types hold tick trades, and
 * data_struct and per_trade_data_struct read and write comma-separated records, with '|'
 * separating a list of data_struct records. A WPF converter turns a row's expand_info into an
 * expand_label showing limit-price and passive buy/sell notes. When the control becomes visible,
 * nh resets state, restarts m_timer_queset_ad, resolves the trade date (first requesting session
 * info if none is cached) and sends a realtime request for _security. np loads codes from a text
 * file and requests history for list_all_code[cur_index], with the reply handled by
 * OnHandleAllCodeHistoryReply.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using System.Windows.Input;
using System.Text;
using System.IO;
using Weldalio.Sdk.Controls;
using System.Windows.Media;
using System.Globalization;
using System.Timers;
using System.Collections.Concurrent;
using W = System.Windows;
using System.Windows.Threading;
using Weldalio.Core;

namespace Module.TransactionDetails
{
    public partial class BigTradeAnlysis : UserControl, IWeakEventListener
    {
        /// <summary>
        /// Extra per-row data read by SpecialConvert: limit flags, the sell side, and a list of
        /// (money, class) pairs. An entry with class value 1 is shown as a passive buy and any
        /// other class value as a passive sell.
        /// </summary>
        public class expand_info
        {
            public bool is_upper_limit = false;
            public bool is_lower_limit = false;
            public bool is_sell = false;
            public List<KeyValuePair<double, int>> list_moneys_to_class = new List<KeyValuePair<double, int>>();
        }

        /// <summary>
        /// 逐笔成交列表
        /// </summary>
        public class BigTradeTableClass
        {
            /// <summary>
            /// Display names give the column headers: time, direction, amount, average cost and
            /// remark.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Name = "时间")]
            public string time { get; set; }

            [System.ComponentModel.DataAnnotations.Display(Name = "方向")]
            public string fang_xiang { get; set; }

            [System.ComponentModel.DataAnnotations.Display(Name = "金额")]
            public string money { get; set; }

            [System.ComponentModel.DataAnnotations.Display(Name = "平均成本")]
            public string ave { get; set; }

            [System.ComponentModel.DataAnnotations.Display(Name = "备注")]
            public expand_info info { get; set; }

            public BigTradeTableClass(string ti, string fx, string mo, string av, expand_info inf)
            {
                time = ti; fang_xiang = fx; money = mo; ave = av; info = inf;
            }

        }

        /// <summary>
        /// One-way converter that builds an expand_label for the remark column. It returns an empty
        /// string when there is nothing to show, and ConvertBack throws.
        /// </summary>
        public class SpecialConvert : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                expand_info v = value as expand_info;
                // Nothing is shown when the value is not an expand_info, or when it has no money
                // entries and neither limit flag is set; in that case an empty string is returned
                // instead of a label.
                if (v == null || (v.list_moneys_to_class.Count == 0 && !v.is_upper_limit && !v.is_lower_limit))
                {
                    return "";
                }
                else
                {
                    expand_label l = new expand_label();
                    List<string> list_show_text = new List<string>();
                    // prompt is put in front of every buy/sell line below. It stays empty unless
                    // the DaBan option is on, the row is at a limit, and the first entry's class
                    // is 1 for an upper limit or 5 for a lower limit.
                    string prompt = "";
                    // With the DaBan option on, a limit row gets either a prompt or an extra
                    // leading line. Example: is_upper_limit with a first entry of class 1 sets
                    // prompt to the upper-limit tag, so a 123456 buy becomes the tag, the
                    // passive-buy text, "  12" and 万元. If the first class is not 1, a separate
                    // board-money line is added instead.
                    if (check_menu_instance.get_instance().Option_DaBan)
                    {
                        if (v.list_moneys_to_class.Count > 0)
                        {
                            if (v.is_upper_limit)
                            {
                                if (v.list_moneys_to_class[0].Value == 1)
                                {
                                    prompt = "(涨停)";
                                }
                                else
                                {
                                    list_show_text.Add("打板资金");
                                }
                            }
                            else if (v.is_lower_limit)
                            {
                                if (v.list_moneys_to_class[0].Value == 5)
                                {
                                    prompt = "(跌停)";
                                }
                            }
                        }
                        else if (v.is_upper_limit)
                        {
                            if (v.is_sell)
                            {
                                list_show_text.Add("(涨停)");
                            }
                            else
                            {
                                list_show_text.Add("打板资金");
                            }
                        }
                        else if (v.is_lower_limit)
                        {
                            if (!v.is_sell)
                            {
                                list_show_text.Add("(跌停)");
                            }

                        }
                    }
                    // Each entry becomes one line, with the amount divided by 10000, rounded by F0
                    // and left-padded to four characters. When the matching Buy or Sell option is
                    // off, only the prompt is added, and nothing at all if the prompt is empty.
                    foreach (KeyValuePair<double, int> item in v.list_moneys_to_class)
                    {
                        if (item.Value == 1)
                        {
                            if (check_menu_instance.get_instance().Option_Buy)
                            {
                                list_show_text.Add(prompt + "被动买入" + (item.Key / 10000).ToString("F0").PadLeft(4) + "万元");
                            }
                            else if (!string.IsNullOrEmpty(prompt))
                            {
                                list_show_text.Add(prompt);
                            }
                        }
                        else
                        {
                            if (check_menu_instance.get_instance().Option_Sell)
                            {
                                list_show_text.Add(prompt + "被动卖出" + (item.Key / 10000).ToString("F0").PadLeft(4) + "万元");
                            }
                            else if (!string.IsNullOrEmpty(prompt))
                            {
                                list_show_text.Add(prompt);
                            }
                        }
                    }
                    // The first line always goes into Left_expand. right_expand is made visible
                    // and given the whole list only for two or more lines, so a single-line row
                    // shows no expander.
                    if (list_show_text.Count == 0)
                    {
                        l.Left_expand.Content = "";
                        l.right_expand.Visibility = Visibility.Collapsed;
                    }
                    else if (list_show_text.Count == 1)
                    {
                        l.Left_expand.Content = "  " + list_show_text[0];
                        l.right_expand.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        l.Left_expand.Content = "  " + list_show_text[0];
                        l.list_show_text = list_show_text;
                        l.right_expand.Visibility = Visibility.Visible;
                    }
                    l.Width = 175;
                    l.Height = 18;

                    l.Margin = new System.Windows.Thickness(0);
                    l.VerticalAlignment = VerticalAlignment.Top;
                    l.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;


                    return l;


                }
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
        public delegate void request_all(string msg);

        /// <summary>
        /// 缓存切片结构
        /// </summary>
        private class every_trade_struct
        {
            /// <summary>
            /// Buy and sell volume and money totals for one slice. The parameterless constructor
            /// starts all four at zero.
            /// </summary>
            public double buy_vol;
            public double buy_money;
            public double sell_vol;
            public double sell_money;

            public every_trade_struct(double bvo, double bmo, double svo, double smo)
            {
                buy_vol = bvo;
                buy_money = bmo;
                sell_vol = svo;
                sell_money = smo;
            }

            public every_trade_struct()
            {
                buy_vol = 0;
                buy_money = 0;
                sell_vol = 0;
                sell_money = 0;
            }
        };


        //数据结构s
        public class data_struct
        {
            /// <summary>
            /// One trade record: price, volume, volume class and time, all stored as doubles.
            /// </summary>
            public double price;
            public double vol;
            public double volclass;
            public double time;
            public data_struct(double pr, double vo, double volc,double trade_time)
            {
                price = pr;
                vol = vo;
                volclass = volc;
                time = trade_time;
            }

            /// <summary>
            /// Parses a '|'-separated list of records and returns null for a null or empty string.
            /// Empty segments are skipped, while segments that FromHuaCodeString rejects still add
            /// a null entry. Example: "10.5,200,1,93000|" yields one record, because the trailing
            /// empty segment is skipped.
            /// </summary>
            public static List<data_struct> FromHuaCodeStringList(string value)
            {
                if (string.IsNullOrEmpty(value)) return null;
                string[] vs = value.Split('|');

                List<data_struct> result = new List<data_struct>();
                foreach (string item in vs)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        result.Add(FromHuaCodeString(item));
                    }
                }

                return result;
            }

            public static data_struct FromHuaCodeString(string value)
            {
                // At least four comma-separated fields are needed, each parsed in the invariant
                // culture. Extra fields are ignored, and any parse failure returns null.
                string[] etms = value.Split(',');

                double price, vol, volclass;
                double time = 0;
                var st = NumberStyles.Float | NumberStyles.AllowThousands;
                var ci = CultureInfo.InvariantCulture;
                if (etms.Length >= 4
                    && double.TryParse(etms[0], st, ci, out price)
                    && double.TryParse(etms[1], st, ci, out vol)
                    && double.TryParse(etms[2], st, ci, out volclass)
                    && double.TryParse(etms[3], st, ci, out time))
                {
                    
                    return new data_struct(price, vol, volclass, time);
                }
                else
                {
                    return null;
                }
            }

            public string ToHuaCodeString()
            {
                // Price is written with two decimals and the other fields in the invariant culture's
                // default format, so a round trip can round the price.
                return string.Join(",", new string[] { price.ToString("F2", CultureInfo.InvariantCulture), vol.ToString(CultureInfo.InvariantCulture), volclass.ToString(CultureInfo.InvariantCulture), time.ToString(CultureInfo.InvariantCulture) });
            }
        }



        //数据结构s
        public class per_trade_data_struct
        {
            /// <summary>
            /// A trade's money, price, volume, volume class and time, plus its related data_struct
            /// records.
            /// </summary>
            public double money;
            public double price;
            public double vol;
            public double volclass;
            public double time;
            public List<data_struct> list_money = new List<data_struct>();


            public per_trade_data_struct(double mo, double pr, double vo, double volc, double trade_time, List<data_struct> list)
            {
                money = mo;
                price = pr;
                vol = vo;
                volclass = volc;
                time = trade_time;
                // The constructor argument replaces the initial empty list, so list_money can be
                // null. FromHuaCodeString passes the result of FromHuaCodeStringList, which is
                // null for an empty sub-string.
                list_money = list;
            }
            /// <summary>
            /// Reads the header fields in the order money, price, vol, volclass, time from value,
            /// and the record list from data_struct_value. With fewer than five fields or a failed
            /// parse, it returns null and the list is never parsed.
            /// </summary>
            public static per_trade_data_struct FromHuaCodeString(string value, string data_struct_value)
            {
                string[] etms = value.Split(',');
                double price, vol, volclass, money;
                double time = 0;
                var st = NumberStyles.Float | NumberStyles.AllowThousands;
                var ci = CultureInfo.InvariantCulture;
                if (etms.Length >= 5
                    && double.TryParse(etms[0], st, ci, out money)
                    && double.TryParse(etms[1], st, ci, out price)
                    && double.TryParse(etms[2], st, ci, out vol)
                    && double.TryParse(etms[3], st, ci, out volclass)
                    && double.TryParse(etms[4], st, ci, out time))
                {
                    return new per_trade_data_struct(money, price, vol, volclass, time, data_struct.FromHuaCodeStringList(data_struct_value));
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Writes the five header fields in the order they are parsed, with price to two
            /// decimals. list_money is not part of the output, so a round trip needs it stored
            /// apart, as the second argument to FromHuaCodeString.
            /// </summary>
            public string ToHuaCodeString()
            {
                return string.Join(",", new string[] {
                        money.ToString(CultureInfo.InvariantCulture),price.ToString("F2", CultureInfo.InvariantCulture), vol.ToString(CultureInfo.InvariantCulture), volclass.ToString(CultureInfo.InvariantCulture),time.ToString(CultureInfo.InvariantCulture) });
            }
        };


        /// <summary>
        /// Orders data_struct records by price times volume, largest first. Example: 10 x 300 =
        /// 3000 sorts before 20 x 100 = 2000.
        /// </summary>
        public class double_max_to_min_comparer : IComparer<data_struct>
        {

            public virtual int Compare(data_struct x, data_struct y)
            {
                double xm = x.price * x.vol;
                double ym = y.price * y.vol;

                if (xm > ym) { return -1; }

                else if (xm == ym) { return 0; }

                else { return 1; }//x<y 
            }
        }

        public class struct_time_to_value
        {
            public DateTime time;
            public double money;
            public double price;
            public struct_time_to_value(DateTime ti, double mo, double pr)
            {
                time = ti;
                money = mo;
                price = pr;
            }
        }

        /// <summary>
        /// Handler for a boolean dependency-property change. When the new value is true and a
        /// parent module is set, it resets state, renames the menu title, restarts
        /// m_timer_queset_ad, sets the picker to the trade date, requests realtime data for
        /// _security and refreshes break_stocks. When the new value is false, it stops the timer
        /// and the break_stocks requests.
        /// </summary>
        void nh(object s1, DependencyPropertyChangedEventArgs e1)
        {
            if ((bool)e1.NewValue && _ParentModule != null)
            {
                reset_state();

                change_menu_title_name();

                this.m_timer_queset_ad.Stop();
                this.m_timer_queset_ad.Start();

                Security secc = new Security((Market)"USHI", new Code("1A0001"));
                string value = time_zone_market_info_service.instance.GetSession(secc);
                // When no session string is cached, session info is requested first. The date, the
                // realtime request and the break_stocks refresh then run in the callback after
                // SaveData, so GetTradeDate has data. The return stops these steps from also
                // running below.
                if (string.IsNullOrEmpty(value))
                {
                   BlockServerRequestReleatedBlockIdArgs ar = new BlockServerRequestReleatedBlockIdArgs(secc, BlockServerFuncType.BLOCK_TIME_INFO);
                    DataService.Current.Provider.SendRequest(ar).DoneUI((sender, e10) =>
                    {
                        BlockServerIndustyReplyData blockReply = e10 as BlockServerIndustyReplyData;
                            GC_Timer_Instance.GetInstance().AddNewRequest(sender);

                            Security m_sec = ((sender.request_args as BlockServerRequestReleatedBlockIdArgs).security);
                            time_zone_market_info_service.instance.SaveData(m_sec, blockReply._data);
                            // The trade date must be in the form yyyyMMdd, because ParseExact
                            // throws for any other shape.
                            DateTime m_dt = DateTime.ParseExact(time_zone_market_info_service.instance.GetTradeDate(secc), "yyyyMMdd", CultureInfo.CurrentCulture); 

                            this.picker.SelectedDate = m_dt;
                            RealtimeRequestArgs request_args = new RealtimeRequestArgs(new List<Security> { _security }, list_fields);
                            Requestor cf = DataService.Current.Provider.SendRequest(request_args).DoneUI((@as, data) =>
                            {
                                RealtimeReplyData realtimeReply = data as RealtimeReplyData;
                                InitAddDialogData(realtimeReply, _security);
                                GC_Timer_Instance.GetInstance().AddNewRequest(@as);
                            });


                            if (break_stocks != null)
                            {
                                break_stocks.RequestData();
                            }
                    });

                    return;
                }
                DateTime time = DateTime.ParseExact(time_zone_market_info_service.instance.GetTradeDate(secc), "yyyyMMdd", CultureInfo.CurrentCulture); this.picker.SelectedDate = time;

                RealtimeRequestArgs realtimeArgs = new RealtimeRequestArgs(new List<Security> { _security }, list_fields);
                Requestor r = DataService.Current.Provider.SendRequest(realtimeArgs).DoneUI((e, data) =>
                {
                    RealtimeReplyData realtimeReply = data as RealtimeReplyData;
                    InitAddDialogData(realtimeReply, _security);
                    GC_Timer_Instance.GetInstance().AddNewRequest(e);
                });

                if (break_stocks != null)
                {
                    break_stocks.RequestData();
                }
            }
            else
            {
                this.m_timer_queset_ad.Stop();
                if (break_stocks != null)
                {
                    break_stocks.StopRequest();
                }

            }
        }


        /// <summary>
        /// Timer callback that calls request_ad on the timer's own thread, without going through
        /// the dispatcher.
        /// </summary>
        void nk(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.request_ad();
        }
        /// <summary>
        /// Runs request_next on the UI thread through Dispatcher.Invoke, which waits until it
        /// finishes. Stopping m_timer_fresh afterwards makes it fire once per start.
        /// </summary>
        void nl(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.request_next("");
            }));
            m_timer_fresh.Stop();
        }
        /// <summary>
        /// Same pattern as nl, but passes a timeout message to request_next and stops
        /// m_timer_time_out.
        /// </summary>
        void nn(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.request_next("请求超时");
            }));
            m_timer_time_out.Stop();
        }
        /// <summary>
        /// Starts a batch run. It empties output.txt, cancels any subscription and clears cached
        /// data and totals. It then reads the limit and the day's 9:25 to 15:00 window, loads codes
        /// from a chosen text file, and requests history for the code at cur_index.
        /// </summary>
        void np(object se1, RoutedEventArgs e1)
        {


            // Opening the file with FileMode.Create and closing it at once creates output.txt in
            // the application folder, or empties it if it exists.
            using (var fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "output.txt", FileMode.Create))
            {
            }
            if (data_subscriptor != null)
            {
                data_subscriptor.Cancel();
            }

            // Of the collections cleared here, only dic_index_to_price_volume is cleared under
            // lock_obj.
            lock (lock_obj)
            {
                dic_index_to_price_volume.Clear();
            }
            dic_time_to_money.Clear();
            this.list_data.Clear();
            this.tb_total.Text = "";
            this.tb_total_right.Text = "";
            try
            {
                // limit comes from tb1, and values below 0 or above 9999 become 30. Text that
                // fails to convert leaves limit unchanged, because the exception is caught and
                // ignored.
                limit = Convert.ToDouble(tb1.Text);
                if (limit < 0 || limit > 9999) limit = 30;

            }
            catch (Exception e)
            {

            }

            // The request window runs from 9:25 to 15:00 on the picked day.
            var time = picker.SelectedDate.Value; end_time = new DateTime(time.Year, time.Month, time.Day, 15, 00, 00);
            start_time = new DateTime(time.Year, time.Month, time.Day, 9, 25, 0);


            var dialog = new OpenFileDialog();
            dialog.Title = "open text Files";
            dialog.DefaultExt = "txt";                                                      // Default file extension
            dialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*"; 
            dialog.RestoreDirectory = true;
            // ShowDialog returns a nullable bool whose value is true only when a file was
            // accepted; otherwise no codes are read.
            if (dialog.ShowDialog().Value)
            {

                using (FileStream fs = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        string content = sr.ReadToEnd();
                        if (string.IsNullOrEmpty(content)) return;
                        // Both CRLF and bare LF line breaks are split into separate items.
                        content = content.Replace("\r\n", "@").Replace('\n', '@');
                        string[] strarray = content.Split('@');
                        foreach (var item in strarray)
                        {
                            // Each line is read as code.suffix. The suffix SH maps to one market
                            // and any other suffix to another, and lines without a dot are
                            // skipped. Example: "600000.SH" gives code 600000 in the SH-mapped
                            // market. Codes are appended, since list_all_code is not cleared here.
                            string[] arry = item.Split('.');
                            if (arry.Length >= 2)
                            {
                                if (arry[1] == "SH")
                                {
                                    list_all_code.Add(new Security((Market)"USHA", new Code(arry[0])));
                                }
                                else
                                {
                                    list_all_code.Add(new Security((Market)"USZA", new Code(arry[0])));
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
            // Only the code at cur_index is requested here, and OnHandleAllCodeHistoryReply
            // receives the reply.
            tb_total.Text = "正在请求" + list_all_code[cur_index].Code;
            var args = new transaction_detail_RequestArgs(list_all_code[cur_index], end_time, start_time, request_fileds);
            DataService.Current.Provider.SendRequest(args).RequestReplied(OnHandleAllCodeHistoryReply);
            return;

        }

        public class KeyboardElfListBoxItem : ListBoxItem
        {
            public KeyboardElfListBoxItem()
                : base()
            {

            }


        }

        public enum ImageType { Right, Left };

        /// <summary>
        /// Search-result row showing code, name and market text in a DockPanel. A left click calls
        /// the parent's on_result_item_click with this item.
        /// </summary>
        public class WarnKeyboardElfItem : UserControl
        {
            Weldalio.Core.CodeListItem _code_item;
            internal static Brush market_brush = new SolidColorBrush(Color.FromRgb(0, 150, 255));
            TextBlock code_text = new TextBlock()
            {
                Width = 64,
            };

            ShowTipTextBlock name_text = new ShowTipTextBlock()
            {
                Width = 90,
            };
            public TextBlock market_text = new TextBlock()
            {
                Foreground = market_brush,
                Width = 45,
            };

            /// <summary>
            /// LastChildFill is off, so the right-docked market text keeps its width of 45 instead
            /// of filling the space left over.
            /// </summary>
            DockPanel format_panel = new DockPanel()
            {
                LastChildFill = false,
            };

            public WarnKeyboardElfItem(BigTradeAnlysis parent_control)
            {
                Padding = new Thickness(2, 2, 0, 0);



                DockPanel.SetDock(code_text, Dock.Left);
                format_panel.Children.Add(code_text);
                DockPanel.SetDock(name_text, Dock.Left);
                format_panel.Children.Add(name_text);
                DockPanel.SetDock(market_text, Dock.Right);
                format_panel.Children.Add(market_text);
                this.Content = format_panel;
                this.MouseLeftButtonDown += (sender, e) =>
                {
                    parent_control.on_result_item_click(this);
                };
            }

            public static double RowHight = 20;

            /// <summary>
            /// Setting code_item fills the code, name and market text blocks from the item's
            /// code_display, name and market_display.
            /// </summary>
            public Weldalio.Core.CodeListItem code_item
            {
                set
                {
                    _code_item = value;
                    this.code_text.Text = value.code_display;
                    this.name_text.Text = value.name;
                    this.market_text.Text = value.market_display;
                }

                get
                {
                    return _code_item;
                }
            }
        }
    }

    /// <summary>
    /// Holds an index range, a cursor, cache bounds, a found flag and an InqueryInfo, along with
    /// rows of field values tagged by an int.
    /// </summary>
    internal class CurTimeDetailData
    {
        public int Start;
        public int End;
        public int CurIndex;
        public int CacheStartIndex;
        public int CacheEndIndex;
        public int CacheCount;
        public InqueryInfo info;
        public bool bFind;
        public List<Tuple<int, Dictionary<Field, FieldValue>>> valuelist = new List<Tuple<int, Dictionary<Field, FieldValue>>>();
    }
    internal class InqueryInfo
    {
        public int CurTime;
        public double Curprice = double.NaN;
        public int CurVolume;
        public int CurTimesCount;

        public InqueryInfo(int Time, double price, int Volume, int TimesCount)
        {
            this.CurTime = Time;
            this.Curprice = price;
            this.CurVolume = Volume;
            this.CurTimesCount = TimesCount;
        }
    }
}
