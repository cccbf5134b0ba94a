/*
 * Abstract base for axes over a continuous scale. Subclasses supply the mapping between scale
 * values and ratios, the label text and the drawing into a DrawingContext for a given rect and
 * ratio list. This class keeps the base value, the axis position and the list of ranges the scale
 * is split into.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;
using System.Xml.Serialization;

namespace Module.Charting
{
    public abstract class continous_axis<scale_type> : i_axis<scale_type>
    {
        public abstract Double value_to_ratio(scale_type value, double base_value_for_percent_y = -1);
        public abstract String value_to_text(scale_type value, Boolean is_only_show_price=false);
        public abstract scale_type ratio_to_value(Double ratio);
        public abstract void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, List<Double> ratios);
        public abstract String on_label_convert(scale_type scale);

        public double base_value { get; set; }

        public axis_position position { get; set; }
        //枚举器：循环的主题
        //FX : {8点,9点,10点,...,16点}
        //StoCK : {9点，10点，11点，13点，14点，15点}
        /*
         *  期货：
         *  期货日线：从期货开始到时间结束，只有一段。
         *  期货周线：比如1月5号到1月16号，然后1月16号到1月22号
         * 股票：
         * 股票日线：一般上午9点开始，中午11:30结束，然后下午13点开始，到15点结束。
         */
        /// <summary>
        /// 周期：比如0时-到2时，2时-4时，%分钟-60分钟min。
        /// 就是按周期分的小段。
        /// 更加有意义的是里面的片段。比如：
        /// 期货的ranges是：第一个 8点-11:30,第二个13:30-15:30
        /// 股票的ranges是：第一个 9:00-11:30, 第二个 13：00-15:00.
        /// </summary>
        public IList<axis_range<scale_type>> ranges = new List<axis_range<scale_type>>();

        public void set_single_range(scale_type begin, scale_type end)
        {
            // Clearing first drops any earlier segments, so afterwards the axis holds exactly one
            // begin-to-end range.
            this.ranges.Clear();
            this.ranges.Add(new axis_range<scale_type>(begin, end));
        }
        
    }
}
