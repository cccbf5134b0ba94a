using ReplyData = Weldalio.Core.ReplyData;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using System.Collections.Generic;
using System.Linq;

// The trend pack's answer to its pre-request (the day's snapshot before the minutes), which
// do_pre_request calls, as TradeTrendAndMaPack's same members answer it.
namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack
    {
        /// <summary>
        /// A day candle answers a history day (its previous close sets the base, then the minutes are
        /// asked for); a realtime snapshot is cached and applied by the group's main series. An empty
        /// snapshot is ignored.
        /// </summary>
        public void on_pre_replied(ReplyData pre_replied)
        {
            if (pre_replied is CandleReplyDataV2 && this.is_history_trend)
            {
                on_pre_candle_replied(pre_replied as CandleReplyDataV2);
                return;
            }
            var realtime_replied = pre_replied as RealtimeReplyData;
            if (realtime_replied == null || realtime_replied.data.Count <= 0)
            {
                return;
            }
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                cache_pre_realtime_data(realtime_replied);
                on_update_pre_replied();
            }
        }

        /// <summary>Applies the snapshot, then lets the group's other visible trend panes take it from this main series.</summary>
        public void on_update_pre_replied()
        {
            update_pre_replied();
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather golf_dict = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out golf_dict))
                {
                    foreach (var i in golf_dict.all_other_serise)
                    {
                        if (i.parent_chart_navi.IsVisible && i is TrendBasePack)
                        {
                            (i as TrendBasePack).update_pre_request_reply_from_main_series(false);
                        }
                    }
                }
            }
        }

        /// <summary>The chart group's title bar gets the security's name and code; without a group it is left alone.</summary>
        private void p_chart_widget_top_bar(Dictionary<Field, FieldValue> fields_data)
        {
            if (this.parent_chart_navi == null || this.p_chart_Widget == null || !fields_data.ContainsKey(QuoteFields.security_name))
            {
                return;
            }
            TitleBarDataNotifyEventArgs e = new TitleBarDataNotifyEventArgs();
            e.FieldDataDic.Add(QuoteFields.security_name, fields_data[QuoteFields.security_name]);
            e.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(_security.Code.ToString()));
            this.p_chart_Widget.FillTitleBarContent(null, GetType(), e);
        }

        /// <summary>
        /// Applies the cached snapshot: title, open, the previous close (settlement for futures and
        /// spot) as the base value, the day's high and low as the first extremes; then asks for the
        /// minutes. A NaN close clears both y ranges so no stale scale is left.
        /// </summary>
        private void update_pre_replied()
        {
            if (group_trend_pre_request_cache_dic == null || !group_trend_pre_request_cache_dic.Any())
            {
                return;
            }
            var dic = group_trend_pre_request_cache_dic;
            p_chart_widget_top_bar(dic);

            if (dic.ContainsKey(QuoteFields.open))
            {
                open_price = dic[QuoteFields.open].ValueAsDouble();
                this.trend_series_data.start_position = open_price;
            }
            else
            {
                this.trend_series_data.start_position = double.NaN;
            }

            var present_instance = _security.Market.IsFutureOrSpot() ? QuoteFields.pre_settlement : QuoteFields.prev_close;
            var prev_close = dic.ContainsKey(present_instance) ? dic[present_instance].ValueAsDouble() : double.NaN;
            this.parent_canvas.axis_y.base_value = prev_close;
            if (double.IsNaN(prev_close))
            {
                this.parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                this.parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
                this.parent_canvas.axes.replot();
            }

            trend_min = double.MaxValue;
            trend_max = double.MinValue;
            ma_min = double.MaxValue;
            ma_max = double.MinValue;
            if (dic.ContainsKey(QuoteFields.high))
            {
                var highest = dic[QuoteFields.high].ValueAsDouble();
                if (!double.IsNaN(highest) && highest > trend_max)
                {
                    trend_max = highest;
                }
            }
            if (dic.ContainsKey(QuoteFields.low))
            {
                var lowest = dic[QuoteFields.low].ValueAsDouble();
                if (!double.IsNaN(lowest) && lowest < trend_min)
                {
                    trend_min = lowest;
                }
            }
            this.parent_canvas.axis_ya.base_value = 0d;
            this.parent_canvas.axis_ya.format_string = "P2";

            do_other_request();
        }
    }
}
