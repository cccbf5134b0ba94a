/*
 * Finds "big trades" (runs of ticks worth at least `limit` ten-thousands of money), lists them in
 * `list_data` and totals active buying and selling for the price-limit summary panels.
 * `out_put_data` rebuilds everything from `list_all_trade_data`: it resets the totals, derives
 * percentage price bands from `_prev_close_price`, fills a 21-slot per-band buy/sell table, and
 * collects per-minute net money for the chart. `deal_push_data` handles pushed ticks
 * incrementally: it groups consecutive-key ticks into trades and applies the same filters. It then
 * adds onto the totals and band table without resetting them. That table and the bands must
 * therefore already have been built by a prior `out_put_data` call. Both methods filter by trade
 * money, exclude certain clock minutes, and keep only trades inside the slider's time window
 * before writing the results back into text blocks and the grid.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace Module.TransactionDetails
{
    public partial class BigTradeAnlysis : UserControl, IWeakEventListener
    {
        /// <summary>
        /// Full recalculation from `list_all_trade_data`. `isHuaCode` only matters when nothing
        /// qualifies: it then decides whether `tb1`, `main_textbox` and `picker` are re-enabled.
        /// When results exist, that choice depends on `HuaCodeTipLabel` instead.
        /// </summary>
        private void out_put_data(bool isHuaCode = false)
        {
            // Stays true until the first trade passes the money threshold. At that point the
            // previous grid rows and both text blocks are cleared once. A trade can clear this
            // flag and still be dropped by the time filters. If every such trade is dropped, the
            // "no data" branch below is skipped and zero totals are shown.
            bool is_first = true;
            // Running net money for the current minute. TryGetValue resets it to 0 whenever that
            // minute has no entry yet.
            double each_money = 0;
            // The buy and sell totals are reset here and accumulated per qualifying trade.
            // `deal_push_data` later adds onto these values instead of resetting them.
            total_Sel = 0;
            total_buy = 0;
            // Only the upper-limit big-trade sum is reset. The lower-limit sum below is
            // accumulated but not cleared here.
            big_trade_on_upper_limit = 0;
            // Keyed by the trade time truncated to the minute. Each value is that minute's buys
            // minus sells, with sells at the upper-limit price counted as buys. It is handed to
            // the chart at the end.
            Dictionary<DateTime, double> big_trade_series = new Dictionary<DateTime, double>();
            // Band edges at 1% steps from the previous close, up to +9%. For example, a close of
            // 10.00 gives 10.10, 10.20 … 10.90. They are stored in fields so that `deal_push_data`
            // can bucket pushed ticks with the same edges.
            price_1_101 = _prev_close_price * 1.01;
            price_1_102 = _prev_close_price * 1.02;
            price_1_103 = _prev_close_price * 1.03;
            price_1_104 = _prev_close_price * 1.04;
            price_1_105 = _prev_close_price * 1.05;
            price_1_106 = _prev_close_price * 1.06;
            price_1_107 = _prev_close_price * 1.07;
            price_1_108 = _prev_close_price * 1.08;
            price_1_109 = _prev_close_price * 1.09;
            // Lower band edges at 1% steps down to -9%; a close of 10.00 gives 9.90, 9.80 … 9.10.
            price_1_099 = _prev_close_price * 0.99;
            price_1_098 = _prev_close_price * 0.98;
            price_1_097 = _prev_close_price * 0.97;
            price_1_096 = _prev_close_price * 0.96;
            price_1_095 = _prev_close_price * 0.95;
            price_1_094 = _prev_close_price * 0.94;
            price_1_093 = _prev_close_price * 0.93;
            price_1_092 = _prev_close_price * 0.92;
            price_1_091 = _prev_close_price * 0.91;
            // `list_show_data` is cleared unconditionally, while `list_data` is cleared only once
            // a qualifying trade is found, or in the no-data branch.
            list_show_data.Clear();
            // A fresh table of 21 price-band accumulators. The band chain below writes slots 1 to
            // 20, with slot 11 starting just above the previous close.
            list_every_trade = new every_trade_struct[21];
            for (int i = 0; i < 21; i++)
                list_every_trade[i] = new every_trade_struct();
            foreach (per_trade_data_struct item in list_all_trade_data)
            {
                // `limit` is in units of ten thousand, so a limit of 30 requires a trade's total
                // money of at least 300000.
                if (item.money >= limit * 10000)
                {
                    if (is_first)
                    {
                        list_data.Clear();
                        tb_total.Text = "";
                        tb_total_right.Text = "";
                        is_first = false;
                    }
                    // Converts the stored numeric time with a fixed offset of -28800 passed to
                    // `converter.to_datetime`. The filters below use only the hour and minute of
                    // the result.
                    DateTime t = converter.to_datetime((long)item.time, -28800);
                    // Trades stamped in the 15:00 minute and those before 9:30 are skipped
                    // entirely, so they reach neither the totals nor the band table.
                    if (t.Hour == 15 && t.Minute == 0) continue;
                    if (t.Hour == 9 && t.Minute < 30) continue;
                    // The slider window is inclusive at minute resolution and ignores dates and
                    // seconds. With left 10:05 and right 10:30, both 10:05:59 and 10:30:40 pass,
                    // while 10:31:00 fails.
                    if (t.Hour > slider.left_value.Hour || (t.Hour == slider.left_value.Hour && t.Minute >= slider.left_value.Minute))
                    {
                        if (t.Hour < slider.right_value.Hour || (t.Hour == slider.right_value.Hour && t.Minute <= slider.right_value.Minute))
                        {
                            // Seconds are dropped so that all trades in the same minute share one
                            // series key.
                            DateTime rounded_time = new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, 0);
                            // When the minute is new, `each_money` is set to 0, so the update
                            // below starts from zero.
                            big_trade_series.TryGetValue(rounded_time, out each_money);
                            expand_info my_expand_info = new expand_info();
                            List<KeyValuePair<double, int>> list_moneys_to_class = new List<KeyValuePair<double, int>>();
                            // Sorts this trade's ticks in place with `double_max_to_min_comparer`.
                            // The resulting order determines the order of `list_moneys_to_class`
                            // and which tick sets `is_sell` last.
                            item.list_money.Sort(new double_max_to_min_comparer());
                            foreach (data_struct tick in item.list_money)
                            {
                                // A tick is listed individually only when it alone meets the
                                // threshold, so a trade that qualifies as a sum may end up with an
                                // empty list.
                                if (tick.vol * tick.price >= limit * 10000)
                                {
                                    // Pairs each large tick's money with the trade's volclass, not
                                    // the tick's own.
                                    list_moneys_to_class.Add(new KeyValuePair<double, int>(tick.vol * tick.price, (int)item.volclass));
                                    // The limit test uses the trade's price, not the tick's, so
                                    // every large tick of a trade at the upper-limit price adds to
                                    // the estimate. A limit price of 0 disables the check.
                                    if (_uplimit_price > 0 && item.price == _uplimit_price)
                                    {
                                        big_trade_on_upper_limit += tick.vol * tick.price;
                                    }
                                    else if (_lowerlimit_price > 0 && item.price == _lowerlimit_price)
                                    {
                                        big_trade_on_lowwer_limit += tick.vol * tick.price;
                                    }
                                }
                                // These flags depend only on the trade's price, so they are the
                                // same for every tick. The loop merely sets them repeatedly.
                                if (_uplimit_price > 0 && item.price == _uplimit_price)
                                {
                                    my_expand_info.is_upper_limit = true;
                                }
                                else if (_lowerlimit_price > 0 && item.price == _lowerlimit_price)
                                {
                                    my_expand_info.is_lower_limit = true;
                                }
                                // Overwritten on every tick, so after the loop `is_sell` reflects
                                // only the last tick in the sorted order. The trade-level decision
                                // below uses `item.volclass` instead.
                                if (tick.volclass == 1)
                                {
                                    my_expand_info.is_sell = true;
                                }
                                else
                                {
                                    my_expand_info.is_sell = false;
                                }
                            }
                            my_expand_info.list_moneys_to_class = list_moneys_to_class;
                            // A volclass of 1 is treated as active selling, and any other value as
                            // active buying.
                            if (item.volclass == 1)
                            {
                                // A sell executed exactly at the upper-limit price adds to the
                                // minute's net money like a buy. Every other sell subtracts. The
                                // sell total below still counts it either way.
                                if (item.price == _uplimit_price)
                                {
                                    each_money += item.money;
                                }
                                else
                                {
                                    each_money -= item.money;
                                }
                                total_Sel += item.money;
                                list_show_data.Add(item);
                                // The grid row shows the time, the side label, the money in
                                // ten-thousands padded to 5 characters, and the average price
                                // padded to 6. For example, money 3150000 with volume 300000 gives
                                // "  315万元" and "   10.50".
                                list_data.Add(new BigTradeTableClass(t.ToString("  yyyyMMdd HH:mm:ss"), "  主动卖出",
                                    "  " + (item.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (item.money / item.vol).ToString("F2").PadLeft(6), my_expand_info));
                            }
                            else
                            {
                                // Buys always add to both the minute's net money and the buy
                                // total.
                                each_money += item.money;
                                total_buy += item.money;
                                list_show_data.Add(item);
                                list_data.Add(new BigTradeTableClass(t.ToString("  yyyyMMdd HH:mm:ss"), "  主动买入",
                                    "  " + (item.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (item.money / item.vol).ToString("F2").PadLeft(6), my_expand_info));
                            }
                            // Written back after each trade, so several trades in the same minute
                            // accumulate. Two buys of 400000 and a sell of 300000 within 10:01
                            // store 500000.
                            big_trade_series[rounded_time] = each_money;

                            // Every tick of the qualifying trade is bucketed, including ticks
                            // below the threshold. Each tick uses its own volclass, while the
                            // trade row uses the trade's.
                            foreach (data_struct tick in item.list_money)
                            {
                                double price = tick.price;
                                double vol = tick.vol;
                                // The chain tests from the top band downward with strict
                                // greater-than, so a price exactly on an edge falls into the lower
                                // band. With a close of 10.00, 10.25 lands in slot 13, 10.20 in
                                // slot 12, 10.00 in slot 10, and 9.05 in slot 1.
                                if (price > price_1_109)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        // Each band keeps separate volume and money (volume times
                                        // price) for sells and buys.
                                        list_every_trade[20].sell_vol += vol;
                                        list_every_trade[20].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[20].buy_vol += vol;
                                        list_every_trade[20].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_108)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[19].sell_vol += vol;
                                        list_every_trade[19].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[19].buy_vol += vol;
                                        list_every_trade[19].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_107)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[18].sell_vol += vol;
                                        list_every_trade[18].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[18].buy_vol += vol;
                                        list_every_trade[18].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_106)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[17].sell_vol += vol;
                                        list_every_trade[17].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[17].buy_vol += vol;
                                        list_every_trade[17].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_105)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[16].sell_vol += vol;
                                        list_every_trade[16].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[16].buy_vol += vol;
                                        list_every_trade[16].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_104)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[15].sell_vol += vol;
                                        list_every_trade[15].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[15].buy_vol += vol;
                                        list_every_trade[15].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_103)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[14].sell_vol += vol;
                                        list_every_trade[14].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[14].buy_vol += vol;
                                        list_every_trade[14].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_102)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[13].sell_vol += vol;
                                        list_every_trade[13].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[13].buy_vol += vol;
                                        list_every_trade[13].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_101)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[12].sell_vol += vol;
                                        list_every_trade[12].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[12].buy_vol += vol;
                                        list_every_trade[12].buy_money += vol * price;
                                    }
                                }
                                else if (price > _prev_close_price)
                                {
                                    // Slot 11 covers prices above the previous close up to +1%.
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[11].sell_vol += vol;
                                        list_every_trade[11].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[11].buy_vol += vol;
                                        list_every_trade[11].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_099)
                                {
                                    // Slot 10 covers prices from just above -1% up to and
                                    // including the previous close.
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[10].sell_vol += vol;
                                        list_every_trade[10].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[10].buy_vol += vol;
                                        list_every_trade[10].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_098)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[9].sell_vol += vol;
                                        list_every_trade[9].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[9].buy_vol += vol;
                                        list_every_trade[9].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_097)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[8].sell_vol += vol;
                                        list_every_trade[8].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[8].buy_vol += vol;
                                        list_every_trade[8].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_096)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[7].sell_vol += vol;
                                        list_every_trade[7].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[7].buy_vol += vol;
                                        list_every_trade[7].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_095)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[6].sell_vol += vol;
                                        list_every_trade[6].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[6].buy_vol += vol;
                                        list_every_trade[6].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_094)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[5].sell_vol += vol;
                                        list_every_trade[5].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[5].buy_vol += vol;
                                        list_every_trade[5].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_093)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[4].sell_vol += vol;
                                        list_every_trade[4].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[4].buy_vol += vol;
                                        list_every_trade[4].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_092)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[3].sell_vol += vol;
                                        list_every_trade[3].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[3].buy_vol += vol;
                                        list_every_trade[3].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_091)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[2].sell_vol += vol;
                                        list_every_trade[2].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[2].buy_vol += vol;
                                        list_every_trade[2].buy_money += vol * price;
                                    }
                                }
                                else
                                {
                                    // Slot 1 collects every price at or below the -9% edge,
                                    // however low.
                                    if (tick.volclass == 1)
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
                    }
                }
            }


            // No trade met the money threshold, so the grid is emptied, a message is shown in
            // place of totals, and the input controls are re-enabled before returning. The chart
            // series is left untouched.
            if (is_first)
            {
                list_data.Clear();
                // Tells the user that no data matched and to enter a different big-trade amount.
                tb_total.Text = "没有满足条件的数据，请重新输入大单金额！";
                btn_cal.IsEnabled = true;
                btn_clear.IsEnabled = true;
                ((UIElement)slider).IsEnabled = true;
                // In this branch, `tb1`, `main_textbox` and `picker` are re-enabled only when not
                // called with `isHuaCode`.
                if (!isHuaCode)
                {
                    tb1.IsEnabled = true;
                    this.main_textbox.IsEnabled = true;
                    picker.IsEnabled = true;
                }
                return;
            }
            // Inlines are appended without clearing first, which relies on the `Text = ""` reset
            // done when the first qualifying trade was seen.
            tb_total.SetForegroundKey("Brush.Text");
            tb_total.Inlines.Add(new Run("总主动买入: "));
            // The buy total is shown with the rise brush and the sell total with the fall brush.
            // Each ends with a CRLF so the next label starts on a new line.
            tb_total.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_buy)) + "\r\n") { Foreground = QuickBrushes.DataRise });
            tb_total.Inlines.Add(new Run("总主动卖出: "));
            tb_total.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_Sel)) + "\r\n") { Foreground = QuickBrushes.DataFall });
            tb_total.Inlines.Add(new Run("大单净买入: "));
            // The net value is coloured as a rise only when strictly positive. A net of exactly 0
            // uses the fall brush.
            if (total_buy - total_Sel > 0)
                tb_total.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_buy - total_Sel))) { Foreground = QuickBrushes.DataRise });
            else
                tb_total.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_buy - total_Sel))) { Foreground = QuickBrushes.DataFall });

            // The right-hand panel is filled only when `trade_on_upper_limit` is positive;
            // otherwise it stays empty after the earlier clear.
            if (trade_on_upper_limit > 0)
            {
                tb_total_right.Inlines.Add(new Run("涨停总买入: "));
                tb_total_right.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(trade_on_upper_limit)) + "\r\n") { Foreground = QuickBrushes.DataRise });
                // Shows the sum of individually large ticks from trades at the upper-limit price.
                tb_total_right.Inlines.Add(new Run("涨停大单买入(估算): "));
                tb_total_right.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(big_trade_on_upper_limit)) + "\r\n") { Foreground = QuickBrushes.DataRise });
                // The combined figure is the net big-trade buy plus that upper-limit estimate. For
                // example, buys 5000000, sells 2000000 and an estimate of 1000000 give 4000000.
                tb_total_right.Inlines.Add(new Run("大单(净买入+涨停买入): "));
                tb_total_right.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_buy - total_Sel + big_trade_on_upper_limit)) + "\r\n") { Foreground = QuickBrushes.DataRise });
            }

            // Scrolls to the last row only when auto-scroll is on, the grid is visible and it has
            // rows, so `Items[Count - 1]` is never read on an empty grid.
            if (_is_to_end_when_push && data_grid.IsVisible && data_grid.Items.Count > 0)
                data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);
            // Scroll-change handling is switched on only after the rebuild and the scroll above.
            _is_watch_scroll_change = true;
            btn_cal.IsEnabled = true;
            // With results, `tb1` and `main_textbox` are re-enabled only when `HuaCodeTipLabel` is
            // null, while `picker` is always re-enabled.
            if (HuaCodeTipLabel == null)
            {
                tb1.IsEnabled = true;
                this.main_textbox.IsEnabled = true;
            }
            ((UIElement)slider).IsEnabled = true;
            picker.IsEnabled = true;
            btn_clear.IsEnabled = true;
            // `m_chart` must implement `IChartGroupConfigurable`, or the `as` cast yields null.
            // The series is passed as a list of minute/net-money pairs in dictionary order.
            if (m_chart != null)
                (m_chart as IChartGroupConfigurable).big_trade_series_data = big_trade_series.ToList();
        }

        /// <summary>
        /// Processes a batch of pushed ticks keyed by a number. Ticks whose keys are consecutive
        /// integers are merged into one trade, which then goes through the same filters and
        /// bucketing as `out_put_data`. Results are appended to `list_data` and the totals. It
        /// reuses `list_every_trade` and the band edges from the last `out_put_data` call, so that
        /// call must come first.
        /// </summary>
        private void deal_push_data(SortedList<double, data_struct> dic_price_volume)
        {
            // A null batch is ignored. An empty one skips the loop, yet the totals text is still
            // rewritten below.
            if (dic_price_volume == null)
                return;

            // Holds the merged trades built from this batch only.
            List<per_trade_data_struct> list_per_trade = new List<per_trade_data_struct>();
            list_per_trade.Clear();
            int idx = 0;
            double each_money = 0;
            double each_vol = 0;
            // These hold the previous tick's values. A finished group takes its price, side and
            // time from its last tick.
            double prev_key = -1;
            int prev_volclass = -1;
            double prev_time = -1;
            double prev_price = -1;
            List<data_struct> list_money = new List<data_struct>();
            // Iterates in ascending key order. For example, keys 100, 101, 102, 105 become one
            // trade of three ticks plus a trade of one tick.
            foreach (var item in dic_price_volume)
            {
                double key = item.Key;
                double mon = item.Value.price * item.Value.vol;
                double vo = item.Value.vol;
                // The tick's money is price times volume, and the group's money and volume are
                // sums over its ticks.
                int volc = (int)item.Value.volclass;
                double tim = item.Value.time;
                double pric = item.Value.price;
                // The first tick starts the first group. When it is the only tick, it is emitted
                // at once, because the last-element branch below runs only for later indices.
                if (idx == 0)
                {
                    each_money = mon;
                    each_vol = vo;
                    prev_key = key;
                    prev_volclass = volc;
                    prev_time = tim;
                    prev_price = pric;
                    list_money.Add(new data_struct(pric, vo, volc, tim));
                    if (dic_price_volume.Count == 1)
                        list_per_trade.Add(new per_trade_data_struct(each_money, pric, each_vol, prev_volclass, prev_time, list_money));
                    // For a single-tick batch, the slider's right edge and its maximum move to
                    // that tick's time unless `_is_filter_time` is set.
                    if (dic_price_volume.Count == 1 && !_is_filter_time)
                    {
                        DateTime t = converter.to_datetime((long)tim, -28800);
                        if (!_is_filter_time)
                        {
                            // A time in the 14:59 minute is moved forward one minute, so the
                            // window's right edge reaches 15:00.
                            if (t.Hour == 14 && t.Minute == 59)
                                t = t.AddMinutes(1);
                            slider.right_value = t;
                            slider.right_value_max = t;
                        }
                    }

                }
                else
                {
                    // A key exactly one greater than the previous key continues the current trade;
                    // any other gap closes it.
                    if (prev_key + 1 == item.Key)
                    {
                        each_money += mon;
                        each_vol += vo;
                        list_money.Add(new data_struct(pric, vo, volc, tim));
                    }
                    else
                    {
                        // The closed group takes the previous tick's price, side and time, and a
                        // new tick list starts for the next group, so emitted trades never share a
                        // list.
                        list_per_trade.Add(new per_trade_data_struct(each_money, prev_price, each_vol, prev_volclass, prev_time, list_money));
                        each_money = mon;
                        each_vol = vo;
                        list_money = new List<data_struct>();
                        list_money.Add(new data_struct(pric, vo, volc, tim));
                    }
                    // These are updated after the merge decision, so the next comparison sees this
                    // tick.
                    prev_key = key;
                    prev_volclass = volc;
                    prev_time = tim;
                    prev_price = pric;

                    // The final tick closes whatever group is open. The slider's right edge then
                    // follows the batch's last time, with the same 14:59 adjustment.
                    if (idx == dic_price_volume.Count - 1)
                    {
                        list_per_trade.Add(new per_trade_data_struct(each_money, pric, each_vol, prev_volclass, prev_time, list_money));
                        DateTime t = converter.to_datetime((long)tim, -28800);
                        if (!_is_filter_time)
                        {
                            if (t.Hour == 14 && t.Minute == 59)
                                t = t.AddMinutes(1);
                            slider.right_value = t;
                            slider.right_value_max = t;
                        }
                    }
                }

                idx++;
            }


            // Re-reads the threshold from `tb1` on every push. A value outside 0 to 9999 falls
            // back to 30, and text that fails to parse leaves the previous `limit` unchanged.
            try
            {
                limit = Convert.ToDouble(tb1.Text);
                if (limit < 0 || limit > 9999)
                {
                    limit = 30;
                }
            }
            catch (System.Exception)
            {
            }

            // Uses the same threshold, excluded minutes and inclusive slider window as
            // `out_put_data`. However, results are appended without clearing `list_data` or the
            // totals.
            foreach (per_trade_data_struct item in list_per_trade)
            {
                if (item.money >= limit * 10000)
                {
                    DateTime t = converter.to_datetime((long)item.time, -28800);
                    if (t.Hour == 15 && t.Minute == 0) continue;
                    if (t.Hour == 9 && t.Minute < 30) continue;
                    if (t.Hour > slider.left_value.Hour || (t.Hour == slider.left_value.Hour && t.Minute >= slider.left_value.Minute))
                    {
                        if (t.Hour < slider.right_value.Hour || (t.Hour == slider.right_value.Hour && t.Minute <= slider.right_value.Minute))
                        {
                            expand_info my_expand_info = new expand_info();
                            List<KeyValuePair<double, int>> list_moneys_to_class = new List<KeyValuePair<double, int>>();
                            // Only the limit flags and the per-tick money list are filled here.
                            // `is_sell` keeps its default, and neither the upper-limit estimate
                            // nor the chart series is updated.
                            item.list_money.Sort(new double_max_to_min_comparer());
                            foreach (data_struct tick in item.list_money)
                            {
                                if (tick.vol * tick.price >= limit * 10000)
                                {
                                    list_moneys_to_class.Add(new KeyValuePair<double, int>(tick.vol * tick.price, (int)item.volclass));
                                }
                                // As in the full rebuild, the flags depend on the trade's price,
                                // and a limit price of 0 disables them.
                                if (_uplimit_price > 0 && item.price == _uplimit_price)
                                {
                                    my_expand_info.is_upper_limit = true;
                                }
                                else if (_lowerlimit_price > 0 && item.price == _lowerlimit_price)
                                {
                                    my_expand_info.is_lower_limit = true;
                                }
                            }
                            my_expand_info.list_moneys_to_class = list_moneys_to_class;
                            // A volclass of 1 counts as active selling; all other values count as
                            // buying. The amounts go onto totals carried over from earlier calls.
                            if (item.volclass == 1)
                            {
                                total_Sel += item.money;
                                list_data.Add(new BigTradeTableClass(t.ToString("  yyyyMMdd HH:mm:ss"), "  主动卖出",
                                    "  " + (item.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (item.money / item.vol).ToString("F2").PadLeft(6), my_expand_info));
                            }
                            else
                            {
                                total_buy += item.money;
                                list_data.Add(new BigTradeTableClass(t.ToString("  yyyyMMdd HH:mm:ss"), "  主动买入",
                                    "  " + (item.money / 10000).ToString("F0").PadLeft(5) + "万元", "  " + (item.money / item.vol).ToString("F2").PadLeft(6), my_expand_info));
                            }

                            // Uses the band edges computed in the last `out_put_data`, so a change
                            // in `_prev_close_price` is not reflected until that runs again.
                            foreach (data_struct tick in item.list_money)
                            {
                                double price = tick.price;
                                double vol = tick.vol;
                                // Same strict greater-than chain as the full rebuild: a price on
                                // an edge drops to the lower band, and anything at or below -9%
                                // goes to slot 1.
                                if (price > price_1_109)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[20].sell_vol += vol;
                                        list_every_trade[20].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[20].buy_vol += vol;
                                        list_every_trade[20].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_108)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[19].sell_vol += vol;
                                        list_every_trade[19].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[19].buy_vol += vol;
                                        list_every_trade[19].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_107)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[18].sell_vol += vol;
                                        list_every_trade[18].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[18].buy_vol += vol;
                                        list_every_trade[18].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_106)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[17].sell_vol += vol;
                                        list_every_trade[17].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[17].buy_vol += vol;
                                        list_every_trade[17].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_105)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[16].sell_vol += vol;
                                        list_every_trade[16].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[16].buy_vol += vol;
                                        list_every_trade[16].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_104)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[15].sell_vol += vol;
                                        list_every_trade[15].sell_money += vol * price;
                                    }
                                    else
                                    {

                                        list_every_trade[15].buy_vol += vol;
                                        list_every_trade[15].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_103)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[14].sell_vol += vol;
                                        list_every_trade[14].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[14].buy_vol += vol;
                                        list_every_trade[14].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_102)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[13].sell_vol += vol;
                                        list_every_trade[13].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[13].buy_vol += vol;
                                        list_every_trade[13].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_101)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[12].sell_vol += vol;
                                        list_every_trade[12].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[12].buy_vol += vol;
                                        list_every_trade[12].buy_money += vol * price;
                                    }
                                }
                                else if (price > _prev_close_price)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[11].sell_vol += vol;
                                        list_every_trade[11].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[11].buy_vol += vol;
                                        list_every_trade[11].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_099)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[10].sell_vol += vol;
                                        list_every_trade[10].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[10].buy_vol += vol;
                                        list_every_trade[10].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_098)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[9].sell_vol += vol;
                                        list_every_trade[9].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[9].buy_vol += vol;
                                        list_every_trade[9].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_097)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[8].sell_vol += vol;
                                        list_every_trade[8].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[8].buy_vol += vol;
                                        list_every_trade[8].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_096)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[7].sell_vol += vol;
                                        list_every_trade[7].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[7].buy_vol += vol;
                                        list_every_trade[7].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_095)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[6].sell_vol += vol;
                                        list_every_trade[6].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[6].buy_vol += vol;
                                        list_every_trade[6].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_094)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[5].sell_vol += vol;
                                        list_every_trade[5].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[5].buy_vol += vol;
                                        list_every_trade[5].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_093)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[4].sell_vol += vol;
                                        list_every_trade[4].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[4].buy_vol += vol;
                                        list_every_trade[4].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_092)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[3].sell_vol += vol;
                                        list_every_trade[3].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[3].buy_vol += vol;
                                        list_every_trade[3].buy_money += vol * price;
                                    }
                                }
                                else if (price > price_1_091)
                                {
                                    if (tick.volclass == 1)
                                    {
                                        list_every_trade[2].sell_vol += vol;
                                        list_every_trade[2].sell_money += vol * price;
                                    }
                                    else
                                    {
                                        list_every_trade[2].buy_vol += vol;
                                        list_every_trade[2].buy_money += vol * price;
                                    }
                                }
                                else
                                {
                                    if (tick.volclass == 1)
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
                    }
                }
            }

            // Clearing `Text` resets the inlines, so the summary is rebuilt from the accumulated
            // totals rather than appended. `tb_total_right` is not refreshed here.
            tb_total.Text = "";
            tb_total.Inlines.Add(new Run("总主动买入: "));
            tb_total.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_buy)) + "\r\n") { Foreground = QuickBrushes.DataRise });
            tb_total.Inlines.Add(new Run("总主动卖出: "));
            tb_total.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_Sel)) + "\r\n") { Foreground = QuickBrushes.DataFall });
            tb_total.Inlines.Add(new Run("大单净买入: "));
            // As in `out_put_data`, only a strictly positive net uses the rise brush.
            if (total_buy - total_Sel > 0)
                tb_total.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_buy - total_Sel))) { Foreground = QuickBrushes.DataRise });
            else
                tb_total.Inlines.Add(new Run(FieldTextConverter.Convert(FieldDataType.Integer, new FieldValue(total_buy - total_Sel))) { Foreground = QuickBrushes.DataFall });

            // The same guarded auto-scroll as in `out_put_data`, applied after the new rows are
            // added.
            if (_is_to_end_when_push && data_grid.IsVisible && data_grid.Items.Count > 0)
                data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);


        }
    }
}
