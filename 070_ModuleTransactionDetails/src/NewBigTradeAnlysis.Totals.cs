/*
 * Rebuilds the big-trade analysis panel from the trade list list_all_trade_data. out_put_data
 * resets its running totals, derives nine price levels above and nine below _prev_close_price,
 * then walks every trade. It drops trades outside regular session minutes or the slider's time
 * window and adds each remaining one to a signed amount-size bucket. Trades whose amount lies in
 * the limit_start..limit_end range, in units of 10000, become table rows, a per-minute net series
 * and a 21-slot price ladder. Finally it writes formatted totals to the text boxes, re-enables the
 * input controls and hands the per-minute series to m_chart when one is set.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


using Weldalio.Core;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis : UserControl, IWeakEventListener
    {
        #region out_put_data()
        /// <summary>
        /// Does the whole recalculation in one pass and is meant to be rerun whenever the amount
        /// range or the slider window changes, since every accumulator it fills is reset or rebuilt
        /// at the top. isHuaCode only matters on the path where no trade qualifies: there it
        /// decides whether tb1, tb2, main_textbox and picker are re-enabled. On the normal path
        /// that choice is made from HuaCodeTipLabel instead, and picker is always re-enabled.
        /// </summary>
        private void out_put_data(bool isHuaCode = false)
        {
            // Stays true until the first trade passes both the time filter and the amount range.
            // The first such trade clears the table and text boxes. If it is still true after the
            // loop, nothing qualified and the method takes the early-return path.
            bool is_first = true;
            // Running per-minute net amount, reloaded from dict_big_trade for each qualifying
            // trade. TryGetValue sets it to 0 when that minute has no entry yet.
            double big_trade_count = 0;

            // Sell and buy sums below cover only trades inside the limit range, unlike the four
            // size buckets, which take every trade in the time window.
            total_Sel = 0;
            total_buy = 0;

            //大单记数
            Dictionary<DateTime, double> dict_big_trade = new Dictionary<DateTime, double>();

            // Signed totals per trade size, in raw money: up to 100000, above 100000 to 300000,
            // above 300000 to 1000000, and above 1000000. Trades with volclass 1 are subtracted
            // and all others added, so a positive value means more buying than selling in that
            // size band.
            total_0_10 = 0;
            total_10_30 = 0;
            total_30_100 = 0;
            total_100 = 0;

            // Price ladder boundaries, recomputed on every call from the previous close. With
            // _prev_close_price 10.00, price_1_105 is 10.50 and price_1_095 is 9.50.
            price_1_101 = _prev_close_price * 1.01;
            price_1_102 = _prev_close_price * 1.02;
            price_1_103 = _prev_close_price * 1.03;
            price_1_104 = _prev_close_price * 1.04;
            price_1_105 = _prev_close_price * 1.05;
            price_1_106 = _prev_close_price * 1.06;
            price_1_107 = _prev_close_price * 1.07;
            price_1_108 = _prev_close_price * 1.08;
            price_1_109 = _prev_close_price * 1.09;

            price_1_099 = _prev_close_price * 0.99;
            price_1_098 = _prev_close_price * 0.98;
            price_1_097 = _prev_close_price * 0.97;
            price_1_096 = _prev_close_price * 0.96;
            price_1_095 = _prev_close_price * 0.95;
            price_1_094 = _prev_close_price * 0.94;
            price_1_093 = _prev_close_price * 0.93;
            price_1_092 = _prev_close_price * 0.92;
            price_1_091 = _prev_close_price * 0.91;
            // list_show_data collects the qualifying trades themselves, in the order they pass the
            // filters, alongside the display rows added to list_data.
            list_show_data.Clear();

            // Replaced by a new array on every call, so ladder totals from an earlier run do not
            // carry over. Slots 1 to 20 are filled below, and slot 0 is allocated but never
            // written by this method.
            list_every_trade = new every_trade_struct[21];

            for (int ii = 0; ii < 21; ii++)
            {
                // Each slot is constructed explicitly, so the += updates in the ladder below never
                // hit an empty element.
                list_every_trade[ii] = new every_trade_struct();
            }

            //循环对逐笔数据进行分析
            int cnt = 0;
            for (int idx = 0; idx < list_all_trade_data.Count; idx++)
            {
                cnt++;
                per_trade_data_struct each = list_all_trade_data[idx];

                // Converts the stored trade time to a DateTime through converter. Everything after
                // this works on dt's hour and minute fields only.
                DateTime dt = converter.to_datetime((long)each.time, -28800, false);

                // Trades stamped anywhere in the 15:00 minute are skipped.
                if ((dt.Hour == 15 && dt.Minute == 0))
                {
                    continue;
                }
                // Trades before 9:30 are skipped.
                if ((dt.Hour == 9) && (dt.Minute < 30))
                {
                    continue;
                }
                // These four checks keep only trades whose hour and minute fall inside the
                // slider's left and right values, inclusive at minute resolution. With a window of
                // 10:15 to 11:30, a trade at 10:14:59 is dropped because its minute 14 is below
                // 15. A trade at 11:30:45 is kept because only minutes are compared. A trade at
                // 11:31 is dropped.
                if (dt.Hour < slider.left_value.Hour)
                {
                    continue;
                }
                if ((dt.Hour == slider.left_value.Hour) && (dt.Minute < slider.left_value.Minute))
                {
                    continue;
                }
                if (dt.Hour > slider.right_value.Hour)
                {
                    continue;
                }
                if ((dt.Hour == slider.right_value.Hour) && (dt.Minute > slider.right_value.Minute))
                {
                    continue;
                }


                // The size buckets are updated before the amount-range filter, so trades outside
                // the limit range still count here. Example: a buy of 250000 adds 250000 to
                // total_10_30, and a volclass 1 trade of 50000 subtracts 50000 from total_0_10.
                if (each.money <= 100000)
                {
                    if (each.volclass == 1)
                    {
                        total_0_10 = total_0_10 - each.money;
                    }
                    else
                    {
                        total_0_10 = total_0_10 + each.money;
                    }
                }
                if ((each.money > 100000) && (each.money <= 300000))
                {
                    if (each.volclass == 1)
                    {
                        total_10_30 = total_10_30 - each.money;
                    }
                    else
                    {
                        total_10_30 = total_10_30 + each.money;
                    }
                }
                if ((each.money > 300000) && (each.money <= 1000000))
                {
                    if (each.volclass == 1)
                    {
                        total_30_100 = total_30_100 - each.money;
                    }
                    else
                    {
                        total_30_100 = total_30_100 + each.money;
                    }
                }
                if (each.money > 1000000)
                {
                    if (each.volclass == 1)
                    {
                        total_100 = total_100 - each.money;
                    }
                    else
                    {
                        total_100 = total_100 + each.money;
                    }
                }
                // limit_start and limit_end are in units of 10000 and both ends are inclusive.
                // With limit_start 50 and limit_end 500, only trades of 500000 through 5000000 go
                // on.
                if (!((each.money >= limit_start * 10000) && (each.money <= limit_end * 10000)))
                {
                    continue;
                }
                if ((each.money >= limit_start * 10000) && (each.money <= limit_end * 10000))
                {
                    // The clearing happens only when at least one trade qualifies. If none does,
                    // the text boxes keep whatever an earlier run wrote, and only list_data is
                    // cleared in the early-return branch.
                    if (is_first)
                    {
                        list_data.Clear();
                        tb_buy.Text = "";
                        tb_sell.Text = "";
                        tb_jmr.Text = "";
                        tb_0_10.Text = "";
                        tb_10_30.Text = "";
                        tb_30_100.Text = "";
                        tb_100.Text = "";
                        is_first = false;
                    }

                    // Truncates the time to the start of its minute, giving the key for the
                    // per-minute series. All trades between 10:05:00 and 10:05:59 share one entry.
                    DateTime small_dt = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
                    dict_big_trade.TryGetValue(small_dt, out big_trade_count);

                    expand_info expand = new expand_info();
                    List<KeyValuePair<double, int>> list = new List<KeyValuePair<double, int>>();
                    // List.Sort reorders the trade's list_money in place with
                    // double_max_to_min_comparer. That ordering is what list, the per-row detail,
                    // ends up in.
                    each.list_money.Sort(new double_max_to_min_comparer());
                    foreach (var single in each.list_money)
                    {
                        // Only sub-entries whose own amount, vol times price, lies in the limit
                        // range go into the row's detail list. Each is tagged with the parent
                        // trade's volclass rather than the sub-entry's.
                        if (single.vol * single.price >= limit_start * 10000 && single.vol * single.price <= limit_end * 10000)
                        {
                            list.Add(new KeyValuePair<double, int>(single.vol * single.price, (int)each.volclass));
                            // The limit-price accumulators grow only from in-range sub-entries,
                            // and only when the parent trade's price equals a known positive limit
                            // price. The upper limit is checked first, so it wins if both limits
                            // are equal.
                            if (_uplimit_price > 0 && each.price == _uplimit_price)
                            {
                                big_trade_on_upper_limit += single.vol * single.price;
                            }
                            else if (_lowerlimit_price > 0 && each.price == _lowerlimit_price)
                            {
                                big_trade_on_lowwer_limit += single.vol * single.price;
                            }
                        }

                        // The limit flags follow the parent trade's price, not the sub-entry's, so
                        // every iteration sets the same flag. They are set even when no sub-entry
                        // falls in the range.
                        if (_uplimit_price > 0 && each.price == _uplimit_price)
                        {
                            expand.is_upper_limit = true;
                        }
                        else if (_lowerlimit_price > 0 && each.price == _lowerlimit_price)
                        {
                            expand.is_lower_limit = true;
                        }
                        // is_sell is overwritten on every iteration, so after the loop it reflects
                        // the sub-entry that came last in the sorted order.
                        if (single.volclass == 1)
                        {
                            expand.is_sell = true;
                        }
                        else
                        {
                            expand.is_sell = false;
                        }
                    }
                    expand.list_moneys_to_class = list;
                    // volclass 1 marks a sell and any other value a buy, as in the size buckets
                    // above.
                    if (each.volclass == 1)
                    {
                        // In the per-minute net series, a sell at exactly the upper limit price is
                        // added like a buy, while any other sell is subtracted. For example, a
                        // 10:05 buy of 600000 followed by a non-limit sell of 400000 leaves 200000
                        // for that minute.
                        if (each.price == _uplimit_price)
                        {
                            big_trade_count += each.money;
                        }
                        else
                        {
                            big_trade_count -= each.money;
                        }

                        total_Sel += each.money;
                        list_show_data.Add(each);
                        // The amount column is money divided by 10000 with no decimals, padded to
                        // five characters. The price column is money over vol with two decimals,
                        // padded to six. With money 1234567 and vol 100000 the cells read "
                        // 123万元" and "   12.35". A vol of 0 yields a non-numeric double rather
                        // than an exception.
                        list_data.Add(new BigTradeTableClass(dt.ToString("HH:mm:ss"), "主动卖出", "  " + (each.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (each.money / each.vol).ToString("F2").PadLeft(6), expand));
                    }
                    else
                    {
                        big_trade_count += each.money;
                        total_buy += each.money;
                        list_show_data.Add(each);
                        list_data.Add(new BigTradeTableClass(dt.ToString("HH:mm:ss"), "主动买入", "  " + (each.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (each.money / each.vol).ToString("F2").PadLeft(6), expand));
                    }
                    // Stores the running value back under the minute key, so later qualifying
                    // trades in the same minute keep accumulating on it.
                    dict_big_trade[small_dt] = big_trade_count;
                    // Every sub-entry of a qualifying trade is placed on the price ladder,
                    // whatever its own amount. Each uses its own volclass and adds vol and vol
                    // times price to the sell or buy side of one slot. The checks run from highest
                    // to lowest with strict greater-than, and each match continues to the next
                    // sub-entry. A price exactly on a boundary therefore falls into the slot
                    // below.
                    foreach (data_struct each_money in each.list_money)
                    {
                        double price = each_money.price;
                        double vol = each_money.vol;
                        // Slot 20 takes prices above 109 percent of the previous close. Slots 19
                        // down to 12 take the bands between 108 and 101 percent. With a previous
                        // close of 10.00, a price of 10.15 is above 10.10 but not above 10.20, so
                        // it lands in slot 12.
                        if (price > price_1_109)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[20].sell_vol += vol;
                                list_every_trade[20].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[20].buy_vol += vol;
                                list_every_trade[20].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_108)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[19].sell_vol += vol;
                                list_every_trade[19].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[19].buy_vol += vol;
                                list_every_trade[19].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_107)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[18].sell_vol += vol;
                                list_every_trade[18].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[18].buy_vol += vol;
                                list_every_trade[18].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_106)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[17].sell_vol += vol;
                                list_every_trade[17].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[17].buy_vol += vol;
                                list_every_trade[17].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_105)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[16].sell_vol += vol;
                                list_every_trade[16].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[16].buy_vol += vol;
                                list_every_trade[16].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_104)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[15].sell_vol += vol;
                                list_every_trade[15].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[15].buy_vol += vol;
                                list_every_trade[15].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_103)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[14].sell_vol += vol;
                                list_every_trade[14].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[14].buy_vol += vol;
                                list_every_trade[14].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_102)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[13].sell_vol += vol;
                                list_every_trade[13].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[13].buy_vol += vol;
                                list_every_trade[13].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_101)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[12].sell_vol += vol;
                                list_every_trade[12].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[12].buy_vol += vol;
                                list_every_trade[12].buy_money += vol * price;
                            }

                            continue;
                        }
                        // Slot 11 takes prices above the previous close up to 101 percent of it,
                        // and slot 10 takes prices above 99 percent up to the previous close
                        // itself. With a previous close of 10.00, a price of 9.95 goes to slot 10.
                        if (price > _prev_close_price)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[11].sell_vol += vol;
                                list_every_trade[11].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[11].buy_vol += vol;
                                list_every_trade[11].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_099)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[10].sell_vol += vol;
                                list_every_trade[10].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[10].buy_vol += vol;
                                list_every_trade[10].buy_money += vol * price;
                            }

                            continue;
                        }
                        // Slots 9 down to 2 continue the one-percent bands below the close, ending
                        // with prices above 91 percent and up to 92 percent.
                        if (price > price_1_098)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[9].sell_vol += vol;
                                list_every_trade[9].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[9].buy_vol += vol;
                                list_every_trade[9].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_097)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[8].sell_vol += vol;
                                list_every_trade[8].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[8].buy_vol += vol;
                                list_every_trade[8].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_096)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[7].sell_vol += vol;
                                list_every_trade[7].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[7].buy_vol += vol;
                                list_every_trade[7].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_095)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[6].sell_vol += vol;
                                list_every_trade[6].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[6].buy_vol += vol;
                                list_every_trade[6].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_094)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[5].sell_vol += vol;
                                list_every_trade[5].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[5].buy_vol += vol;
                                list_every_trade[5].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_093)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[4].sell_vol += vol;
                                list_every_trade[4].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[4].buy_vol += vol;
                                list_every_trade[4].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_092)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[3].sell_vol += vol;
                                list_every_trade[3].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[3].buy_vol += vol;
                                list_every_trade[3].buy_money += vol * price;
                            }

                            continue;
                        }
                        if (price > price_1_091)
                        {
                            if (each_money.volclass == 1)
                            {
                                list_every_trade[2].sell_vol += vol;
                                list_every_trade[2].sell_money += vol * price;
                            }
                            else
                            {
                                list_every_trade[2].buy_vol += vol;
                                list_every_trade[2].buy_money += vol * price;
                            }

                            continue;
                        }
                        // Whatever reaches this point is at or below 91 percent of the previous
                        // close and goes to slot 1. With a previous close of 10.00, a price of
                        // 8.50 lands here.
                        if (each_money.volclass == 1)
                        {
                            list_every_trade[1].sell_vol += vol;
                            list_every_trade[1].sell_money += vol * price;
                        }
                        else
                        {
                            list_every_trade[1].buy_vol += vol;
                            list_every_trade[1].buy_money += vol * price;
                        }

                    }

                }

            }

            // Nothing matched the time window and amount range. The panel shows the tb_state
            // message in place of the totals and restores the controls, then returns before
            // writing totals, scrolling or touching the chart. The message asks the user to enter
            // a different big-trade amount.
            if (is_first)
            {
                list_data.Clear();
                tb_state.Text = "没有满足条件的数据，请重新输入大单金额！";
                br_total.Child = tb_state;
                btn_cal.IsEnabled = true;
                btn_clear.IsEnabled = true;
                slider.IsEnabled = true;
                // On this path isHuaCode decides whether the text inputs and picker are
                // re-enabled. Below, HuaCodeTipLabel decides it instead.
                if (!isHuaCode)
                {
                    tb1.IsEnabled = true;
                    tb2.IsEnabled = true;
                    main_textbox.IsEnabled = true;
                    picker.IsEnabled = true;
                }
                return;
            }

            // Swaps total_anlysis back in, since an earlier empty run may have left tb_state as
            // the border's child.
            br_total.Child = total_anlysis;
            // Buy totals always use the rise brush and sell totals the fall brush, whatever their
            // size.
            tb_buy.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_buy), null);
            tb_buy.Foreground = Weldalio.Sdk.QuickBrushes.DataRise;
            tb_sell.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_Sel), null);
            tb_sell.Foreground = Weldalio.Sdk.QuickBrushes.DataFall;

            // Net buying is total_buy minus total_Sel over in-range trades only. A positive result
            // uses the rise brush, and zero or negative uses the fall brush. Both branches format
            // the same value.
            if ((total_buy - total_Sel) > 0)
            {
                tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_buy - total_Sel), null);
                tb_jmr.Foreground = Weldalio.Sdk.QuickBrushes.DataRise;
            }
            else
            {
                tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_buy - total_Sel), null);
                tb_jmr.Foreground = Weldalio.Sdk.QuickBrushes.DataFall;
            }
            // Each size bucket is colored by its sign in the same way: above zero rise, zero or
            // below fall. The bucket values come from every trade in the time window, not only
            // those in the amount range.
            if (total_0_10 > 0)
            {
                tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_0_10), null);
                tb_0_10.Foreground = Weldalio.Sdk.QuickBrushes.DataRise;
            }
            else
            {
                tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_0_10), null);
                tb_0_10.Foreground = Weldalio.Sdk.QuickBrushes.DataFall;
            }
            if (total_10_30 > 0)
            {
                tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_10_30), null);
                tb_10_30.Foreground = Weldalio.Sdk.QuickBrushes.DataRise;
            }
            else
            {
                tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_10_30), null);
                tb_10_30.Foreground = Weldalio.Sdk.QuickBrushes.DataFall;
            }
            if (total_30_100 > 0)
            {
                tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_30_100), null);
                tb_30_100.Foreground = Weldalio.Sdk.QuickBrushes.DataRise;
            }
            else
            {
                tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_30_100), null);
                tb_30_100.Foreground = Weldalio.Sdk.QuickBrushes.DataFall;
            }
            if (total_100 > 0)
            {
                tb_100.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_100), null);
                tb_100.Foreground = Weldalio.Sdk.QuickBrushes.DataRise;
            }
            else
            {
                tb_100.Text = FieldTextConverter.Convert(FieldDataType.Money, new FieldValue(total_100), null);
                tb_100.Foreground = Weldalio.Sdk.QuickBrushes.DataFall;
            }
            // When auto-follow is on, scrolls the last row into view. The Items.Count check keeps
            // the index from becoming -1 on an empty grid, and the IsVisible check skips the
            // scroll while the grid is not shown.
            if (_is_to_end_when_push)
            {
                if (data_grid.IsVisible && data_grid.Items.Count > 0)
                {
                    data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);
                }

            }
            _is_watch_scroll_change = true; // 结束更新及自动滚动后，才能开启滚动条监控
            btn_cal.IsEnabled = true;
            // The text inputs come back only when HuaCodeTipLabel is null. picker, slider and the
            // buttons are re-enabled regardless.
            if(HuaCodeTipLabel == null)
            {
                tb1.IsEnabled = true;
                tb2.IsEnabled = true;
                main_textbox.IsEnabled = true;
            }
            slider.IsEnabled = true;
            picker.IsEnabled = true;
            btn_clear.IsEnabled = true;
            // Gives the chart the per-minute net amounts as a list of minute and value pairs. Each
            // key is a time truncated to the minute, built from the qualifying trades of this run.
            if(m_chart != null)
            {
                (m_chart as Weldalio.Sdk.IChartGroupConfigurable).big_trade_series_data = dict_big_trade.ToList();
            }
        }
        #endregion

    }
}
