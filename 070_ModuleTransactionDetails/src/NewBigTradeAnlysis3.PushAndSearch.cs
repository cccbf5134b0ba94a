/*
 * Turns pushed per-trade records into merged orders, adds them to running buy/sell totals, table
 * rows and a price ladder, and runs the security search box that picks which security is analysed.
 * deal_push_data merges records whose keys are consecutive and drops orders outside the trading
 * window and the slider range. It then adds each order to class-based amount totals, adds orders
 * within the tb1/tb2 amount band to list_data and list_every_trade, and refreshes the summary
 * labels. The search path runs from typed text to a code-list request that fills option_listbox
 * inside pop_up. A picked item leads to a realtime request that stores the security, clears
 * list_data and raises btn_cal's Click. InitIputMainTextBox must run before any search handler,
 * since it creates main_textbox and attaches the pop-up to it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using CodeListReplyData = Weldalio.Sdk.Quotes.CodeListReplyData;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Core;
#endregion

using ReplyData = Weldalio.Sdk.ReplyData;
using WarnTag = Weldalio.Sdk.Warn.WarnTag;
using Weldalio.UI.Controls;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis3 : UserControl, IWeakEventListener
    {
        /// <summary>
        /// Walks the sorted records in key order and merges runs of keys that differ by exactly 1
        /// into one per_trade_data_struct. Each merged order holds the summed price*vol amount and
        /// volume and its list of members, and takes its class, time and price from the last
        /// member. Example: keys 5, 6, 9 give two orders, {5,6} and {9}. The orders are then
        /// filtered and accumulated into fields that this method only adds to and never resets.
        /// </summary>
        void deal_push_data(SortedList<double, data_struct> dic_price_volume)
        {
            // A null list leaves every total and label untouched. An empty list skips the merge
            // loop, but the limits are still reread and the labels rewritten from the current
            // totals.
            if (dic_price_volume == null)
            {
                return;
            }

            // Orders finished during the merge. Each one is appended when the run it belongs to
            // ends.
            List<per_trade_data_struct> list_per_trade = new List<per_trade_data_struct>();
            list_per_trade.Clear();
            int cnt = 0;
            double money = 0;
            double vol = 0;
            // Key, class and time of the previous record. The next record is compared against this
            // key to decide whether it extends the current run.
            double default_price = -1;
            int default_class = -1;
            double default_time = -1;
            // Members of the run being built. A new list is created for each run, so every
            // finished order keeps its own list.
            List<data_struct> big_list = new List<data_struct>();
            foreach (KeyValuePair<double, data_struct> kp in dic_price_volume)
            {
                var key = kp.Key;
                // The amount of one record is price times volume. Its sum over a run is the order
                // amount that the thresholds below compare against.
                var tmp_money = (kp.Value).price * (kp.Value).vol;
                var tmp_vol = (kp.Value).vol;
                var tmp_class = (int)(kp.Value).volclass;
                var tmp_time = (kp.Value).time;
                var tmp_price = (kp.Value).price;

                // The first record opens the first run. Later records either extend that run or
                // close it and open a new one.
                if (cnt == 0)
                {
                    money = tmp_money;
                    vol = tmp_vol;
                    default_price = key;
                    default_class = tmp_class;
                    default_time = tmp_time;
                    big_list.Add(new data_struct(tmp_price, tmp_vol, tmp_class, tmp_time));
                    // With a single entry, the flush branch further down never runs, so the order
                    // is closed here.
                    if (dic_price_volume.Count == 1)
                    {
                        list_per_trade.Add(new per_trade_data_struct(money, tmp_price, vol, default_class, default_time, big_list));
                    }

                    // With a single entry, the slider's right bound is taken from that entry.
                    if (dic_price_volume.Count == 1 && _is_filter_time == false)
                    {
                        DateTime dt = converter.to_datetime((long)tmp_time, -8 * 3600, false);
                        if (_is_filter_time == false)
                        {
                            // A time at 14:59 is moved one minute forward, so 14:59:20 becomes
                            // 15:00:20 and the range covers the closing minute.
                            if (dt.Hour == 14 && dt.Minute == 59)
                            {
                                dt = dt.AddMinutes(1);
                            }
                            slider.right_value = dt;
                            slider.right_value_max = dt;
                        }
                    }
                }
                else
                {
                    // Only an exact key difference of 1 continues the run. Any larger gap closes
                    // it, with the previous record's class and time and the last member's price.
                    if (default_price + 1 == kp.Key)
                    {
                        money += tmp_money;
                        vol += tmp_vol;
                        big_list.Add(new data_struct(tmp_price, tmp_vol, tmp_class, tmp_time));
                    }
                    else
                    {
                        // The closed order takes its price from big_list's last member, which is
                        // the previous record because the current one has not been added yet.
                        list_per_trade.Add(new per_trade_data_struct(money, big_list[big_list.Count - 1].price, vol, default_class, default_time, big_list));
                        money = tmp_money;
                        vol = tmp_vol;
                        big_list = new List<data_struct>();
                        big_list.Add(new data_struct(tmp_price, tmp_vol, tmp_class, tmp_time));
                    }

                    // The previous-record values are updated after the flush, because the flush
                    // above still needs the old class and time.
                    default_price = key;
                    default_class = tmp_class;
                    default_time = tmp_time;

                    // The last record closes the final run, because no later record will trigger
                    // the flush branch.
                    if (cnt == dic_price_volume.Count - 1)
                    {
                        list_per_trade.Add(new per_trade_data_struct(money, tmp_price, vol, default_class, default_time, big_list));

                        // The time of the last record sets the slider's right bound, unless time
                        // filtering is on.
                        DateTime dt = converter.to_datetime((long)tmp_time, -8 * 3600, false);
                        if (_is_filter_time == false)
                        {
                            if (dt.Hour == 14 && dt.Minute == 59)
                            {
                                dt = dt.AddMinutes(1);
                            }
                            slider.right_value = dt;
                            slider.right_value_max = dt;
                        }
                    }
                }

                // cnt is the position of the record in the list. Both the first-record and
                // last-record checks depend on it.
                cnt++;
            }

            // to calculate big order and Zhuli
            try
            {
                //存在强转崩溃的问题
                limit_start = Convert.ToDouble(((TextBox)this.tb1).Text);
                // A start limit outside 0..99999 is reset to 0. If the text can't be parsed, the
                // exception skips the rest of the block, so limit_end is not reread either, and
                // both limits keep their earlier values.
                if (limit_start < 0 || limit_start > 99999)
                {
                    limit_start = 0;
                }
                // An end limit outside 0..99999 falls back to 30. Both limits are in units of
                // 10000, so the defaults 0 and 30 select orders from 0 to 300000.
                limit_end = Convert.ToDouble(((TextBox)this.tb2).Text);
                if (limit_end < 0 || limit_end > 99999)
                {
                    limit_end = 30;
                }
            }
            catch (Exception)
            {
            }

            // Each merged order is first checked against the time filters and then added to the
            // totals. Only orders inside the tb1/tb2 band also become table rows and ladder
            // entries.
            foreach (var cmp in list_per_trade)
            {
                // Uses the same timestamp conversion as the slider bound, so the hour and minute
                // comparisons below agree with it.
                DateTime dt_time = converter.to_datetime((long)cmp.time, -8 * 3600, false);

                // Orders stamped anywhere in the 15:00 minute are dropped.
                if (dt_time.Hour == 15 && dt_time.Minute == 0)
                {
                    continue;
                }

                // Orders before 9:30 are dropped.
                if (dt_time.Hour == 9 && dt_time.Minute < 30)
                {
                    continue;
                }

                // Slider bounds are compared by hour and minute only, and seconds are ignored.
                // With a left bound of 10:15:40, an order at 10:15:05 is still kept.
                if (dt_time.Hour < slider.left_value.Hour || (dt_time.Hour == slider.left_value.Hour && dt_time.Minute < slider.left_value.Minute))
                {
                    continue;
                }

                // An order passes the right bound if its minute is at or before the bound's
                // minute. For a bound of 11:30, an order at 11:30:59 is kept and one at 11:31:00
                // is dropped.
                if (dt_time.Hour > slider.right_value.Hour || (dt_time.Hour == slider.right_value.Hour && dt_time.Minute > slider.right_value.Minute))
                {
                    continue;
                }

                // Every order in the time range goes into exactly one amount bucket: up to 100000,
                // up to 300000, up to 1000000, or above. The upper edges belong to the lower
                // bucket, so exactly 100000 lands here. Class 1 subtracts and any other class
                // adds, so each bucket holds a net value.
                if (cmp.money <= 100000)
                {
                    if (cmp.volclass == 1)
                    {
                        total_0_10 -= cmp.money;
                    }
                    else
                    {
                        total_0_10 += cmp.money;
                    }
                }

                // Second bucket: more than 100000 and at most 300000.
                if (cmp.money > 100000 && cmp.money <= 300000)
                {
                    if (cmp.volclass == 1)
                    {
                        total_10_30 -= cmp.money;
                    }
                    else
                    {
                        total_10_30 += cmp.money;
                    }
                }

                // Third bucket: more than 300000 and at most 1000000.
                if (cmp.money > 300000 && cmp.money <= 1000000)
                {
                    if (cmp.volclass == 1)
                    {
                        total_30_100 -= cmp.money;
                    }
                    else
                    {
                        total_30_100 += cmp.money;
                    }
                }

                // Last bucket: more than 1000000, with no upper edge.
                if (cmp.money > 1000000)
                {
                    if (cmp.volclass == 1)
                    {
                        total_100 -= cmp.money;
                    }
                    else
                    {
                        total_100 += cmp.money;
                    }
                }

                // The band is inclusive at both ends and scaled by 10000. With limits 10 and 30,
                // orders from 100000 to 300000 get a table row and ladder entries.
                if (cmp.money >= limit_start * 10000 && cmp.money <= limit_end * 10000)
                {
                    // Detail attached to the row: the in-band members and the limit-price flags.
                    expand_info el = new expand_info();
                    var k = new List<KeyValuePair<double, int>>();
                    // Sorts the order's member list in place with double_max_to_min_comparer
                    // before it is read. The loop below and the ladder loop both see this order.
                    cmp.list_money.Sort(new double_max_to_min_comparer());
                    foreach (var kp in cmp.list_money)
                    {
                        // A member is listed only if its own amount is in the band, and it is
                        // paired with the order's class, not its own. A merged order can be in the
                        // band while some of its members are not.
                        if (kp.vol * kp.price >= limit_start * 10000 && kp.vol * kp.price <= limit_end * 10000)
                        {
                            k.Add(new KeyValuePair<double, int>(kp.vol * kp.price, (int)cmp.volclass));
                        }

                        // The test uses the order's price, not the member's, so every pass gives
                        // the same result. The upper-limit flag takes precedence over the lower
                        // one. An order with no members gets neither flag.
                        if (_uplimit_price > 0 && (cmp.price == _uplimit_price))
                        {
                            el.is_upper_limit = true;
                        }
                        else if (_lowerlimit_price > 0 && (cmp.price == _lowerlimit_price))
                        {
                            el.is_lower_limit = true;
                        }
                    }

                    el.list_moneys_to_class = k;

                    // Class 1 goes to the sell total and the sell label, and every other class to
                    // the buy side.
                    if (cmp.volclass == 1)
                    {
                        total_Sel += cmp.money;
                        // The amount is shown in units of 10000 with no decimals, padded to 5
                        // characters. The average price is money divided by volume, with 2
                        // decimals. Example: 250000 over 20000 shares shows "   25" and "12.50".
                        this.list_data.Add(new BigTradeTableClass(
                        dt_time.ToString("HH:mm:ss"),
                        "主动卖出",
                        "  " + (cmp.money / 10000.0).ToString("F0").PadLeft(5) + "万元",
                        "  " + (cmp.money / cmp.vol).ToString("F2").PadLeft(6), el
                        ));
                    }
                    else
                    {
                        total_buy += cmp.money;

                        this.list_data.Add(new BigTradeTableClass(
                        dt_time.ToString("HH:mm:ss"),
                        "主动买入",
                        "  " + (cmp.money / 10000.0).ToString("F0").PadLeft(5) + "万元",
                        "  " + (cmp.money / cmp.vol).ToString("F2").PadLeft(6), el
                        ));
                    }
                    // The price ladder takes every member of an in-band order, including members
                    // whose own amount is outside the band. Each one goes into list_every_trade
                    // slots 1..20 by its own price and its own class.
                    foreach (var tmp in cmp.list_money)
                    {
                        var price = tmp.price;
                        var trade_vol = tmp.vol;

                        // The chain picks the first threshold the price strictly exceeds. If
                        // price_1_091..price_1_109 rise in order, with _prev_close_price between
                        // price_1_099 and price_1_101, a price above price_1_109 lands in slot 20.
                        // Slot 0 is never written here.
                        if (price > price_1_109)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[20].sell_vol += trade_vol;
                                list_every_trade[20].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[20].buy_vol += trade_vol;
                                list_every_trade[20].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_108)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[19].sell_vol += trade_vol;
                                list_every_trade[19].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[19].buy_vol += trade_vol;
                                list_every_trade[19].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_107)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[18].sell_vol += trade_vol;
                                list_every_trade[18].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[18].buy_vol += trade_vol;
                                list_every_trade[18].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_106)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[17].sell_vol += trade_vol;
                                list_every_trade[17].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[17].buy_vol += trade_vol;
                                list_every_trade[17].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_105)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[16].sell_vol += trade_vol;
                                list_every_trade[16].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[16].buy_vol += trade_vol;
                                list_every_trade[16].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_104)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[15].sell_vol += trade_vol;
                                list_every_trade[15].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[15].buy_vol += trade_vol;
                                list_every_trade[15].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_103)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[14].sell_vol += trade_vol;
                                list_every_trade[14].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[14].buy_vol += trade_vol;
                                list_every_trade[14].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_102)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[13].sell_vol += trade_vol;
                                list_every_trade[13].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[13].buy_vol += trade_vol;
                                list_every_trade[13].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_101)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[12].sell_vol += trade_vol;
                                list_every_trade[12].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[12].buy_vol += trade_vol;
                                list_every_trade[12].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > _prev_close_price)
                        {
                            // Slot 11 takes prices above the previous close and up to price_1_101.
                            // A price exactly equal to the previous close falls through to the
                            // lower slots.
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[11].sell_vol += trade_vol;
                                list_every_trade[11].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[11].buy_vol += trade_vol;
                                list_every_trade[11].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_099)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[10].sell_vol += trade_vol;
                                list_every_trade[10].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[10].buy_vol += trade_vol;
                                list_every_trade[10].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_098)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[9].sell_vol += trade_vol;
                                list_every_trade[9].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[9].buy_vol += trade_vol;
                                list_every_trade[9].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_097)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[8].sell_vol += trade_vol;
                                list_every_trade[8].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[8].buy_vol += trade_vol;
                                list_every_trade[8].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_096)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[7].sell_vol += trade_vol;
                                list_every_trade[7].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[7].buy_vol += trade_vol;
                                list_every_trade[7].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_095)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[6].sell_vol += trade_vol;
                                list_every_trade[6].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[6].buy_vol += trade_vol;
                                list_every_trade[6].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_094)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[5].sell_vol += trade_vol;
                                list_every_trade[5].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[5].buy_vol += trade_vol;
                                list_every_trade[5].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_093)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[4].sell_vol += trade_vol;
                                list_every_trade[4].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[4].buy_vol += trade_vol;
                                list_every_trade[4].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_092)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[3].sell_vol += trade_vol;
                                list_every_trade[3].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[3].buy_vol += trade_vol;
                                list_every_trade[3].buy_money += trade_vol * price;
                            }
                        }
                        else if (price > price_1_091)
                        {
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[2].sell_vol += trade_vol;
                                list_every_trade[2].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[2].buy_vol += trade_vol;
                                list_every_trade[2].buy_money += trade_vol * price;
                            }
                        }
                        else
                        {
                            // Prices at or below price_1_091 all collect in slot 1.
                            if (tmp.volclass == 1)
                            {
                                list_every_trade[1].sell_vol += trade_vol;
                                list_every_trade[1].sell_money += trade_vol * price;
                            }
                            else
                            {
                                list_every_trade[1].buy_vol += trade_vol;
                                list_every_trade[1].buy_money += trade_vol * price;
                            }
                        }
                    }
                }
            }

            // The buy and sell labels keep fixed rise and fall colours, whatever their value.
            this.tb_buy.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_buy), null);
            this.tb_buy.Foreground = QuickBrushes.DataRise;
            this.tb_sell.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_Sel), null);
            this.tb_sell.Foreground = QuickBrushes.DataFall;

            // The net value is buy minus sell. Only a strictly positive net uses the rise brush,
            // so zero is shown in the fall colour. Both branches format the same number and differ
            // only in colour.
            if (total_buy - total_Sel > 0)
            {
                this.tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_buy - total_Sel), null);
                this.tb_jmr.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_buy - total_Sel), null);
                this.tb_jmr.Foreground = QuickBrushes.DataFall;
            }

            // Each amount bucket uses the same colouring: rise when above zero, fall when zero or
            // negative.
            if (total_0_10 > 0)
            {
                this.tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_0_10), null);
                this.tb_0_10.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_0_10), null);
                this.tb_0_10.Foreground = QuickBrushes.DataFall;
            }
            if (total_10_30 > 0)
            {
                this.tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_10_30), null);
                this.tb_10_30.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_10_30), null);
                this.tb_10_30.Foreground = QuickBrushes.DataFall;
            }
            if (total_30_100 > 0)
            {
                this.tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_30_100), null);
                this.tb_30_100.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_30_100), null);
                this.tb_30_100.Foreground = QuickBrushes.DataFall;
            }
            if (total_100 > 0)
            {
                this.tb_100.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_100), null);
                this.tb_100.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                this.tb_100.Text = FieldTextConverter.Convert(FieldDataType.Currency, new FieldValue(total_100), null);
                this.tb_100.Foreground = QuickBrushes.DataFall;
            }

            // Scrolls to the newest row and the first column only when auto-scroll is on and the
            // grid is visible. Without the item-count check, indexing Items for an empty grid
            // would throw.
            if (_is_to_end_when_push == true && data_grid.IsVisible)
            {
                if (data_grid.Items.Count > 0)
                {
                    this.data_grid.ScrollIntoView(this.data_grid.Items[this.data_grid.Items.Count - 1], this.data_grid.Columns[0]);
                }
            }
        }

        /// <summary>
        /// Creates the search box and wires its key, text and focus handlers and the suggestion
        /// pop-up. Every other search method uses main_textbox, so this must run before them.
        /// </summary>
        void InitIputMainTextBox()
        {
            this.main_textbox = new TextBox()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = 150,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Typed letters are stored in upper case, so queries sent from on_text_change are
            // upper case.
            this.main_textbox.CharacterCasing = CharacterCasing.Upper;
            this.main_textbox.TextWrapping = TextWrapping.Wrap;
            this.main_textbox.PreviewKeyDown += new KeyEventHandler(on_key_down);
            this.main_textbox.TextChanged += new TextChangedEventHandler(on_text_change);
            this.main_textbox.LostFocus += new RoutedEventHandler(on_lose_focus);
            this.main_textbox.GotFocus += new RoutedEventHandler(on_got_focus);

            // The suggestion list opens directly under the search box.
            this.pop_up.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            // With StaysOpen false, a click outside the pop-up closes it.
            this.pop_up.StaysOpen = false;
            this.pop_up.Child = this.option_listbox;
            this.option_listbox.SetResourceReference(Control.ForegroundProperty, "Brush.Text");
            this.pop_up.PlacementTarget = this.main_textbox;

            // On opening, the first item gets a red background. on_key_down clears it when focus
            // moves into the list.
            this.pop_up.Opened += delegate (object sender, EventArgs e)
            {
                if (option_listbox.Items.Count > 0)
                {
                    (option_listbox.Items[0] as ListBoxItem).Background = Brushes.Red;
                }
            };

            this.option_listbox.SetResourceReference(Control.BorderBrushProperty, "Brush.Notify");

            // Selecting index 0 on load lets Enter in the list act on the first item without any
            // arrow key being pressed.
            this.option_listbox.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                if (option_listbox.Items.Count > 0)
                {
                    option_listbox.SelectedIndex = 0;
                }
            };

            // Enter in the list acts on the selected item. With no selection nothing happens.
            this.option_listbox.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.Key == Key.Enter)
                {
                    object select_item = this.option_listbox.SelectedItem;
                    if (select_item == null)
                    {
                        return;
                    }
                    ListBoxItem li = select_item as ListBoxItem;
                    this.on_result_item_click(li.Content as WarnKeyboardElfItem);
                }
            };

            // Second PreviewKeyDown handler, added after on_key_down, so both run for each key.
            this.main_textbox.PreviewKeyDown += delegate (object sender, KeyEventArgs e)
            {
                // Return always picks the first suggestion if the list is showing, whatever item
                // is selected. It is then marked handled so the TextBox never gets it. Any
                // exception while doing this is swallowed.
                if (e.Key == Key.Return)
                {
                    if (option_listbox.IsVisible && option_listbox.Items.Count > 0)
                    {
                        //触发第一项
                        try
                        {
                            ListBoxItem li = option_listbox.Items[0] as ListBoxItem;
                            if (li != null && li.Content is WarnKeyboardElfItem)
                            {
                                this.on_result_item_click((WarnKeyboardElfItem)li.Content);
                                li.Focus();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Marked handled even when no suggestion was taken, so Return never reaches
                    // the text box.
                    e.Handled = true;
                    return;
                }
                // During IME input the real key is in ImeProcessedKey. Letters, digits, number-pad
                // keys and editing keys move focus back to the box.
                if (e.Key == Key.ImeProcessed)
                {
                    Key key = e.ImeProcessedKey;
                    if ((key >= Key.A && key <= Key.Z) || (key >= Key.D0 && key <= Key.D9) || Weldalio.UI.Controls.KeyExtension.IsNumPad(key) || key == Key.Back || key == Key.Return || key == Key.Delete)
                    {
                        this.main_textbox.Focus();
                    }
                }
                else if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Delete)
                {
                    this.main_textbox.Focus();
                }
            };
        }

        /// <summary>
        /// Down arrow from the box moves keyboard focus into the suggestion list. It then raises a
        /// new Down KeyDown on the list, so the selection moves as if Down had been pressed there.
        /// </summary>
        void on_key_down(object sender, KeyEventArgs e)
        {
            // Clearing the first item's background removes the red highlight set when the pop-up
            // opened, so only the list's own selection styling shows.
            if (this.main_textbox.IsFocused && e.Key == Key.Down && this.option_listbox.Items.Count > 0)
            {
                (option_listbox.Items[0] as ListBoxItem).Background = null;
                this.option_listbox.Focus();
                KeyEventArgs arg = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down) { RoutedEvent = KeyDownEvent };
                this.option_listbox.RaiseEvent(arg);
            }
        }

        void on_lose_focus(object obj, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Swaps the two visibility resources so the close element shows and the search element
        /// hides. It then clears the text. on_text_change ignores empty text, so clearing sends no
        /// query.
        /// </summary>
        void on_got_focus(object obj, RoutedEventArgs e)
        {
            this.main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            this.main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            this.main_textbox.Text = "";
        }
        /// <summary>
        /// Puts back the placeholder text and the search element. on_text_change skips this exact
        /// text, so no code-list request is sent for it.
        /// </summary>
        void set_default_input_box()
        {
            this.main_textbox.Text = "输入代码/名称/拼音";
            this.main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Visible;
            this.main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Collapsed;
        }

        /// <summary>
        /// Marking the double-click handled stops it from routing further.
        /// </summary>
        void on_double_click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Only non-blank text that differs from the placeholder starts a query. Each change that
        /// passes this test sends its own request.
        /// </summary>
        void on_text_change(object obj, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(main_textbox.Text) && main_textbox.Text != "输入代码/名称/拼音")
            {
                String tmp = main_textbox.Text;
                query_and_fill_options(tmp);
            }
        }

        void on_text_input()
        {
        }

        void query_and_fill_options(String query_key)
        {

            // Each request cancels its requestor after the reply arrives; a reply for text the box
            // no longer holds is not shown. On failure, the pop-up content is replaced by
            // no_resule_label until a later reply is shown.
            DataService.Current.Provider.SendRequest(new CodeListRequestArgs(query_key, "")).DoneUI((Requestor e, ReplyData data) =>
            {
                // Example: typing "60" and then "600" sends two requests. The reply for "60" is
                // dropped if the box already holds "600".
                if (main_textbox.Text == query_key)
                {
                    // Sets option_listbox back as the pop-up's content, in case an earlier failure
                    // swapped no_resule_label in.
                    this.pop_up.Child = this.option_listbox;
                    this.fill_options_from_code_list_items(data as CodeListReplyData, query_key);
                }
                e.Cancel();
            }).FailUI((Requestor e, FailData data) =>
            {
                this.pop_up.Child = no_resule_label;
                e.Cancel();
            });
        }


        /// <summary>
        /// Raises Click on btn_cal, so its Click handlers run as if the button had been pressed.
        /// </summary>
        void btn_cal_click()
        {
            RoutedEventArgs e = new RoutedEventArgs(Button.ClickEvent);
            btn_cal.RaiseEvent(e);
        }
        /// <summary>
        /// Rebuilds the suggestion list from one code-list reply. An empty reply leaves the list
        /// cleared and the pop-up in whatever open state it had.
        /// </summary>
        void fill_options_from_code_list_items(CodeListReplyData reply, String query_key)
        {
            this.option_listbox.Items.Clear();
            {
                if (reply.data.Count == 0)
                {
                    return;
                }
                int i = 0;
                foreach (var tmp in reply.data)
                {

                    // Each code item is wrapped in a WarnKeyboardElfItem that holds this control.
                    // Enter and Return hand that wrapper to on_result_item_click.
                    WarnKeyboardElfItem item = new WarnKeyboardElfItem(this)
                    {
                        code_item = tmp
                    };

                    ListBoxItem li = new ListBoxItem()
                    {
                        Content = item
                    };

                    this.option_listbox.Items.Add(li);
                    // The first item gets the highlight resource, which marks the entry Return
                    // will pick.
                    if (i == 0)
                    {
                        li.SetBackgroundKey("Brush.HighLight");
                    }
                    i++;

                }
                // The pop-up is opened only when there is at least one item.
                if (!this.pop_up.IsOpen)
                {
                    this.pop_up.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Closes the suggestions and asks for realtime fields of the chosen security. The reply is
        /// handled in InitAddDialogData.
        /// </summary>
        public void on_result_item_click(WarnKeyboardElfItem option_item)
        {
            this.pop_up.IsOpen = false;

            // The Security is built from the chosen item's market and code. The same instance is
            // passed to the request and to InitAddDialogData, where it is used to look up the
            // reply.
            Security sec = new Security((Weldalio.Core.Market)option_item.code_item.market, new Code(option_item.code_item.code));
            var arg = new RealtimeRequestArgs(new List<Security>() { sec }, list_fields);
            DataService.Current.Provider.SendRequest(arg).DoneUI((Requestor e, ReplyData data) =>
            {
                var reply = data as RealtimeReplyData;
                InitAddDialogData(reply, sec);
                e.Cancel();
            });


        }

        void InitAddDialogData(RealtimeReplyData replay, Security sec)
        {
            // A reply with no entry for the requested security leaves the box, the data and the
            // current security unchanged.
            if (replay.data.ContainsKey(sec))
            {
                Dictionary<Field, FieldValue> item = replay.data[sec];
                security_name = item[QuoteField.security_name].ValueAs<string>();
                // The box shows "code name". Setting Text raises TextChanged, so on_text_change
                // also sends a code-list query for this combined text.
                this.main_textbox.Text = sec.Code.ToString() + " " + security_name;
                this.main_textbox.Tag = new WarnTag(sec, security_name);

                _security = sec;
                this.slider.security = sec;
                // The tables and the buy label are cleared before the click is raised, so the
                // button's handlers see the new security with empty lists.
                list_data.Clear();
                list_show_data.Clear();
                this.tb_buy.Text = "";
                this.btn_cal.Focus();
                this.btn_cal_click();
            }
        }

        /// <summary>
        /// Builds the menu button's caption from the three check_menu_instance options. When none
        /// or all three are on, the caption is the single default word. Otherwise the chosen names
        /// are joined with "&amp;" in fixed order, so DaBan and Buy give "打板资金&amp;被动买入".
        /// </summary>
        private void change_menu_title_name()
        {
            var tmp_list = new List<string>();
            if (check_menu_instance.get_instance().Option_DaBan)
            {
                tmp_list.Add("打板资金");
            }
            if (check_menu_instance.get_instance().Option_Sell)
            {
                tmp_list.Add("被动卖出");
            }
            if (check_menu_instance.get_instance().Option_Buy)
            {
                tmp_list.Add("被动买入");
            }

            String show_str = "";
            if (tmp_list.Count == 0 || tmp_list.Count == 3)
            {
                show_str = "备注";
            }
            else
            {
                for (int i = 0; i < tmp_list.Count; i++)
                {
                    if (i > 0)
                    {
                        show_str += "&";
                    }
                    show_str += tmp_list[i];
                }
            }

            // The panel is built once and reused. Since tb_title is added last and DockPanel fills
            // the space with its last child by default, the title takes the room left of tb_btn.
            if (this.panel_beizhu == null)
            {
                panel_beizhu = new DockPanel();
                this.panel_beizhu.Children.Add(this.tb_btn);
                this.panel_beizhu.Children.Add(this.tb_title);
                DockPanel.SetDock(this.tb_title, Dock.Left);
                DockPanel.SetDock(this.tb_btn, Dock.Right);
                this.menu_button.Content = this.panel_beizhu;
            }
            // The tooltip repeats the caption, so a long combination that gets clipped can still
            // be read in full.
            this.tb_title.Text = show_str;
            this.menu_button.ToolTip = show_str;
        }
    }
}
