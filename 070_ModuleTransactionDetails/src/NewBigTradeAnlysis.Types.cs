/*
 * Defines the data types and event handlers for a big-trade view of one security. data_struct and
 * per_trade_data_struct turn comma-separated records, and pipe-separated lists of them, into
 * objects and back. hg turns raw trade dictionaries into formatted BigTradeTableClass rows in
 * list_data. SpecialConvert turns an expand_info into an expand_label, based on three options in
 * the shared check_menu_instance singleton; the context menu from MakeDisplayMenu flips those
 * options and redraws through out_put_data. The other handlers run on visibility changes, timers,
 * key presses and resets, and ia computes limit prices before requesting transaction details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Core;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk.ModuleModel;
using System.Timers;
using System.Data.SqlClient;
using System.Windows.Threading;
using Weldalio.Sdk.Controls;
using System.Windows.Automation;
using Weldalio.Sdk.Misc;
using Weldalio.New;
using Module.TransactionDetails;
using Weldalio.UI.Controls;
using ReplyData = Weldalio.Sdk.ReplyData;

using WarnTag = Weldalio.Sdk.Warn.WarnTag;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis : UserControl, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// Holds four running figures: bought volume and money, and sold volume and money. The
        /// parameterless constructor starts all four at zero.
        /// </summary>
        class every_trade_struct
        {
            /// <summary>
            /// Volume bought actively.
            /// </summary>
            public double buy_vol;//主动买入量
            public double buy_money;//主动买入金额
            public double sell_vol;//主动卖出量
            public double sell_money;//主动卖出金额
            /// <summary>
            /// Takes the arguments in the order buy volume, buy money, sell volume, sell money.
            /// </summary>
            public every_trade_struct(double bvo, double bmo, double svo, double smo)
            {
                this.buy_vol = bvo;
                this.buy_money =bmo;
                this.sell_vol = svo;
                this.sell_money = smo;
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
        /// One record with price, volume, volume class and time, all stored as doubles. It is
        /// written and read as a comma-separated string by ToHuaCodeString and FromHuaCodeString.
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
            /// Returns null, not an empty list, for a null or empty input. Otherwise it splits on
            /// '|' and skips empty segments, so "10.5,100,1,93000||" gives one element. A segment
            /// that fails FromHuaCodeString still adds a null entry, so readers of the list must
            /// allow null items.
            /// </summary>
            public static List<data_struct> FromHuaCodeStringList(string value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return null;
                }

                string[] datas = value.Split('|');
                
                List<data_struct> list = new List<data_struct>();
                foreach (string str in datas)
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        list.Add(NewBigTradeAnlysis.data_struct.FromHuaCodeString(str));
                    }
                }

                return list;
            }

            /// <summary>
            /// Needs at least four comma-separated fields in the order price, vol, volclass, time;
            /// any extra fields are ignored. If there are fewer than four fields, or any of the
            /// first four fails to parse, it returns null instead of throwing. Fields are split on
            /// ',' before parsing, so AllowThousands never sees a comma inside a field.
            /// </summary>
            public static data_struct FromHuaCodeString(string value)
            {
                string[] values = value.Split(',');
                double price, vol, volclass;
                double time = 0;
                var st = NumberStyles.Float | NumberStyles.AllowThousands;
                var ci = CultureInfo.InvariantCulture;
                // The conditions short-circuit, so parsing stops at the first field that fails.
                if (values.Length >= 4 &&
                    double.TryParse(values[0], st, ci, out price) &&
                    double.TryParse(values[1], st, ci, out vol) &&
                    double.TryParse(values[2], st, ci, out volclass)&&
                    double.TryParse(values[3], st, ci, out time)
                    )
                {
                    return new data_struct(price, vol, volclass, time);
                }

                return null;
            }

            /// <summary>
            /// Writing the price with "F2" rounds it, so 10.456 is written as "10.46" and reads
            /// back as 10.46. Only the price loses precision in a round trip.
            /// </summary>
            public string ToHuaCodeString()
            {
                // Price is written with two decimals and the other fields in the invariant
                // culture's default format, so a comma inside a field never splits it.
                return string.Join(",", new string[] {
                    this.price.ToString("F2", CultureInfo.InvariantCulture),
                    this.vol.ToString(CultureInfo.InvariantCulture),
                    this.volclass.ToString(CultureInfo.InvariantCulture),
                    this.time.ToString(CultureInfo.InvariantCulture)
                });
            }
        }

        /// <summary>
        /// A record like data_struct with an added money field, plus the list of data_struct
        /// records that go with it in list_money.
        /// </summary>
        public class per_trade_data_struct
        {
            public double money;
            public double price;
            public double vol;
            public double volclass;
            public double time;
            /// <summary>
            /// This initializer is replaced by the constructor argument, which FromHuaCodeString
            /// can pass as null, so list_money may be null.
            /// </summary>
            public List<data_struct> list_money = new List<data_struct>();
            public per_trade_data_struct(double mo,
                double pr, 
                double vo, 
                double volc, 
                double trade_time,
                List<data_struct> list
                )
            {
                money = mo;
                price = pr;
                vol = vo;
                volclass = volc;
                time = trade_time;
                list_money = list;
            }

            /// <summary>
            /// Reads the five scalars in the order money, price, vol, volclass, time from value,
            /// and the pipe-separated list from data_struct_value. If the scalars fail to parse it
            /// returns null and does not parse the list at all. An empty data_struct_value gives a
            /// record whose list_money is null.
            /// </summary>
            public static per_trade_data_struct FromHuaCodeString(string value, string data_struct_value)
            {
                string[] values = value.Split(',');
                double money, price, vol, volclass,time=0;
                var st = NumberStyles.Float | NumberStyles.AllowThousands;
                var ci = CultureInfo.InvariantCulture;
                if (values.Length >= 5 &&
                    double.TryParse(values[0], st, ci, out money) &&
                    double.TryParse(values[1], st, ci, out price) &&
                    double.TryParse(values[2], st, ci, out vol) &&
                    double.TryParse(values[3], st, ci, out volclass)&&
                    double.TryParse(values[4], st, ci, out time)
                    )
                {
                    return new per_trade_data_struct(money, price, vol, volclass,time, NewBigTradeAnlysis.data_struct.FromHuaCodeStringList(data_struct_value));
                }

                return null;
            }

            /// <summary>
            /// Writes only the five scalars, with the price rounded to two decimals. list_money is
            /// not included, so to rebuild the object the list has to be passed separately as the
            /// second argument of FromHuaCodeString.
            /// </summary>
            public string ToHuaCodeString()
            {
                return string.Join(",", new string[] {
                    this.money.ToString(CultureInfo.InvariantCulture),
                    this.price.ToString("F2", CultureInfo.InvariantCulture),
                    this.vol.ToString(CultureInfo.InvariantCulture),
                    this.volclass.ToString(CultureInfo.InvariantCulture),
                    this.time.ToString(CultureInfo.InvariantCulture)
                });
            }
        }
        public partial class double_max_to_min_comparer : IComparer<data_struct>
        {

        }
        
        /// <summary>
        /// Extra data for one table row. SpecialConvert reads the limit flags, the sell flag and
        /// the pairs to choose the remark labels.
        /// </summary>
        public class expand_info
        {
            public bool is_upper_limit;
            public bool is_lower_limit;
            public bool is_sell;
            /// <summary>
            /// Each Key is a money amount, shown divided by 10000. SpecialConvert labels a Value of
            /// 1 as 被动买入 and any other Value as 被动卖出. It also checks the first pair's Value for 1
            /// (upper limit) or 5 (lower limit).
            /// </summary>
            public List<KeyValuePair<double, int>> list_moneys_to_class = new List<KeyValuePair<double, int>>();
        }

        /// <summary>
        /// One table row. Every property except info is already formatted text, and each carries a
        /// Display name with its header label.
        /// </summary>
        public class BigTradeTableClass
        {
            [Display(Name = "时间")]
            public string time { get; set; }
            [Display(Name = "方向")]
            public string fang_xiang { get; set; }
            [Display(Name = "金额")]
            public string money { get; set; }
            [Display(Name = "平均成本")]
            public string ave { get; set; }
            [Display(Name = "备注")]
            public expand_info info { get; set; }

            /// <summary>
            /// Takes the arguments in the order time, direction, money, average price, extra info.
            /// hg passes null for the info.
            /// </summary>
            public BigTradeTableClass(string ti,
                string fx,
                string mo,
                string av,
                expand_info inf)
            {
                time = ti;
                fang_xiang = fx;
                money = mo;
                ave = av;
                info = inf;
            }
        }

        /// <summary>
        /// A one-way converter from expand_info to an expand_label, or to an empty string when
        /// there is nothing to show.
        /// </summary>
        public class SpecialConvert : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                expand_info info = value as expand_info;
                // A null value, or one with no pairs and neither limit flag set, shows as an empty
                // string, not as an empty label.
                if (info == null || (info.list_moneys_to_class.Count == 0 && !info.is_upper_limit && !info.is_lower_limit))
                {
                    return "";
                }

                expand_label result = new expand_label();
                List<string> result_list = new List<string>();
                string upper_or_lower = "";
                // Limit markers and 打板资金 entries are only added while the 打板资金 option is on.
                if (check_menu_instance.get_instance().Option_DaBan)
                {
                    if (info.list_moneys_to_class.Count > 0)//若有打板
                    {
                        if (info.is_upper_limit)//打的是涨停板
                        {
                            // When the first pair has Value 1, the marker is not added as its own
                            // line; it becomes a prefix on every label built in the loop below.
                            // For example, "(涨停)被动买入 150万元". Any other first Value adds 打板资金 as
                            // its own line.
                            if (info.list_moneys_to_class[0].Value == 1)
                            {
                                upper_or_lower = "(涨停)";
                            }
                            else
                            {
                                result_list.Add("打板资金");
                            }
                        }

                        else if (info.is_lower_limit)//打的是跌停板
                        {
                            // For a lower limit, only a first pair with Value 5 sets the prefix,
                            // and no separate line is added otherwise.
                            if (info.list_moneys_to_class[0].Value == 5)
                            {
                                upper_or_lower = "(跌停)";
                            }
                        }
                    }
                    else
                    {
                        // With no pairs, the is_sell flag decides. A sell at the upper limit shows
                        // the marker, and a buy shows 打板资金. At the lower limit, only a buy shows
                        // the marker.
                        if (info.is_upper_limit)
                        {
                            if (info.is_sell)
                            {
                                result_list.Add("(涨停)");
                            }
                            else
                            {
                                result_list.Add("打板资金");
                            }
                        }
                        else if (info.is_lower_limit)
                        {
                            if (!info.is_sell)
                            {
                                result_list.Add("(跌停)");
                            }
                        }
                    }
                }
                // Each pair adds one line when its option is on. The key is divided by 10000,
                // rounded to no decimals and padded to four characters. For example, 1,234,567
                // becomes 123.4567, then "123", then " 123", giving "被动买入 123万元".
                foreach (var money_class in info.list_moneys_to_class)
                {
                    if (money_class.Value == 1)
                    {
                        if (check_menu_instance.get_instance().Option_Buy)
                        {
                            result_list.Add(upper_or_lower + "被动买入"
                            + (money_class.Key / 10000).ToString("F0").PadLeft(4) + "万元");
                        }
                        else
                        {
                            // With the option off, only the prefix is added, and it is added once
                            // for each pair. So two hidden pairs at the limit give two marker
                            // lines.
                            if (!string.IsNullOrEmpty(upper_or_lower))
                            {
                                result_list.Add(upper_or_lower);
                            }
                        }
                        
                        
                    }
                    else
                    {
                        if (check_menu_instance.get_instance().Option_Sell)
                        {
                            result_list.Add(upper_or_lower + "被动卖出"
                            + (money_class.Key / 10000).ToString("F0").PadLeft(4) + "万元");
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(upper_or_lower))
                            {
                                result_list.Add(upper_or_lower);
                            }
                        }

                        
                    }
                }
                // With no lines the label is blank. With one line, it shows on the left and
                // right_expand stays collapsed. With more lines, the first shows on the left, the
                // whole list goes to list_show_text, and right_expand becomes visible.
                if (result_list.Count == 0)//没有数据
                {
                    result.Left_expand.Content = "";
                    result.right_expand.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (result_list.Count == 1)//只有一条数据
                {
                    result.Left_expand.Content = "  " + result_list[0];
                    result.right_expand.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    result.Left_expand.Content = "  " + result_list[0];
                    result.list_show_text = result_list;
                    result.right_expand.Visibility = System.Windows.Visibility.Visible;
                }
                // The label has a fixed size of 175 by 18, placed top-left with no margin.
                result.Width = 175;
                result.Height = 18;
                result.Margin = new Thickness(0);
                result.VerticalAlignment = VerticalAlignment.Top;
                result.HorizontalAlignment = HorizontalAlignment.Left;
                return result;
            }
            /// <summary>
            /// Converts one way only; converting back throws NotSupportedException.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        #region Init
        /// <summary>
        /// Builds the context menu of display options. Each item changes the shared
        /// check_menu_instance options and then calls out_put_data(false) and
        /// change_menu_title_name. The check marks are not bound to those options; the
        /// IsVisibleChanged handler sets them each time the menu opens.
        /// </summary>
        private ContextMenu MakeDisplayMenu()
        {
            ContextMenu display_menu = new ContextMenu();

            if (display_menu.Items.Count > 0)
            {
                display_menu.Items.Clear();
            }


            MenuItem item_check_all = new MenuItem();
            display_menu.Items.Add(item_check_all);
            item_check_all.Header = "全选";
            // If any of the three options is off, this turns all three on. They are all turned off
            // only when all three were already on. For example, with only 被动卖出 off, one click
            // turns everything on, and a second click turns everything off.
            item_check_all.Click += (sender, e) =>
            {
                if (!check_menu_instance.get_instance().Option_Buy || !check_menu_instance.get_instance().Option_DaBan || !check_menu_instance.get_instance().Option_Sell)
                {
                    check_menu_instance.get_instance().Option_DaBan = true;
                    check_menu_instance.get_instance().Option_Sell = true;
                    check_menu_instance.get_instance().Option_Buy = true;
                }
                else
                {
                    check_menu_instance.get_instance().Option_DaBan = false;
                    check_menu_instance.get_instance().Option_Sell = false;
                    check_menu_instance.get_instance().Option_Buy = false;
                }
                change_menu_title_name();
                out_put_data(false);
            };

            MenuItem item_chk0 = new MenuItem();
            display_menu.Items.Add(item_chk0);
            item_chk0.Header = "打板资金";
            
            // Toggles 打板资金, which decides whether SpecialConvert adds limit markers and 打板资金
            // lines. The table is redrawn before the title is updated.
            item_chk0.Click += new RoutedEventHandler((sender, e) =>
            {

                check_menu_instance.get_instance().Option_DaBan = !check_menu_instance.get_instance().Option_DaBan;
                out_put_data(false);

                change_menu_title_name();
            });
            
            MenuItem item_chk1 = new MenuItem();
            display_menu.Items.Add(item_chk1);
            item_chk1.Header = "被动卖出";

            // Toggles whether SpecialConvert shows the 被动卖出 amount lines.
            item_chk1.Click += new RoutedEventHandler((sender, e) =>
            {

                check_menu_instance.get_instance().Option_Sell = !check_menu_instance.get_instance().Option_Sell;
                out_put_data(false);
                change_menu_title_name();
            });
            
            MenuItem item_chk2 = new MenuItem();
            display_menu.Items.Add(item_chk2);
            item_chk2.Header = "被动买入";

            // Toggles whether SpecialConvert shows the 被动买入 amount lines.
            item_chk2.Click += new RoutedEventHandler((sender, e) =>
            {

                check_menu_instance.get_instance().Option_Buy = !check_menu_instance.get_instance().Option_Buy;
                out_put_data(false);
                
                change_menu_title_name();
            });

            
            // Only runs its work when the menu becomes visible. It finds each item by comparing
            // its Header text, so the strings here must match the headers set above exactly; a
            // renamed header would keep a stale check mark. 全选 is checked only when all three
            // options are on.
            display_menu.IsVisibleChanged += new DependencyPropertyChangedEventHandler((sender, e) =>
            {

                if ((bool)e.NewValue)
                {
                    foreach (Object item in display_menu.Items)
                    {
                        MenuItem item_cast = item as MenuItem;
                        if (item_cast != null)
                        {
                            if (item_cast.Header.ToString() == "全选")
                            {
                                if (!check_menu_instance.get_instance().Option_Buy || !check_menu_instance.get_instance().Option_DaBan || !check_menu_instance.get_instance().Option_Sell)
                                {
                                    item_cast.IsChecked = false;
                                }
                                else
                                {
                                    item_cast.IsChecked = true;
                                }
                            }
                            else if (item_cast.Header.ToString() == "打板资金")
                            {
                                if (check_menu_instance.get_instance().Option_DaBan)
                                {
                                    item_cast.IsChecked = true;
                                }
                                else
                                {
                                    item_cast.IsChecked = false;
                                }
                            }
                            else if (item_cast.Header.ToString() == "被动卖出")
                            {
                                if (check_menu_instance.get_instance().Option_Sell)
                                {
                                    item_cast.IsChecked = true;
                                }
                                else
                                {
                                    item_cast.IsChecked = false;
                                }
                            }
                            else if (item_cast.Header.ToString() == "被动买入")
                            {
                                if (check_menu_instance.get_instance().Option_Buy)
                                {
                                    item_cast.IsChecked = true;
                                }
                                else
                                {
                                    item_cast.IsChecked = false;
                                }
                            }
                        }
                    }
                }
            });

            return display_menu;
        }
        #endregion Init
        // Private methods  ----------------------------------------------------
        // ---------------------------------------------------------------------
        #region AdInit
        private void request_ad()
        {
            // Does nothing until _ParentModule is set, so timer ticks before that send no request.
            if (this._ParentModule == null)
            {
                return;
            }
            http_RequestArgs args = new http_RequestArgs("http://ads.example/ads/api/get/adinfo/167-1303/");
            var req = DataService.Current.Provider.SendRequest(args);
            // The reply is passed straight to par_text as text. par_text catches parse failures,
            // and it updates the UI only through the Dispatcher.
            req.RequestReplied(new RequestRepliedEventHandler((sender, e) =>
            {
                http_ReplyData data = e as http_ReplyData;
                par_text(data.data);
            }));
        }

        /// <summary>
        /// Expects a JSON reply whose errorcode is "0" and whose ad entries sit under result, then
        /// the "167-1303" key, then data. Any exception is swallowed, so a bad or unexpected reply
        /// leaves the current text and link as they are.
        /// </summary>
        private void par_text(string str_text)
        {
            try
            {
                JObject jodata = JObject.Parse(str_text);
                string err = jodata["errorcode"].ToString();
                if (err == "0")
                {
                    JToken token_data = null;
                    try
                    {
                        // If a level of this path is missing, indexing null throws; the exception
                        // is caught and token_data stays null, so nothing is shown.
                        token_data = jodata["result"]["167-1303"]["data"];
                    }
                    catch (Exception e)
                    {
                    }

                    if (token_data != null)
                    {
                        string str_utf8text = "";
                        string str_url = "";
                        foreach (JToken datatoken in token_data.Children())
                        {

                            // Picks the child whose Path ends in "ad". It then reads every node
                            // under token_data["ad"], and each text or ad_url found overwrites the
                            // last one, so the final node with a value wins.
                            if ((datatoken.Path.Substring(datatoken.Path.ToString().Length - 2, 2) == "ad"))
                            {
                                JToken reg_match_token = token_data["ad"];
                                foreach (JToken nodetoken in reg_match_token.Children())
                                {

                                    if (nodetoken["text"] != null)
                                    {
                                        string value_text = nodetoken["text"].ToString();
                                        str_utf8text = value_text;
                                    }
                                    if (nodetoken["ad_url"] != null)
                                    {
                                        string value_text = nodetoken["ad_url"].ToString();
                                        str_url = value_text;
                                    }
                                }
                            }
                        }
                        // The link is only updated when both a text and a URL were found. The UI
                        // elements are set through Dispatcher.BeginInvoke.
                        if (!string.IsNullOrEmpty(str_utf8text)&&!string.IsNullOrEmpty(str_url))
                        {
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
                                  catch (Exception e)
                                  {

                                  }
                              }));
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        #endregion AdInit
        #region ButtonClick
        /// <summary>
        /// Returns a 12 by 7 arrow icon for Right or Left, and null for any other ImageType.
        /// </summary>
        private Weldalio.UI.Controls.WeldalioIcon InitRightImage(ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Right:
                    return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.BigTradeRight") { Height = 12, Width = 7 };
                case ImageType.Left:
                    return new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.BigTradeLeft") { Height = 12, Width = 7 };
                default:
                    return null;
            }
        }
        #endregion ButtonClick 
        private static object lock_obj = new object();

        #region Refresh_Data
        /// <summary>
        /// Clears the rows and asks for new data above a money threshold. The cast applies to
        /// cb_money before the multiplication, so a cb_money of 30.7 sends 30 * 10000 = 300000.
        /// </summary>
        public void Refresh_Data()
        {
            list_data.Clear();
            Weldalio.New.RafatorCenter.Current.requset_security_supercash(this.security, market_cash_reply, (int)cb_money * 10000);
        }
        #endregion Refresh_Data

        #region Handle_Request
        /// <summary>
        /// Each dictionary value is a list of trades. Only trades with exactly four entries are
        /// used, read as key 0 time, key 1 direction, key 2 volume and key 3 money. A failed
        /// conversion in any trade ends all remaining processing without an error. Rows for each
        /// key are added to list_data on the UI thread.
        /// </summary>
        private void hg(Dictionary<string, List<Dictionary<uint, string>>> list_Data, bool is_usha)
        {
            try
            {
                foreach (KeyValuePair<string, List<Dictionary<uint, string>>> pair in list_Data)
                {
                    List<BigTradeTableClass> list_Value = new List<BigTradeTableClass>();
                    foreach (Dictionary<uint, string> trade in pair.Value)
                    {
                        if (trade.Count == 4)
                        {
                            // The epoch value is converted with the offset and flag shown; the row
                            // keeps only the HH:mm:ss part.
                            DateTime trade_time = Weldalio.Sdk.Misc.converter.to_datetime(System.Convert.ToInt64(trade[0u]), -28800, false);
                            string direction = trade[1u];
                            string str_vol = trade[2u];
                            double money = System.Convert.ToDouble(trade[3u]);
                            double vol = System.Convert.ToDouble(str_vol);
                            // The average is money divided by volume, worked out before the
                            // threshold check. For example, 1,500,000 over 100,000 gives 15.00.
                            double ave = money / vol;
                            // Trades below cb_money times 10000 are skipped. With cb_money 30 the
                            // threshold is 300000, so a trade of 250000 is dropped.
                            if (money < cb_money * 10000)
                            {
                                continue;
                            }

                            string fang_xiang = null;
                            // Maps codes 1 and -1 to active buy and active sell, and 2 and -2 to
                            // passive buy and passive sell. A trade with any other code is
                            // dropped.
                            if (direction == "1")
                            {
                                fang_xiang = "主动买入";
                            }
                            else if (direction == "2")
                            {
                                fang_xiang = "被动买入";
                            }
                            else if (direction == "-1")
                            {
                                fang_xiang = "主动卖出";
                            }
                            else if (direction == "-2")
                            {
                                fang_xiang = "被动卖出";
                            }

                            if (fang_xiang != null)
                            {
                                // Money is shown in units of 10000 with no decimals, so 1,500,000
                                // becomes "150万元".
                                list_Value.Add(new BigTradeTableClass(trade_time.ToString("HH:mm:ss"),
                                    fang_xiang,
                                    (money / 10000).ToString("F0") + "万元",
                                    ave.ToString("F2"),
                                    null));
                            }
                        }
                    }
                    // Invoke at Send priority blocks until the rows are in list_data, so the rows
                    // for each key are added before the next key is processed.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (BigTradeTableClass row in list_Value)
                        {
                            list_data.Add(row);
                        }
                    }), DispatcherPriority.Send);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns on time filtering in the control and in the slider, enables the reset button, then
        /// redraws the list and the trade map.
        /// </summary>
        private void hh()
        {
            this._is_filter_time = true;
            this.slider.is_filter = true;
            btn_reset_push.IsEnabled = true;
                out_put_data(false);
                out_put_trade_map();
        }

        /// <summary>
        /// Does the same as hh: turns on time filtering, enables the reset button and redraws both
        /// views.
        /// </summary>
        private void hi()
        {
            this._is_filter_time = true;
            this.slider.is_filter = true;
            btn_reset_push.IsEnabled = true;
            out_put_data(false);
            out_put_trade_map();
        }

        /// <summary>
        /// Calls reset_state before redrawing, so the list and trade map are rebuilt from the reset
        /// state.
        /// </summary>
        private void hj(object sender, RoutedEventArgs e)
        {
            this.reset_state();
            out_put_data(false);
            out_put_trade_map();
        }

        /// <summary>
        /// Shows or hides br_expand, swaps the arrow icon and tooltip, and saves the new state as
        /// "true" (shown) or "false" (hidden) under the layout key. It also sets the width of the
        /// nearest WeldalioWindow ancestor, which is looked up once and kept in parent_window. An
        /// action is sent only when the panel is hidden.
        /// </summary>
        private void hk(object sender, RoutedEventArgs e)
        {
            Weldalio.UI.Controls.WeldalioIcon image;
            if (br_expand.IsVisible)
            {
                image= InitRightImage(ImageType.Right);
                lb_right_image.Content = image;
                br_expand.Visibility = Visibility.Collapsed;
                personal_center.instance.SetValue(@"layout_set/layout_btn_state/bigtrade_collapsed_button", "false");
                lb_right_image.ToolTip = "显示分布图";
                if (parent_window == null)
                    parent_window = (WeldalioWindow)Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                parent_window.Width =646 ;
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftButton, BratenorUserInput.Click, BratenorBurying.F1, new string[] {"隐藏分布", "超级资金" });
            }
            else
            {
                image = InitRightImage(ImageType.Left);
                lb_right_image.Content = image;
                br_expand.Visibility = Visibility.Visible;
                personal_center.instance.SetValue(@"layout_set/layout_btn_state/bigtrade_collapsed_button", "true");
                lb_right_image.ToolTip = "隐藏分布图";
                if (parent_window == null)
                    parent_window = (WeldalioWindow)Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                parent_window.Width =847;
            }
        }

        /// <summary>
        /// Keeps str_date in yyyyMMdd form. It reads SelectedDate.Value, so it assumes a date is
        /// selected.
        /// </summary>
        private void hl(object sender, SelectionChangedEventArgs e)
        {
            str_date = picker.SelectedDate.Value.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Resets to defaults: clears the rows, sets the date to today, sets the two text boxes to
        /// 30 and 99999, and turns off time filtering. It sets the slider range to today 9:30 to
        /// 15:00, then runs btn_cal_click to query again with these values.
        /// </summary>
        private void hm(object sender, RoutedEventArgs e)
        {
            list_data.Clear();
            lb.Content = "";
            picker.SelectedDate = DateTime.Today;
            tb1.Text = "30";
            tb2.Text = "99999";

            this._is_filter_time = false;
            this.slider.is_filter = false;
            btn_reset_push.IsEnabled = false;

            this.slider.left_value_min = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            this.slider.left_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);
            this.slider.right_value_max = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            this.slider.right_value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
            this.slider.reset();
            this._is_watch_scroll_change = false;
            btn_cal_click();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.LeftButton, BratenorUserInput.Click, BratenorBurying.F1, new string[] {"重置", "超级资金" });
        }

        /// <summary>
        /// Clears every summary field and the rows, puts tb_state back as the child of br_total,
        /// resets state, and cancels data_subscriptor if one exists.
        /// </summary>
        private void hn(object s1, TextChangedEventArgs e1)
        {
            this.list_data.Clear();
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
            {
                data_subscriptor.Cancel();
            }
        }

        /// <summary>
        /// Clears the same fields and runs the same reset and cancel as hn.
        /// </summary>
        private void ho(object s1, TextChangedEventArgs e1)
        {
            this.list_data.Clear();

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
            {
                data_subscriptor.Cancel();
            }
        }

        /// <summary>
        /// If main_textbox.Tag holds a WarnTag, writes its security code and name into the box,
        /// separated by a space. Otherwise the text is left as it is.
        /// </summary>
        private void hp(object sender1, MouseButtonEventArgs e1)
        {
            WarnTag _item = main_textbox.Tag as WarnTag;
            if (_item != null)
            {
                main_textbox.Text = _item.WarnSecurity.Code.ToString() + " " + _item.Name;

            }
        }

        /// <summary>
        /// Cancels any running subscription and forces a garbage collection. ClearNow is posted
        /// through BeginInvoke, so it runs after this handler returns.
        /// </summary>
        private void hq(object sender, RoutedEventArgs e)
        {
            if (data_subscriptor != null)
            {
                data_subscriptor.Cancel();
            }
            GC.Collect();
            this.Dispatcher.BeginInvoke(new Action(() => { GC_Timer_Instance.GetInstance().ClearNow(); }));
        }
        #endregion Handle_Request
        #region Handle_KeyDown
        /// <summary>
        /// Return, including a Return taken by an IME, runs btn_cal_click. It does not when the key
        /// came from main_textbox, which handles that key itself.
        /// </summary>
        private void hr(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.ImeProcessedKey == Key.Return)
            {
                if (e.OriginalSource == main_textbox)
                {
                    return;
                }
                btn_cal_click();
            }
        }
        #endregion //Handle_KeyDown

        #region Handle_IsVisibleChanged
        /// <summary>
        /// When the control becomes visible and has a parent module, it resets state, restarts the
        /// ad timer and loads the trade date for a fixed index security. If no session is cached,
        /// it first fetches block time info and saves it. Either path then sets the date picker,
        /// requests realtime fields for _security, passes the reply to InitAddDialogData, and
        /// starts break_stocks. When hidden, it stops the ad timer and break_stocks.
        /// </summary>
        private void hs(object s1, DependencyPropertyChangedEventArgs e1)
        {
            if ((bool)e1.NewValue && this._ParentModule != null)
            {
                reset_state();
                change_menu_title_name();
                // Stopping before starting restarts the ad timer's interval from now.
                m_timer_queset_ad.Stop();
                m_timer_queset_ad.Start();
                Security security = new Security((Market)"USHI", new Code("1A0001"));
                string str_trade_date = time_zone_market_info_service.instance.GetSession(security);
                if (string.IsNullOrEmpty(str_trade_date))
                {
                    BlockServerRequestReleatedBlockIdArgs req_block_info = new BlockServerRequestReleatedBlockIdArgs(security, BlockServerFuncType.BLOCK_TIME_INFO);
                    DataService.Current.Provider.SendRequest(req_block_info).DoneUI(new RequestRepliedEventHandler((sender, e) =>
                    {
                        BlockServerIndustyReplyData data = e as BlockServerIndustyReplyData;
                        Security security_local = (sender.request_args as BlockServerRequestReleatedBlockIdArgs).security;
                        // The reply must be saved before GetTradeDate can return the date on the
                        // next line.
                        time_zone_market_info_service.instance.SaveData(security_local, data._data);//保存市场基本数据和交易日期，时区数据
                        string trade_date = time_zone_market_info_service.instance.GetTradeDate(security);
                        GC_Timer_Instance.GetInstance().AddNewRequest(sender);
                        /****只在行情交易日不为空的情况下刷新数据****/
                        try
                        {
                            // In this path, a trade date that fails to parse returns early, so the
                            // realtime request and break_stocks are skipped. The cached path below
                            // ignores the parse error and goes on.
                            DateTime time = DateTime.ParseExact(trade_date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                            picker.SelectedDate = time;
                        }
                        catch (Exception ex)
                        {
                            return;
                        }
                        /****只在行情交易日不为空的情况下刷新数据****/

                        RealtimeRequestArgs args = new RealtimeRequestArgs(new List<Security> { _security }, list_fields);
                        DataService.Current.Provider.SendRequest(args).DoneUI(new RequestRepliedEventHandler((realtimeRequest, realtimeReply) =>
                        {
                            RealtimeReplyData realtimeData = realtimeReply as RealtimeReplyData;
                            InitAddDialogData(realtimeData, _security);
                            GC_Timer_Instance.GetInstance().AddNewRequest(realtimeRequest);
                        }));
                        if (break_stocks != null)
                            break_stocks.RequestData();
                    }));
                }
                else
                {
                    string trade_date = time_zone_market_info_service.instance.GetTradeDate(security);
                    try
                    {
                        // The exception is ignored here, so the picker keeps its previous date and
                        // the requests still go out.
                        DateTime time = DateTime.ParseExact(trade_date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                        picker.SelectedDate = time;
                    }
                    catch (Exception e) { }
                    RealtimeRequestArgs args = new RealtimeRequestArgs(new List<Security> { _security }, list_fields);
                    DataService.Current.Provider.SendRequest(args).DoneUI(new RequestRepliedEventHandler((realtimeRequest, realtimeReply) =>
                    {
                        RealtimeReplyData realtimeData = realtimeReply as RealtimeReplyData;
                        InitAddDialogData(realtimeData, _security);
                        GC_Timer_Instance.GetInstance().AddNewRequest(realtimeRequest);
                        
                    }));
                    if (break_stocks != null)
                        break_stocks.RequestData();
                }
            }
            else
            {
                m_timer_queset_ad.Stop();
                if (break_stocks != null)
                    break_stocks.StopRequest();

            }
        }
        #endregion Handle_IsVisibleChanged

        #region Timer_Click
        /// <summary>
        /// The ad timer's tick only calls request_ad; the UI is changed later through par_text's
        /// Dispatcher call.
        /// </summary>
        private void hv(object sender, ElapsedEventArgs e)
        {
            request_ad();
        }

        /// <summary>
        /// Runs request_next("") on the UI thread and then stops m_timer_fresh, so each Start gives
        /// one call.
        /// </summary>
        private void hw(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() => {
                request_next("");
            }));
            m_timer_fresh.Stop();
        }

        /// <summary>
        /// Does the same with a timeout message and stops m_timer_time_out.
        /// </summary>
        private void hy(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() => {
                request_next("请求超时");
            }));
            m_timer_time_out.Stop();
        }
        #endregion Timer_Click
        #region Request_Contral
        /// <summary>
        /// Handles the realtime reply. It returns if _security is missing from the reply, and shows
        /// a no-data message if the previous close is NaN. It then works out the upper and lower
        /// limit prices and sends the transaction detail request, which OnHandleReply handles and
        /// which is registered with the GC timer.
        /// </summary>
        private void ia(Requestor e, ReplyData data)
        {
            RealtimeReplyData cast_data = data as RealtimeReplyData;
            #region 行情交易日不为空的等待装台
            if (!cast_data.data.ContainsKey(_security))
            {
                return;
            }
            #endregion 行情交易日不为空的等待装台
            // Reads the previous close as a double.
            double pre_close_price = cast_data.data[_security][QuoteField.prev_close].ValueAs<double>();

            #region 行情交易日为空的等待装台
            if (double.IsNaN(pre_close_price))
            {
                this.Dispatcher.Invoke(new Action(() => {
                    request_next("  该日期暂无交易数据");
                }));
            }
            #endregion 行情交易日为空的等待装台
            _prev_close_price = pre_close_price;
            // Adds 0.005, scales by 100 and truncates toward zero to round to cents. For a
            // previous close of 10.00: 10 * 1.1 + 0.005 = 11.005, times 100 is 1100.5, truncated
            // to 1100, giving 11.00.
            _uplimit_price = ((int)((_prev_close_price * 1.1 + 0.005) * 100)) / 100.0;//过1.1倍上涨后的价格,会有异常取整
            // For a previous close of 10.00: 10 * 0.9 + 0.005 = 9.005, times 100 is 900.5,
            // truncated to 900, giving 9.00.
            _lowerlimit_price = ((int)((_prev_close_price * 0.9 + 0.005) * 100)) / 100.0;//过0.9倍下跌后的价格

            // The end time is passed before the start time.
            transaction_detail_RequestArgs request_args = new transaction_detail_RequestArgs(_security, this.end_time, this.start_time, request_fileds);
            var req = DataService.Current.Provider.SendRequest(request_args);
            req.RequestReplied(OnHandleReply);
            Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(req);
        }
        #endregion Request_Contral
    }
}
