/*
 * Draws an axis-aligned rectangle given by four edge coordinates onto a WPF DrawingContext, and
 * hit-tests it against a point. The constructor stores the edges, mirrors them into LineStart and
 * LineEnd, and rebuilds the key points. It then applies line and background defaults from the
 * rectangle entry of the default drawing properties. Draw and Contains both skip the shape when
 * TargetRectangle lies wholly outside the plot area. Draw then fills and strokes TargetRectangle
 * before the base draw. Contains checks the whole area when selected and only the border
 * otherwise.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Xml.Linq;
using Weldalio.Core.Settings;
namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsRectangle : GraphicsRectangleBase
    {
        /// <summary>
        /// One geometry is reused across hit tests; its Rect is overwritten before each stroke
        /// test.
        /// </summary>
        private RectangleGeometry _rectangleGeometry = new RectangleGeometry();
        #region 属性
        /// <summary>
        /// Fixed numeric type id for rectangles; the ellipse uses 18.
        /// </summary>
        public override int ID { get; } = 20;
        public override string Name { get; } = "矩形";
        #endregion

        public GraphicsRectangle(double left, double top, double right, double bottom)
        {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;
            this.LineStart = new Point(left, top);
            this.LineEnd = new Point(right, bottom);
            // Called after the corner fields are set, so key points reflect these coordinates.
            this.ReloadKeyPointsList();
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineThickness; ;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundVisible;
        }

        /// <summary>
        /// Produces a zero-sized rectangle at the origin; Contains rejects it because LineStart is
        /// (0,0).
        /// </summary>
        public GraphicsRectangle() : this(0, 0, 0, 0)
        { }


        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Skipped only when the rectangle is entirely past one edge of the plot area; a partly
            // visible rectangle is still drawn.
            if (TargetRectangle.Left > plotArea.Right || TargetRectangle.Right < plotArea.Left || TargetRectangle.Top > plotArea.Bottom || TargetRectangle.Bottom < plotArea.Top)
            {
                return;
            }
            // Only ever set to true here, once the shape is known to be at least partly visible.
            Shareable = true;
            // A null brush leaves the rectangle unfilled, so only the border is drawn.
            Brush backgroundBrush = null;
            if (BackgroundVisible)
            {
                backgroundBrush = this._backgroundBrush;
            }
            drawingContext.DrawRectangle(backgroundBrush, _normalPen, TargetRectangle);
            if (this.SettingKeyPoints)
            {
                // The index labels use the stored edge fields. The first sits 18 px left of and 10
                // px below the top-left corner, and the second 5 px left of and 10 px below the
                // bottom-right corner.
                DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 18, _rectangleTop + 10), _lineBrush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_rectangleRight - 5, _rectangleBottom + 10), _lineBrush);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Off-plot culling runs here before the unplaced check, the reverse of the ellipse;
            // either way the result is false.
            if (TargetRectangle.Left > plotArea.Right || TargetRectangle.Right < plotArea.Left || TargetRectangle.Top > plotArea.Bottom || TargetRectangle.Bottom < plotArea.Top)
            {
                return false;
            }
            if (this.LineStart.X == 0.0)
            {
                if (this.LineStart.Y == 0.0)
                    return false;
            }
            // When selected, any point inside the rectangle counts as a hit. Otherwise only points
            // within the hit-test pen's width of the border count, so the interior does not
            // capture clicks.
            if (IsSelected)
            {
                return this.TargetRectangle.Contains(point);
            }
            else
            {
                // The geometry is re-pointed at the current TargetRectangle before each test, so
                // it follows moves and resizes.
                _rectangleGeometry.Rect = TargetRectangle;
                return _rectangleGeometry.StrokeContains(_hitTestPen, point);
            }
        }
    }
}
