/*
 * TrendBasePack is the abstract base for trend-style chart packs: it holds the reply caches that
 * subclasses fill, and it turns mouse positions into x-axis dates. UpdateSeriseFromMainSeries
 * calls the pre-request hook and then the request hook, both no-ops here, and StopDataFeed empties
 * every cache. is_need_bid_by_market decides from the security's market, block and index
 * membership whether bid data applies.
 */
using Weldalio.DataModel.Business;
using System;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Collections.Generic;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    public abstract class TrendBasePack : SecuritySeriesPack
    {
        public TrendBasePack(ChartWidget parent_chart_navi) : base(parent_chart_navi)
        {
        }

        /// <summary>
        /// Reply caches filled by subclasses; ClearDataCache sets each of them back to null.
        /// </summary>
        public Dictionary<Field, FieldValue> group_trend_pre_request_cache_dic;

        /// <summary>
        /// The base class requests no fields, so both field lists return null unless overridden.
        /// </summary>
        public virtual List<QuoteField> get_pre_request_fields()
        {
            return null;
        }
        public virtual List<Field> get_request_fields()
        {
            return null;
        }
        public List<DateTime> trend_asix_scales;
        public TrendReplyData group_trend_data_cache_dic;

        public Dictionary<Security, Dictionary<string, TrendReplyData>> seucrity_to_mulity_trend_dic
            = new Dictionary<Security, Dictionary<string, TrendReplyData>>();

        public Dictionary<string, double> mulity_date_list = new Dictionary<string, double>();

        public MulityType mulity_type = MulityType.Add;
        public Dictionary<string, TrendReplyData> mulity_trend_data_cache_dic;
        public Dictionary<Security, Dictionary<string, TrendReplyData>> mulity_trend_over_lap_data_cache_dic;

        public int _mulity_day_trend_count = 1;

        /// <summary>
        /// Day count of the multi-day trend, starting at 1; the overlay update keeps base values
        /// only when it equals 1.
        /// </summary>
        public int mulity_day_trend_count
        {
            get
            {
                return _mulity_day_trend_count;
            }

            set
            {
                _mulity_day_trend_count = value;
            }
        }

        public AuctionReplyData group_bid_data_cache_dic;
        public kcb_auction_series_data cache_kcb_vol_data;
        public bool IsMiniApp;

        public override void StartDataFeed()
        {
        }

        /// <summary>
        /// Maps mouse x to a fraction of the plot width: with the plot left edge at 50 and width
        /// 400, x = 250 gives 0.5, which axis_x turns into a date.
        /// </summary>
        public override DateTime get_date_time(double mouse_x)
        {
            var gaiden = parent_canvas.plot_area.TopLeft;
            double ratio = (mouse_x - gaiden.X) / parent_canvas.plot_area.Width;
            var cha_walp = this.parent_canvas.serieses.First();
            return cha_walp.parent_canvas.axis_x.ratio_to_value(ratio);
        }
        /// <summary>
        /// Steps one scale back, clamped at 0, so indexes 0 and 1, and a negative index, all give
        /// the first scale.
        /// </summary>
        public override DateTime get_date_time_before(DateTime time)
        {
            var cha_walp = this.parent_canvas.serieses.First();
            int index = cha_walp.parent_canvas.axis_x.value_to_index(time);
            index = (index - 1) > 0 ? (index - 1) : 0;
            return cha_walp.parent_canvas.axis_x.index_to_value(index);
        }

        /// <summary>
        /// The pre-request reply is updated before the request reply.
        /// </summary>
        public override void UpdateSeriseFromMainSeries(Security CurPacksSecurity, bool is_lastest_update = false, bool is_need_re_cal = false)
        {
            update_pre_request_reply_from_main_series(is_lastest_update, is_need_re_cal);
            update_request_reply_from_main_series(is_lastest_update, is_need_re_cal);
        }

        /// <summary>
        /// True for the listed Shanghai and Shenzhen markets, for Beijing A shares, or for
        /// securities in the index list; otherwise false.
        /// </summary>
        public bool is_need_bid_by_market(Security m_security)
        {
            

            if (m_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk, Markets.ShenzhenStockA, Markets.ShenzhenStockB,
                                                    Markets.StockOff, Markets.ShanghaiCDR, Markets.QuitArrange))
                return true;

            if(SecurityToBlock.instance.IsBeiJingA(m_security))
            {
                return true;
            }


            if (SecurityExtension.GetSecurityIndexList().Contains(m_security))
            {
                return true;
            }

            return false;
        }

        public override void StopDataFeed()
        {
            ClearDataCache();
        }
        //清除数据
        public void ClearDataCache()
        {           
            // Caches are nulled before anything else; plotted points are cleared only when the
            // chart is not visible, so a visible chart keeps its last drawing.
            group_trend_pre_request_cache_dic = null;
            group_trend_data_cache_dic = null;
            mulity_trend_data_cache_dic = null;
            mulity_trend_over_lap_data_cache_dic = null;
            group_bid_data_cache_dic = null;
            cache_kcb_vol_data = null;

            if (!this.parent_chart_navi.IsVisible)
            {
                this.ClearPoints();
            }
            // For a VolumePack, the kcb series window is reset to year 1, the same value as
            // DateTime.MinValue.
            if (this is VolumePack)
            {
                (this as VolumePack).kcb_series.begin_time = new DateTime(1, 1, 1);
                (this as VolumePack).kcb_series.end_time = new DateTime(1, 1, 1);
            }
        }

        /// <summary>
        /// Hooks with empty bodies, for subclasses to override.
        /// </summary>
        public virtual void ClearPoints()
        {
        }

        public virtual void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal = false)
        {
        }
        public virtual void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
        }

        /// <summary>
        /// Trend packs give no summary at this level, for either a mouse position or a time pair.
        /// </summary>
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
