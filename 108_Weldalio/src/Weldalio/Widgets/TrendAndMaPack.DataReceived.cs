/*
 * Updates one overlay security's intraday polyline from a pushed quote, then refreshes the shared
 * percent axis and the rise label for that security. The push's OverlapUserData supplies the code
 * mapping, the date list and the series that get edited, and list_over_lap_polyline supplies each
 * overlay's base value. The latest price is turned into a ratio against that base value and may
 * widen both y axes symmetrically before every overlay's bounds are recomputed. The quote time is
 * then snapped to a minute on the x axis and written into the series, replacing a point with the
 * same time or appending a new one.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.DataModel;
using System.Collections.Generic;
using Weldalio.Core.Protocols;
using System.Linq;
using linse_info = Weldalio.Widgets.TrendAndMaPack.lap_info;

namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        partial void data_received_cb_extend1( DataPushJob push_job, DataResponse data1, bool is_auction)
        {
            try
            {
                // Only pushes that carry OverlapUserData are handled; any other user data ends the
                // call.
                OverlapUserData udata1 = push_job.user_data as OverlapUserData;

                if (udata1 == null)
                {
                    return;
                }
                code_to_name c2n = udata1.ctn;
                List<DateTime> date_times = udata1.date_times;
                linse_info linfo = udata1.linfo;
                polyline_series_data series_data = udata1.series_data;

                // Left with default values unless exchange time is shown, in which case the
                // security's time zone and daylight settings are applied when the push is
                // converted.
                ConvertTimeArg time_arg = new ConvertTimeArg();
                if (_showExchangeTime)
                {
                    time_arg.TimeZoneConvert = time_zone_market_info_service.instance.get_time_zone(_security);
                    time_arg.IsDayLightConvert = time_zone_market_info_service.instance.get_time_daylights(_security);
                }

                var v2 = new TrendPushDataV2(data1 as DataResponseV2, time_arg);
                // The push must hold at least one row and belong to the same full code as this
                // overlay.
                if (v2.data.Count == 0 || c2n._se != v2.FullCode)
                {
                    return;
                }

                var series_data_data = v2.data[0];
                double latest_price1 = series_data_data.field_values[QuoteFields.latest].ValueAsDouble();

                // A latest price that is NaN, zero or double.MinValue counts as no price, so
                // nothing is drawn.
                if (double.IsNaN(latest_price1) || latest_price1 == 0 || latest_price1 == double.MinValue)
                {
                    return;
                }

                double base_date_matching_value = 0;
                // If several overlays share the code, the last match supplies the base value.
                foreach (var list_over_lap_polyline1 in list_over_lap_polyline)
                {
                    if (list_over_lap_polyline1.security == c2n._se)
                    {
                        base_date_matching_value = list_over_lap_polyline1.base_value;
                    }
                }
                // A zero base would divide by zero in the ratio below and in the percent label.
                if (base_date_matching_value == 0)
                {
                    return;
                }
                double max_temp = Math.Abs(base_date_matching_value - latest_price1);
                double max_temp1 = Math.Abs(base_date_matching_value - latest_price1);
                double max_temp2 = Math.Max(max_temp, max_temp1);


                bool needReplot = false;
                foreach (var it in list_over_lap_polyline)
                {
                    // A bound still at -1 marks an overlay that has never been scaled, which
                    // forces a rescale even if the range does not grow.
                    if (it.series.over_lap_y_max == -1 || it.series.over_lap_y_min == -1)
                    {
                        needReplot = true;
                        break;
                    }
                }
                // Current half-range of the percent axis, taken from its first range, or 0 when
                // there is none.
                double max_y_range = (parent_canvas.axis_ya != null && parent_canvas.axis_ya.ranges.Count > 0) ? parent_canvas.axis_ya.ranges[0].max : 0;
                // Example: base 10 and latest 10.5 give a ratio of 0.5 / 10 = 0.05.
                double max_temp3 = max_temp2 / base_date_matching_value;
                var y_real_max_range_temp = Math.Max(max_y_range, max_temp3);
                // Rescales only outside auction, and only when the new ratio exceeds the current
                // range or some overlay is unscaled.
                if (parent_canvas.axis_ya != null && parent_canvas.axis_ya.ranges.Count > 0 && (y_real_max_range_temp > max_y_range || needReplot) && !is_auction)
                {
                    // With axis_y base 10 and ratio 0.05 the price axis becomes 9.5 to 10.5, with
                    // the max rounded up and the min rounded down to three decimals.
                    double y_real_max = parent_canvas.axis_y.base_value * (1 + y_real_max_range_temp);
                    y_real_max = Math.Ceiling(y_real_max * 1000) / 1000;
                    double y_real_min = parent_canvas.axis_y.base_value * (1 - y_real_max_range_temp);
                    y_real_min = Math.Floor(y_real_min * 1000) / 1000;

                    parent_canvas.axis_y.set_single_range(y_real_min, y_real_max);
                    // Rounded up to four decimals, so 0.04321 becomes 0.0433 and the percent axis
                    // is ±0.0433.
                    y_real_max_range_temp = Math.Ceiling(y_real_max_range_temp * 10000) / 10000;
                    parent_canvas.axis_ya.set_single_range(-y_real_max_range_temp, y_real_max_range_temp);

                    parent_canvas.axes.replot();

                    // These assignments come after replot, so any work their setters do sees the
                    // new axis ranges.
                    this.ma_series.series_data = this.ma_series_data;
                    this.trend_series.series_data = this.trend_series_data;

                    bid_series.series_data = bid_series_data;
                    bid_kcb_Series.series_data = bid_kcb_Series_data;
                }

                // Each overlay's bounds use its own base value with the shared ratio, which also
                // clears the -1 markers checked above.
                foreach (var over_lap_polyline in list_over_lap_polyline)
                {
                    over_lap_polyline.series.over_lap_y_max = over_lap_polyline.base_value * (1 + y_real_max_range_temp);
                    over_lap_polyline.series.over_lap_y_min = over_lap_polyline.base_value * (1 - y_real_max_range_temp);
                }

                DateTime udate_time;
                DateTime date_time;
                // When IsNewTime holds, the seconds are dropped and a minute is added, so 09:31:45
                // becomes 09:32; at minute 1, a time missing from the x axis falls back to the
                // minute itself.
                if (time_zone_market_info_service.instance.IsNewTime(c2n._se))
                {
                    udate_time = series_data_data.date_time.AddSeconds(-series_data_data.date_time.Second);
                    date_time = udate_time.AddMinutes(1);
                    if (date_time.Minute == 1 && parent_canvas.axis_x.value_to_index(date_time) < 0)
                    {
                        date_time = date_time.AddMinutes(-1);
                    }
                }
                else
                {
                    udate_time = series_data_data.date_time.AddSeconds(-series_data_data.date_time.Second);
                    date_time = udate_time;
                }

                // Times that are not an x-axis scale are dropped.
                if (!parent_canvas.axis_x.get_scales().Contains(date_time))
                {
                    return;
                }

                DateTime repleace_time = DateTime.MinValue;
                foreach (var key in float_dic)
                {
                    if (key.Key < date_time && key.Key > repleace_time)
                    {
                        repleace_time = key.Key;
                    }
                }
                bool is_null = true;
                var tmep4 = overlap_value_to_ratio(date_time, date_times);

                // When the time cannot be placed among the overlay dates, the update goes to the
                // last existing point; it stops if the code's polyline has no points.
                if (tmep4 == -1)
                {
                    if ((c2n.data.series_data as polyline_series_data).points.Count == 0)
                    {
                        return;
                    }
                    date_time = series_data.points[(series_data.points.Count - 1)].date_time;
                }

                // An existing point at this time is overwritten in place; otherwise a new point is
                // appended.
                foreach (var points in series_data.points)
                {
                    if (points.date_time == date_time)
                    {
                        points.value = series_data_data.field_values[QuoteFields.latest].ValueAsDouble();
                        is_null = false;
                        break;
                    }
                }
                if (is_null)
                {
                    series_data.points.Add(new polyline_point(series_data_data.field_values[QuoteFields.latest].ValueAsDouble(), date_time));


                }
                // Outside auction, the edited series is handed to every overlay polyline with this
                // code.
                if (!is_auction)
                {
                    foreach (var list_over_lap_polyline1 in list_over_lap_polyline)
                    {
                        if (list_over_lap_polyline1.security == c2n._se)
                        {
                            list_over_lap_polyline1.series.series_data = series_data;
                        }
                    }
                }
                double last = series_data.points[series_data.points.Count - 1].value;
                if (base_date_matching_value != 0)
                {
                    // Percent change from base: a last price of 10.5 on base 10 gives 5.00, shown
                    // as " +5.00%" after the sign and left padding to seven characters.
                    double result = (last - base_date_matching_value) / base_date_matching_value * 100;
                    String showStr = result.ToString("F2") + "%";

                    if (result > 0)
                    {
                        showStr = "+" + showStr;
                    }
                    showStr = showStr.PadLeft(7);

                    // The label is pushed only when the cross line is hidden, on the last minute,
                    // or when the mouse is outside the chart grid.
                    if (!parent_canvas.mask.is_show_cross_line || is_last_minute() || p_chart_Widget.is_out_chart_grid(Mouse.GetPosition(p_chart_Widget)))
                    {
                        OverLapRiseInvoke("【" + c2n._name + "】", last.ToString("F2"), showStr, c2n.color_index, c2n._se);
                    }

                    // The base value is kept on the code mapping only for single-day trends.
                    if (mulity_day_trend_count == 1)
                    {
                        c2n.base_value = base_date_matching_value;
                    }
                }

            }
            catch (Exception)
            {
            }
        }
    }

}
