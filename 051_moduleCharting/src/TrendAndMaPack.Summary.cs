/*
 * Turns the intraday trend data into what the chart shows for one moment, and also handles the
 * limit-up axis, clicks on info markers, the nine-count number markers and adding overlays. The
 * x-position overload of summary_from_position turns a mouse x into a minute and passes it to the
 * DateTime overload. That overload picks the matching float_dic entry and sets new_per_close. It
 * then refreshes the title bar through UpdateTopBarInfo and returns labelled rows chosen by the
 * security's market. Every row value goes through make_summary_value, which formats it with the y
 * axis format string and colors prices against new_per_close, so new_per_close must be set before
 * any row is built.
 */
using Weldalio.Sdk;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Serialization;
using System.ComponentModel.Composition;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;

namespace Module.Charting
{
    public partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        /// <summary>
        /// Fills the chart group's title bar for one time key, and exits without touching the bar
        /// when float_dic has no entry for that key.
        /// </summary>
        public void UpdateTopBarInfo(DateTime date_key)
        {
            float_item_data item = null;
            if (!float_dic.TryGetValue(date_key, out item))
                return;

            // Prices use the y axis format string, so the title bar shows the same decimals as the
            // axis labels.
            string format_str = parent_canvas.axis_y.format_string;

            TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
            // Only the three trend layouts and the two day-and-week layouts add fields. Any other
            // chart type still calls FillTitleBarContent, but with an empty field dictionary.
            if (p_chart_Widget.chart_style_type == ChartGroupType.DayTrend || p_chart_Widget.chart_style_type == ChartGroupType.DayTrendDouble || p_chart_Widget.chart_style_type == ChartGroupType.FiveDaysTrend)
            {
                args.FieldDataDic.Add(QuoteFields.latest,
                    new FieldValue(float_dic[date_key].lastest_price.ToString(format_str)));

                // The average price is left out for UsaIndex, JalsavanIndex, the hs300 index and every
                // foreign market; all other securities in the trend layouts get it, shown as "--"
                // when it is NaN.
                if (!(_security.market.IsOneOf(Markets.UsaIndex, Markets.JalsavanIndex) || (_security.Equals(releated_securites.hs300_index))))
                    if (!_security.market.IsOneOfForeign)
                        args.FieldDataDic.Add(QuoteFields.average_price,
                            new FieldValue(double.IsNaN(float_dic[date_key].average_price) ? "--"
                                : float_dic[date_key].average_price.ToString(format_str)));
            }
            else
                if (p_chart_Widget.chart_style_type == ChartGroupType.DayAndWeek || p_chart_Widget.chart_style_type == ChartGroupType.DayAndWeekDouble)
            {
                // Inside this branch the test is true only for DayAndWeekDouble, so only that
                // layout gets the extra label field.
                if (p_chart_Widget.chart_style_type != ChartGroupType.DayAndWeek)
                    args.FieldDataDic.Add(QuoteFields.zero, new FieldValue("分时"));

                args.FieldDataDic.Add(QuoteFields.latest,
                    new FieldValue(float_dic[date_key].lastest_price.ToString(format_str)));
                // Percentage and volume go through make_summary_value, so they get its sign,
                // scaling and unit suffix rules; the latest price above is plain formatted text.
                args.FieldDataDic.Add(QuoteFields.rise_percentage,
                    new FieldValue(make_summary_value("rise_precent", float_dic[date_key].rise_precent)));
                // Volume is divided by the security's volume_unit before formatting, the same as
                // in every volume row built further down.
                args.FieldDataDic.Add(QuoteFields.transaction_volume,
                    new FieldValue(make_summary_value("transaction_volume", float_dic[date_key].transaction_volume / _security.profile.volume_unit)));
            }
            ////此处控制了头部信息数据栏的数据信息
            p_chart_Widget.FillTitleBarContent(null, this.GetType(), args);

            // Overlaid securities update their own title bar entries for the same time key after
            // the main security's fields are sent.
            over_lap_top_bar_update(date_key, p_chart_Widget);
        }

