/*
 * A two-point straight line: the constructor loads colour, opacity, thickness, dash style,
 * extension and arrow flags from the StraightLine defaults. Draw paints the segment and then any
 * arrows, while hit testing and handle moves go to base helpers.
 */
using Weldalio.DrawLineLib.Interfaces;
using System.Windows;
using System.Windows.Media;
namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsStraightLine : TwoPointGraphicsBase
    {
        public GraphicsStraightLine() : this(default, default)
        {
        }
        public override int ID =>
            49;
        public override string Name => "直线";
        public GraphicsStraightLine(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.DashLineType;
            IsExtendStart = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.IsExtendStart;
            IsExtendEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.IsExtendEnd;
            IsArrowEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.IsArrowEnd;
            IsArrowStart = NewLinePropertyManger.NewDrawlineDefaultProperty.StraightLine.IsArrowStart;
        }
        public override void Draw(DrawingContext drawingContext)
        {
            // Arrows are drawn only when DrawLineSegment reports that it drew the segment.
            if (DrawLineSegment(drawingContext))
            {
                DrawArrowSegment(drawingContext);
            }
            // While key points are being set, the ends are numbered 1 and 2, each label 5 left of
            // and 6 below its point.
            if (SettingKeyPoints)
            {
                Brush brush = GetBrush();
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
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
