/*
 * Ellipse tool that fits an ellipse inside the rectangle spanned by two corner points, optionally
 * filled, and hit-tests either its outline or, once selected, its whole bounding box.
 */
using System.Windows;
using Weldalio.UI;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsEllipse : GraphicsRectangleBase
    {
        /// <summary>
        /// A zero rectangle puts LineStart at (0, 0), which Contains treats as not yet placed.
        /// </summary>
        public GraphicsEllipse() : this(0, 0, 0, 0)
        {

        }

        public override int ID => 18;

        public override string Name => "椭圆";
        
        /// <summary>
        /// Both the rectangle edges and LineStart/LineEnd are set, then style defaults are copied
        /// from the shared ellipse settings.
        /// </summary>
        public GraphicsEllipse(double left, double top, double right, double bottom)
        {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;
            LineStart = new Point(left, top);
            LineEnd = new Point(right, bottom);
            ReloadKeyPointsList();
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundVisible;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            Rect rect = ChartFunction.PlotAreaData().GetPlotArea();
            // Nothing is drawn when the rectangle lies wholly outside the plot area; any overlap
            // draws the full ellipse.
            if (TargetRectangle.Left > rect.Right || TargetRectangle.Right < rect.Left || TargetRectangle.Top > rect.Bottom || TargetRectangle.Bottom < rect.Top)
                return;
            Shareable = true;
            var pen = GetPen();

            Brush brush = null;
            // A null brush leaves the ellipse unfilled, which happens when the background is
            // hidden or has no brush key.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                brush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            }

            var rect1 = TargetRectangle;
            // Center and radii come from the target rectangle: left 10, right 50, top 20, bottom
            // 40 give center (30, 30), radiusX 20 and radiusY 10.
            Point center = new Point((rect1.Left + rect1.Right) / 2, (rect1.Top + rect1.Bottom) / 2);
            var radiusX = (rect1.Right - rect1.Left) / 2;
            var radiusY = (rect1.Bottom - rect1.Top) / 2;

            drawingContext.DrawEllipse(brush, pen, center, radiusX, radiusY);
            if (SettingKeyPoints)
            {
                // Key point labels 1 and 5 sit by the top-left and bottom-right corners, shifted 5
                // left and 10 down.
                GraphicsBase.DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 5, _rectangleTop + 10), GetBrush());
                GraphicsBase.DrawKeyPointIndex(drawingContext, 5, new Point(_rectangleRight - 5, _rectangleBottom + 10), GetBrush());
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            if (LineStart.X == 0)
                if (LineStart.Y == 0)
                    return false;

            Rect p = ChartFunction.PlotAreaData().GetPlotArea();
            if (TargetRectangle.Left > p.Right || TargetRectangle.Right < p.Left || TargetRectangle.Top > p.Bottom || TargetRectangle.Bottom < p.Top)
                return false;

            // A selected ellipse is hit anywhere inside its bounding rectangle, so it can be
            // grabbed from its interior.
            if (IsSelected)
            {
                return TargetRectangle.Contains(point);
            }

            // Otherwise only points within LineHitTestWidth of the outline count.
            EllipseGeometry elgeometry = new EllipseGeometry(TargetRectangle);
            return elgeometry.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.Gray1, LineHitTestWidth), point);
        }
    }
}
