/*
 * Draws a two-point line that starts at the first anchor and runs through the second to the
 * plot-area edge, or, when IsExtendLine is set, across the whole plot area in both directions.
 * Draw and Contains each clip the line through the anchors to the plot area with
 * DrawlineUtil.GetSeglineByTwoPoints. Both then pick the visible segment by the same rule, so the
 * hit-test geometry matches what was painted. Default style comes from the shared HalfLine
 * property defaults, and handle dragging is handed to a base-class helper.
 */
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsHalfLine: TwoPointGraphicsBase
    {
        public override int ID => 48;
        public override string Name => "射线";
        /// <summary>
        /// Both anchors start at (0,0), which Contains treats as a figure that has not been placed
        /// yet.
        /// </summary>
        public GraphicsHalfLine() : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// Style starts from the values in NewDrawlineDefaultProperty.HalfLine, read once here.
        /// </summary>
        public GraphicsHalfLine(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.DashLineType;
            IsExtendLine = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsExtendLine; 
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // When not extended and the base check reports the anchors out of the area, nothing is
            // painted; an extended line skips this check.
            if (!IsExtendLine && HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return;
            }

            Pen pen = GetPen();
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            Point firstScalePoint = _lineStart;
            Point secondScalePoint = _lineEnd;
            Point firstPageLocation = firstScalePoint;
            Point locationEnd = secondScalePoint;
            // The two ref points start as the anchors and come back as the ends of the line
            // through both anchors, clipped to the plot area. The code uses the first end when the
            // line heads left and the second when it heads right.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, firstScalePoint, secondScalePoint, ref firstPageLocation, ref locationEnd);

            if (IsExtendLine)
            {
                DrawTwoPointLine(drawingContext, pen, firstPageLocation, locationEnd);
            }
            else
            {
                // Direction is decided by X alone. With start (100,50) and end (60,80) the end
                // lies to the left, so the ray runs from the start to the first clipped end; equal
                // X values (a vertical line) take the second end.
                if (_lineEnd.X < _lineStart.X)
                {
                    DrawTwoPointLine(drawingContext, pen, _lineStart, firstPageLocation);
                }
                else
                {
                    DrawTwoPointLine(drawingContext, pen, _lineStart, locationEnd);
                }
            }

            //刻度点
            if (SettingKeyPoints)
            {
                Brush brush = GetBrush();
                // Index labels sit 5 px left of and 6 px below each anchor, numbered 1 for the
                // start and 2 for the end.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // An anchor at exactly (0,0) marks a figure that has not been placed, so it can never
            // be hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            if (!IsExtendLine && HalfGraphicsIsOutArea(_lineStart, _lineEnd))
            {
                return false;
            }

            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            Point firstScalePoint = _lineStart;
            Point secondScalePoint = _lineEnd;
            Point firstPageLocation = firstScalePoint;
            Point locationEnd = secondScalePoint;
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, firstScalePoint, secondScalePoint, ref firstPageLocation, ref locationEnd);

            // This branch must stay identical to the one in Draw, otherwise clicks would select a
            // segment other than the one on screen.
            if (IsExtendLine)
            {
                _lineGeometry.StartPoint = firstPageLocation;
                _lineGeometry.EndPoint = locationEnd;
            }
            else
            {
                if (_lineEnd.X < _lineStart.X)
                {
                    _lineGeometry.StartPoint = _lineStart;
                    _lineGeometry.EndPoint = firstPageLocation;
                }
                else
                {
                    _lineGeometry.StartPoint = _lineStart;
                    _lineGeometry.EndPoint = locationEnd;
                }
            }

            // _lineGeometry is a reused field, so its end points are overwritten on every call
            // before the stroke test with _hitTestPen.
            return _lineGeometry.StrokeContains(_hitTestPen, point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle movement goes through the base helper EnableShiftMoveHandleTo instead of
            // setting the handle directly.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
