/*
 * Builds the label-and-value rows shown for a cursor position on an intraday trend chart, and
 * keeps the chart's Y axis and sequence-count markers in step with the chart type. For a regular
 * point, summary_from_position snaps the requested time to a key in float_dic, refreshes the top
 * bar, and sets new_per_close. It then picks one fixed row layout by market type. Every value goes
 * through make_summary_value, which formats the number and picks a colour key; price colours
 * compare against new_per_close, so that field must be set before formatting. The auction path
 * reads float_dic_auction instead and uses the Y axis base value as the previous close. Changing
 * the axis type recomputes the Y ranges, rebuilds the sequence-count markers from
 * trend_series_data, and reassigns every series' data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using Weldalio.UI;
using System.Windows.Input;
using System.Windows;
using Weldalio.Sdk.Misc;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization;
using Weldalio.Api.Quotes;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.DataVisualization.Interface;
using Notification.Wpf;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        /// <summary>
        /// 数值到数值竞价摘要，wind导出
        /// </summary>
        /// <param name="time"></param>
        /// <param name="isIndex"></param>
        /// <returns></returns>
        private List<KeyValuePair<string, summary_value>> GetAuctionSummaryInfoByRatio(DateTime time, bool isIndex)
        {	
            // 时间对其
            DateTime calcTime = float_dic_auction.Keys.Where(key => key <= time).LastOrDefault();
            // calcTime is the last key, in the dictionary's enumeration order, that is not after
            // time. LastOrDefault yields DateTime.MinValue when no key qualifies or the dictionary
            // is empty, and that case returns no rows.
            if (calcTime == DateTime.MinValue)
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
            // 如果不属于合法时间则返回空
            TimeSpan mxTime = new TimeSpan(14, 57, 00) ;//持续竞价最晚，防止到14:58点是点击的迷糊
            // A request at or after 14:57 whose aligned key is still at or before 9:15 gets no
            // rows. For example, a click at 14:58 when the only auction keys lie at or before 9:15
            // returns an empty list instead of showing that stale auction point.
            TimeSpan minTime = new TimeSpan(9,15,00) ; //匹配价之前的最早时间
            if(time.TimeOfDay>= mxTime && calcTime.TimeOfDay <= minTime)
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
            // The axis base value serves as the previous close in the change ratio below. A base
            // of zero makes that division produce infinity or NaN; NaN is shown as "--" by
            // make_summary_value.
            double preClose = parent_canvas.axis_y.base_value;

            // The auction time label keeps seconds (HH:mm:ss), unlike the HH:mm labels of the
            // regular summaries, and the full timestamp string and date are attached as well.
            summary_value time_value = new summary_value(calcTime.ToString("HH:mm:ss"), BrushKeys.DataUnchanged, SeriesMark.None, calcTime.ToString());
            time_value.date = calcTime;
    
            // Non-index securities get two extra rows, the auction amount and the unmatched
            // volume, built from the second-level ask and bid counts.
            if (!isIndex)
            {
                // Both counts default to zero, so a field reported as FieldValue.bad_value counts
                // as nothing instead of breaking the subtraction.
                double askCount_2 = 0d;
                double bidCount_2 = 0d;

                if (!float_dic_auction[calcTime].get_extra_data(QuoteFields.ask_count_2).Equals(FieldValue.bad_value))
                {
                    askCount_2 = (double)float_dic_auction[calcTime].get_extra_data(QuoteFields.ask_count_2).value;
                }
                if (!float_dic_auction[calcTime].get_extra_data(QuoteFields.bid_count_2).Equals(FieldValue.bad_value))
                {
                    bidCount_2 = (double)float_dic_auction[calcTime].get_extra_data(QuoteFields.bid_count_2).value;
                }
                
                // Volume is divided by 100 and rounded away from zero: 12350 becomes 123.5, then
                // 124. The amount multiplies the raw volume, not the rounded one, by the matched
                // price. The unmatched row is (ask − bid) / 100, rounded the same way.
                return new List<KeyValuePair<string, summary_value>>()
                        {
                            new KeyValuePair<string, summary_value>("时间", time_value),
                            new KeyValuePair<string, summary_value>("匹配价", make_summary_value("lastest_price", float_dic_auction[calcTime].lastest_price)),
                            new KeyValuePair<string, summary_value>("竞价涨幅", make_summary_value("rise_precent", (float_dic_auction[calcTime].lastest_price - preClose) / preClose)),
                            new KeyValuePair<string, summary_value>("竞价量", make_summary_value("transaction_volume", Math.Round(float_dic_auction[calcTime].transaction_volume / 100d,0, MidpointRounding.AwayFromZero))),
                            new KeyValuePair<string, summary_value>("竞价金额", make_summary_value("transaction_amount", float_dic_auction[calcTime].transaction_volume * float_dic_auction[calcTime].lastest_price)),
                            new KeyValuePair<string, summary_value>("未匹配量", make_summary_value("no_match_amount", Math.Round((askCount_2 - bidCount_2) / 100d, 0, MidpointRounding.AwayFromZero))),
                        };
            }

            // Index securities get only the time, matched price, change ratio and volume rows.
            return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", time_value),
                        new KeyValuePair<string, summary_value>("匹配价", make_summary_value("lastest_price", float_dic_auction[calcTime].lastest_price)),
                        new KeyValuePair<string, summary_value>("竞价涨幅", make_summary_value("rise_precent", (float_dic_auction[calcTime].lastest_price - preClose) / preClose)),
                        new KeyValuePair<string, summary_value>("竞价量", make_summary_value("transaction_volume", Math.Round(float_dic_auction[calcTime].transaction_volume / 100d,0, MidpointRounding.AwayFromZero))),
                    };
        }

        /// <summary>
        /// 从数据集中获得指定的值，如果没有返回-1
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="series_data"></param>
        /// <returns></returns>
        private double get_value_form_series_data(DateTime dt, polyline_series_data series_data)
        {
            // The probe point carries only the date; its value is ignored by the search.
            // List.BinarySearch needs points sorted in the order the comparer defines, otherwise a
            // present date may not be found. A non-negative index means an exact match.
            var _point = new polyline_point { date_time = dt, value = 0 };
            ////	采用二分法查找数据，找到符合条件的值
            var _index = series_data.points.BinarySearch(_point, new polyline_point_date_compare());
            // 找到返回
            if (_index >= 0)
            {
                return series_data.points[_index].value;
            }
            // A missing date returns -1 instead of throwing.
            return -1;

        }

        /// <summary>
        /// 获取当前日期下的摘要信息
        /// </summary>
        /// <param name="date_key"></param>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_key,DateTime before)
        {
            // A default DateTime means there is no cursor position, so no rows are produced.
            if (date_key == default(DateTime))
            {
                return new List<KeyValuePair<string, summary_value>>();
            }

            // While holding the lock, a key that is not in a non-empty float_dic is replaced by
            // the last key in enumeration order, so a cursor past the data shows the latest point.
            lock (float_dic)
            {
                if (!float_dic.ContainsKey(date_key) && float_dic.Count != 0)
                {
                    date_key = float_dic.Last().Key;
                }
            }

            // 总览面板监听独立于主界面
            if (float_dic.ContainsKey(date_key))
            {

                #region 设置左上角开收低高信息

                // Updates the open/close/low/high bar for the same resolved key before the rows
                // are built.
                UpdateTopBarInfo(date_key);

                #endregion

                #region 设置昨收
                // 昨收信息
                if (mulity_day_trend_count > 1)
                {
                     // In a multi-day trend, each day's reference close is looked up under its
                     // date formatted as yyyyMMdd. A day without an entry, and any single-day
                     // chart, falls back to pre_close. That value drives the rise or fall colour
                     // of every price row below.
                     if(mulity_date_list.ContainsKey(date_key.ToString("yyyyMMdd")))
                    {
                        new_per_close = mulity_date_list[date_key.ToString("yyyyMMdd")];
                    }
                     else
                    {
                        new_per_close = pre_close;
                    }
                }
                else
                {
                    new_per_close = pre_close;
                }
                #endregion

                // 用于获得指针位置各个参数

                float_item_data data = float_dic[date_key];


                #region 指数摘要信息
                // 指数摘要信息
                if (_security.Market.IsOneOf(Markets.JalsavanIndex, Markets.JalsavanTreeIndustry))
                {
                    // The market branches are checked in this order, and the first match returns.
                    // A market that satisfies several predicates therefore gets the earliest
                    // layout: index first, then foreign or revealed markets and precious metals,
                    // US index, lead index, futures and options, spot, funds, bonds, and finally
                    // the A-share default.
                    var timeValue = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                    timeValue.date = date_key;
                    // Volume is divided by the market's ShareCountPerUnit. With 12000 shares and
                    // 100 per unit, the row shows 120.
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume", data.transaction_volume/_security.Market.Info.ShareCountPerUnit)),
                        new KeyValuePair<string, summary_value>("成交额", make_summary_value("transaction_amount", data.transaction_amount))
                    };
                }
                #endregion

                #region 外盘
                // Foreign, revealed and precious-metal markets show only time, price, change and
                // change ratio, with no volume or amount.
                if (_security.Market.IsOneOfForeign() || _security.Market.IsNeedReveal() || _security.Market.Equals(Markets.PreciousMetal))
                {
                    var timeValue = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                    timeValue.date = date_key;
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent))
                    };
                }
                #endregion

                #region 美股指数
                // 美股指数
                if (_security.Market.IsOneOf(Markets.UsaIndex))
                {
                    var timeValue = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                    timeValue.date = date_key;
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume", data.transaction_volume/_security.Market.Info.ShareCountPerUnit))
                    };
                }
                #endregion

                #region 股指
                // The 领先 row is filled from data.average_price under the average_price id. Its
                // colour therefore compares that value against new_per_close, the same way the
                // other prices do.
                if (_security.Market.CanSupportLeadIndex())
                {
                    var timeValue = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                    timeValue.date = date_key;
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                        new KeyValuePair<string, summary_value>("领先", make_summary_value("average_price", data.average_price)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume", data.transaction_volume/_security.Market.Info.ShareCountPerUnit)),
                        new KeyValuePair<string, summary_value>("成交额", make_summary_value("transaction_amount", data.transaction_amount))
                    };
                }
                #endregion

                #region 期货、期权

                // Futures and options add open interest and its increase, both read from extra
                // data through ValueAsDouble. An amount equal to double.MinValue is turned into
                // NaN, so it shows "--" instead of a huge negative figure.
                if (_security.Market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.SpecialFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures) ||  _security.Market.IsOption())
                {
                    var timeValue = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                    timeValue.date = date_key;
                    var resList = new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                        new KeyValuePair<string, summary_value>("均价", make_summary_value("average_price", data.average_price)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume", data.transaction_volume/_security.Market.Info.ShareCountPerUnit)),
                        new KeyValuePair<string, summary_value>("成交额", make_summary_value("transaction_amount", data.transaction_amount==double.MinValue ? double.NaN : data.transaction_amount)),
                        new KeyValuePair<string, summary_value>("持仓", make_summary_value("position",data.get_extra_data(QuoteFields.position).ValueAsDouble())),
                        new KeyValuePair<string, summary_value>("现增仓", make_summary_value("position_increase",data.get_extra_data(QuoteFields.position_increase).ValueAsDouble())),
                    };
                    return resList;
                }
                #endregion

                #region 现货——ETF
                // For spot, the bid and ask rows read bid_count and ask_count. They are formatted
                // with plain ToString and coloured rise and fall respectively, whatever their
                // value.
                if (_security.Market.IsSpot())
                {
                    var timeValue = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                    timeValue.date = date_key;
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                        new KeyValuePair<string, summary_value>("均价", make_summary_value("average_price", data.average_price)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume", data.transaction_volume/_security.Market.Info.ShareCountPerUnit)),
                        new KeyValuePair<string, summary_value>("委买", make_summary_value("bid_price",data.get_extra_data(QuoteFields.bid_count).ValueAsDouble())),
                        new KeyValuePair<string, summary_value>("委卖", make_summary_value("ask_price",data.get_extra_data(QuoteFields.ask_count).ValueAsDouble())),
                    };
                }
                #endregion

                #region 基金
                // Funds use the same rows as the A-share default, except that an amount of
                // double.MinValue is not mapped to "--" here.
                if (_security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund))
                {
                    var timeValue = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                    timeValue.date = date_key;
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                        new KeyValuePair<string, summary_value>("均价", make_summary_value("average_price", data.average_price)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume", data.transaction_volume/_security.Market.Info.ShareCountPerUnit)),
                        new KeyValuePair<string, summary_value>("成交额", make_summary_value("transaction_amount", data.transaction_amount))
                    };
                }
                #endregion

                #region 可转债

                // Bonds show no average price row; otherwise they match the fund layout.
                if (_security.Market.IsOneofBonds())
                {
                    var timeValue = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                    timeValue.date = date_key;
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume", data.transaction_volume/_security.Market.Info.ShareCountPerUnit)),
                        new KeyValuePair<string, summary_value>("成交额", make_summary_value("transaction_amount", data.transaction_amount))
                    };
                }
                #endregion
                // 默认用A股
                #region A股
                var time_value = new summary_value(date_key.ToString("HH:mm"), BrushKeys.DataUnchanged, SeriesMark.None, date_key.ToString());
                // The A-share layout is the fallback for every market not caught above. It
                // replaces a double.MinValue amount with NaN, as the futures branch does.
                time_value.date = date_key;
                return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value>("时间", time_value),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                        new KeyValuePair<string, summary_value>("均价", make_summary_value("average_price", data.average_price)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume", data.transaction_volume/_security.Market.Info.ShareCountPerUnit)),
                        new KeyValuePair<string, summary_value>("成交额", make_summary_value("transaction_amount", data.transaction_amount==double.MinValue ? double.NaN : data.transaction_amount))
                    };
                #endregion
            }
            // Reached only when float_dic has no entry for the key, for example when it is empty.
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <param name="summary_id"></param>
        /// <param name="value"></param>
        public summary_value make_summary_value(string summary_id, double value)
        {
            // Price-like values use the Y axis format string, so they show the same decimals as
            // the axis labels.
            string format_string = this.parent_canvas.axis_y.format_string;
            // NaN always becomes "--" in the unchanged colour, whatever the summary_id.
            if (double.IsNaN(value))
            {
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None);
            }
            switch (summary_id)
            {
                case "lastest_price":
                    // Prices are coloured against new_per_close, not against zero. Equal prices
                    // use the constructor without a SeriesMark argument.
                    if (value > new_per_close) { return new summary_value(value.ToString(format_string), BrushKeys.DataRise, SeriesMark.None); }
                    if (value < new_per_close) { return new summary_value(value.ToString(format_string), BrushKeys.DataFall, SeriesMark.None); }
                    return new summary_value(value.ToString(format_string), BrushKeys.DataUnchanged);
                case "rise_and_fall":
                    // Positive changes get an explicit "+"; negative values already carry their
                    // "-" from ToString.
                    if (value > 0) { return new summary_value("+" + value.ToString(format_string), BrushKeys.DataRise, SeriesMark.None); }
                    if (value < 0) { return new summary_value(value.ToString(format_string), BrushKeys.DataFall, SeriesMark.None); }
                    return new summary_value(value.ToString(format_string), BrushKeys.DataUnchanged);
                case "rise_precent":
                    // The value is a ratio and is shown as a percentage with two decimals: 0.01234
                    // gives "+1.23%", and -0.005 gives "-0.50%".
                    if (value > 0) { return new summary_value("+" + (value * 100d).ToString("F2") + "%", BrushKeys.DataRise, SeriesMark.None); }
                    if (value < 0) { return new summary_value((value * 100d).ToString("F2") + "%", BrushKeys.DataFall, SeriesMark.None); }
                    return new summary_value((value * 100d).ToString("F2") + "%", BrushKeys.DataUnchanged);
                case "average_price":
                    if (value > new_per_close) { return new summary_value(value.ToString(format_string), BrushKeys.DataRise, SeriesMark.None); }
                    if (value < new_per_close) { return new summary_value(value.ToString(format_string), BrushKeys.DataFall, SeriesMark.None); }
                    return new summary_value(value.ToString(format_string), BrushKeys.DataUnchanged);
                case "transaction_volume":
                    // Above 10000, volume is shown in 万 units: 123456 gives "12.35万". Up to and
                    // including 10000 it is truncated to an integer, so 9999.7 shows as "9999" and
                    // 10000 stays "10000".
                    if (value > 1e4)
                    {
                        return new summary_value((value / 1e4).ToString("F2") + "万", BrushKeys.DataFieldValue);
                    }
                    else
                    {
                        return new summary_value(((int)value).ToString("F0"), BrushKeys.DataFieldValue);
                    }
                case "position":
                case "transaction_amount":
                    // Between 1e4 and 1e8 the value is shown in 万, and from 1e8 upward in 亿: 2.5e8
                    // gives "2.50亿". Otherwise, including every negative value, it is truncated to
                    // an int and printed with two zero decimals, so 1234.9 gives "1234.00".
                    if (value > 1e4 && value < 1e8)
                    {
                        return new summary_value((value / 1e4).ToString("F2") + "万", BrushKeys.DataFieldValue);
                    }
                    else if (value >= 1e8)
                    {
                        return new summary_value((value / 1e8).ToString("F2") + "亿", BrushKeys.DataFieldValue);
                    }
                    else
                    {
                        return new summary_value(((int)value).ToString("F2"), BrushKeys.DataFieldValue);
                    }
                case "no_value":
                    return new summary_value("--", BrushKeys.DataUnchanged);
                case "position_increase":
                    // F0 rounds rather than truncates, so 12.6 shows "13".
                    return new summary_value((value).ToString("F0"), BrushKeys.DataFieldValue);
                case "bid_price":
                    // Bid and ask values are printed with the default ToString, so they get no
                    // unit scaling or fixed decimals.
                    return new summary_value((value).ToString(), BrushKeys.DataRise);
                case "ask_price":
                    return new summary_value((value).ToString(), BrushKeys.DataFall);
                case "no_match_amount":
                    // The text shows the magnitude only, scaled to 万 above 10000. The sign decides
                    // the colour: a positive value (more ask than bid) gets the fall colour, and a
                    // negative one the rise colour. For example, -25000 gives "2.50万" in the rise
                    // colour.
                    string text = Math.Abs(value) > 1e4 ? (Math.Abs(value) / 1e4).ToString("F2") + "万" : ((int)Math.Abs(value)).ToString("F0");
                    if (value > 0) {
                        return new summary_value(text, BrushKeys.DataFall);
                    }
                    else if (value == 0)
                    {
                        return new summary_value(text, BrushKeys.DataUnchanged);
                    }
                    else
                    {
                        return new summary_value(text, BrushKeys.DataRise);
                    }
                   
            }
            // An unrecognised summary_id gives an empty text rather than an exception.
            return new summary_value("",BrushKeys.DataUnchanged);
        }


        /// <summary>
        /// 更新9转数据
        /// </summary>
        private void update_9zhuan_data()
        {
            // Markers are computed only when the feature is switched on and the X axis is not
            // showing a multi-day trend. Otherwise the marker list is emptied, so stale counts
            // disappear.
            if (this.is_show_9zhuan  && !this.parent_canvas.axis_x.is_mulity_trend)
            {
                // The trend point values are copied into an array, and nu and nx are sized to
                // match, so marker index i corresponds to trend point i.
                List<Double> xu = new List<double>();
                foreach (var point in this.trend_series_data.points)
                {
                    xu.Add(point.value);
                }
                double[] source = xu.ToArray();

                //上涨序列值
                int[] nu = new int[xu.Count];
                //下跌序列值
                int[] nx = new int[xu.Count];

                // The two formula calls fill nu with rising-sequence counts and nx with
                // falling-sequence counts for each point, in trend mode.
                formulas.get_9zhuan_rise_data(source, nu, is_trend: true);
                formulas.get_9zhuan_fall_data(source, nx, is_trend: true);

                var iindex = 0;
                this.number_data.points.Clear();
                foreach (var point in this.trend_series_data.points)
                {
                    // When both counts are set, the rising count wins. Falling counts are stored
                    // as negative numbers, so the sign tells the two apart.
                    if (nu[iindex] > 0)
                    {
                        this.number_data.points.Add(new number_point(point.value, point.date_time, nu[iindex]));
                    }
                    else if(nx[iindex] > 0)
                    {
                        this.number_data.points.Add(new number_point(point.value, point.date_time, -nx[iindex]));
                    }
                    else
                    {
                        // A point with no count still gets an entry with value -1 and count 0, so
                        // number_data keeps exactly one entry per trend point.
                        this.number_data.points.Add(new number_point(-1, point.date_time, 0));
                    }

                    iindex++;
                }
                // Assigning series_data again hands the rebuilt list to the series, including when
                // it was only cleared.
                this.number_series.series_data = this.number_data;

            }
            else
            {
                this.number_data.points.Clear();
                this.number_series.series_data = this.number_data;
            }
        }


        /// <summary>
        /// 切换Y轴类型
        /// </summary>
        /// <param name="_type"></param>
        public void ChangeAxisTypeToLimitUp(Weldalio.Core.AxisYType _type)
        {
            // Nothing happens until both the pre-request cache and the parent canvas exist.
            if (group_trend_pre_request_cache_dic == null || parent_canvas == null) return;

            // The limit-up layout applies only to a single-day chart. For multiple days with the
            // limit-up type, neither range branch runs, but the show type is still set and the
            // series are rebound.
            if (_type == AxisYType.涨跌停 && mulity_day_trend_count == 1)
            {
                var ranges = parent_canvas.axis_y.ranges;
                // The first range's maximum is the fallback upper bound, used when the cache has
                // no upper limit or reports one that is not positive. It is rounded to two
                // decimals.
                var range_max = ranges[0].max;

                var axis_y_base_value = parent_canvas.axis_y.base_value;

                double upper_value = 0d;
                if (group_trend_pre_request_cache_dic.TryGetValue(QuoteFields.upperlim, out var upper_limit_value))
                {
                    var v = upper_limit_value.ValueAsDouble();
                    if (v > 0)
                    {
                        upper_value = v;
                    }
                    else
                    {
                        upper_value = Math.Round(range_max, 2);
                    }
                }
                else
                {
                    upper_value = Math.Round(range_max, 2);
                }

                // The range is made symmetric around the base value. With a base of 10 and an
                // upper limit of 11, range_value is 0.1: the ratio axis spans -0.1 to 0.1 and the
                // price axis spans 9 to 11.
                var range_value = (upper_value - axis_y_base_value) / axis_y_base_value;
                parent_canvas.axis_ya.set_single_range(-range_value,range_value);
                parent_canvas.axis_y.set_single_range(axis_y_base_value - (upper_value - axis_y_base_value), upper_value);
            }
            else if (_type == AxisYType.普通 )
            {
                // The normal layout derives an even row count from the plot height at 30 units per
                // half-row: a height of 250 gives floor(250 / 2 / 30) = 4, so 8 rows, and
                // reset_axis_y_range gets 4. A height under 60 gives 0, which is raised to 1.
                // Since 1 / 2 is 0 in uint arithmetic, Math.Max then passes 1.
                var height = parent_canvas.plot_area.Height;
                row_max = (uint)Math.Floor(height / 2d / 30d) * 2;
                if (row_max < 1) { row_max = 1; }
                reset_axis_y_range(Math.Max(row_max / 2, 1));
            }

            // The show type is stored for every type passed in, including ones that neither range
            // branch handles.
            parent_canvas.axis_ya.show_type =_type;
            // The axes are replotted before the markers are rebuilt and the series are reassigned,
            // so the redrawn series use the new ranges.
            parent_canvas.axes.replot();
            this.update_9zhuan_data();
            //专业分时图下，点击右侧数据重新加载数据
            trend_series.series_data = trend_series_data;
            // The trend, average line and both bid series get their data objects assigned again,
            // which makes them reload against the changed axes. Overlays are then reloaded by
            // load_all_over_lap(true).
            ma_series.series_data = ma_series_data;
            bid_series.series_data = bid_series_data;
            bid_kcb_Series.series_data = bid_kcb_Series_data;
            load_all_over_lap(true);
        }
    }
}
