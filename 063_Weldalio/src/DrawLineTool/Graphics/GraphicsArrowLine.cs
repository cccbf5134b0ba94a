/*
 * Draws a two-point segment with optional arrowheads and extensions; point storage, handles and
 * the drawing helpers come from GraphicsCommon, and this class sets only the style defaults, the
 * drawing order and the hit-test.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsArrowLine : GraphicsCommon
    {
        public GraphicsArrowLine() : this(new System.Windows.Point(), new System.Windows.Point()) { }
        public override int ID => 62;

        public override string Name => "箭头线段";

        /// <summary>
        /// Style, extension and arrow flags are all read from the ArrowLine defaults when the line
        /// is created.
        /// </summary>
        public GraphicsArrowLine(System.Windows.Point start, System.Windows.Point end) : base(start, end)
        {
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.DashLineType;
            this.IsExtendStart = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsExtendStart;
            this.IsExtendEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsExtendEnd;
            this.IsArrowEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsArrowEnd ;
            this.IsArrowStart = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsArrowStart ;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            // Base drawing runs only after the segment, the arrowheads and the index marks.
            DrawLineSegment(drawingContext);
            DrawArrowSegment(drawingContext);
            DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        public override bool Contains(System.Windows.Point point)
        {
            // Hit-testing is left wholly to the segment test in GraphicsCommon.
            return IsLineSegementContain(point);
        }

        public override void MoveHandleTo(System.Windows.Point point, int handleNumber)
        {
            // Every handle drag goes through the base EnableShiftMoveHandleTo helper.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
