/*
 * Draws a plain two-point line segment whose pen, extension and arrow settings come from the Line
 * defaults in NewLinePropertyManger. Draw strokes the segment and adds arrow heads only when
 * DrawLineSegment reports it drew something. It then draws key-point index marks and calls
 * base.Draw. Hit testing goes to IsLineSegementContain and handle dragging to
 * EnableShiftMoveHandleTo.
 */
using Weldalio.DrawLineLib.ConfigModels;
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsLine : TwoPointGraphicsBase
    {
        /// <summary>
        /// The parameterless form starts both points at (0,0).
        /// </summary>
        public GraphicsLine() : this(new Point(), new Point())
        { }

        public override int ID { get; } = (int)ToolType.Line;

        public override string Name { get; } = "线段";

        public GraphicsLine(Point start, Point end) : base(start, end)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.DashLineType;
            IsExtendStart = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsExtendStart;
            IsExtendEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsExtendEnd;
            IsArrowStart = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsArrowStart; 
            IsArrowEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsArrowEnd;
        }

        /// <summary>
        /// 绘图接口
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            var IsDrawed = DrawLineSegment(drawingContext);

            // Arrows are skipped when DrawLineSegment returns false, but index marks and base.Draw
            // still run.
            if (IsDrawed)
            {
                DrawArrowSegment(drawingContext);
            }

            DrawKeyPointIndexMark(drawingContext, GetBrush());
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 检测图形是否被命中
        /// </summary>
        public override bool Contains(Point point)
        {
           return IsLineSegementContain(point);
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Every handle move goes through EnableShiftMoveHandleTo with the handle number
            // unchanged.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
