/*
 * Draws a two-point line segment with optional arrow heads and the key-point index labels. It
 * takes colour, thickness, dash, extension and arrow flags from the ArrowLine defaults in the
 * constructor. Hit testing and handle dragging go to the base class helpers.
 */
using Weldalio.DrawLineLib.Graphics;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsArrowLine : TwoPointGraphicsBase
    {
        public override int ID { get; } = 62;//画线工具ID
        public override string Name { get; } = "箭头线段";//画直线工具名称

        public GraphicsArrowLine() : this(new Point(0, 0), new Point(0, 0)) { }

        /// <summary>
        /// Each style field is copied from the shared ArrowLine defaults when the line is created.
        /// </summary>
        public GraphicsArrowLine(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.DashLineType;
            IsExtendStart = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsExtendStart;
            IsExtendEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsExtendEnd;
            IsArrowEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsArrowEnd;
            IsArrowStart = NewLinePropertyManger.NewDrawlineDefaultProperty.ArrowLine.IsArrowStart;
        }

        public override void Draw(DrawingContext drawingContext)
        {
			// Arrow heads are drawn only when DrawLineSegment reports that it drew the segment.
			// Index marks and the base drawing run in every case.
			if (DrawLineSegment(drawingContext))
			{
                DrawArrowSegment(drawingContext);
            }

            DrawKeyPointIndexMark(drawingContext, GetBrush());
            base.Draw(drawingContext);
        }
        
        public override bool Contains(Point point)
        {
            return IsLineSegementContain(point);
        }
        
        /// <summary>
        /// 拖拉nose的操作函数
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // All handle dragging goes through EnableShiftMoveHandleTo.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
