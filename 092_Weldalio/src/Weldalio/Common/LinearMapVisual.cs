/*
 * Draws one price series as a line across a candle chart's plot area, in the style the linear type
 * selects: a plain polyline, a polyline with a dot at every point, or a stepped line that holds
 * each price across its candle slot. DoPlot walks the series points, and CalculatePointToList
 * turns each one into screen coordinates and appends them to two point lists kept as fields.
 * DoPlot then builds one StreamGeometry from whichever list suits the style. Both lists are
 * emptied before and after every plot, so they hold data only during one DoPlot call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Common;
using Weldalio.Interface;
using Weldalio.UI;

namespace Weldalio.Common
{
    public class LinearMapVisual: CandleVisual
    {
        private List<Point> list_point = new List<Point>();
        /// <summary>
        /// Holds two points per drawn price, at the left and right edges of its slot and at the
        /// same height, for the Area style.
        /// </summary>
        private List<Point> list_trapezoid_point = new List<Point>();
        private Pen linePen;
        private Color fillBrush;
        private StreamGeometry streamGeoLine = new StreamGeometry();
        private int radius = 2;

        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public override void DoPlot()
        {
            linePen = this.CandleParameter.line_pen;
            this.fillBrush = CandleParameter.area_fill_color;
            // RenderOpen replaces the earlier drawing. The clip hides any line or dot that falls
            // outside the plot area.
            DrawingContext dc = RenderOpen();
            dc.PushClip(new RectangleGeometry(CandleParameter.plot_area));

            this.list_point.Clear();
            this.list_trapezoid_point.Clear();
            // Opening and closing the context with nothing drawn leaves the visual blank for a
            // missing or empty series.
            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                dc.Close();
                return;
            }

            CandleLineDataSet current_series_data = CandleParameter.series_data;
            // Gives the number of slots that fit across the plot area. For example, width 600 with
            // stick width 4 and interval 2 gives 600 / 6 = 100, so slots 0 to 99 can be drawn.
            int maxPointNum = (int)(CandleParameter.plot_area.Width / (current_series_data.stickInterval + current_series_data.stickWidth));
            double highest = current_series_data.highest;
            double lowest = current_series_data.lowest;
            List<CandlePoint>.Enumerator enumerator = current_series_data.points.GetEnumerator();
            int i = 0;
            while (enumerator.MoveNext())
            {
                CandlePoint point_data = enumerator.Current;
                // A NaN close still uses up its slot, so later points keep their x position and
                // the line joins across the gap. A NaN can move i past maxPointNum, so this skip
                // comes before the >= check.
                if (double.IsNaN(point_data.close))
                {
                    ++i;
                    continue;
                }
                // The limit compares against the slot index, not the count of drawn points.
                if (i >= maxPointNum)
                    break;
                CalculatePointToList(dc, i, point_data, current_series_data, CandleParameter.plot_area, highest, lowest); 
                i = i + 1;
            }
            streamGeoLine.Clear();
            switch (CandleParameter.linear_type)
            {
                case LinearType.Straight:
                    // Each point after the first adds a stroked segment, so a single point gives a
                    // figure with no segments and draws nothing. The figure is begun unfilled and
                    // open, so only the pen stroke shows.
                    using(StreamGeometryContext sgc = streamGeoLine.Open())
                    {
                        for (int k = 0; k < list_point.Count; k++)
                        {
                            if (k == 0)
                            {
                                sgc.BeginFigure(list_point[0], false , false); 
                            }
                            else
                            {
                                sgc.LineTo(list_point[k], true, true);
                            }
                            
                        }
                        sgc.Close(); 
                    }
                    dc.DrawGeometry(Theme.Brushes[BrushKeys.F1],linePen,streamGeoLine);
                    break;
                case LinearType.Polyline:
                    // The dot radius follows the candle width: above 5 gives 3, below 3 gives 1,
                    // and anything else gives 2. For example, stickWidth 4 yields radius 2.
                    if (current_series_data.stickWidth > 5)
                    {
                        radius = 3;
                    }
                    else if(current_series_data.stickWidth < 3)
                    {
                    radius = 1;
                    }
                    else
                    {
                        radius = 2;
                    }

                    using(StreamGeometryContext sgc = streamGeoLine.Open())
                    {
                        for (int k = 0; k < list_point.Count; k++)
                        {
                            if (k == 0)
                            {
                                sgc.BeginFigure(list_point[0], false , false); 
                            }
                            else
                            {
                                sgc.LineTo(list_point[k], true, true);
                            }

                            // The dots are drawn inside the loop, before the line geometry, so the
                            // line is painted over them.
                            dc.DrawEllipse(linePen.Brush, linePen, list_point[k], radius, radius);
                        }
                        sgc.Close(); 
                    }
                    dc.DrawGeometry(Theme.Brushes[BrushKeys.F1], linePen, streamGeoLine);
                    break;
                case LinearType.Area:
                    // With no points there is no start for the figure, so the Area style draws
                    // nothing.
                    if (list_trapezoid_point.Count == 0)
                        break;
                    using(StreamGeometryContext sgc = streamGeoLine.Open())
                    {
                        sgc.BeginFigure(list_trapezoid_point[0], false, false);

                        // The points come in slot-edge pairs. Alternate segments therefore run
                        // flat across a slot at one price and then jump to the next price, which
                        // gives a stepped line.
                        for (int i1 = 1; i1 < list_trapezoid_point.Count; i1++)
                        {
                            sgc.LineTo(list_trapezoid_point[i1], true, false); 
                        }
                        sgc.Close(); 
                    }
                    dc.DrawGeometry(Theme.Brushes[BrushKeys.F1], linePen, streamGeoLine);
                break;
            default:
                break;
        }
            list_point.Clear();
            list_trapezoid_point.Clear();
            dc.Close();
        }

        /// <summary>
        /// Converts one point into screen coordinates, adding one entry to list_point and two to
        /// list_trapezoid_point. A point that maps to a negative slot is left out of both lists.
        /// </summary>
        private void CalculatePointToList(DrawingContext dc, int i, CandlePoint point_data,
            CandleLineDataSet current_series_data, Rect plot_area, double highest, double lowest)
        {
            Point position = plot_area.TopLeft;
            double height = plot_area.Height;

            // The main candle uses the running slot number. Other series look up their slot from
            // the point's time on the x axis, so their position follows that mapping rather than
            // their order in the list.
            int index_x = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time);
            if (index_x < 0)
                return;

            double stick_width = current_series_data.stickWidth;
            // This is the slot centre. For example, index 2, stick width 5, interval 3 and margin
            // 0 give 2 * 8 + 0 + 2 = 18 pixels from the plot's left edge.
            double center = index_x * (stick_width + current_series_data.stickInterval)
                + current_series_data.leftDefaultMargin + (stick_width - 1) / 2.0;

            double left = ChartHelpers.fix_delta_value((int)(center + position.X));
            double left1 = ChartHelpers.fix_delta_x_value((int)(center + position.X));
            // left2 lies one full slot to the right of left1, so each point's pair spans the width
            // of its slot.
            double left2 = ChartHelpers.fix_delta_x_value((int)(center + position.X + stick_width + current_series_data.stickInterval));

            double price;
            // SourcePrice picks the plotted value, and the combined cases average their parts. For
            // example, HLC with high 12, low 6 and close 9 gives 27 / 3 = 9.
            switch (SourcePrice)
            {
                case KLineSourcePrice.High:
                    price = point_data.high;
                    break;
                case KLineSourcePrice.Low:
                    price = point_data.low;
                    break;
                case KLineSourcePrice.Open:
                    price = point_data.open;
                    break;
                case KLineSourcePrice.HL:
                    price = (point_data.high + point_data.low) / 2;
                    break;
                case KLineSourcePrice.HLC:
                    price = (point_data.high + point_data.low + point_data.close) / 3;
                    break;
                case KLineSourcePrice.HLOC:
                case KLineSourcePrice.Average:
                    price = (point_data.high + point_data.low + point_data.open + point_data.close) / 4;
                    break;
                case KLineSourcePrice.Close:
                default:
                    price = point_data.close;
                    break;
            }

            // The axis ratio is flipped because screen y grows downward. With height 200, top 10
            // and ratio 0.25, the point sits at 200 * 0.75 + 10 = 160. The first point's open is
            // passed as the reference for the ratio.
            double top = ChartHelpers.fix_delta_value((int)(height * (1 - CandleParameter.axis_y.ConvertValueToRatio(price, current_series_data.points[0].open, IsUsePercentage)) + position.Y));

            list_point.Add(new Point(left, top));
            list_trapezoid_point.Add(new Point(left1, top));
            list_trapezoid_point.Add(new Point(left2, top));
        }
    }
}
