using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Rect = System.Windows.Rect;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 平行线.
    /// </summary>
    public class GraphicsParallelLine : ThreePointGraphicsBase
    {
        /// <summary>
        /// Gets 画线工具Id.
        /// </summary>
        public override int ID { get; } = 36;

        /// <summary>
        /// Gets 工具名称.
        /// </summary>
        public override string Name { get; } = "平行线";

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsParallelLine"/> class.
        /// 画图工具-平行线.
        /// </summary>
        public GraphicsParallelLine()
            : this(new Point(), new Point(), new Point(-1, -1))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsParallelLine"/> class.
        /// 画图工具-平行线.
        /// </summary>
        /// <param name="point1">起点.</param>
        /// <param name="point2">终点.</param>
        /// <param name="point3">第三个点.</param>
        public GraphicsParallelLine(Point point1, Point point2, Point point3)
            : base(point1, point2, point3)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ParallelLine.DashLineType;
        }

        /// <summary>
        /// 绘制函数.
        /// </summary>
        /// <param name="drawingContext">绘图.</param>
        public override void Draw(DrawingContext drawingContext)
        {
            Pen pen = this.GetPen();

            Point p1 = this._firstPoint;
            Point p2 = this._secondPoint;
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // The line through the first two points is extended to the edges of the plot area.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, this._firstPoint, this._secondPoint, ref p1, ref p2);
            DrawTwoPointLine(drawingContext, pen, p1, p2);
            this.VertifyShareable(p1, p2, false);
            // A third point of -1, -1 means it is not placed yet, so only the first line is drawn.
            if (this._thirdPoint.X != -1 && this._thirdPoint.Y != -1)
            {
                Point p3 = this._firstPoint;
                Point p4 = this._secondPoint;
                // The helper takes the slope's size and reads its direction from the first two
                // points; equal X values give an infinite or NaN slope.
                double lineK = Math.Abs((p3.Y - p4.Y) / (p3.X - p4.X));
                DrawlineUtil.GetSeglineByOnePointAndK(plotArea, lineK, this._thirdPoint, ref p3, ref p4);
                DrawTwoPointLine(drawingContext, pen, p3, p4);
                this.VertifyShareable(p3, p4, false);
            }

            this.DrawThreeKeyPointIndex(drawingContext);
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 测试画线点阵是否选中.
        /// </summary>
        /// <param name="point">鼠标点.</param>
        /// <returns>测试画线点阵是否选中.</returns>
        public override bool Contains(Point point)
        {
            // A line whose first point is still at the origin counts as not yet placed and is
            // never hit.
            if (this._firstPoint.X == 0 && this._firstPoint.Y == 0)
            {
                return false;
            }

            Point p1 = this._firstPoint;
            Point p2 = this._secondPoint;
            Point p3 = p1;
            Point p4 = p2;
            Rect plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            // Hit testing uses the same plot-edge extension as Draw, so the whole visible line is
            // hit, not just the segment between the points.
            DrawlineUtil.GetSeglineByTwoPoints(plotArea, this._firstPoint, this._secondPoint, ref p3, ref p4);
            this._lineGeometry.StartPoint = p3;
            this._lineGeometry.EndPoint = p4;
            if (this._lineGeometry.StrokeContains(this._hitTestPen, point))
            {
                return true;
            }
            else
            {
                // The second line is tested only when the third point is placed, as in Draw.
                if (this._thirdPoint.X == -1 || this._thirdPoint.Y == -1)
                {
                    return false;
                }

                Point p5 = this._firstPoint;
                Point p6 = this._secondPoint;
                double lineK = Math.Abs(p5.Y - p6.Y) / Math.Abs(p5.X - p6.X);
                DrawlineUtil.GetSeglineByOnePointAndK(plotArea, lineK, this._thirdPoint, ref p5, ref p6);
                this._lineGeometry.StartPoint = p5;
                this._lineGeometry.EndPoint = p6;
                return this._lineGeometry.StrokeContains(this._hitTestPen, point);
            }
        }
    }
}
