/*
 * A two-point line segment tool whose drawing and hit-testing are done by base-class helpers. Its
 * default style, including the left and right extend flags, is read from
 * NewDrawlineDefaultProperty.Line at construction. Draw paints the segment, then the key-point
 * index marks in the line's brush, then the base drawing.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsLine: TwoPointGraphicsBase
    {
        public override int ID => 16;
        public override string Name => "线段";
        public GraphicsLine() : this(new Point(), new Point())
        {

        }
        public GraphicsLine(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.DashLineType;
            IsExtendLeftLine = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsExtendLeftLine;
            IsExtendRightLine = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsExtendRightLine;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            DrawLineSegment(drawingContext);
            //画刻度点
            DrawKeyPointIndexMark(drawingContext, GetBrush());
            base.Draw(drawingContext);

        }

        public override bool Contains(Point point)
        {
            // Hit-testing is delegated to the base helper IsLineSegementContain, just as drawing
            // is delegated to DrawLineSegment.
            return IsLineSegementContain(point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle drags go through the same base helper EnableShiftMoveHandleTo that the half
            // line uses.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
