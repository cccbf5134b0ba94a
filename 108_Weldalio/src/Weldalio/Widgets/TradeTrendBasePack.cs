/*
 * Serves as a base for trade-time chart packs that share data inside a chart group: public cache
 * fields hold replies that other packs in the group read from the group's main series through the
 * two virtual update hooks. StartDataFeed clears this pack's own caches and, for a member that is
 * not the group's main series, calls the pre-request hook before the request hook; StopDataFeed
 * only clears the caches.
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
    public class TradeTrendBasePack : SecuritySeriesPack
    {
        public override string pack_name { get { return "trend_base"; } set { } }
        public override string display_name { get { return "trend_base"; } set { } }

        /// <summary>
        /// Group members read these from the main series; ClearDataCache sets the two reply caches
        /// to null.
        /// </summary>
        public Dictionary<Field, FieldValue> group_trend_pre_request_cache_dic;
        public List<DateTime> trend_asix_scales;
        public TradeHistoryReplyData group_trend_data_cache_dic;

        public Dictionary<string, TradeHistoryReplyData> mulity_trend_data_cache_dic;
        public Dictionary<Security, Dictionary<string, TrendReplyData>> mulity_trend_over_lap_data_cache_dic;

        public int mulity_day_trend_count = 1;
        public Dictionary<string, double> mulity_date_list = new Dictionary<string, double>();

        public MulityType mulity_type = MulityType.Add;

        public TradeTrendBasePack(ChartWidget parent_chart_navi) : base(parent_chart_navi)
        {

        }

        public override List<int> get_default_show()
        {
            return new List<int>();
        }

        public virtual List<QuoteField> get_pre_request_fields()
        {
            return null;
        }

        public virtual List<Field> get_request_fields()
        {
            return null;
        }

        /// <summary>
        /// Does nothing while the chart is hidden. With a group id above 0, and this pack not the
        /// group's main series, it pulls data in order: the pre-request hook first to set up the
        /// axes, then the request hook for the data; the default id of -1 skips both.
        /// </summary>
        public override void StartDataFeed()
        {
            if (!parent_chart_navi.IsVisible)
                return;

            ClearDataCache();

            if (m_group_manager_id > 0 && !_is_main_serise_in_group)
            {
                update_pre_request_reply_from_main_series();
                update_request_reply_from_main_series();
                return;
            }
        }

        /// <summary>
        /// Maps mouse x to a time from its offset to the plot's left edge divided by the plot
        /// width; First throws when the canvas has no series.
        /// </summary>
        public override DateTime get_date_time(double mouse_x)
        {
            Point p_leftop = this.parent_canvas.plot_area.TopLeft;
            double ration = (mouse_x - p_leftop.X) / this.parent_canvas.plot_area.Width;
            return this.parent_canvas.serieses.First().parent_canvas.axis_x.ratio_to_value(ration);
        }

        public bool is_need_bid_by_market(Security m_security)
        {
            return false;
        }

        public override void StopDataFeed()
        {
            ClearDataCache();
        }

        public void ClearDataCache()
        {
            group_trend_pre_request_cache_dic = null;
            group_trend_data_cache_dic = null;
        }

        public virtual void update_pre_request_reply_from_main_series()
        {

        }

        public virtual void update_request_reply_from_main_series()
        {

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
