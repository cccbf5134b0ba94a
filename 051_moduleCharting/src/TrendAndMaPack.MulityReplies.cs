/*
 * Builds a security's intraday or multi-day trend chart from the cached trend reply. For each item
 * it produces a price point, an average-price point chosen by market and by whether the item is a
 * push, an optional column point for two index markets, and a per-timestamp record in float_dic.
 * It then sizes the y axis and assigns the series. Replies for today (onreplied9) and for earlier
 * days (onreplied1) fill group_trend_data_cache_dic and the per-date base values in
 * mulity_date_list, and they trigger update_and_draw_mulity_once once the reply count reaches the
 * expected day count. on_mulity_update_replied wraps the rebuild and then notifies the other
 * series in the group.
 */
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;

namespace Module.Charting
{
    public partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        /// <summary>
        /// Pairs a security with a polyline series, a base value and a display name; the
        /// constructor only copies its four arguments into the public fields, without checks.
        /// </summary>
        public class linse_series_to_security
        {
            public linse_series_to_security(Security se, polyline_series seri, double base_va, string na)
            {
                this.security = se;
                this.series = seri;
                this.base_value = base_va;
                this.name = na;
            }
            public Security security;
            public string name;
            public polyline_series series;
            public double base_value;
        }
        /// <summary>
        /// Holds a security and its name; the remaining fields start unset, except color_index,
        /// which starts at -1, and the per-date base dictionary, which starts empty.
        /// </summary>
        public class code_to_name
        {
            public code_to_name(Security se, string name)
            {
                this._se = se;
                this._name = name;
            }

            public Security _se;
            public string _name;
            public polyline_series data;
            public Subscriptor sub;
            public Label slabel;
            public double base_value;
            /// <summary>
            /// Keyed by a date string, with the same role as mulity_date_list below but for one
            /// security.
            /// </summary>
            public Dictionary<string, double> over_mulity_date_basevalue = new Dictionary<string, double>();
            public int color_index = -1;
        }

