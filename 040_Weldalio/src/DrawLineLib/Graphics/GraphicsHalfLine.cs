/*
 * Draws a line between two anchors whose style, extension and arrow flags come from the shared
 * default settings, leaving segment drawing, hit testing and handle moves to the base helpers.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsHalfLine : TwoPointGraphicsBase
    {
        public override int ID { get; } = 48;
        public override string Name { get; } = "射线";

        /// <summary>
        /// Starts with both anchors at the origin.
        /// </summary>
        public GraphicsHalfLine() : this(new Point(0, 0), new Point(0, 0))
        {
        }

        public GraphicsHalfLine(Point start, Point end)
            : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.DashLineType;
            // The extend flags decide whether the line continues past each anchor.
            IsExtendStart = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsExtendStart;
            IsExtendEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsExtendEnd;
            IsArrowStart = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsArrowStart;
            IsArrowEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsArrowEnd;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Arrows are drawn only when DrawLineSegment reports that it drew the segment.
            if (DrawLineSegment(drawingContext))
            {
                DrawArrowSegment(drawingContext);
            }

            //绘制两端点的序号
            if (SettingKeyPoints)
            {
                var brush = GetBrush();
                // Both index labels sit 5 px left of and 6 px below their anchor.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return IsLineSegementContain(point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle moves go through EnableShiftMoveHandleTo.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
