/*
 * Draws straight line segments for every LineParameter, after adjusting each segment's endpoints
 * through ChartHelpers.FixStraightLinePoints for the pen thickness. With IsUseDrawLine set, each
 * segment is drawn separately. Otherwise each parameter's segments are gathered into one reusable
 * StreamGeometry and stroked once.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    public class StraightLineVisual : DrawingVisual, IStraightLineVisual
    {
        public bool IsUseDrawLine { get; set; } = true;
        public List<LineParameter> ListLineParameter { get; set; } = new List<LineParameter>();

        /// <summary>
        /// Holds one geometry per parameter position. It grows as more parameters appear but never
        /// shrinks, and entries are reused across DoPlot calls.
        /// </summary>
        private readonly List<StreamGeometry> _geometryList = new List<StreamGeometry>();

        /// <summary>
        /// 将当前对象作为 System.Windows.Media.DrawingVisual 对象返回，以便其他对象
        /// 通过当前对象访问绘图成果，无需转换为本项目引用的 DrawingVisual 对象。
        /// </summary>
        /// <returns>
        /// 返回一个 System.Windows.Media.DrawingVisual 对象。
        /// </returns>
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// 绘制图形。
        /// </summary>
        public void DoPlot()
        {
            DrawingContext dc = RenderOpen();

            if (IsUseDrawLine)
            {
                foreach (var parameter in ListLineParameter)
                {
                    foreach (var pt in parameter.Lines)
                    {
                        Point[] result = ChartHelpers.FixStraightLinePoints(pt.Start, pt.End, parameter.LinePen.Thickness);
                        dc.DrawLine(parameter.LinePen, result[0], result[1]);
                    }
                }
            }
            else
            {
                int index = 0;
                foreach (var parameter in ListLineParameter)
                {
                    // Adds a geometry only when the index reaches the current count, so position i
                    // always has a geometry by the time it is used.
                    if (_geometryList.Count == index)
                    {
                        _geometryList.Add(new StreamGeometry());
                    }

                    // The geometry is emptied and refilled, so segments from the previous call do
                    // not remain.
                    _geometryList[index].Clear();
                    using (StreamGeometryContext context = _geometryList[index].Open())
                    {
                        foreach (var pt in parameter.Lines)
                        {
                            Point[] result = ChartHelpers.FixStraightLinePoints(pt.Start, pt.End, parameter.LinePen.Thickness);
                            // Each segment starts its own open, unfilled figure, so segments are
                            // never joined to each other.
                            context.BeginFigure(result[0], false, false);
                            context.LineTo(result[1], true, false);
                        }

                        context.Close();
                    }
                    // Null brush: the geometry is stroked only.
                    dc.DrawGeometry(null, parameter.LinePen, _geometryList[index]);
                    index++;
                }
            }
            dc.Close();
        }
    }
}
