/*
 * Turns trend quote data into the intraday chart: the price line, the average-price line, breadth
 * columns, the auction line and a per-timestamp tooltip dictionary (float_dic). on_replied takes a
 * reply and fills in a missing previous close from the y-axis base value. When this pack is the
 * main series of a chart group, it caches the reply and calls on_update_replied. update_replied
 * reads the cached reply from group_trend_data_cache_dic and rebuilds every series, the axis
 * layout and float_dic from scratch in one pass. on_pushed and on_bid_push cache pushed data and
 * trigger another update. subscribe picks the quote fields to request and merges in the fields
 * wanted by the other trend packs in the same group.
 */
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;

namespace Module.Charting
{
    //分时图/PK 数据包
    public partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        #region 公有方法
        /// <summary>
        /// Rebuilds everything from the whole cached reply on each call, in this order: x-axis
        /// sessions, previous close, clearing old series, one loop that builds the points, then the
        /// y-axis layout and range, then handing the series data to the chart series. It returns
        /// early and changes nothing while the cache is null.
        /// </summary>
        public void update_replied()
        {
            TrendReplyData trend_replied_data = this.group_trend_data_cache_dic;
            if (trend_replied_data == null) { return; }

            // On the first load in the quotation page, the first overlay step runs before the
            // series are rebuilt. The second step, load_all_over_lap(false), runs at the end of
            // this method and clears is_first_load_cur_pack.
            if (this.is_in_quotation_page && this.is_first_load_cur_pack && family == chart_family.trend)
            {
                load_all_over_lap_first_step();
            }

            //获取交易时段和开收盘价

            var cur_in_session = time_zone_market_info_service.instance.GetSession(security);

            // A past day other than the latest builds its x axis from the timestamps actually
            // present in the reply, not from the market's session string.
            if (is_history_trend && !is_history_lastest_day)
            {

                List<DateTime> date_list = new List<DateTime>();
                foreach (TrendReplyDataItem info in trend_replied_data.data)
                {
                    date_list.Add(info.date_time);
                }
                // The date collection is set before the count check, so an empty reply still
                // resets the x axis; only the ratio layout needs at least one date.
                parent_canvas.axis_x.set_trading_session_collection_by_date_list(date_list);
                if (date_list.Count > 0)
                {
                    var lst = parent_canvas.axis_x.get_trading_session_collection_list(60);
                    // Axes and grid lines get the same ratios so labels sit on grid lines. The
                    // axis count minus one is passed because the last of n points sits at index
                    // n-1.
                    parent_canvas.axes.x_ratios = Misc.convert_to_actual_layout(lst, (double)parent_canvas.axis_x.get_count() - 1);
                    parent_canvas.grid_lines.x_ratios = Misc.convert_to_actual_layout(lst, (double)parent_canvas.axis_x.get_count() - 1);
                    // Foreign markets replace the session-based ratios with six equal divisions
                    // and hide the last x label.
                    if (_security.market.IsOneOfForeign)
                    {
                        parent_canvas.axes.x_ratios = Misc.average_layout(6);
                        parent_canvas.grid_lines.x_ratios = Misc.average_layout(6);
                        parent_canvas.axis_x.show_last = false;
                    }
                }
            }
            else if (mulity_day_trend_count == 1 && !string.IsNullOrEmpty(cur_in_session))
            {
                // A live single-day chart with a non-empty session string rewrites the profile's
                // trading sessions and caches the resulting scales in trend_asix_scales. Multi-day
                // charts skip both branches and keep their current x axis.
                _security.profile.change_trading_sessions(cur_in_session);
                parent_canvas.axis_x.set_trading_session_collection(this._security.profile.trading_sessions);
                trend_asix_scales = this.parent_canvas.axis_x.get_scales();
            }

            // The grid follows whatever x-axis count the branches above left in place.
            this.parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());

            //初始化前收盘或者昨结。
            FieldValue value = null;
            // on_replied writes prev_close into data_ex from the axis base value when the reply
            // lacks it and the base is known, so this lookup normally finds a value.
            trend_replied_data.data_ex.TryGetValue((Field)QuoteFields.prev_close, out value);
            this.pre_close = value.ValueAs<double>();
            // Futures and spot markets use the previous settlement instead. The 1e-10 test makes a
            // zero settlement fall back to the previous close.
            if (security.market.IsFutureOrSpot && !(double.IsNaN(pre_settlement)) && pre_settlement > 1e-10)
                pre_close = pre_settlement;
            // The base value is set only while it is NaN, so a base already set (for example by
            // on_replied for a historical day) takes precedence over pre_close.
            this.parent_canvas.axis_y.base_value = double.IsNaN(parent_canvas.axis_y.base_value) ? pre_close : parent_canvas.axis_y.base_value;

            //data为空,表示此时段没数据，清空曲线图
            this.float_dic.Clear();
            trend_series_data.points.Clear();
            ma_series_data.points.Clear();
            this.hlz_series_data.points.Clear();
            this.max_hlz_value = 0;
            number_data.points.Clear();

