/*
 * Draws one polyline for each PolylineParameter in listParameter onto a single drawing, replacing
 * earlier content. For each series, DoPlot maps every data point to screen coordinates through
 * GetPolylinePointToDrawingPoint. It drops null, NaN and horizontally out-of-range points,
 * collects the rest into one open PathFigure, and can mark points with small dots. An exception
 * stops the plot and closes the drawing with whatever series were already drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    public class AuctionPolyLineVisual : DrawingVisual, IPolyLineVisual
    {
        public string PolyLineTagName { get; set; }
        /// <summary>
        /// 拍卖线绘制开关(默认关闭)
        /// </summary>
        public bool IsDrawtEllpsesPoint { get; set; }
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

                    var pen = item.series_pen;

                    Point offset_point = rect.TopLeft;
                    double width = rect.Width;
                    double height = rect.Height;

                    PolyLineDataSet data_set = item.series_data;
                    // Groups the timestamps by minute: AddSeconds(-Second) turns 10:05:37 into
                    // 10:05:00, so 10:05:12 and 10:05:37 land under the same key.
                    var timeDic = data_set.Points
                        .GroupBy(k => { return k.DateTime.AddSeconds(-k.DateTime.Second); })
                        .ToDictionary
                        (
                            k => k.Key,
                            k => k.Select(f => { return f.DateTime; })
                                .ToList()
                        );
                    // Spacing ratio between x-axis slots; 11 slots give 1/10 = 0.1.
                    double allCountRatio = 1d / (item.axis_x.get_count() - 1.0d);
                    #region 绘制
                    PointCollection pointCollections = new PointCollection();
                    PolyLineSegment lineSegment = new PolyLineSegment { IsSmoothJoin = true };
                    PathFigure figure = new PathFigure() { IsClosed = false, IsFilled = false };
                    // index advances for every entry, skipped ones included, so in candle mode a
                    // point keeps the slot of its position in the list.
                    int index = -1;
                    foreach (var ppt in data_set.Points)
                    {
                        index += 1;
                        if (ppt == null) continue;
                        if (double.IsNaN(ppt.Value)) continue;
                        Point plotPoint = GetPolylinePointToDrawingPoint(index, ppt, offset_point, width, height, item, timeDic, allCountRatio);
                        //不知道为什么，用DrawLine画图，点的坐标临界值时会画一些奇怪的线才用了从0开始这种绘制方法
                        dc.PushGuidelineSet(new GuidelineSet(new double[] { plotPoint.X, plotPoint.X }, null));
                        dc.Pop();
                        #region 超出边界，不绘制
                        // Only x is checked here; y has already been clamped to the plot area by
                        // the mapping method.
                        if (plotPoint.X > offset_point.X + width)
                        {
                            continue;
                        }
                        if (plotPoint.X < offset_point.X)
                        {
                            continue;
                        }
                        #endregion 超出边界，不绘制
                        // The first visible point becomes the figure's StartPoint; it is also
                        // added to the segment below, giving a zero-length first piece.
                        if (pointCollections.Count == 0)
                        {
                            pointCollections.Add(plotPoint);
                        }
                        //直接添加到绘制线段
                        lineSegment.Points.Add(plotPoint);
                        //绘制点
                        if (index != 0)
                        {
                            // Dots skip index 0, the first entry of the list, not the first
                            // visible point.
                            if (IsDrawtEllpsesPoint)
                            {
                                dc.DrawEllipse(pen.Brush, pen, plotPoint, 1.65, 1.65);
                            }
                        }
                    }
                    // Skips a series with no visible points, so later series in the list are
                    // still drawn.
                    if (pointCollections.Count == 0)
                    {
                        continue;
                    }
                    figure.StartPoint = pointCollections[0];
                    var segcollect = new PathSegmentCollection();
                    segcollect.Add(lineSegment);
                    figure.Segments = segcollect;
                    var figureCollect = new PathFigureCollection();
                    figureCollect.Add(figure);
                    var PathGeometry = new PathGeometry { Figures = figureCollect };
                    // Freezing makes the geometry read-only before it is handed to the drawing
                    // context.
                    PathGeometry.Freeze();
                    dc.DrawGeometry(pen.Brush, pen, PathGeometry);
                    #endregion
                }

            }
            catch (Exception)
            {
                // Closing here keeps the series drawn before the failure; nothing after it is
                // drawn.
                dc.Close();
                return;
            }
            dc.Close();

        }

        /// <summary>
        /// Candle mode puts x at the centre of the stick slot: index 3, stickWidth 5, stickInterval
        /// 2, leftDefaultMargin 4 and offset x 10 give 3*7+4+10+2 = 37. Otherwise x comes from the
        /// axis's time mapping. y inverts the axis ratio, so 0.25 on a 200-high area with top 20
        /// gives 200*0.75+20 = 170, which is then clamped to plot_area.
        /// </summary>
        private Point GetPolylinePointToDrawingPoint(int index, PolyLinePoint ppt, Point offset_point, double width, double height, PolylineParameter paramter, Dictionary<DateTime, List<DateTime>> dateTimeDic, double allCountRatio)
        {
            double x;
            if (paramter.isCandle)
            {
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
        public List<PolylineParameter> listParameter { get; set; } = new List<PolylineParameter>();
    }
}
