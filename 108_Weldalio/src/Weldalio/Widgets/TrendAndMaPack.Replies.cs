/*
 * Rebuilds the intraday price line, the average-price line, the red-green bars and the per-minute
 * hover data for the current security from a cached trend reply, then hands them to the chart
 * canvas. update_replied walks every cached item once, keeping running totals and extremes in
 * locals and fields; those extremes later decide how the Y axis is reset and how the bars are
 * scaled. on_replied takes a fresh reply: it clears everything when the reply is empty, or fills
 * in the previous close and caches the reply when this pack is its group's main series.
 * get_subscribe_fields and get_realtime_fields build field sets, merging in the fields of other
 * trend packs in the same group. on_bid_push passes auction pushes to the UI thread.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Trade;
using Microsoft.Expression.Drawing.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack: TrendBasePack, Weldalio.Sdk.ModuleModel.IFunctionSettable
    {
        /// <summary>
        /// Reads only group_trend_data_cache_dic; replyCode just decides whether to go on. is_push
        /// is passed to ClearData and, near the end, turns on the check that reloads drawn lines
        /// only when the Y-axis max or min has moved. The method returns early when the cache is
        /// null or when the reply is for another security.
        /// </summary>
        public void update_replied(Core.Security replyCode, bool is_push = false)
        {
            Core.TrendReplyData data_collection = group_trend_data_cache_dic;
            if (data_collection == null)
            {
                UpdateReplyWhenCacheIsNull();
                return;
            }
            // A reply for any other security is ignored, so a late reply for a code shown earlier
            // cannot overwrite this chart.
            if (replyCode != Security)
            {
                return;
            }
            // On the first load of the normal chart on the quotation page, the first overlap step
            // runs before the axes are set. The full overlap load and line drawing come at the end
            // of this method, where is_first_load_cur_pack is cleared.
            if (is_in_quotation_page && is_first_load_cur_pack && family == chart_family.Normal)
            {
                load_all_over_lap_first_step();
            }
            // SetAxis and ResetPreClose must run before base_value is read below; a NaN base_value
            // falls back to pre_close, and any existing base value is kept.
            SetAxis(data_collection);

            ResetPreClose(data_collection);
            parent_canvas.axis_y.base_value = double.IsNaN(parent_canvas.axis_y.base_value) ? pre_close : parent_canvas.axis_y.base_value;

            // float_dic gets one entry per timestamp during this pass, so it is emptied first and
            // no entry from an earlier build survives.
            float_dic.Clear();
            //还原数据
            ClearData(is_push);
            // max_hlz_value is a running largest-magnitude bar over this pass only;
            // reset_hlz_y_value divides by it later.
            max_hlz_value = 0;

            double total_hand_count = 0;
            double total_amount = 0;
            // Holds the running weighted sum used by the computed averages in the non-push
            // branches; it carries over between items.
            double sum_amount_of_oscillator = 0;
            // Holds the previous item's cumulative amount or volume, so each item adds only its
            // own increment to the weighted sum.
            double last_sum_of_oscillator = 0;
            // The previous cumulative amount and volume turn the cumulative fields into per-item
            // transaction_amount and transaction_volume in the float data.
            double last_sum_amount = 0;
            double last_sum_volume = 0;  //当前.Last()数据的总hand数
            // Previous open interest; it starts at 0, so the first item's position_increase equals
            // its whole position.
            double pre_position = 0;
            // NaN marks "not set yet", so the first item's latest price becomes start_position.
            trend_series_data.start_position = double.NaN;

            if (replyCode != this.Security)
            {
                return;
            }
            // u divides the volume in total_hand_count and in the US fallback average below.
            var u = GetVolumeUnit();
            //US_Stock、HongKong_Fund、Futures_Options_I、Futures_Options_II具有 deal_average 这个字段
            var all_trade_point = TradePointManager.instance.GetTodayPoints(this.Security);
            foreach (var data_item in data_collection.data)
            {
                // Each item has its own try, so an exception is logged and the loop goes on. An
                // item that throws partway may have a trend point but no average point or
                // float_dic entry.
                try
                {
                    double latest = GetLatest(data_item.field_values);  //最新价
                    // double.MinValue is treated like NaN as a "missing" marker here and
                    // throughout the method.
                    if (double.IsNaN(trend_series_data.start_position) || trend_series_data.start_position == double.MinValue)
                    {
                        trend_series_data.start_position = latest;
                    }
                    // The trend extremes widen with every latest price, and later with every valid
                    // average; they decide whether the Y-axis range is reset.
                    if (latest > trend_max)
                    {
                        trend_max = latest;
                    }
                    if (latest < trend_min)
                    {
                        trend_min = latest;
                    }

                    trend_series_data.points.Add(new polyline_point(latest, data_item.date_time));

                    //将买卖点转为快转的形状
                    if (Weldalio.Sdk.TradePointManager.instance.IsTradeEnable)
                    {
                        // LastOrDefault picks the last trade point when several share a time. The
                        // ContainsKey check means a time that already has an icon in ExtraTips
                        // gets no new icon and no extra canvas child.
                        var tradePoint = all_trade_point.LastOrDefault(it => it.time.Equals(data_item.date_time));
                        if (tradePoint != null &&!trend_series.ExtraTips.ContainsKey(tradePoint.time))
                        {
                            var icon = new ChartSeriesIcon(tradePoint.drawingInfo.Drawing_up, tradePoint.drawingInfo.Drawing_down) { Tag = tradePoint, IsUp = tradePoint.drawingInfo.isShowUp };
                            // The handler builds the popup on the first hover only and then
                            // unsubscribes itself.
                            icon.MouseEnter += BTSIConMouseEnter; ;
                            trend_series.ExtraTips[tradePoint.time] = icon;
                            parent_chart_navi.core_chart.Extra_Canvas.Children.Add(icon);
                        }
                    }

                    double sum_transaction_volume = 0;

                    // transaction_volume and transaction_amount are cumulative totals; the
                    // per-item figures in the float data are taken as differences of consecutive
                    // totals.
                    data_item.field_values.TryGetValue(Core.QuoteFields.transaction_volume, out var s_transaction_volume);
                    sum_transaction_volume = s_transaction_volume.ValueAsDouble();

                    // NaN and MinValue volumes are skipped, so total_hand_count counts only valid
                    // volumes, in units of u.
                    if (!double.IsNaN(sum_transaction_volume) && sum_transaction_volume != double.MinValue)
                    {
                        total_hand_count += sum_transaction_volume / u;
                    }

                    double sum_transaction_amount = 0;
                    data_item.field_values.TryGetValue(Core.QuoteFields.transaction_amount, out var s_transaction_amount);
                    sum_transaction_amount = s_transaction_amount.ValueAsDouble();
                    if (!double.IsNaN(total_amount) && !double.IsNaN(sum_transaction_amount))
                    {
                        if (total_amount != double.MinValue)
                        {
                            total_amount += sum_transaction_amount;
                        }
                    }

                    // deal_average is filled only in the non-push ZhengZhou, DaLian and option
                    // branch, and it is read for non-push items in those markets.
                    double deal_average = 0;
                    double average_price = 0;  //分时均价

                    // NaN means "no bar"; bars are added further down only for valid, non-zero
                    // values.
                    double transaction_oscillator_hlz = double.NaN;

                    //特别判断红绿柱
                    if (need_hlz && _security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                    {
                        // For Shanghai and Shenzhen indexes with need_hlz set, rise_trend is
                        // divided by 100 before use; for example, a raw 2500 becomes 25.
                        data_item.field_values.TryGetValue(Core.QuoteFields.rise_trend, out var s_transaction_oscillator_hlz);
                        transaction_oscillator_hlz = s_transaction_oscillator_hlz.ValueAsDouble();
                        if (!double.IsNaN(transaction_oscillator_hlz) && transaction_oscillator_hlz != double.MinValue)
                        {
                            transaction_oscillator_hlz /= 100;  //还是要先除100 根据老缓存算法来计算
                        }
                    }

                    // Push items and cached items go through two parallel market chains, and the
                    // first matching test wins. The push chain calls helper methods with
                    // is_need_average true, puts UZZI among the markets with no average, and tests
                    // is_need_lead_line. The cached chain computes inline from running sums and
                    // tests CanSupportLeadIndex.
                    if (data_item.is_push_item)  //        197704 12.13
                    {
                        bool is_need_average = true;
                        if (_security.Market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.NewThreeBoardIndex, Markets.JalsavanTreeIndustry, Markets.UZZI))
                        {

                            average_price = double.NaN;
                        }
                        //其他市场
                        else if (is_need_lead_line(_security))
                        {

                            average_price = GetLeadLinePrice(data_item.field_values, true); //231769 16#
                        }
                        else if (_security.Market.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
                        {
                            average_price = GetHongkongIndexPrice(sum_transaction_amount, latest, is_need_average);
                        }
                        else if (_security.Market.IsChinaFutures() && !_security.Market.Equals(Markets.CommodityIndex) || _security.Market.IsOneofBonds() || _security.Market.IsOption())
                        {
                            average_price = GetDomesticFutureAverage(data_item.field_values, sum_transaction_volume, latest, is_need_average);
                        }
                        else if (_security.Market.IsForeignExchange() || _security.Market.IsFuturesIndex())
                        {
                            // Passed by ref, so the helper may replace sum_transaction_volume, and
                            // the float data below then uses the replaced value.
                            average_price = GetForeignFutureAverage(data_item.field_values, ref sum_transaction_volume, latest, is_need_average);
                        }
                        else if (_security.Market.IsOneOf(Markets.SpecialFutures) || _security.Market.Equals(Markets.CommodityIndex) || _security.Market.Equals(Markets.HongkongJalsavanIndex))
                        {
                            average_price = GetCommodityIndexAverage(sum_transaction_volume, latest, is_need_average);
                        }
                        else if (_security.Market.IsOneOfUsa())
                        {
                            data_item.field_values.TryGetValue(Core.QuoteFields.deal_average, out var av);
                            double deal_avera = 0;
                            // && binds tighter than ||, so the fallback runs when av is bad, or
                            // when it parses to a value that is zero or less or MinValue. A value
                            // that is not bad but fails to parse goes to the else branch.
                            if (av.IsBad || av.TryValueAsDouble(out deal_avera) && (deal_avera <= 0 || deal_avera == double.MinValue))
                            {
                                if (double.IsNaN(sum_transaction_amount) || double.IsNaN(sum_transaction_volume) || sum_transaction_amount == double.MinValue || sum_transaction_volume == double.MinValue)
                                {
                                    average_price = double.NaN;
                                }
                                else
                                {
                                    // US fallback: cumulative amount over cumulative volume over
                                    // u; for example, 1,000,000 / 50,000 with u of 1 gives 20.
                                    average_price = sum_transaction_amount / sum_transaction_volume / u;
                                }
                            }
                            else
                            {
                                average_price = av.ValueAsDouble();
                            }
                        }
                        else
                        {
                            data_item.field_values.TryGetValue(Core.QuoteFields.average_price, out var av);
                            if (av.IsBad)
                            {
                                if (double.IsNaN(sum_transaction_amount) || double.IsNaN(sum_transaction_volume) || sum_transaction_amount == double.MinValue || sum_transaction_volume == double.MinValue)
                                {
                                    average_price = double.NaN;
                                }
                                else
                                {
                                    // Amount over volume is rounded to the code's decimals only
                                    // when it falls outside the trend range; for example,
                                    // 10.004999 at 2 decimals becomes 10.0.
                                    average_price = sum_transaction_amount / sum_transaction_volume;
                                    if (average_price > trend_max || average_price < trend_min)
                                    {
                                        average_price = Math.Round(average_price, (int)Core.collection_profile.GetCodeDecimal(_security));
                                    }
                                }
                            }
                            else
                            {
                                average_price = av.ValueAsDouble();
                            }
                        }
                    }

                    else if (_security.Market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.NewThreeBoardIndex, Markets.JalsavanTreeIndustry))
                    {
                        average_price = double.NaN;
                    }
                    else if (_security.Market.CanSupportLeadIndex())
                    {
                        average_price = GetLeadLinePrice(data_item.field_values, false); //231769 16#
                    }
                    else if (_security.Market.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
                    {
                        // Hong Kong index cached items: each step adds its amount increment times
                        // the latest price, or times the base value when latest is 0 or less.
                        // Example: amount 100 at price 10 gives a sum of 1000 and an average of
                        // 10; the next total, 300 at price 12, adds 200×12 to give 3400, and
                        // 3400/300 ≈ 11.33.
                        var y_close = parent_canvas.axis_y.base_value;  //昨收价
                        var last_y_close = latest > 0 ? latest : y_close;
                        sum_amount_of_oscillator += (sum_transaction_amount - last_sum_of_oscillator) * last_y_close;
                        if (double.IsNaN(sum_amount_of_oscillator))
                        {
                            average_price = double.NaN;
                        }
                        else
                        {
                            // A sum that is not positive shows the base value instead of dividing.
                            average_price = sum_amount_of_oscillator > 0 ? sum_amount_of_oscillator / sum_transaction_amount : y_close;
                        }
                        last_sum_of_oscillator = sum_transaction_amount;
                    }
                    else if (_security.Market.IsChinaFutures() && !_security.Market.Equals(Markets.CommodityIndex) || _security.Market.IsOneofBonds() || _security.Market.IsOption())
                    {
                        // A NaN volume reuses the previous total, so the running sum gets no NaN
                        // and no false increase from this term.
                        sum_transaction_volume = !double.IsNaN(sum_transaction_volume) ? sum_transaction_volume : last_sum_of_oscillator;
                        var y_close = parent_canvas.axis_y.base_value;  //昨结算价
                        var last_y_close = latest > 0 ? latest : y_close;
                        // Volume-weighted: each step adds its volume increment times the price.
                        // Example: volume 10 at 5 gives 50; the next total, 30 at 6, adds 120 to
                        // give 170, and the computed average is 170/30 ≈ 5.67.
                        sum_amount_of_oscillator += (sum_transaction_volume - last_sum_of_oscillator) * last_y_close;

                        // This field is subscribed for these markets in get_subscribe_fields. It
                        // is read through the indexer, and if that read throws, the per-item catch
                        // logs it and skips the rest of this item.
                        var DEAL_AVERAGE = data_item.field_values[Core.QuoteFields.index_futures_average];
                        // A valid server average is preferred; only without one is the running
                        // weighted average used.
                        if (!double.IsNaN(DEAL_AVERAGE.ValueAsDouble()) && DEAL_AVERAGE.ValueAsDouble() != double.MinValue)
                        {
                            average_price = DEAL_AVERAGE.ValueAsDouble();
                        }
                        else if (double.IsNaN(sum_amount_of_oscillator))
                        {
                            average_price = double.NaN;
                        }
                        else
                        {
                            average_price = sum_amount_of_oscillator / sum_transaction_volume;
                        }
                        // For ZhengZhou, DaLian and options, the running weighted average replaces
                        // the server value. If it is NaN (0/0) or infinite (x/0), both fall back
                        // to the value taken before; otherwise deal_average takes the computed
                        // value, so the two always end up equal.
                        if (_security.Market.IsOneOf(Markets.ZhengZhouFutures, Markets.DaLianFutures) || _security.Market.IsOption())
                        {
                            deal_average = average_price;  //deal_average 算出来的均价
                            if (double.IsNaN(sum_amount_of_oscillator))
                            {
                                average_price = double.NaN;
                            }
                            else
                            {
                                average_price = sum_amount_of_oscillator / sum_transaction_volume;
                            }

                            if (double.IsNaN(average_price) || double.IsInfinity(average_price))
                            {
                                average_price = deal_average;
                            }
                            else
                            {
                                deal_average = average_price;
                            }
                        }
                        // Stored so the next item adds only its own volume increment.
                        last_sum_of_oscillator = sum_transaction_volume;
                    }
                    else if (_security.Market.IsForeignExchange() || _security.Market.IsFuturesIndex())
                    {
                        sum_transaction_volume = double.IsNaN(sum_transaction_volume) ? last_sum_of_oscillator : sum_transaction_volume;
                        var y_close = parent_canvas.axis_y.base_value;  //昨结算价
                        var last_y_close = latest > 0 ? latest : y_close;
                        sum_amount_of_oscillator += (sum_transaction_volume - last_sum_of_oscillator) * last_y_close;

                        var DEAL_AVERAGE = data_item.field_values[Core.QuoteFields.index_futures_average];
                        if (!double.IsNaN(DEAL_AVERAGE.ValueAsDouble()) && DEAL_AVERAGE.ValueAsDouble() != double.MinValue)
                        {
                            average_price = DEAL_AVERAGE.ValueAsDouble();
                        }
                        else if (DEAL_AVERAGE.ValueAsDouble() == double.MinValue)
                        {
                            if (ma_series_data.points.Count > 0)
                            {
                                average_price = ma_series_data.points.Last().value;
                            }
                        }
                        else if (double.IsNaN(sum_amount_of_oscillator))
                        {
                            average_price = double.NaN;
                        }
                        else
                        {
                            average_price = sum_amount_of_oscillator / sum_transaction_volume;
                        }
                        last_sum_of_oscillator = sum_transaction_volume;
                    }
                    else if (_security.Market.IsOneOf(Markets.SpecialFutures) || _security.Market.Equals(Markets.CommodityIndex) || _security.Market.Equals(Markets.HongkongJalsavanIndex))
                    {
                        // Same volume-weighted running average as the futures branch, but with no
                        // server average to prefer.
                        sum_transaction_volume = double.IsNaN(sum_transaction_volume) ? last_sum_of_oscillator : sum_transaction_volume;
                        var y_close = parent_canvas.axis_y.base_value;  //昨收价
                        var last_y_close = latest > 0 ? latest : y_close;
                        sum_amount_of_oscillator += (sum_transaction_volume - last_sum_of_oscillator) * last_y_close;

                        if (double.IsNaN(sum_amount_of_oscillator))
                        {
                            average_price = double.NaN;
                        }
                        else
                        {
                            average_price = sum_amount_of_oscillator / sum_transaction_volume;
                        }
                        last_sum_of_oscillator = sum_transaction_volume;
                    }
                    else if (_security.Market.IsOneOfUsa())
                    {
                        data_item.field_values.TryGetValue(Core.QuoteFields.deal_average, out var av);
                        double deal_avera = 0;
                        // Same US rule as in the push chain: deal_average unless it is bad or not
                        // positive, else amount / volume / u.
                        if (av.IsBad || av.TryValueAsDouble(out deal_avera) && (deal_avera <= 0 || deal_avera == double.MinValue))
                        {
                            if (double.IsNaN(sum_transaction_amount) || double.IsNaN(sum_transaction_volume) || sum_transaction_amount == double.MinValue || sum_transaction_volume == double.MinValue)
                            {
                                average_price = double.NaN;
                            }
                            else
                            {
                                average_price = sum_transaction_amount / sum_transaction_volume / u;
                            }
                        }
                        else
                        {
                            average_price = av.ValueAsDouble();
                        }
                    }
                    else
                    {
                        // Other markets use the average_price field, or amount over volume when
                        // the field is bad, rounded as in the push chain.
                        data_item.field_values.TryGetValue(Core.QuoteFields.average_price, out var av);
                        if (av.IsBad)
                        {
                            if (double.IsNaN(sum_transaction_amount) || double.IsNaN(sum_transaction_volume) || sum_transaction_amount == double.MinValue || sum_transaction_volume == double.MinValue)
                            {
                                average_price = double.NaN;
                            }
                            else
                            {
                                average_price = sum_transaction_amount / sum_transaction_volume;
                                if (average_price > trend_max || average_price < trend_min)
                                {
                                    average_price = Math.Round(average_price, (int)Core.collection_profile.GetCodeDecimal(_security));
                                }
                            }
                        }
                        else
                        {
                            average_price = av.ValueAsDouble();
                        }
                    }

                    if (need_hlz && _security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                    {
                        // max_hlz_value keeps the sign of the largest-magnitude bar; for example,
                        // after 20 and -35 it holds -35.
                        if (!double.IsNaN(transaction_oscillator_hlz) && transaction_oscillator_hlz != 0 && transaction_oscillator_hlz != double.MinValue)
                        {
                            if (Math.Abs(max_hlz_value) < Math.Abs(transaction_oscillator_hlz))
                            {
                                max_hlz_value = transaction_oscillator_hlz;   //获取最大值
                            }
                            // A bar starts at the axis base value, or at pre_close when the base
                            // is NaN or MinValue. Its end value is still the raw figure here and
                            // is rescaled after the axis reset.
                            double pre_closes = double.IsNaN(parent_canvas.axis_y.base_value) || double.MinValue == parent_canvas.axis_y.base_value ? pre_close : parent_canvas.axis_y.base_value;

                            hlz_series_data.points.Add(new column_point(pre_closes, transaction_oscillator_hlz, data_item.date_time, ""));
                        }
                    }

                    // Only finite, valid averages widen the extremes, and none do for markets
                    // where IsNeedReveal is true. The point below is still added, so the average
                    // series gets one point per item.
                    if (!double.IsNaN(average_price) && double.MinValue != average_price && !double.IsInfinity(average_price) && !_security.Market.IsNeedReveal())
                    {
                        //计算出均价的最大值和最小值
                        if (average_price > ma_max)
                        {
                            ma_max = average_price;
                        }
                        if (average_price < ma_min)
                        {
                            ma_min = average_price;
                        }

                        //计算最值
                        if (average_price > trend_max)
                        {
                            trend_max = average_price;
                        }
                        if (average_price < trend_min)
                        {
                            trend_min = average_price;
                        }
                    }
                    ma_series_data.points.Add(new polyline_point(average_price, data_item.date_time));

                    //float data
                    double rise_and_fall = latest - pre_close;
                    // Fraction of the previous close; for example, latest 10.5 against 10 gives
                    // 0.05.
                    double rise_precent = (latest - pre_close) / pre_close;
                    if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
                    {
                        // Futures, spot and options use the absolute previous settlement, so a
                        // rise stays positive even when it is negative. For example, -10 to -8
                        // gives 2/10 = 0.2. A zero settlement gives 0.
                        if (pre_close == 0)             //257917
                        {
                            rise_precent = 0;
                        }
                        else
                        {
                            rise_precent = (latest - pre_close) / Math.Abs(pre_close);
                        }
                    }
                    // NaN when the item has no position field.
                    double position_zero1 = data_item.field_values.ContainsKey(Core.QuoteFields.position) ? data_item.field_values[Core.QuoteFields.position].ValueAsDouble() : double.NaN;
                    bool need_deal_average = _security.Market.IsOneOf(Markets.ZhengZhouFutures, Markets.DaLianFutures) || _security.Market.IsOption();
                    var data = new float_item_data
                    {
                        date_time = data_item.date_time,
                        lastest_price = latest,
                        average_price = need_deal_average && !data_item.is_push_item ? deal_average : average_price,
                        position = position_zero1,
                        rise_and_fall = rise_and_fall,
                        rise_precent = rise_precent,
                        sum_transaction_amount = sum_transaction_amount,
                        sum_transaction_volume = sum_transaction_volume,
                        transaction_volume = (sum_transaction_volume - last_sum_volume),
                        transaction_amount = (sum_transaction_amount - last_sum_amount)
                    };
                    // A drop in a cumulative total gives a negative difference, and that is
                    // clipped to 0 rather than shown.
                    if (sum_transaction_volume - last_sum_volume < 0)
                    {
                        data.transaction_volume = 0;
                    }
                    if (sum_transaction_amount - last_sum_amount < 0)
                    {
                        data.transaction_amount = 0;
                    }
                    last_sum_volume = sum_transaction_volume;
                    last_sum_amount = sum_transaction_amount;

                    // A NaN or MinValue total resets the previous total to 0, so the next valid
                    // item's difference is its whole total; for example, NaN followed by 500 gives
                    // 500.
                    if (double.IsNaN(last_sum_volume) || double.MinValue == last_sum_volume)
                    {
                        last_sum_volume = 0;
                    }

                    if (double.IsNaN(last_sum_amount) || double.MinValue == last_sum_amount)
                    {
                        last_sum_amount = 0;
                    }
                    // Futures, spot and options also carry open interest and its change from the
                    // previous item.
                    if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption())
                    {
                        //持仓量
                        var value = data_item.field_values[Core.QuoteFields.position];
                        data.set_extra_data(Core.QuoteFields.position, value);

                        //计算持仓量增量
                        var zero = value.ValueAsDouble();
                        var increase = zero - pre_position;
                        pre_position = zero;
                        data.set_extra_data(Core.QuoteFields.position_increase, new Core.FieldValue(increase));
                    }

                    // Spot items also carry bid and ask counts.
                    if (_security.Market.IsSpot())
                    {
                        //买盘、卖盘
                        var value = data_item.field_values[Core.QuoteFields.bid_count];
                        data.set_extra_data(Core.QuoteFields.bid_count, value);

                        var value1 = data_item.field_values[Core.QuoteFields.ask_count];
                        data.set_extra_data(Core.QuoteFields.ask_count, value1);

                    }
                    // Keyed by time, so a duplicate timestamp overwrites the earlier entry.
                    float_dic[data_item.date_time] = data;



                }

                catch (Exception e)
                {
                    Weldalio.Core.Protocols.Logger.Debug("分时数据异常" + e.Message, true);
                }

            }

            //计算行分数


            double h = parent_canvas.plot_area.Height;

            // An even number of rows, about one per 30 pixels; for example, a height of 250 gives
            // floor(250/60)=4, times 2 = 8. Heights under 60 give 0, which is then raised to 1.
            row_max = (uint)Math.Floor(h / 2 / 30) * 2;      //执行下往下取整（向负无穷大方向舍入）
            if (row_max < 1) row_max = 1;

            // The mini app always uses 2 rows.
            if (IsMiniApp)
            {
                row_max = 2;
            }

            // Axes and grid lines get the same ratios, so labels sit on the lines.
            parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);

            //根据小数位数决定显示格式，指数等市场是固定的2位小数
            parent_canvas.axis_y.format_string = "F" + Core.collection_profile.GetCodeDecimal(this._security).ToString();

            // A show type of 奇点 is kept; any other is replaced by the market's default.
            if (parent_canvas.axis_y.show_type != AxisYType.奇点)
            {
                parent_canvas.axis_y.show_type = _security.Market.Info.DefaultAxisYType;
            }
            parent_canvas.axis_x.show_last = true;

            // Foreign markets hide the last X-axis label.
            if (MarketTypeExtension.IsOneOfForeign(_security.Market))
            {
                parent_canvas.axis_x.show_last = false;
            }
            if (replyCode != this.Security)
            {
                return;
            }

            //如果有叠加，则肯定是指数，叠加需要重置Y轴，以确保被叠加的品种能完整显示
            if (list_over_lap_polyline.Count > 0)
            {
                // With overlaps, the range is reset only when this security's extremes fall
                // outside the current range, so a range sized to fit the overlaid series is left
                // alone.
                if (!(parent_canvas.axis_y.is_in_range(trend_max) && parent_canvas.axis_y.is_in_range(trend_min)))   //如果在范围内就不重置
                {
                    // row_max/2 uses integer division; for example, 8 rows gives 4, and 1 row
                    // gives 0, which is raised to 1.
                    reset_axis_y_range(Math.Max(row_max / 2, 1));
                }
            }
            else
            {
                reset_axis_y_range(Math.Max(row_max / 2, 1));
            }
            if (need_hlz
                && _security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                // Must come after the axis reset, because the scaling reads the new axis maximum.
                hlz_series_data = reset_hlz_y_value(hlz_series_data);
            }

            if (is_in_quotation_page && is_first_reload_unusual_changes && family == chart_family.Normal)
            {
                // When the user has opened the unusual-changes canvas during a first reload, only
                // the bid_kcb data is set and the series assignment below is skipped.
                if (parent_chart_navi.core_chart.is_user_open_unusual_canvas)
                {
                    //只能先不执行后续。等用户 点击了才加载
                    bid_kcb_Series.series_data = bid_kcb_Series_data;
                    return;
                }
            }

            if (replyCode != Security)
            {
                return;
            }

            // The finally block makes sure EndEditMode runs even if an assignment throws, so the
            // begin and end calls stay paired.
            parent_canvas.BeginEditMode();
            try
            {
                hlz_series.series_data = hlz_series_data;
                // Multi-day views flag both line series as multi-series data.
                if (mulity_day_trend_count > 1)
                {
                    ma_series_data.IsMutilSeriesData = true;
                    trend_series_data.IsMutilSeriesData = true;
                }
                ma_series.series_data = ma_series_data;
                trend_series.series_data = trend_series_data;

                bid_series.series_data = bid_series_data;
                bid_kcb_Series.series_data = bid_kcb_Series_data;
                info_mine_series.series_data = m_info_mine_series_data;
            }
            finally
            {
                parent_canvas.EndEditMode();
            }

            // Runs after the series are assigned, so it works on the new data.
            update_9zhuan_data();



            // On the first load the flag is cleared and the overlaps are loaded, then the lines
            // are drawn. The returned task is not awaited, so the rest of the method runs before
            // that load finishes.
            if (is_in_quotation_page && is_first_load_cur_pack && family == chart_family.Normal)
            {
                //第一次加载的时候都画线
                is_first_load_cur_pack = false;

                LoadOverLapAndDrawLine(true);
            }
            else
            {
                // For pushes, drawn lines are reloaded only when the axis max or min differs from
                // the last stored values. While those stored values are still NaN, no reload is
                // sent, but they are stored for the next push.
                if (is_push && parent_canvas.axis_y.ranges.Count > 0)   //推送模式，确保只有Y轴刻度发生变化的时候才画线，减少卡顿
                {
                    var max = parent_canvas.axis_y.get_max_value();
                    var min = parent_canvas.axis_y.get_min_value();

                    if (!double.IsNaN(max) && !double.IsNaN(min) && !double.IsNaN(last_axis_y_max) && !double.IsNaN(last_axis_y_min))
                    {
                        if (max != last_axis_y_max || min != last_axis_y_min)
                        {
                            ((RoutedCommand)ConsoleCommands.app_reload_drawline_command.command).Execute(null, Application.Current.MainWindow);
                        }
                    }
                    last_axis_y_max = parent_canvas.axis_y.get_max_value();
                    last_axis_y_min = parent_canvas.axis_y.get_min_value();
                }
            }
            // The bid_kcb data is assigned again here on every path that reaches the end.
            bid_kcb_Series.series_data = bid_kcb_Series_data;
        }

        /// <summary>
        /// Waits for all overlaps to load, then sends the reload-drawline command to the main
        /// window so lines are drawn against the updated axis.
        /// </summary>
        private async Task LoadOverLapAndDrawLine(bool ReloadAll)
        {
            //如果是第一次加载，需要加载叠加数据
            await load_all_over_lap(ReloadAll);

            ((RoutedCommand)ConsoleCommands.app_reload_drawline_command.command).Execute(null, Application.Current.MainWindow);  //第一次载入的时候就要调用这个
        }

        /// <summary>
        /// Runs on the first hover only: it removes itself, builds a popup from the trade point in
        /// Tag and the security's name, stores it in icon.tooltip and opens it 20 pixels from the
        /// mouse.
        /// </summary>
        private void BTSIConMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is ChartSeriesIcon icon)
            {
                icon.MouseEnter -= BTSIConMouseEnter;
                WeldalioPopUp popup = new WeldalioPopUp()
                {
                    AllowsTransparency = true,
                    Name = "买卖点",
                    Child = new BTSTrendTip(icon.Tag as TradePoint, Weldalio.Core.Protocols.DataPool.GetValue(this._security, Core.QuoteFields.security_name).ToString()),
                    HorizontalOffset = 20.00,
                    VerticalOffset = 20.00,
                    Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint
                };
                icon.tooltip = popup;
                popup.IsOpen = true;
            }
        }

        /// <summary>
        /// Maps raw bar values onto the price axis. Each end_value is divided by |max_hlz_value| to
        /// give a value in -1..1, then scaled to 40% of the gap between the axis maximum and the
        /// base. Example: base 3000, max 3100, max_hlz 50, bar 25 gives 0.5, so 100×0.5×0.4+3000 =
        /// 3020. Points are changed in place, so this must run only once on freshly built points.
        /// </summary>
        private column_series_data reset_hlz_y_value(column_series_data hlz_data)
        {
            double y_max = parent_canvas.axis_y.get_max_value();
            double y_base_value = double.IsNaN(parent_canvas.axis_y.base_value) ? pre_close : parent_canvas.axis_y.base_value;
            foreach (column_point item in hlz_data.points)
            {
                var result = item.end_value / Math.Abs(max_hlz_value);
                // close_price stores the sign of the bar: -1 for zero or below, 1 for above.
                if (item.end_value <= 0)
                {
                    item.close_price = -1;
                }
                else
                {
                    item.close_price = 1;
                }
                var value = (y_max - y_base_value) * result * 0.4 + y_base_value;  //Y轴基准线-Y轴刻度之间的百分比 * 红绿柱最大值结果 * 百分之四十
                item.end_value = value;
            }

            return hlz_data;
        }

        /// <summary>
        /// Takes a fresh trend reply for this pack, either resetting everything or storing the
        /// reply and asking for a refresh.
        /// </summary>
        public void on_replied(Core.TrendReplyData trend_replied)
        {
            // A null or empty reply clears every series and the data cache and assigns the empty
            // data. It then calls on_update_replied and starts a full overlap reload without
            // awaiting it.
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                if (this.is_history_trend)
                {
                    (this.p_chart_Widget as ChartGroupWidget).reset_popup_content();
                }

                this.ma_series_data.points.Clear();
                this.trend_series_data.points.Clear();
                this.bid_series_data.points.Clear();
                this.bid_series_data.pointsLeadPrice.Clear();
                number_data.points.Clear();
                this.parent_canvas.BeginEditMode();
                try
                {
                    this.ma_series.series_data = this.ma_series_data;
                    this.trend_series.series_data = this.trend_series_data;

                    this.bid_series.series_data = this.bid_series_data;
                    bid_kcb_Series.series_data = this.bid_kcb_Series_data;
                    this.number_series.series_data = number_data;
                }
                finally
                {
                    this.parent_canvas.EndEditMode();
                }
                this.ClearDataCache();

                this.on_update_replied(this.Security, false);

                this.load_all_over_lap(true);
                return;
            }

            // For a history day that is not the latest, the base comes from prev_close or
            // pre_settlement, and futures, spot and options prefer pre_settlement. With neither
            // field, history_pre_close is used.
            if (this.is_history_trend && !is_history_lastest_day)
            {
                if (trend_replied.data_ex.ContainsKey(Core.QuoteFields.prev_close) || trend_replied.data_ex.ContainsKey(Core.QuoteFields.pre_settlement))
                {
                    var prev_close = trend_replied.data_ex[trend_replied.data_ex.ContainsKey(Core.QuoteFields.prev_close) ? Core.QuoteFields.prev_close : Core.QuoteFields.pre_settlement].ValueAsDouble();
                    if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption())
                    {
                        prev_close = trend_replied.data_ex[trend_replied.data_ex.ContainsKey(Core.QuoteFields.pre_settlement) ? Core.QuoteFields.pre_settlement : Core.QuoteFields.prev_close].ValueAsDouble();
                    }
                    parent_canvas.axis_y.base_value = prev_close;
                    pre_settlement = prev_close;
                }
                else
                {
                    parent_canvas.axis_y.base_value = history_pre_close;
                    pre_settlement = history_pre_close;
                }
            }

            // 如果分时数据里没有此字段，则将最新的昨收价补充到分时数据里（用于健康分时图表特性）
            if (!trend_replied.data_ex.ContainsKey(Core.QuoteFields.prev_close)
                && !trend_replied.data_ex.ContainsKey(Core.QuoteFields.pre_settlement)
                && !double.IsNaN(parent_canvas.axis_y.base_value))
            {
                if (this._security.Market.IsFutureOrSpot() || _security.Market.IsOption())
                {
                    trend_replied.data_ex[Core.QuoteFields.pre_settlement] = new Core.FieldValue(parent_canvas.axis_y.base_value);
                }
                else
                {
                    trend_replied.data_ex[Core.QuoteFields.prev_close] = new Core.FieldValue(parent_canvas.axis_y.base_value);
                }
            }

            // Only the main series of a group caches the reply and triggers the update.
            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group)
            {
                this.cache_realtime_trend_data(trend_replied);
                this.on_update_replied(this.Security, false);
            }
        }

        /// <summary>
        /// Returns null for a null or bad security. The base list is copied into the set only when
        /// this pack is its group's main series, so in any other case the set comes back empty.
        /// </summary>
        public HashSet<Core.QuoteField> get_subscribe_fields()
        {
            if (Core.Security.IsNullOrBad(this._security))
            {
                return null;
            }
            List<Core.QuoteField> fields = new List<Core.QuoteField> {
                Core.QuoteFields.date_time, //  
                Core.QuoteFields.latest,
                Core.QuoteFields.transaction_volume,
                Core.QuoteFields.transaction_amount,
                Core.QuoteFields.high,
                Core.QuoteFields.low
            };
            if (_security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                fields.Add(Core.QuoteFields.lead_index);
            }
            if (need_hlz
                && _security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                fields.Add(Core.QuoteFields.rise_trend);
            }
            if (_security.Market.IsOneofBonds())
            {
                fields.Add(Core.QuoteFields.index_futures_average);
            }
            // Futures, spot, bonds, options and futures indexes subscribe open interest and the
            // server average used by their average branches.
            if (_security.Market.IsFutureOrSpot() || _security.Market.IsOneofBonds() || _security.Market.IsOption() || _security.Market.IsFuturesIndex())
            {
                fields.Add(Core.QuoteFields.position);
                fields.Add(Core.QuoteFields.index_futures_average);      //国内期货指数用这组字段。  SHSE.000015   3.14
                fields.Remove(Core.QuoteFields.average_price);
            }
            if (_security.Market.IsOneOfUsa())
            {
                fields.Add(Core.QuoteFields.deal_average);
            }
            if (_security.Market.IsSpot())
            {
                fields.Add(Core.QuoteFields.bid_count);
                fields.Add(Core.QuoteFields.ask_count);
            }

            // Only index futures whose code starts with "T" add QZXCJL; a SecurityTAS also adds
            // it, but only if it is not already there.
            if (_security.Market.IsOneOf(Markets.IndexFuture) && _security.Code.ToString().Substring(0, 1) == "T")
            {
                fields.Add(Core.QuoteFields.QZXCJL);
            }
            if (this._security is SecurityTAS)
            {
                if (!fields.Contains(Core.QuoteFields.QZXCJL))
                {
                    fields.Add(Core.QuoteFields.QZXCJL);
                }
            }

            HashSet<Core.QuoteField> set = new HashSet<Core.QuoteField>();
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                foreach (var item in fields)
                {
                    set.Add(item);
                }
                GroupGather? collection = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out collection))
                {
                    foreach (var item in collection.all_other_serise)
                    {
                        if (item is TrendBasePack)
                        {
                            // Trend packs from the same group are merged in, except BeatPack,
                            // which is included only for foreign markets.
                            if (!(item is BeatPack) || _security.Market.IsOneOfForeign())
                            {
                                AddTrendPackPreRequestFields(set, item);
                            }
                        }
                    }
                }
            }
            // prev_close and pre_settlement are always left out of the result, even when another
            // pack asked for them.
            if (set.Contains(Core.QuoteFields.prev_close))
            {
                set.Remove(Core.QuoteFields.prev_close);
            }
            if (set.Contains(Core.QuoteFields.pre_settlement))
            {
                set.Remove(Core.QuoteFields.pre_settlement);
            }
            return set;
        }

        /// <summary>
        /// Returns null for a null or bad security. Fields are gathered only from the other trend
        /// packs of a group where this pack is the main series; otherwise the set is empty.
        /// </summary>
        public HashSet<Core.QuoteField> get_realtime_fields()
        {
            if (Core.Security.IsNullOrBad(this._security))
            {
                return null;
            }
            HashSet<Core.QuoteField> set = new HashSet<Core.QuoteField>();

            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather? collection = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out collection))
                {
                    foreach (var item in collection.all_other_serise)
                    {
                        if (item is TrendBasePack)
                        {
                            if (!(item is BeatPack) || _security.Market.IsOneOfForeign())
                            {
                                AddTrendPackRequestFields(set, item);
                            }
                        }
                    }
                }
            }
            return set;
        }

        public void on_bid_push(Weldalio.Core.Protocols.DataPushJob push_job, Weldalio.Core.Protocols.DataResponse replied)
        {

            // The response is converted with as, then passed to on_bid_push_doneUI through
            // Dispatcher.Invoke, which blocks the calling thread until the UI thread finishes
            // handling it.
            Core.AuctionPushDataV2 push_data = new Core.AuctionPushDataV2(replied as Core.Protocols.DataResponseV2);
            Application.Current.Dispatcher.Invoke(new Action<Core.AuctionPushDataV2>(on_bid_push_doneUI), push_data);
        }
    }
}
