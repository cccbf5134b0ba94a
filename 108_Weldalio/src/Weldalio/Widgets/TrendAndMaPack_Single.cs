/*
 * Builds the trend chart's auction series, its title bar and its average lines from quote replies.
 * on_bid_replied loads the auction rows into bid_series_data and float_dic_auction and widens
 * bid_min and bid_max. It then caches the reply and calls on_update_replied. That method runs
 * update_replied and, when this pack is its group's main series, forwards the update to the other
 * visible trend packs in the group before refreshing the float window and title bar. The helpers
 * set the x axis from the trading session, pick the latest price and previous close with
 * fallbacks, and compute average lines as running weighted averages over trend_series_data and the
 * cumulative totals in float_dic.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 分时 + 均线
    /// </summary>
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        /// <summary>
        /// Both point lists are cleared before any row is read, so each reply replaces the auction
        /// series. bid_min and bid_max are reset only when the table has rows.
        /// </summary>
        public void on_bid_replied(AuctionReplyData bid_replied)
        {
            this.bid_series_data.points.Clear();
            this.bid_series_data.pointsLeadPrice.Clear();
            if (bid_replied.Table.Rows.Count > 0)
            {
                // The extremes start inverted so the first kept row sets both. Later rows and lead
                // prices can only widen the range.
                this.bid_min = double.MaxValue;
                this.bid_max = Double.MinValue;
                foreach (System.Data.DataRow row in bid_replied.Table.Rows)
                {
                    double latest = (double)row[DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.latest)];
                    // A NaN price is drawn at the axis base value rather than dropped.
                    if (double.IsNaN(latest))
                        latest = parent_canvas.axis_y.base_value;
                    // A row whose price is double.MinValue is skipped entirely: it adds no point,
                    // no dictionary entry and no range update.
                    if (latest != double.MinValue)
                    {
                        if (latest > bid_max)
                        {
                            bid_max = latest;
                        }
                        if (latest < bid_min)
                        {
                            bid_min = latest;
                        }

                        // is_index and has_lead are set again for every kept row but get the same
                        // values each time within one call. has_lead is false only when the
                        // setting returns exactly "False".
                        this.bid_series_data.is_index = SecurityExtension.GetSecurityIndexList().Contains(this._security);
                        this.bid_series_data.has_lead = personal_center.instance.GetValue("function_set/information/show_trend_ave") == "False" ? false : true;

                        // The timestamp cell must hold a boxed int, because the unboxing cast
                        // throws on any other type. It is then widened to long for the Unix
                        // conversion.
                        DateTime date_time = WeldalioHelper.UnixTimeStampToDateTime((long)(int)row[DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.date_time)]);
                        var transaction_volume = (double)row[DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.latest_transaction_volume)];
                        var tmp_f_data = new float_item_data()
                        {
                            date_time = date_time,
                            lastest_price = latest,
                            transaction_volume = transaction_volume
                        };

                        // For index securities the lead value also widens the y range and gets its
                        // own polyline. For other securities the buyer and seller counts are saved
                        // for the popup instead.
                        if (this.bid_series_data.is_index)
                        {
                            var lead_price = (double)row[DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.lead_index)];
                            if (lead_price > bid_max)
                            {
                                bid_max = lead_price;
                            }
                            if (lead_price < bid_min)
                            {
                                bid_min = lead_price;
                            }
                            this.bid_series_data.pointsLeadPrice.Add(new polyline_point(lead_price, date_time));
                            //保存集合竞价领先数据
                            tmp_f_data.set_extra_data(QuoteFields.lead_index, new FieldValue(lead_price));
                        }
                        else
                        {
                            var item = DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.bid_count_2);
                            double buyCount = 0;
                            // The is-double test skips a missing column or a cell of another type,
                            // such as DBNull. The count then stays 0 and is not stored as extra
                            // data.
                            if (item != null && row[item] is double)
                            {
                                buyCount = (double)row[item];
                                //保存买家数据用于弹出框显示
                                tmp_f_data.set_extra_data(QuoteFields.bid_count_2, new FieldValue(buyCount));
                            }

                            var item_ask_count_2 = DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.ask_count_2);
                            double askCount = 0;
                            if (item_ask_count_2 != null && row[item_ask_count_2] is double)
                            {
                                askCount = (double)row[item_ask_count_2];
                                //保存卖家数据用于弹出框显示
                                tmp_f_data.set_extra_data(QuoteFields.ask_count_2, new FieldValue(askCount));

                            }
                            
                        }

                        // Every kept row adds a point, so a repeated timestamp gives two points
                        // while the dictionary keeps only the later row's data.
                        bid_series_data.points.Add(new polyline_point(latest, date_time));

                        if (float_dic_auction.ContainsKey(date_time))
                        {
                            float_dic_auction[date_time] = tmp_f_data;
                        }
                        else
                        {
                            float_dic_auction.Add(date_time, tmp_f_data);
                        }
                    }
                }
                // The y range is recomputed once, after every row has updated bid_min and bid_max.
                reset_axis_y_range(this.row_max / 2);
                this.cache_realtime_bid_data(bid_replied);
                this.on_update_replied(Security, false);
            }
            else
            {
                // An empty reply is still cached and still triggers a refresh, which leaves an
                // empty auction series on screen.
                this.cache_realtime_bid_data(bid_replied);
                this.on_update_replied(Security, false);
            }

        }

        /// <summary>
        /// The pack's own update_replied runs first so that group members read this series' fresh
        /// state. The title bar refresh comes last.
        /// </summary>
        public void on_update_replied(Security replyCode, bool is_push = false)
        {
            update_replied(replyCode, is_push);

            // Forwarding happens only for a positive group id and only from the main series. Packs
            // whose navi is hidden, and packs that are not TrendBasePack, are skipped.
            if (this.m_group_manager_id > 0)
            {
                if (this._is_main_serise_in_group)
                {
                    GroupGather _group_gather = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out _group_gather))
                    {
                        foreach (var serise_pack in _group_gather.all_other_serise)
                        {
                            if (serise_pack.parent_chart_navi.IsVisible)
                            {
                                if (serise_pack is TrendBasePack)
                                {
                                    (serise_pack as TrendBasePack).update_request_reply_from_main_series(is_push, true);
                                }
                            }
                        }
                    }
                }
            }

            // Because && binds tighter than ||, a non-push reply always refreshes. A push
            // refreshes when the slider sits on the last point's minute or when the mouse is
            // outside the chart grid.
            if (!is_push
                || (is_push && this.is_last_minute() || p_chart_Widget.is_out_chart_grid(Mouse.GetPosition(p_chart_Widget))))
            {
                if (this.p_chart_Widget != null)
                {
                    this.p_chart_Widget.to_update_float_window();
                }
                var data = (trend_series.series_data as polyline_series_data);
                var ma_data = (ma_series.series_data as polyline_series_data);
                UpdateTopBarData(data, ma_data);
            }

            // A push with no cross line refreshes the title bar too, so one push can update it
            // twice. That is harmless because the bar is rebuilt each time.
            if (is_push && !parent_canvas.mask.is_show_cross_line)
            {

                var data = (trend_series.series_data as polyline_series_data);
                var ma_data = (ma_series.series_data as polyline_series_data);
                UpdateTopBarData(data, ma_data);
            }
        }
        /// <summary>
        /// 是否是最后一分钟的数据
        /// </summary>
        /// <returns></returns>
        public bool is_last_minute()
        {
            // The slider text is compared with the last trend point formatted as HH:mm. For
            // example, "14:59" matches a last point at 14:59:00. A hidden mask gives false, and so
            // does any exception, such as Last() on an empty list.
            try
            {
                if (!parent_canvas.mask.IsVisible)
                {
                    return false;
                }
                var data = (trend_series.series_data as polyline_series_data);
                if (parent_canvas.mask.slider_x.Text.ToString() == data.points.Last().date_time.ToString("HH:mm"))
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
        /// The title bar is built from the newest trend and ma points. Nothing is sent when either
        /// series is null or the trend series is empty.
        /// </summary>
        private void UpdateTopBarData(polyline_series_data data, polyline_series_data ma_data)
        {
            if (data == null || ma_data == null)
            {
                return;
            }
            if (data.points.Count > 0)
            {
                // "--" stays on display when the last value is NaN or not positive.
                string latestShow = "--";
                string averageShow = "--";
                 string decimalStr, color;
                //精度
                decimalStr = collection_profile.GetCodeDecimal(_security).ToString();

                // The price is formatted with the security's decimal count. For example, 2
                // decimals turn 12.3456 into "12.35".
                if (!Double.IsNaN(data.points[data.points.Count - 1].value) && data.points[data.points.Count - 1].value > 0)
                {
                    latestShow = data.points[data.points.Count - 1].value.ToString("F" + decimalStr);
                }

                if (ma_data.points.Count > 0 && !Double.IsNaN(ma_data.points[ma_data.points.Count - 1].value) && ma_data.points[ma_data.points.Count - 1].value > 0)
                {
                    averageShow = ma_data.points[ma_data.points.Count - 1].value.ToString("F" + decimalStr);
                }
                color = Helpers.GetSelfStockBrushColorKey(Security);

                TitleBarDataNotifyEventArgs title_bar_data_news;

                // The trend style shows a fixed label, the latest price coloured like the rise
                // percent, the rise percent and the volume. It returns early, so it never adds the
                // average field.
                if (p_chart_Widget.chart_style_type == ChartGroupType.trend)
                {
                    var last_point = data.points[data.points.Count - 1];
                    // float_dic must hold an entry for the last point's time, because the indexer
                    // throws otherwise.
                    var rise_value = make_summary_value("rise_precent", float_dic[last_point.date_time].rise_precent);
                    // A volume of double.MinValue becomes NaN, and any other volume is shown in
                    // lots. For example, 12000 shares at 100 per unit shows as 120.
                    var volume_value = make_summary_value("transaction_volume", float_dic[last_point.date_time].transaction_volume == double.MinValue ? double.NaN : float_dic[last_point.date_time].transaction_volume / _security.Market.Info.ShareCountPerUnit);
                    var latest_value = new summary_value(latestShow, rise_value.foreground_resource_key, SeriesMark.None, "", "", false);
                    title_bar_data_news = new TitleBarDataNotifyEventArgs();
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.zero, new FieldValue("分时"));
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, color, SeriesMark.None, "", "", false)));
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.latest, new FieldValue(latest_value));
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.rise_percentage, new FieldValue(rise_value));
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.transaction_volume, new FieldValue(volume_value));
                    p_chart_Widget.FillTitleBarContent(null, this.GetType(), title_bar_data_news);
                    return;
                }
                else
                {
                    title_bar_data_news = new TitleBarDataNotifyEventArgs();
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, color, SeriesMark.None, "", "", false)));
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, color, SeriesMark.None, "", "", false)));
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.latest, new FieldValue(latestShow));
                }
                
                

                // The checks run in order, so a lead-index market always gets the labelled lead
                // value even if it also matches a later group. The listed index and foreign
                // markets get an empty value, and all others get the average price label.
                if (_security.Market.CanSupportLeadIndex())
                {
                    var leadIndex = new summary_value(averageShow, "", SeriesMark.None, "", "领先", false);
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(leadIndex));
                }
                else if (_security.Market.IsOneOf(Markets.UsaIndex) || _security.Equals(releated_securites.hs300_index) || _security.Market.IsOneOf(Markets.JalsavanIndex, Markets.JalsavanTreeIndustry) || _security.Market.IsOneOfForeign())
                {
                    var leadIndex = new summary_value("", "", SeriesMark.None, "", "", false);
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(leadIndex));
                }
                else
                {
                    var averagePrice = new summary_value(averageShow, "", SeriesMark.None, "", "均价", false);
                    title_bar_data_news.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(averagePrice));
                }

                p_chart_Widget.FillTitleBarContent(null, this.GetType(), title_bar_data_news);
            }
        }

        /// <summary>
        /// The x axis is rebuilt from the current session only for a live trend or the latest day
        /// of a history trend, with a single day and a non-empty session. The grid lines are
        /// redrawn in every case.
        /// </summary>
        public void UpdateReplyWhenCacheIsNull()
        {
            string session = time_zone_market_info_service.instance.GetSession(Security);
            if (is_history_trend == false || is_history_lastest_day)//避免与comp_trend多日分时冲突
            {
                if (mulity_day_trend_count == 1 && !string.IsNullOrEmpty(session))
                {
                    ConvertTimeArg timeConvertArg;

                    timeConvertArg = Helpers.GetTimeConvertArg(this._security, this._showExchangeTime, this._security);

                    TradeTimeSpanCollectionHelper.ChangeTradeTime(this._security.Market, session, timeConvertArg);
                    parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                    trend_asix_scales = parent_canvas.axis_x.get_scales();
                }
            }

            parent_canvas.plot_gridlines();
        }
        /// <summary>
        /// 获取股数单位
        /// </summary>
        /// <returns></returns>
        private uint GetVolumeUnit()
        {
            // 100 shares per unit is the fallback when the market has no Info.
            uint volumeUnit = 100;
            if (this._security.Market.Info != null)
            {
                volumeUnit = this._security.Market.Info.ShareCountPerUnit;
            }
            return volumeUnit;
        }

        /// <summary>
        /// Returns true only at exactly 21:00 or 09:00 by hour and minute, and seconds are ignored.
        /// For example, 21:00:30 gives true and 21:01 gives false.
        /// </summary>
        private bool ShouldFuturesPlot(DateTime dateTime)
        {
            if (dateTime.Hour.Equals(21))
            {
                if (dateTime.Minute.Equals(0))
                {
                    return true;
                }
            }

            if (dateTime.Hour.Equals(9))
            {
                if (dateTime.Minute.Equals(0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For an older history day, the axis is built from the reply's own timestamps. For a live
        /// single day, it is built from the session's trade time. The grid line count is synced to
        /// the axis count on every path.
        /// </summary>
        private void SetAxis(TrendReplyData trend_replied)
        {
            string session = time_zone_market_info_service.instance.GetSession(Security);
            if (this.is_history_trend && !this.is_history_lastest_day)
            {
                List<DateTime> times = new List<DateTime>();
                for (int i = 0; i < trend_replied.data.Count; i++)
                {
                    times.Add(trend_replied.data[i].date_time);
                }
                parent_canvas.axis_x.set_trading_session_collection_by_date_list(times);
                if (times.Count > 0)
                {
                    List<double> ratios = parent_canvas.axis_x.get_trading_session_collection_list(60);
                    parent_canvas.axes.x_ratios = Misc.convert_to_actual_layout(ratios, (parent_canvas.axis_x.get_count() - 1));
                    parent_canvas.grid_lines.x_ratios = Misc.convert_to_actual_layout(ratios, (parent_canvas.axis_x.get_count() - 1));
                    // Foreign markets override the computed ratios with six even divisions and
                    // hide the last axis label.
                    if (_security.Market.IsOneOfForeign())
                    {
                        parent_canvas.axes.x_ratios = Misc.average_layout(6);
                        parent_canvas.grid_lines.x_ratios = Misc.average_layout(6);
                        parent_canvas.axis_x.show_last = false;
                    }
                }
            }
            else if (mulity_day_trend_count == 1 && !string.IsNullOrEmpty(session))
            {
                ConvertTimeArg timeConvertArg;

                timeConvertArg = Helpers.GetTimeConvertArg(this._security, this._showExchangeTime, this._security);

                // The market's trade time is changed for the session before the axis reads it, so
                // the axis depends on this order.
                TradeTimeSpanCollectionHelper.ChangeTradeTime(this._security.Market, session, timeConvertArg);
                parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);

                trend_asix_scales = parent_canvas.axis_x.get_scales();
            }
            parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
        }

        /// <summary>
        /// The reply's previous close is used by default. Futures, spot and options switch to the
        /// stored pre_settlement whenever that is a number, which also changes what
        /// GetLeadLinePrice scales against.
        /// </summary>
        private void ResetPreClose(TrendReplyData trend_replied)
        {
            trend_replied.data_ex.TryGetValue(QuoteFields.prev_close, out FieldValue prevClose);

            pre_close = prevClose.ValueAsDouble();
            if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
            {
                if (!Double.IsNaN(pre_settlement))
                {
                    pre_close = this.pre_settlement;
                }
            }
        }


        /// <summary>
        /// A non-push reply also drops the extra tips and extra canvas children. A push keeps them
        /// and rebuilds only the series points.
        /// </summary>
        private void ClearData(bool is_push)
        {
            if (!is_push)
            {
                trend_series.ExtraTips.Clear();
                parent_chart_navi.core_chart.Extra_Canvas.Children.Clear();
            }

            trend_series_data.points.Clear();
            ma_series_data.points.Clear();
            ma_series_data.IsMutilSeriesData = false;
            trend_series_data.IsMutilSeriesData = false;

            hlz_series_data.points.Clear();
            number_data.points.Clear();
        }

        /// <summary>
        /// The latest price falls back to the axis base value when it is missing, NaN or
        /// double.MinValue. For new-three or Beijing, futures, spot and option markets, 0 also
        /// falls back, so a 0 price there plots at the base line instead of the bottom.
        /// </summary>
        private double GetLatest(Dictionary<QuoteField, FieldValue> field_values)
        {
            double latest = Double.NaN;
            if (field_values.ContainsKey(QuoteFields.latest))
            {
                latest = field_values[QuoteFields.latest].ValueAsDouble();
            }

            if (Double.IsNaN(latest) || latest == Double.MinValue)
            {
                latest = parent_canvas.axis_y.base_value;
            }

            if (Security.Market.IsOneOfNewThreeOrBeiJing() || this.Security.Market.IsFutureOrSpot() || Security.Market.IsOption())
            {
                if (latest == 0)
                {
                    latest = parent_canvas.axis_y.base_value;
                }
            }

            return latest;
        }

        /// <summary>
        /// The lead value is read as a ratio scaled by 10000. Non-push replies scale it against the
        /// axis base value, and pushes scale it against pre_close.
        /// </summary>
        private double GetLeadLinePrice(Dictionary<QuoteField, FieldValue> field_values, bool isPush)
        {
            double lead_line_price = Double.NaN;
            double lead_price = Double.NaN;

            if (field_values.TryGetValue(QuoteFields.lead_index, out FieldValue leadIndex))
            {
                if (leadIndex.TryValueAsDouble(out var value))
                {
                    lead_price = value;
                }
            }

            if (!isPush && !double.IsNaN(lead_price) && Double.MinValue != lead_price)
            {
                // The lead field is read as a ratio scaled by 10000. For non-push replies it is
                // applied to the axis base value. Example: 50 with base 20 gives (0.005 + 1) × 20
                // = 20.1. A missing value falls through to the fallback below.
                return (lead_price / 10000 + 1) * parent_canvas.axis_y.base_value;
            }

            // Only pushes reach here with a valid lead value. For example, 50 with pre_close 10
            // gives (0.005 + 1) × 10 = 10.05.
            if (!double.IsNaN(lead_price) && Double.MinValue != lead_price)
            {
                lead_line_price = (lead_price / 10000 + 1) * pre_close;
            }
            else
            {
                // Without a lead value, the last ma value is held, or NaN when the ma
                // series is empty.
                lead_line_price = ma_series_data.points.Count > 0 ? ma_series_data.points[ma_series_data.points.Count - 1].value : lead_line_price;
            }

            return lead_line_price;
        }

        /// <summary>
        /// Computes an amount-weighted average. Each trend price is weighted by the growth of the
        /// cumulative amount since the previous recorded point, and the latest price takes the
        /// remainder. For example, prices 10 and 11 at cumulative amounts 100 and 300, with latest
        /// 12 and total 600, give (1000 + 2200 + 3600) / 600 ≈ 11.33.
        /// </summary>
        private double GetHongkongIndexPrice(double transaction_amount, double security_latest, bool is_new_point)
        {
            double index_new_point = 0;
            double last = 0;
            for (int i = 0; i < ma_series_data.points.Count; i++)//计算出分时点
            {
                // When no new point was added, the last ma slot is the one being updated, so the
                // loop stops before it and the latest price stands for that minute.
                if (is_new_point == false && (i == ma_series_data.points.Count - 1))
                {
                    break;
                }
                // The loop bound is the ma count but it indexes trend points, so the trend series
                // must hold at least as many points as the ma series.
                polyline_point p = trend_series_data.points[i];
                var tmp_value = p.value;
                if (float_dic.ContainsKey(p.date_time))
                {
                    var cur_amount = float_dic[p.date_time].sum_transaction_amount;
                    index_new_point += ((cur_amount - last) * tmp_value);
                    last = cur_amount;
                }
            }
            index_new_point += ((transaction_amount - last) * security_latest);

            // A sum that is zero, negative or NaN returns the latest price instead of dividing.
            if (!(index_new_point > 0))
            {
                return security_latest;
            } 

            return index_new_point / transaction_amount;
        }

        /// <summary>
        /// The server's futures average is preferred whenever it is present. Otherwise the same
        /// running weighting as above is used, but over cumulative volume instead of amount.
        /// </summary>
        private double GetDomesticFutureAverage(Dictionary<QuoteField, FieldValue> field_values, double transaction_volume, double security_latest, bool is_new_point)
        {
            double average_price = Double.NaN;

            double index_futures_average = field_values.ContainsKey(QuoteFields.index_futures_average) ? field_values[QuoteFields.index_futures_average].ValueAsDouble() : Double.NaN;
            //有均价有成交量,直接使用index_futures_average字段返回的均价
            if (!double.IsNaN(index_futures_average) && index_futures_average != Double.MinValue)
            {
                average_price = index_futures_average;
            }
            else
            {
                //自己计算均价
                double index_new_point = 0;
                double last = 0;
                for (int i = 0; i < ma_series_data.points.Count; i++)
                {
                    if (is_new_point == false && (i == ma_series_data.points.Count - 1))
                    {
                        break;
                    }

                    polyline_point p = trend_series_data.points[i];
                    var tmp_value = p.value;//价格
                    if (float_dic.ContainsKey(p.date_time))
                    {
                        double cur = float_dic[p.date_time].sum_transaction_volume;
                        index_new_point += ((cur - last) * tmp_value);
                        last = cur;
                    }
                }
                index_new_point += ((transaction_volume - last) * security_latest);
                average_price = index_new_point / transaction_volume;
            }

            return average_price;
        }
        
        /// <summary>
        /// A server average of double.MinValue holds the last ma value, or NaN when the ma series
        /// is empty. A NaN cumulative volume reuses the previous total, so that minute adds no
        /// weight.
        /// </summary>
        private double GetForeignFutureAverage(Dictionary<QuoteField, FieldValue> field_values, ref double transaction_volume, double security_latest, bool is_new_point)
        {
            double average_price = Double.NaN;
            var index_futures_average = field_values.ContainsKey(QuoteFields.index_futures_average) ? field_values[QuoteFields.index_futures_average].ValueAsDouble() : Double.NaN;
            //有均价有成交量,直接使用index_futures_average字段返回的均价
            if (!double.IsNaN(index_futures_average) && index_futures_average != Double.MinValue)
            {

                average_price = index_futures_average;
            }
            else if (index_futures_average == Double.MinValue)
            {
                average_price = ma_series_data.points.Count > 0 ? ma_series_data.points.Last().value : average_price;
            }
            else
            {
                //自己计算均价
                double index_new_point = 0;
                double last = 0;

                //遍历每一个分钟
                for (int i = 0; i < ma_series_data.points.Count; i++)
                {
                    //未出最后一个点的均价时不统计当前点
                    if (is_new_point == false && (i == ma_series_data.points.Count - 1))
                    {
                        break;
                    }

                    polyline_point p = trend_series_data.points[i];
                    var tmp_value = p.value;//价格
                    if (float_dic.ContainsKey(p.date_time))
                    {
                        var cur = this.float_dic[p.date_time].sum_transaction_volume;
                        cur = double.IsNaN(cur) ? last : cur;
                        index_new_point += ((cur - last) * tmp_value);
                        last = cur;
                    }
                }
                // A NaN current volume becomes the last cumulative total, so the latest price adds
                // nothing. Because the parameter is ref, the caller also sees the replaced volume.
                transaction_volume = double.IsNaN(transaction_volume) ? last : transaction_volume;
                index_new_point += ((transaction_volume - last) * security_latest);
                average_price = index_new_point / transaction_volume;
            }

            return average_price;
        }

        /// <summary>
        /// Has no server average to use and always computes its own volume-weighted average. It
        /// handles NaN volumes like the foreign path, but the volume is not passed back to the
        /// caller.
        /// </summary>
        private double GetCommodityIndexAverage(double transaction_volume, double security_latest, bool is_new_point)
        {
            //自己计算均价
            double index_new_point = 0;
            double last = 0;
            for (int i = 0; i < ma_series_data.points.Count; i++)//计算出分时点
            {
                if (is_new_point == false && (i == ma_series_data.points.Count - 1))
                {
                    break;
                }
                polyline_point p = trend_series_data.points[i];
                var tmp_value = p.value;//价格
                if (float_dic.ContainsKey(p.date_time))
                {
                    var cur = float_dic[p.date_time].sum_transaction_volume;
                    cur = double.IsNaN(cur) ? last : cur;//前4个数据无成交量，cur可能为NaN
                    index_new_point += ((cur - last) * tmp_value);
                    last = cur;
                }
            }
            transaction_volume = double.IsNaN(transaction_volume) ? last : transaction_volume;
            index_new_point += ((transaction_volume - last) * security_latest);

            return index_new_point / transaction_volume;
        }
    }
}
