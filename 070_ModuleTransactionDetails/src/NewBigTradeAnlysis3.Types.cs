/*
 * Defines the row, note-flag and record types behind a big-trade table, plus the control's menu,
 * ad, data-sorting and event handlers. Raw rows arrive grouped by key. They are filtered by a
 * money threshold and turned into BigTradeTableClass rows, whose expand_info is rendered into a
 * note label by SpecialConvert. SpecialConvert follows three display options held by
 * check_menu_instance, and the MakeDisplayMenu context menu toggles those options. When the
 * control becomes visible, it loads the trade date and a realtime quote; gg then derives limit
 * prices from the previous close and requests transaction details. Timer handlers drive the ad
 * request, the next-step refresh and the timeout, and most handlers finish by resetting state or
 * redrawing through out_put_data and out_put_trade_map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Dynamic;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.New;
using Weldalio.Sdk.Quotes;

using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;
using WarnTag = Weldalio.Sdk.Warn.WarnTag;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis3 : UserControl, IWeakEventListener
    {
        #region 数据结构转换

        /// <summary>
        /// Note data read by SpecialConvert. Each pair holds an amount in yuan as Key and a class
        /// code as Value. A Value of 1 is shown as passive buy and any other value as passive sell,
        /// while the limit flags add limit-up, limit-down or limit-board tags.
        /// </summary>
        public class expand_info
        {
            public bool is_upper_limit = false;
            public bool is_lower_limit = false;
            public bool is_sell = false;
            public List<KeyValuePair<double, int>> list_moneys_to_class = new List<KeyValuePair<double, int>>();
        }

        /// <summary>
        /// One table row whose Display names are the Chinese captions time, direction, amount,
        /// average cost and note.
        /// </summary>
        public class BigTradeTableClass
        {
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

            /// <summary>
            /// All text fields arrive already formatted. info may be null, as fl passes it, and
            /// SpecialConvert then renders an empty string.
            /// </summary>
            public BigTradeTableClass(string ti, string fx, string mo, string av, expand_info inf)
            {
                time = ti;
                fang_xiang = fx;
                money = mo;
                ave = av;
                info = inf;
            }
        }

        /// <summary>
        /// One-way converter that turns an expand_info into an expand_label showing the first note
        /// line, with the full list behind right_expand when there are several.
        /// </summary>
        public class SpecialConvert : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                expand_info ex_info = value as expand_info;
                // Nothing is drawn when there is no info, or when there are no pairs and neither
                // limit flag is set.
                if (ex_info == null || (ex_info.list_moneys_to_class.Count == 0 && (!ex_info.is_upper_limit && !ex_info.is_lower_limit)))
                    return "";

                expand_label tx = new expand_label();

                List<string> ls_show_text = new List<string>();
                string tip_up_down_limit = "";

                // Limit tags and the limit-board money line are produced only while the DaBan
                // option is on; the passive buy and sell lines below depend on their own options.
                if (check_menu_instance.get_instance().Option_DaBan == true)
                {
                    if (ex_info.list_moneys_to_class.Count > 0)
                    {
                        // When pairs exist, the first pair decides the tag. An upper-limit row
                        // whose first class is 1 prefixes the limit-up tag to every line built in
                        // the loop below, and otherwise adds a separate limit-board money line. A
                        // lower-limit row gets the limit-down prefix only when its first class is
                        // 5.
                        if (ex_info.is_upper_limit)
                        {
                            if (ex_info.list_moneys_to_class[0].Value == 1)
                            {
                                tip_up_down_limit = "(涨停)";
                            }
                            else
                                ls_show_text.Add("打板资金");
                        }
                        else if (ex_info.is_lower_limit)
                        {
                            if (ex_info.list_moneys_to_class[0].Value == 5)
                            {
                                tip_up_down_limit = "(跌停)";
                            }
                        }
                    }
                    else
                    {
                        // With no pairs, only the flags matter. An upper-limit sell shows the
                        // limit-up tag alone, an upper-limit buy shows limit-board money, and a
                        // lower-limit row that is not a sell shows the limit-down tag.
                        if (ex_info.is_upper_limit)
                        {
                            if (ex_info.is_sell)
                                ls_show_text.Add("(涨停)");
                            else
                                ls_show_text.Add("打板资金");
                        }
                        else if (ex_info.is_lower_limit)
                        {
                            if (!ex_info.is_sell)
                                ls_show_text.Add("(跌停)");
                        }
                    }
                }
                // Builds one line per pair. Example: Key 1,234,567 with Value 1 and Option_Buy on
                // gives 123.4567, formatted as "123", padded to " 123", then "被动买入 123万元" with any
                // limit prefix. If the matching option is off, only a non-empty prefix is kept,
                // which can add the same tag once per pair.
                foreach (var temp in ex_info.list_moneys_to_class)
                {
                    if (temp.Value == 1)
                    {
                        if (check_menu_instance.get_instance().Option_Buy == true)
                            ls_show_text.Add(tip_up_down_limit + "被动买入" + (temp.Key / 10000.0).ToString("F0").PadLeft(4) + "万元");
                        else
                            if(!string.IsNullOrEmpty(tip_up_down_limit))
                                ls_show_text.Add(tip_up_down_limit);
                    }
                    else
                    {
                        if (check_menu_instance.get_instance().Option_Sell == true)
                            ls_show_text.Add(tip_up_down_limit + "被动卖出" + (temp.Key / 10000.0).ToString("F0").PadLeft(4) + "万元");
                        else
                            if (!string.IsNullOrEmpty(tip_up_down_limit))
                                ls_show_text.Add(tip_up_down_limit);
                    }
                }
                // A single line fills Left_expand directly. With more lines, the first is shown
                // and the whole list is handed to the label, with right_expand made visible so the
                // rest can be opened.
                if (ls_show_text.Count == 0)
                {
                    tx.Left_expand.Content = "";
                    tx.right_expand.Visibility = Visibility.Hidden;
                }
                else if (ls_show_text.Count == 1)
                {
                    tx.Left_expand.Content = "  " + ls_show_text[0];
                    tx.right_expand.Visibility = Visibility.Hidden;
                }
                else
                {
                    tx.Left_expand.Content = "  " + ls_show_text[0];
                    tx.list_show_text = ls_show_text;
                    tx.right_expand.Visibility = Visibility.Visible;
                }
                // Fixed size and top-left alignment so the label fits the note cell whatever the
                // text length.
                tx.Width = 175;
                tx.Height = 18;
                tx.Margin = new Thickness(0);
                tx.VerticalAlignment = VerticalAlignment.Top;
                tx.HorizontalAlignment = HorizontalAlignment.Left;

                return tx;
            }

            /// <summary>
            /// The binding is display-only, so converting back is refused.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Accumulator of buy and sell volume and money; the parameterless constructor starts all
        /// four at zero.
        /// </summary>
        private class every_trade_struct
        {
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
        }

        /// <summary>
        /// One trade record of price, volume, volume class and time, all held as doubles.
        /// </summary>
        public class data_struct
        {
            public double price;
            public double vol;
            public double volclass;
            public double time;

            public data_struct(double pr, double vo, double volc, double trade_time)
            {
                price = pr;
                vol = vo;
                volclass = volc;
                time = trade_time;
            }

            /// <summary>
            /// Splits a '|'-separated list and parses each non-empty item. Null or empty input
            /// returns null rather than an empty list, and an item that fails to parse contributes
            /// a null entry.
            /// </summary>
            public static List<data_struct> FromHuaCodeStringList(string value)
            {
                if (string.IsNullOrEmpty(value))
                    return null;
                string[] items = value.Split('|');
                List<data_struct> list_result = new List<data_struct>();
                foreach (string item in items)
                {
                    if (!string.IsNullOrEmpty(item))
                        list_result.Add(FromHuaCodeString(item));
                }
                return list_result;
            }

            /// <summary>
            /// Needs at least four comma-separated fields, read in the order price, volume, volume
            /// class and time. Parsing uses the invariant culture with thousands separators
            /// allowed; any short or unparseable input returns null.
            /// </summary>
            public static data_struct FromHuaCodeString(string value)
            {
                string[] parts = value.Split(',');
                double pr, vo, volc;
                double trade_time = 0;
                var st = NumberStyles.Float | NumberStyles.AllowThousands;
                var ci = CultureInfo.InvariantCulture;
                if (parts.Length >= 4 &&
                    double.TryParse(parts[0], st, ci, out pr) &&
                    double.TryParse(parts[1], st, ci, out vo) &&
                    double.TryParse(parts[2], st, ci, out volc) &&
                    double.TryParse(parts[3], st, ci, out trade_time))
                    return new data_struct(pr, vo, volc, trade_time);
                return null;
            }

            /// <summary>
            /// Writes the same four fields in the same order with the invariant culture. The price
            /// is rounded to two decimals, so 10.126 is written as "10.13" and does not round-trip
            /// exactly.
            /// </summary>
            public string ToHuaCodeString()
            {
                return string.Join(",", new string[] { price.ToString("F2", CultureInfo.InvariantCulture), vol.ToString(CultureInfo.InvariantCulture), volclass.ToString(CultureInfo.InvariantCulture), time.ToString(CultureInfo.InvariantCulture) });
            }
        }

        /// <summary>
        /// Aggregated trade with money, price, volume, class and time, plus the individual records
        /// in list_money.
        /// </summary>
        public class per_trade_data_struct
        {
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
                list_money = list;
            }

            /// <summary>
            /// The first string holds five comma fields (money, price, volume, class, time), and
            /// the second is a '|'-list parsed through data_struct.FromHuaCodeStringList. The
            /// result is null unless all five fields parse, and list_money becomes null when the
            /// second string is empty.
            /// </summary>
            public static per_trade_data_struct FromHuaCodeString(string value, string data_struct_value)
            {
                string[] parts = value.Split(',');
                double mo, pr, vo, volc;
                double trade_time = 0;
                var st = NumberStyles.Float | NumberStyles.AllowThousands;
                var ci = CultureInfo.InvariantCulture;
                if (parts.Length >= 5 &&
                    double.TryParse(parts[0], st, ci, out mo) &&
                    double.TryParse(parts[1], st, ci, out pr) &&
                    double.TryParse(parts[2], st, ci, out vo) &&
                    double.TryParse(parts[3], st, ci, out volc) &&
                    double.TryParse(parts[4], st, ci, out trade_time))
                    return new per_trade_data_struct(mo, pr, vo, volc, trade_time, data_struct.FromHuaCodeStringList(data_struct_value));
                return null;
            }

            /// <summary>
            /// Serialises only the five scalar fields, with the price at two decimals; list_money
            /// is not part of this string.
            /// </summary>
            public string ToHuaCodeString()
            {
                return string.Join(",", new string[] { money.ToString(CultureInfo.InvariantCulture), price.ToString("F2", CultureInfo.InvariantCulture), vol.ToString(CultureInfo.InvariantCulture), volclass.ToString(CultureInfo.InvariantCulture), time.ToString(CultureInfo.InvariantCulture) });
            }
        }

        public partial class double_max_to_min_comparer : IComparer<data_struct>
        {
        }

        #endregion

        #region 控件定义

        /// <summary>
        /// Builds the note-filter context menu. Every item writes the shared options in
        /// check_menu_instance and then redraws through out_put_data(false) and
        /// change_menu_title_name.
        /// </summary>
        private ContextMenu MakeDisplayMenu()
        {
            ContextMenu display_menu = new ContextMenu();
            if (display_menu.Items.Count > 0)
            {
                display_menu.Items.Clear();
            }
            //全选框
            MenuItem all_item = new MenuItem();
            display_menu.Items.Add(all_item);
            all_item.Header = "全选";
            // Select-all acts as a toggle: if any of the three options is off, all are turned on,
            // and only when all three are on are they all turned off.
            all_item.Click += new RoutedEventHandler((sender, e) =>
            {
                if (check_menu_instance.get_instance().Option_Buy == false ||
                    check_menu_instance.get_instance().Option_DaBan == false ||
                    check_menu_instance.get_instance().Option_Sell == false)
                {
                    check_menu_instance.get_instance().Option_DaBan = true;
                    check_menu_instance.get_instance().Option_Sell = true;
                    check_menu_instance.get_instance().Option_Buy = true;
                }
                else//全选中
                {
                    check_menu_instance.get_instance().Option_DaBan = false;
                    check_menu_instance.get_instance().Option_Sell = false;
                    check_menu_instance.get_instance().Option_Buy = false;
                }
                change_menu_title_name();
                out_put_data(false);
            });
            //打板
            MenuItem daban_item = new MenuItem();
            display_menu.Items.Add(daban_item);
            daban_item.Header = "打板资金";
            // Flips just the DaBan option; the sell and buy items below follow the same pattern
            // for their own options.
            daban_item.Click += new RoutedEventHandler((sender, e) =>
            {
                check_menu_instance.get_instance().Option_DaBan = !check_menu_instance.get_instance().Option_DaBan;
                out_put_data(false);
                change_menu_title_name();
            });
            //被动卖出
            MenuItem sell_item = new MenuItem();
            display_menu.Items.Add(sell_item);
            sell_item.Header = "被动卖出";
            sell_item.Click += new RoutedEventHandler((sender, e) =>
            {
                check_menu_instance.get_instance().Option_Sell = !check_menu_instance.get_instance().Option_Sell;
                out_put_data(false);
                change_menu_title_name();
            });

            //被动买入
            MenuItem buy_item = new MenuItem();
            display_menu.Items.Add(buy_item);
            buy_item.Header = "被动买入";
            buy_item.Click += new RoutedEventHandler((sender, e) =>
            {
                check_menu_instance.get_instance().Option_Buy = !check_menu_instance.get_instance().Option_Buy;
                out_put_data(false);
                change_menu_title_name();
            });

            // Check marks are refreshed each time the menu opens by matching item Header text, so
            // these headers must stay identical to the strings assigned above.
            display_menu.IsVisibleChanged += new DependencyPropertyChangedEventHandler((sender, e) =>
            {

                if ((bool)e.NewValue == true)
                {
                    foreach (object item in display_menu.Items)
                    {
                        MenuItem m_item = item as MenuItem;
                        if (m_item != null)
                        {
                            if (m_item.Header.ToString() == "全选")
                            {
                                if (check_menu_instance.get_instance().Option_Buy == false ||
                                    check_menu_instance.get_instance().Option_DaBan == false ||
                                    check_menu_instance.get_instance().Option_Sell == false)
                                {
                                    m_item.IsChecked = false;
                                }
                                else
                                    m_item.IsChecked = true;
                            }
                            else if (m_item.Header.ToString() == "打板资金")
                            {
                                if (check_menu_instance.get_instance().Option_DaBan == true)
                                    m_item.IsChecked = true;
                                else
                                    m_item.IsChecked = false;
                            }
                            else if (m_item.Header.ToString() == "被动卖出")
                            {
                                if (check_menu_instance.get_instance().Option_Sell == true)
                                    m_item.IsChecked = true;
                                else
                                    m_item.IsChecked = false;
                            }
                            else if (m_item.Header.ToString() == "被动买入")
                            {
                                if (check_menu_instance.get_instance().Option_Buy == true)
                                    m_item.IsChecked = true;
                                else
                                    m_item.IsChecked = false;
                            }
                        }
                    }
                }
            });

            return display_menu;
        }
        #endregion
        #region 请求AD

        /// <summary>
        /// Skips the ad request until a parent module is set. Otherwise it sends an HTTP request
        /// through the shared data provider and passes the reply body to par_text.
        /// </summary>
        private void request_ad()
        {
            if (_ParentModule == null)
                return;
            http_RequestArgs request_ad_key_code = new http_RequestArgs("http://sp.ads.example/ads/api/get/adinfo/167-1303/");
            Requestor requestSearchStocks = DataService.Current.Provider.SendRequest(request_ad_key_code);
            // The reply is cast to http_ReplyData without a null check; par_text catches any parse
            // failure.
            requestSearchStocks.RequestReplied(new RequestRepliedEventHandler((Requestor _, ReplyData e) =>
            {
                http_ReplyData data = e as http_ReplyData;
                par_text(data.data);
            }));
        }

        /// <summary>
        /// 处理解析网页数据文字
        /// </summary>
        /// <param name="str_text"></param>
        private void par_text(string str_text)
        {
            // Every failure is swallowed, so a malformed or unexpected reply leaves the current ad
            // text and link unchanged.
            try
            {
                var web_text = JObject.Parse(str_text);
                // Only a reply whose errorcode is "0" is used.
                if (web_text["errorcode"].ToString() == "0")
                {
                    JToken node = null;
                    // A missing intermediate key makes the indexer chain throw, and the empty
                    // catch then leaves node null.
                    try
                    {
                        node = web_text["result"]["167-1303"]["data"];
                    }
                    catch (Exception) { }
                    if (node != null)
                    {
                        string str_utf8text = "";
                        string str_url = "";
                        foreach (var child in node.Children())
                        {
                            // Picks the child whose JSON path ends in "ad". A path shorter than
                            // two characters throws and ends parsing through the outer catch.
                            if (child.Path.Substring(child.Path.Length - 2, 2) == "ad")
                            {
                                JToken ja = node["ad"];
                                var jo = ja.HasValues;
                                // When several entries carry text or ad_url, later entries
                                // overwrite earlier ones, so the last values found are shown.
                                foreach (var bh in ja.Children())
                                {
                                    if (bh["text"] != null)
                                    {
                                        string str_value = bh["text"].ToString();
                                        str_utf8text = str_value;
                                    }
                                    if (bh["ad_url"] != null)
                                    {
                                        string str_value = bh["ad_url"].ToString();
                                        str_url = str_value;
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(str_utf8text) && !string.IsNullOrEmpty(str_url))
                        {
                            // The ad is only updated when both text and URL are present, and the
                            // update is queued onto the UI thread because the reply can arrive on
                            // another thread.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                run.Text = str_utf8text;
                                try
                                {
                                    if (str_url.IndexOf("http://") >= 0 || str_url.IndexOf("https://") >= 0)
                                        hyper_link.NavigateUri = new Uri(str_url);
                                    else
                                        hyper_link.NavigateUri = new Uri("http://" + str_url);
                                }
                                catch (Exception) { }
                            }));
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region 收缩按钮
        /// <summary>
        /// Returns the collapse-button arrow sized 7×12 for the requested side, or null for any
        /// other ImageType.
        /// </summary>
        private Weldalio.UI.Controls.WeldalioIcon InitRightImage(ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Right:
                    return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.BigTradeRight")
                    {
                        Height = 12,
                        Width = 7,
                    };
                case ImageType.Left:
                    return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.BigTradeLeft")
                    {
                        Height = 12,
                        Width = 7,
                    };
            }
            return null;
        }
        #endregion

        #region 刷新数据响应
        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh_Data()
        {
            // Clears the table and re-requests rows above the money threshold. The cast applies
            // before the multiply, so cb_money 30.5 requests 30 × 10000 = 300000.
            list_data.Clear();
            RafatorCenter.Current.requset_security_supercash(security, market_cash_reply, (int)cb_money * 10000);
        }
        private static object lock_obj = new object();
        /// <summary>
        /// 数据分拣
        /// </summary>
        /// <param name="list_Data"></param>
        private void fl(Dictionary<string, List<Dictionary<uint, string>>> list_Data, bool is_usha)
        {
            // Sorts reply rows into table rows. Any exception stops processing of the remaining
            // groups, and groups already added stay in the table.
            try
            {
                foreach (KeyValuePair<string, List<Dictionary<uint, string>>> items in list_Data)
                {
                    List<BigTradeTableClass> list_Value = new List<BigTradeTableClass>();
                    foreach (var aItem in items.Value)
                    {
                        // Only rows with exactly four entries are used: entry 0 is the time, 1 the
                        // direction code, 2 the volume and 3 the amount.
                        if (aItem.Count == 4)
                        {
                            DateTime aTime = converter.to_datetime(Convert.ToInt64(aItem[0]), -8 * 3600, false);
                            string af_info = aItem[1];
                            string cjhs = aItem[2];
                            double cjje = Convert.ToDouble(aItem[3]);
                            double cjhs_to_double = Convert.ToDouble(cjhs);

                            // Average cost is amount over volume. Example: 3,456,789 over 300,000
                            // gives 11.52263, shown as "11.52", and the amount is shown as
                            // 345.6789 rounded to "346万元".
                            double every_average = cjje / cjhs_to_double;
                            // Rows below cb_money × 10000 are dropped. Here cb_money is not
                            // truncated, so 30.5 gives a threshold of 305000.
                            if (cjje < cb_money * 10000)
                                continue;

                            // Direction codes "1", "2", "-1" and "-2" map to active buy, passive
                            // buy, active sell and passive sell; rows with any other code are
                            // skipped.
                            if (af_info == "1")
                                list_Value.Add(new BigTradeTableClass(aTime.ToString("HH:mm:ss"), "主动买入", (cjje / 10000.0).ToString("F0") + "万元", every_average.ToString("F2"), null));
                            else if (af_info == "2")
                                list_Value.Add(new BigTradeTableClass(aTime.ToString("HH:mm:ss"), "被动买入", (cjje / 10000.0).ToString("F0") + "万元", every_average.ToString("F2"), null));
                            else if (af_info == "-1")
                                list_Value.Add(new BigTradeTableClass(aTime.ToString("HH:mm:ss"), "主动卖出", (cjje / 10000.0).ToString("F0") + "万元", every_average.ToString("F2"), null));
                            else if (af_info == "-2")
                                list_Value.Add(new BigTradeTableClass(aTime.ToString("HH:mm:ss"), "被动卖出", (cjje / 10000.0).ToString("F0") + "万元", every_average.ToString("F2"), null));
                        }
                    }
                    // Each group is appended synchronously on the UI thread at Send priority, so
                    // list_data is only touched there and each group appears before the next one
                    // is processed.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (var item in list_Value)
                        {
                            list_data.Add(item);
                        }
                    }), System.Windows.Threading.DispatcherPriority.Send);
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region 执行操作
        /// <summary>
        /// Turns on time filtering, enables the reset button, then redraws the table and the trade
        /// map.
        /// </summary>
        private void fm()
        {
            _is_filter_time = true;
            slider.is_filter = true;
            btn_reset_push.IsEnabled = true;
            out_put_data(false);
            out_put_trade_map();
        }
        /// <summary>
        /// Same steps as fm.
        /// </summary>
        private void fn()
        {
            _is_filter_time = true;
            slider.is_filter = true;
            btn_reset_push.IsEnabled = true;
            out_put_data(false);
            out_put_trade_map();
        }
        /// <summary>
        /// Clears the current state before redrawing, so the table and map show unfiltered data
        /// again.
        /// </summary>
        private void fo(object sender, RoutedEventArgs e)
        {
            reset_state();
            out_put_data(false);
            out_put_trade_map();
        }
        /// <summary>
        /// Toggles the distribution panel, swaps the arrow icon and tooltip, and resizes the parent
        /// window: 646 wide when collapsed and 847 when expanded.
        /// </summary>
        private void right_image_click(object sender, RoutedEventArgs e)
        {
            if (br_expand.IsVisible == true)
            {
                Weldalio.UI.Controls.WeldalioIcon _icon = InitRightImage(ImageType.Right);
                lb_right_image.Content = _icon;
                br_expand.Visibility = Visibility.Collapsed;
                // The expanded state is persisted as the string "false" or "true" under this
                // layout key.
                personal_center.instance.SetValue("layout_set/layout_btn_state/bigtrade_collapsed_button", "false", true);
                lb_right_image.ToolTip = "显示分布图";
                // The enclosing window is looked up on first use and cached in parent_window for
                // later clicks.
                if (parent_window == null)
                    parent_window = Helpers.get_nearest_parent_with_type<Weldalio.UI.Controls.WeldalioWindow>(this);
                parent_window.Width = 646;
                // A click event is reported only when the panel is hidden.
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.CashFlowButton, "隐藏分布", "超级资金");
            }
            else
            {
                Weldalio.UI.Controls.WeldalioIcon _icon = InitRightImage(ImageType.Left);
                lb_right_image.Content = _icon;
                br_expand.Visibility = Visibility.Visible;
                personal_center.instance.SetValue("layout_set/layout_btn_state/bigtrade_collapsed_button", "true", true);
                lb_right_image.ToolTip = "隐藏分布图";
                if (parent_window == null)
                    parent_window = Helpers.get_nearest_parent_with_type<Weldalio.UI.Controls.WeldalioWindow>(this);
                parent_window.Width = 847;
            }
        }

        private void fq(object sender, SelectionChangedEventArgs e)
        {
            // Stores the chosen date as yyyyMMdd, falling back to today when nothing is selected.
            str_date = picker.SelectedDate == null ? DateTime.Today.ToString("yyyyMMdd") : picker.SelectedDate.Value.ToString("yyyyMMdd");
        }
        /// <summary>
        /// Full reset: clears results, restores the default thresholds and today's date, turns off
        /// time filtering, and puts the slider back to the 09:30–15:00 range of today.
        /// </summary>
        private void fr(object sender, RoutedEventArgs e)
        {
            list_data.Clear();
            lb.Content = "";
            picker.SelectedDate = DateTime.Now.Date;
            tb1.Text = "30";
            tb2.Text = "99999";
            _is_filter_time = false;
            slider.is_filter = false;
            btn_reset_push.IsEnabled = false;
            //将滑块变量复原
            slider.left_value_min = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            slider.left_value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            slider.right_value_max = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 15, 0, 0);
            slider.right_value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 15, 0, 0);
            slider.reset();
            // Scroll watching is turned off before btn_cal_click issues the fresh query.
            _is_watch_scroll_change = false;
            btn_cal_click();
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.CashFlowButton, "重置", "超级资金");
        }
        /// <summary>
        /// Input changed, so every result and summary text is blanked and state is reset. Any
        /// running subscription is cancelled so old data cannot refill the cleared view.
        /// </summary>
        private void fs(object s1, TextChangedEventArgs e1)
        {
            list_data.Clear();
            tb_buy.Text = "";
            tb_sell.Text = "";
            tb_jmr.Text = "";
            br_total.Child = tb_state;
            tb_state.Text = "";
            tb_0_10.Text = "";
            tb_10_30.Text = "";
            tb_30_100.Text = "";
            tb_100.Text = "";
            lb.Content = "";
            reset_state();
            if(data_subscriptor != null)
                data_subscriptor.Cancel();
        }
        /// <summary>
        /// Same clearing and cancellation as fs.
        /// </summary>
        private void ft(object s1, TextChangedEventArgs e1)
        {
            list_data.Clear();
            tb_buy.Text = "";
            tb_sell.Text = "";
            tb_jmr.Text = "";
            br_total.Child = tb_state;
            tb_state.Text = "";
            tb_0_10.Text = "";
            tb_10_30.Text = "";
            tb_30_100.Text = "";
            tb_100.Text = "";
            lb.Content = "";
            reset_state();
            if (data_subscriptor != null)
                data_subscriptor.Cancel();
        }

        /// <summary>
        /// Restores the text box to "code name" from the WarnTag held in its Tag; nothing changes
        /// when the Tag is not a WarnTag.
        /// </summary>
        private void fu(object sender1, MouseButtonEventArgs e1)
        {
            WarnTag tag_tb = main_textbox.Tag as WarnTag;
            if (tag_tb != null)
                main_textbox.Text = tag_tb.WarnSecurity.Code + " " + tag_tb.Name;
        }

        /// <summary>
        /// Cancels any subscription and forces a collection, then queues the timer's ClearNow on
        /// the dispatcher so it runs after the current event.
        /// </summary>
        private void fv(object sender, RoutedEventArgs e)
        {
            if (data_subscriptor != null)
                data_subscriptor.Cancel();
            GC.Collect();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GC_Timer_Instance.GetInstance().ClearNow();
            }));
        }

        private void fw(object sender, KeyEventArgs e)
        {
            // Enter, including Enter consumed by an IME, starts a query.
            if (e.Key == Key.Return || e.ImeProcessedKey == Key.Return)
            {
                // Enter pressed inside main_textbox is ignored here.
                if (e.OriginalSource == main_textbox)
                    return;
                btn_cal_click();
            }
        }
        /// <summary>
        /// Runs on visibility change. On show, with a parent module set, it resets state, restarts
        /// the ad timer and loads the trade date and quote. On hide, it stops the ad timer and
        /// break_stocks requests.
        /// </summary>
        private void fy(object s1, DependencyPropertyChangedEventArgs e1)
        {
            if ((bool)e1.NewValue && _ParentModule != null)
            {
                reset_state();
                change_menu_title_name();
                // Stop then Start restarts the ad interval from now.
                m_timer_queset_ad.Stop();
                m_timer_queset_ad.Start();
                Weldalio.Core.Security temp_security = new Security((Market)"USHI", new Code("1A0001"));
                // Session info for this fixed security decides the path. If it is missing,
                // block-server data is fetched and saved first; otherwise the cached trade date is
                // used directly.
                if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(temp_security)))
                {
                    BlockServerRequestReleatedBlockIdArgs arg = new BlockServerRequestReleatedBlockIdArgs(temp_security, Weldalio.Sdk.Quotes.BlockServerFuncType.REF_RATIO);
                    DataService.Current.Provider.SendRequest(arg).DoneUI((sender, e) =>
                    {
                        BlockServerIndustyReplyData block_data = e as Weldalio.Sdk.Quotes.BlockServerIndustyReplyData;
                        Weldalio.Core.Security security = (sender.request_args as Weldalio.Sdk.Quotes.BlockServerRequestReleatedBlockIdArgs).security;
                        time_zone_market_info_service.instance.SaveData(security, block_data._data);
                        string s_tradeTime = time_zone_market_info_service.instance.GetTradeDate(temp_security);
                        GC_Timer_Instance.GetInstance().AddNewRequest(sender);
                        try
                        {
                            // The picker takes the trade date. If the date cannot be parsed, this
                            // path returns before requesting the realtime quote and break_stocks
                            // data.
                            DateTime mdate = DateTime.ParseExact(s_tradeTime, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                            picker.SelectedDate = mdate;
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        RealtimeRequestArgs request_list_info = new RealtimeRequestArgs(new List<Security> { _security }, list_fields);
                        DataService.Current.Provider.SendRequest(request_list_info).DoneUI((data_NewModule, data) =>
                        {
                            RealtimeReplyData relatime_data = data as RealtimeReplyData;
                            InitAddDialogData(relatime_data, _security);
                            GC_Timer_Instance.GetInstance().AddNewRequest(data_NewModule);

                        });
                        if (break_stocks != null)
                            break_stocks.RequestData();
                    });
                }
                else
                {
                    string s_tradeTime = time_zone_market_info_service.instance.GetTradeDate(temp_security);
                    try
                    {
                        // Unlike the path above, a parse failure here is ignored and the quote
                        // request still goes out.
                        DateTime mdate = DateTime.ParseExact(s_tradeTime, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                        picker.SelectedDate = mdate;
                    }
                    catch (Exception)
                    { 
                    }
                    RealtimeRequestArgs request_list_info = new RealtimeRequestArgs(new List<Security> { _security }, list_fields);
                    DataService.Current.Provider.SendRequest(request_list_info).DoneUI((data_NewModule, data) =>
                    {
                        RealtimeReplyData relatime_data = data as RealtimeReplyData;
                        InitAddDialogData(relatime_data, _security);
                        GC_Timer_Instance.GetInstance().AddNewRequest(data_NewModule);
                    });
                    if (break_stocks != null)
                        break_stocks.RequestData();
                }
            }
            else
            {
                // Hiding stops the periodic ad request and break_stocks polling.
                m_timer_queset_ad.Stop();
                if (break_stocks != null)
                    break_stocks.StopRequest();
            }
        }

        /// <summary>
        /// Timer tick for the ad; par_text later marshals the result onto the UI thread itself.
        /// </summary>
        private void gb(object sender, System.Timers.ElapsedEventArgs e)
        {
            request_ad();
        }

        /// <summary>
        /// Runs request_next on the UI thread, then stops the timer, so each Start yields a single
        /// call.
        /// </summary>
        private void gc(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                request_next("");
            }));
            m_timer_fresh.Stop();
        }

        /// <summary>
        /// Timeout path: request_next gets the "request timed out" text on the UI thread, and the
        /// timer is stopped so it fires once.
        /// </summary>
        private void ge(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                request_next("请求超时");
            }));
            m_timer_time_out.Stop();
        }

        /// <summary>
        /// 股票档案和盘口请求返回后，向明细服务器请求数据
        /// </summary>
        /// <param name="e"></param>
        /// <param name="data"></param>
        private void gg(Requestor e, ReplyData data)
        {
            // Continues after the quote reply. It returns if the reply lacks _security, stores the
            // previous close and the limit prices derived from it, then requests transaction
            // details, whose reply goes to OnHandleReply.
            RealtimeReplyData realtime_data = data as RealtimeReplyData;
            if (!realtime_data.data.ContainsKey(_security))
                return;
            double temp_prev_close_price = realtime_data.data[_security][QuoteField.prev_close].ValueAs<double>();
            // A NaN previous close posts the "no trade data for this date" message synchronously
            // on the UI thread.
            if (double.IsNaN(temp_prev_close_price))
                this.Dispatcher.Invoke(new Action(() =>
                            {
                                request_next("  该日期暂无交易数据");
                            }));
            _prev_close_price = temp_prev_close_price;
            // Limits are ±10% of the previous close, rounded half-up to cents by adding 0.005 and
            // truncating. Example: a close of 9.87 gives 10.857 + 0.005 = 10.862, so 1086 and an
            // upper limit of 10.86; the lower limit is 8.883 + 0.005 = 8.888, so 888 and 8.88.
            _uplimit_price = (Int32)((_prev_close_price * 1.1 + 0.005) * 100) / 100.0;
            _lowerlimit_price = (Int32)((_prev_close_price * 0.9 + 0.005) * 100) / 100.0;
            transaction_detail_RequestArgs request_list_info =
                new transaction_detail_RequestArgs(_security, end_time, start_time, request_fileds);
            Requestor requestSearchStocks = DataService.Current.Provider.SendRequest(request_list_info);
            // The requestor is registered with the GC timer after its reply handler is attached.
            requestSearchStocks.RequestReplied(new RequestRepliedEventHandler(OnHandleReply));
            Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(requestSearchStocks);

        }

        #endregion
    }
}
