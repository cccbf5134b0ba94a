/*
 * Builds the list of quote fields for a trend request and sends it, and sizes the price axis and
 * the percentage axis of the parent canvas around a base value. request picks fields by market,
 * then takes one of three paths: a historical date sends only this series' fields; a multi-day
 * view on the quotation page sends the stored date string; any other case sends "0". On the
 * multi-day and "0" paths the set sent is merged with the fields of the other trend packs in the
 * group when this pack is the group's main series. reset_axis_y_range reads the min and max values
 * held on the pack, so it relies on those being filled before it runs.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Module.Charting;
using System.Windows;
using System.Collections.Generic;
using System.Data;
using System;
using Weldalio.Common;
using Weldalio.DataModel.Business;
using static Weldalio.Table.PushJobsExtension;
using System.Linq;

namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        /// <summary>
        /// Returns the awaited reply of BatchRequestTrend, or null when a multi-day view has no
        /// date string yet, so callers must handle a null result.
        /// </summary>
        public async System.Threading.Tasks.Task<TrendReplyData> request()
        {
            var fields = new List<QuoteField>() { QuoteFields.transaction_volume, QuoteFields.transaction_amount };
            ;
            // Only Shanghai and Shenzhen index markets get lead_index, and rise_trend is added for
            // them only when need_hlz is set.
            if (_security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                fields.Add(QuoteFields.lead_index);
            }

            if (need_hlz)
            {
                if (_security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                {
                    fields.Add(QuoteFields.rise_trend);
                }
            }

            if (_security.Market.IsOneofBonds())
            {
                fields.Add(QuoteFields.index_futures_average);
            }

            // A market that passes both the bond check and the futures-or-spot check adds
            // index_futures_average twice to this list; the history path sends the list as it is,
            // while the merged set below holds each field once.
            if (_security.Market.IsFutureOrSpot())
            {
                fields.Add(QuoteFields.position);
                fields.Add(QuoteFields.position_increase);
                fields.Add(QuoteFields.index_futures_average);
            }
            if (_security.Market.IsSpot())
            {
                fields.Add(QuoteFields.bid_count);
                fields.Add(QuoteFields.ask_count);
            }

            // The history path sends only this series' own fields and skips the group merge and
            // the prev_close and pre_settlement removal.
            if (this.is_history_trend)
            {
                // The date is copied before the await so the reply can be compared with the date
                // selected when it arrives.
                DateTime trade_date = this._history_trend_date;
                TrendReplyData tmp = await this.BatchRequestTrend(this._security, to_datetime_string(trade_date), fields);
                // If _history_trend_date changed while the request was pending, the reply belongs
                // to a date no longer selected and is marked Donthandle.
                if (trade_date != this._history_trend_date)
                {
                    tmp.Donthandle = true;
                }
                return tmp;
            }

            // A set is used so that a field asked for by several series in the group is requested
            // once.
            HashSet<QuoteField> all_fields = new HashSet<QuoteField>();

            // The merge runs only when this pack belongs to a group (id above zero) and is the
            // group's main series.
            if (m_group_manager_id > 0 && this._is_main_serise_in_group)
            {
                foreach (var v in fields)
                {
                    all_fields.Add(v);
                }


                GroupGather gg = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg))
                {
                    foreach (var v in gg.all_other_serise)
                    {
                        if (v is TrendBasePack)
                        {
                            // BeatPack series add their fields only for foreign markets; for any
                            // other market they are skipped.
                            if (v is BeatPack)
                            {
                                if (!_security.Market.IsOneOfForeign())
                                {
                                    continue;
                                }
                            }

                            // A series that returns null from get_pre_request_fields contributes
                            // nothing.
                            List<QuoteField> field_in_series = (v as TrendBasePack).get_pre_request_fields();
                            if (field_in_series != null)
                            {
                                foreach (var v_field in field_in_series)
                                {
                                    all_fields.Add(v_field);
                                }
                            }
                        }
                    }
                }
            }

            // prev_close and pre_settlement are taken out of the merged set, so this request never
            // asks for them even when a grouped series listed them.
            if (all_fields.Contains(QuoteFields.prev_close))
            {
                all_fields.Remove(QuoteFields.prev_close);
            }
            if (all_fields.Contains(QuoteFields.pre_settlement))
            {
                all_fields.Remove(QuoteFields.pre_settlement);
            }
            // The multi-day path is used only when more than one day is shown and the pack is on
            // the quotation page; an empty date string stops the request and returns null.
            if (this.mulity_day_trend_count > 1 && is_in_quotation_page)
            {
                if (this.mulity_trend_date == "")
                {
                    return null;
                }
                return await this.BatchRequestTrend(_security, this.mulity_trend_date, all_fields);
            }
            else
            {
                return await this.BatchRequestTrend(_security, "0", all_fields);
            }

        }

        /// <summary>
        /// Sets the price axis range symmetric around base_value and the matching percentage range,
        /// keeping a half-range of at least max_row price ticks; a max_row of zero or a missing
        /// canvas leaves both axes untouched.
        /// </summary>
        private void reset_axis_y_range(uint max_row)
        {
            if (max_row == 0 || this.parent_canvas == null)
            {
                return;
            }
            // limit_up is a string, and only the exact text "true" selects Percentage4 for the
            // percentage axis.
            string is_need_limit = ChangeAxisType.limit_up;
            // A logarithmic price axis keeps the percentage axis type it already has.
            if (parent_canvas.axis_y.show_type != AxisYType.Log)
            {
                parent_canvas.axis_ya.show_type = (is_need_limit == "true" ? AxisYType.Percentage4 : AxisYType.Percentage);
            }
            double base_value = parent_canvas.axis_y.base_value;
            // The kcb extremes are folded into the bid extremes only after both have moved off
            // their sentinel values; the results are taken as absolute values.
            if (parent_canvas.has_kcb_jihe && kcb_max != double.MaxValue && kcb_min != double.MinValue)
            {
                bid_min = Math.Abs(Math.Min(kcb_min, bid_min));
                bid_max = Math.Abs(Math.Max(kcb_max, bid_max));
            }
            double max = 0;
            double min = 0;
            // Bid extremes widen the range only when bids are enabled on the pack and the market
            // supports them.
            if (is_need_bid && is_need_bid_by_market(_security))
            {
                min = Math.Abs(base_value - Math.Min(Math.Min(ma_min, trend_min), bid_min));
                max = Math.Abs(base_value - Math.Max(Math.Max(ma_max, trend_max), bid_max));
            }
            else
            {
                min = Math.Abs(base_value - Math.Min(ma_min, trend_min));
                max = Math.Abs(base_value - Math.Max(ma_max, trend_max));
            }

            // sub is the larger distance from base_value to the lowest or the highest plotted
            // value, so the range stays symmetric.
            double sub = Math.Max(min, max);
            double row = 0;
            uint tmp;
            // The tick size is 10 to the power of minus the market's decimal digits, and a
            // Standard axis uses a tick of 1. Example: with 2 digits and sub 0.37, row is 37
            // ticks.
            tmp = _security.Market.Info.DecimalDigits;
            if (parent_canvas.axis_y.show_type == AxisYType.Standard)
            {
                tmp = 0;
            }
            row = sub / (1 / Math.Pow(10, tmp));

            // The NaN check comes after row is computed, but it returns before any axis is
            // changed.
            if (double.IsNaN(sub) || double.IsNaN(base_value))
            {
                return;
            }
            // A move smaller than max_row ticks gets the fixed minimum range. Example: base 10, 2
            // digits, max_row 50 gives 9.50 to 10.50.
            if (row < max_row)
            {
                double min_y = base_value - max_row * (1 / Math.Pow(10, tmp));
                double max_y = base_value + max_row * (1 / Math.Pow(10, tmp));
                if (this.parent_canvas.axis_ya.show_type == AxisYType.Percentage4)
                {
                    // For these stock markets, excluding new stocks and multi-day views, a
                    // Percentage4 axis spans the cached limit prices when they are positive, and
                    // otherwise falls back to the range edges rounded to 2 decimals.
                    if (this._security.Market.IsOneOf(Markets.ShanghaiRisk, Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.QuitArrange, Markets.ShanghaiCDR) && !Misc.IsNewStock(this.security_name, this._security) && mulity_day_trend_count == 1)
                    {
                        double up_price = 0;
                        double down_price = 0;

                        FieldValue val = default;
                        if (group_trend_pre_request_cache_dic.TryGetValue(QuoteFields.upperlim, out val))
                        {
                            double dv = val.ValueAsDouble();
                            if (dv > 0)
                            {
                                up_price = dv;
                            }
                            else
                            {
                                up_price = Math.Round(max_y, 2);
                            }
                        }
                        else
                        {
                            up_price = Math.Round(max_y, 2);
                        }
                        FieldValue val_1 = default;
                        if (group_trend_pre_request_cache_dic.TryGetValue(QuoteFields.lowerlim, out val_1))
                        {
                            double dv_1 = val_1.ValueAsDouble();
                            if (dv_1 > 0)
                            {
                                down_price = dv_1;
                            }
                            else
                            {
                                down_price = Math.Round(min_y, 2);
                            }
                        }
                        else
                        {
                            down_price = Math.Round(min_y, 2);
                        }

                        // The percentage range is mirrored from the upper limit only. Example:
                        // base 10, upper 11 and lower 9 give plus and minus 0.1.
                        double up_percent = (up_price - base_value) / base_value;
                        this.parent_canvas.axis_y.set_single_range(down_price, up_price);
                        this.parent_canvas.axis_ya.set_single_range(-up_percent, up_percent);
                        return;
                    }

                }

                this.parent_canvas.axis_y.set_single_range(min_y, max_y);

                if (sub == 0 && !double.IsNaN(base_value))
                {
                    sub = max_y - base_value;
                }
                // A base_value of zero makes these ratios NaN or infinite; the percentage axis is
                // left unchanged only in the NaN case.
                double percent_min = (min_y - base_value) / base_value;
                double percent_max = (max_y - base_value) / base_value;

                if (!double.IsNaN(percent_min) && !double.IsNaN(percent_max))
                {

                    this.parent_canvas.axis_ya.set_single_range(percent_min, percent_max);
                }

            }
            else
            {
                double max_l;
                double max_r;

                // For the security built from these two codes, the half-range is doubled while the
                // unusual-changes canvas exists and is visible.
                if (_security.CompareTo(new Security("USHI", "1A0001")) == 0 && parent_chart_navi.core_chart.unusual_changes_canvas != null && parent_chart_navi.core_chart.unusual_changes_canvas.IsVisible)
                {
                    sub = sub * 2;
                }
                // max_l and max_r are the lower and upper price bounds, equal distances below and
                // above base_value.
                max_l = base_value - sub;
                max_r = base_value + sub;

                if (this.parent_canvas.axis_ya.show_type == AxisYType.Percentage4)
                {
                    if (this._security.Market.IsOneOf(Markets.ShanghaiRisk, Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.QuitArrange, Markets.ShanghaiCDR) && !Misc.IsNewStock(this.security_name, this._security) && mulity_day_trend_count == 1)
                    {
                        double up_price = 0;
                        double down_price = 0;

                        FieldValue val = default;
                        if (group_trend_pre_request_cache_dic.TryGetValue(QuoteFields.upperlim, out val))
                        {
                            double dv = val.ValueAsDouble();
                            if (dv > 0)
                            {
                                up_price = dv;
                            }
                            else
                            {
                                up_price = Math.Round(max_r, 2);
                            }
                        }
                        else
                        {
                            up_price = Math.Round(max_r, 2);
                        }
                        FieldValue val_1 = default;
                        if (group_trend_pre_request_cache_dic.TryGetValue(QuoteFields.lowerlim, out val_1))
                        {
                            double dv_1 = val_1.ValueAsDouble();
                            if (dv_1 > 0)
                            {
                                down_price = dv_1;
                            }
                            else
                            {
                                down_price = Math.Round(max_l, 2);
                            }
                        }
                        else
                        {
                            down_price = Math.Round(max_l, 2);
                        }

                        double up_percent = (up_price - base_value) / base_value;
                        this.parent_canvas.axis_y.set_single_range(down_price, up_price);
                        this.parent_canvas.axis_ya.set_single_range(-up_percent, up_percent);
                        return;
                    }

                }


                // The price axis is set only when both bounds are numbers, so a NaN bound leaves
                // the previous range in place.
                if (!double.IsNaN(max_l) && !double.IsNaN(max_r))
                {
                    this.parent_canvas.axis_y.set_single_range(max_l, max_r);
                }

                // The percentage bounds are plus and minus sub over base_value, so they mirror the
                // price range exactly. Example: base 10 and sub 0.8 give plus and minus 0.08.
                double per_min = (-sub) / base_value;
                double per_max = (sub) / base_value;

                if (!double.IsNaN(per_min) && !double.IsNaN(per_max))
                {
                    this.parent_canvas.axis_ya.set_single_range(per_min, per_max);
                }

            }
        }
    }
}
