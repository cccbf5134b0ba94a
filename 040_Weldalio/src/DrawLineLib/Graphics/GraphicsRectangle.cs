/*
 * Draws a rectangle from four edge values, optionally filled, and hit-tests it. Style defaults are
 * copied from the shared rectangle defaults at construction. Drawing and hit testing both skip a
 * rectangle that lies wholly outside the plot area, and both use the normalized TargetRectangle
 * from the base class.
 */
using System.Windows;
using System.Windows.Media;

using Weldalio.UI;

using Weldalio.Util;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsRectangle : GraphicsRectangleBase
    {
        public override int ID { get; } = 20;
        public override string Name { get; } = "矩形";
        /// <summary>
        /// Reused by Contains for stroke hit tests, with its Rect overwritten on each call.
        /// </summary>
        private RectangleGeometry _rectangleGeometry = new RectangleGeometry();

        public GraphicsRectangle(double left, double top, double right, double bottom)
        {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;

            // Sets the corner properties and key points too, so a new shape starts with both
            // corners as key points.
            LineStart = new Point(left, top);
            LineEnd = new Point(right, bottom);
            ReloadKeyPointsList();

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.DashLineType;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundVisible;
        }

        /// <summary>
        /// Starts at (0, 0), which Contains treats as not yet placed.
        /// </summary>
        public GraphicsRectangle() : this(0, 0, 0, 0)
        {

        }

        public override void Draw(DrawingContext drawingContext)
        {
            // 判断画线是否越出了绘图区边界
            var plotArea = ChartFunction.GetPlotArea();
            // Skips drawing only when there is no overlap on one axis; a partial overlap still
            // draws.
            if (TargetRectangle.Left > plotArea.Right ||
                TargetRectangle.Right < plotArea.Left ||
                TargetRectangle.Top > plotArea.Bottom ||
                TargetRectangle.Bottom
                < plotArea.Top)
            {
                return;
            }
            Shareable = true;

            Pen mypen = GetPen();

            Brush brush = null;
            // Without a visible background and a brush key, brush stays null and no fill is
            // requested.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                brush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            }

            DrawingCanvasHelper.DrawRectangleAndFixPoints(TargetRectangle, drawingContext, brush, mypen);

            if (SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 18, _rectangleTop + 10), GetBrush());
                DrawKeyPointIndex(drawingContext, 2, new Point(_rectangleRight - 5, _rectangleBottom + 10), GetBrush());
            }

            base.Draw(drawingContext);
        }

        // Hit test.
        // Any derived class should override this if the shape isn't solid.
        public override bool Contains(Point point)
        {
            var plotArea = ChartFunction.GetPlotArea();
            if (TargetRectangle.Left > plotArea.Right ||
                TargetRectangle.Right < plotArea.Left ||
                TargetRectangle.Top > plotArea.Bottom ||
                TargetRectangle.Bottom
                < plotArea.Top)
            {
                return false;
            }

            // A start left at the origin, as the parameterless constructor leaves it, never hits.
            if (LineStart.X == 0 && LineStart.Y == 0)
            {
                return false;
            }

            // When selected, any point inside counts. Otherwise only points on the outline count,
            // within the width of a LineHitTestWidth pen.
            if (IsSelected)
            {
                return TargetRectangle.Contains(point);
            }

            _rectangleGeometry.Rect = TargetRectangle;
            return _rectangleGeometry.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null), point);
        }
    }
}