        /// <summary>
        /// Rebuilds the trend, average, column and float data from group_trend_data_cache_dic and
        /// returns early, with nothing cleared, when that cache is null. trend_max, trend_min,
        /// ma_max and ma_min are not reset here, so they can only widen from the values they hold
        /// on entry.
        /// </summary>
        private void mulity_update_replied(bool is_push)
        {
            TrendReplyData data = this.group_trend_data_cache_dic;
            if (data == null)
            {
                return;
            }

            // The first step of overlap loading runs only on the first load of this pack, on the
            // quotation page, for the special chart family.
            if (is_in_quotation_page && is_first_load_cur_pack && this.family == chart_family.special)
            {
                load_all_over_lap_first_step();
            }
            parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
            // Keeps an existing y-axis base value and falls back to pre_close only when the base
            // is NaN; NaN prices below are replaced by this base.
            parent_canvas.axis_y.base_value = double.IsNaN(parent_canvas.axis_y.base_value) ? pre_close : parent_canvas.axis_y.base_value;
            // The collections are cleared before the rebuild so that repeated calls replace the
            // points instead of appending duplicates.
            float_dic.Clear();
            trend_series_data.points.Clear();
            ma_series_data.points.Clear();
            hlz_series_data.points.Clear();
            max_hlz_value = 0;

            // These are per-day accumulators; the loop resets all of them whenever the item's date
            // string changes.
            double sum_transaction_volume = 0;
            double sum_transaction_amount = 0;
            double sum_weighted_price = 0;
            double pre_weight = 0;
            double pre_open_now_volume = 0;
            double pre_voume = 0;
            double pre_amout = 0;
            string last_data_str = "";
            trend_series_data.start_position = double.NaN;
            try
            {
                uint transaction_volume_unit = this._security.profile.volume_unit;

                foreach (TrendReplyDataItem item in data.data)
                {
                    // Day boundaries are found by comparing yyyyMMdd strings with the previous
                    // item. For example, the first item dated the next day resets every sum and
                    // previous value, so each day's averages and deltas start from zero.
                    if (last_data_str != item.date_time.ToString("yyyyMMdd"))
                    {
                        last_data_str = item.date_time.ToString("yyyyMMdd");
                        sum_transaction_volume = 0;
                        sum_transaction_amount = 0;
                        sum_weighted_price = 0;
                        pre_weight = 0;
                        pre_open_now_volume = 0;
                        pre_voume = 0;
                        pre_amout = 0;
                    }

                    // A NaN latest price is drawn at the axis base value, so the line stays
                    // continuous at the reference level.
                    double latest_value = item.field_values[QuoteFields.latest].ValueAs<double>();
                    if (double.IsNaN(latest_value))
                    {
                        latest_value = parent_canvas.axis_y.base_value;
                    }
                    if (latest_value > trend_max)
                        trend_max = latest_value;
                    if (latest_value < trend_min)
                        trend_min = latest_value;
                    trend_series_data.points.Add(new polyline_point(latest_value, item.date_time));

                    // The day's base value comes from mulity_date_list. Without an entry, the
                    // item's own price is used, which gives that point a rise of 0.
                    double mulity_base_value = double.NaN;
                    if (mulity_date_list.ContainsKey(item.date_time.ToString("yyyyMMdd")))
                    {
                        mulity_base_value = mulity_date_list[item.date_time.ToString("yyyyMMdd")];
                    }
                    else
                    {
                        mulity_base_value = latest_value;
                    }
                    double transaction_volume = 0;
                    item.field_values.TryGetValue(QuoteFields.transaction_volume, out FieldValue value1);
                    transaction_volume = value1.ValueAs<double>();
                    // Only this running sum is scaled by the volume unit; transaction_volume
                    // itself stays raw for the averages and deltas below. For example, a
                    // cumulative volume of 5000 with a unit of 100 adds 50.
                    sum_transaction_volume += transaction_volume / transaction_volume_unit;

                    double transaction_amount = 0;
                    item.field_values.TryGetValue(QuoteFields.transaction_amount, out FieldValue value2);
                    transaction_amount = value2.ValueAs<double>();
                    sum_transaction_amount += transaction_amount;

                    double avg_latest = double.NaN;
                    double val_hlz = double.NaN;
                    // The column value is read only for the Shanghai and Shenzhen index markets
                    // and is divided by 100, so 250 becomes 2.5.
                    if (need_hlz)
                    {
                        if (this._security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                        {
                            item.field_values.TryGetValue(QuoteFields.rise_trend, out FieldValue val4);
                            val_hlz = val4.ValueAs<double>();
                            if (!double.IsNaN(val_hlz))
                            {
                                val_hlz = val_hlz / 100.0f;
                            }
                        }
                    }

                    // Push items and history items take separate branches to compute the average,
                    // and the market selects the formula within each branch.
                    if (item.is_push_item)
                    {
                        // is_today stays true, so in each weighted loop below the early break
                        // never fires, and the loop walks every earlier point.
                        bool is_today = true;

                        //标示是否是当日数据 在线的话一定是当日
                        if (this._security.market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.NewThreeBoardIndex))
                        {
                            avg_latest = double.NaN;
                        }
                        else if (is_need_lead_line(this._security))
                        {
                            double lead_index = item.field_values[QuoteFields.lead_index].ValueAs<double>();
                            if (!double.IsNaN(lead_index))
                            {
                                avg_latest = lead_index / 10000.0f + 1f;
                                avg_latest *= mulity_base_value;
                            }
                            else if (ma_series_data.points.Count > 0)
                            {
                                avg_latest = ma_series_data.points[ma_series_data.points.Count - 1].value;
                            }
                            else
                            {
                                avg_latest = double.NaN;
                            }
                        }
                        else if (this._security.market.IsOneOf(Markets.HongkongIndex))
                        {
                            // An amount-weighted average over all earlier points. ma_series_data
                            // has one point fewer than trend_series_data at this moment, so the
                            // loop covers exactly the earlier price points. Each earlier point
                            // must already be in float_dic, which the end of each iteration
                            // guarantees. Example: cumulative amounts 100 and 300 at prices 10 and
                            // 11 give 1000 + 2200 = 3200; a current cumulative amount of 400 at 12
                            // adds 1200, and 4400 / 400 = 11.
                            double sum_latest = 0;
                            double pre = 0;
                            for (int index = 0; index < ma_series_data.points.Count; index++)
                            {
                                if (!is_today)
                                {
                                    if (index == ma_series_data.points.Count - 1)
                                        break;
                                }
                                polyline_point tt = trend_series_data.points[index];
                                double latest = tt.value;
                                double sum_amount = this.float_dic[tt.date_time].sum_transaction_amount;
                                sum_latest += (sum_amount - pre) * latest;
                                pre = sum_amount;
                            }
                            sum_latest += (transaction_amount - pre) * latest_value;
                            // A non-positive weighted sum falls back to the current price.
                            avg_latest = sum_latest > 0 ? (sum_latest / transaction_amount) : latest_value;
                        }
                        else if (this._security.market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures) || this._security.market.IsOneofBonds)
                        {
                            // An exchange-supplied average is preferred; only when it is NaN is
                            // the volume-weighted average rebuilt from the earlier points, in the
                            // same way as the amount-weighted loop above.
                            FieldValue val3 = item.field_values[QuoteFields.index_futures_average];
                            if (!double.IsNaN(val3.ValueAs<double>()))
                            {
                                avg_latest = val3.ValueAs<double>();
                            }
                            else
                            {
                                double sum_latest = 0;
                                double pre = 0;
                                for (int index = 0; index < ma_series_data.points.Count; index++)
                                {
                                    if (!is_today)
                                    {
                                        if (index == ma_series_data.points.Count - 1)
                                            break;
                                    }
                                    polyline_point tt = trend_series_data.points[index];
                                    double latest = tt.value;
                                    double sum_volume = this.float_dic[tt.date_time].sum_transaction_volume;
                                    sum_latest += (sum_volume - pre) * latest;
                                    pre = sum_volume;
                                }
                                sum_latest += (transaction_volume - pre) * latest_value;
                                avg_latest = sum_latest / transaction_volume;
                            }
                        }
                        else if (this._security.market.IsOneOf(Markets.ForeignFutures))
                        {
                            // Same volume-weighted rebuild as the futures fallback, but without an
                            // exchange-supplied average to prefer.
                            double sum_latest = 0;
                            double pre = 0;
                            for (int index = 0; index < ma_series_data.points.Count; index++)
                            {
                                if (!is_today)
                                {
                                    if (index == ma_series_data.points.Count - 1)
                                        break;
                                }
                                polyline_point tt = trend_series_data.points[index];
                                double latest = tt.value;
                                double sum_volume = this.float_dic[tt.date_time].sum_transaction_volume;
                                sum_latest += (sum_volume - pre) * latest;
                                pre = sum_volume;
                            }
                            sum_latest += (transaction_volume - pre) * latest_value;
                            avg_latest = sum_latest / transaction_volume;
                        }
                        else
                        {
                            // Uses the item's cumulative amount divided by its cumulative raw
                            // volume.
                            avg_latest = transaction_amount / transaction_volume;
                        }
                    }
                    else
                    {
                        // History items use running per-day sums such as sum_weighted_price and
                        // pre_weight instead of rescanning earlier points.
                        if (this._security.market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.NewThreeBoardIndex))
                        {
                            avg_latest = double.NaN;
                        }
                        else if (this._security.market.CanSupportLeadIndex)
                        {
                            item.field_values.TryGetValue(QuoteFields.lead_index, out FieldValue lead_index);
                            double lead_index_value = lead_index.ValueAs<double>();
                            try
                            {
                                if (mulity_date_list.ContainsKey(item.date_time.ToString("yyyyMMdd")))
                                {
                                    double basevalue = Convert.ToDouble(mulity_date_list[item.date_time.ToString("yyyyMMdd")]);
                                    avg_latest = lead_index_value / 10000.0f + 1f;
                                    avg_latest *= basevalue;
                                }
                                else
                                {
                                    avg_latest = lead_index_value / 10000.0f + 1f;
                                    avg_latest *= mulity_base_value;
                                }
                            }
                            catch
                            {
                                avg_latest = lead_index_value / 10000.0f + 1f;
                                avg_latest *= mulity_base_value;
                            }
                        }
                        else if (this._security.market == Markets.HongkongIndex)
                        {
                            // Adds the amount traded since the previous item, weighted by the
                            // price; a non-positive price is replaced by the axis base value.
                            // pre_weight then advances to the current cumulative amount, so each
                            // amount is counted once per day.
                            double val1 = this.parent_canvas.axis_y.base_value;
                            double weigh_value = latest_value > 0 ? latest_value : val1;
                            sum_weighted_price += (transaction_amount - pre_weight) * weigh_value;

                            if (double.IsNaN(sum_weighted_price))
                            {
                                avg_latest = double.NaN;
                            }
                            else
                            {
                                avg_latest = sum_weighted_price > 0 ? (sum_weighted_price / transaction_amount) : val1;
                            }
                            pre_weight = transaction_amount;
                        }
                        else if (this._security.market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures) || this._security.market.IsOneofBonds)
                        {
                            // Accumulates the volume-weighted sum even when the exchange average
                            // is used, and pre_weight always advances, so the running sum stays
                            // complete if a later item lacks that average.
                            double val1 = this.parent_canvas.axis_y.base_value;
                            double weigh_value = latest_value > 0 ? latest_value : val1;
                            sum_weighted_price += (transaction_volume - pre_weight) * weigh_value;
                            FieldValue val3 = item.field_values[QuoteFields.index_futures_average];

                            if (!double.IsNaN(val3.ValueAs<double>()))
                            {
                                avg_latest = val3.ValueAs<double>();
                            }
                            else
                            {
                                if (double.IsNaN(sum_weighted_price))
                                {
                                    avg_latest = double.NaN;
                                }
                                else
                                {
                                    avg_latest = sum_weighted_price / transaction_volume;
                                }
                            }
                            pre_weight = transaction_volume;
                        }
                        else if (this._security.market.IsOneOf(Markets.ForeignFutures))
                        {
                            double val1 = this.parent_canvas.axis_y.base_value;
                            double weigh_value = latest_value > 0 ? latest_value : val1;
                            sum_weighted_price += (transaction_volume - pre_weight) * weigh_value;
                            if (double.IsNaN(sum_weighted_price))
                            {
                                avg_latest = double.NaN;
                            }
                            else
                            {
                                avg_latest = sum_weighted_price / transaction_volume;
                            }
                            pre_weight = transaction_volume;
                        }
                        else
                        {
                            // Live trends divide cumulative amount by cumulative volume. History
                            // trends use the average_price field, or, when it is bad, the day's
                            // sums. sum_transaction_volume already holds volume divided by the
                            // unit, and the ratio is divided by the unit again: amount 1000,
                            // volume 500 and unit 100 give (1000 / 5) / 100 = 2.
                            item.field_values.TryGetValue(QuoteFields.average_price, out FieldValue val3);

                            if (!this.is_history_trend)
                            {
                                avg_latest = transaction_amount / transaction_volume;
                            }
                            else if (val3.IsBad)
                            {
                                avg_latest = (sum_transaction_amount / sum_transaction_volume) / this._security.profile.volume_unit;
                            }
                            else
                            {
                                avg_latest = val3.ValueAs<double>();
                                item.field_values.TryGetValue(QuoteFields.latest, out FieldValue val2);
                                // A bad latest field overrides the stored average with the day
                                // base value.
                                if (val2.IsBad)
                                {
                                    avg_latest = mulity_base_value;
                                }
                            }
                        }
                    }
                    if (need_hlz)
                    {
                        // Zero and NaN values add no column. max_hlz_value keeps the largest value
                        // by magnitude with its sign, so -3 replaces 2.
                        if (this._security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex) && !double.IsNaN(val_hlz) && val_hlz != 0)
                        {
                            if (Math.Abs(max_hlz_value) < Math.Abs(val_hlz))
                            {
                                max_hlz_value = val_hlz;
                            }
                            // Columns are based at the axis base value, or at the day base when
                            // that is NaN.
                            double val_value2 = double.IsNaN(this.parent_canvas.axis_y.base_value) ? mulity_base_value : this.parent_canvas.axis_y.base_value;
                            hlz_series_data.points.Add(new column_point(val_value2, val_hlz, item.date_time));
                        }
                    }

                    // A NaN average is still added as a point below, but it leaves the ranges
                    // untouched; valid averages widen the price range as well as the average
                    // range.
                    if (!double.IsNaN(avg_latest))
                    {
                        if (avg_latest > ma_max)
                        {
                            ma_max = avg_latest;
                        }
                        if (avg_latest < ma_min)
                        {
                            ma_min = avg_latest;
                        }
                        if (avg_latest > trend_max)//虽然不是一 日分时的value，实际范围是可能是影响到axis_y的范围
                        {
                            trend_max = avg_latest;
                        }
                        if (avg_latest < trend_min)
                        {
                            trend_min = avg_latest;
                        }
                    }

                    ma_series_data.points.Add(new polyline_point(avg_latest, item.date_time));

                    //涨跌
                    double rise_and_fall = latest_value - mulity_base_value;
                    // Both are measured against the day base: latest 10.5 and base 10 give a rise
                    // of 0.5 and a rise percent of 0.05. A base of 0 makes the percentage infinite
                    // or NaN.
                    double rise_precent = (latest_value - mulity_base_value) / mulity_base_value;
                    // The sum fields store the item's cumulative values. The per-item volume and
                    // amount are differences from the previous item of the same day, so the first
                    // item of a day reports its whole cumulative value.
                    float_item_data fitem = new float_item_data()
                    {
                        date_time = item.date_time,
                        lastest_price = latest_value,
                        average_price = avg_latest,
                        rise_and_fall = rise_and_fall,
                        rise_precent = rise_precent,
                        sum_transaction_amount = transaction_amount,
                        sum_transaction_volume = transaction_volume,
                        transaction_volume = transaction_volume - pre_voume,
                        transaction_amount = transaction_amount - pre_amout
                    };
                    // Advancing these after building the record makes the next item's delta cover
                    // only the interval since this one.
                    pre_voume = transaction_volume;
                    pre_amout = transaction_amount;

                    // For futures and spot markets, position and its change from the previous item
                    // are attached. pre_open_now_volume resets each day, so the day's first
                    // increase equals the whole position.
                    if (this._security.market.IsFutureOrSpot)
                    {
                        FieldValue position = item.field_values[QuoteFields.position];
                        fitem.set_extra_data(QuoteFields.position, position);

                        double current_position = position.ValueAs<double>();
                        double current_position_increase = current_position - pre_open_now_volume;
                        pre_open_now_volume = current_position;
                        fitem.set_extra_data(QuoteFields.position_increase, new FieldValue(current_position_increase));
                    }

                    // Records are keyed by timestamp; an item with a repeated time overwrites the
                    // earlier record.
                    float_dic[item.date_time] = fitem;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            double height = parent_canvas.plot_area.Height;
            // Rows come in pairs of roughly 30 pixels each: a height of 400 gives floor(400 / 60)
            // * 2 = 12 rows, and reset_axis_y_range receives 6. A height below 60 gives 0, which
            // is raised to 1, and integer halving then passes 0.
            row_max = (uint)Math.Floor(height / 2d / 30d) * 2;
            if (row_max < 1) row_max = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);
            // The axis label precision follows the security's price decimals, for example "F2".
            parent_canvas.axis_y.format_string = "F" + this._security.profile.price_decimal.ToString();
            // A percent axis chosen earlier is kept; any other type is reset to the security's
            // default.
            if (parent_canvas.axis_y.show_type != axis_type.percent)
            {
                parent_canvas.axis_y.show_type = this._security.profile.show_info.axis_y_deault_type;
            }
            parent_canvas.axis_x.show_last = true;
            if (_security.market.IsOneOfForeign)
            {
                parent_canvas.axis_x.show_last = false;
            }
            // With no overlaps, or on a full reload, the y range is always recomputed. On a push
            // with overlaps, it is recomputed only when the new extremes leave the current range,
            // so overlays are not rescaled on every tick.
            if (list_over_lap_polyline.Count <= 0)
            {
                reset_axis_y_range(row_max / 2);
            }
            else
            {
                if (is_push == false)
                {
                    reset_axis_y_range(row_max / 2);
                }
                else
                {
                    if (!parent_canvas.axis_y.is_in_range(trend_max) || !parent_canvas.axis_y.is_in_range(trend_min))
                    {
                        reset_axis_y_range(row_max / 2);
                    }
                }
            }

            if (need_hlz)
            {
                if (this._security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                {
                    hlz_series_data = reset_hlz_y_value(hlz_series_data);
                }
            }

            // The series are assigned only when there are no overlaps or the call is a push.
            // Otherwise, on the first special-family load in the quotation page, the overlaps are
            // loaded instead and the series are not assigned in this call.
            if (list_over_lap.Count == 0 || is_push)
            {
                hlz_series.series_data = hlz_series_data;
                parent_canvas.plot_gridlines();
                ma_series.series_data = ma_series_data;
                trend_series.series_data = trend_series_data;
                bid_series.series_data = bid_series_data;

                info_mine_series.series_data = m_info_mine_series_data;
                update_9zhuan_data();
            }
            else
            {
                if (this.is_in_quotation_page && is_first_load && this.family == chart_family.special)
                {
                    is_first_load = false;
                    load_all_over_lap(true);
                }
            }
            ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
            // The top bar reads whatever series_data the series hold now, which may be the earlier
            // data when the assignment above was skipped.
            polyline_series_data av_line = this.trend_series.series_data as polyline_series_data;
            polyline_series_data ma_line = this.ma_series.series_data as polyline_series_data;
            this.UpdateTopBarData(av_line, ma_line);
        }
        /// <summary>
        /// Runs the rebuild first, so the other series in the group read updated data. When this
        /// pack is the main series of a group, each visible TrendBasePack in that group is then
        /// asked to update from it.
        /// </summary>
        public void on_mulity_update_replied(bool is_push)
        {
            mulity_update_replied(is_push);

            if (m_group_manager_id > 0 && this._is_main_serise_in_group)
            {
                GroupGather pack;
                if(ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id,out pack))
                {
                    foreach(var se in pack.all_other_serise)
                    {
                        if (se.parent_chart_navi.IsVisible && se is TrendBasePack)
                        {
                            (se as TrendBasePack).update_request_reply_from_main_series();
                        }
                    }
                }
            }

            // The float window and top bar are refreshed on a full reload, or on a push only in
            // the last minute. The chart widget is searched once and then cached in
            // p_chart_Widget.
            if (!is_push || (is_push && this.is_last_minute()))
            {
                if (p_chart_Widget == null)
                    p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);

                if (p_chart_Widget != null)
                {
                    p_chart_Widget.to_update_float_window();
                }
                polyline_series_data av_line = this.trend_series.series_data as polyline_series_data;
                polyline_series_data ma_line = this.ma_series.series_data as polyline_series_data;
                this.UpdateTopBarData(av_line, ma_line);
            }
        }

        /// <summary>
        /// Unless the security-cast flag is set, the day count returns to 1 and the x axis leaves
        /// multi-day mode. When the flag is set, it is consumed so that the next clear resets
        /// normally. The date bases and caches are dropped, and pending multi-day requests are
        /// cancelled, with null entries skipped.
        /// </summary>
        private void clear_mulity_trend_data()
        {
            if (this._is_from_security_cast == false)
            {
                mulity_day_trend_count = 1;
                parent_canvas.axis_x.is_mulity_trend = false;
            }
            else
            {
                _is_from_security_cast = false;
            }
            mulity_date_list.Clear();

            if (mulity_trend_data_cache_dic != null)
            {
                mulity_trend_data_cache_dic.Clear();
            }
            foreach (var req in list_mulity_requestor)
            {
                req?.Cancel();
            }
        }

        /// <summary>
        /// 集合竞价的值
        /// </summary>
        private void mulity_bid_replyed(Requestor req, ReplyData data)
        {
            // Forwards the call-auction reply unchanged.
            this.on_bid_replied(data);
        }
        private void mulity_bid_push(Subscriptor req, PushData data)
        {
            this.on_bid_push(data);
        }

        /// <summary>
        /// After forwarding the reply, this cancels the instance's requestor field rather than the
        /// req argument.
        /// </summary>
        private void requestor_replied(Requestor req, ReplyData data)
        {
            this.on_replied(data);

            data = null;
            requestor.Cancel();
        }

        private void subscriptor_pushed(Subscriptor sub, PushData data)
        {
            this.on_pushed(data);
        }
        private void subscriptor_pushed2(Subscriptor sub, PushData data)
        {
            this.on_quotation_pushed(data);
        }
        /// <summary>
        /// Stores the time-zone market info for the requested security, then continues the
        /// pre-request chain through do_pre_request.
        /// </summary>
        private void on_pre_replied(Requestor sender, ReplyData e)
        {
            var npack = (e as BlockServerIndustyReplyData);
            var se = (sender.request_args as BlockServerRequestReleatedBlockIdArgs).security;
            time_zone_market_info_service.instance.SaveData(se, npack._data);
            do_pre_request();
        }
        /// <summary>
        /// Order matters: the reply is processed first, then the info request starts, and only then
        /// is the pre-requestor cancelled.
        /// </summary>
        private void pre_requestor_replied(Requestor pre_req, ReplyData data)
        {
            this.on_pre_replied(data);
            info_mine_request_strat();
            pre_req?.Cancel();
        }

        /// <summary>
        /// NaN marks a value that has not been set yet.
        /// </summary>
        private class lap_info
        {
            public double lap_max = double.NaN;
            public double lap_min = double.NaN;
            public double high = double.NaN;
            public double low = double.NaN;
            public double pre = double.NaN;
        }

        /// <summary>
        /// Handles today's reply and sets is_today_replied, so that onreplied1 may trigger the
        /// draw. An empty reply clears and redraws empty series, clears caches, loads overlaps and
        /// returns without touching the day count logic.
        /// </summary>
        private void onreplied9(Requestor req, ReplyData data)
        {
            this.is_today_replied = true;
            TrendReplyData trend_reply = data as TrendReplyData;
            if (trend_reply == null || trend_reply.data_ex == null || trend_reply.data_ex.Count <= 0)
            {
                ma_series_data.points.Clear();
                trend_series_data.points.Clear();
                bid_series_data.points.Clear();
                number_data.points.Clear();

                ma_series.series_data = ma_series_data;
                trend_series.series_data = trend_series_data;
                bid_series.series_data = bid_series_data;
                number_series.series_data = number_data;

                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
                ClearDataCache();
                this.on_update_replied(false);

                this.load_all_over_lap(true);
                req.Cancel();
                return;
            }
            // A missing previous close or settlement is filled in, only when the axis base is
            // known: futures and spot get a settlement, lead-index markets get
            // cansupportIndex_preclose, and others get the axis base.
            if (!trend_reply.data_ex.ContainsKey(QuoteFields.prev_close) && !trend_reply.data_ex.ContainsKey(QuoteFields.pre_settlement) && !double.IsNaN(this.parent_canvas.axis_y.base_value))
            {
                if (this._security.market.IsFutureOrSpot)
                {
                    trend_reply.data_ex[QuoteFields.pre_settlement] = new FieldValue(this.parent_canvas.axis_y.base_value);
                }
                else if (this._security.market.CanSupportLeadIndex)
                {
                    trend_reply.data_ex[QuoteFields.prev_close] = new FieldValue(cansupportIndex_preclose);
                }
                else
                {
                    trend_reply.data_ex[QuoteFields.prev_close] = new FieldValue(this.parent_canvas.axis_y.base_value);
                }
            }
            // The previous close becomes today's base only when today's date is already a key, so
            // mulity_date_list alone defines which days are shown.
            if (trend_reply.data_ex.TryGetValue(QuoteFields.prev_close, out FieldValue pre_close_value))
            {
                double pre_close = pre_close_value.ValueAs<double>();
                if (trend_reply.data.Count > 0)
                {
                    string key_today = trend_reply.data[0].date_time.ToString("yyyyMMdd");
                    if (mulity_date_list.ContainsKey(key_today))
                    {
                        mulity_date_list[key_today] = pre_close;
                    }
                }
            }

            // For a group's main series, the first reply becomes the cache object itself; later
            // replies append their items and replace data_ex.
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                if (group_trend_data_cache_dic == null)
                {
                    group_trend_data_cache_dic = trend_reply;
                }
                else
                {
                    foreach(var av in trend_reply.data)
                    {
                        group_trend_data_cache_dic.data.Add(av);
                    }

                    group_trend_data_cache_dic.data_ex = trend_reply.data_ex;
                }
            }

            // Stored once under "0". For a pack that is not a group main series, this is whatever
            // the field holds, possibly null.
            if (!mulity_trend_data_cache_dic.Keys.Contains("0"))
            {
                mulity_trend_data_cache_dic.Add("0", group_trend_data_cache_dic);
            }

            // mulity_replied_count counts only earlier-day replies, so the draw waits for count -
            // 1 of them. With 3 days, the draw happens once 2 earlier days have replied. If
            // today's reply arrives last, this line triggers the draw; otherwise onreplied1 does.
            if (mulity_replied_count == this.mulity_day_trend_count - 1 || mulity_replied_count == mulity_date_list.Count - 1)
            {
                this.update_and_draw_mulity_once();
            }
            data = null;
            req.Cancel();
        }
        /// <summary>
        /// Links the two reply handlers: the draw check in onreplied1 runs only after today's reply
        /// has arrived.
        /// </summary>
        bool is_today_replied = false;
        /// <summary>
        /// Incremented by every earlier-day reply, including empty ones.
        /// </summary>
        int mulity_replied_count = 0;
        /// <summary>
        /// Handles one earlier day's reply. An empty reply is counted but returns before the draw
        /// check, so it cannot trigger the draw itself.
        /// </summary>
        private void onreplied1(Requestor req, ReplyData data1)
        {

            TrendReplyData trend_reply = data1 as TrendReplyData;
            mulity_replied_count++;
            if (trend_reply.data.Count == 0)
            {
                return;
            }
            // Only a group's main series caches replies. Each reply is stored by the date of its
            // first item, and a repeated date is ignored.
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                var list_key = mulity_trend_data_cache_dic.Keys;
                if (!list_key.Contains(trend_reply.data[0].date_time.ToString("yyyyMMdd")))
                {
                    mulity_trend_data_cache_dic.Add(trend_reply.data[0].date_time.ToString("yyyyMMdd"), trend_reply);
                }
                if (trend_reply.data_ex.TryGetValue(QuoteFields.full_code, out FieldValue code_value))
                {
                    // A reply whose full_code does not contain this security's code returns here,
                    // after the date cache but before the per-security cache, the cancel and the
                    // draw check.
                    if (!code_value.ValueAs<string>().Contains(this.security.code.ToString()))
                    {
                        return;
                    }
                }
                if (!seucrity_to_mulity_trend_dic.Keys.Contains(this.security))
                {
                    seucrity_to_mulity_trend_dic.Add(security, new Dictionary<string, TrendReplyData>());
                }
                var list_key_s = seucrity_to_mulity_trend_dic[security].Keys;
                if (!list_key_s.Contains(trend_reply.data[0].date_time.ToString("yyyyMMdd")))
                {
                    seucrity_to_mulity_trend_dic[security].Add(trend_reply.data[0].date_time.ToString("yyyyMMdd"), trend_reply);
                }
                // The reply's previous close becomes both pre_close and the axis base, and it also
                // becomes the base for its date when that date is listed.
                if (trend_reply.data_ex.TryGetValue(QuoteFields.prev_close, out FieldValue pre_close_value))
                {
                    this.pre_close = pre_close_value.ValueAs<double>();
                    this.parent_canvas.axis_y.base_value = pre_close;
                    if (trend_reply.data.Count > 0)
                    {
                        string key_today = trend_reply.data[0].date_time.ToString("yyyyMMdd");
                        if (mulity_date_list.ContainsKey(key_today))
                        {
                            mulity_date_list[key_today] = this.pre_close;
                        }
                    }
                }
                // A new container is created rather than reusing the reply. Items are appended in
                // arrival order, and no sorting is done here, so the day resets in
                // mulity_update_replied follow that order.
                if (group_trend_data_cache_dic == null)
                {
                    group_trend_data_cache_dic = new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue>());
                    foreach (var av in trend_reply.data)
                    {
                        group_trend_data_cache_dic.data.Add(av);
                    }
                }
                else
                {
                    foreach (var av in trend_reply.data)
                    {
                        group_trend_data_cache_dic.data.Add(av);
                    }
                }
            }
            data1 = null;
            req?.Cancel();
            // The draw is triggered here only when today's reply came first; the day count
            // condition matches onreplied9.
            if (is_today_replied)
            {
                if (mulity_replied_count == this.mulity_day_trend_count - 1 || mulity_replied_count == mulity_date_list.Count - 1)
                {
                    this.update_and_draw_mulity_once();
                }
            }
        }

    }

    /// <summary>
    /// One record per timestamp, shown by the float window and filled by mulity_update_replied.
    /// </summary>
    public class float_item_data
    {
        public DateTime date_time;
        public double lastest_price;
        public double rise_and_fall;
        public double rise_precent;
        public double average_price;
        public double sum_transaction_volume;
        public double sum_transaction_amount;
        public double transaction_volume;
        public double transaction_amount;

        /// <summary>
        /// Allocated on the first set, so records without extra fields carry no dictionary.
        /// </summary>
        private Dictionary<Field, FieldValue> _extra_data;
        /// <summary>
        /// Adds or overwrites one field and returns the same record, so calls can be chained.
        /// </summary>
        public float_item_data set_extra_data(Field key, FieldValue value)
        {
            if (this._extra_data == null) this._extra_data = new Dictionary<Field, FieldValue>();
            this._extra_data[key] = value;

            return this;
        }

        /// <summary>
        /// Returns FieldValue.bad_value when nothing was set or the key is absent, never null from
        /// this method.
        /// </summary>
        public FieldValue get_extra_data(Field key)
        {
            FieldValue value;
            if (this._extra_data == null || !this._extra_data.TryGetValue(key, out value)) return FieldValue.bad_value;
            return value;
        }
    }


}
