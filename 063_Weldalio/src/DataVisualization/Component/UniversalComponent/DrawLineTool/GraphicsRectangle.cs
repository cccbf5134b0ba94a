/*
 * Draws a plain rectangle drawing tool from GraphicsRectangleBase's four edges, using the default
 * rectangle style for its pen and fill. Drawing and hit testing both skip a rectangle that lies
 * entirely outside the plot area. Hit testing covers the whole interior while selected and only
 * the outline otherwise.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 矩形
    /// </summary>
    public class GraphicsRectangle : GraphicsRectangleBase
    {
        public override int ID { get; } = 20;
        public override string Name { get; } = "矩形";

        /// <summary>
        /// Reused by Contains so that an outline hit test does not allocate a new geometry on each
        /// call.
        /// </summary>
        private RectangleGeometry _rectangleGeometry = new RectangleGeometry();

        public GraphicsRectangle(double left, double top, double right, double bottom)
        {
            // The edges are the source of truth; ReloadKeyPointsList rebuilds LineStart, LineEnd
            // and KeyPoints from them, so the two assignments before it are overwritten with the
            // same values.
            this._rectangleLeft = left;
            this._rectangleTop = top;
            this._rectangleRight = right;
            this._rectangleBottom = bottom;
            this.LineStart = new Point(left, top);
            this.LineEnd = new Point(right, bottom);
            ReloadKeyPointsList();

            // Line and fill styling are copied from the shared default rectangle settings at
            // construction.
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.RectangleLine.BackgroundVisible;
        }

        /// <summary>
        /// Creates a zero-sized rectangle at the origin; Contains treats a start at (0, 0) as not
        /// yet placed.
        /// </summary>
        public GraphicsRectangle() : this(0, 0, 0, 0)
        {
        }

        /// <summary>
        /// 画自身
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            // Uses the normalized TargetRectangle, so edges stored in reverse order are still
            // tested correctly against the plot area.
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (
                TargetRectangle.Left > plotArea.Right
                || TargetRectangle.Right < plotArea.Left
                || TargetRectangle.Top > plotArea.Bottom
                || TargetRectangle.Bottom < plotArea.Top
                )
                return;

            Shareable = true;

            //外框画笔
            Pen outlinePen = this.GetPen();
            //填充画刷
            Brush fillBrush = null; //默认设为null，表示不填充
            // The fill is applied only when the background is enabled and a brush key is set;
            // otherwise only the outline is drawn.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
            {
                fillBrush = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            }
            //画矩形
            Weldalio.DataVisualization.Interface.ChartHelpers.DrawRectangleAndFixPoints(this.TargetRectangle, drawingContext, fillBrush, outlinePen);

            //显示关键点
            if (SettingKeyPoints)
            {
                // The index labels sit just outside the stored top-left and bottom-right corners,
                // which are not always the visual corners when the edges are reversed.
                GraphicsBase.DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 18, _rectangleTop + 10), this.GetBrush());
                GraphicsBase.DrawKeyPointIndex(drawingContext, 2, new Point(_rectangleRight - 5, _rectangleBottom + 10), this.GetBrush());
            }

            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (
                 TargetRectangle.Left > plotArea.Right
                 || TargetRectangle.Right < plotArea.Left
                 || TargetRectangle.Top > plotArea.Bottom
                 || TargetRectangle.Bottom < plotArea.Top
                 )
                return false;

            // A start at the origin means the rectangle has not been placed yet, so nothing is
            // hit.
            if (LineStart.X == 0 && LineStart.Y == 0)
                return false;

            // While selected, a click anywhere inside counts as a hit. Otherwise only the stroke
            // counts, widened to LineHitTestWidth by a pen used purely for the test.
            if (IsSelected)
                return TargetRectangle.Contains(point);
            else
            {
                _rectangleGeometry.Rect = TargetRectangle;
                return _rectangleGeometry.StrokeContains(Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.Gray1, LineHitTestWidth), point);
            }
        }
    }
}
