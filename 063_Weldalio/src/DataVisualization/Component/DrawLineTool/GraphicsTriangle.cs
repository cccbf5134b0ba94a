/*
 * Draws a triangle from three points, or just the first side while the third point still holds the
 * (-1,-1) marker. Once all three points are set, Draw builds a closed, filled StreamGeometry and
 * strokes it. It fills the shape when a background is enabled and can label each side through
 * DrawTextMark. Contains rebuilds the same figure on every call. A selected triangle is hit
 * anywhere inside it; an unselected one only near its outline.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsTriangle : ThreePointGraphicsBase
    {
        #region 属性字段
        public override int ID
        {
            get { return 83; }
        }
        public override String Name
        {
            get { return "三角形"; }
        }
        #endregion

        /// <summary>
        /// A third point of (-1,-1) is the marker Draw checks for; while it is present, only the
        /// segment from the first to the second point is drawn.
        /// </summary>
        public GraphicsTriangle() : this(new Point(), new Point(), new Point(-1, -1)) { }

        public GraphicsTriangle(Point first, Point second, Point third) : base(first, second, third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.DashLineType;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundVisible;

            // IsShowTextMark is nullable, and Draw treats null as off.
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.IsShowTextMark;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Drawing is skipped only when none of the three vertices lies in the plot area.
            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint) && !InPlotArea(_thirdPoint))
                return;

            Pen pen = GetPen();
            Brush backgroundBrush = null;
            if (BackgroundVisible && !String.IsNullOrEmpty(BackgroundBrushKey))
            {
                backgroundBrush = BackgroundBrushKey.MakeOpacityBrush(BackgroundOpacity);
            }

            // In this two-point branch, base.Draw is not reached.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                DrawTwoPointLine(drawingContext, pen, _firstPoint, _secondPoint);
            }
            else
            {
                StreamGeometry streamGeometry = new StreamGeometry();
                using (StreamGeometryContext sgc = streamGeometry.Open())
                {
                    // The figure is filled and closed, so DrawGeometry strokes all three sides and
                    // fills with the background brush. When that brush is null, the fill is left
                    // out.
                    sgc.BeginFigure(_firstPoint, true /* is filled */, /* is closed */true);
                    sgc.LineTo(_secondPoint, true /* is stroked */, /* is smooth join */true);
                    sgc.LineTo(_thirdPoint, true /* is stroked */, /* is smooth join */true);
                    sgc.Close();
                }
                drawingContext.DrawGeometry(backgroundBrush, pen, streamGeometry);

                // Marks are numbered by side: 1 for first to second, 2 for second to third, 3 for
                // third to first. They are shown when the flag is set or while key points are
                // being set.
                if ((IsShowTextMark != null && IsShowTextMark.Value) || SettingKeyPoints)
                {
                    string digit = ChartFunction.GetDigit();
                    var brush = GetBrush();
                    DrawTextMark(drawingContext, 1, brush, digit, _firstPoint, _secondPoint);
                    DrawTextMark(drawingContext, 2, brush, digit, _secondPoint, _thirdPoint);
                    DrawTextMark(drawingContext, 3, brush, digit, _thirdPoint, _firstPoint);
                }
                base.Draw(drawingContext);
            }
        }

        public override bool Contains(Point point)
        {
            // The first two points both at the origin mean nothing has been placed yet.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0 && _secondPoint.X == 0 && _secondPoint.Y == 0)
                return false;

            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint) && !InPlotArea(_thirdPoint))
                return false;

            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext sgc = streamGeometry.Open())
            {
                sgc.BeginFigure(_firstPoint, true /* is filled */, /* is closed */true);
                sgc.LineTo(_secondPoint, true /* is stroked */, /* is smooth join */true);
                sgc.LineTo(_thirdPoint, true /* is stroked */, /* is smooth join */true);
                sgc.Close();
            }

            // When selected, any point inside the triangle, within the LineHitTestWidth tolerance,
            // counts, so the interior can be grabbed. When not selected, only the outline counts.
            if (IsSelected)
            {
                return streamGeometry.FillContains(point, this.LineHitTestWidth, ToleranceType.Absolute);
            }

            return streamGeometry.StrokeContains(_hitTestPen, point, this.LineHitTestWidth, ToleranceType.Absolute);
        }
    }
}
