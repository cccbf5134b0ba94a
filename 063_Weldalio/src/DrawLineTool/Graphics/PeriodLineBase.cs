/*
 * Base for period lines: a vertical line at the first point's X spanning the full height of the
 * plot area. PrepareDrawSuccessed draws that line, plus an optional label, and reports whether
 * drawing should go on. IsPeriodLineContainsPoint hit-tests the same segment. Both apply an early
 * exit that depends on which side of the first point the second point lies.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.DrawLineTool.Util;

namespace Weldalio.DrawLineTool.Graphics
{
    public abstract class PeriodLineBase : GraphicsCommon
    {
        public bool PrepareDrawSuccessed(DrawingContext drawingContext)//返回是否初始成功
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // If the first point is left of the second, this fails only when the first point is at
            // or past the right edge; otherwise it fails only at or before the left edge. So it
            // returns true with nothing drawn when, for example, the plot spans 0..500 and the
            // first X is -20 with the second at 100.
            if(_firstPoint.X < _secondPoint.X)
            {
                if(_firstPoint.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else
            {
                if(_firstPoint.X <= plotArea.Left)
                {
                    return false;
                }
            }
            var point1 = new Point(_firstPoint.X, plotArea.Top);
            var point2 = new Point(_firstPoint.X, plotArea.Bottom);
            // The vertical line is drawn only when X is strictly inside the plot area.
            if (_firstPoint.X > plotArea.Left && _firstPoint.X < plotArea.Right)
            {
                Shareable = true;
                DrawTwoPointLine(drawingContext, this._normalPen, point1, point2);
                // IsShowTextMark is nullable; both null and false skip the label, which is drawn 2
                // px right of the line at the plot area's top.
                if (IsShowTextMark != null)
                {
                    if ((bool)IsShowTextMark)
                    {
                        FormattedText formattedText = DrawlineUtil.GetFormattedText("0", _lineBrush, Theme.Fonts[FontKeys.Smallest]);
                        Point origin = new Point(point1.X + 2, plotArea.Top);
                        drawingContext.DrawText(formattedText, origin);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 鼠标点是否在线范围之内
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool IsPeriodLineContainsPoint(Point point)
        {
            if (_firstPoint.X == 0.0 && _firstPoint.Y == 0.0)
                return false;
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_firstPoint.X < _secondPoint.X)
            {
                if (_firstPoint.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else
            {
                if (_firstPoint.X <= plotArea.Left)
                {
                    return false;
                }
            }
            var point1 = new Point(_firstPoint.X, plotArea.Top);
            var point2 = new Point(_firstPoint.X, plotArea.Bottom);
            // This test is stricter than PrepareDrawSuccessed: an off-plot first point is never a
            // hit, even where drawing returned true.
            if (_firstPoint.X <= plotArea.Left || _firstPoint.X >= plotArea.Right)
                return false;
            // The actual distance test is delegated to IsContainsPoint, using the same
            // top-to-bottom segment that is drawn.
            return IsContainsPoint(point, point1, point2)
                ? true
                : false;
        }
        public PeriodLineBase(Point start, Point end) : base(start, end)
        {
            
        }
    }
}
