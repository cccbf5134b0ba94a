/*
 * Draws a line through the first two points, stretched across the plot area. Once a third point is
 * placed, it also draws a second line with the same slope through that point. The third point
 * stays at (-1, -1) until placed, which is where the parameterless constructor puts it. Contains
 * tests the main line first and then the parallel, reusing one shared line geometry for both
 * tests.
 */
using System;
using System.Windows;

using System.Windows.Media;


using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Weldalio.DataVisualization.Component.DrawLineTool {
    public class GraphicsParallelLine : ThreePointGraphicsBase {
        public override int ID { get; } = 36;
        public override string Name { get; } = "平行线";
        public GraphicsParallelLine()
                    : this(new Point(), new Point(), new Point(-1, -1)) {
        }
        public GraphicsParallelLine(Point point1, Point point2, Point point3)
                    : base(point1, point2, point3) {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.DashLineType;
        }

        public override void Draw(DrawingContext drawingContext) {
            Pen linePen1 = GetPen();
            Point point1 = _firstPoint;
            Point point2 = _secondPoint;

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // point1 and point2 start as the two key points and are replaced by ref with the
            // segment to draw across the plot area.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref point1, ref point2);
            DrawTwoPointLine(drawingContext, linePen1, point1, point2);
            if (_thirdPoint.X != -1 && _thirdPoint.Y != -1) {
                Point point3 = _firstPoint;
                Point point4 = _secondPoint;
                // The helper takes the slope's size and reads its direction from the first two
                // points; equal X values give an infinite or NaN slope.
                double k = Math.Abs((point3.Y - point4.Y) / (point3.X - point4.X));
                DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, _thirdPoint, ref point3, ref point4);
                DrawTwoPointLine(drawingContext, linePen1, point3, point4);
            }
            DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point) {
            // A shape still at the origin, before any point is placed, never hits.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0) {
                return false;
            }
            Point point2 = _firstPoint;
            Point point3 = _secondPoint;
            Point point4 = point2;
            Point point5 = point3;
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, _firstPoint, _secondPoint, ref point4, ref point5);
            // The shared geometry is overwritten for the parallel below, so the main line has to
            // be tested first.
            _lineGeometry.StartPoint = point4;
            _lineGeometry.EndPoint = point5;
            if (_lineGeometry.StrokeContains(_hitTestPen, point)) {
                return true;
            }
            // The parallel is only tested once the third point has been placed.
            if (_thirdPoint.X == -1 || _thirdPoint.Y == -1) {
                return false;
            }
            Point point6 = _firstPoint;
            Point point7 = _secondPoint;
            // Same slope size as in Draw, written as the ratio of absolute differences; the
            // direction again comes from the first two points passed by ref.
            double k = Math.Abs(point6.Y - point7.Y) / Math.Abs(point6.X - point7.X);
            DrawlineUtil.GetSeglineByOnePointAndK(plotArea, k, _thirdPoint, ref point6, ref point7);
            _lineGeometry.StartPoint = point6;
            _lineGeometry.EndPoint = point7;
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

    }
}
