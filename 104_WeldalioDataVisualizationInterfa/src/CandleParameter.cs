/*
 * Holds the drawing settings and data for one candle series: rise and fall pens and brushes for
 * bodies, borders and lines, baseline pens and fill colours, the plot rectangle, both axes, the
 * series data, and a per-time cache of indicator field values. Its fields are public and are read
 * directly by the code that draws the series. Clear empties the series data and drops the pens and
 * brushes, but keeps the axes, plot area, colours, flags and cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public class CandleParameter
    {
        public Pen rise_pen;
        public Pen fall_pen;
        public Brush body_rise_brush;
        public Brush body_fall_brush;
        public Pen border_rise_pen;
        public Pen border_fall_pen;
        public Pen line_rise_pen;
        public Pen line_fall_pen;
        public bool auto_line_width;
        public Color area_fill_color;
        /// <summary>
        /// 美国线绘图
        /// </summary>
        public Pen line_pen;
        /// <summary>
        /// 多方基准
        /// </summary>
        public Pen baseline_topline_pen;
        /// <summary>
        /// 空方基准
        /// </summary>
        public Pen baseline_bottomline_pen;
        public Color baseline_topfill_color;
        public Color baseline_bottomfill_color;
        public double baseline_postion;
        public Pen baseline_pen;
        public LinearType linear_type;
        public Rect plot_area;
        public CandleLineDataSet series_data;
        public NumericAxis axis_y;
        public DateTimeDiscreteAxis axis_x;
        public bool isMainCandle;
        /// <summary>
        /// 是否在绘图区域显示可视区域的最高值与最低值
        /// </summary>
        public bool IsShowMinMax = true;
        /// <summary>
        /// Starts as NaN, meaning no value has been assigned yet.
        /// </summary>
        public double VisibleFirstOpen = double.NaN;
        public string MinMaxDecimal = "F2";
        /// <summary>
        /// Indicator fields per candle time, as the chart component caches them; the tower K-line draws from it.
        /// </summary>
        public SortedDictionary<DateTime, Dictionary<Field, FieldValue>> FieldValueCacheDic = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();

        /// <summary>
        /// Resets the parameter for reuse. The null-conditional skips series_data when no data set
        /// was assigned. The colours, axes, plot_area, linear_type, the flags and
        /// FieldValueCacheDic all keep their current values.
        /// </summary>
        public void Clear()
        {
            series_data?.Clear();
            rise_pen = null;
            fall_pen = null;
            border_rise_pen = null;
            border_fall_pen = null;
            body_rise_brush = null;
            body_fall_brush = null;
            line_rise_pen = null;
            line_fall_pen = null;
            baseline_topline_pen = null;
            baseline_bottomline_pen = null;
            baseline_pen = null;
            line_pen = null;
        }
    }
}
