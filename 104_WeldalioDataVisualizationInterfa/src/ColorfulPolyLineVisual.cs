/*
 * Draws each series in listParameter as a polyline whose colour changes along its length. A point
 * whose DateTime is a key in dateDrawPenDic ends the current run and starts a new one with that
 * pen. Each run is kept as a ColorfulPolyData and drawn as its own open path. Points before the
 * first such key belong to no run and are not drawn, so a series with no key hits draws nothing.
 */
using GalvoLin.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// One coloured run: its pen, its first point and the segment that holds its points.
    /// </summary>
    internal class ColorfulPolyData
    {
        internal Pen DrawPen { get; set; }
        internal Point StratPoint { get; set; }
        internal PolyLineSegment Segment { get; set; }
    }
    public class ColorfulPolyLineVisual : DrawingVisual, IPolyLineVisual
    {
        public string PolyLineTagName { get; set; }
        /// <summary>
        /// Candle mode asks the x axis for the slot index by time, then centres x in that slot;
        /// other modes take x straight from the axis's time mapping. y is the inverted axis ratio
        /// on the plot height, clamped to plot_area.
        /// </summary>
        public Point polyline_point_to_drawing_point(PolyLinePoint ppt, Point offset_point, double width, double height, PolylineParameter paramter)
        {
            double x = 0d;
            if (paramter.isCandle)
            {
                int index = paramter.axis_x.value_to_index(ppt.DateTime, false);
                x = index * (paramter.stickWidth + paramter.stickInterval) + paramter.leftDefaultMargin + offset_point.X + (paramter.stickWidth - 1d) / 2d;
            }
            else
            {
                x = paramter.axis_x.DateTimeToPointX(ppt.DateTime);
            }
            double y = height * (1 - paramter.axis_y.ConvertValueToRatio(ppt.Value)) + offset_point.Y;
            if (y < paramter.plot_area.Top)
            {
                y = paramter.plot_area.Top;
            }
            else if (y > paramter.plot_area.Bottom)
            {
                y = paramter.plot_area.Bottom;
            }
            return new Point(x, y);
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = base.RenderOpen();

            try
            {
                foreach (var item in listParameter)
                {
                    //绘图范围
                    var rect = item.plot_area;


                    Point offset_point = rect.TopLeft;
                    double width = rect.Width;
                    double height = rect.Height;


                    PolyLineDataSet data_set = item.series_data;
                    #region 绘制
                    List<ColorfulPolyData> colorfulDataList = new List<ColorfulPolyData>();
                    ColorfulPolyData currentPolyData = null;
                    foreach (var ppt in data_set.Points)
                    {
                        if (ppt == null) continue;
                        if (double.IsNaN(ppt.Value)) continue;
                        Point plotPoint = polyline_point_to_drawing_point(ppt, offset_point, width, height, item);
                        #region 超出边界，不绘制
                        // Only x is range-checked here; y is already clamped.
                        if (plotPoint.X > offset_point.X + width)
                        {
                            continue;
                        }
                        if (plotPoint.X < offset_point.X)
                        {
                            continue;
                        }
                        #endregion 超出边界，不绘制
                        var dateTime = ppt.DateTime;
                        Pen pen;
                        #region 涨跌颜色
                        // A key hit starts a new run even when its pen equals the previous one.
                        if (dateDrawPenDic.TryGetValue(dateTime, out pen))
                        {
                            //遇到和前面不同的画笔生成新的线段
                            if (currentPolyData != null)
                            {
                                // Adding the boundary point to the old run as well keeps the two
                                // colours joined with no gap: the old run ends at P and the new
                                // run starts at P.
                                currentPolyData.Segment.Points.Add(plotPoint);
                            }
                            currentPolyData = new ColorfulPolyData();
                            currentPolyData.Segment = new PolyLineSegment();
                            // The start point is also added to the segment below, so each run
                            // begins with a zero-length piece.
                            currentPolyData.StratPoint = plotPoint;
                            currentPolyData.DrawPen = pen;
                            colorfulDataList.Add(currentPolyData);
                        }
                        #endregion

                        if (currentPolyData != null)
                        {
                            currentPolyData.Segment.Points.Add(plotPoint);
                        }
                    }
                    // Skips a series with no coloured runs; later series are still
                    // drawn.
                    if (colorfulDataList.Count == 0) { continue; }
                    // Each run is its own PathFigure so that it can take its own pen.
                    foreach (var data in colorfulDataList)
                    {
                        PathFigure figure = new PathFigure() { IsClosed = false, IsFilled = false };
                        figure.StartPoint = data.StratPoint;
                        var segcollect = new PathSegmentCollection();
                        segcollect.Add(data.Segment);
                        figure.Segments = segcollect;
                        var figureCollect = new PathFigureCollection();
                        figureCollect.Add(figure);
                        var PathGeometry = new PathGeometry { Figures = figureCollect };
                        PathGeometry.Freeze();
                        dc.DrawGeometry(data.DrawPen.Brush, data.DrawPen, PathGeometry);
                    }
                    #endregion
                }
            }
            catch (Exception)
            {
                // On any exception the drawing closes with the series drawn so far.
                dc.Close();
                return;
            }
            dc.Close();
        }
        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();
        /// <summary>
        /// Keys must match a point's DateTime exactly, ticks included, to switch colour.
        /// </summary>
        public Dictionary<DateTime, Pen> dateDrawPenDic { get; set; } = new Dictionary<DateTime, Pen>();
    }
}
