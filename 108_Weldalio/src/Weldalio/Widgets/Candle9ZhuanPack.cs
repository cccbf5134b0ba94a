/*
 * Marks bars with rise and fall counts computed from closing prices and draws them as numbers on
 * the candle chart. ReCalculateDicData gathers close, high and low for each date and has
 * formulas.get_9zhuan_rise_data and get_9zhuan_fall_data fill per-bar counts. It caches one signed
 * count plus a price per date in kdj_dic. GetSeriesData then walks the visible window given by
 * candle_info and turns cached bars into number points in mid_series_data, which plot_series_data
 * hands to number_series. ClearReDraw also clears the NineControl of the visible candle chart in
 * the current main chart group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Common;

namespace Weldalio.Widgets
{
public class Candle9ZhuanPack : CandleBasePack
{
    /// <summary>
    /// Returns the request_fields instance itself, so every caller shares the same list.
    /// </summary>
    public override List<QuoteField> get_need_request_data_ids()
    {
        return this.request_fields;
    }

    /// <summary>
    /// The setter discards assigned values, so the name always stays fixed.
    /// </summary>
    public override string pack_name { get => "神奇九转"; set { } }
    public override string display_name { get => "神奇九转"; set { } }

    readonly List<QuoteField> request_fields = new List<QuoteField>()
    {
        QuoteFields.close
    };

    number_line_series number_series = new number_line_series();
    /// <summary>
    /// Per-date results of ReCalculateDicData, kept in date order; GetSeriesData and
    /// GetListDateTime read from it.
    /// </summary>
    SortedDictionary<DateTime, boll_item_data> kdj_dic = new SortedDictionary<DateTime, boll_item_data>();
    /// <summary>
    /// Replaced by a new object on each GetSeriesData call; plot_series_data then hands it to
    /// number_series.
    /// </summary>
    public number_series_data mid_series_data = new number_series_data();

    /// <summary>
    /// Left empty because this pack has no bounded parameters.
    /// </summary>
    List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
    {
    };

    /// <summary>
    /// One cached bar: index is the rise count when positive, the negated fall count when negative,
    /// and 0 when neither applies; high holds the price at which the number is placed.
    /// </summary>
    public class boll_item_data
    {
        public int index = 0;
        public double high = 0;
    }

    public Candle9ZhuanPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int main_chart_group_manager = -1) : base(chart_navi)
    {
        parent_chart_navi = chart_navi;
        number_series.name = "神奇九转";
        list_series.Add(number_series);
        parent_canvas.axis_x.family = chart_family.single_chart;
        parent_canvas.grid_lines.family = chart_family.single_chart;
        number_series.family = chart_family.single_chart;
        this.m_group_manager_id = main_chart_group_manager;
        this._is_main_serise_in_group = is_main_series_in_group;
        // Holds a single flag, matching the one entry from get_default_show.
        this.list_check = new List<int>()
        {
            1, 
        };
    }

    /// <summary>
    /// Dropping series_data stops the numbers from being drawn. Only the first visible chart
    /// holding a CandlePack is examined; the loop breaks there whether or not a NineControl was
    /// found.
    /// </summary>
    public override void ClearReDraw()
    {
        this.number_series.series_data = null;
		// 清图
		NineControl nc = null;
        if (this.family == chart_family.single_chart) {
            Sdk.ModuleModel.Widget wid = drawline_instance.get_instance().get_cur_main_chart_widget();
            if (wid != null) {
                foreach (ChartWidget tmp_chart in (wid as ChartGroupWidget).chart_grid.Children) {
                    if (tmp_chart.IsVisible && tmp_chart.series_pack is CandlePack) {
                        nc = tmp_chart.core_chart.FindNineControl() as NineControl;
                        if (nc == null){
                            break;
                        }
						nc.Clear();
						break;
                    }
                }
            }
        }
        base.ClearReDraw();    
    }

    public override void ClearDataCache()
    {
        this.kdj_dic.Clear();
    }

    /// <summary>
    /// Only dates present in dic contribute, so the arrays can be shorter than sorted_time.
    /// </summary>
    public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
    {
        List<double> close_data = new List<double>();
        List<double> high_data = new List<double>();
        List<double> low_data = new List<double>();
        for (int i = 0; i < sorted_time.Count; i++)
        {
            DateTime cur_date = sorted_time[i];
            if (dic.ContainsKey(cur_date))
            {
                double close = dic[cur_date][QuoteFields.close].ValueAsDouble();
                double high = dic[cur_date][QuoteFields.high].ValueAsDouble();
                double low = dic[cur_date][QuoteFields.low].ValueAsDouble();

                // A NaN high or low falls back to the close, so the marker price is a number
                // whenever the close is.
                high = double.IsNaN(high) ? close : high;
                low = double.IsNaN(low) ? close : low;

                close_data.Add(close);
                high_data.Add(high);
                low_data.Add(low);
            }
        }
        double[] close_datas = close_data.ToArray();

        int[] kdj_up = new int[close_data.Count];
        // Both count arrays are sized to the gathered bars and filled in place by the formulas.
        formulas.get_9zhuan_rise_data(close_datas, kdj_up, false);
        int[] kdj_down = new int[close_data.Count];
        formulas.get_9zhuan_fall_data(close_datas, kdj_down, false);

        // Clearing first keeps dates that have left sorted_time from lingering in the cache.
        kdj_dic.Clear();
        for (int i = 0; i < close_data.Count; i++)
        {
            DateTime cur_date = sorted_time[i];
            boll_item_data boll_item = new boll_item_data();
            int index = 0;
            // A positive rise count takes precedence. For example, kdj_up[i]=3 gives index 3 at
            // that bar's high, while kdj_up[i]=0 with kdj_down[i]=5 gives index -5 at its low.
            if (kdj_up[i] > 0)
            {
                index = kdj_up[i];
                boll_item.high = high_data[i];
            }
            else if (kdj_down[i] > 0)
            {
                index = -kdj_down[i];
                boll_item.high = low_data[i];
            }
            
            boll_item.index = index;
            kdj_dic[cur_date] = boll_item;
        }
    }

    public override List<DateTime> GetListDateTime()
    {
        return this.kdj_dic.Keys.ToList();
    }

    /// <summary>
    /// Walks visible_count bars from m_plot_start_index, skipping negative positions and stopping
    /// past the end. For example, start -2 with count 5 visits positions 0 to 2. It returns the
    /// last cached time and sets last_time_before to that bar's predecessor.
    /// </summary>
    public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
    {
        this.max = double.NaN;
        this.min = double.NaN;
        candle_info cs_info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);

        this.mid_series_data = new number_series_data()
        {
            stick_interval = cs_info.interval_width,
            stick_width = cs_info.point_width
        };
        // This value is returned when no bar in the window is cached.
        DateTime last_time = new DateTime(1, 1, 1);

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
                if (kdj_dic.ContainsKey(cur_time))
                {
                    //本周期最后一个k
                    last_time = cur_time;
                    // At position 0 there is no earlier bar, so the index is clamped to 0 and the
                    // bar counts as its own predecessor.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                    boll_item_data boll_item = kdj_dic[cur_time];
                    // Every cached bar in the window gets a point, including bars whose index is
                    // 0.
                    mid_series_data.points.Add(new number_point(boll_item.high, cur_time, boll_item.index));
                }
            }
        }
        return last_time;
    }

    public override void plot_series_data(Security CurPacksSecurity)
    {
        // list_series[0] is number_series itself, added in the constructor.
        this.number_series.series_pen = this.list_series[0].series_pen;
        this.number_series.series_data = this.mid_series_data;
    }

    public override void move_to_first_point(bool is_first)
    {
    }

    public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
    {

        List<summary_value> list_datas = new List<summary_value>();
        list_datas.Add(new summary_value("神奇九转", BrushKeys.Gray8, SeriesMark.StopColor, "", "", show_in_title:true));

        parent_chart_Widget.FillTitleBarContent(list_datas, this.GetType());

    }

    /// <summary>
    /// Returns only the header entry with an empty value, whatever dates are passed in.
    /// </summary>
    public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
    {
        return new List<KeyValuePair<string, summary_value>>()
        {
            new KeyValuePair<string, summary_value>("神奇九转", new summary_value("", BrushKeys.Gray8, SeriesMark.StopColor, "", "", show_in_title:true))
        };
    }

    public override List<int> get_default_param()
    {
        return new List<int>()
        {
            1,
        };
    }

    public override List<int> get_default_show()
    {
        return new List<int>()
        {
            1,
        };
    }

    public override List<string> get_default_color()
    {
        return new List<string>
        {
            "15",
        };
    }

    public override List<KeyValuePair<int, int>> get_list_min_max()
    {
        return list_min_max;
    }
    public override List<string> get_left_param_name()
    {
        return new List<string>
        {
            ""
        };
    }

    /// <summary>
    /// Any parameter list is accepted.
    /// </summary>
    public override bool is_param_correct(List<int> load_list_param)
    {
        return true;
    }

}
}
