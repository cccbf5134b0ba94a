/*
 * Holds what the arrow visual needs to draw markers over a column chart. Each ArrowParameter
 * places one arrow image at a time and price, with an optional triangle at TrianglePrice and an
 * optional title. The set carries the plot area, axes and column spacing that turn those times and
 * prices into pixel positions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public class ArrowParameter
    {
        public Size ArrowSize { get; set; }
        public DateTime Time;
        public double Price;
        public double Quantity { get; set; } = double.NaN;
        public string Title { get; set; }
        public double TrianglePrice { get; set; }
        public string ArrowResource { get; set; }
        public string TriangleResource { get; set; }
        public ArrowDirection ArrowDirection;
        public Size TriangleSize { get; set; }
        public double OffsetY { get; set; }
    }

    public class ArrowDataSet : SeriesDataSet
    {
        public List<ArrowParameter> datas = new List<ArrowParameter>();
        public Rect plot_area;
        public ColumnDataSet series_data;
        public NumericAxis axis_y;
        public DateTimeDiscreteAxis axis_x;
        /// <summary>
        /// Each column slot is stickWidth + stickInterval pixels wide, 7 by default.
        /// </summary>
        public double stickWidth = 5.0;
        public double stickInterval = 2.0;
        public double LineWidth = 5.0;
        public double leftDefaultMargin = ChartHelpers.KlineDefaultMargin;

        public override void Clear()
        {
            datas.Clear();
        }
    }
}
