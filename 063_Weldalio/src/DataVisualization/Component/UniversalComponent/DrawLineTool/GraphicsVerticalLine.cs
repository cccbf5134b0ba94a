/*
 * Draws a vertical line through one point and hit-tests that same segment. The two extension flags
 * choose the vertical extent. With only the downward flag, the line runs from the point to the
 * plot bottom. With only the upward flag, it runs from the plot top to the point. With both flags
 * or neither, it spans the full plot height. Draw and Contains use the same horizontal culling and
 * the same three-way choice, so a change to one must be copied to the other.
 */
using System.Windows;
using System.Windows.Media;
using IntPoint = System.Windows.Point;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 垂直线
    /// </summary>
    public class GraphicsVerticalLine : OnePointGraphicsBase
    {
        public override int ID
        {
            get;
        } = 55;

        public override string Name
        {
            get;
        } = "垂直线";

        /// <summary>
        /// Style values and both extension flags are copied once from the vertical line defaults.
        /// </summary>
        public GraphicsVerticalLine(IntPoint start)
            : base(start)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.DashLineType;
            IsExtendUpLine = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.IsExtendUpLine;
            IsExtendDownLine = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.IsExtendDownLine;
        }

        /// <summary>
        /// The point starts at the origin, which Contains treats as unplaced.
        /// </summary>
        public GraphicsVerticalLine() : this(new IntPoint())
        {

        }
        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // 图形不在画图区域内则不重绘
            if (_lineStart.X > plotArea.Right || _lineStart.X < plotArea.Left)
            {
                return;
            }
            Pen pen = GetPen();

            IntPoint topPoint = new IntPoint(_lineStart.X, plotArea.Top);
            IntPoint bottomPoint = new IntPoint(_lineStart.X, plotArea.Bottom);
            //判断3种垂直线绘制类型
            if (!IsExtendUpLine && IsExtendDownLine)//标准垂直线
            {
                DrawTwoPointLine(drawingContext, pen, _lineStart, bottomPoint);
            }
            else if (IsExtendUpLine && !IsExtendDownLine)
            {
                // Upward only: the line runs from the plot top down to the point.
                DrawTwoPointLine(drawingContext, pen, topPoint, _lineStart);
            }
            else
            {
                // Both flags on, or neither, gives a line over the full plot height.
                DrawTwoPointLine(drawingContext, pen, topPoint, bottomPoint);
            }
            //关键点
            if (SettingKeyPoints)
            {
                // Key point index 1 is drawn 15 px left of the point and 6 px below it.
                DrawKeyPointIndex(drawingContext, 1, new IntPoint(_lineStart.X - 15, _lineStart.Y + 6), GetBrush());
            }
            Shareable = true;
            base.Draw(drawingContext);
        }


        /// <summary>
        /// 图形是否含有一个点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A point at the origin means the line has not been placed and is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_lineStart.X > plotArea.Right || _lineStart.X < plotArea.Left)
            {
                return false;
            }
            //判断3种垂直线绘制类型
            if (!IsExtendUpLine && IsExtendDownLine)//标准垂直线
            {
                // IsContainsPoint receives the same segment that Draw chooses for these flags.
                return IsContainsPoint(point, _lineStart, new IntPoint(_lineStart.X, plotArea.Bottom));
            }
            else if (IsExtendUpLine && !IsExtendDownLine)
            {
                return IsContainsPoint(point, new IntPoint(_lineStart.X, plotArea.Top), _lineStart);
            }
            else
            {
                return IsContainsPoint(point, new IntPoint(_lineStart.X, plotArea.Top), new IntPoint(_lineStart.X, plotArea.Bottom));
            }
        }
    }
}
