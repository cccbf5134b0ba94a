using Weldalio.Core;
using Weldalio.Sdk;
using System;

// The trend pack's multi-day redraw, which its partials and the chart group call
// (on_mulity_update_replied, mulity_update_replied), as TradeTrendAndMaPack's same members do it.
namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack
    {
        /// <summary>
        /// Multi-day version of update_replied over the cached days. The running totals restart at each
        /// new date, so averages and per-minute volumes do not carry across days; changes are taken
        /// against each day's own previous close, or the price itself when that day has none.
        /// </summary>
        internal void mulity_update_replied(bool is_push)
        {
            TrendReplyData trend_replied = group_trend_data_cache_dic;
            if (trend_replied == null || trend_replied.data == null)
                return;

            parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());
            parent_canvas.axis_y.base_value = double.IsNaN(parent_canvas.axis_y.base_value) ? this.pre_close : parent_canvas.axis_y.base_value;

            this.float_dic.Clear();
            this.trend_series_data.points.Clear();
            this.ma_series_data.points.Clear();

            double sum_transaction_volume = 0d, sum_transaction_amount = 0d;
            double last_volume = 0d, last_amount = 0d;
            string day = "";
            trend_series_data.start_position = double.NaN;
            uint count_per_unit = _security.Market.Info.ShareCountPerUnit;

            foreach (var item in trend_replied.data)
            {
                string item_day = item.date_time.ToString("yyyyMMdd");
                if (day != item_day)
                {
                    day = item_day;
                    sum_transaction_volume = sum_transaction_amount = 0d;
                    last_volume = last_amount = 0d;
                }
                var values = item.field_values;
                values.TryGetValue(QuoteFields.latest, out FieldValue latest_value);
                double latest = latest_value.ValueAsDouble();
                if (double.IsNaN(latest))
                    latest = parent_canvas.axis_y.base_value;
                trend_max = Math.Max(trend_max, latest);
                trend_min = Math.Min(trend_min, latest);
                this.trend_series_data.points.Add(new polyline_point(latest, item.date_time));

                double day_close = mulity_date_list.TryGetValue(item_day, out double close) ? close : latest;

                values.TryGetValue(QuoteFields.transaction_volume, out FieldValue volume_value);
                double vol = volume_value.ValueAsDouble();
                sum_transaction_volume += vol / count_per_unit;
                values.TryGetValue(QuoteFields.transaction_amount, out FieldValue amount_value);
                double amm = amount_value.ValueAsDouble();
                sum_transaction_amount += amm;

                double average_price;
                // A pushed item's average is its own amount over its own volume; a minute with no
                // price takes its day's previous close.
                if (is_push)
                {
                    average_price = amm / vol;
                }
                else if (!values.TryGetValue(QuoteFields.average_price, out FieldValue average_value) || average_value.IsBad)
                {
                    average_price = sum_transaction_amount / sum_transaction_volume / count_per_unit;
                }
                else
                {
                    average_price = latest_value.IsBad ? day_close : average_value.ValueAsDouble();
                }
                if (!double.IsNaN(average_price))
                {
                    ma_max = Math.Max(ma_max, average_price);
                    ma_min = Math.Min(ma_min, average_price);
                    trend_max = Math.Max(trend_max, average_price);
                    trend_min = Math.Min(trend_min, average_price);
                }
                this.ma_series_data.points.Add(new polyline_point(average_price, item.date_time));

                this.float_dic[item.date_time] = new float_item_data
                {
                    date_time = item.date_time,
                    lastest_price = latest,
                    average_price = average_price,
                    position = values.ContainsKey(QuoteFields.position) ? values[QuoteFields.position].ValueAsDouble() : double.NaN,
                    rise_and_fall = latest - day_close,
                    rise_precent = (latest - day_close) / day_close,
                    sum_transaction_amount = amm,
                    sum_transaction_volume = vol,
                    transaction_volume = vol - last_volume,
                    transaction_amount = amm - last_amount
                };
                last_volume = vol;
                last_amount = amm;
            }

            row_max = ((uint)Math.Floor(parent_canvas.plot_area.Height / 2.0 / 30.0)) * 2;
            if (row_max < 1)
                row_max = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);
            parent_canvas.axis_y.format_string = "F" + _security.GetCodeDecimal().ToString();
            parent_canvas.axis_y.show_type = _security.Market.Info.DefaultAxisYType;
            parent_canvas.axis_x.show_last = true;
            reset_axis_y_range(row_max / 2);

            ma_series.series_data = ma_series_data;
            trend_series.series_data = trend_series_data;
            if (this.p_chart_Widget != null)
                this.p_chart_Widget.to_update_float_window();
            UpdateTopBarData(trend_series.series_data as polyline_series_data, ma_series.series_data as polyline_series_data);
        }

        /// <summary>Redraws the days, then lets the group's other visible trend panes take them from this main series.</summary>
        public void on_mulity_update_replied(bool is_push)
        {
            mulity_update_replied(is_push);
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather golf_dict = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out golf_dict))
                {
                    foreach (var i in golf_dict.all_other_serise)
                    {
                        if (i.parent_chart_navi.IsVisible && i is TrendBasePack)
                        {
                            (i as TrendBasePack).update_request_reply_from_main_series(is_push, true);
                        }
                    }
                }
            }
        }
    }
}