        /// <summary>
        /// Maps a mouse x to a time and returns the summary rows for it. It also remembers the x in
        /// pre_mouse_x and, on first use, looks up the enclosing chart group widget that
        /// UpdateTopBarInfo needs.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;

            if (p_chart_Widget == null)
                p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);

            // The ratio measures from the left edge of the plot area, after both left-hand panels.
            // For example, with panel widths 40 and 60, a plot width of 500 and mouse_x 350, the
            // ratio is (350 - 40 - 60) / 500 = 0.5.
            var ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime date_key = parent_canvas.axis_x.ratio_to_value(ratio);
            // Subtracts the seconds part of the mapped time, so for example 10:31:42 becomes
            // 10:31:00 and can match the minute keys in float_dic.
            DateTime before = date_key.AddSeconds(-parent_canvas.axis_x.ratio_to_value(ratio).Second);
            // The truncated time is passed as both arguments, so the lookup in the other overload
            // uses the minute and not the raw mapped time.
            return summary_from_position(before, before);
        }

        /// <summary>
        /// Finds the value of the point stamped exactly dt. List.BinarySearch with the date
        /// comparer needs the points sorted by date_time; the value set on the probe point plays no
        /// part in the date comparison.
        /// </summary>
        private double get_value_form_series_data(DateTime dt, polyline_series_data series_data)
        {
            polyline_point temp_point = new polyline_point();
            temp_point.date_time = dt;
            temp_point.value = 0;

            var index = series_data.points.BinarySearch(temp_point, new polyline_point_date_compare());
            if (index >= 0)
                return series_data.points[index].value;

            // Returns -1 when no point has exactly that time.
            return -1;

        }

        /// <summary>
        /// Returns the rise_precent stored in float_dic for the time of the trend series' last
        /// point. It returns -1000 when the series is missing or empty, when its highest or lowest
        /// value is zero or below, or when float_dic has no entry for that time.
        /// </summary>
        public double get_last_point_ma_value()
        {
            polyline_series_data series_data = trend_series.series_data as polyline_series_data;
            if (series_data != null && !series_data.is_empty)
            {
                if (series_data.highest <= 0 || series_data.lowest <= 0)
                {
                    return -1000;
                }

                // Last() is safe here because is_empty was checked above.
                polyline_point point = series_data.points.Last();
                float_item_data item = null;

                if (float_dic.TryGetValue(point.date_time, out item))
                    return item.rise_precent;
            }


            return -1000;
        }

        /// <summary>
        /// Returns the rows for one time key, or an empty list when the key is the default DateTime
        /// or no data can be found.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_key, DateTime before)
        {
            if (date_key != default(DateTime))
            {
                // A key that is not in float_dic falls back to the last entry in float_dic's
                // enumeration order, so the rows stick to the newest data instead of going blank.
                // An empty float_dic leaves the key unchanged, and the next check then fails.
                if (!float_dic.ContainsKey(date_key) && float_dic.Count != 0)
                    date_key = float_dic.Last().Key;

                if (float_dic.ContainsKey(date_key))
                {
                    // The title bar is refreshed before the rows are built, whichever market block
                    // returns below.
                    UpdateTopBarInfo(date_key);

                    // With more than one trend day, each day is compared with its own close,
                    // looked up by the key's yyyyMMdd text. For example, a key on the second day
                    // reads that day's entry from mulity_date_list, and pre_close is used only
                    // when the day has no entry. In single-day mode pre_close is always used.
                    if (mulity_day_trend_count > 1)
                    {
                        if (mulity_date_list.ContainsKey(date_key.ToString("yyyyMMdd")))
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

                    // Every market block below reads from this one item, so all rows in the list
                    // describe the same minute.
                    float_item_data item = float_dic[date_key];

                    #region 指数
                    // Each market block returns at once, so the order of these checks decides
                    // which row set a security gets when it matches more than one test. JalsavanIndex
                    // is tested before the foreign, US and exchange index blocks.
                    if (_security.market.IsOneOf(Markets.JalsavanIndex))
                    {
                        // Each block builds the same time row: the key shown as HH:mm, the full
                        // DateTime text as its second text, and date set so the receiver gets the
                        // exact key back.
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                        {
                            new KeyValuePair<string, summary_value>("时间", date_text),
                            new KeyValuePair<string, summary_value>("最新",
                                make_summary_value("lastest_price", item.lastest_price)),
                            new KeyValuePair<string, summary_value>("涨跌",
                                make_summary_value("rise_and_fall", item.rise_and_fall)),
                            new KeyValuePair<string, summary_value>("涨跌幅",
                                make_summary_value("rise_precent", item.rise_precent)),
                            new KeyValuePair<string, summary_value>("成交量",
                                make_summary_value("transaction_volume", item.transaction_volume / _security.profile.volume_unit)),
                            new KeyValuePair<string, summary_value>("成交额",
                                make_summary_value("transaction_amount", item.transaction_amount))
                        };
                    }
                    #endregion

                    #region 外盘
                    // Foreign markets that are not JalsavanIndex get the shortest row set, with
                    // only time, latest, change and percentage.
                    if (_security.market.IsOneOfForeign)
                    {
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                                {
                                    new KeyValuePair<string, summary_value>("时间", date_text),
                                    new KeyValuePair<string, summary_value>("最新",
                                        make_summary_value("lastest_price", item.lastest_price)),
                                    new KeyValuePair<string, summary_value>("涨跌",
                                        make_summary_value("rise_and_fall", item.rise_and_fall)),
                                    new KeyValuePair<string, summary_value>("涨跌幅",
                                        make_summary_value("rise_precent", item.rise_precent)),
                                               };
                    }
                    #endregion

                    #region 美股
                    // UsaIndex adds volume to the foreign row set, but has no amount or average
                    // rows.
                    if (_security.market.IsOneOf(Markets.UsaIndex))
                    {
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                                {
                                    new KeyValuePair<string, summary_value>("时间", date_text),
                                    new KeyValuePair<string, summary_value>("最新",
                                        make_summary_value("lastest_price", item.lastest_price)),
                                    new KeyValuePair<string, summary_value>("涨跌",
                                        make_summary_value("rise_and_fall", item.rise_and_fall)),
                                    new KeyValuePair<string, summary_value>("涨跌幅",
                                        make_summary_value("rise_precent", item.rise_precent)),
                                    new KeyValuePair<string, summary_value>("成交量",
                                        make_summary_value("transaction_volume", item.transaction_volume/_security.profile.volume_unit)),
                                               };
                    }
                    #endregion


                    #region 股指
                    // Shanghai and Shenzhen index rows fill the fifth row, which has its own
                    // label, from average_price. It is colored by the same comparison with
                    // new_per_close as the latest price.
                    if (_security.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                    {
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                                   {
                                        new KeyValuePair<string, summary_value>("时间", date_text),
                                        new KeyValuePair<string, summary_value>("最新",
                                            make_summary_value("lastest_price",item.lastest_price)),
                                        new KeyValuePair<string, summary_value>("涨跌",
                                            make_summary_value("rise_and_fall", item.rise_and_fall)),
                                        new KeyValuePair<string, summary_value>("涨跌幅",
                                            make_summary_value("rise_precent", item.rise_precent)),
                                        new KeyValuePair<string, summary_value>("领先",
                                                    make_summary_value("average_price", item.average_price)),
                                        new KeyValuePair<string, summary_value>("成交量",
                                            make_summary_value("transaction_volume", item.transaction_volume/_security.profile.volume_unit)),
                                        new KeyValuePair<string, summary_value>("成交额",
                                            make_summary_value("transaction_amount", item.transaction_amount))
                                   };
                    }
                    #endregion


                    #region 期货
                    // Futures add two rows read from the item's extra data, position and position
                    // increase. They are converted with ValueAs<double>, and position is scaled
                    // the same way as the amount.
                    if (_security.market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures))
                    {
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                                {
                                    new KeyValuePair<string, summary_value>("时间", date_text),
                                    new KeyValuePair<string, summary_value>("最新",
                                        make_summary_value("lastest_price", item.lastest_price)),
                                    new KeyValuePair<string, summary_value>("涨跌",
                                        make_summary_value("rise_and_fall", item.rise_and_fall)),
                                    new KeyValuePair<string, summary_value>("涨跌幅",
                                        make_summary_value("rise_precent", item.rise_precent)),
                                    new KeyValuePair<string, summary_value>("均价",
                                                    make_summary_value("average_price", item.average_price)),
                                    new KeyValuePair<string, summary_value>("成交量",
                                        make_summary_value("transaction_volume",item.transaction_volume/_security.profile.volume_unit)),
                                    new KeyValuePair<string, summary_value>("成交额",
                                        make_summary_value("transaction_amount", item.transaction_amount)),
                                     new KeyValuePair<string, summary_value>("持仓",
                                        make_summary_value("position", item.get_extra_data(QuoteFields.position).ValueAs<double>())),
                                     new KeyValuePair<string, summary_value>("现增仓",
                                        make_summary_value("position_increase", item.get_extra_data(QuoteFields.position_increase).ValueAs<double>())),
                                    };
                    }
                    #endregion


                    #region 现货
                    // Spot markets show the bid_count and ask_count extras as raw numbers.
                    // make_summary_value colors the first with Brush.Rise and the second with
                    // Brush.Fall, whatever their values.
                    if (_security.market.IsSpot)
                    {
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                                {
                                    new KeyValuePair<string, summary_value>("时间", date_text),
                                    new KeyValuePair<string, summary_value>("最新",
                                        make_summary_value("lastest_price", item.lastest_price)),
                                    new KeyValuePair<string, summary_value>("涨跌",
                                        make_summary_value("rise_and_fall", item.rise_and_fall)),
                                    new KeyValuePair<string, summary_value>("涨跌幅",
                                        make_summary_value("rise_precent", item.rise_precent)),
                                    new KeyValuePair<string, summary_value>("均价",
                                        make_summary_value("average_price", item.average_price)),
                                    new KeyValuePair<string, summary_value>("成交量",
                                        make_summary_value("transaction_volume", item.transaction_volume/_security.profile.volume_unit)),
                                     new KeyValuePair<string, summary_value>("委买",
                                        make_summary_value("bid_price", item.get_extra_data(QuoteFields.bid_count).ValueAs<double>())),
                                    new KeyValuePair<string, summary_value>("委卖",
                                        make_summary_value("ask_price", item.get_extra_data(QuoteFields.ask_count).ValueAs<double>())),
                                   };
                    }
                    #endregion

                    #region 基金
                    // Fund rows are the same as the general fallback at the end of the method:
                    // time, latest, change, percentage, average, volume and amount.
                    if (_security.market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund))
                    {
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                    {
                         new KeyValuePair<string, summary_value>("时间", date_text),
                        new KeyValuePair<string, summary_value>("最新",
                            make_summary_value("lastest_price", item.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌",
                            make_summary_value("rise_and_fall", item.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅",
                            make_summary_value("rise_precent", item.rise_precent)),
                        new KeyValuePair<string, summary_value>("均价",
                            make_summary_value("average_price", item.average_price)),
                        new KeyValuePair<string, summary_value>("成交量",
                            make_summary_value("transaction_volume", item.transaction_volume/_security.profile.volume_unit)),
                        new KeyValuePair<string, summary_value>("成交额",
                            make_summary_value("transaction_amount", item.transaction_amount)),
                    };
                    }
                    #endregion

                    #region 债券
                    // Bonds reuse the volume and amount formatting but show them under their own
                    // labels, and have no average row.
                    if (_security.market.IsOneofBonds)
                    {
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                    {
                        new KeyValuePair<string, summary_value>("时间", date_text),
                        new KeyValuePair<string, summary_value>("最新",
                            make_summary_value("lastest_price", item.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌",
                            make_summary_value("rise_and_fall", item.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅",
                            make_summary_value("rise_precent", item.rise_precent)),
                        new KeyValuePair<string, summary_value>("总手",
                            make_summary_value("transaction_volume", item.transaction_volume/_security.profile.volume_unit)),
                        new KeyValuePair<string, summary_value>("金额",
                            make_summary_value("transaction_amount", item.transaction_amount))
                    };
                    }
                    #endregion

                    {
                        // Any market not matched above gets this general row set with average,
                        // volume and amount.
                        var date_text = new summary_value(date_key.ToString("HH:mm"), "Brush.TextHighlight", default(SeriesMark), date_key.ToString(), "", false);
                        date_text.date = date_key;
                        return new List<KeyValuePair<string, summary_value>>
                        {
                            new KeyValuePair<string, summary_value>("时间", date_text),
                        new KeyValuePair<string, summary_value>("最新",
                            make_summary_value("lastest_price", item.lastest_price)),
                        new KeyValuePair<string, summary_value>("涨跌",
                            make_summary_value("rise_and_fall", item.rise_and_fall)),
                        new KeyValuePair<string, summary_value>("涨跌幅",
                            make_summary_value("rise_precent", item.rise_precent)),
                        new KeyValuePair<string, summary_value>("均价",
                            make_summary_value("average_price", item.average_price)),
                        new KeyValuePair<string, summary_value>("成交量",
                            make_summary_value("transaction_volume", item.transaction_volume/_security.profile.volume_unit)),
                        new KeyValuePair<string, summary_value>("成交额",
                            make_summary_value("transaction_amount", item.transaction_amount))
                        };
                    }
                }
            }
            // Reached only when date_key is the default value or float_dic is empty.
            return new List<KeyValuePair<string, summary_value>>();
        }


        /// <summary>
        /// Formats one value by summary_id and returns its text and a brush resource key.
        /// Price-like ids are colored against new_per_close, change ids by sign, and volume-like
        /// ids always use Brush.Macro.
        /// </summary>
        public summary_value make_summary_value(string summary_id, double value)
        {
            var format_str = parent_canvas.axis_y.format_string;

            // Any NaN shows as "--" before the id is checked, so every case below gets a real
            // number.
            if (double.IsNaN(value))
                return new summary_value("--", "Brush.TextHighlight");

            switch (summary_id)
            {
                // For example, with new_per_close 10.00, a latest price of 10.20 gets Brush.Rise,
                // 9.80 gets Brush.Fall, and exactly 10.00 gets Brush.TextHighlight.
                case "lastest_price":
                    if (value > new_per_close)
                        return new summary_value(value.ToString(format_str), "Brush.Rise");
                    if (value < new_per_close)
                        return new summary_value(value.ToString(format_str), "Brush.Fall");
                    return new summary_value(value.ToString(format_str), "Brush.TextHighlight");

                // Only positive changes get a "+" prefix; negative values already carry their own
                // minus sign from ToString.
                case "rise_and_fall":
                    if (value > 0)
                        return new summary_value("+" + value.ToString(format_str), "Brush.Rise");
                    if (value < 0)
                        return new summary_value(value.ToString(format_str), "Brush.Fall");
                    return new summary_value(value.ToString(format_str), "Brush.TextHighlight");

                // The value is a fraction and is scaled by 100 with two decimals, so 0.0123 shows
                // as "+1.23%" and -0.005 shows as "-0.50%".
                case "rise_precent":
                    if (value > 0)
                        return new summary_value("+" + (value * 100).ToString("F2") + "%", "Brush.Rise");
                    if (value < 0)
                        return new summary_value((value * 100).ToString("F2") + "%", "Brush.Fall");
                    return new summary_value((value * 100).ToString("F2") + "%", "Brush.TextHighlight");

                case "average_price":
                    if (value > new_per_close)
                        return new summary_value(value.ToString(format_str), "Brush.Rise");
                    if (value < new_per_close)
                        return new summary_value(value.ToString(format_str), "Brush.Fall");
                    return new summary_value(value.ToString(format_str), "Brush.TextHighlight");

                // Values above 10000 are divided by 10000 and get the 万 suffix, so 123456 shows as
                // "12.35万". Exactly 10000 or less is cut to a whole number, so 9876.6 shows as
                // "9876".
                case "transaction_volume":
                    if (value > 10000)
                        return new summary_value((value / 10000).ToString("F2") + "万", "Brush.Macro");
                    return new summary_value(((int)value).ToString("F0"), "Brush.Macro");


                // For example, 250000000 shows as "2.50亿" and 56789 shows as "5.68万". Values of
                // 10000 or less are cut to an int and then shown with two decimals, so 5000.7
                // shows as "5000.00".
                case "position":
                case "transaction_amount":
                    if (value > 10000 && value < 100000000)
                        return new summary_value((value / 10000).ToString("F2") + "万", "Brush.Macro");
                    if (value >= 100000000)
                        return new summary_value((value / 100000000).ToString("F2") + "亿", "Brush.Macro");
                    return new summary_value(((int)value).ToString("F2"), "Brush.Macro");

                case "no_value":
                    return new summary_value("--", "Brush.TextHighlight");

                // Position increase is shown with no decimals and no sign prefix.
                case "position_increase":
                    return new summary_value(value.ToString("F0"), "Brush.Macro");
                // The bid and ask values are written with default ToString and no format string.
                case "bid_price":
                    return new summary_value(value.ToString(), "Brush.Rise");
                case "ask_price":
                    return new summary_value(value.ToString(), "Brush.Fall");
            }

            // An unknown summary_id gives empty text rather than an exception.
            return new summary_value("", "Brush.TextHighlight");
        }

        /// <summary>
        /// Returns the multiplier for the upper limit when is_up is true and for the lower limit
        /// otherwise. ShanghaiRisk uses 1.05 and 0.95. Shanghai or Shenzhen A shares whose
        /// security_name contains "ST" anywhere (a case-sensitive match) also use 1.05 and 0.95.
        /// Every other security uses 1.1 and 0.9.
        /// </summary>
        private double GetLimitUpAxisRatio(bool is_up)
        {
            if (security.market.IsOneOf(Markets.ShanghaiRisk))
            {
                if (!is_up)
                    return 0.95;
                else
                    return 1.05;
            }
            else if (security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA))
            {

                if (this.security_name.IndexOf("ST") >= 0)
                {
                    if (!is_up)
                        return 0.95;
                    else
                        return 1.05;
                }
                else
                {
                    if (!is_up)
                        return 0.9;
                    else
                        return 1.1;
                }
            }
            else
            {
                if (!is_up)
                    return 0.9;
                else
                    return 1.1;
            }


        }

        /// <summary>
        /// Switches the y axis display mode and re-plots. The limit-up and limit-down range is
        /// applied only in single-day trend mode; in multi-day mode only the display type changes.
        /// </summary>
        public void ChangeAxisTypeToLimitUp(axis_type _type)
        {
            if (_type == axis_type.limit_up_and_down && mulity_day_trend_count == 1)
            {
                var ranges = parent_canvas.axis_y.ranges;
                // trend_min and trend_max are read from the first range of the price axis.
                double trend_min = ranges[0].min;
                double trend_max = ranges[0].max;

                var base_val = parent_canvas.axis_y.base_value;


                // Limits are rounded to two decimals. For example, with base 10.00 and a ratio of
                // 1.1, the maximum is 11.00, changed_max_per is 0.1 and the minimum is 9.00. For
                // an ST A share the ratio is 1.05, giving 10.50, 0.05 and 9.50.
                double changed_max = Math.Round(base_val * this.GetLimitUpAxisRatio(true), 2);
                double changed_max_per = (changed_max - base_val) / base_val;
                double changed_min = Math.Round(base_val * this.GetLimitUpAxisRatio(false), 2);

                
                // The percentage axis is set symmetric around zero using only the upper limit's
                // percentage, while the price axis uses both rounded limits.
                parent_canvas.axis_ya.set_single_range(-changed_max_per, changed_max_per);
                parent_canvas.axis_y.set_single_range(changed_min, changed_max);
            }
            else
             if (_type == axis_type.same_with_price)
            {
                // Row count is the number of whole 60-pixel pairs in the plot height, doubled. For
                // example, a height of 400 gives Floor(400 / 2 / 30) = 6, so row_max is 12, and
                // reset_axis_y_range receives 6.
                var height = this.parent_canvas.plot_area.Height;
                row_max = (uint)(Math.Floor(height / 2 / 30) * 2);

                // A height under 60 makes row_max 0, so it is raised to 1. The integer division 1
                // / 2 then gives 0, and Math.Max passes 1 to reset_axis_y_range.
                if (row_max < 1)
                    row_max = 1;

                this.reset_axis_y_range((uint)Math.Max(row_max / 2, 1));


            }

            // Runs for every axis type, including ones that match neither branch above.
            this.parent_canvas.axis_ya.show_type = _type;
            this.parent_canvas.axes.replot();

            // Series data is assigned again after the axes are re-plotted, so each series is drawn
            // against the new y range.
            trend_series.series_data = trend_series_data;
            ma_series.series_data = ma_series_data;
            bid_series.series_data = bid_series_data;

            // Overlays are reloaded last so they also use the new axis ranges.
            load_all_over_lap(true);
        }

        /// <summary>
        /// Handles a left click on an info marker. When the click hits one, it opens a 900 by 620
        /// web window with the marker's URL and marks the event handled.
        /// </summary>
        private void on_trend_and_ma_pack_leftbuttondown(ChartWidget cn, MouseButtonEventArgs e)
        {
            // Without discrete marker data there is nothing to hit, so the click passes through.
            discrete_series_data discreteseriesdata = info_mine_series.series_data as discrete_series_data;
            if (discreteseriesdata == null)
                return;

            // The exact type test means the sender's pack must be a TrendAndMaPack itself, not a
            // subclass.
            if (cn.series_pack.GetType() == typeof(TrendAndMaPack) && !discreteseriesdata.is_empty)
            {
                Point point = e.GetPosition(cn);
                double mouse_x = point.X;
                double mouse_y = point.Y;
                // A quarter of the marker width is added to the mouse x before it is mapped to a
                // history time.
                DateTime dt = this.history_trend_date(mouse_x + discreteseriesdata.stick_width / 4);
                string url = string.Empty;
                // Only clicks between 22 and 36 pixels from the top of the chart widget are
                // checked as marker clicks.
                if (mouse_y >= 22 && mouse_y <= 36)
                    if (discreteseriesdata.to_find_time(dt))
                    {
                        // When is_mouse_left_button_down is false, the URL is requested from the
                        // data service. When it is true, it is looked up in the local series data
                        // below, so only one of the two paths runs.
                        if (!info_mine_series.is_mouse_left_button_down)
                        {
                            InfoMineRealDetailRequestArgs request = new InfoMineRealDetailRequestArgs(_security);

                            DataService.Current.Provider.SendRequest(request)
                                .DoneUI((s, je) =>
                                {
                                    // The detail is used only when the request has no error,
                                    // returns at least one entry, and the first entry is for this
                                    // security.
                                    if (je == null && request.Response.realdetail != null && request.Response.realdetail.Count > 0)
                                        if (this._security.equals(request.Response.realdetail[0].security))
                                        {
                                            // Only the day of month and the time of day are
                                            // compared, so the month and year of the first detail
                                            // entry are not checked against the clicked time.
                                            if (request.Response.realdetail[0].date_time.Day == dt.Day &&
                                                request.Response.realdetail[0].date_time.TimeOfDay == dt.TimeOfDay)
                                            {
                                                url = request.Response.realdetail[0].url;
                                                web_windows_show.trend_informine_instance.show_window(cn, url, 900, 620, false);
                                            }
                                        }
                                });
                        }

                        // to_find_url fills url through its ref argument, and the window opens
                        // only when it reports a match.
                        if (url.Length == 0 && info_mine_series.is_mouse_left_button_down)
                        {
                            if (discreteseriesdata.to_find_url(dt, ref url))
                            {
                                web_windows_show.trend_informine_instance.show_window(cn, url, 900, 620, false);
                            }
                        }

                        // The event is marked handled for any click that hit a marker time,
                        // whether or not a URL was found.
                        e.Handled = true;
                    }
            }
        }

        /// <summary>
        /// Switches the number markers on the trend line on or off. The getter only reads the
        /// field; the setter applies the change at once.
        /// </summary>
        public bool is_show_9zhuan
        {
            get { return _is_show_9zhuan; }
            // Turning the markers on sets their pen and font and then computes them; the field is
            // set first because update_9zhuan_data checks the flag.
            set
            {
                _is_show_9zhuan = value;
                if (value)
                {
                    number_series.series_pen = QuickPens.boll_mid;
                    number_series.family = chart_family.font_wingdings3;

                    update_9zhuan_data();
                }
                else
                {
                    // Turning them off empties the points and assigns the data again, so the
                    // series redraws with no markers.
                    number_data.points.Clear();
                    number_series.series_data = number_data;
                }

            }
        }

        /// <summary>
        /// Rebuilds the number markers from the current trend points, and does nothing while the
        /// markers are switched off.
        /// </summary>
        private void update_9zhuan_data()
        {
            if (is_show_9zhuan)
            {
                // The trend values are copied into an array that the two formula calls read.
                List<double> _double_arr = new List<double>();
                foreach (polyline_point point in trend_series_data.points)
                {
                    _double_arr.Add(point.value);
                }

                double[] arr = _double_arr.ToArray();

                // Each result array has one slot per trend point, so both arrays line up with
                // trend_series_data.points by index in the loop below.
                int[] zeroToNine_buy = new int[_double_arr.Count];
                formulas.get___nd9a8d4e7b296de4781c23e0b(arr, zeroToNine_buy, true);

                int[] zeroToNine_sell = new int[_double_arr.Count];
                formulas.get___nffbf2a06ae29e309486a2b69(arr, zeroToNine_sell, true);

                int index = 0;

                number_data.points.Clear();
                foreach (polyline_point point in trend_series_data.points)
                {
                    // A positive buy count is stored as a positive number and takes priority. A
                    // sell count is stored as a negative number only when there is no buy count at
                    // that point.
                    if (zeroToNine_buy[index] > 0)
                    {
                        number_data.points.Add(new number_point(point.value, point.date_time, zeroToNine_buy[index]));
                    }
                    else if (zeroToNine_sell[index] > 0)
                    {
                        number_data.points.Add(new number_point(point.value, point.date_time, -zeroToNine_sell[index]));
                    }
                    else
                    {
                        // Points with no count still get an entry with value -1 and number 0, so
                        // number_data keeps one point for each trend point.
                        number_data.points.Add(new number_point(-1, point.date_time, 0));
                    }

                    index++;
                }

                number_series.series_data = number_data;
            }
        }

        /// <summary>
        /// Adds an overlay security with the first free color index of 0, 1 and 2, then saves the
        /// overlay list and reloads all overlays.
        /// </summary>
        public void add_over_lap(Security security, string name)
        {
            code_to_name code = new code_to_name(security, name);

            // If all three color indexes are already in list_color_index, the loop ends without
            // adding anything.
            for (int k = 0; k < 3; k++)
            {
                if (list_color_index.IndexOf(k) < 0)
                {
                    code.color_index = k;
                    this.list_over_lap.Add(code);
                    // The list is saved before the reload, so the reload sees the saved list,
                    // which includes the new overlay.
                    save_cur_security_over_lap();
                    load_all_over_lap(true);
                    return;
                }
            }
        }
    }
}
