/*
 * Base class for time-trend chart packs that can share one data feed within a chart group. It
 * holds caches that a group's main pack fills, namely pre-request field values and a trend history
 * reply. Non-main members read those caches through the two update_*_from_main_series hooks.
 * StartDataFeed clears the caches and, for a grouped pack that is not the main one, calls those
 * hooks in pre-request then request order. Every feed, reply and summary override here is empty or
 * returns null so that subclasses can replace it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Core;
using Weldalio.Sdk.Quotes;

namespace Module.Charting
{
    public class TradeTrendBasePack : SecuritySeriesPack
    {

        //储存预请求返回的需要的字段与数据
        public Dictionary<Field, FieldValue> group_trend_pre_request_cache_dic = null;
        public List<DateTime> trend_asix_scales = null;
        public TradeHistoryReplyData group_trend_data_cache_dic;
        public Dictionary<string, TradeHistoryReplyData> mulity_trend_data_cache_dic;
        public Dictionary<string, double> mulity_date_list = new Dictionary<string, double>();

        public Dictionary<Security, Dictionary<string, TrendReplyData>> mulity_trend_over_lap_data_cache_dic;
        public MulityType mulity_type = MulityType.Add;
        public int mulity_day_trend_count = 1;
        public override string pack_name
        {
            get
            {
                return "trend_base";
            }

            set { }
        }

        public override string display_name
        {
            get
            {
                return "trend_base";
            }

            set { }
        }

        public TradeTrendBasePack(ChartWidget parent_chart_navi)
            : base(parent_chart_navi)
        {
        }
        public override List<int> get_default_show()
        {
            return new List<int>();
        }
        public virtual List<Field> get_pre_request_fields() { return null; }
        public virtual List<Field> get_request_fields() { return null; }
        /// <summary>
        /// Does nothing while the chart widget is hidden, so a hidden pack keeps its old caches.
        /// Group membership means a positive group id. With an id of zero or the default -1, the
        /// caches are cleared and nothing further happens here.
        /// </summary>
        public override void StartDataFeed()
        {
            if (!parent_chart_navi.IsVisible)
            {
                return;
            }
            ClearDataCache();
            if (m_group_manager_id > 0 && !_is_main_serise_in_group)
            {
                update_pre_request_reply_from_main_series();
                update_request_reply_from_main_series();
                return;
            }
        }
        /// <summary>
        /// Maps a mouse x to a time. The offset from the plot area's left edge, divided by its
        /// width, gives a ratio that the x axis converts. With left 40 and width 400, x = 240 gives
        /// 0.5, the middle of the axis. The canvas needs at least one series, since First throws on
        /// an empty list.
        /// </summary>
        public override DateTime get_date_time(double mouse_x)
        {
            var top_left = parent_canvas.plot_area.TopLeft;
            var ratio = (mouse_x - top_left.X) / parent_canvas.plot_area.Width;
            return parent_canvas.serieses.First().parent_canvas.axis_x.ratio_to_value(ratio);
        }
        public bool is_need_bid_by_market(Security m_security)
        {
            return false;
        }
        public override void StopDataFeed()
        {
            ClearDataCache();
        }

        /// <summary>
        /// Resets only the two group-shared caches. The multi-day dictionaries and the axis scales
        /// are kept.
        /// </summary>
        public void ClearDataCache()
        {
            group_trend_pre_request_cache_dic = null;
            group_trend_data_cache_dic = null;
        }
        /// <summary>
        /// Hook for a non-main group member to copy pre-request state from the main pack; it is
        /// empty here.
        /// </summary>
        public virtual void update_pre_request_reply_from_main_series()
        {
        }
        public virtual void update_request_reply_from_main_series()
        {
        }

        public override Requestor pre_request()
        {
            return null;
        }

        public override Requestor request()
        {
            return null;
        }

        public override void on_pre_replied(ReplyData pre_replied)
        {

        }
        public virtual void on_update_pre_replied()
        {
        }

        public override void on_replied(ReplyData replied)
        {
        }

        public override Subscriptor subscribe()
        {
            return null;
        }

        public override void on_pushed(PushData replied)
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
