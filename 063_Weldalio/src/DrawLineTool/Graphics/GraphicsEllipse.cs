/*
 * Draws an ellipse inscribed in a rectangle given by four edge coordinates onto a WPF
 * DrawingContext, and hit-tests it against a point. The constructor stores the edges and sets
 * LineStart and LineEnd to the top-left and bottom-right corners. It rebuilds the key points, then
 * copies line and background styling from the ellipse entry of the default drawing properties.
 * Draw and Contains both start by skipping the shape when TargetRectangle lies wholly outside the
 * chart's plot area. After that, Draw fills and strokes the ellipse and then defers to the base
 * class. Contains tests either the full bounding rectangle or only the ellipse outline, depending
 * on selection.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Xml.Linq;
using Weldalio.Core.Settings;
namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsEllipse : GraphicsRectangleBase
    {
        /// <summary>
        /// Yields a zero-sized shape at the origin, which Contains treats as not yet placed because
        /// LineStart is (0,0).
        /// </summary>
        public GraphicsEllipse() : this(0, 0, 0, 0)
        { }

        /// <summary>
        /// One geometry instance is reused by every unselected Contains call; its radii and center
        /// are overwritten before each test, so no allocation is needed per hit test.
        /// </summary>
        private EllipseGeometry _ellipseGeometry = new EllipseGeometry();
        /// <summary>
        /// Fixed numeric type id for ellipses; the rectangle type uses 20.
        /// </summary>
        public override int ID { get; } = 18;
        public override string Name { get; } = "椭圆";

        public GraphicsEllipse(double left, double top, double right, double bottom)
        {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;
            // The corners are mirrored into LineStart and LineEnd; Contains reads LineStart to
            // detect an unplaced shape.
            this.LineStart = new Point(left, top);
            this.LineEnd = new Point(right, bottom);
            // Runs after the corner fields are assigned, so the key points are built from these
            // coordinates and not from the defaults.
            this.ReloadKeyPointsList();
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineThickness; ;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundVisible;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Culling only rejects a rectangle lying entirely beyond one side of the plot area;
            // partial overlap still draws. Example: plot X range 0..500, Left 510 is skipped,
            // while Left 490 with Right 600 is drawn.
            if (TargetRectangle.Left > plotArea.Right || TargetRectangle.Right < plotArea.Left || TargetRectangle.Top > plotArea.Bottom || TargetRectangle.Bottom < plotArea.Top)
            {
                return;
            }
            // Shareable is only set to true here, after culling passes; this method never clears
            // it.
            Shareable = true;
            // A null brush makes DrawEllipse stroke the outline without any fill.
            Brush backgroundBrush = null;
            if (BackgroundVisible)
            {
                backgroundBrush = this._backgroundBrush;
            }
            Rect rect = this.TargetRectangle;
            // Rect (10,20)-(110,80) gives center (60,50), half width 50 and half height 30.
            Point center = new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);//椭圆的中心点
            double halfWidth = (rect.Right - rect.Left) / 2;
            double halfheight = (rect.Bottom - rect.Top) / 2;


            drawingContext.DrawEllipse(backgroundBrush, _normalPen, center, halfWidth, halfheight);
            // The index labels are positioned from the stored edge fields rather than
            // TargetRectangle, 5 px left of and 10 px below each corner.
            if (this.SettingKeyPoints)
            {
                DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 5, _rectangleTop + 10), _lineBrush);
                DrawKeyPointIndex(drawingContext, 5, new Point(_rectangleRight - 5, _rectangleBottom + 10), _lineBrush);
            }
            // The base drawing is issued last, so it renders on top of the ellipse.
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
            if (this.LineStart.X == 0.0)
            {
                if (this.LineStart.Y == 0.0)
                    return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (TargetRectangle.Left > plotArea.Right || TargetRectangle.Right < plotArea.Left || TargetRectangle.Top > plotArea.Bottom || TargetRectangle.Bottom < plotArea.Top)
            {
                return false;
            }
            // A selected ellipse accepts clicks anywhere in its bounding rectangle. An unselected
            // one only accepts points within the hit-test pen's stroke of the outline, so clicks
            // in its interior fall through.
            if (IsSelected)
            {
                return this.TargetRectangle.Contains(point);
            }
            else
            {
                // The geometry is refreshed from the current TargetRectangle on every call, so
                // moves and resizes are followed.
                _ellipseGeometry.RadiusX = TargetRectangle.Width / 2;
                _ellipseGeometry.RadiusY = TargetRectangle.Height / 2;
                _ellipseGeometry.Center = new Point(TargetRectangle.Left + TargetRectangle.Width / 2, TargetRectangle.Top + TargetRectangle.Height / 2);
                return _ellipseGeometry.StrokeContains(_hitTestPen, point);
            }
        }
    }
}
