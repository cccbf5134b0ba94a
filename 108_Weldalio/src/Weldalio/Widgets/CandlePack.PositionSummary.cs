/*
 * Builds the rows of a candle chart's hover summary for the bar under the cursor, as a list of
 * label/value pairs ready for display. It looks the bar up in the cached series by date and
 * chooses a reference price: a previous close, a previous settlement, or an issue price, depending
 * on period, market and position in the series. From that reference it derives change and
 * amplitude, maps the cursor height to an axis value, and then picks one row layout by market
 * type. The first matching market branch wins, so the order of the `if`/`else if` tests decides
 * which layout a security receives.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows.Media.Effects;

namespace Weldalio.Widgets
{
    public sealed partial class CandlePack : CandleBasePack
    {
        /// <summary>
        /// Returns the labelled rows for the bar whose cached key equals `cur_mouse_x_date_time`
        /// exactly. `mouse_y` is a canvas Y coordinate; any value at or below -1 means "no cursor
        /// height", and the 数值 row then follows the bar's close instead. When the date is not a
        /// cached key, the result is an empty list.
        /// </summary>
        public List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, double mouse_y)
        {
            // Everything below assumes the date is a key of the cache, so each later lookup of
            // `data_unit` fields only has to handle missing fields, not a missing bar.
            if (group_main_series_cache_dic != null && group_main_series_cache_dic.ContainsKey(cur_mouse_x_date_time) && group_main_series_cache_dic != null && group_main_series_cache_dic.ContainsKey(cur_mouse_x_date_time))
            {

                DateTime cur_key = cur_mouse_x_date_time;
                // `data_unit` maps each quote field to its value for this one bar; every field
                // read below falls back to NaN or 0 when its key is absent.
                Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue> data_unit = group_main_series_cache_dic[cur_key];

                //昨日收盘价
                double open_close = Double.NaN;
                // Daily bars that are not the first in `listDateTime` take the reference price
                // from the bar's own prev_close field, so no neighbouring bar is needed.
                if (candle_period == Weldalio.Core.Periods.day && listDateTime.Count > 0 && listDateTime[0] != cur_mouse_x_date_time)
                    open_close = data_unit.ContainsKey(QuoteFields.prev_close) ? data_unit[QuoteFields.prev_close].ValueAsDouble() : Double.NaN;
                else if (listDateTime[0] == cur_mouse_x_date_time)//鼠标所在的是第一个坐标系
                {
                    // For the first bar there is no earlier bar to read, so the reference comes
                    // from the chart's `candle_event` issue price when that event exists.
                    var issue_event = parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;
                    if (issue_event != null)
                    {
                        open_close = issue_event.double_issue_price;
                    }
                    else
                    {
                        // With no issue event the first bar has no reference, and the change and
                        // amplitude derived from it become NaN.
                        open_close = Double.NaN;
                    }
                }
                else
                {
                    // Non-daily bars other than the first take the previous entry's close in
                    // `listDateTime`, found by binary search on the sorted date list. For example,
                    // a weekly bar at index 5 reads the close of the bar at index 4.
                    var index = listDateTime.BinarySearch(cur_mouse_x_date_time);
                    var pre_unit = group_main_series_cache_dic[listDateTime[index - 1]];
                    open_close = pre_unit.ContainsKey(QuoteFields.close) ? pre_unit[QuoteFields.close].ValueAsDouble() : Double.NaN;
                }

                //开盘 最高 最低 收盘 等数据
                double transaction_volume;
                double transaction_amount;
                double rise_precent, amplitude;
                double open, high, low, close;
                bool isFirstDay;
                // `isFirstDay` is only ever set inside the futures/spot/option block below, so
                // other markets never have their change forced to zero.
                isFirstDay = false;

                // Futures, spot and option securities can override the reference price chosen
                // above, and this block also finds the bar's position in the cache.
                if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
                {
                    //从配置选择算法
                    if (Security.Market.IsFutureOrSpot() && candle_cap.show_rise_type == "pre_settle")
                    {
                        // When configured with "pre_settle", a futures or spot bar uses its
                        // previous settlement price as the reference, but only if that field is
                        // present and not NaN. Otherwise the earlier reference stays.
                        var pre_settlement = data_unit.ContainsKey(QuoteFields.pre_settlement) ? data_unit[QuoteFields.pre_settlement].ValueAsDouble() : Double.NaN;
                        if (!double.IsNaN(pre_settlement))
                            open_close = pre_settlement;
                    }

                    // `distance` counts the entries enumerated before the current key, giving the
                    // bar's position in the cache's enumeration order. The loop stops on a match,
                    // so a key found first yields 0.
                    int distance = 0;
                    foreach (var item in group_main_series_cache_dic)
                    {
                        DateTime item_key = item.Key;
                        if (item_key.Equals(cur_mouse_x_date_time))
                            break;
                        distance++;
                    }

                    // For week, month, season and year bars the previous entry's close replaces
                    // any reference chosen so far, including a pre_settle one, because this step
                    // runs after it.
                    if (candle_period.Equals(Periods.month) || candle_period.Equals(Periods.year) || candle_period.Equals(Periods.week) || candle_period.Equals(Periods.season))
                    {
                        if (distance - 1 >= 0)
                        {
                            // `ElementAt(distance - 1)` walks the key sequence again to reach the
                            // entry enumerated just before the current one.
                            DateTime pre_key = group_main_series_cache_dic.Keys.ElementAt(distance - 1);
                            open_close = group_main_series_cache_dic[pre_key].ContainsKey(QuoteFields.close) ? group_main_series_cache_dic[pre_key][QuoteFields.close].ValueAsDouble() : Double.NaN;
                        }
                    }
                    // The bar with nothing enumerated before it is treated as the first day, so
                    // its change is forced to zero below.
                    if (distance == 0)
                    {
                        isFirstDay = true;
                    }

                }


                // A missing field reads as NaN here instead of throwing, so one incomplete bar
                // does not stop the summary from being built.
                high = data_unit.ContainsKey(QuoteFields.high) ? data_unit[QuoteFields.high].ValueAsDouble() : Double.NaN;
                low = data_unit.ContainsKey(QuoteFields.low) ? data_unit[QuoteFields.low].ValueAsDouble() : Double.NaN;
                open = data_unit.ContainsKey(QuoteFields.open) ? data_unit[QuoteFields.open].ValueAsDouble() : Double.NaN;
                close = data_unit.ContainsKey(QuoteFields.close) ? data_unit[QuoteFields.close].ValueAsDouble() : Double.NaN;
                {
                    // Missing high, low or open fall back to the close. A bar with only a close
                    // therefore shows an amplitude of 0 and an open equal to its close.
                    high = Double.IsNaN(high) ? close : high;
                    low = Double.IsNaN(low) ? close : low;
                    open = Double.IsNaN(open) ? close : open;
                }

                //涨幅和振幅
                rise_precent = ((close - open_close) / Math.Abs(open_close));
                // Change is `(close - reference) / |reference|`. For example, close 10.5 with
                // reference 10 gives 0.05. A NaN reference gives NaN, and a zero reference gives
                // an infinity, or NaN when close is also 0.
                if (isFirstDay)
                {
                    rise_precent = 0;//第一天的涨幅置为0
                }

                // Amplitude uses the same reference as its divisor. For example, high 11, low 9.8
                // and reference 10 give 0.12.
                amplitude = ((high - low) / Math.Abs(open_close));

                // Volume and amount stay NaN when absent, unlike settlement and position below,
                // which default to 0.
                transaction_volume = data_unit.ContainsKey(QuoteFields.transaction_volume) ? data_unit[QuoteFields.transaction_volume].ValueAsDouble() : Double.NaN; ;
                transaction_amount = data_unit.ContainsKey(QuoteFields.transaction_amount) ? data_unit[QuoteFields.transaction_amount].ValueAsDouble() : Double.NaN;

                //盘后量额部分
                bool posttrade_enabled;
                double posttrade_volume;
                double posttrade_amount;
                // After-hours figures are filled only for securities that `IsCYB_KCB` accepts. For
                // all others they stay 0 and are never shown, because only the `posttrade_enabled`
                // branch lists them.
                posttrade_enabled = SecurityToBlock.instance.IsCYB_KCB(_security);
                posttrade_volume = 0d;
                posttrade_amount = 0d;
                if (posttrade_enabled)
                {
                    // A missing AfterVolume gives NaN, and that NaN carries into the amount
                    // computed from it.
                    posttrade_volume = data_unit.ContainsKey(QuoteFields.AfterVolume) ? data_unit[QuoteFields.AfterVolume].ValueAsDouble() : Double.NaN;
                    // After-hours amount is estimated as after-hours volume times the bar's close.
                    // For example, 2000 × 10.5 gives 21000.
                    posttrade_amount = posttrade_volume * close;//盘后的交易计算
                }

                // `cur_value` is the value shown in the 数值 row. It stays 0 when no case below
                // applies, such as a percent axis whose base value is not positive.
                double cur_value = 0.0;
                // The sentinel branch derives the value from the close instead of from the
                // pointer. Absolute and single axes use the close directly.
                if (mouse_y <= -1)
                {
                    if (parent_canvas.axis_y.show_type == AxisYType.absolute || parent_canvas.axis_y.show_type == AxisYType.single_axis)
                    {
                        cur_value = close;
                    }
                    else if (parent_canvas.axis_y.show_type == AxisYType.log_single_axis)
                    {
                        //对数坐标
                        double temp_ratio = parent_canvas.axis_y.value_to_ratio(close);
                        // On a log axis the close is passed through `value_to_ratio` and back
                        // through `ratio_to_value`, so the result is in the axis's own value
                        // scale. That is why the rows below raise 10 to it.
                        cur_value = parent_canvas.axis_y.ratio_to_value(temp_ratio);
                    }
                    else if (parent_canvas.axis_y.show_type == AxisYType.Percent && parent_canvas.axis_y._base_value_for_percent_y > 0)
                    {
                        //百分比
                        double temp_ratio = parent_canvas.axis_y.value_to_ratio(close, parent_canvas.axis_y._base_value_for_percent_y);
                        // On a percent axis the round trip uses the base value, so the result is
                        // the close expressed relative to that base. The base must be positive,
                        // otherwise this case is skipped.
                        cur_value = parent_canvas.axis_y.ratio_to_value(temp_ratio);
                    }
                }
                else
                {
                    // The pointer height is turned into a fraction of the plot area measured from
                    // the bottom. For example, with the top at 50 and a height of 200, a mouse_y
                    // of 150 gives 100 px into the area and a ratio of 1 - 0.5 = 0.5.
                    var cur_mouse_y_in_plot_area_canvas = mouse_y - parent_canvas.plot_area.TopLeft.Y;
                    // Only the lower end is clamped. A pointer below the area, such as mouse_y 300
                    // (ratio -0.25), becomes 0, while one above the top yields a ratio above 1.
                    double cur_ratio = Math.Max(1 - cur_mouse_y_in_plot_area_canvas / parent_canvas.plot_area.Height, 0);
                    cur_value = parent_canvas.axis_y.ratio_to_value(cur_ratio);
                }

                // Futures markets and options get the fullest layout, including settlement, open
                // interest and the daily change in open interest. Spot markets are not in this
                // list and fall through to the next branch.
                if (_security.Market.IsOneOf(new Market[] { Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.SpecialFutures }) || _security.Market.IsOption())
                {
                    // `pre_position` stays 0 unless a distinct previous trade date exists in the
                    // cache. In that case the daily increase equals the whole current position.
                    double pre_position = 0;
                    //求前持仓量
                    var pre_date = parent_canvas.axis_x.get_pre_trade_date(cur_key);
                    // The previous trade date comes from the X axis, not from the cache order.
                    // When the axis returns the same date, or one with no cached bar, the previous
                    // position is treated as absent.
                    if (group_main_series_cache_dic.ContainsKey(pre_date) && !pre_date.Equals(cur_key))
                    {
                        Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue> unit = group_main_series_cache_dic[pre_date];
                        pre_position = unit.ContainsKey(QuoteFields.position) ? unit[QuoteFields.position].ValueAsDouble() : Double.NaN;
                        if (double.IsNaN(pre_position))
                        {
                            // A previous bar without a position field counts as 0 rather than
                            // letting NaN spread into the daily increase.
                            pre_position = 0;
                        }
                    }

                    // Every layout starts with a time row built from the bar's time text and the
                    // unchanged brush, with the bar's date attached to it.
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;

                    // The list order is the row order handed back to the caller. Price rows pass
                    // `open_close` as the reference argument, while ratio and quantity rows pass
                    // 0.
                    var m1 = new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                        {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1)
                         };
                    //数值          
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值", make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)));

                    //开盘
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value("open", open, open_close)));
                    //收盘
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open", close, open_close)));
                    //今结                 
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("今结", make_summary_value("settlement", (data_unit.ContainsKey(QuoteFields.settlement_price) ? data_unit[QuoteFields.settlement_price].ValueAsDouble() : 0), 0)));
                    //涨幅
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent", rise_precent, 0)));
                    //振幅
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude", amplitude, 0)));
                    //最高
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value("open", high, open_close)));
                    //最低
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value("open", low, open_close)));
                    //持仓
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("持仓", make_summary_value("position", (data_unit.ContainsKey(QuoteFields.position) ? data_unit[QuoteFields.position].ValueAsDouble() : 0), 0)));
                    //日增仓
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("日增仓", make_summary_value("position_increase_daily", (data_unit.ContainsKey(QuoteFields.position) ? data_unit[QuoteFields.position].ValueAsDouble() - pre_position : 0), 0)));
                    //总量
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("总量", make_summary_value("transaction_volume", transaction_volume, 0)));
                    //成交额
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交额", make_summary_value("transaction_amount", transaction_amount, 0)));

                    // For example, a position of 1200 against a previous 1000 shows a daily
                    // increase of 200.
                    return m1;
                }
                else if (_security.Market.IsSpot())
                {
                    // Spot securities get a shorter layout: a settlement price and a position but
                    // no daily position change, with close listed after high and low.
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;

                    var m1 = new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                        {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1)
                         };
                    //数值
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值", make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)));

                    //开盘
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value("open", open, open_close)));

                    //最高
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value("open", high, open_close)));
                    //最低
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value("open", low, open_close)));
                    //收盘
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open", close, open_close)));
                    //结算价                 
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("结算价", make_summary_value("settlement", (data_unit.ContainsKey(QuoteFields.settlement_price) ? data_unit[QuoteFields.settlement_price].ValueAsDouble() : 0), 0)));
                    //振幅
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude", amplitude, 0)));
                    //涨幅
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent", rise_precent, 0)));
                    //总手
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("总手", make_summary_value("transaction_volume", transaction_volume, 0)));
                    //持仓量
                    m1.Add(new KeyValuePair<string, Weldalio.Sdk.summary_value>("持仓量", make_summary_value("position", (data_unit.ContainsKey(QuoteFields.position) ? data_unit[QuoteFields.position].ValueAsDouble() : 0), 0)));
                    // Settlement and position read 0 when absent here too, so those rows never
                    // show NaN.
                    return m1;
                }
                //海外指数
                else if (_security.Market.IsOneOf(new Market[] { Markets.UsaIndex }))
                {
                    // US index bars show their volume divided by the market's `ShareCountPerUnit`
                    // and have no amount row. For example, 50000 divided by a unit of 100 shows
                    // 500. An invalid security shows 0.
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;
                    //{数值}{开盘} {收盘}{最高} {最低} {涨幅} {振幅} {成交量}

                    return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                         {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值", make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)),//数值
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value( "open",open, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open",close, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value( "open",high, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value( "open",low, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent",rise_precent, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude",amplitude, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交量", make_summary_value("transaction_amount",!Weldalio.Core.Security.IsNullOrBad(_security)?transaction_volume/_security.Market.Info.ShareCountPerUnit:0, 0))
                         };
                }
                //涉外证券/美股+黄金
                else if (_security.Market.IsOneOfForeign() || _security.Market.IsNeedReveal() || _security.Market.Equals(Markets.PreciousMetal))
                {
                    // Foreign securities, markets that `IsNeedReveal` accepts, and precious metals
                    // get prices, change and amplitude only, with no volume or amount rows.
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;
                    //{数值}{开盘}{收盘} {最高} {最低} {涨幅} {振幅}
                    return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                        {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值", make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)),//数值
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value( "open",open, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open",close, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value( "open",high, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value( "open",low, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent",rise_precent, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude",amplitude, 0))
                         };
                }
                else if (_security.Market.IsOneOf(new Market[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.HongkongIndex, Markets.USKI, Markets.UZKI }))
                {
                    // Index markets in this list add both a per-unit volume and the raw
                    // transaction amount after the price rows.
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;
                    //{数值}{开盘} {收盘}{最高} {最低} {涨幅} {振幅} {成交量}{成交额}
                    return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                        {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值",  make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)),//数值
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value( "open",open, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open",close, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value( "open",high, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value( "open",low, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent",rise_precent, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude",amplitude, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交量", make_summary_value("transaction_amount",!Weldalio.Core.Security.IsNullOrBad(_security)?transaction_volume/_security.Market.Info.ShareCountPerUnit:0, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交额", make_summary_value("transaction_amount",transaction_amount, 0))
                         };
                }
                else if (_security.Market.IsOneofBonds())
                {
                    // Bonds use the same layout as the index branch: prices, change, amplitude,
                    // per-unit volume and amount.
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;
                    //{数值}{开盘} {收盘}{最高} {最低} {涨幅} {振幅} {成交量}
                    return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                        {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值", make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)),//数值
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value( "open",open, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open",close, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value( "open",high, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value( "open",low, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent",rise_precent, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude",amplitude, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交量", make_summary_value("transaction_amount",!Weldalio.Core.Security.IsNullOrBad(_security)?transaction_volume/_security.Market.Info.ShareCountPerUnit:0, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交额", make_summary_value("transaction_amount",transaction_amount, 0))
                         };
                }
                else if (_security.Market.IsOneOfNewThreeOrBeiJing())
                {
                    // Markets accepted by `IsOneOfNewThreeOrBeiJing` read a turnover rate but list
                    // the same rows as the index branch, without a turnover row.
                    double turnover_rate = data_unit.ContainsKey(QuoteFields.turnover_rate) ? data_unit[QuoteFields.turnover_rate].ValueAsDouble() : Double.NaN;
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;
                    //{数值}{开盘} {收盘}{最高} {最低} {涨幅} {振幅} {成交量}{成交额}
                    return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                        {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1),
                           new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值", make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)),//数值
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value( "open",open, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open",close, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value( "open",high, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value( "open",low, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent",rise_precent, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude",amplitude, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交量", make_summary_value("transaction_amount",!Weldalio.Core.Security.IsNullOrBad(_security)?transaction_volume/_security.Market.Info.ShareCountPerUnit:0, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交额", make_summary_value("transaction_amount",transaction_amount, 0))
                         };
                }
                else if (posttrade_enabled)//科创板和创业板
                {
                    // This branch is reached only when no market test above matched. It adds
                    // turnover rate and the after-hours rows. After-hours volume is divided by 100
                    // for display, so 2000 shows as 20.
                    double turnover_rate = data_unit.ContainsKey(QuoteFields.turnover_rate) ? data_unit[QuoteFields.turnover_rate].ValueAsDouble() : Double.NaN;
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;
                    //{数值}{开盘} {收盘}{最高} {最低} {涨幅} {振幅} {成交量}{成交额}
                    return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                        {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1),
                           new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值", make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)),//数值
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value( "open",open, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open",close, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value( "open",high, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value( "open",low, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent",rise_precent, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude",amplitude, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交量", make_summary_value("transaction_amount",!Weldalio.Core.Security.IsNullOrBad(_security)?transaction_volume/_security.Market.Info.ShareCountPerUnit:0, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交额", make_summary_value("transaction_amount",transaction_amount, 0)),
                            new KeyValuePair<string, Weldalio.Sdk.summary_value>("换手率", make_summary_value("turnover_rate",turnover_rate, 0)),
                            new KeyValuePair<string, Weldalio.Sdk.summary_value>("盘后量", make_summary_value("transaction_volume",posttrade_volume/100, 0)),
                            new KeyValuePair<string, Weldalio.Sdk.summary_value>("盘后额", make_summary_value("transaction_amount",posttrade_amount, 0))
                         };
                }
                else
                {
                    // Any other market gets the index-style rows plus a turnover rate, which is
                    // NaN when the field is absent.
                    double turnover_rate = data_unit.ContainsKey(QuoteFields.turnover_rate) ? data_unit[QuoteFields.turnover_rate].ValueAsDouble() : Double.NaN;
                    summary_value v1 = new summary_value(get_time_summary_value(cur_key), BrushKeys.DataUnchanged);
                    v1.date = cur_key;
                    //{数值}{开盘} {收盘}{最高} {最低} {涨幅} {振幅} {成交量}{成交额}
                    return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>()
                        {
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>( "时间",v1),
                           new KeyValuePair<string, Weldalio.Sdk.summary_value>("数值", make_summary_value(parent_canvas.axis_y.show_type == AxisYType.Percent ? "rise_precent" : "open", parent_canvas.axis_y.show_type == AxisYType.log_single_axis ? Math.Pow(10, cur_value) : cur_value, open_close)),//数值
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("开盘", make_summary_value( "open",open, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("收盘", make_summary_value("open",close, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最高", make_summary_value( "open",high, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("最低", make_summary_value( "open",low, open_close)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("涨幅", make_summary_value("rise_precent",rise_precent, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("振幅", make_summary_value("amplitude",amplitude, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交量", make_summary_value("transaction_amount",!Weldalio.Core.Security.IsNullOrBad(_security)?transaction_volume/_security.Market.Info.ShareCountPerUnit:0, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("成交额", make_summary_value("transaction_amount",transaction_amount, 0)),
                             new KeyValuePair<string, Weldalio.Sdk.summary_value>("换手率", make_summary_value("turnover_rate",turnover_rate, 0))
                         };
                }

            }
            // An empty list means the cursor date has no cached bar, or the cache itself is null.
            return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>();
        }
    }
}
