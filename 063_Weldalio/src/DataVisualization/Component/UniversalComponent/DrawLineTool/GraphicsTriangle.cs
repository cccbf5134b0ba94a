/*
 * Draws a triangle from three points with an optional background fill, and hit-tests it. While the
 * third point still holds the (-1,-1) marker set by the parameterless constructor, Draw shows only
 * the first side as a plain line. Contains builds the same closed geometry that Draw uses. It
 * tests the whole interior when the triangle is selected and only the outline otherwise.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using IntPoint = System.Windows.Point;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 三角形
    /// </summary>
    public class GraphicsTriangle : ThreePointGraphicsBase
    {
        /// <summary>
        /// 風格
        /// <para>需要同步修改 GraphicsBase 的風格 ID</para>
        /// </summary>
        public override int ID => 83;

        /// <summary>
        /// 风格名称
        /// </summary>
        public override string Name => "三角形";

        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsTriangle()
            : this(new IntPoint(), new IntPoint(), new IntPoint(-1, -1))
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <param name="third"></param>
        public GraphicsTriangle(IntPoint first, IntPoint second, IntPoint third)
            : base(first, second, third)
        {
            // Style values, including whether edge text marks are shown, are copied once from the
            // triangle defaults.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundVisible;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.IsShowTextMark;
        }

        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="drawingContext">绘图上下文</param>
        public override void Draw(DrawingContext drawingContext)
        {
            // The triangle is skipped only when all three points are outside the plot area. One
            // point inside is enough to draw the whole shape.
            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint) && !InPlotArea(_thirdPoint))
            {
                return;
            }
            Pen pen = GetPen();

            // brush stays null when the background is hidden or has no key, which gives an
            // outline-only triangle.
            Brush brush = null;
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            }

            // A third point at (-1,-1) has not been placed yet, so only side AB is drawn. In that
            // case Shareable is not set and base drawing does not run.
            if (_thirdPoint.X == -1.0 && _thirdPoint.Y == -1.0)
            {
                DrawTwoPointLine(drawingContext, pen, _firstPoint, _secondPoint);
            }
            else
            {
                // The figure is closed and filled along A→B→C. The close flag draws side C→A
                // without a third LineTo.
                var sg = new StreamGeometry();
                using (var context = sg.Open())
                {
                    context.BeginFigure(_firstPoint, true, true);
                    context.LineTo(_secondPoint, true, true);
                    context.LineTo(_thirdPoint, true, true);
                    context.Close();
                }
                drawingContext.DrawGeometry(brush, pen, sg);

                // Marks 1, 2 and 3 go on sides AB, BC and CA and use the chart's digit format.
                // They appear when text marks are on or when the key point setting is on.
                if ((IsShowTextMark == true || SettingKeyPoints))
                {
                    string digit = ChartFunction.GetDigit();
                    Brush drawBgBrush = GetBrush();
                    DrawTextMark(drawingContext, 1, drawBgBrush, digit, _firstPoint, _secondPoint);
                    DrawTextMark(drawingContext, 2, drawBgBrush, digit, _secondPoint, _thirdPoint);
                    DrawTextMark(drawingContext, 3, drawBgBrush, digit, _thirdPoint, _firstPoint);
                }
                Shareable = true;
                base.Draw(drawingContext);
            }
        }

        /// <summary>
        /// 检查一个点是否包含在图形中
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // This unplaced check tests whether the first point is still at the origin.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint) && !InPlotArea(_thirdPoint))
            {
                return false;
            }
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(_firstPoint, true, true);
                context.LineTo(_secondPoint, true, true);
                context.LineTo(_thirdPoint, true, true);
                context.Close();
            }
            // When selected, any point inside the filled triangle within LineHitTestWidth counts
            // as a hit. When not selected, only points within that width of the outline count.
            if (IsSelected)
            {
                return geometry.FillContains(point, LineHitTestWidth, ToleranceType.Absolute);
            }
            else
            {
                return geometry.StrokeContains(_hitTestPen, point, LineHitTestWidth, ToleranceType.Absolute);
            }

        }
    }
}
