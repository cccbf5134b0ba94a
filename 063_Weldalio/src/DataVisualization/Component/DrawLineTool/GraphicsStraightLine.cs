/*
 * Draws a straight line through the two points, clipped to the plot area, with optional numbered
 * markers at both points when SettingKeyPoints is set. Contains clips the same way, so only the
 * visible segment can be hit. Handle drags go through EnableShiftMoveHandleTo.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsStraightLine : TwoPointGraphicsBase
    {
        public GraphicsStraightLine() : this(new Point(), new Point()) { }
        public override int ID { get; } = 49;

        public override string Name { get; } = "直线";

        /// <summary>
        /// Unlike the fan tool, this also copies the default dash type.
        /// </summary>
        public GraphicsStraightLine(Point start, Point end)
            : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.DashLineType;
        }

        public override void Draw(DrawingContext  drawingContext)
        {
            var pen = GetPen();
            var updatedLineStart = _lineStart;
            var updatedLineEnd = _lineEnd;
            // The clipped segment is drawn, not the raw two points.
            DrawlineUtil.GetSeglineByTwoPoints(ChartFunction.PlotAreaData().GetPlotArea(), _lineStart, _lineEnd, ref updatedLineStart, ref updatedLineEnd);
            DrawTwoPointLine(drawingContext, pen, updatedLineStart, updatedLineEnd);

            if (SettingKeyPoints)
            {
                var brush = GetBrush();
                // Markers are drawn 5px left of and 6px below each original point, even when that
                // point lies outside the clipped segment.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// A start at the origin means the line was never dragged out. Otherwise the clipped
        /// segment is stroked with _hitTestPen and tested against the point.
        /// </summary>
        public override bool Contains(Point point)
        {
            //非法的画线（没有拖动成线）
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;

            var start = _lineStart;
            var end = _lineEnd;

            var updatedLineStart = start;
            var updatedLineEnd = end;
            DrawlineUtil.GetSeglineByTwoPoints(ChartFunction.PlotAreaData().GetPlotArea(), start, end, ref updatedLineStart, ref updatedLineEnd);
            _lineGeometry.StartPoint = updatedLineStart;
            _lineGeometry.EndPoint = updatedLineEnd;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
