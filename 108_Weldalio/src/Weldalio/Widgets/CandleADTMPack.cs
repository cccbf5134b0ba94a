/*
 * Computes an ADTM indicator and its moving average from each candle's open, high and low, and
 * plots them as two polyline series in a chart sub-pane. ReCalculateDicData runs formulas.ADTM
 * with the two user parameters and fills a time-keyed cache of value pairs. GetSeriesData reads
 * that cache across the visible candle window to build points and the y-axis range.
 * UpdateTitleData and summary_from_position read the same cache to format the title bar and
 * position summaries. The cache has to be recalculated before drawing, because visible times with
 * no cached entry produce no points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Holds one candle's indicator pair. A value of NaN marks an undefined result; the drawing and
    /// title code test for NaN before using it.
    /// </summary>
    class ADTMPack
    {
        public double ADTMValue;
        public double ADTMMAValue;
    }
    public class CandleADTMPack : CandleBasePack
    {
        /// <summary>
        /// Open, high and low are the only inputs ReCalculateDicData reads from each candle's field
        /// dictionary, so these fields are what get_need_request_data_ids asks for.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.open,QuoteFields.high,QuoteFields.low };
        private readonly List<QuoteField> subscription_fields = new List<QuoteField>() { QuoteFields.latest };
        public override List<QuoteField> get_need_request_data_ids() { return request_fields; }

        public override string pack_name { get { return "ADTM"; } set { } }
        public override string display_name { get { return "ADTM"; } set { } }

        polyline_series _adtmSeries = new polyline_series();
        polyline_series _adtmMaSeries = new polyline_series();

        /// <summary>
        /// Maps each candle time to its computed pair. ReCalculateDicData rebuilds it in full and
        /// ClearDataCache empties it. The sorted keys give GetListDateTime its ascending order.
        /// </summary>
        SortedDictionary<DateTime, ADTMPack> _adtmPackDic = new SortedDictionary<DateTime, ADTMPack>();

        /// <summary>
        /// Inclusive bounds for each parameter, 1 to 100, in list_param order. is_param_correct
        /// checks against them and get_list_min_max exposes them.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 100) };
        /// <summary>
        /// Both series are registered with the canvas and appended to list_series in the same
        /// order. Later code relies on index 0 being ADTM and index 1 being ADTMMA for pens and
        /// is_show checks.
        /// </summary>
        public CandleADTMPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
             : base(chart_navi, 0)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(_adtmSeries, true);
            parent_canvas.add_series(_adtmMaSeries, false);

            _adtmSeries.name = "ADTM";
            _adtmMaSeries.name = "ADTMMA";


            list_series.Add(_adtmSeries);
            list_series.Add(_adtmMaSeries);

            parent_canvas.axis_x.family = chart_family.a;
            parent_canvas.grid_lines.family = chart_family.a;

            _adtmSeries.family = chart_family.a;
            _adtmMaSeries.family = chart_family.a;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;



            // A resize redraws from the main series only when a resize is flagged as needed and
            // the pane is visible, so hidden panes skip the work.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, false, true);
                }
            };


        }


        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();

            _adtmSeries.DoThemeColorChanged();
            _adtmMaSeries.DoThemeColorChanged();
        }

        public override void ClearDataCache()
        {
            _adtmPackDic.Clear();
        }

        public override void ClearReDraw()
        {
            _adtmSeries.series_data = null;
            _adtmMaSeries.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// The three lists are filled in sorted_time order. A time missing from dic adds nothing,
        /// so each list holds one entry per time that is present.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> opens = new List<double>();
            List<double> highs = new List<double>();
            List<double> lows = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time_tem = sorted_time[i];

                if (dic.ContainsKey(time_tem))
                {
                    opens.Add(dic[time_tem][QuoteFields.open].ValueAsDouble());
                    highs.Add(dic[time_tem][QuoteFields.high].ValueAsDouble());
                    lows.Add(dic[time_tem][QuoteFields.low].ValueAsDouble());
                }
            }

            // The output arrays match the number of collected candles. formulas.ADTM fills them
            // using list_param[0] and list_param[1].
            double[] adtm = new double[opens.Count];
            double[] adtmMA = new double[opens.Count];

            formulas.ADTM(opens.ToArray(), highs.ToArray(), lows.ToArray(), adtm, adtmMA, list_param[0], list_param[1]);

            // The cache is cleared before refilling, so times from an earlier data range or
            // parameter set do not linger. The i-th result is stored under sorted_time[i].
            _adtmPackDic.Clear();

            for (int i = 0; i < opens.Count; i++)
            {
                DateTime current_time = sorted_time[i];
                ADTMPack packg = new ADTMPack();
                packg.ADTMValue = adtm[i];
                packg.ADTMMAValue = adtmMA[i];
                _adtmPackDic[current_time] = packg;
            }
        }


        public override List<DateTime> GetListDateTime()
        {
            return _adtmPackDic.Keys.ToList();
        }

        /// <summary>
        /// Walks visible_count(true) indices starting at ci.m_plot_start_index and returns the last
        /// time that has a cached pair. Example: start 5, MaxData 3 and seven times gives indices 5
        /// and 6, then index 7 breaks the loop. The method returns sorted_time[6] and sets
        /// last_time_before to sorted_time[5].
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data mySeriesData = new polyline_series_data();
            polyline_series_data MASeriesData = new polyline_series_data();
            DateTime select_time = new DateTime(1, 1, 1);
            // Both bounds start at 0, so the y range always includes zero. For example, values
            // from 0.2 to 0.6 give a range of 0 to 0.6, and values from -0.4 to 0.3 give -0.4 to
            // 0.3.
            double min_Y = 0.0;
            double max_Y = 0.0;
            // Becomes true only when at least one visible value is a number. Otherwise the axes
            // keep their previous range.
            bool is_clear_x = false;
            candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int MaxData;
            uint y_ratio;
            {
                MaxData = visible_count(true);
                for (int i = ci.m_plot_start_index; i < ci.m_plot_start_index + MaxData; i++)
                {
                    if (i > sorted_time.Count - 1)
                    {
                        break;
                    }
                    // A negative start index is skipped rather than read, so drawing begins at the
                    // first real candle.
                    if (i >= 0)
                    {
                        DateTime take_time = sorted_time[i];
                        if (_adtmPackDic.ContainsKey(take_time))
                        {
                            select_time = take_time;
                            // When i is 0 there is no earlier candle, so index 0 is reused as the
                            // previous time.
                            last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                            ADTMPack packg = _adtmPackDic[take_time];
                            mySeriesData.points.Add(new polyline_point(packg.ADTMValue, take_time));
                            MASeriesData.points.Add(new polyline_point(packg.ADTMMAValue, take_time));

                            // NaN values are still added as points but are kept out of the min and
                            // max, so undefined early results do not distort the axis.
                            if (!double.IsNaN(packg.ADTMValue))
                            {
                                max_Y = Math.Max(max_Y, packg.ADTMValue);
                                min_Y = Math.Min(min_Y, packg.ADTMValue);

                                is_clear_x = true;
                            }
                            if (!double.IsNaN(packg.ADTMMAValue))
                            {
                                max_Y = Math.Max(max_Y, packg.ADTMMAValue);
                                min_Y = Math.Min(min_Y, packg.ADTMMAValue);

                                is_clear_x = true;
                            }

                        }
                    }
                }
            }

            // Stick width and interval come from the candle info shared by the group, so this
            // pane's x positions line up with the main candle chart.
            mySeriesData.stick_interval = MASeriesData.stick_interval = ci.interval_width;
            mySeriesData.stick_width = MASeriesData.stick_width = ci.point_width;

            parent_canvas.axis_x.stick_interval = ci.interval_width;
            parent_canvas.axis_x.stick_width = ci.point_width;
            parent_canvas.grid_lines.stick_interval = ci.interval_width;
            parent_canvas.grid_lines.stick_width = ci.point_width;

            y_ratio = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;



            // The x axis gets eight equal divisions, while the y axis and horizontal grid lines
            // use get_y_ratios divisions.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratio);


            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            if (is_clear_x)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min_Y, max_Y);
                parent_canvas.axis_ya.set_single_range(min_Y, max_Y);
            }

            // Pens are taken from list_series positions 0 and 1, so styling applied through
            // list_series reaches the drawn series.
            _adtmSeries.series_pen = list_series[0].series_pen;
            _adtmMaSeries.series_pen = list_series[1].series_pen;
            _adtmSeries.series_data = mySeriesData;
            _adtmMaSeries.series_data = MASeriesData;
            return select_time;
        }
        /// <summary>
        /// The title is written only when both select_time and select_before_date are cached. The
        /// second TryGetValue is used only as an existence check. GetSeriesMark compares each
        /// current value with the previous one.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (_adtmPackDic.Any())
            {
                DateTime currentTime = select_time;
                ADTMPack ps;
                if (_adtmPackDic.TryGetValue(currentTime, out ps))
                {
                    if (_adtmPackDic.TryGetValue(select_before_date, out ps))
                    {
                        double current_adtm = _adtmPackDic[currentTime].ADTMValue;
                        double current_adtmMA = _adtmPackDic[currentTime].ADTMMAValue;


                        SeriesMark mackAdtm = GetSeriesMark(current_adtm, _adtmPackDic[select_before_date].ADTMValue);
                        SeriesMark markAdtmMA = GetSeriesMark(current_adtmMA, _adtmPackDic[select_before_date].ADTMMAValue);
                        List<summary_value> kdj_summary_list = new List<summary_value>();

                        // The header shows both parameters; with the defaults it reads ADTM(23,8).
                        kdj_summary_list.Add(new summary_value("ADTM(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")", BrushKeys.Gray8,
                            SeriesMark.NEUTRAL, "", "", false));

                        if (list_series[0].is_show)
                        {
                            // A NaN value is shown as SeriesPackDefaultValue instead of being
                            // formatted with PriceDecimal.
                            kdj_summary_list.Add(new summary_value("ADTM:" + (double.IsNaN(current_adtm) ? SeriesPackDefaultValue : current_adtm.ToString(PriceDecimal)),
                            "kdj.k", mackAdtm, this._adtmSeries.series_pen.Brush.ToString(), "", false));
                        }
                        if (list_series[1].is_show)
                        {
                            kdj_summary_list.Add(new summary_value("ADTMMA:" + (double.IsNaN(current_adtmMA) ? SeriesPackDefaultValue : current_adtmMA.ToString(PriceDecimal)),
                             "kdj.d", markAdtmMA, this._adtmMaSeries.series_pen.Brush.ToString(), "", false));
                        }

                        parent_chart_Widget.FillTitleBarContent(kdj_summary_list, GetType(), null);
                    }

                }
            }
        }

        /// <summary>
        /// Builds the same content as UpdateTitleData as label and value pairs. If either time is
        /// missing from the cache, it returns an empty list instead.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (_adtmPackDic.ContainsKey(date_time) && _adtmPackDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> atr_summary_list = new List<KeyValuePair<string, summary_value>>();


                double current_adtm = _adtmPackDic[date_time].ADTMValue;

                SeriesMark mackAdtm = GetSeriesMark(current_adtm, _adtmPackDic[before_time].ADTMValue);

                double current_adtmMA = _adtmPackDic[date_time].ADTMMAValue;

                SeriesMark markAdtmMA = GetSeriesMark(current_adtmMA, _adtmPackDic[before_time].ADTMMAValue);

                atr_summary_list.Add(new KeyValuePair<string, summary_value>("ADTM(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")"
                    , new summary_value("", BrushKeys.Gray8, SeriesMark.NEUTRAL, "", "", false)));

                if (list_series[0].is_show)
                {
                    atr_summary_list.Add(new KeyValuePair<string, summary_value>("ADTM:",  new summary_value(double.IsNaN(current_adtm) ? SeriesPackDefaultValue : current_adtm.ToString(PriceDecimal),
                    "kdj.k", mackAdtm, this._adtmSeries.series_pen.Brush.ToString(), "", false)));
                }
                if (list_series[1].is_show)
                {
                    atr_summary_list.Add(new KeyValuePair<string, summary_value>( "ADTMMA:", new summary_value(double.IsNaN(current_adtmMA) ? SeriesPackDefaultValue : current_adtmMA.ToString(PriceDecimal),
                     "kdj.d", markAdtmMA, this._adtmMaSeries.series_pen.Brush.ToString(), "", false)));
                }
                return atr_summary_list;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Positioning to the first point is based on the ADTM series.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, _adtmSeries);
        }
        /// <summary>
        /// The default periods are 23 and 8, both within the 1 to 100 bounds.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>() { 23, 8 };
        }
        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1 };
        }

        /// <summary>
        /// Color entries for the two series, in list_series order.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string>() { "7", "6" };
        }
        public override List<string> get_left_param_name()
        {
            return new List<string>() { "N天前", "移动平均周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return this.list_min_max;
        }

        /// <summary>
        /// Requires exactly two values, each within its inclusive bounds. For example, {23,8}
        /// passes, while {0,8}, {23,101} and {23} all fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 2)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
