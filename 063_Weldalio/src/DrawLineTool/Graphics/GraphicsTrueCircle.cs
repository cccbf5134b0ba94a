/*
 * Draws a circle centred on the first point whose radius is the distance to the second point, with
 * an optional fill, a dotted radius line, and numbered key points while they are being set. Draw
 * and Contains both skip the circle when its bounding square lies wholly outside the plot area.
 * Contains hits the whole disc while selected and otherwise a 5-pixel band around the
 * circumference, falling back to IsContainsPoint.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface;
using static Weldalio.UI.Theme;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 圆形
    /// </summary>
	internal class GraphicsTrueCircle : GraphicsCommon
    {
        public override int ID => 70;
        public override string Name => "圆形";

        public GraphicsTrueCircle() : this(new Point(), new Point()) { }
		public GraphicsTrueCircle(Point point1, Point point2) : base(point1, point2)
		{
			LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineBrushKey;
			LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineOpacity;
			LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.LineThickness;
			DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.DashLineType;
			BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundBrushKey;
			BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundOpacity;
			BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TrueCircle.BackgroundVisible;
		}

        #region 绘制
        public override void Draw(DrawingContext drawingContext)
        {
            if (IsVisible)
            {
                var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
                double radius = Math.Sqrt( ((_secondPoint.X - _firstPoint.X) * (_secondPoint.X - _firstPoint.X)) + ((_secondPoint.Y - _firstPoint.Y) * (_secondPoint.Y - _firstPoint.Y)));
                // Left/right culling uses the bounding square: centre X 50 with radius 30 against
                // Left 100 gives 80 < 100, so nothing is drawn.
                if ((_firstPoint.X + radius < plotArea.Left) || (_firstPoint.X - radius > plotArea.Right))
                {
                    return;
                }
                // Set after the horizontal test but before the vertical one, so a circle culled
                // only vertically is still marked Shareable.
                Shareable = true;
                if ((_firstPoint.Y + radius < plotArea.Top) || (_firstPoint.Y - radius > plotArea.Bottom))
                {
                    return;
                }

                Brush background = null;
                if (BackgroundVisible)
                {
                    background = _backgroundBrush;
                }
                drawingContext.DrawEllipse(background, _normalPen, _firstPoint, radius, radius);
                drawingContext.DrawLine(_dotPen, _firstPoint, _secondPoint);
                // 绘制基准线端点
                if (this.SettingKeyPoints)
                {
                    DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 5, _firstPoint.Y + 6), _lineBrush);
                    DrawKeyPointIndex(drawingContext, 2, new Point(_secondPoint.X - 5, _secondPoint.Y + 6), _lineBrush);
                }
                base.Draw(drawingContext);
            }
        }
        #endregion

        /// <summary>
        /// 用于判断画线所选中的元素
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A second point at the origin is treated as unplaced, so nothing is hit.
            if (_secondPoint.X == 0 && _secondPoint.Y == 0)
            {
                return false;
            }
            if (!IsVisible)
            {
                return false;
            }
            // The clicked point itself must lie in the plot area, unlike Draw, which only tests
            // the circle's extent.
            if (!InPlotArea(point))
            {
                return false;
            }
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            double radius = Math.Sqrt(((_secondPoint.X - _firstPoint.X) * (_secondPoint.X - _firstPoint.X)) + ((_secondPoint.Y - _firstPoint.Y) * (_secondPoint.Y - _firstPoint.Y)));
            if ((_firstPoint.X + radius < plotArea.Left) || (_firstPoint.X - radius > plotArea.Right))
            {
                return false;
            }
            if ((_firstPoint.Y + radius < plotArea.Top) || (_firstPoint.Y - radius > plotArea.Bottom))
            {
                return false;
            }
            double curRadius = Math.Sqrt(((point.X - _firstPoint.X) * (point.X - _firstPoint.X)) + ((point.Y - _firstPoint.Y) * (point.Y - _firstPoint.Y)));
            // When selected, any point within the radius plus 5 pixels is a hit, including the
            // interior.
            if (IsSelected)
            {
                if (curRadius <= radius + 5)
                {
                    return true;
                }
                return false;
            }
            // When unselected, only distances within 5 pixels of the radius count: radius 50 hits
            // at distance 53 (difference -3) but not at 56, which then goes to IsContainsPoint.
            if (((radius - curRadius) > -5) && ((radius - curRadius) < 5))
            {
                return true;
            }
            return IsContainsPoint(point, _firstPoint, _secondPoint);
        }
    }
}
