/*
 * Computes a BBI line from closing prices using four periods and draws it, with an optional
 * close-price line, on the candle chart. ReCalculateDicData collects closes and passes
 * list_param[0..3] to formulas.get_bbi_data. It stores each date's BBI and close in bbi_dic.
 * GetSeriesData builds two polylines for the visible window and tracks the min and max that scale
 * the view. plot_series_data attaches those polylines to the series. UpdateTitleData and
 * summary_from_position format the selected bar's values and colour-mark them by comparing them
 * with the previous bar.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using Weldalio.Common;

namespace Weldalio.Widgets
{
public class CandleBbiPack : CandleBasePack
{
    public override List<QuoteField> get_need_request_data_ids()
    {
        return this.request_fields;
    }

    public override string pack_name { get=> "牛熊线"; set { } }
    public override string display_name { get => "牛熊线"; set { } }

    /// <summary>
    /// Only the close field is requested; ReCalculateDicData reads nothing else.
    /// </summary>
    readonly List<QuoteField> request_fields = new List<QuoteField>()
    {
        QuoteFields.close
    };

    polyline_series bbi_series = new polyline_series();
    polyline_series close_series = new polyline_series();

    /// <summary>
    /// Per-date BBI and close values from ReCalculateDicData, kept in date order.
    /// </summary>
    SortedDictionary<DateTime, bbi_item_data> bbi_dic = new SortedDictionary<DateTime, bbi_item_data>();
    polyline_series_data bbi_series_data = new polyline_series_data();
    polyline_series_data close_series_data = new polyline_series_data();

    /// <summary>
    /// One inclusive range of 1 to 300 per BBI period; is_param_correct checks each parameter
    /// against the range at the same position.
    /// </summary>
    List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
    {
        new KeyValuePair<int, int>(1, 300),
        new KeyValuePair<int, int>(1, 300),
        new KeyValuePair<int, int>(1, 300),
        new KeyValuePair<int, int>(1, 300),
    };

    public class bbi_item_data
    {
        public double bbi_value;
        public double close_value;
    }

    /// <summary>
    /// Both series go into list_series in this order, so list_series[0] is BBI and list_series[1]
    /// is close. This order is what plot_series_data and the title code index by.
    /// </summary>
    public CandleBbiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int main_chart_group_manager = -1) : base(chart_navi)
    {
        parent_chart_navi = chart_navi;
        bbi_series.name = "BBI";
        close_series.name = "收盘价";
        list_series.Add(bbi_series);
        list_series.Add(close_series);
        // The close line starts hidden, matching the 0 in list_check.
        close_series.is_show = false;
        parent_canvas.axis_x.family = chart_family.single_chart;
        parent_canvas.grid_lines.family = chart_family.single_chart;
        bbi_series.family = chart_family.single_chart;
        close_series.family = chart_family.single_chart;
        this.m_group_manager_id = main_chart_group_manager;
        this._is_main_serise_in_group = is_main_series_in_group;
        this.list_check = new List<int>()
        {
            1, 0,
        };
    }

    public override void ClearReDraw()
    {
        // The chained assignment nulls both series' data before the base redraw.
        this.bbi_series.series_data = this.close_series.series_data = null;
        base.ClearReDraw();
    }

    public override void ClearDataCache()
    {
        this.bbi_dic.Clear();
    }

    /// <summary>
    /// Closes are gathered only for dates present in dic. The second loop then pairs position i of
    /// close_data and bbi_datas with sorted_time[i].
    /// </summary>
    public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
    {
        List<double> close_data = new List<double>();
        for (int i = 0; i < sorted_time.Count; i++)
        {
            DateTime cur_date = sorted_time[i];
            if (dic.ContainsKey(cur_date))
            {
                double close = dic[cur_date][QuoteFields.close].ValueAsDouble();
                close_data.Add(close);

            }
        }
        double[] close_datas = close_data.ToArray();
        double[] bbi_datas = new double[close_data.Count];

        // The four periods are passed in list_param order; with the defaults these are 3, 6, 12
        // and 24.
        formulas.get_bbi_data(close_datas, bbi_datas, list_param[0], list_param[1], list_param[2], list_param[3]);

        // Clearing first keeps dates that have left sorted_time from lingering in the cache.
        bbi_dic.Clear();
        for (int i = 0; i < sorted_time.Count; i++)
        {
            bbi_item_data bbi_item = new bbi_item_data()
            {
                bbi_value = bbi_datas[i],
                close_value = close_data[i],
            };
            bbi_dic[sorted_time[i]] = bbi_item;
        }
    }

    public override List<DateTime> GetListDateTime()
    {
        return this.bbi_dic.Keys.ToList();
    }

    /// <summary>
    /// Uses the same window walk as other packs: start at m_plot_start_index, skip negative
    /// positions, and stop past sorted_time's end. The returned time is that of the last cached
    /// bar, and last_time_before is its predecessor. When no visible bar is cached, the result is
    /// DateTime(1,1,1).
    /// </summary>
    public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
    {
        this.max = double.NaN;
        this.min = double.NaN;
        candle_info cs_info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
        bbi_series_data = new polyline_series_data();
        close_series_data = new polyline_series_data();
        bbi_series_data.stick_interval = close_series_data.stick_interval = cs_info.interval_width;
        bbi_series_data.stick_width = close_series_data.stick_width = cs_info.point_width;
        DateTime last_time = new DateTime(1, 1, 1);
        bool is_first_loop = true;
        int count_visible = this.visible_count(true);
        for (int i = cs_info.m_plot_start_index; i < cs_info.m_plot_start_index + count_visible; i++)
        {
            if (i > sorted_time.Count - 1)
            {
                break;
            }
            if (i >= 0)
            {
                DateTime cur_time = sorted_time[i];
                if (bbi_dic.ContainsKey(cur_time))
                {
                    //本周期最后一个k
                    last_time = cur_time;
                    // At position 0 the previous index is clamped to 0, so the bar counts as its
                    // own predecessor.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                    bbi_item_data tmp_bbi_item = bbi_dic[cur_time];
                    bbi_series_data.points.Add(new polyline_point(tmp_bbi_item.bbi_value, cur_time));
                    close_series_data.points.Add(new polyline_point(tmp_bbi_item.close_value, cur_time));
                    // The first cached bar seeds both min and max from its close, so the range
                    // starts from a real value instead of NaN.
                    if (is_first_loop)
                    {
                        this.min = tmp_bbi_item.close_value;
                        this.max = tmp_bbi_item.close_value;
                        is_first_loop = false;
                    }
                    if (!double.IsNaN(tmp_bbi_item.bbi_value))
                    {
                        this.max = Math.Max(this.max, tmp_bbi_item.bbi_value);
                    }
                    // Only positive values lower the minimum, so zeros never pull the floor down.
                    // For example, closes 10 and 11 with BBI NaN and 10.5 give min 10 and max 11.
                    if (!double.IsNaN(tmp_bbi_item.bbi_value) && tmp_bbi_item.bbi_value > 0)
                    {
                        this.min = Math.Min(this.min, tmp_bbi_item.bbi_value);
                    }
                    if (!double.IsNaN(tmp_bbi_item.close_value))
                    {
                        this.max = Math.Max(this.max, tmp_bbi_item.close_value);
                    }
                    if (!double.IsNaN(tmp_bbi_item.close_value) && tmp_bbi_item.close_value > 0)
                    {
                        this.min = Math.Min(this.min, tmp_bbi_item.close_value);
                    }
                }
            }
        }
        return last_time;
    }

    public override void plot_series_data(Security CurPacksSecurity)
    {
        // The pens come from list_series, which holds these same two series objects.
        bbi_series.series_pen = this.list_series[0].series_pen;
        bbi_series.series_data = this.bbi_series_data;
        close_series.series_pen = this.list_series[1].series_pen;
        close_series.series_data = this.close_series_data;
    }

    public override void move_to_first_point(bool is_first)
    {
        // Delegates to the base overload, anchored on the BBI series.
        move_to_first_point(is_first, bbi_series);
    }

    /// <summary>
    /// Nothing is written unless both the selected date and its predecessor are cached. Both lines
    /// share one colour mark taken from the BBI change: UpColor when BBI rose, DownColor when it
    /// fell, and StopColor when it is equal or either value is NaN.
    /// </summary>
    public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
    {

        if (this.bbi_dic.Any())
        {

            DateTime cur_date = select_time;
            bbi_item_data bbi_item = null;
            double bbi_value = 0.0;
            double close_value = 0.0;
            // The out variable is overwritten by the second lookup; the values are read again by
            // key below.
            if (bbi_dic.TryGetValue(cur_date, out bbi_item) && bbi_dic.TryGetValue(select_before_date, out bbi_item))
            {
                bbi_value = bbi_dic[cur_date].bbi_value;
                close_value = bbi_dic[cur_date].close_value;
                double bbi_value_before = bbi_dic[select_before_date].bbi_value;
                SeriesMark data_dot_color = SeriesMark.StopColor;
                if (bbi_value > bbi_value_before)
                {
                    data_dot_color = SeriesMark.UpColor;
                }
                else if (bbi_value < bbi_value_before)
                {
                    data_dot_color = SeriesMark.DownColor;
                }
                List<summary_value> list_datas = new List<summary_value>();
                list_datas.Add(new summary_value("牛熊线", BrushKeys.Gray8, SeriesMark.StopColor, "", "", show_in_title:true));
                if (list_series[0].is_show)
                {
                    // A NaN value is shown as 0.00 instead of NaN.
                    list_datas.Add(new summary_value("BBI " + (double.IsNaN(bbi_value) ? "0.00" : bbi_value.ToString("F2")), "boll.lower", data_dot_color, bbi_series.series_pen.Brush.ToString(), "", show_in_title:false));
                }
                if (list_series[1].is_show)
                {
                    list_datas.Add(new summary_value("收盘价 " + (double.IsNaN(close_value) ? "0.00" : close_value.ToString("F2")), "boll.mid", data_dot_color, close_series.series_pen.Brush.ToString(), "", show_in_title:false));
                }
                parent_chart_Widget.FillTitleBarContent(list_datas, this.GetType(), null);
            }
        }
    }

    /// <summary>
    /// Unlike UpdateTitleData, the close entry gets its own mark from comparing the two closes.
    /// When either date is missing, an empty list is returned.
    /// </summary>
    public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
    {
        if (bbi_dic.ContainsKey(date_time) && bbi_dic.ContainsKey(before_time))
        {
            List<KeyValuePair<string, summary_value>> result = new List<KeyValuePair<string, summary_value>>();
            double cur_value = bbi_dic[date_time].bbi_value;
            double before_value = bbi_dic[before_time].bbi_value;
            SeriesMark cur_mark = SeriesMark.StopColor;
            if (cur_value > before_value)
            {
                cur_mark = SeriesMark.UpColor;
            }
            else if (cur_value < before_value)
            {
                cur_mark = SeriesMark.DownColor;
            }
            double cur_close = bbi_dic[date_time].close_value;
            double before_close = bbi_dic[before_time].close_value;
            SeriesMark close_mark = SeriesMark.StopColor;
            if (cur_close > before_close)
            {
                close_mark = SeriesMark.UpColor;
            }
            else if (cur_close < before_close)
            {
                close_mark = SeriesMark.DownColor;
            }
            result.Add(new KeyValuePair<string, summary_value>("牛熊线", new summary_value("", BrushKeys.Gray8, SeriesMark.StopColor, "", "", show_in_title:true)));
            if (list_series[0].is_show)
            {
                result.Add(new KeyValuePair<string, summary_value>("BBI ", new summary_value(double.IsNaN(bbi_dic[date_time].bbi_value) ? "0.00" : bbi_dic[date_time].bbi_value.ToString("F2"), "boll.lower", cur_mark, bbi_series.series_pen.Brush.ToString(), "", show_in_title:true)));
            }
            if (list_series[1].is_show)
            {
                result.Add(new KeyValuePair<string, summary_value>("收盘价 ", new summary_value(double.IsNaN(bbi_dic[date_time].close_value) ? "0.00" : bbi_dic[date_time].close_value.ToString("F2"), "boll.mid", close_mark, close_series.series_pen.Brush.ToString(), "", show_in_title:true)));
            }
            return result;
        }
        return new List<KeyValuePair<string, summary_value>>();
    }
    /// <summary>
    /// These defaults map in order to list_param[0..3] as used by ReCalculateDicData.
    /// </summary>
    public override List<int> get_default_param()
    {
        return new List<int>()
        {
            3, 6, 12, 24,
        };
    }

    public override List<int> get_default_show()
    {
        return new List<int>()
        {
            1,
        };
    }

    /// <summary>
    /// One colour per series, in list_series order.
    /// </summary>
    public override List<string> get_default_color()
    {
        return new List<string>()
        {
            "4", "18"
        };
    }

    public override List<KeyValuePair<int, int>> get_list_min_max()
    {
        return this.list_min_max;
    }
    public override List<string> get_left_param_name()
    {
        return new List<string>()
        {
            "移动平均周期",
            "移动平均周期",
            "移动平均周期",
            "移动平均周期",
        };
    }

    /// <summary>
    /// The list must hold exactly four values, each within its 1 to 300 range inclusive. For
    /// example, [3,6,12,24] passes, while [0,6,12,24] or a three-item list fails.
    /// </summary>
    public override bool is_param_correct(List<int> load_list_param)
    {
        if (load_list_param.Count == 4 && load_list_param[0] >= this.list_min_max[0].Key && load_list_param[0] <= this.list_min_max[0].Value &&
            load_list_param[1] >= this.list_min_max[1].Key && load_list_param[1] <= this.list_min_max[1].Value &&
            load_list_param[2] >= this.list_min_max[2].Key && load_list_param[2] <= this.list_min_max[2].Value &&
            load_list_param[3] >= this.list_min_max[3].Key && load_list_param[3] <= this.list_min_max[3].Value )
        {
            return true;
        }
        return false;
    }

}
}
