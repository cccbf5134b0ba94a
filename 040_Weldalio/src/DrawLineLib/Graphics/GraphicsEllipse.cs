/*
 * Draws an ellipse inscribed in the rectangle held by GraphicsRectangleBase, with an optional
 * translucent fill, starting from the shared ellipse defaults for line and background style. Draw
 * and Contains both skip the shape when its rectangle lies wholly outside the plot area, and
 * Contains switches from an outline test to a whole-rectangle test once the shape is selected.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsEllipse : GraphicsRectangleBase
    {
        public GraphicsEllipse()
            : this(0, 0, 0, 0)
        {
        }

        public override int ID => 18;

        public override string Name { get; } = "椭圆";

        public GraphicsEllipse(double left, double top, double right, double bottom)
        {
            // The corners are stored both as rectangle edges and as LineStart and LineEnd before
            // ReloadKeyPointsList runs.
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
            var plotArea = ChartFunction.GetPlotArea();
            // The shape is skipped only when its rectangle lies wholly beyond one side of the plot
            // area; partial overlap is still drawn.
            if (TargetRectangle.Left > plotArea.Right
                || TargetRectangle.Right < plotArea.Left
                || TargetRectangle.Top > plotArea.Bottom
                || TargetRectangle.Bottom < plotArea.Top)
                return;
            Shareable = true;
            Pen pen = GetPen();
            Brush brush = null;
            // A null brush leaves the ellipse unfilled, which happens when the background is
            // hidden or has no brush key.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                brush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            }
            Rect drawRc = TargetRectangle;

            //椭圆的属性
            Point centerCenter = new Point((drawRc.Left + drawRc.Right) / 2, (drawRc.Top + drawRc.Bottom) / 2);
            
            // Radii are half the rectangle's width and height: left 10, right 50, top 20, bottom
            // 40 give centre (30, 30) and radii 20 and 10.
            double halfxWidth = (drawRc.Right - drawRc.Left) / 2;
            double halfxHeight = (drawRc.Bottom - drawRc.Top) / 2;

            drawingContext.DrawEllipse(brush, pen, centerCenter, halfxWidth, halfxHeight);
            if (SettingKeyPoints)
            {
                // While key points are being set, indices 1 and 5 are labelled just left of and
                // below the start and end corners.
                DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 5, _rectangleTop + 10), this.GetBrush());
                DrawKeyPointIndex(drawingContext, 5, new Point(_rectangleRight - 5, _rectangleBottom + 10), this.GetBrush());
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // LineStart at (0, 0), the default-constructed value, counts as unset.
            if (LineStart.X == 0 && LineStart.Y == 0)
                return false;

            //只有在绘图区域内才进行控制
            var plotArea = ChartFunction.GetPlotArea();
            if (TargetRectangle.Left > plotArea.Right
                || TargetRectangle.Right < plotArea.Left
                || TargetRectangle.Top > plotArea.Bottom
                || TargetRectangle.Bottom < plotArea.Top)
                return false;

            // Once selected, any point in the bounding rectangle hits, including its corners
            // outside the ellipse; otherwise only points within LineHitTestWidth of the outline
            // do.
            if (IsSelected)
                return TargetRectangle.Contains(point);

            //椭圆的属性
            return new EllipseGeometry(TargetRectangle).StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth), point);
        }
    }
}
