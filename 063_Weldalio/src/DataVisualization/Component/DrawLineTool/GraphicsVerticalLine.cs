/*
 * Draws a vertical line at one point's X, spanning the full plot height. The point's Y only
 * positions the key-point index. Draw and Contains both ignore lines whose X lies outside the
 * plot's left and right edges. They use the same full-height segment, and Contains tests it with
 * the shared _lineGeometry and _hitTestPen.
 */
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 垂直线实体
    /// </summary>
    public class GraphicsVerticalLine : OnePointGraphicsBase
    {
        #region 属性字段
        public override int ID { get; } = 55;
        public override String Name { get; } = "垂直线";
        #endregion

        public GraphicsVerticalLine(Point start) : base(start)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.DashLineType;
        }

        public GraphicsVerticalLine() : this(new Point()) { }

        public override void Draw(DrawingContext drawingContext)
        {
            Rect PlotAreaRect = ChartFunction.PlotAreaData().GetPlotArea();
            // Only X is checked, because the line always spans the plot from top to bottom.
            if (_lineStart.X > PlotAreaRect.Right || _lineStart.X < PlotAreaRect.Left)
                return;

            Pen pen = GetPen();

            Point firstPoint = new Point(_lineStart.X, PlotAreaRect.Top);
            Point lastPoint = new Point(_lineStart.X, PlotAreaRect.Bottom);
            DrawTwoPointLine(drawingContext, pen, firstPoint, lastPoint);

            if (SettingKeyPoints)
            {
                // The index sits 15 px left of the anchor and 6 px below it.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), GetBrush());
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // An anchor at the origin means the line has not been placed.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;

            Rect PlotAreaRect = ChartFunction.PlotAreaData().GetPlotArea();
            if (_lineStart.X > PlotAreaRect.Right || _lineStart.X < PlotAreaRect.Left)
                return false;

            Point firstPoint = new Point(_lineStart.X, PlotAreaRect.Top);
            Point lastPoint = new Point(_lineStart.X, PlotAreaRect.Bottom);

            // The shared geometry is set to the same segment Draw paints, so hits match what is
            // drawn.
            _lineGeometry.StartPoint = firstPoint;
            _lineGeometry.EndPoint = lastPoint;

            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }
    }
}