            // Running sums across the loop. Volume is summed in profile volume units, and
            // sum_transaction_avgprice holds the price-weighted increments used by the reply-side
            // average branches.
            double sum_transaction_volume = 0;//成交到手量总和(手)
            double sum_transaction_amount = 0;//成交额总和
            double sum_transaction_avgprice = 0;//均价总和(用于计算均价)

            // Previous cumulative amount or volume, depending on market, used to turn cumulative
            // reply fields into per-minute increments for the weighted average.
            double pre_cumulative = 0;

            // Previous open interest. Because it starts at 0, the first item's position increase
            // equals its whole position.
            double sum_position = 0;

            // Previous cumulative volume and amount, used for the per-minute increments stored in
            // float_dic.
            double pre_volume = 0;
            double pre_amount = 0;

            //调整当前图表坐标轴范围
            trend_series_data.start_position = double.NaN;

            // Each item adds exactly one point to trend_series_data and one to ma_series_data, so
            // both lists keep the same count and index. The push-side average loops rely on that
            // when they index trend points by the average list's count.
            foreach (TrendReplyDataItem item in trend_replied_data.data)
            {
                // A missing price is drawn at the base value, so the line stays flat at the
                // previous close until the first trade.
                double lastest_value = item.field_values[(Field)QuoteFields.latest].ValueAs<double>();
                if (double.IsNaN(lastest_value))
                {
                    lastest_value = parent_canvas.axis_y.base_value;
                }

                // start_position was reset to NaN just above, so it takes the first item's price.
                if (double.IsNaN(trend_series_data.start_position))
                {
                    trend_series_data.start_position = lastest_value;
                }

                // trend_max and trend_min are not reset in this method, so the range they track
                // only widens across calls.
                if (lastest_value > trend_max)
                {
                    trend_max = lastest_value;
                }
                if (lastest_value < trend_min)
                {
                    trend_min = lastest_value;
                }
                trend_series_data.points.Add(new polyline_point(lastest_value, item.date_time));

                double volume = 0;
                FieldValue value_volume;
                item.field_values.TryGetValue((Field)QuoteFields.transaction_volume, out value_volume);
                volume = value_volume.ValueAs<double>();

                if (!double.IsNaN(volume))
                {
                    // Example: a cumulative volume of 12000 with volume_unit 100 adds 120 to the
                    // running sum.
                    sum_transaction_volume += volume / _security.profile.volume_unit;
                }

                double amount = 0;
                FieldValue value2;
                item.field_values.TryGetValue((Field)QuoteFields.transaction_amount, out value2);
                amount = value2.ValueAs<double>();

                if (!double.IsNaN(sum_transaction_amount))
                {
                    sum_transaction_amount += amount;
                }

                double m_current_avg_price = 0;
                FieldValue value3;
                double hlz_value = double.NaN;
                // The breadth value is read before the average branches and scaled down by 100,
                // for example 250 becomes 2.5. It is only read for the two index markets listed.
                if (this.need_hlz)
                {
                    if (this._security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                    {
                        /*生成涨家力道数据列表，顺便附加数据*/
                        FieldValue hlz_value_Лechnical;
                        item.field_values.TryGetValue((Field)QuoteFields.rise_trend, out hlz_value_Лechnical);
                        hlz_value = hlz_value_Лechnical.ValueAs<double>();
                        if (!double.IsNaN(hlz_value))
                        {
                            hlz_value = hlz_value / 100.0;
                        }
                    }
                }
                #region current_value
                // Pushed items and reply items compute the average price differently. Pushed items
                // rebuild the weighted sum from float_dic on every item, while reply items
                // accumulate it incrementally.
                if (item.is_push_item)
                {
                    //根据证券判断当前value值应该为什么值，并配置对应的value3
                    bool is_in_range = true;
                    // These index markets have no average line. NaN keeps them out of min/max but
                    // still adds a point, which preserves the index alignment.
                    if (this._security.market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex))
                    {
                        m_current_avg_price = double.NaN;
                    }
                    else if ((this.is_need_lead_line(this._security)))
                    {
                        // lead_index is expressed in ten-thousandths relative to the previous
                        // close. Example: lead 50 with pre_close 3000 gives (0.005 + 1) × 3000 =
                        // 3015. When it is NaN the last average point is repeated, or NaN if none
                        // exists yet.
                        double lead_index = item.field_values[(Field)QuoteFields.lead_index].ValueAs<double>();
                        if (!double.IsNaN(lead_index))
                        {
                            m_current_avg_price = ((lead_index / 10000) + 1) * pre_close;
                        }
                        else
                        {
                            if (ma_series_data.points.Count > 0)
                            {
                                m_current_avg_price = ma_series_data.points[ma_series_data.points.Count - 1].value;
                            }
                            else
                            {
                                m_current_avg_price = double.NaN;
                            }
                        }
                    }
                    else if (this._security.market.IsOneOf(Markets.HongkongIndex))
                    {

                        // Each earlier minute's amount increment, read as the cumulative amounts
                        // in float_dic, is weighted by that minute's price, and the current item's
                        // increment is weighted by its price; the sum is divided by the cumulative
                        // amount. Example: earlier amounts 100 at 10 and 250 at 11, current 300 at
                        // 12 gives (1000 + 1650 + 600) / 300 ≈ 10.83. The latest price is used
                        // when the sum is not positive.
                        double sum = 0;
                        double s_last_volume = 0;
                        for (int index = 0; index < ma_series_data.points.Count; index++)
                        {
                            if (!is_in_range && index == ma_series_data.points.Count - 1)
                            {
                                break;
                            }
                            polyline_point polyline_point = trend_series_data.points[index];
                            double m_last_volume = polyline_point.value;
                            double s_cur_volume = float_dic[polyline_point.date_time].sum_transaction_amount;
                            sum += (s_cur_volume - s_last_volume) * m_last_volume;
                            s_last_volume = s_cur_volume;
                        }
                        sum += (amount - s_last_volume) * lastest_value;
                        m_current_avg_price = ((sum > 0) ? (sum / amount) : lastest_value);
                    }
                    else if (this._security.market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures) || this._security.market.IsOneofBonds)
                    {
                        // A server-supplied average is used when present. Otherwise the same
                        // weighted sum is built with cumulative volumes in place of amounts.
                        FieldValue value_m_current_avg_price = item.field_values[(Field)QuoteFields.index_futures_average];
                        if (!double.IsNaN(value_m_current_avg_price.ValueAs<double>()))
                        {
                            m_current_avg_price = value_m_current_avg_price.ValueAs<double>();
                        }
                        else
                        {
                            double sum = 0;
                            double m_last_volume = 0;
                            for (int index = 0; index < ma_series_data.points.Count; index++)
                            {
                                if (!is_in_range && index == ma_series_data.points.Count - 1)
                                {
                                    break;
                                }
                                polyline_point point = trend_series_data.points[index];
                                double m_last_price = point.value;
                                double s_cur_volume = float_dic[point.date_time].sum_transaction_volume;
                                sum += (s_cur_volume - m_last_volume) * m_last_price;
                                m_last_volume = s_cur_volume;
                            }
                            sum += (volume - m_last_volume) * lastest_value;
                            m_current_avg_price = sum / volume;

                        }
                    }
                    else if (_security.market.IsOneOf(Markets.ForeignFutures))
                    {
                        // Same weighting over cumulative volume as the branch above, but without a
                        // server-supplied average to prefer.
                        double sum = 0;
                        double s_last_volume = 0;
                        for (int index = 0; index < ma_series_data.points.Count; index++)
                        {
                            if (!is_in_range && index == ma_series_data.points.Count - 1)
                            {
                                break;
                            }
                            polyline_point polyline_point = trend_series_data.points[index];
                            double s_last_price = polyline_point.value;
                            double s_cur_volume = float_dic[polyline_point.date_time].sum_transaction_volume;
                            sum += (s_cur_volume - s_last_volume) * s_last_price;
                            s_last_volume = s_cur_volume;
                        }
                        sum += (volume - s_last_volume) * lastest_value;
                        m_current_avg_price = sum / volume;
                    }
                    else
                    {
                        m_current_avg_price = amount / volume;/*实时推送的,均价=成交额/成交量*/
                    }
                }
                #endregion
                else
                {
                    // Reply items, where the previous cumulative value lives in pre_cumulative
                    // instead of being re-read from float_dic.
                    if (this._security.market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.NewThreeBoardIndex))
                    {
                        m_current_avg_price = double.NaN;
                    }
                    else if (this._security.market.CanSupportLeadIndex)
                    {
                        item.field_values.TryGetValue((Field)QuoteFields.lead_index, out value3);
                        // Unlike the push branch, this branch scales lead_index against the axis
                        // base value rather than pre_close.
                        m_current_avg_price = ((value3.ValueAs<double>() / 10000) + 1) * parent_canvas.axis_y.base_value;//领先指标
                    }
                    else if (_security.market == Markets.HongkongIndex)/*港股成交额/成交量计算均价，某些时候误差相当大，不知道为什么，经验证使用深大的公式计算(成交/指数)值才合理*/
                    {
                        // A price that is not positive is replaced by the base value before
                        // weighting. Example: amounts 100 then 250 at prices 10 and 11 give
                        // 1000/100 = 10, then (1000 + 150 × 11)/250 = 10.6.
                        double value_gg = parent_canvas.axis_y.base_value;
                        double use_value = (lastest_value > 0) ? lastest_value : value_gg;
                        sum_transaction_avgprice += (amount - pre_cumulative) * use_value;
                        if (double.IsNaN(sum_transaction_avgprice))
                        {
                            m_current_avg_price = double.NaN;

                        }
                        else
                        {
                            m_current_avg_price = ((sum_transaction_avgprice > 0) ? (sum_transaction_avgprice / amount) : (value_gg));//计算均价
                        }
                        pre_cumulative = amount;
                    }
                    else if (this._security.market.IsOneOf(Markets.ShangHaiGold, Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures) || this._security.market.IsOneofBonds)
                    {
                        double value_ggs = parent_canvas.axis_y.base_value;
                        double use_value = (lastest_value > 0) ? lastest_value : value_ggs;
                        // The weighted sum is accumulated even when the server average is used
                        // below, so a later item lacking that field still divides a complete sum.
                        sum_transaction_avgprice += (volume - pre_cumulative) * use_value;
                        FieldValue value_m_current_avg_price = item.field_values[(Field)QuoteFields.index_futures_average];
                        if (!double.IsNaN(value_m_current_avg_price.ValueAs<double>()))
                        {
                            m_current_avg_price = value_m_current_avg_price.ValueAs<double>();
                        }
                        else if (double.IsNaN(sum_transaction_avgprice))
                        {
                            m_current_avg_price = double.NaN;
                        }
                        else
                        {
                            m_current_avg_price = sum_transaction_avgprice / volume;//计算均价
                        }
                        pre_cumulative = volume;
                    }
                    else if (_security.market.IsOneOf(Markets.ForeignFutures))
                    {
                        double value_gg = parent_canvas.axis_y.base_value;
                        double use_value = (lastest_value > 0) ? lastest_value : value_gg;
                        // Same running volume-weighted average as above, without a server field to
                        // prefer.
                        sum_transaction_avgprice += (volume - pre_cumulative) * use_value;
                        if (double.IsNaN(sum_transaction_avgprice))
                        {
                            m_current_avg_price = double.NaN;
                        }
                        else
                        {
                            m_current_avg_price = sum_transaction_avgprice / volume;//计算均价
                        }
                        pre_cumulative = volume;
                    }
                    else
                    {
                        // Live data divides cumulative amount by cumulative volume. Historical
                        // data prefers the average_price field and falls back to the running sums
                        // only when that field is bad.
                        item.field_values.TryGetValue((Field)QuoteFields.average_price, out value3);
                        if (!this.is_history_trend)
                        {
                            m_current_avg_price = amount / volume;/*实时推送的,均价=成交额/成交量*/
                        }
                        else
                        {
                            if (value3.IsBad)
                            {
                                m_current_avg_price = sum_transaction_amount / sum_transaction_volume / _security.profile.volume_unit;
                            }
                            else
                            {
                                m_current_avg_price = value3.ValueAs<double>();
                            }
                        }
                    }

                }

                // Only non-NaN, non-zero breadth values become columns. max_hlz_value keeps the
                // signed value of largest magnitude, which guarantees a non-zero divisor in
                // reset_hlz_y_value whenever any column exists.
                if (this.need_hlz)
                {
                    if (this._security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                    {
                        /*生成涨家力道数据列表，顺便附加数据*/
                        if (!double.IsNaN(hlz_value))
                        {
                            if (hlz_value != 0)
                            {
                                if (Math.Abs(max_hlz_value) < Math.Abs(hlz_value))
                                {
                                    max_hlz_value = hlz_value;
                                }
                                // Each column starts at the base line (or pre_close); its end
                                // value is the raw breadth value until reset_hlz_y_value maps it
                                // into price space.
                                double middle_series_y_value = double.IsNaN(parent_canvas.axis_y.base_value) ? pre_close : parent_canvas.axis_y.base_value;
                                hlz_series_data.points.Add(new column_point(middle_series_y_value, hlz_value, item.date_time, ""));
                            }

                        }
                    }
                }
                // A NaN average is kept out of the ranges but is still added as a point below, so
                // average and price points stay one-to-one.
                if (!double.IsNaN(m_current_avg_price))
                {
                    if (m_current_avg_price > ma_max)
                    {
                        ma_max = m_current_avg_price;
                    }
                    if (m_current_avg_price < ma_min)
                    {
                        ma_min = m_current_avg_price;
                    }
                    if (m_current_avg_price > trend_max)
                    {
                        trend_max = m_current_avg_price;
                    }
                    if (m_current_avg_price < trend_min)
                    {
                        trend_min = m_current_avg_price;
                    }

                }
                ma_series_data.points.Add(new polyline_point(m_current_avg_price, item.date_time));

                //附加涨跌、涨跌幅数据
                var m_rise_and_fall = (lastest_value - pre_close);/*涨跌*/
                double m_rise_precent = (lastest_value - pre_close) / pre_close;/*涨跌幅*/
                // Cumulative amount and volume are stored alongside the per-minute increments. The
                // push-side average loops read these cumulative fields back by timestamp.
                float_item_data cur_data = new float_item_data()
                {
                    date_time = item.date_time,
                    lastest_price = lastest_value,
                    average_price = m_current_avg_price,
                    rise_and_fall = m_rise_and_fall,
                    rise_precent = m_rise_precent,
                    sum_transaction_amount = amount,
                    sum_transaction_volume = volume,
                    transaction_volume = volume - pre_volume,
                    transaction_amount = amount - pre_amount
                };
                pre_volume = volume;
                pre_amount = amount;
                // NaN is reset to 0 so the next item's increment is computed against zero instead
                // of becoming NaN.
                if (double.IsNaN(pre_volume))
                {
                    pre_volume = 0;
                }
                if (double.IsNaN(pre_amount))
                {
                    pre_amount = 0;
                }

                if (this._security.market.IsFutureOrSpot)
                {
                    // Futures and spot items carry open interest and its change since the previous
                    // item as extra tooltip data.
                    var position_value = item.field_values[(Field)QuoteFields.position];
                    cur_data.set_extra_data(QuoteFields.position, position_value);
                    var cur_position = position_value.ValueAs<double>();
                    double cur_increase = (cur_position - sum_position);
                    sum_position = cur_position;
                    cur_data.set_extra_data(QuoteFields.position_increase, new FieldValue(cur_increase));
                }
                if (this._security.market.IsSpot)
                {
                    // Spot items also carry bid and ask counts.
                    FieldValue hlzz = item.field_values[(Field)QuoteFields.bid_count];
                    cur_data.set_extra_data(QuoteFields.bid_count, hlzz);


                    var ssss = item.field_values[(Field)QuoteFields.ask_count];
                    cur_data.set_extra_data(QuoteFields.ask_count, ssss);
                }

                // Writing through the indexer replaces an entry with the same timestamp instead of
                // throwing on a duplicate.
                this.float_dic[item.date_time] = cur_data;

            }
            double r_height = parent_canvas.plot_area.Height;
            // The height is halved, divided by 30, floored and doubled, so the row count is always
            // even. Example: a height of 250 gives floor(4.17) = 4, so 8 rows. Mini apps always
            // use 2.
            row_max = (uint)(Math.Floor(r_height / 2 / 30)) * 2;
            if (this.row_max < 1)
            {
                row_max = 1;
            }
            if (IsMiniApp)
                row_max = 2;
            parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);
            // Example: price_decimal 2 gives the format "F2".
            parent_canvas.axis_y.format_string = "F" + _security.profile.price_decimal;
            // A fixed-percent axis keeps its type; any other type is reset to the security's
            // default.
            if (parent_canvas.axis_y.show_type != axis_type.axis_type_fixpercent)
            {
                parent_canvas.axis_y.show_type = _security.profile.show_info.axis_y_deault_type;
            }
            parent_canvas.axis_x.show_last = true;
            if (_security.market.IsOneOfForeign)
                parent_canvas.axis_x.show_last = false;

            // Without overlays the y range is always recomputed from half the rows (at least 1).
            // With overlays it is recomputed only when the trend extremes leave the current range,
            // so a range widened for overlays is otherwise kept.
            if (list_over_lap_polyline.Count <= 0)
            {
                this.reset_axis_y_range(Math.Max((uint)(row_max / 2), 1));
            }
            else
            {
                if (!this.parent_canvas.axis_y.is_in_range(trend_max) || !this.parent_canvas.axis_y.is_in_range(trend_min))
                {
                    this.reset_axis_y_range(Math.Max((uint)(row_max / 2), 1));
                }

            }


            // The breadth columns are rescaled after the y range is set, because the rescale reads
            // the axis maximum.
            if (this.need_hlz)
            {
                if (this._security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                {
                    this.hlz_series_data = reset_hlz_y_value(hlz_series_data);
                }
            }



            // Series data is handed to the chart unless all of these hold together: first
            // unusual-changes reload in the quotation trend page, this exact security, and the
            // user has opened the unusual canvas.
            if (!this.is_in_quotation_page || !this.is_first_reload_unusual_changes || family != chart_family.trend || this.security.CompareTo(new Security((Market)"USHI", (Code)"1A0001")) != 0 || !this.parent_chart_navi.core_chart.is_user_open_unusual_canvas)
            {

                this.hlz_series.series_data = (hlz_series_data);
                this.parent_canvas.plot_gridlines();
                this.ma_series.series_data = (ma_series_data);
                this.trend_series.series_data = (trend_series_data);
                this.bid_series.series_data = (bid_series_data);
                this.info_mine_series.series_data = (m_info_mine_series_data);
                update_9zhuan_data();
                // On the first load, the draw-line reload command runs against the main window,
                // the first-load flag is cleared, then the overlays load.
                if (this.is_in_quotation_page && this.is_first_load_cur_pack && family == chart_family.trend)
                {
                    ((ConsoleCommand)ConsoleCommands.app_reload_drawline_command).command.Execute(null, System.Windows.Application.Current.MainWindow);
                    this.is_first_load_cur_pack = false;
                    load_all_over_lap(false);
                }
            }


        }
        /// <summary>
        /// Maps each column end to base + 0.4 × (axis max − base) × value / |max_hlz_value|, so the
        /// largest magnitude reaches 40% of the way to the top and negative values mirror below the
        /// base. close_price is set to -1 or 1 as the sign. Example: max 3100, base 3000, max_hlz
        /// 2.5, value −1.25 gives 2980. Points are changed in place and the same object is
        /// returned.
        /// </summary>
        private column_series_data reset_hlz_y_value(column_series_data hlz_data)
        {
            column_series_data result_data = new column_series_data();
            double m_max = this.parent_canvas.axis_y.get_max_value();
            double top = double.IsNaN(parent_canvas.axis_y.base_value) ? pre_close : parent_canvas.axis_y.base_value;
            foreach (var item in hlz_data.points)
            {
                var value = (((item.end_value / Math.Abs(this.max_hlz_value))));
                if (item.end_value <= 0)
                {
                    item.close_price = -1;
                }
                else
                {
                    item.close_price = 1;
                }
                var target = ((m_max - top) * value) * 0.4 + top;
                item.end_value = target;
            }
            return hlz_data;
        }
        #region IRequestReply 成员
        /// <summary>
        /// Marks the requestor as handled before anything else. An empty or null reply, or one with
        /// no data_ex, clears the series, redraws axes and grid, clears the cache, reports the
        /// update and reloads overlays, then returns.
        /// </summary>
        public override void on_replied(ReplyData replied)
        {
            requestor._is_ui_handled_state = is_ui_handled_state.TRUE;//这块代码用于标志数据已经计算和挪用完毕。

            TrendReplyData replied_data = replied as TrendReplyData;
            if (replied_data == null || replied_data.data_ex == null || replied_data.data_ex.Count <= 0)
            {
                //data为空,表示此时段没数据，清空曲线图
                if (this.is_history_trend)
                {
                    p_chart_Widget.reset_popup_content();
                }


                this.ma_series_data.points.Clear();
                this.trend_series_data.points.Clear();
                this.bid_series_data.points.Clear();
                this.number_data.points.Clear();
                this.ma_series.series_data = (ma_series_data);
                this.trend_series.series_data = (trend_series_data);
                this.bid_series.series_data = (bid_series_data);
                this.number_series.series_data = (number_data);
                this.parent_canvas.plot_gridlines();
                this.parent_canvas.plot_axes();
                this.ClearDataCache();
                this.on_update_replied(false);
                load_all_over_lap(true);

                return;
            }
            //补全分时图prev_close is null的情况
            if (is_history_trend)
            {
                // For a historical day, the reply's previous settlement (futures and spot) or
                // previous close becomes both the axis base and pre_settlement.
                if (replied_data.data_ex.ContainsKey((Field)QuoteFields.prev_close) || replied_data.data_ex.ContainsKey((Field)QuoteFields.pre_settlement))
                {
                    double _prev_close = replied_data.data_ex[(Field)(_security.market.IsFutureOrSpot ? QuoteFields.pre_settlement : QuoteFields.prev_close)].ValueAs<double>();
                    parent_canvas.axis_y.base_value = _prev_close;
                    pre_settlement = _prev_close;
                }
            }
            // When the reply carries neither field, the known axis base is written back into
            // data_ex so update_replied can read a previous value from it.
            if (!replied_data.data_ex.ContainsKey((Field)QuoteFields.prev_close) && !replied_data.data_ex.ContainsKey((Field)QuoteFields.pre_settlement))
            {
                if (!double.IsNaN(parent_canvas.axis_y.base_value))
                {
                    //实时最后一行为接口更新，返影分时的字段为昨收盘且没值，
                    if (_security.market.IsFutureOrSpot)
                        replied_data.data_ex[(Field)QuoteFields.pre_settlement] = new FieldValue(parent_canvas.axis_y.base_value);
                    else
                        replied_data.data_ex[(Field)QuoteFields.prev_close] = new FieldValue(parent_canvas.axis_y.base_value);
                }
            }

            // Only the main series of a group caches and redraws. When an auction line is needed,
            // the redraw waits until the bid requestor is also marked handled.
            if (m_group_manager_id > 0 && this._is_main_serise_in_group)//如果是分时组，并且是主要系列，则会把其余数据包的数据全部返回后，一起绘制上去
            {
                cache_realtime_trend_data(replied_data);

                if (this.is_need_bid)
                {
                    if (this.bid_requestor._is_ui_handled_state == is_ui_handled_state.TRUE)
                    {

                        this.on_update_replied(false);
                    }
                }
                else
                {
                    this.on_update_replied(false);
                }
            }
        }

        /// <summary>
        /// Subscribes this security to previous close, plus previous settlement for futures and
        /// spot.
        /// </summary>
        public Subscriptor quotation_subscribe()
        {
            List<Field> other_fields = new List<Field>() { (Field)QuoteFields.prev_close };
            if (_security.market.IsFutureOrSpot)
            {
                other_fields.Add((Field)QuoteFields.pre_settlement);
            }
            GenericSubscriptionArgs args =
                new GenericSubscriptionArgs(
                    "TrendAndMaPack.quotation_subscribe",
                    new List<Security>() { _security }, other_fields);
            return DataService.Current.Provider.SendSubscription(args);
        }

        /// <summary>
        /// Returns null for a bad security. Otherwise the field list is built per market.
        /// </summary>
        public override Subscriptor subscribe()
        {
            if (_security.IsBad)
                return null;
            List<Field> need_subscribe_field = new List<Field>() { (Field)QuoteFields.latest, (Field)QuoteFields.transaction_volume, (Field)QuoteFields.transaction_amount, (Field)QuoteFields.high, (Field)QuoteFields.low };
            if (this._security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                need_subscribe_field.Add((Field)QuoteFields.lead_index);
            }
            if (need_hlz)
            {
                if (this._security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                {
                    need_subscribe_field.Add((Field)QuoteFields.rise_trend);
                }
            }
            if (this._security.market.IsOneofBonds)
            {
                need_subscribe_field.Add((Field)QuoteFields.index_futures_average);
            }
            if (_security.market.IsFutureOrSpot || this._security.market.IsOneofBonds)
            {
                need_subscribe_field.Add((Field)QuoteFields.position);
                need_subscribe_field.Add((Field)QuoteFields.index_futures_average);
                need_subscribe_field.Remove((Field)QuoteFields.average_price);
            }
            if (_security.market.IsSpot)
            {
                need_subscribe_field.Add((Field)QuoteFields.bid_count);
                need_subscribe_field.Add((Field)QuoteFields.ask_count);
            }
            // The requested set is filled only for the main series of a group; any other pack
            // sends an empty field set.
            HashSet<Field> group_fields = new HashSet<Field>();
            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group)
            {
                foreach (var item in need_subscribe_field)
                {
                    group_fields.Add(item);
                }
                GroupGather group = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out group))
                {
                    foreach (SecuritySeriesPack pack in group.all_other_serise)
                    {
                        if (pack is TrendBasePack)
                        {
                            // Beat packs add their fields only for foreign markets.
                            if (pack is BeatPack && !_security.market.IsOneOfForeign)
                                continue;
                            var other_fields = (pack as TrendBasePack).get_pre_request_fields();
                            if (other_fields != null)
                            {
                                foreach (var item in other_fields)
                                {
                                    group_fields.Add(item);
                                }
                            }

                        }

                    }

                }

                // Previous close and settlement are removed from the trend request;
                // quotation_subscribe requests them.
                if (group_fields.Contains((Field)QuoteFields.prev_close)) { group_fields.Remove((Field)QuoteFields.prev_close); }
                if (group_fields.Contains((Field)QuoteFields.pre_settlement)) { group_fields.Remove((Field)QuoteFields.pre_settlement); }
            }
            var args =
                new TrendSubscriptionArgs(
                    "TrendAndMaPack.subscribe",
                    this._security, group_fields);
            return DataService.Current.Provider.SendSubscription(args);

        }

        #endregion

        /// <summary>
        /// Only the first pushed item extends the auction line. A NaN price falls back to the base
        /// value, and a point equal to one already present is not added twice.
        /// </summary>
        public void on_bid_push(PushData replied)
        {
            //竞价 
            AuctionPushData bid_replied_data = replied as AuctionPushData;
            if (bid_replied_data.data.Count == 0)
            {
                return;
            }

            double bid_increase = bid_replied_data.data[0].field_values[(Field)QuoteFields.latest].ValueAs<double>();

            if (double.IsNaN(bid_increase))
            {
                bid_increase = parent_canvas.axis_y.base_value;
            }
            if (bid_increase > bid_max)
            {
                bid_max = bid_increase;
            }
            if (bid_increase < bid_min)
            {
                bid_min = bid_increase;
            }

            if (!bid_series_data.points.Contains(new polyline_point(bid_increase, bid_replied_data.data[0].date_time)))
            {
                bid_series_data.points.Add(new polyline_point(bid_increase, bid_replied_data.data[0].date_time));
            }

            // The y range is recomputed before the series is reassigned so the new auction point
            // fits.
            this.reset_axis_y_range(row_max / 2);
            this.bid_series.series_data = (bid_series_data);

            this.cache_realtime_bid_PushData(bid_replied_data);

            this.on_update_replied(true);

        }

        /// <summary>
        /// Every item is appended to the group auction cache, but only when this pack is the
        /// group's main series.
        /// </summary>
        private void cache_realtime_bid_PushData(AuctionPushData bid_replied)
        {
            try
            {
                if (bid_replied.data.Count > 0)
                {
                    foreach (AuctionPushDataItem item in bid_replied.data)
                    {
                        double latestvol = item.field_values[(Field)QuoteFields.latest_transaction_volume].ValueAs<double>();
                        DateTime date_time = item.date_time;
                        if (m_group_manager_id > 0 && this._is_main_serise_in_group)
                        {
                            /*将实时推送的缓存起来，*/
                            this.group_bid_data_cache_dic.data.Add(new AuctionReplyDataItem(item.date_time, item.field_values));
                        }
                    }
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// True only for the two mainland index markets.
        /// </summary>
        private bool is_need_lead_line(Security m_security)
        {
            if (m_security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true when the incoming cumulative volume is lower than the one stored for the
        /// same timestamp, or, failing that, for the previous one. Example: stored 5000 and
        /// incoming 4800 gives true. It returns false when neither timestamp is in float_dic.
        /// </summary>
        private bool filter(DateTime now_time, DateTime pretime, Dictionary<Field, FieldValue> field_values)
        {
            double sum_transaction_volume = 0;//成交到手量总和(手)
            FieldValue value_volume;
            field_values.TryGetValue((Field)QuoteFields.transaction_volume, out value_volume);
            sum_transaction_volume = value_volume.ValueAs<double>();
            if (float_dic.ContainsKey(now_time))
            {
                if (sum_transaction_volume < float_dic[now_time].sum_transaction_volume)
                {
                    return true;
                }
                return false;
            }
            else if (float_dic.ContainsKey(pretime))
            {
                if (sum_transaction_volume < float_dic[pretime].sum_transaction_volume)
                {
                    return true;
                }
                return false;
            }
            return false;

        }
        /// <summary>
        /// An empty push is ignored. Otherwise it is cached, then routed to the single-day or
        /// multi-day update.
        /// </summary>
        public override void on_pushed(PushData replied)
        {
            TrendPushData recv = replied as TrendPushData;
            if (recv.data.Count == 0)
            {
                return;
            }
            this.cache_realtime_PushData(recv);
            if (this.mulity_day_trend_count == 1)
            {
                this.on_update_replied(true);
            }
            else
            {
                on_mulity_update_replied(true);
            }

        }

        #endregion

        /// <summary>
        /// For each overlay polyline, the value at date_key is shown against its base as a signed
        /// two-decimal percent padded to 7 characters. Example: 10.5 against base 10 gives "
        /// +5.00%". Multi-day charts use the base stored for that day; a zero or NaN daily base
        /// leaves the text empty but still emits the row.
        /// </summary>
        private void over_lap_top_bar_update(DateTime date_key, chart_group_Widget p_chart_Widget)
        {
            int count_allow_to_draw = 0;
            foreach (code_to_name item in list_over_lap)
            {
                if (item.data != null && item.data.series_data != null)
                {
                    ISeriesData series_data = item.data.series_data;
                    if (series_data is polyline_series_data)
                    {
                        polyline_series_data temp = series_data as polyline_series_data;
                        double value = this.get_value_form_series_data(date_key, temp);
                        // This test also rejects NaN, since every comparison with NaN is false.
                        if (!(value >= 0))
                            continue;

                        double rise_precent = 0.0;
                        string show_text = string.Empty;

                        if (this.mulity_day_trend_count == 1)
                        {
                            rise_precent = (value - item.base_value) / item.base_value * 100;
                            show_text = rise_precent.ToString("F2") + "%";
                        }
                        else
                        {
                            //获取当前基准值
                            if (item.over_mulity_date_basevalue.ContainsKey(date_key.ToString("yyyyMMdd")))
                            {
                                double cur_base = item.over_mulity_date_basevalue[date_key.ToString("yyyyMMdd")];
                                if (cur_base != 0 && !double.IsNaN(cur_base))
                                {
                                    rise_precent = (value - cur_base) / cur_base * 100;
                                    show_text = rise_precent.ToString("F2") + "%";
                                }
                            }
                            else
                            {
                                rise_precent = (value - item.base_value) / item.base_value * 100;
                                show_text = rise_precent.ToString("F2") + "%";
                            }

                        }

                        if (rise_precent > 0)
                        {
                            show_text = "+" + show_text;
                        }
                        show_text = show_text.PadLeft(7);

                        TitleBarDataNotifyEventArgs dataCollection = new TitleBarDataNotifyEventArgs();
                        // Keys carry the overlay's index in list_over_lap, while
                        // count_allow_to_draw counts only the overlays actually drawn and is
                        // passed as their slot.
                        dataCollection.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("name" + list_over_lap.IndexOf(item).ToString(), new FieldValue("【" + item._name + "】")));
                        dataCollection.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("latest" + list_over_lap.IndexOf(item).ToString(), new FieldValue(value.ToString("F2"))));
                        dataCollection.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("rise_percentage" + list_over_lap.IndexOf(item).ToString(), new FieldValue(show_text)));

                        p_chart_Widget.FillOverLapTitleBarContent(null, dataCollection, count_allow_to_draw, item._se);
                        count_allow_to_draw++;

                    }
                }


            }

        }
    }
}
