/*
 * Draws one column series of per-minute traded volume for a pack in a chart group, computed from
 * the cumulative volume totals that the group's main series has already cached.
 * update_pre_request_reply_from_main_series lays out the y axis once the main series holds
 * pre-request data. update_request_reply_from_main_series then copies the main series' x scales,
 * turns the cached totals into per-minute increments and sets the y range from zero to the largest
 * bar. Both look the group up in the ChartGroupManager singleton by m_group_manager_id, so nothing
 * is drawn until that id is registered there with a main series. When the main series reports the
 * EAft trading state, a starting total is first requested from the data center.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Service;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    class USABeforeAndAfterVolumPack : TrendBasePack
    {
        public override string display_name { get => "美股盘前后成交量"; set { } }
        public override string pack_name { get => "美股盘前后成交量"; set { } }

        /// <summary>
        /// Added to parent_canvas in the constructor and given volumeSeriesData as its data again
        /// on every update.
        /// </summary>
        column_series volumeSeries = new column_series();
        public column_series_data volumeSeriesData = new column_series_data();
        /// <summary>
        /// Running cumulative total that each bar is measured against; every update resets it to
        /// zero, or to the fetched EAft starting total, before the loop.
        /// </summary>
        double lastVolume;

        /// <summary>
        /// is_main_series_in_group and group_manager_id are only stored here; the group id is the
        /// key later used to find the main series whose caches this pack reads.
        /// </summary>
        public USABeforeAndAfterVolumPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;
            parent_canvas.add_series(volumeSeries, true);

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
        }

        /// <summary>
        /// 按分钟合并数据，并将时间的秒数清零
        /// </summary>
        private List<TrendReplyDataItem> DataClean(List<TrendReplyDataItem> source)
        {
            // Keeps, of each run of consecutive items in the same minute, only the last one and
            // truncates its seconds. Items at 9:30:10, 9:30:50 and 9:31:05 give 9:30:50 shown as
            // 9:30:00 and 9:31:05 shown as 9:31:00. The kept items are the same objects as in
            // source, so their times change in place.
            List<TrendReplyDataItem> res = new List<TrendReplyDataItem>();
            int count = source.Count;
            if (count <= 1)
            {
                // With zero or one item the list comes back as is, and a single item keeps its
                // seconds.
                return source;
            }

            for (int i = 0; i < count - 1; i++)
            {
                var a = source[i].date_time;
                var ts = a.AddSeconds(-source[i].date_time.Second);
                var b = source[i + 1].date_time;
                var _ts = b.AddSeconds(-source[i + 1].date_time.Second);

                // Only neighbours are compared, so two items of one minute separated by an item of
                // another minute are both kept.
                if (ts != _ts)
                {
                    res.Add(source[i]);
                    res[res.Count - 1].date_time = res[res.Count - 1].date_time.AddSeconds(-res[res.Count - 1].date_time.Second);
                }
            }

            //保留最后的数据
            // The loop never looks at the last item, which is always the last one of its minute,
            // so it is added here.
            res.Add(source[count - 1]);
            res[res.Count - 1].date_time = res[res.Count - 1].date_time.AddSeconds(-res[res.Count - 1].date_time.Second);
            return res;
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it; in the EAft case the canvas is updated
        /// only after the request below completes. Any exception inside the try, including one from
        /// the awaited request, is caught and dropped.
        /// </summary>
        public async override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            try
            {
                Weldalio.Widgets.GroupGather value = null;
                if (Weldalio.Widgets.ChartGroupManager.get_instance()
                    .m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out value))
                {
                    if (value.main_serise == null)
                        return;

                    // A main series that is not a TrendBasePack makes this cast null, and the
                    // member access then throws into the catch at the end.
                    TrendReplyData trendData = (value.main_serise as TrendBasePack).group_trend_data_cache_dic;

                    volumeSeriesData.points.Clear();
                    volumeSeries.series_data = volumeSeriesData;
                    // With no usable trend the series is left empty and only the axes follow the
                    // main series; the finally still ends edit mode after the return.
                    if (trendData == null || trendData.IsBad())
                    {
                        this.volumeSeriesData.points.Clear();
                        parent_canvas.BeginEditMode();
                        try
                        {
                            volumeSeries.series_data = volumeSeriesData;
                            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                            //获取模式
                            parent_canvas.axis_x.set_scales((value.main_serise as TrendBasePack).trend_asix_scales);
                            parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());

                            return;
                        }
                        finally
                        {
                            parent_canvas.EndEditMode();
                        }
                    }



                    parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                    parent_canvas.axis_x.set_scales((value.main_serise as TrendBasePack).trend_asix_scales);

                    lastVolume = 0;

                    // In the EAft state today's trend is requested with only transaction_volume,
                    // and the cumulative volume of its second-to-last item becomes the starting
                    // total, so the first bar is the increase over it rather than the whole total.
                    // NaN or either double extreme resets it to zero.
                    if ((value.main_serise as IUSATradingStateSettable).UsaTradingState == USATradingState.EAft)
                    {
                        var results = await DataCenterExtension.RequestTrendV2(Weldalio.Sdk.NewProtocol.DataCenter, _security,
                            "0", //返回0日，即今日的分时
                            new HashSet<QuoteField>() { QuoteFields.transaction_volume });

                        var timeConvert = Helpers.GetTimeConvertArg(_security, false, _security);
                        var trend_trend = new TrendReplyData(results, timeConvert);

                        if (trend_trend != null && !trend_trend.IsBad() && trend_trend.data.Count>=2 && trend_trend.data[ trend_trend.data.Count - 2].field_values.TryGetValue(QuoteFields.transaction_volume, out var fv))
                        {
                            lastVolume = fv.ValueAsDouble();
                            if (double.IsNaN(lastVolume) || lastVolume == double.MaxValue || lastVolume == double.MinValue)
                            {
                                lastVolume = 0;
                            }
                        }
                    }

                    volumeSeriesData.points.Clear();
                    foreach (TrendReplyDataItem item in DataClean(trendData.data))
                    {

                        double currenttransaction_volume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                        // Bars are differences of cumulative totals. Totals 100, 150, NaN, 230
                        // from a zero start give 100, 50, NaN and 80, since the NaN minute leaves
                        // lastVolume at 150.
                        double volume = currenttransaction_volume - lastVolume;

                        if (double.IsNaN(currenttransaction_volume) == false)
                        {
                            lastVolume = currenttransaction_volume;
                        }
                        double close_price = item.field_values[QuoteFields.latest].ValueAsDouble();
                        // A minute without volume leaves lastVolume at the last known total, so
                        // the next bar is only the increase since then. A NaN difference with a
                        // known current value falls back to that value.
                        if (double.IsNaN(currenttransaction_volume) == false && double.IsNaN(volume))
                        {
                            volume = lastVolume;
                        }


                        volumeSeriesData.points.Add(new column_point(0, volume, item.date_time, close_price));
                    }

                    // The y range runs from zero to the largest bar, and unit_scale is taken from
                    // the market's share count per unit only when the security is valid.
                    parent_canvas.axis_y.show_base_zero = false;
                    double max = volumeSeriesData.get_max();

                    if (Security.IsNullOrBad(_security) == false)
                    {
                        parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                    }

                    parent_canvas.axis_y.set_single_range(0d, max);

                    parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());

                    // Attaching the data is bracketed by BeginEditMode and EndEditMode, and the
                    // finally ends edit mode even if the assignment throws.
                    parent_canvas.BeginEditMode();
                    try
                    {
                        volumeSeries.series_data = volumeSeriesData;
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }
                }
            }
            catch (Exception e){ }
        }

        /// <summary>
        /// Both overloads return null, so the pack gives no summary for a mouse position or a time.
        /// </summary>
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }

        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {

            return null;
        }

        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            Weldalio.Widgets.GroupGather value = null;
            if (Weldalio.Widgets.ChartGroupManager.get_instance()
                .m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out value))
            {
                if (value.main_serise == null)
                    return;
                Dictionary<Field, FieldValue> group_pre_request_cache_dic = (value.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;

                if (group_pre_request_cache_dic != null && group_pre_request_cache_dic.Count > 0)
                {
                    // Label count is twice the number of whole 60-pixel bands in the plot height,
                    // so it is even: a height of 200 gives floor(200/2/30) = 3, times 2 = 6; below
                    // 60 pixels the 0 is raised to 1.
                    uint cal_count = (uint)Math.Floor((double)parent_canvas.plot_area.Height / 2 / 30) * 2;
                    if (cal_count < 1)
                        cal_count = 1;

                    parent_canvas.axes.y_ratios = Misc.average_layout(cal_count);
                    parent_canvas.grid_lines.y_ratios = Misc.average_layout(cal_count);
                    parent_canvas.axis_y.format_string = "F0";
                    if (Security.IsNullOrBad(_security) == false)
                    {
                        parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                    }

                    this.parent_canvas.axis_x.family = this.family;
                    // The secondary y axis is pointed at the volume series' own y axis, and
                    // auction_max is cleared to NaN; this pack has no auction series to bound it.
                    this.parent_canvas.axis_ya = this.volumeSeries.parent_canvas.axis_y;
                    this.parent_canvas.axis_ya.auction_max = double.NaN;

                    parent_canvas.axis_x.show_last = true;
                }
            }
        }
    }
}
