using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Module.Charting;
using System.Windows;
using System.Collections.Generic;
using System.Data;
using System;
using System.Linq;

namespace Module.Charting
{
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        // Older copies of the methods that TrendAndMaPack_Single.cs holds in its newer form; nothing
        // calls them. TrendAndMaPack.Request.cs holds this class's other methods, which build.
        /// <summary>
        /// 竞价回包
        /// </summary>
        /// <param name="bid_replied"></param>
        public void on_bid_replied(AuctionReplyData bid_replied)
        {
            // The auction line is rebuilt from each reply. An empty reply still caches and
            // refreshes, but leaves bid_min and bid_max from earlier.
            bid_series_data.points.Clear();
            if (bid_replied.Table.Rows.Count == 0)
            {
                this.cache_realtime_bid_data(bid_replied);
                this.on_update_replied();
                return;
            }
            // Sentinels, so that the first valid price sets both extremes.
            bid_min = double.MaxValue;
            bid_max = double.MinValue;
            foreach (DataRow row in bid_replied.Table.Rows)
            {
                double val = (double)row[DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.latest)];
                if (double.IsNaN(val))
                {
                    // A NaN auction price is plotted at base_value so the line stays continuous.
                    val = parent_canvas.axis_y.base_value;
                }
                // double.MinValue marks a row with no price; it is neither plotted nor counted.
                if (val == double.MinValue)
                {
                    continue;
                }
                if (val > bid_max)
                {
                    bid_max = val;
                }
                if (val < bid_min)
                {
                    bid_min = val;
                }
                DateTime dt = WeldalioHelper.UnixTimeStampToDateTime((long)(int)row[DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.date_time)]);
                this.bid_series_data.points.Add(new polyline_point(val, dt));
            }
            // The axes are rescaled with half of row_max as the minimum tick span, now that the
            // auction extremes are known.
            this.reset_axis_y_range(this.row_max / 2);
            this.cache_realtime_bid_data(bid_replied);
            this.on_update_replied();
        }

        /// <summary>
        /// Refreshes this pack, then pushes the reply to the visible trend packs in the same group
        /// when this is the main series.
        /// </summary>
        public void on_update_replied(bool is_push = false)
        {
            update_replied();
            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group)
            {
                GroupGather gg = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gg))
                {
                    foreach (var v in gg.all_other_serise)
                    {
                        if (v.parent_chart_navi.IsVisible == true && v is TrendBasePack)
                        {
                            (v as TrendBasePack).update_request_reply_from_main_series();
                        }
                    }
                }
            }

            // Pushed updates refresh the float window and title bar only while the crosshair sits
            // on the newest minute, so a reading the user is inspecting is not overwritten.
            if (!is_push || (is_push && is_last_minute()))
            {
                if (p_chart_Widget == null)
                {
                    p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.parent_chart_navi);
                }



                if (p_chart_Widget != null)
                {
                    p_chart_Widget.to_update_float_window();
                }


                polyline_series_data be_show_trend_data_p = trend_series.series_data as polyline_series_data;
                polyline_series_data be_show_trend_data_m = ma_series.series_data as polyline_series_data;

                UpdateTopBarData(be_show_trend_data_p, be_show_trend_data_m);
            }



        }

        /// <summary>
        /// True when the crosshair mask is visible and its time label matches the last trend
        /// point's HH:mm. Any failure, such as an empty series, counts as false.
        /// </summary>
        public bool is_last_minute()
        {
            try
            {
                if (this.parent_canvas.mask.IsVisible == false)
                {
                    return false;
                }

                polyline_series_data be_show_trend_data_p = trend_series.series_data as polyline_series_data;
                if (this.parent_canvas.mask.slider_x.Text.ToString() == be_show_trend_data_p.points.Last().date_time.ToString("HH:mm"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;

        }

        /// <summary>
        /// Fills the chart's title bar with the latest price and average. Values that are NaN or
        /// not positive show as "--".
        /// </summary>
        private void UpdateTopBarData(polyline_series_data data, polyline_series_data ma_data)
        {
            if (data == null || ma_data == null)
            {
                return;
            }
            if (data.points.Count > 0)
            {
                string current_value = "--";
                string ma_value = "--";
                string formart = "";


                
                // The price is formatted with the market's decimal digits. Example: 3 gives "F3",
                // so 12.5 shows as "12.500".
                formart = _security.Market.Info.DecimalDigits.ToString();

                if (!double.IsNaN(data.points[data.points.Count - 1].value) && data.points[data.points.Count - 1].value > 0)
                {
                    current_value = data.points[data.points.Count - 1].value.ToString("F" + formart);

                }
                if (ma_data.points.Count > 0 && !double.IsNaN(ma_data.points[ma_data.points.Count - 1].value) && ma_data.points[ma_data.points.Count - 1].value > 0)
                {
                    ma_value = ma_data.points[ma_data.points.Count - 1].value.ToString("F" + formart);
                }
                string brush_key = this.security.GetSelfStockBrushColorKey();
                // The multi-day style shows the rise percentage and volume for the last point. The
                // volume is divided by the shares per unit. It requires float_dic to hold that
                // point's time and p_chart_Widget to be set.
                if (this.p_chart_Widget.chart_style_type == ChartGroupType.mulity_trend)
                {
                    var cur_date_time_point = data.points[data.points.Count - 1];
                    var rise_pect = make_summary_value("rise_precent", float_dic[cur_date_time_point.date_time].rise_precent);
                    var trans_num = make_summary_value("transaction_volume", float_dic[cur_date_time_point.date_time].transaction_volume / this._security.Market.Info.ShareCountPerUnit);

                    var current_value_sum = new summary_value(current_value, rise_pect.foreground_resource_key);

                    //分时数量，当前价格，总涨幅，成交量
                    var start_notify_data = new TitleBarDataNotifyEventArgs();
                    start_notify_data.FieldDataDic.Add(QuoteFields.zero, new FieldValue("分时"));
                    start_notify_data.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, brush_key)));
                    start_notify_data.FieldDataDic.Add(QuoteFields.latest, new FieldValue(current_value_sum));
                    start_notify_data.FieldDataDic.Add(QuoteFields.rise_percentage, new FieldValue(rise_pect));
                    start_notify_data.FieldDataDic.Add(QuoteFields.transaction_volume, new FieldValue(trans_num));
                    p_chart_Widget.FillTitleBarContent(null, this.GetType(), start_notify_data);
                }
                else
                {
                    var start_notify_data = new TitleBarDataNotifyEventArgs();
                    start_notify_data.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, brush_key)));
                    start_notify_data.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, brush_key)));
                    start_notify_data.FieldDataDic.Add(QuoteFields.latest, new FieldValue(current_value));

                    // Markets with a lead index label the second figure "领先". The listed indices
                    // and foreign markets show it blank, and all others label it as the average
                    // price, "均价".
                    if (this._security.Market.CanSupportLeadIndex)
                    {
                        summary_value avg_price_sum = new summary_value(ma_value, "", text_key: "领先");
                        start_notify_data.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(avg_price_sum));
                    }
                    else if (this._security.Market.IsOneOf(Markets.UsaIndex) || this._security.Equals(releated_securites.hs300_index) || this._security.Market.IsOneOf(Markets.JalsavanIndex, Markets.JalsavanTreeIndustry) || this._security.Market.IsOneOfForeign)
                    {
                        summary_value avg_price_sum = new summary_value("", "", text_key: "");
                        start_notify_data.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(avg_price_sum));
                    }
                    else
                    {
                        summary_value avg_price_sum = new summary_value(ma_value, "", text_key: "均价");
                        start_notify_data.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(avg_price_sum));
                    }


                    p_chart_Widget.FillTitleBarContent(null, this.GetType(), start_notify_data);
                }

            }

        }
    }
}
