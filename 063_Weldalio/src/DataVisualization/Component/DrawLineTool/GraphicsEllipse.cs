/*
 * Draws an ellipse inscribed in the rectangle held by GraphicsRectangleBase, with an optional
 * filled background, and hit-tests it. The constructor stores the four edges, and it also stores
 * the corners as LineStart and LineEnd before it reloads key points and applies the ellipse style
 * defaults. Draw and Contains both stop early when TargetRectangle lies wholly beyond one side of
 * the plot area, so a partly visible ellipse is still drawn.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsEllipse : GraphicsRectangleBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsEllipse()
            : this(0, 0, 0, 0)
        {

        }

        public override int ID { get; } = 18;
        public override string Name { get; } = "椭圆";

        #region 构造
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        public GraphicsEllipse(double left, double top, double right, double bottom)
        {
            _rectangleLeft = left;
            _rectangleTop = top;
            _rectangleRight = right;
            _rectangleBottom = bottom;

            LineStart = new Point(left, top);
            LineEnd = new Point(right, bottom);

            // Key points are reloaded only after the edges and LineStart/LineEnd are set, so they
            // are built from the new corners.
            ReloadKeyPointsList();

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Ellipse.BackgroundVisible;
        }
        #endregion 

        #region 方法函数
        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            Rect area = ChartFunction.PlotAreaData().GetPlotArea();
            // The test passes only when the rectangle is entirely left of, right of, above or
            // below the plot area.
            if (TargetRectangle.Left > area.Right || TargetRectangle.Right < area.Left
                || TargetRectangle.Top > area.Bottom || TargetRectangle.Bottom < area.Top)
            {
                return;
            }

            var drawLinePen = GetPen();
            Brush backgroundBrush = null;
            // A null brush leaves the ellipse unfilled, which happens when the background is
            // hidden or has no brush key.
            if (BackgroundVisible && !string.IsNullOrEmpty(BackgroundBrushKey))
                backgroundBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
            var areaRectangle = TargetRectangle;
            // Example: Left 100, Right 300, Top 50 and Bottom 150 give center (200,100), radiusX
            // 100 and radiusY 50.
            Point center = new Point((areaRectangle.Left + areaRectangle.Right) / 2, (areaRectangle.Top + areaRectangle.Bottom) / 2);
            double radiusX = (areaRectangle.Right - areaRectangle.Left) / 2;
            double radiusY = (areaRectangle.Bottom - areaRectangle.Top) / 2;
            drawingContext.DrawEllipse(backgroundBrush, drawLinePen, center, radiusX, radiusY);

            if (SettingKeyPoints)
            {
                // Labels 1 and 5 are placed from the stored edge fields, not from TargetRectangle,
                // offset 5 left and 10 down from the top-left and bottom-right corners.
                DrawKeyPointIndex(drawingContext, 1, new Point(_rectangleLeft - 5, _rectangleTop + 10), GetBrush());
                DrawKeyPointIndex(drawingContext, 5, new Point(_rectangleRight - 5, _rectangleBottom + 10), GetBrush());
            }
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 判断某点是否在图形内部
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A start point at (0,0), as the parameterless constructor leaves it, never counts as
            // a hit.
            if (LineStart.X == 0)
                if (LineStart.Y == 0)
                    return false;
            Rect area = ChartFunction.PlotAreaData().GetPlotArea();
            if (TargetRectangle.Left > area.Right || TargetRectangle.Right < area.Left
                || TargetRectangle.Top > area.Bottom || TargetRectangle.Bottom < area.Top)
            {
                return false;
            }

            // While the ellipse is selected, any point inside its bounding rectangle is a hit.
            // Otherwise only points within LineHitTestWidth of the outline are hits, using a pen
            // built on each call, so the interior cannot be clicked.
            if (IsSelected)
            {
                return TargetRectangle.Contains(point);
            }
            EllipseGeometry g = new EllipseGeometry(TargetRectangle);
            return g.StrokeContains(Theme.Pens.MakePen(BrushKeys.Gray1, LineHitTestWidth, null), point);
        }

        #endregion
    }
}
