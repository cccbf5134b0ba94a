/*
 * Turns a sorted batch of tick trades into merged orders and tallies their money into four size
 * bands and twenty price buckets. It lists the orders that pass an amount filter, and it runs a
 * security search box whose choice restarts the calculation. deal_push_data walks the SortedList
 * in key order and joins entries whose keys rise by exactly 1 into one order. It then checks each
 * order against the slider's time window and the tb1/tb2 limits, adds to list_data,
 * list_every_trade and the total_* fields, and writes those totals to the text blocks.
 * InitIputMainTextBox wires the text box, pop_up and option_listbox: typing fills the list from
 * DataCenter, and picking an entry stores the security and raises btn_cal's Click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using static Weldalio.Core.DataCenterExtension;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Misc;
using Weldalio.Common;
using Weldalio.UI.Controls;
using Weldalio.Core.Extension;
using System.Windows.Documents;

namespace Weldalio.Widgets
{
    // 大单分析
    public partial class NewBigTradeAnlysis : UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Merges the pushed ticks into orders and adds them to the running totals, rows and
        /// buckets. A null list returns at once and leaves every total and text block as it was.
        /// The total_* fields are only added to or subtracted from here and are never reset, so
        /// repeated calls accumulate.
        /// </summary>
        private void deal_push_data(SortedList<double, data_struct> dic_price_volume)
        {
            if (dic_price_volume == null)
            {
                return;
            }
            List<per_trade_data_struct> dic_price_volume_money = new List<per_trade_data_struct>();
            dic_price_volume_money.Clear();
            // Kss is the position of the current entry in the iteration. It marks the first entry
            // (start of the first run) and the last entry (final flush).
            int Kss = 0;
            double temp_money = 0;
            double temp_vol = 0;
            // The -1 starting values are never compared, because the first entry goes through the
            // Kss == 0 branch, which overwrites all of them.
            double temp_last_price = -1;
            int temp_type = -1;
            double temp_date = -1;
            List<data_struct> list_money = new List<data_struct>();
            foreach (var item in dic_price_volume)
            {
                double price = item.Key;
                // Each tick's money is its own price times its volume. The run total is the sum of
                // these, not the order's last price times its total volume.
                double money = item.Value.price * item.Value.vol;
                double vol = item.Value.vol;
                int type = (int)item.Value.volclass;
                double date = item.Value.time;
                double real_price = item.Value.price;
                // The first entry opens the first run. Its tick is the first element of
                // list_money.
                if (Kss == 0)
                {
                    temp_money = money;
                    temp_vol = vol;
                    temp_last_price = price;
                    temp_type = type;
                    temp_date = date;

                    // 当天最新一笔数据
                    list_money.Add(new data_struct(real_price, vol, type, date));

                    // With exactly one entry the else branch below never runs, so this is the only
                    // place the slider's right bound gets set for such a batch.
                    if (dic_price_volume.Count == 1 && !_is_filter_time)
                    {
                        DateTime time1 = converter.to_datetime((long)date, -3600 * 8, false);

                        if (!_is_filter_time )
                        {
                            // A time stamped 14:59 moves the slider's right end to 15:00. This
                            // matches the minute-level check further down, so the window's edge
                            // reaches 15:00.
                            if (time1.Hour == 14 && time1.Minute == 59)
                            {
                                time1 = time1.AddMinutes(1);
                            }
                            // Both the current right value and its maximum move to the newest
                            // entry's time. The selectable window therefore ends at the latest
                            // data.
                            slider.right_value = time1;
                            slider.right_value_max = time1;
                        }
                    }
                }
                else
                {
                    // Two entries belong to the same order only when the current key is exactly
                    // one more than the previous key. Example: keys 5, 6, 7, 10 give the runs {5,
                    // 6, 7} and {10}; any gap starts a new order.
                    if (temp_last_price + 1 == price)
                    {
                        temp_money += money;
                        temp_vol += vol;

                        // list_money keeps every tick of the open run, so each order carries its
                        // own tick detail into the later filters and bucket totals.
                        list_money.Add(new data_struct(real_price, vol, type, date));
                    }
                    else
                    {
                        // The flushed order takes the price of the last item of the run being
                        // closed, not real_price of the current item, which belongs to the next run.
                        dic_price_volume_money.Add(new per_trade_data_struct(temp_money, list_money[list_money.Count - 1].price, temp_vol, temp_type, temp_date, list_money));
                        // The new run starts from the current tick's money and volume. Its type
                        // and date are set just below, after the flush, so the order flushed above
                        // took temp_type and temp_date from the last tick of the closed run.
                        temp_money = money;
                        temp_vol = vol;
                        list_money = new List<data_struct>();
                        list_money.Add(new data_struct(real_price, vol, type, date));
                    }

                    // These are updated after any flush on purpose. At that point they describe
                    // the last tick of whichever run is now open.
                    temp_last_price = price;
                    temp_type = type;
                    temp_date = date;

                    // On the last entry the open run is flushed. Its price is the current tick's
                    // real price, which is the last tick of that run. With keys 5, 6, 7, 10,
                    // reaching 10 flushes {5, 6, 7} in the else branch above and then flushes {10}
                    // here.
                    if (Kss == dic_price_volume.Count - 1)
                    {
                        // This closes the final run; without it the last order of the batch would
                        // never be counted.
                        dic_price_volume_money.Add(new per_trade_data_struct(temp_money, real_price, temp_vol, temp_type, temp_date, list_money));
                        DateTime time2 = converter.to_datetime((long)date, -3600 * 8, false);

                        if (!_is_filter_time)
                        {
                            if (time2.Hour == 14 && time2.Minute == 59)
                            {
                                time2 = time2.AddMinutes(1);
                            }
                            slider.right_value = time2;
                            slider.right_value_max = time2;
                        }
                           
                    }
                }
                // Kss rises once per entry, so the check Kss == Count - 1 matches only the final
                // entry.
                Kss++;
            }

            // tb1 and tb2 hold limits in units of 10,000 (they are multiplied by 10,000 below). A
            // value outside 0 to 99,999 falls back to 0 for the start and 30 for the end.
            try
            {
                limit_start = Convert.ToDouble(tb1.Text);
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
            {
                // After a parse failure the error is reported and the method carries on.
                // limit_start and limit_end keep whatever values they held before this call.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "NewBigTradeAnlysis", Business = "deal_push_data" }, e);
            }

            // Each merged order is checked in turn. Its time is that of its last tick, because
            // temp_date was last set from that tick.
            foreach (per_trade_data_struct dic_item in dic_price_volume_money)
            {
                DateTime time = converter.to_datetime((long)dic_item.time, -3600 * 8, false);
                // Orders stamped exactly in the 15:00 minute, and any order before 9:30, are
                // skipped entirely. They reach neither the band totals nor the table.
                if (time.Hour == 15 && time.Minute == 0)
                {
                    continue;
                }
                if (time.Hour == 9 && time.Minute < 30)
                {
                    continue;
                }

                //检查时间
                if (time.Hour > slider.left_value.Hour || (time.Hour == slider.left_value.Hour && time.Minute >= slider.left_value.Minute))
                {
                    // Together with the line above, this keeps orders whose hour and minute lie
                    // within the slider's left and right values, with both ends included. Seconds
                    // are ignored, so with a right value of 10:30, an order at 10:30:45 still
                    // counts.
                    if (time.Hour < slider.right_value.Hour || (time.Hour == slider.right_value.Hour && time.Minute <= slider.right_value.Minute))
                    {
                        // Each band includes its upper bound (100,000, 300,000 and 1,000,000), so
                        // an order is counted in exactly one band. volclass 1
                        // subtracts (sell) and every other value adds (buy).
                        if (dic_item.money <= 100000)
                        {
                            if (dic_item.volclass == 1)
                            {
                                total_0_10 -= dic_item.money;
                            }
                            else
                            {
                                total_0_10 += dic_item.money;
                            }
                        }
                        if (dic_item.money > 100000 && dic_item.money <= 300000)
                        {
                            if (dic_item.volclass == 1)
                            {
                                total_10_30 -= dic_item.money;
                            }
                            else
                            {
                                total_10_30 += dic_item.money;
                            }
                        }
                        if (dic_item.money > 300000 && dic_item.money <= 1000000)
                        {
                            if (dic_item.volclass == 1)
                            {
                                total_30_100 -= dic_item.money;
                            }
                            else
                            {
                                total_30_100 += dic_item.money;
                            }
                        }
                        if (dic_item.money > 1000000)
                        {
                            if (dic_item.volclass == 1)
                            {
                                total_100 -= dic_item.money;
                            }
                            else
                            {
                                total_100 += dic_item.money;
                            }
                        }

                        //检查单笔总额合法性
                        if (dic_item.money >= limit_start * 10000 && dic_item.money <= limit_end * 10000)
                        {
                            // Only orders whose money lies within limit_start×10,000 and
                            // limit_end×10,000 inclusive reach here. With tb1 = 50 and tb2 = 200
                            // that is 500,000 to 2,000,000; the band totals above are already
                            // updated for every order in the time window, filtered or not.
                            expand_info info = new expand_info();
                            List<KeyValuePair<double, int>> list_moneys = new List<KeyValuePair<double, int>>();
                            // Sorts the order's ticks in place with double_max_to_min_comparer.
                            // The bucket loop further down then walks the same reordered list,
                            // which does not change its sums.
                            dic_item.list_money.Sort(new double_max_to_min_comparer());
                            foreach (var item in dic_item.list_money)
                            {
                                //检查成交明细笔里过滤限额
                                if (item.vol * item.price >= limit_start * 10000 && item.vol * item.price <= limit_end * 10000)
                                {
                                    // A tick is listed only if its own amount also falls inside
                                    // the limit range. It is tagged with the order's volclass, not
                                    // the tick's own.
                                    list_moneys.Add(new KeyValuePair<double, int>(item.vol * item.price, (int)dic_item.volclass));
                                }
                                // These flags compare the order's price, not the tick's, so the
                                // result is the same on every pass. The upper limit takes
                                // precedence, and a limit price of 0 or less disables its check.
                                if (_uplimit_price > 0 && dic_item.price == _uplimit_price)
                                {
                                    info.is_upper_limit = true;
                                }
                                else if (_lowerlimit_price > 0 && dic_item.price == _lowerlimit_price)
                                {
                                    info.is_lower_limit = true;
                                }
                            }

                            // The filtered tick amounts travel with the row inside info.
                            info.list_moneys_to_class = list_moneys;
                            //filter ok
                            if (dic_item.volclass == 1)
                            {
                                // total_Sel and total_buy include only orders that passed the
                                // amount filter. The band totals include every order in the time
                                // window.
                                total_Sel += dic_item.money;
                                // Row text: time, direction, amount in 万元 rounded to a whole
                                // number and padded to 5, and average price (money / vol) to 2
                                // decimals padded to 6. Example: money 1,234,567 and vol 100,000
                                // give "  123万元" and " 12.35".
                                list_data.Add(new BigTradeTableClass(time.ToString("HH:mm:ss"),
                                    @"主动卖出",
                                    "  " + (dic_item.money/ 10000).ToString("F0").PadLeft(5) + "万元",// 对齐显示
                                    "  " + (dic_item.money / dic_item.vol).ToString("F2").PadLeft(6),
                                    info));// 对齐显示
                            }
                            else
                            {
                                total_buy += dic_item.money;
                                list_data.Add(new BigTradeTableClass(time.ToString("HH:mm:ss"),
                                    @"主动买入",
                                    "  " + (dic_item.money/ 10000).ToString("F0").PadLeft(5) + "万元",
                                    "  " + (dic_item.money / dic_item.vol).ToString("F2").PadLeft(6),info));
                            }

                            // Each tick of an accepted order goes into one of list_every_trade[1]
                            // to [20]. Its price is checked against thresholds from price_1_109
                            // downward, and the first one it exceeds wins. The tick's own volclass
                            // decides sell or buy here, and list_every_trade[0] is not written.
                            foreach (var dic_item_item in dic_item.list_money)
                            {
                                double price = dic_item_item.price;
                                double vol = dic_item_item.vol;
                                // The comparisons are strict. A price exactly equal to a threshold
                                // falls into the next lower bucket.
                                if (price > price_1_109)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[20].sell_vol += vol;
                                        list_every_trade[20].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[20].buy_vol += vol;
                                        list_every_trade[20].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_108)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[19].sell_vol += vol;
                                        list_every_trade[19].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[19].buy_vol += vol;
                                        list_every_trade[19].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_107)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[18].sell_vol += vol;
                                        list_every_trade[18].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[18].buy_vol += vol;
                                        list_every_trade[18].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_106)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[17].sell_vol += vol;
                                        list_every_trade[17].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[17].buy_vol += vol;
                                        list_every_trade[17].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_105)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[16].sell_vol += vol;
                                        list_every_trade[16].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[16].buy_vol += vol;
                                        list_every_trade[16].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_104)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[15].sell_vol += vol;
                                        list_every_trade[15].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[15].buy_vol += vol;
                                        list_every_trade[15].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_103)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[14].sell_vol += vol;
                                        list_every_trade[14].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[14].buy_vol += vol;
                                        list_every_trade[14].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_102)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[13].sell_vol += vol;
                                        list_every_trade[13].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[13].buy_vol += vol;
                                        list_every_trade[13].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_101)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[12].sell_vol += vol;
                                        list_every_trade[12].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[12].buy_vol += vol;
                                        list_every_trade[12].buy_money += (vol * price);
                                    }
                                }
                                else if (price > _prev_close_price)
                                {
                                    // Bucket 11 takes prices above _prev_close_price and not above
                                    // price_1_101. A price equal to _prev_close_price drops to the
                                    // price_1_099 test below.
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[11].sell_vol += vol;
                                        list_every_trade[11].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[11].buy_vol += vol;
                                        list_every_trade[11].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_099)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[10].sell_vol += vol;
                                        list_every_trade[10].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[10].buy_vol += vol;
                                        list_every_trade[10].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_098)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[9].sell_vol += vol;
                                        list_every_trade[9].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[9].buy_vol += vol;
                                        list_every_trade[9].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_097)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[8].sell_vol += vol;
                                        list_every_trade[8].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[8].buy_vol += vol;
                                        list_every_trade[8].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_096)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[7].sell_vol += vol;
                                        list_every_trade[7].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[7].buy_vol += vol;
                                        list_every_trade[7].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_095)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[6].sell_vol += vol;
                                        list_every_trade[6].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[6].buy_vol += vol;
                                        list_every_trade[6].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_094)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[5].sell_vol += vol;
                                        list_every_trade[5].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[5].buy_vol += vol;
                                        list_every_trade[5].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_093)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[4].sell_vol += vol;
                                        list_every_trade[4].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[4].buy_vol += vol;
                                        list_every_trade[4].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_092)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[3].sell_vol += vol;
                                        list_every_trade[3].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[3].buy_vol += vol;
                                        list_every_trade[3].buy_money += (vol * price);
                                    }
                                }
                                else if (price > price_1_091)
                                {
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[2].sell_vol += vol;
                                        list_every_trade[2].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[2].buy_vol += vol;
                                        list_every_trade[2].buy_money += (vol * price);
                                    }
                                }
                                else
                                {
                                    // Bucket 1 takes every price not above price_1_091, so it also
                                    // collects anything the thresholds above do not cover.
                                    if (dic_item_item.volclass == 1)
                                    {
                                        list_every_trade[1].sell_vol += vol;
                                        list_every_trade[1].sell_money += (vol * price);
                                    }
                                    else
                                    {
                                        list_every_trade[1].buy_vol += vol;
                                        list_every_trade[1].buy_money += (vol * price);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            // Shows the filtered buy and sell sums, which are cumulative fields and not only this
            // batch.
            tb_buy.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_buy);
            tb_buy.SetForegroundKey(BrushKeys.DataRise);
            tb_sell.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_Sel);
            tb_sell.SetForegroundKey(BrushKeys.DataFall);

            // Net inflow is buy minus sell. A result of exactly zero takes the else branch and
            // gets the fall colour.
            if (total_buy - total_Sel > 0)
            {
                tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_buy - total_Sel);
                tb_jmr.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                tb_jmr.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_buy - total_Sel);
                tb_jmr.SetForegroundKey(BrushKeys.DataFall);
            }

            // Each band total is net buy money minus sell money. A positive total gets the rise
            // colour; zero or negative gets the fall colour.
            if (total_0_10 > 0)
            {
                tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_0_10);
                tb_0_10.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                tb_0_10.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_0_10);
                tb_0_10.SetForegroundKey(BrushKeys.DataFall);
            }

            if (total_10_30 > 0)
            {
                tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_10_30);
                tb_10_30.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                tb_10_30.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_10_30);
                tb_10_30.SetForegroundKey(BrushKeys.DataFall);
            }

            if (total_30_100 > 0)
            {
                tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_30_100);
                tb_30_100.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                tb_30_100.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_30_100);
                tb_30_100.SetForegroundKey(BrushKeys.DataFall);
            }

            if (total_100 > 0)
            {
                tb_100.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_100);
                tb_100.SetForegroundKey(BrushKeys.DataRise);
            }
            else
            {
                tb_100.Text = FieldTextConverter.Convert(FieldDataType.NUMBER, total_100);
                tb_100.SetForegroundKey(BrushKeys.DataFall);
            }

            // Scrolls to the newest row only when the option is on, the grid is visible and it has
            // at least one item. Index Count - 1 therefore always exists.
            if (_is_to_end_when_push && data_grid.IsVisible && data_grid.Items.Count > 0)
            {
                data_grid.ScrollIntoView(data_grid.Items[data_grid.Items.Count - 1], data_grid.Columns[0]);
            }
        }

        /// <summary>
        /// Builds the search box and its drop-down list and wires their events. Typing searches,
        /// Down moves into the list, and Enter (or Enter on a selected entry) picks a security.
        /// </summary>
        private void InitIputMainTextBox()
        {
            main_textbox = new TextBox()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = 150,
                VerticalAlignment =VerticalAlignment.Center ,
            };
            // Typed letters are converted to upper case as they are entered.
            main_textbox.CharacterCasing = CharacterCasing.Upper;
            main_textbox.TextWrapping = TextWrapping.Wrap;

            
            // This is one of two PreviewKeyDown handlers on the box; the lambda further down is
            // the other, and both run for each key.
            main_textbox.PreviewKeyDown += on_key_down;
            main_textbox.TextChanged += on_text_change;
            main_textbox.LostFocus += on_lose_focus;
            main_textbox.GotFocus += on_got_focus;

            // The list opens below the box. StaysOpen = false lets a click elsewhere close it.
            pop_up.Placement = PlacementMode.Bottom;
            pop_up.StaysOpen = false;
            pop_up.Child = option_listbox;
            option_listbox.SetForegroundKey(BrushKeys.C2);

            pop_up.PlacementTarget = main_textbox;

            // Whenever the popup opens, the first entry gets a local red Background. The cast
            // relies on every item being a ListBoxItem, which fill_options_from_code_list_items
            // guarantees.
            pop_up.Opened += (sender, e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    (option_listbox.Items[0] as ListBoxItem).Background = Brushes.Red;
                }
            };
            option_listbox.SetBorderBrushKey(BrushKeys.L3);
            // Selects the first entry once the list is loaded, so Enter on the list has a
            // selection to act on.
            option_listbox.Loaded+= (sender, e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    option_listbox.SelectedIndex = 0;
                }
            };
            // Enter on the list picks the currently selected entry. With no selection it does
            // nothing.
            option_listbox.KeyDown+= (sender, e) =>
            {
                if (e.Key ==System.Windows.Input.Key.Enter)
                {
                    var item = option_listbox.SelectedItem;
                    if (item == null)
                    {
                        return;
                    }
                    var elf_item = item as System.Windows.Controls.ListBoxItem;
                    on_result_item_click(elf_item.Content as WarnKeyboardElfItem);
                }
            };
            // Enter in the box always picks the first entry, not the selected one, and only when
            // the list is visible and non-empty. Enter is marked handled in every case.
            main_textbox.PreviewKeyDown+= (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    if (option_listbox.IsVisible && option_listbox.Items.Count > 0)
                    {
                        try
                        {
                            var elf_item = option_listbox.Items[0] as System.Windows.Controls.ListBoxItem;
                            if (elf_item != null && elf_item.Content is WarnKeyboardElfItem)
                            {
                                on_result_item_click(elf_item.Content as WarnKeyboardElfItem);
                                elf_item.Focus();
                            }
                        }
                        catch (Exception err)
                        {
                            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "NewBigTradeAnlysis", Business = "PreviewKeyDown" }, err);
                        }
                    }
                    e.Handled = true;
                }
                else
                {
                    // While an IME is composing, the real key arrives in ImeProcessedKey. Letters,
                    // digits, number-pad keys, Backspace, Enter and Delete then give the box
                    // focus.
                    if (e.Key == Key.ImeProcessed)
                    {
                        if ((e.ImeProcessedKey >= Key.A && e.ImeProcessedKey <= Key.Z)
                            || (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9)
                            || e.ImeProcessedKey == Key.Back
                            || e.ImeProcessedKey == Key.Enter
                            || KeyExtension.IsNumPad(e.ImeProcessedKey)
                            || e.ImeProcessedKey == Key.Delete
                            )
                        {
                            main_textbox.Focus();
                        }
                    }
                    else
                    {
                        if ((e.Key >= Key.A && e.Key <= Key.Z)
                            || (e.Key >= Key.D0 && e.Key <= Key.D9)
                            || e.Key == Key.Back
                            || e.Key == Key.Enter
                            || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                            || e.Key == Key.Delete
                            )
                        {
                            main_textbox.Focus();
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Down in the focused box hands keyboard control to the list. It clears the red mark on
        /// the first entry, focuses the list and sends it a fresh Down key so the list's own
        /// navigation moves the selection.
        /// </summary>
        private void on_key_down(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (main_textbox.IsFocused && e.Key == Key.Down)
            {
                if (option_listbox.Items.Count > 0)
                {
                    (option_listbox.Items[0] as ListBoxItem).Background = null;
                    option_listbox.Focus();
                    // A new KeyDown event is built with timestamp 0 because the original event
                    // belongs to the text box and is not re-raised on the list.
                    var raise_element_args = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, e.Key) { RoutedEvent = Keyboard.KeyDownEvent };
                    option_listbox.RaiseEvent(raise_element_args);
                }
            }
        }
        private void on_lose_focus(Object obj, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Focusing the box empties it. The resulting TextChanged finds blank text and sends no
        /// query.
        /// </summary>
        private void on_got_focus(Object obj, RoutedEventArgs e)
        {
            main_textbox.Text = "";
        }
        /// <summary>
        /// Marks the mouse event handled so it stops routing to parent elements.
        /// </summary>
        private void on_double_click(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        private void on_text_change(Object obj, TextChangedEventArgs e)
        {
            // Blank text and the placeholder text "输入代码/名称/拼音" start no search.
            if (!string.IsNullOrWhiteSpace(main_textbox.Text) && main_textbox.Text != "输入代码/名称/拼音")
            {
                string key_to_query = main_textbox.Text;
                query_and_fill_options(key_to_query);
            }
        }

        private void on_text_input()
        {
        }

        /// <summary>
        /// async void: each keystroke starts its own request; a reply whose query no longer
        /// matches the text box is dropped, so a slower earlier reply cannot overwrite a newer one.
        /// </summary>
        private async void query_and_fill_options(string query_key)
        {
            // The request sends the simplified form of the key. The staleness check below compares
            // the box's text with the raw key.
            CodeListReplyData reply = new CodeListReplyData(await DataCenter.RequestQuerySecuritiesV2(query_key.GetSimplifiedStr(),"",null));
            if (main_textbox.Text != query_key)
            {
                return;
            }
            fill_options_from_code_list_items(reply, query_key);
        }
        /// <summary>
        /// Raises btn_cal's Click routed event, so handlers attached to Click run as if the button
        /// had been pressed. It does not go through the button's own OnClick.
        /// </summary>
        private void btn_cal_click()
        {
            RoutedEventArgs raise_cal_btn_args = new RoutedEventArgs(Button.ClickEvent);
            btn_cal.RaiseEvent(raise_cal_btn_args);
        }
        /// <summary>
        /// Rebuilds the drop-down from a search reply. The list is cleared first, so an empty reply
        /// leaves it empty and the popup in whatever open state it had.
        /// </summary>
        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            option_listbox.Items.Clear();

            if (reply.data.Count == 0)
            {
                return;
            }
            int i = 0;
            foreach (CodeListItem item in reply.data)
            {
                WarnKeyboardElfItem info = new WarnKeyboardElfItem(this) { code_item = item };
                var list_item = new ListBoxItem { Content = info };
                option_listbox.Items.Add(list_item);
                // The first entry gets the T2 background. If the popup opens now, its Opened
                // handler replaces this with red.
                if (i == 0)
                {
                    list_item.SetBackgroundKey(BrushKeys.T2);
                }
                i++;
            }

            // The popup only opens here and is not reopened when already open, so Opened and its
            // red mark fire only on the first fill.
            if (!pop_up.IsOpen)
            {
                pop_up.IsOpen = true;
            }
        }

        /// <summary>
        /// Closes the list and builds a Security from the entry's market and code. It fetches
        /// realtime data for list_fields and passes the reply on; as async void, its exceptions are
        /// not returned to the caller.
        /// </summary>
        public async void on_result_item_click(WarnKeyboardElfItem option_item)
        {
            pop_up.IsOpen = false;

            Security sec = new Security(option_item.code_item.market_str, option_item.code_item.code);
            RealtimeReplyDataWithCache replay = new RealtimeReplyDataWithCache(await DataCenter.RequestRealTimeV2WithCache(new List<Security> { sec }, list_fields, ""));
            InitAddDialogData(replay, sec);
        }
        /// <summary>
        /// Acts only when the reply contains the chosen security. Otherwise nothing changes and the
        /// box keeps the typed text.
        /// </summary>
        private void InitAddDialogData(RealtimeReplyDataWithCache replay, Security sec)
        {
            if (replay.Data.ContainsKey(sec))
            {
                var data = replay.Data[sec];
                security_name = data[QuoteFields.security_name].ValueAsString();
                // Setting Text raises TextChanged, so on_text_change sends a query for this "code
                // name" text as well.
                main_textbox.Text = sec.Code.ToString() + " " + security_name;
                // The Tag keeps the security and its name beside the displayed text.
                main_textbox.Tag = new Weldalio.Sdk.StockWarn.WarnTag(sec, security_name);
                _security = sec;
                slider.security = sec;
                // Clears the table sources and the buy figure before btn_cal's Click handlers
                // recalculate for the new security.
                list_data.Clear();
                list_show_data.Clear();
                tb_buy.Text = "";
                btn_cal.Focus();
                btn_cal_click();
            }
        }
    }

}
