/*
 * Draws a straight line between two handles, with optional extension at the start or end and
 * optional arrowheads, taking all of these defaults from the shared default-property store in the
 * constructor. Draw adds the segment, then the arrows, then the key point index marks, and finally
 * the base drawing. Hit-testing uses the base segment test, and handle moves go through the base
 * class's shift-aware move.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsStraightLine : GraphicsCommon
    {
        public GraphicsStraightLine()
            : this(new Point(), new Point())
        { }

        public override int ID { get; } = 49;

        public override string Name { get; } = "直线";

        /// <summary>
        /// Every style, extension and arrow default is read once here from the StraightLine entry
        /// of the shared defaults.
        /// </summary>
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

        /// <summary>
        /// 开始绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // The segment is drawn before the arrows so the arrowheads are painted over the line
            // ends.
            DrawLineSegment(drawingContext);
           
            DrawArrowSegment(drawingContext);

            DrawKeyPointIndexMark(drawingContext);

            base.Draw(drawingContext);
        }

        /// <summary>
        /// 是否包含区域
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            return IsLineSegementContain(point);
        }

        /// <summary>
        /// 移动当前一个点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle moves are delegated whole to the base helper, so this tool keeps no move
            // rules of its own.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
