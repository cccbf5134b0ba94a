/*
 * Draws a straight segment between two chart points and adds an open arrowhead at the end point,
 * made of two short strokes. Style starts from the shared arrow-line defaults, and hit testing and
 * handle moves go to base-class helpers.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsArrowLine : TwoPointGraphicsBase
    {
        public GraphicsArrowLine()
            : this(default(Point), default(Point))
        {
            
        }

        public override int ID => 62;

        public override string Name => "箭头线段";

        public GraphicsArrowLine(Point start, Point end)
            : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.DashLineType;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsExtendRightLine;
        }

        /// <summary>
        /// 绘制箭头线段
        /// </summary>
        /// <param name="drawingContext">画图表面</param>
        public override void Draw(DrawingContext drawingContext)
        {
            this.DrawLineSegment(drawingContext);
            Brush lineBrush = this.GetBrush();
            // k is the direction from start to end in radians, with screen y growing downward.
            double k = Math.Atan2(this._lineEnd.Y - this._lineStart.Y, this._lineEnd.X - this._lineStart.X);
            // l is the segment length less 10, so the barb tips sit about 10 units back from the
            // end point.
            double l = Math.Sqrt((this._lineEnd.X - this._lineStart.X) * (this._lineEnd.X - this._lineStart.X) +
                                (this._lineEnd.Y - this._lineStart.Y) * (this._lineEnd.Y - this._lineStart.Y)) - 10.0;
            // Half-opening of the head: turning by atan(7/l) at distance l puts each barb tip
            // about 7 units off the line. For a segment of length 110, l = 100, angle ≈ 0.070 rad,
            // and the tips land about 99.8 along and 7.0 across.
            double angle = Math.Atan2(7.0, l);

            // m and n are the barb tips, at distance l from the start in directions k - angle and
            // k + angle, rounded to single precision.
            Point m = new Point((double)Convert.ToSingle(this._lineStart.X + l * Math.Cos(k - angle)),
                                (double)Convert.ToSingle(this._lineStart.Y + l * Math.Sin(k - angle)));
            Point n = new Point((double)Convert.ToSingle(this._lineStart.X + l * Math.Cos(k + angle)),
                                (double)Convert.ToSingle(this._lineStart.Y + l * Math.Sin(k + angle)));
            var ArrowPen = Theme.Pens.CreateFrozenPen(lineBrush, LineThickness, null);
            DrawTwoPointLine(drawingContext, ArrowPen, m, this._lineEnd);
            DrawTwoPointLine(drawingContext, ArrowPen, n, this._lineEnd);
            DrawKeyPointIndexMark(drawingContext, lineBrush);
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return this.IsLineSegementContain(point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            this.EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
