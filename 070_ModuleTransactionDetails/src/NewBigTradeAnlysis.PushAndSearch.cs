/*
 * Turns a batch of pushed trade entries into merged orders, net-flow totals by order size, a table
 * of orders inside an amount range and buy/sell volume per price rung, and runs a security search
 * box with a popup of suggestions. deal_push_data walks a price-keyed sorted list and merges runs
 * of consecutive keys into one order. It then filters the orders by trading time, the slider range
 * and the amount limits typed in tb1 and tb2, and adds them into class fields (band totals,
 * total_buy, total_Sel, list_data, list_every_trade) before redrawing the summary text blocks. On
 * the search side, text typed into main_textbox sends a code-list request that fills
 * option_listbox inside pop_up, and a chosen row sends a realtime request for that security.
 * InitAddDialogData then clears the shown data, points the slider at the new security and raises
 * btn_cal's click. change_menu_title_name separately builds the menu button's caption from three
 * option flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using CodeListReplyData = Weldalio.Sdk.Quotes.CodeListReplyData;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;

using ReplyData = Weldalio.Sdk.ReplyData;
using WarnTag = Weldalio.Sdk.Warn.WarnTag;
using Weldalio.UI.Controls;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis : UserControl,
      System.Windows.IWeakEventListener
    {
        /// <summary>
        /// Merges one batch of entries into orders and adds them to class-level state. Nothing is
        /// reset here, so totals, list_data and list_every_trade keep everything earlier calls
        /// added. SortedList hands out entries in ascending key order, and an entry whose key is
        /// exactly one above the previous key joins the previous entry's order.
        /// </summary>
        private void deal_push_data(SortedList<double, data_struct> dic_price_volume)
        {
            // A null batch returns before any state or display changes.
            if (dic_price_volume == null)
            {
                return;
            }
            System.Collections.Generic.List<per_trade_data_struct> list_pushdata = new System.Collections.Generic.List<per_trade_data_struct>();

            list_pushdata.Clear();

            // index counts the entries read so far. Index 0 opens the first order, and index Count
            // - 1 closes the last one.
            int index = 0;
            // The key_ values describe the order being built: running money and volume sums, the
            // previous entry's key, and the volclass and time of the latest entry, which the order
            // takes when it is closed.
            double key_money = 0;
            double key_vol = 0;
            double key_price_vol = -1;
            int key_buysell = -1;
            double key_time = -1;

            // list_money gathers the raw entries of the current order and is handed to the order
            // object when the order is closed.
            List<data_struct> list_money = new List<data_struct>();
            foreach (var item in dic_price_volume)
            {
                double price_tag = item.Key;

                // Example: price 10.5 and vol 2000 give a per-entry amount of 21000.
                double per_money = item.Value.price * item.Value.vol; //每笔金额
                double per_vol = item.Value.vol;
                // volclass is read as an int; the code below treats 1 as a sell and every other
                // value as a buy.
                int per_buysell = (int)item.Value.volclass;
                double per_time = item.Value.time;
                double per_price = item.Value.price;

                if (index == 0)
                {
                    key_money = per_money;
                    key_vol = per_vol;
                    key_price_vol = price_tag;
                    key_buysell = per_buysell;
                    key_time = per_time;
                    list_money.Add(new data_struct(per_price, per_vol, per_buysell, per_time));
                    // With a single entry, the last-entry branch further down is never reached
                    // because it sits in the else part. The lone order is therefore closed here
                    // with the entry's own price, volume, volclass and time.
                    if (dic_price_volume.Count == 1)
                    {
                        list_pushdata.Add(new per_trade_data_struct(key_money, per_price, key_vol, key_buysell, key_time, list_money));
                    }
                    // Unless time filtering is on, the slider's right edge and its maximum move to
                    // the time of the batch's last entry. A time in minute 14:59 is moved forward
                    // one minute, so 14:59:30 becomes 15:00:30.
                    if (dic_price_volume.Count == 1 && !_is_filter_time)
                    {
                        // Every time in this method is converted with the same offset of -8 * 3600
                        // seconds.
                        DateTime show_time = converter.to_datetime((long)per_time, -8 * 3600);
                        if (!_is_filter_time)
                        {
                            if (show_time.Hour == 14 && show_time.Minute == 59)
                            {
                                show_time = show_time.AddMinutes(1);
                            }
                            slider.right_value = show_time;
                            slider.right_value_max = show_time;
                        }
                    }
                }
                else
                {
                    // Runs are detected by key, not by price. Keys 5, 6, 7, 9 give one order of
                    // three entries (5 to 7) and a new order starting at 9. The test is exact
                    // double equality, so keys must be exactly one apart to merge.
                    if (key_price_vol + 1 == item.Key)
                    {
                        key_money += per_money;
                        key_vol += per_vol;
                        list_money.Add(new data_struct(per_price, per_vol, per_buysell, per_time));
                    }
                    else
                    {
                        // The order is closed with the price of its own last entry. After that,
                        // key_money and key_vol restart from the entry that broke the run.
                        list_pushdata.Add(new per_trade_data_struct(key_money, list_money[list_money.Count - 1].price, key_vol, key_buysell, key_time, list_money));
                        key_money = per_money;
                        key_vol = per_vol;
                        // A new list is created instead of clearing the old one, because the order
                        // just closed was given the old list object.
                        list_money = new List<data_struct>();
                        list_money.Add(new data_struct(per_price, per_vol, per_buysell, per_time));
                    }
                    // These assignments come after a closed order is added. The closed order
                    // therefore used the previous entry's volclass and time, and the new order now
                    // carries the current entry's.
                    key_price_vol = price_tag;
                    key_buysell = per_buysell;
                    key_time = per_time;
                    // The last entry always closes the open order, whether it extended the run or
                    // started a new one. Here per_price and the freshly set key_ values are all
                    // the last entry's. With keys 5, 6, 7, 9, this adds the order made of key 9
                    // alone.
                    if (index == dic_price_volume.Count - 1)
                    {
                        list_pushdata.Add(new per_trade_data_struct(key_money, per_price, key_vol, key_buysell, key_time, list_money));
                        DateTime show_time = converter.to_datetime((long)per_time, -8 * 3600);
                        if (!_is_filter_time)
                        {
                            if (show_time.Hour == 14 && show_time.Minute == 59)
                            {
                                show_time = show_time.AddMinutes(1);
                            }
                            slider.right_value = show_time;
                            slider.right_value_max = show_time;
                        }
                    }
                }
                index += 1;
            }

            // tb1 and tb2 hold the amount limits in units of 10000. If either text fails to parse,
            // the exception is caught and the limit fields keep the values they already had. A
            // failure on tb1 also skips reading tb2.
            try
            {
                limit_start = Convert.ToDouble(tb1.Text);
                // Out-of-range values fall back to defaults: tb1 set to -5 gives a start of 0, and
                // tb2 set to 120000 gives an end of 30.
                if (limit_start < 0 || limit_start > 99999)
                {
                    limit_start = 0;
                }
                limit_end = Convert.ToDouble(tb2.Text);
                if (limit_end < 0 || limit_end > 99999)
                {
                    limit_end = 30;
                }
            }
            catch (Exception e)
            { }

            // Each order goes through the time filters, then counts toward its size band. Only if
            // its amount also lies inside the limits is it listed in the table and spread over
            // list_every_trade.
            foreach (var item in list_pushdata)
            {
                // An order's time is its last entry's time, converted with the same offset as
                // above.
                System.DateTime time = converter.to_datetime((long)item.time, -8 * 3600);
                // Orders stamped in minute 15:00 are dropped, as are those in hour 9 before minute
                // 30. Hours earlier than 9 are not caught by this check and are left to the slider
                // test.
                if (!(time.Hour == 15 && time.Minute == 0))
                {
                    if (!(time.Hour == 9 && time.Minute < 30))
                    {
                        // The slider bounds compare hour and minute only, and both ends are
                        // inclusive. With a left edge of 09:30 and a right edge of 11:30, an order
                        // at 11:30:59 passes and one at 11:31:00 does not.
                        if (time.Hour > slider.left_value.Hour || (time.Hour == slider.left_value.Hour && time.Minute >= slider.left_value.Minute))
                        {
                            if (time.Hour < slider.right_value.Hour || (time.Hour == slider.right_value.Hour && time.Minute <= slider.right_value.Minute))
                            {
                                // Each band includes its upper edge (100000, 300000 and 1000000),
                                // so an order is counted in one band only. In each band, volclass
                                // 1 (sell) subtracts and anything else adds, so a band total is
                                // net buying.
                                if (item.money <= 100000)
                                {
                                    if (item.volclass == 1)
                                    {
                                        total_0_10 -= item.money;
                                    }
                                    else
                                    {
                                        total_0_10 += item.money;
                                    }
                                }
                                // Example: an order of exactly 300000 lands in this band, while
                                // one of 300000.01 goes to the next band up.
                                if (item.money > 100000 && item.money <= 300000)
                                {
                                    if (item.volclass == 1)
                                    {
                                        total_10_30 -= item.money;
                                    }
                                    else
                                    {
                                        total_10_30 += item.money;
                                    }
                                }
                                if (item.money > 300000 && item.money <= 1000000)
                                {
                                    if (item.volclass == 1)
                                    {
                                        total_30_100 -= item.money;
                                    }
                                    else
                                    {
                                        total_30_100 += item.money;
                                    }
                                }
                                // Anything above 1000000, such as 1000000.5, is counted in
                                // total_100.
                                if (item.money > 1000000)
                                {
                                    if (item.volclass == 1)
                                    {
                                        total_100 -= item.money;
                                    }
                                    else
                                    {
                                        total_100 += item.money;
                                    }
                                }

                                // The limits are inclusive and in units of 10000: tb1 set to 50
                                // and tb2 set to 100 keep orders from 500000 to 1000000. The band
                                // totals above were already updated, so they also include orders
                                // outside these limits.
                                if (item.money >= limit_start * 10000 && item.money <= limit_end * 10000)
                                {
                                    // info carries the row's extra detail: the amounts of the
                                    // qualifying entries paired with the order's volclass, and the
                                    // upper and lower limit flags.
                                    expand_info info = new expand_info();
                                    List<KeyValuePair<double, int>> list_min = new List<KeyValuePair<double, int>>();
                                    // List.Sort reorders the order's stored entries in place. The
                                    // price-rung loop further down walks them in this new order.
                                    item.list_money.Sort(new double_max_to_min_comparer());
                                    foreach (var data in item.list_money)
                                    {
                                        // Each entry's own amount is checked against the same
                                        // limits, so list_min can hold fewer entries than the
                                        // order has. Its int value is the order's volclass, not
                                        // the entry's.
                                        if (data.vol * data.price >= limit_start * 10000 && data.vol * data.price <= limit_end * 10000)
                                        {
                                            list_min.Add(new KeyValuePair<double, int>(data.vol * data.price, (int)item.volclass));
                                        }

                                        // The flags compare the order's price, which is the same
                                        // on every pass, against _uplimit_price and
                                        // _lowerlimit_price. A limit of 0 or below never sets its
                                        // flag, and when both prices match, only the upper flag is
                                        // set.
                                        if (_uplimit_price > 0 && item.price == _uplimit_price)
                                        {
                                            info.is_upper_limit = true;
                                        }
                                        else if (_lowerlimit_price > 0 && item.price == _lowerlimit_price)
                                        {
                                            info.is_lower_limit = true;
                                        }
                                    }
                                    info.list_moneys_to_class = list_min;
                                    // total_Sel and total_buy grow only from orders inside the
                                    // amount limits, unlike the band totals, which count every
                                    // order that passes the time filters.
                                    if (item.volclass == 1)
                                    {
                                        total_Sel += item.money;
                                        // The amount column shows money in units of 10000 with no
                                        // decimals, and the price column shows money / vol with
                                        // two decimals. Example: money 1234567 and vol 100000 show
                                        // as 123万元 and 12.35.
                                        this.list_data.Add(new BigTradeTableClass(time.ToString("HH:mm:ss"), "主动卖出", "  " + (item.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (item.money / item.vol).ToString("F2").PadLeft(6), info));
                                    }
                                    else
                                    {
                                        total_buy += item.money;
                                        this.list_data.Add(new BigTradeTableClass(time.ToString("HH:mm:ss"), "主动买入", "  " + (item.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (item.money / item.vol).ToString("F2").PadLeft(6), info));
                                    }

                                    // Every entry of a listed order is placed on a rung of
                                    // list_every_trade by its own price and its own volclass. One
                                    // order can therefore feed several rungs, and both the buy and
                                    // sell sides.
                                    foreach (var data in item.list_money)
                                    {
                                        double data_key_price = data.price;
                                        double data_key_vol = data.vol;
                                        // The thresholds are tested from price_1_109 downward, and
                                        // the first one the price strictly exceeds picks the rung,
                                        // from 20 down to 2. A price exactly equal to a threshold
                                        // falls to the next lower test. Rung 0 is never written
                                        // here.
                                        if (data_key_price > price_1_109)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[20].sell_vol += data_key_vol;
                                                list_every_trade[20].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[20].buy_vol += data_key_vol;
                                                list_every_trade[20].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_108)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[19].sell_vol += data_key_vol;
                                                list_every_trade[19].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[19].buy_vol += data_key_vol;
                                                list_every_trade[19].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_107)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[18].sell_vol += data_key_vol;
                                                list_every_trade[18].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[18].buy_vol += data_key_vol;
                                                list_every_trade[18].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_106)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[17].sell_vol += data_key_vol;
                                                list_every_trade[17].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[17].buy_vol += data_key_vol;
                                                list_every_trade[17].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_105)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[16].sell_vol += data_key_vol;
                                                list_every_trade[16].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[16].buy_vol += data_key_vol;
                                                list_every_trade[16].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_104)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[15].sell_vol += data_key_vol;
                                                list_every_trade[15].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[15].buy_vol += data_key_vol;
                                                list_every_trade[15].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_103)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[14].sell_vol += data_key_vol;
                                                list_every_trade[14].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[14].buy_vol += data_key_vol;
                                                list_every_trade[14].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_102)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[13].sell_vol += data_key_vol;
                                                list_every_trade[13].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[13].buy_vol += data_key_vol;
                                                list_every_trade[13].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_101)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[12].sell_vol += data_key_vol;
                                                list_every_trade[12].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[12].buy_vol += data_key_vol;
                                                list_every_trade[12].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > _prev_close_price)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[11].sell_vol += data_key_vol;
                                                list_every_trade[11].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[11].buy_vol += data_key_vol;
                                                list_every_trade[11].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_099)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[10].sell_vol += data_key_vol;
                                                list_every_trade[10].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[10].buy_vol += data_key_vol;
                                                list_every_trade[10].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_098)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[9].sell_vol += data_key_vol;
                                                list_every_trade[9].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[9].buy_vol += data_key_vol;
                                                list_every_trade[9].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_097)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[8].sell_vol += data_key_vol;
                                                list_every_trade[8].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[8].buy_vol += data_key_vol;
                                                list_every_trade[8].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_096)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[7].sell_vol += data_key_vol;
                                                list_every_trade[7].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[7].buy_vol += data_key_vol;
                                                list_every_trade[7].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_095)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[6].sell_vol += data_key_vol;
                                                list_every_trade[6].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[6].buy_vol += data_key_vol;
                                                list_every_trade[6].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_094)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[5].sell_vol += data_key_vol;
                                                list_every_trade[5].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[5].buy_vol += data_key_vol;
                                                list_every_trade[5].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_093)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[4].sell_vol += data_key_vol;
                                                list_every_trade[4].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[4].buy_vol += data_key_vol;
                                                list_every_trade[4].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_092)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[3].sell_vol += data_key_vol;
                                                list_every_trade[3].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[3].buy_vol += data_key_vol;
                                                list_every_trade[3].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else if (data_key_price > price_1_091)
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[2].sell_vol += data_key_vol;
                                                list_every_trade[2].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[2].buy_vol += data_key_vol;
                                                list_every_trade[2].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                        else
                                        {
                                            if (data.volclass == 1)
                                            {
                                                list_every_trade[1].sell_vol += data_key_vol;
                                                list_every_trade[1].sell_money += data_key_vol * data_key_price;
                                            }
                                            else
                                            {
                                                list_every_trade[1].buy_vol += data_key_vol;
                                                list_every_trade[1].buy_money += data_key_vol * data_key_price;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The summary fields are redrawn once, after the whole batch, from the accumulated
            // totals. The net value in tb_jmr gets the rise brush only when strictly positive;
            // zero is shown with the fall brush.
            this.tb_buy.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_buy), null);
            this.tb_buy.Foreground = QuickBrushes.DataRise;
            this.tb_sell.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_Sel), null);
            this.tb_sell.Foreground = QuickBrushes.DataFall;
            if (total_buy - total_Sel > 0)
            {
                this.tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_buy - total_Sel), null);
                this.tb_jmr.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_buy - total_Sel), null);
                this.tb_jmr.Foreground = QuickBrushes.DataFall;
            }

            // Each band total is net buying, with the same colour rule: positive uses the rise
            // brush, and zero or negative uses the fall brush.
            if (total_0_10 > 0)
            {
                this.tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_0_10), null);
                this.tb_0_10.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_0_10), null);
                this.tb_0_10.Foreground = QuickBrushes.DataFall;
            }
            if (total_10_30 > 0)
            {
                this.tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_10_30), null);
                this.tb_10_30.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_10_30), null);
                this.tb_10_30.Foreground = QuickBrushes.DataFall;
            }
            if (total_30_100 > 0)
            {
                this.tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_30_100), null);
                this.tb_30_100.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_30_100), null);
                this.tb_30_100.Foreground = QuickBrushes.DataFall;
            }
            if (total_100 > 0)
            {
                this.tb_100.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_100), null);
                this.tb_100.Foreground = QuickBrushes.DataRise;
            }

            else
            {
                this.tb_100.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_100), null);
                this.tb_100.Foreground = QuickBrushes.DataFall;
            }

            // When auto-scroll is on, the grid jumps to its last row, but only while the grid is
            // visible and has rows. On an empty grid, Items[Count - 1] would be out of range.
            if (_is_to_end_when_push)
            {
                if (data_grid.IsVisible && data_grid.Items.Count > 0)
                {
                    data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);
                }
            }
        }

        /// <summary>
        /// Creates a new main_textbox and attaches the popup, list and keyboard handlers that link
        /// typing, the suggestion list and picking a security.
        /// </summary>
        private void InitIputMainTextBox()
        {
            this.main_textbox = new TextBox()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = 150,
                VerticalAlignment = VerticalAlignment.Center
            };
            // CharacterCasing.Upper turns typed letters into capitals, so queries built from
            // typing are sent in upper case.
            this.main_textbox.CharacterCasing = CharacterCasing.Upper;
            this.main_textbox.TextWrapping = TextWrapping.Wrap;
            // on_key_down is attached before the PreviewKeyDown lambda further down, so both run
            // on each key, with on_key_down first.
            this.main_textbox.PreviewKeyDown += this.on_key_down;
            this.main_textbox.TextChanged += this.on_text_change;
            this.main_textbox.LostFocus += this.on_lose_focus;
            this.main_textbox.GotFocus += this.on_got_focus;

            //框框列表
            pop_up.Placement = PlacementMode.Bottom;
            // With StaysOpen false, the popup closes when the mouse is clicked outside it.
            pop_up.StaysOpen = false;
            pop_up.Child = option_listbox;
            option_listbox.SetForegroundKey("Brush.Text");
            pop_up.PlacementTarget = main_textbox;
            // When the popup opens, the first row's background is set to red directly. on_key_down
            // clears it when the Down key moves into the list.
            pop_up.Opened += (object sender, EventArgs e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    ((ListBoxItem)this.option_listbox.Items[0]).Background = Brushes.Red;
                }
            };

            option_listbox.SetBorderBrushKey("Brush.Notify");

            // When the list loads, its first row is selected, if it has one, so that Enter inside
            // the list has a SelectedItem to open.
            option_listbox.Loaded += (object sender, RoutedEventArgs e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    this.option_listbox.SelectedIndex = 0;
                }
            };

            // Enter inside the list opens the selected row. Rows are ListBoxItems whose Content is
            // a WarnKeyboardElfItem, as fill_options_from_code_list_items builds them.
            option_listbox.KeyDown += (object sender, KeyEventArgs e) =>
            {
                if (e.Key == Key.Return)
                {
                    var select_item = option_listbox.SelectedItem;
                    if (select_item == null)
                    {
                        return;
                    }

                    var list_item_select = select_item as ListBoxItem;
                    this.on_result_item_click(list_item_select.Content as WarnKeyboardElfItem);
                }
            };

            //处理下拉框
            main_textbox.PreviewKeyDown += (object sender, System.Windows.Input.KeyEventArgs e) =>
            {
                // Enter in the box picks the first row, not the selected one, and only while the
                // list is visible. Enter is marked handled in every case, including when no row is
                // picked.
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    if (this.option_listbox.IsVisible)
                    {
                        if (option_listbox.Items.Count > 0)
                        {
                            try
                            {
                                // If the first row is not a ListBoxItem holding a
                                // WarnKeyboardElfItem, nothing is chosen, and exceptions thrown
                                // here are caught without further action.
                                var select_item = option_listbox.Items[0] as ListBoxItem;
                                if (select_item is ListBoxItem && select_item.Content is WarnKeyboardElfItem)
                                {
                                    this.on_result_item_click(select_item.Content as WarnKeyboardElfItem);
                                    // After the row is chosen, keyboard focus moves to that row.
                                    select_item.Focus();
                                }
                            }
                            catch (Exception exp)
                            {

                            }

                        }
                    }
                    e.Handled = true;
                }

                else if (e.Key == System.Windows.Input.Key.ImeProcessed)  //处理输入法
                {
                    // When an IME is active, the real key arrives in ImeProcessedKey. Letters,
                    // digits, keypad digits, Backspace, Enter and Delete give focus back to the
                    // box.
                    if ((e.ImeProcessedKey >= System.Windows.Input.Key.A && e.ImeProcessedKey <= System.Windows.Input.Key.Z)
                        || (e.ImeProcessedKey >= System.Windows.Input.Key.D0 && e.ImeProcessedKey <= System.Windows.Input.Key.D9)
                        || Weldalio.UI.Controls.KeyExtension.IsNumPad(e.ImeProcessedKey)
                        || e.ImeProcessedKey == System.Windows.Input.Key.Back || e.ImeProcessedKey == System.Windows.Input.Key.Return
                        || e.ImeProcessedKey == System.Windows.Input.Key.Delete)
                    {
                        main_textbox.Focus();
                    }
                }
                else if ((e.Key >= System.Windows.Input.Key.A && e.Key <= System.Windows.Input.Key.Z)
                    || (e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9)
                    || (e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9)
                    || e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Return
                    || e.Key == System.Windows.Input.Key.Delete)
                {
                    main_textbox.Focus();
                }

            };

        }

        //键盘方向
        private void on_key_down(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Down in the box hands the keyboard over to the list. The first row's background is
            // cleared, the list takes focus, and a KeyDown for Down is raised on the list so the
            // list handles it as a Down press of its own.
            if (main_textbox.IsFocused && e.Key == System.Windows.Input.Key.Down)
            {
                if (this.option_listbox.Items.Count > 0)
                {
                    ((ListBoxItem)this.option_listbox.Items[0]).Background = null;
                    option_listbox.Focus();
                    var target = Keyboard.PrimaryDevice.ActiveSource;
                    // The event is built with the keyboard's active source and a timestamp of 0,
                    // and it is raised as KeyDownEvent.
                    var args = new KeyEventArgs(Keyboard.PrimaryDevice, target, 0, Key.Down);
                    args.RoutedEvent = UIElement.KeyDownEvent;
                    option_listbox.RaiseEvent(args);
                }

            }
        }

        private void on_lose_focus(object obj, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Focusing the box empties it, placeholder included, and swaps the two visibility
        /// resources so the close part shows and the search part hides. set_default_input_box does
        /// the reverse. The emptied text sends no query, because on_text_change skips empty text.
        /// </summary>
        private void on_got_focus(object obj, RoutedEventArgs e)
        {
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            main_textbox.Text = "";
        }


        /// <summary>
        /// Restores the placeholder text. on_text_change ignores this exact text, so no query is
        /// sent.
        /// </summary>
        private void set_default_input_box()
        {
            main_textbox.Text = "输入代码/名称/拼音";
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Visible;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Collapsed;
        }

        private void on_double_click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void on_text_change(object obj, TextChangedEventArgs e)
        {
            // 搜索替换框中的内容发生改变时, 根据输入自动搜索相应的内容
            if (!String.IsNullOrWhiteSpace(this.main_textbox.Text) && this.main_textbox.Text != "输入代码/名称/拼音")
            {
                string query_key = this.main_textbox.Text;

                this.query_and_fill_options(query_key);
            }

        }

        private void on_text_input()
        {

        }

        private void query_and_fill_options(string query_key)
        {

            // Each text change sends a new request. A reply is applied only while the box still
            // holds its text, and the requestor is cancelled after its first reply or failure.
            DataService.Current.Provider.SendRequest(new CodeListRequestArgs(query_key, ""))
                .DoneUI((Requestor e, ReplyData data) =>
                {
                    // query_key is captured for each request. A reply for 60 that arrives after
                    // the box reads 600 is dropped, and only the reply for 600 fills the list.
                    if (this.main_textbox.Text == query_key)
                        fill_options_from_code_list_items(data as CodeListReplyData, query_key);
                    e.Cancel();
                })
                .FailUI((Requestor e, FailData data) =>
                {

                    // On failure the popup content is replaced with the no-result label. A later
                    // successful reply puts the list back as the popup content.
                    this.pop_up.Child = this.no_resule_label;
                    e.Cancel();
                });
        }

        private void btn_cal_click()
        {
            // A click event is raised with ButtonBase.ClickEvent to trigger btn_cal's click
            // handlers from code.
            RoutedEventArgs e = new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent);
            this.btn_cal.RaiseEvent(e);
        }

        /// <summary>
        /// Rebuilds the option list from a code-list reply and opens the popup if the reply has
        /// rows.
        /// </summary>
        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            option_listbox.Items.Clear();
            // Setting the list back as the popup child undoes the no-result label that a failed
            // query may have set.
            this.pop_up.Child = this.option_listbox;
            // An empty reply leaves the list empty and returns before the open step, so a popup
            // that is already open stays open with no rows.
            if (reply.data.Count == 0)
            {
                return;
            }
            int index = 0;
            foreach (var item in reply.data)
            {
                // Each code item is wrapped in a WarnKeyboardElfItem that holds this control, and
                // it is shown as a ListBoxItem's content. This is the shape the Enter handlers and
                // on_result_item_click expect.
                WarnKeyboardElfItem warnItem = new WarnKeyboardElfItem(this);
                warnItem.code_item = item;
                ListBoxItem list_item = new ListBoxItem();
                list_item.Content = warnItem;

                this.option_listbox.Items.Add(list_item);

                // Only the first row gets the highlight key, matching the first row that Enter in
                // the box picks.
                if (index == 0)
                {
                    list_item.SetBackgroundKey("Brush.HighLight");
                }

                index++;

            }

            // The popup is opened only when it is closed, so later replies refresh the rows of an
            // open popup without reopening it.
            if (!this.pop_up.IsOpen)
            {
                this.pop_up.IsOpen = true;
            }
           
        }

        /// <summary>
        /// 弹出框option的点击事件
        /// </summary>
        /// <param name="option_item"></param>
        public void on_result_item_click(WarnKeyboardElfItem option_item)
        {
            // Closes the popup and requests the list_fields values for the chosen code. The reply
            // is handled on the UI thread by InitAddDialogData, and the requestor is cancelled
            // afterwards.
            this.pop_up.IsOpen = false;
            // market is cast straight to Market and code is wrapped in Code. This same Security is
            // later used as the key to look up the reply.
            var sec = new Security((Market)option_item.code_item.market, new Code(option_item.code_item.code));
            RealtimeRequestArgs args = new RealtimeRequestArgs(new List<Security> { sec }, list_fields);

            DataService.Current.Provider.SendRequest(args).DoneUI((Requestor e, ReplyData data) =>
            {
                RealtimeReplyData replay = data as RealtimeReplyData;
                this.InitAddDialogData(replay, sec);
                e.Cancel();
            });
        }

        /// <summary>
        /// Applies the chosen security only if the reply holds data for it; otherwise nothing
        /// changes.
        /// </summary>
        private void InitAddDialogData(RealtimeReplyData replay, Security sec)
        {
            if (replay.data.ContainsKey(sec))
            {
                var data_item = replay.data[sec];
                this.security_name = data_item[QuoteField.security_name].ValueAs<string>();

                // Setting Text raises TextChanged, so on_text_change also sends a code-list query
                // for this code-and-name text.
                this.main_textbox.Text = sec.Code.ToString() + " " + security_name;
                this.main_textbox.Tag = new WarnTag(sec, security_name);
                // _security and slider.security are set before btn_cal_click raises the click, so
                // the new security is already in place when the click handlers run.
                this._security = sec;
                this.slider.security = sec;

                this.list_data.Clear();
                this.list_show_data.Clear();
                // Only tb_buy is blanked here; the other summary text blocks keep their text until
                // deal_push_data redraws them.
                this.tb_buy.Text = "";
                this.btn_cal.Focus();
                btn_cal_click();
            }
        }

        /// <summary>
        /// Builds the menu caption. If none or all three options are on, it shows 备注; otherwise the
        /// chosen names are joined with &amp; in a fixed order. Example: Option_DaBan and
        /// Option_Buy give 打板资金&amp;被动买入.
        /// </summary>
        private void change_menu_title_name()
        {
            List<string> list_items = new List<string>();
            if (check_menu_instance.get_instance().Option_DaBan)
            {
                list_items.Add("打板资金");
            }
            if (check_menu_instance.get_instance().Option_Sell)
            {
                list_items.Add("被动卖出");
            }
            if (check_menu_instance.get_instance().Option_Buy)
            {
                list_items.Add("被动买入");
            }
            string show_text = "";
            if (list_items.Count == 0 || list_items.Count == 3)
            {
                show_text = "备注";
            }
            else
            {
                for (int i = 0; i < list_items.Count; i++)
                {
                    if (i > 0)
                    {
                        show_text += "&";
                    }

                    show_text += list_items[i];
                }
            }
            // The panel is built once and then reused. tb_btn is added first, so tb_title, as the
            // last child, fills the remaining width under DockPanel's default LastChildFill.
            if (this.panel_beizhu == null)
            {
                this.panel_beizhu = new DockPanel();
                panel_beizhu.Children.Add(this.tb_btn);
                this.panel_beizhu.Children.Add(this.tb_title);
                DockPanel.SetDock(this.tb_title, Dock.Left);
                DockPanel.SetDock(this.tb_btn, Dock.Right);
                this.menu_button.Content = this.panel_beizhu;
            }
            // The tooltip repeats the caption, so the full text can still be read if the title is
            // cut off.
            tb_title.Text = show_text;
            this.menu_button.ToolTip = show_text;
        }
    }
}
