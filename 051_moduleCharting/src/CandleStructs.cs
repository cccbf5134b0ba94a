/*
 * Plain data holders for the chart packs: a pair of dates, a four-slot object bundle, and
 * per-group candle state such as the plot start index, counts, flags, zoom values, stick widths
 * and a permission status.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;

namespace Module.Charting
{ 
    public class TodayAndYesterday
    {
        public DateTime Today { set; get; }
        public DateTime Yesterday { set; get; }

    }

    class  ParamStruct
    {
        public object obj;
        public object obj1;
        public object obj2;
        public object obj3;    
        public ParamStruct()
        {

        }

    }

    /// <summary>
    /// Per-group state read through get_candle_info. The packs start the visible window at
    /// m_plot_start_index and take stick spacing and width from here.
    /// </summary>
    public class candle_info
    {

        public int m_plot_start_index = -1;
        public int m_total_count;
        public bool m_is_need_request;
        public bool m_is_data_to_left_end;
        public bool m_is_candle_reply;
        public bool is_need_zoom_kline;
        //当前可见的k线数目 用于缩放计算
        public int m_visble_kline_count;
        //实时显示选择区域延长线时 用到的缩放tag
        public DateTime m_zoom_in_out_sel_date = new DateTime(1, 1, 1);



        /// <summary>
        /// Stick spacing 2 and width 5 until changed; GetSeriesData copies them into series, axis
        /// and grid settings.
        /// </summary>
        public double interval_width = 2;
        public double point_width = 5;

        //权限控制
        public RightArgs right_opt = new RightArgs { Status = RightStatus.Forbidden };
    }
}
