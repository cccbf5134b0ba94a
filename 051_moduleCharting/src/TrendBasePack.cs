/*
 * Holds the shared state and behaviour for trend chart packs: caches that a chart group's main
 * series fills and linked packs read, mapping of mouse positions to x-axis times, and the set of
 * markets that need auction data. StartDataFeed does nothing while the chart is hidden. Otherwise
 * it empties the group caches. Only for a pack that is in a linked group but is not the group's
 * main series does it then load parameters and call the two update hooks, so subclasses can copy
 * the main series' results instead of sending requests. The request, reply, push and summary hooks
 * here return null or do nothing until a subclass overrides them.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Module.Charting
{
    public class TrendBasePack : SecuritySeriesPack
    {
        /// <summary>
        /// Pre-request result of a group's main series, mapping fields to values; linked packs read
        /// it to size their y axis. ClearDataCache sets it back to null.
        /// </summary>
        public Dictionary<Field, FieldValue> group_trend_pre_request_cache_dic;
        /// <summary>
        /// X-axis scales of the main series, which linked packs hand to their own x axis through
        /// set_scales.
        /// </summary>
        public List<DateTime> trend_asix_scales;
        /// <summary>
        /// Trend reply of the main series for linked packs; ClearDataCache sets it back to null.
        /// </summary>
        public TrendReplyData group_trend_data_cache_dic;

        //所有证券的五日分时数据
        public Dictionary<string, TrendReplyData> mulity_trend_data_cache_dic;

        // 累计 每一天指定证券对应的结果 {security x {5/1 , data}}  security --> {date,line}
        public Dictionary<Security, Dictionary<string, TrendReplyData>> mulity_trend_over_lap_data_cache_dic;
        /// <summary>
        /// Auction reply of the main series for linked packs; ClearDataCache sets it back to null.
        /// </summary>
        public AuctionReplyData group_bid_data_cache_dic;

        public bool IsMiniApp;

        /// <summary>
        /// The setter ignores any assignment, so the name stays fixed.
        /// </summary>
        public override string pack_name
        {
            get { return "trend_base"; }
            set { }
        }

        public override string display_name
        {
            get { return "trend_base"; }
            set { }
        }

        // security-->五日数据
        public Dictionary<Security, Dictionary<string, TrendReplyData>> seucrity_to_mulity_trend_dic = new Dictionary<Security, Dictionary<string, TrendReplyData>>();
        // 五日图 --> 需要显示的日期队列，（比如这个到收盘还剩 145分钟， 方法是直接拿开盘到这个日期所有分钟数字吧）
        public Dictionary<string, double> mulity_date_list = new Dictionary<string, double>();

        // 叠加方式
        public MulityType mulity_type = MulityType.Add;

        // 默认的值
        public int _mulity_day_trend_count = 1;

        public TrendBasePack(ChartWidget parent_chart_navi) : base(parent_chart_navi)
        {
        }

        // 前期是预请求的数据，用于填充y轴大小
        public virtual List<Field> get_pre_request_fields()
        {
            return null;
        }

        // 后期是正式请求数据
        public virtual List<Field> get_request_fields()
        {
            return null;
        }

        public int mulity_day_trend_count
        {
            get { return _mulity_day_trend_count; }
            set { _mulity_day_trend_count = value; }
        }
        public override void StartDataFeed()
        {

            // 如果不可见，不进行任何操作
            if (!parent_chart_navi.IsVisible)
            {
                return;
            }

            // The caches are emptied before the group check, so a standalone pack or a main series
            // leaves this method with all three caches null.
            ClearDataCache();

            // 判断是否是 联动 组（存在， 且不是主序列）
            if (m_group_manager_id > 0 && !_is_main_serise_in_group)
            {
                // Parameters are loaded before either hook runs. The pre-request hook runs before
                // the request hook, so a subclass can set its y range from the pre-request cache
                // before it plots the main reply.
                load_param(true, false);

                update_pre_request_reply_from_main_series();
                update_request_reply_from_main_series();

                return;
            }

            return;

        }

        public override DateTime get_date_time(double mouse_x)
        {
            // The mouse x becomes a fraction of the plot width, measured from the plot's left
            // edge. For example, left 50, width 400 and mouse 250 give 0.5, which the first
            // series' x axis maps to a time.
            var location = parent_canvas.plot_area.TopLeft;
            var ratio = (mouse_x - location.X) / parent_canvas.plot_area.Width;
            return parent_canvas.serieses.First().parent_canvas.axis_x.ratio_to_value(ratio);
        }

        public override DateTime get_date_time_before(DateTime time)
        {
            var cand_trend_series = parent_canvas.serieses.First();
            int current_index = cand_trend_series.parent_canvas.axis_x.value_to_index(time);
            // Steps one slot back on the x axis. Index 1 and index 0 both map to 0, so the result
            // never goes below the first slot.
            current_index = current_index - 1 > 0 ? current_index - 1 : 0;
            return cand_trend_series.parent_canvas.axis_x.index_to_value(current_index);
        }

        public bool is_need_bid_by_market(Security m_security)
        {
            // Returns true only for the six listed markets.
            if (m_security.market.IsOneOf(Markets.ShanghaiStockA,
  Markets.ShanghaiStockB,
  Markets.ShanghaiRisk,
  Markets.ShenzhenStockA,
  Markets.ShenzhenStockB,
  Markets.StockOff))
            {
                return true;
            }
            return false;
        }

        public override void StopDataFeed()
        {
            ClearDataCache();
            return;
        }

        /// <summary>
        /// Drops the three group caches so that linked packs reading them see null; the multi-day
        /// dictionaries are left as they are.
        /// </summary>
        public void ClearDataCache()
        {
            if (group_trend_pre_request_cache_dic != null)
            {
                group_trend_pre_request_cache_dic = null;
            }
            if (group_trend_data_cache_dic != null)
            {
                group_trend_data_cache_dic = null;
            }
            if (group_bid_data_cache_dic != null)
            {
                group_bid_data_cache_dic = null;
            }

        }

        //用于将结果缓存下来，供其他模块使用，各个平行模块自己实现，如果是叠加则不需要实现
        public virtual void update_pre_request_reply_from_main_series()
        {
        }

        //用于将结果缓存下来，供其他模块使用，各个平行模块自己实现，如果是叠加则不需要实现
        public virtual void update_request_reply_from_main_series()
        {
            return;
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
            return;
        }

        public override Subscriptor subscribe()
        {
            return null;
        }

        public override void on_pushed(PushData replied)
        {
            return;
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
