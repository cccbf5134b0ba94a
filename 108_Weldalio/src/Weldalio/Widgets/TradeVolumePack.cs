/*
 * Draws a volume column chart on a trade-time axis for a pack that follows the main series of its
 * chart group. update_pre_request_reply_from_main_series sets the y range from the main series'
 * cached pre-request transaction volume. update_request_reply_from_main_series rebuilds all
 * columns from the main series' cached trade history, copying its x scales and multi-day settings.
 * Two canvas handlers recompute the y divisions and replot after resizes, sharing a flag that
 * marks the first sized layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk;
using System.Windows;

namespace Weldalio.Widgets
{
    public class TradeVolumePack : TradeTrendBasePack
    {
        public bool is_need_bid = false;
        private double last_volume = 0;
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }
        public override string pack_name { get { return "成交量"; } set { } }
        public override string display_name { get { return "成交量"; } set { } }
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { QuoteFields.transaction_volume };
        private readonly List<Field> request_fields = new List<Field>() { QuoteFields.transaction_volume };
        private readonly List<Field> subscription_fields = new List<Field>() { QuoteFields.transaction_volume };

        private column_series volume_series = new column_series();
        private column_series_data volume_series_data = new column_series_data();

        public uint grid_line_y_ratio_count = 3;
        public uint grid_line_x_ratio_count = 8;
        public uint axex_x_ratio_count = 8;

        /// <summary>
        /// Sets the y axis to show units and a zero base and the x axis to the trade_time family
        /// before adding the column series; the group id and role are stored for the later lookup
        /// of the main series.
        /// </summary>
        public TradeVolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;              
            parent_canvas.axis_x.family = Weldalio.Sdk.chart_family.trade_time;
           
            parent_canvas.add_series(volume_series, true);
            parent_canvas.ranctange.DrawBrushKey = BrushKeys.T3;
            m_group_manager_id = group_manager_id;

            _is_main_serise_in_group = is_main_series_in_group;

            volume_series.family = Weldalio.Sdk.chart_family.trade_time;
            // Captured by both handlers: visibility changes are ignored until a resize while
            // visible has run once, so axis counts are not computed from an unsized plot.
            bool is_size_init = false;

            this.parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if (!is_size_init)
                    return;

                if ((bool)e.NewValue)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };
        }

        public override void DoThemeColorChanged()
        {
            volume_series.DoThemeColorChanged();
        }

        /// <summary>
        /// Empties the shared column data and reassigns it, so the series redraws with no columns.
        /// </summary>
        public void ClearSeries()
        {            
            volume_series_data.points.Clear();
            volume_series.series_data = volume_series_data;         
        }

       
        /// <summary>
        /// Needs a registered group whose main series is a TradeTrendBasePack with a non-empty
        /// pre-request cache that holds transaction_volume. The y range runs from 0 to that value,
        /// and labels use whole numbers scaled by the market's shares per unit when the security is
        /// valid.
        /// </summary>
        public override void update_pre_request_reply_from_main_series()
        {
            GroupGather groupGather;

            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out groupGather))
            {
                if (groupGather.main_serise == null)
                {
                    return;
                }

                var group_trend_pre_request_cache_dic = (groupGather.main_serise as TradeTrendBasePack).group_trend_pre_request_cache_dic;                

                if (group_trend_pre_request_cache_dic != null && group_trend_pre_request_cache_dic.Count > 0)
                {
                    var values = group_trend_pre_request_cache_dic;
                    parent_canvas.axis_y.set_single_range(0, values[QuoteFields.transaction_volume].ValueAsDouble());

                    cal_y_axis_count();
                    parent_canvas.axis_y.format_string = "F0";

                    if (!Security.IsNullOrBad(_security))
                    {
                        parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                    }
                    parent_canvas.axis_x.family = this.family;
                    parent_canvas.axis_ya = this.volume_series.parent_canvas.axis_y;
                    parent_canvas.axis_x.show_last = true;
                }
            }
        }

        /// <summary>
        /// An empty session collection is replaced by a fixed one built from four field strings, so
        /// the x axis always gets a session layout; it is applied with an empty date list, and then
        /// the grid lines and axes are redrawn.
        /// </summary>
        public void ResetAxisWidthSesssion(TradeTimeSpanCollection trade_time_spans)
        {
            if (trade_time_spans.Count <= 0)
            {
                trade_time_spans = TradeTimeSpanCollectionHelper.FromFieldStrings(new string[] { "201707050915", "201707051130",
                   "201707051300", "201707051500" });
            }
            parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(new List<DateTime>(), trade_time_spans);
            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();

        }

        /// <summary>
        /// Returns without touching the chart when the main series has no cached history items.
        /// </summary>
        public override void update_request_reply_from_main_series()
        {
            GroupGather groupGather;

            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out groupGather))
            {
                if (groupGather.main_serise == null)
                {
                    return;
                }

                TradeHistoryReplyData group_trend_data_cache_dic = (groupGather.main_serise as TradeTrendBasePack).group_trend_data_cache_dic;

                if (group_trend_data_cache_dic == null || group_trend_data_cache_dic.data == null || group_trend_data_cache_dic.data == null || group_trend_data_cache_dic.data.Count <= 0)
                    return;

                // The columns and y range are cleared and the grid lines and axes redrawn first,
                // so old bars are not left showing while the new scales are applied.
                volume_series_data.points.Clear();
                volume_series.series_data = volume_series_data;

                parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();

                // The x axis takes the main series' axis scales, so columns line up with its
                // points; the casts assume a TradeTrendAndMaPack main series.
                parent_canvas.axis_x.set_trading_session_collection_by_date_list(groupGather.main_serise.parent_canvas.axis_x.get_scales());
                parent_canvas.axis_x.is_mulity_trend= (groupGather.main_serise as TradeTrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (groupGather.main_serise as TradeTrendAndMaPack).parent_canvas.axis_x.mulity_count;

                volume_series_data.points.Clear();
                last_volume = 0;
                foreach (var kline_item in group_trend_data_cache_dic.data)
                {
                    // Each item must hold latest_transaction_volume and latest; every item gives
                    // one column, and a NaN or negative volume such as -5 is drawn as a
                    // zero-height column.
                    double volume = kline_item.values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                    double latest_price = kline_item.values[QuoteFields.latest].ValueAsDouble();

                    if (double.IsNaN(volume) || volume < 0)
                        volume = 0;
                    volume_series_data.points.Add(new column_point(0, volume, kline_item.date_time, latest_price, ""));                    
                }
                parent_canvas.axis_y.show_base_zero = false;
                // The upper bound is the largest column but never below 0, so a set of all-zero
                // volumes gives a 0 to 0 range.
                parent_canvas.axis_y.set_single_range(0, Math.Max(volume_series_data.get_max(), 0));

                // History trends repeat here the axis formatting done in the pre-request step.
                if (is_history_trend)
                {
                    parent_canvas.axis_y.format_string = "F0";

                    if (!Security.IsNullOrBad(_security))
                    {
                        parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                    }
                    parent_canvas.axis_x.family = this.family;
                    parent_canvas.axis_ya = this.volume_series.parent_canvas.axis_y;
                    parent_canvas.axis_x.show_last = true;
                }
                volume_series.series_data = volume_series_data;
            }
        }

        private class time_interval
        {
            private System.DateTime open_time;
            private System.DateTime close_time;

            /// <summary>
            /// Parses both strings with DateTime.Parse under the current culture, which throws
            /// FormatException on text it cannot read.
            /// </summary>
            public time_interval(string open_time_string, string close_time_string)
            {
                open_time = System.DateTime.Parse(open_time_string);
                close_time = System.DateTime.Parse(close_time_string);
            }
        }

        private void cal_y_axis_count()
        {
            // Two y divisions per 60 pixels of plot height: 130 pixels gives floor(2.17) = 2,
            // times 2 = 4, and a height under 60 pixels gives 0, which is raised to 1.
            uint count = (uint)(Math.Floor(parent_canvas.plot_area.Height / 2 / 30)) * 2;
            if (count < 1)
                count = 1;
            this.parent_canvas.axes.y_ratios = Misc.average_layout(count);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(count);
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return null;
        }
    }
}
