/*
 * Draws one set of vertical columns per series onto this visual, each spanning from a point's
 * beginValue to its endValue at the x slot of its date. DoPlot maps each point's date to an axis
 * index, converts both values to screen y, and picks a shape by the series' line width. It draws a
 * rectangle for flat width-1 columns, a snapped rectangle for widths above one, and a snapped
 * one-pixel line otherwise. One StreamGeometry per series index is kept in _geometryList and
 * reused across calls.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.Common
{
    public class CandleColumnVisual : DrawingVisual, IColumnVisual, IPaintDrawingVisual
    {
        /// <summary>
        /// Indexed like columnParameter.seriesDatas; it grows when more series appear and is never
        /// trimmed.
        /// </summary>
        private List<StreamGeometry> _geometryList = new List<StreamGeometry>();

        public void DoPlot()
        {
            // Returning before RenderOpen leaves the previous drawing in place when there is no
            // data.
            if (columnParameter.seriesDatas == null)
                return;
            DrawingContext cxt = RenderOpen();

            System.Windows.Rect boundRect = columnParameter.plot_area;

            System.Windows.Point leftTopOffset = boundRect.TopLeft;

            double width = boundRect.Width, height = boundRect.Height;
            
            int i = 0;
            foreach (var seriesData in columnParameter.seriesDatas)
            {
                if (_geometryList.Count == i)
                    _geometryList.Add(new StreamGeometry());

                _geometryList[i].Clear();
                // A negative series width means the parameter-wide width is used instead.
                double lineWidth = seriesData.LineWidth < 0 ? columnParameter.LineWidth : seriesData.LineWidth;
                using (var geoContext = _geometryList[i].Open())
                {
                    foreach (var columnPoint in seriesData.points)
                    {
                        int index = columnParameter.axis_x.value_to_index(columnPoint.date_time);
                        // Points with a NaN value, or with a date not on the x axis (index -1),
                        // are skipped.
                        if (double.IsNaN(columnPoint.endValue) || double.IsNaN(columnPoint.beginValue) || index == -1)
                            continue;

                        var drawingPoint_end = height * (1 - columnParameter.axis_y.ConvertValueToRatio(columnPoint.endValue)) + leftTopOffset.Y;
                        var drawingPoint_begin = height * (1 - columnParameter.axis_y.ConvertValueToRatio(columnPoint.beginValue)) + leftTopOffset.Y;
                        // When the width is 1 and both ends truncate to the same pixel row, a line
                        // would be less than a pixel long. A rectangle between the two points is
                        // drawn instead, outlined by the pen.
                        if (lineWidth == 1 && ((int)drawingPoint_end == (int)drawingPoint_begin))
                        {
                            double XValue = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + leftTopOffset.X + columnParameter.stickWidth / 2;
                            var top = new System.Windows.Point(XValue, drawingPoint_end);
                            var bottom = new System.Windows.Point(XValue, drawingPoint_begin);
                            cxt.DrawRectangle(seriesData.pen.Brush, seriesData.pen, new System.Windows.Rect(top, bottom));
                        }
                        else if (lineWidth > 1)
                        {
                            // Example: index 3, stickWidth 6, stickInterval 2, leftDefaultMargin 4
                            // and offset 0 give a slot start of 28 and a center of 31. A lineWidth
                            // of 4 then spans 29 to 33 before the ChartHelpers adjustments.
                            double XValue = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + leftTopOffset.X;
                            double centerX = XValue + columnParameter.stickWidth / 2;
                            XValue = centerX - lineWidth / 2;
                            double rightX = centerX + lineWidth / 2;
                            XValue = ChartHelpers.fix_delta_value(XValue);
                            rightX = ChartHelpers.fix_delta_x_value(rightX);
                            drawingPoint_end = ChartHelpers.fix_delta_value(drawingPoint_end);
                            drawingPoint_begin = ChartHelpers.fix_delta_value(drawingPoint_begin);

                            System.Windows.Point top = new System.Windows.Point(XValue, drawingPoint_end);
                            System.Windows.Point bottom = new System.Windows.Point(rightX, drawingPoint_begin);
                            // Unfilled columns use the theme's F1 brush for the inside and the
                            // series pen for the outline.
                            if (seriesData.isFill)
                            {
                                cxt.DrawRectangle(seriesData.pen.Brush, seriesData.pen, new System.Windows.Rect(top, bottom));
                            }
                            else
                            {
                                cxt.DrawRectangle(Theme.Brushes[BrushKeys.F1], seriesData.pen, new System.Windows.Rect(top, bottom));
                            }
                        }
                        else
                        {
                            // Covers width 1 with the ends in different rows, and any width below
                            // 1.
                            double XValue = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + leftTopOffset.X + columnParameter.stickWidth / 2;
                            var top = new System.Windows.Point(XValue, drawingPoint_end);
                            var bottom = new System.Windows.Point(XValue, drawingPoint_begin);

                            var polyPoints = ChartHelpers.FixStraightLinePoints(top, bottom, 1);

                            cxt.DrawLine(seriesData.pen, polyPoints[0], polyPoints[1]);
                        }
                    }
                    geoContext.Close();
                }
                if (!seriesData.isFill || lineWidth <=1)
                    cxt.DrawGeometry(null, seriesData.pen, _geometryList[i]);
                else
                    cxt.DrawGeometry(seriesData.pen.Brush, seriesData.pen, _geometryList[i]);
                // i advances per series, so the next series takes the next cached geometry.
                i++;
            }
            cxt.Close();
        }
        
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Divides the axis index by count minus one, so index 5 of 11 gives 0.5; returns NaN when
        /// the date is not on the axis.
        /// </summary>
        private double GetTimeRatio(ColumnPonit ppt, CandleColumnLineParameter paramter)
        {
            int index = paramter.axis_x.value_to_index(ppt.date_time);
            if (index == -1)
                return double.NaN;
            return ((double)index / (paramter.axis_x.count - 1));
        }
        /// <summary>
        /// Fill or replace this before calling DoPlot.
        /// </summary>
        public CandleColumnLineParameter columnParameter { get; set; } = new CandleColumnLineParameter();
    }
}
