/*
 * Rebuilds the big-trade analysis from list_all_trade_data for the time window set on the slider,
 * then refreshes the totals panel, the trade table and the chart. out_put_data walks every trade
 * once. Each trade inside the window adds to four signed size-bucket totals. A trade whose money
 * also falls within limit_start..limit_end (in units of 10000) becomes a table row, adds to the
 * buy or sell total, moves a per-minute running net and spreads its sub-entries over a 21-slot
 * price ladder set relative to the previous close. The totals, price thresholds, list_show_data
 * and list_every_trade are reset at the start, so each call rebuilds them rather than adding to
 * the last result. The method writes WPF controls directly, so it has to run on the UI thread.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Module.TransactionDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

using Weldalio.Core;
namespace Module.TransactionDetails
{
    public partial class NewBigTradeAnlysis3 : UserControl, IWeakEventListener
    {

        /// <summary>
        /// isHuaCode matters only when no trade passes the amount filter: tb1, tb2, main_textbox
        /// and picker are then re-enabled only if it is false. The success path tests
        /// HuaCodeTipLabel instead.
        /// </summary>
        void out_put_data(bool isHuaCode = false)
        {

            #region 输出数据
            // Stays true until the first trade passes the amount filter. That trade triggers the
            // one-time clearing below, and a value still true after the loop sends the method down
            // the no-data path.
            bool is_first = true;
            // Running net for the current minute. TryGetValue reloads it from DIC_codeValues
            // before each filtered trade and sets it to 0 for a minute not seen yet, so no value
            // leaks from one minute into the next.
            double ave = 0;
            total_Sel = 0;
            total_buy = 0;
            // Keyed by trade time cut down to the minute. Each value is the running net of the
            // filtered trades in that minute, and the whole map goes to the chart at the end.
            Dictionary<DateTime, double> DIC_codeValues = new Dictionary<DateTime, double>();
            total_0_10 = 0;
            total_10_30 = 0;
            total_30_100 = 0;
            total_100 = 0;
            // Thresholds 1% to 9% above the previous close mark the upper ladder slots. With a
            // previous close of 10.00 they run 10.10, 10.20 … 10.90.
            price_1_101 = _prev_close_price * 1.01;
            price_1_102 = _prev_close_price * 1.02;
            price_1_103 = _prev_close_price * 1.03;
            price_1_104 = _prev_close_price * 1.04;
            price_1_105 = _prev_close_price * 1.05;
            price_1_106 = _prev_close_price * 1.06;
            price_1_107 = _prev_close_price * 1.07;
            price_1_108 = _prev_close_price * 1.08;
            price_1_109 = _prev_close_price * 1.09;

            // Mirror thresholds 1% to 9% below the previous close. With 10.00 they run 9.90, 9.80
            // … 9.10.
            price_1_099 = _prev_close_price * 0.99;
            price_1_098 = _prev_close_price * 0.98;
            price_1_097 = _prev_close_price * 0.97;
            price_1_096 = _prev_close_price * 0.96;
            price_1_095 = _prev_close_price * 0.95;
            price_1_094 = _prev_close_price * 0.94;
            price_1_093 = _prev_close_price * 0.93;
            price_1_092 = _prev_close_price * 0.92;
            price_1_091 = _prev_close_price * 0.91;
            list_show_data.Clear();
            // A fresh 21-slot array on every call keeps the ladder from carrying totals over from
            // an earlier window or amount range.
            list_every_trade = new every_trade_struct[21];
            for (int x = 0; x < 21; x++)
                list_every_trade[x] = new every_trade_struct();
            int count = 0;
            foreach (per_trade_data_struct val in list_all_trade_data)
            {
                count++;
                // Converted once per trade. The filters below read only its hour and minute, and
                // the table shows it as HH:mm:ss.
                DateTime time = Weldalio.Sdk.Misc.converter.to_datetime((long)val.time, -28800, false);
                // Trades stamped in minute 15:00 or before 9:30 are dropped before any total is
                // touched.
                if (time.Hour == 15 && time.Minute == 0)
                    continue;
                if (time.Hour == 9 && time.Minute < 30)
                    continue;


                // The window test compares hours and minutes only, so seconds are ignored and both
                // ends are inclusive. With left 10:15 and right 11:30, a trade at 11:30:59 is kept
                // and one at 10:14:59 is dropped. The four size buckets below count every trade in
                // the window, whether or not it passes the amount filter.
                if ((time.Hour > slider.left_value.Hour || (time.Hour == slider.left_value.Hour && time.Minute >= slider.left_value.Minute)) && (time.Hour < slider.right_value.Hour || (time.Hour == slider.right_value.Hour && time.Minute <= slider.right_value.Minute)))
                {
                    // Each size bucket includes its upper edge (100000, 300000 and 1000000), so a
                    // trade adds to one bucket only. volclass 1 counts as selling and is
                    // subtracted; every other value is added as buying.
                    if (val.money <= 100000)
                    {
                        //小于10万
                        if (val.volclass == 1)
                            total_0_10 -= val.money;
                        else
                            total_0_10 += val.money;
                    }
                    if (val.money > 100000 && val.money <= 300000)
                    {
                        if (val.volclass == 1)
                            total_10_30 -= val.money;
                        else
                            total_10_30 += val.money;
                    }
                    if (val.money > 300000 && val.money <= 1000000)
                    {
                        if (val.volclass == 1)
                            total_30_100 -= val.money;
                        else
                            total_30_100 += val.money;
                    }
                    // total_100 is the only bucket with no upper bound, so any trade above 1000000
                    // lands here.
                    if (val.money > 1000000)
                    {
                        if (val.volclass == 1)
                            total_100 -= val.money;
                        else
                            total_100 += val.money;
                    }
                    // limit_start and limit_end are scaled by 10000 and both ends are inclusive.
                    // With 50 and 200 the range is 500000..2000000, so a trade of exactly 2000000
                    // passes. Only trades that pass reach the table, the buy and sell totals, the
                    // per-minute net and the price ladder.
                    if ((val.money >= (limit_start * 10000)) && (val.money <= limit_end * 10000))
                    {
                        if (is_first)
                        {
                            // Clearing waits for the first match. If nothing matches, list_data is
                            // cleared after the loop instead, and these text boxes keep their old
                            // text while br_total shows tb_state.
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
                        // Cuts the time down to its minute, so 10:31:47 becomes the key 10:31:00
                        // and all trades in that minute share one net.
                        DateTime oe_start_time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
                        DIC_codeValues.TryGetValue(oe_start_time, out ave);

                        expand_info expand = new expand_info();
                        List<KeyValuePair<double, int>> moneys_to_class = new List<KeyValuePair<double, int>>();
                        // Sorts the trade's own list_money in place with
                        // double_max_to_min_comparer. The new order stays in list_all_trade_data
                        // and sets the order of moneys_to_class and of the ladder loop.
                        val.list_money.Sort(new double_max_to_min_comparer());
                        foreach (data_struct money_data in val.list_money)
                        {
                            // Each sub-entry's value vol*price is tested against the same
                            // inclusive range as the whole trade. Only entries in range go into
                            // moneys_to_class, tagged with the parent trade's volclass rather than
                            // their own.
                            if (((money_data.vol * money_data.price) >= (limit_start * 10000)) && (money_data.vol * money_data.price <= (limit_end * 10000)))
                            {
                                moneys_to_class.Add(new KeyValuePair<double, int>(money_data.vol * money_data.price, (int)val.volclass));
                                // In-range sub-entries of a trade priced exactly at the upper or
                                // lower limit add their value to the matching accumulator. A limit
                                // price of 0 turns its check off, and the test compares doubles
                                // exactly.
                                if (_uplimit_price > 0 && val.price == _uplimit_price)
                                {
                                    big_trade_on_upper_limit += money_data.vol * money_data.price;
                                }
                                    
                                else if (_lowerlimit_price > 0 && val.price == _lowerlimit_price)
                                {
                                    big_trade_on_lowwer_limit += money_data.vol * money_data.price;
                                }
                                    
                            }
                            // These flags depend only on the parent's val.price, so every pass
                            // gives the same result. They stay unset only when list_money is empty
                            // or the price is at neither limit.
                            if (_uplimit_price > 0 && val.price == _uplimit_price)
                                expand.is_upper_limit = true;
                            else if (_lowerlimit_price > 0 && val.price == _lowerlimit_price)
                                expand.is_lower_limit = true;
                            // is_sell is overwritten on every pass, so the last sub-entry after
                            // the sort decides it. An empty list_money leaves it at the value
                            // expand_info starts with.
                            if (money_data.volclass == 1)
                                expand.is_sell = true;
                            else
                                expand.is_sell = false;
                           
                        }
                        // The list is attached even when it is empty, because no sub-entry fell in
                        // range.
                        expand.list_moneys_to_class = moneys_to_class;
                        // A sell priced exactly at _uplimit_price raises the minute's net. Any
                        // other sell lowers it. Both kinds add to total_Sel.
                        if (val.volclass == 1)
                        {
                            if (val.price == _uplimit_price)
                            {
                                ave += val.money;
                            }
                            else
                            {
                                ave -= val.money;
                            }

                            total_Sel += val.money;
                            list_show_data.Add(val);
                            // Columns are time, the sell label, the amount in units of 10000 and
                            // the average price money/vol. For money 1234567 and vol 100000 the
                            // amount reads 123 (F0, padded to 5) and the price 12.35 (F2, padded
                            // to 6). A vol of 0 gives an infinite or NaN price rather than an
                            // exception.
                            list_data.Add(new BigTradeTableClass(time.ToString("HH:mm:ss"), "主动卖出", "  " + (val.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (val.money / val.vol).ToString("F2").PadLeft(6), expand));

                        }
                        else
                        {

                            // Every volclass other than 1 counts as buying here, and the amount is
                            // always added to the net.
                            ave += val.money;
                            total_buy += val.money;
                            list_show_data.Add(val);
                            list_data.Add(new BigTradeTableClass(time.ToString("HH:mm:ss"), "主动买入", "  " + (val.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (val.money / val.vol).ToString("F2").PadLeft(6), expand));
                        }
                        // Storing the net back lets the next filtered trade in the same minute
                        // carry on from this value.
                        DIC_codeValues[oe_start_time] = ave;

                        // The ladder takes every sub-entry, not just the in-range ones, and uses
                        // each entry's own price, vol and volclass. Each slot's lower bound is
                        // exclusive. Slot 20 holds prices above +9%, slot 11 holds (close, +1%],
                        // slot 10 holds (-1%, close], and slot 1 holds the rest. With a close of
                        // 10.00, 10.05 goes to slot 11, 10.00 exactly to slot 10, and 9.05 to slot
                        // 1.
                        foreach (data_struct data_val in val.list_money)
                        {
                            // Sell entries (volclass 1) add to the slot's sell_vol and sell_money.
                            // All others add to buy_vol and buy_money, with money taken as
                            // vol*price.
                            double p = data_val.price;
                            double v = data_val.vol;
                            if (p > price_1_109)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[20].sell_vol += v;
                                    list_every_trade[20].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[20].buy_vol += v;
                                    list_every_trade[20].buy_money += v * p;

                                }
                            }
                            else if (p > price_1_108)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[19].sell_vol += v;
                                    list_every_trade[19].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[19].buy_vol += v;
                                    list_every_trade[19].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_107)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[18].sell_vol += v;
                                    list_every_trade[18].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[18].buy_vol += v;
                                    list_every_trade[18].buy_money += v * p;

                                }
                            }
                            else if (p > price_1_106)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[17].sell_vol += v;
                                    list_every_trade[17].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[17].buy_vol += v;
                                    list_every_trade[17].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_105)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[16].sell_vol += v;
                                    list_every_trade[16].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[16].buy_vol += v;
                                    list_every_trade[16].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_104)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[15].sell_vol += v;
                                    list_every_trade[15].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[15].buy_vol += v;
                                    list_every_trade[15].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_103)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[14].sell_vol += v;
                                    list_every_trade[14].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[14].buy_vol += v;
                                    list_every_trade[14].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_102)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[13].sell_vol += v;
                                    list_every_trade[13].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[13].buy_vol += v;
                                    list_every_trade[13].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_101)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[12].sell_vol += v;
                                    list_every_trade[12].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[12].buy_vol += v;
                                    list_every_trade[12].buy_money += v * p;

                                }

                            }
                            else if (p > _prev_close_price)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[11].sell_vol += v;
                                    list_every_trade[11].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[11].buy_vol += v;
                                    list_every_trade[11].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_099)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[10].sell_vol += v;
                                    list_every_trade[10].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[10].buy_vol += v;
                                    list_every_trade[10].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_098)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[9].sell_vol += v;
                                    list_every_trade[9].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[9].buy_vol += v;
                                    list_every_trade[9].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_097)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[8].sell_vol += v;
                                    list_every_trade[8].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[8].buy_vol += v;
                                    list_every_trade[8].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_096)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[7].sell_vol += v;
                                    list_every_trade[7].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[7].buy_vol += v;
                                    list_every_trade[7].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_095)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[6].sell_vol += v;
                                    list_every_trade[6].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[6].buy_vol += v;
                                    list_every_trade[6].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_094)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[5].sell_vol += v;
                                    list_every_trade[5].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[5].buy_vol += v;
                                    list_every_trade[5].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_093)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[4].sell_vol += v;
                                    list_every_trade[4].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[4].buy_vol += v;
                                    list_every_trade[4].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_092)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[3].sell_vol += v;
                                    list_every_trade[3].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[3].buy_vol += v;
                                    list_every_trade[3].buy_money += v * p;

                                }

                            }
                            else if (p > price_1_091)
                            {
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[2].sell_vol += v;
                                    list_every_trade[2].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[2].buy_vol += v;
                                    list_every_trade[2].buy_money += v * p;

                                }

                            }
                            else
                            {
                                // Catch-all slot for prices at or below 91% of the previous close,
                                // a price of 0 included.
                                if (data_val.volclass == 1)
                                {
                                    list_every_trade[1].sell_vol += v;
                                    list_every_trade[1].sell_money += v * p;
                                }
                                else
                                {
                                    list_every_trade[1].buy_vol += v;
                                    list_every_trade[1].buy_money += v * p;

                                }
                            }


                        }//foreach list_money

                    }
                }
            }

            #endregion
            // Reached when no trade in the window passed the amount filter. The status message
            // replaces the totals panel and the controls are re-enabled. The return comes before
            // the chart update, so m_chart keeps its previous series.
            if (is_first)
            {
                list_data.Clear();
                tb_state.Text = "没有满足条件的数据，请重新输入大单金额！";
                br_total.Child = tb_state;
                btn_cal.IsEnabled = true;
                btn_clear.IsEnabled = true;
                slider.IsEnabled = true;
                // picker is re-enabled here only when isHuaCode is false, while the success path
                // always enables it.
                if (!isHuaCode)
                {
                    tb1.IsEnabled = true;
                    tb2.IsEnabled = true;
                    main_textbox.IsEnabled = true;
                    picker.IsEnabled = true;
                }
                return;
            }
            // Swaps the status text back out for the totals panel, which then gets fresh values
            // below.
            br_total.Child = total_anlysis;
            // Each total is formatted by FieldTextConverter as a Double. Buying always takes the
            // rise brush and selling the fall brush.
            tb_buy.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_buy), null);
            tb_buy.Foreground = QuickBrushes.DataRise;
            tb_sell.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_Sel), null);
            tb_sell.Foreground = QuickBrushes.DataFall;
            // Net buying is total_buy minus total_Sel over the filtered trades only. Zero counts
            // as a fall and takes the fall brush.
            if (total_buy - total_Sel <= 0)
            {
                tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_buy - total_Sel), null);
                tb_jmr.Foreground = QuickBrushes.DataFall;
            }
            else
            {
                tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_buy - total_Sel), null);
                tb_jmr.Foreground = QuickBrushes.DataRise;
            }
            // Bucket totals are signed (buys minus sells). A total of exactly 0 takes the fall
            // brush, the same as a negative one.
            if (total_0_10 > 0)
            {
                tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_0_10), null);
                tb_0_10.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_0_10), null);
                tb_0_10.Foreground = QuickBrushes.DataFall;
            }
            if (total_10_30 > 0)
            {
                tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_10_30), null);
                tb_10_30.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_10_30), null);
                tb_10_30.Foreground = QuickBrushes.DataFall;
            }
            if (total_30_100 > 0)
            {
                tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_30_100), null);
                tb_30_100.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_30_100), null);
                tb_30_100.Foreground = QuickBrushes.DataFall;
            }
            if (total_100 > 0)
            {
                tb_100.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_100), null);
                tb_100.Foreground = QuickBrushes.DataRise;
            }
            else
            {
                tb_100.Text = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(total_100), null);
                tb_100.Foreground = QuickBrushes.DataFall;
            }
            // Auto-scroll to the last row happens only when _is_to_end_when_push is set and the
            // grid is visible. The item-count check guards Items[Count - 1] against an empty grid.
            if (_is_to_end_when_push)
            {
                if (data_grid.IsVisible)
                {
                    if (data_grid.Items.Count > 0)
                        data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);
                }
            }

            // Set to true on the success path only, after the scroll above. The no-data path
            // leaves it as it was.
            _is_watch_scroll_change = true;
            btn_cal.IsEnabled = true;

            // Here the input boxes come back only when HuaCodeTipLabel is null, while the
            // early-exit path tests isHuaCode instead.
            if (HuaCodeTipLabel == null)
            {
                tb1.IsEnabled = true;
                tb2.IsEnabled = true;
                main_textbox.IsEnabled = true;
            }
            slider.IsEnabled = true;
            picker.IsEnabled = true;
            btn_clear.IsEnabled = true;

            // Hands the per-minute net pairs to the chart in the dictionary's enumeration order.
            // Nothing here sorts them by time.
            if (m_chart != null)
            {
                (m_chart as IChartGroupConfigurable).big_trade_series_data = DIC_codeValues.ToList();
            }
        }
    }
}
