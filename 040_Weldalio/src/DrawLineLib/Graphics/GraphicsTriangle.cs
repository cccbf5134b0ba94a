/*
 * Draws a closed triangle through three points, with an optional background fill and, when
 * enabled, a text mark on each edge. A third point of (-1,-1) means the third vertex is not placed
 * yet, and Draw then shows only the first edge. Contains tests the filled interior while the shape
 * is selected and only the outline otherwise.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsTriangle : ThreePointGraphicsBase
    {
        #region Constructors

        public override int ID => (int)ConfigModels.ToolType.Triangle;

        public override string Name => "三角形";

        /// <summary>
        /// The default third point (-1,-1) is the unplaced-vertex marker that Draw checks for.
        /// </summary>
        public GraphicsTriangle() : this(new Point(), new Point(), new Point(-1, -1))
        {
        }

        /// <summary>
        /// Style defaults, including the background and the text-mark flag, are read from the
        /// TriangleLine defaults at construction.
        /// </summary>
        public GraphicsTriangle(Point first, Point second, Point third)
            : base(first, second, third)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundVisible;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.IsShowTextMark;
        }
        #endregion

        #region Draw
        public override void Draw(DrawingContext drawingContext)
        {
            // Drawing is skipped only when none of the three vertices lies in the plot area, so a
            // triangle that crosses the area with all vertices outside it is not drawn.
            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint) && !InPlotArea(_thirdPoint))
            {
                return;
            }

            var pen = this.GetPen();
            Brush brush = null;
            // brush stays null when the background is hidden or has no key, so DrawGeometry
            // strokes the outline without a fill.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            }

            // While the third vertex is unplaced, this draws only the first-to-second edge and
            // returns before Shareable and base.Draw.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                DrawTwoPointLine(drawingContext, pen, _firstPoint, _secondPoint);
                return;
            }
            else
            {
                // BeginFigure with isFilled and isClosed set to true makes a fillable closed
                // figure, so the third-to-first edge is drawn without an explicit LineTo.
                var sg = new StreamGeometry();
                using (var ctx = sg.Open())
                {
                    ctx.BeginFigure(_firstPoint, true, true);
                    ctx.LineTo(_secondPoint, true, true);
                    ctx.LineTo(_thirdPoint, true, true);
                    ctx.Close();
                }

                drawingContext.DrawGeometry(brush, pen, sg);
                // Edge marks appear when IsShowTextMark is set or while key points are being set.
                if (IsShowTextMark is true || SettingKeyPoints)
                {
                    #region 标记值
                    string format = ChartFunction.GetDigit();
                    var drawBrush = GetBrush();
                    // Edges are numbered 1 to 3 in the order first→second, second→third and
                    // third→first.
                    DrawTextMark(drawingContext, 1, drawBrush, format, _firstPoint, _secondPoint);
                    DrawTextMark(drawingContext, 2, drawBrush, format, _secondPoint, _thirdPoint);
                    DrawTextMark(drawingContext, 3, drawBrush, format, _thirdPoint, _firstPoint);
                    #endregion
                }
            }

            Shareable = true;
            base.Draw(drawingContext);
        }
        #endregion

        #region Contains
        public override bool Contains(Point point)
        {
            // This guard skips a shape whose first and second points are both still at the origin.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0 && _secondPoint.X == 0 && _secondPoint.Y == 0)
            {
                return false;
            }

            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint) && !InPlotArea(_thirdPoint))
            {
                return false;
            }

            // The geometry is rebuilt on each call from the current vertices.
            var sg = new StreamGeometry();
            using (var ctx = sg.Open())
            {
                ctx.BeginFigure(_firstPoint, true, true);
                ctx.LineTo(_secondPoint, true, true);
                ctx.LineTo(_thirdPoint, true, true);
                ctx.Close();
            }

            // When selected, FillContains accepts any point inside the triangle within
            // LineHitTestWidth. When unselected, StrokeContains accepts only points near an edge.
            if (IsSelected)//判断在几何图形塑造的区域里
            {
                return sg.FillContains(point, LineHitTestWidth, ToleranceType.Absolute);
            }
            else
            {
                return sg.StrokeContains(_hitTestPen, point, LineHitTestWidth, ToleranceType.Absolute);
            }
        } 
        #endregion
    }
}
