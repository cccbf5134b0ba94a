/*
 * Draws a plain two-point line segment. Default pen, extension and arrow settings come from the
 * segment entry of the shared default properties. Drawing, hit testing and handle dragging are
 * handed to shared helpers in the base class.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 线段
    /// </summary>
    public class GraphicsLine : GraphicsCommon
    {
        #region ============ 构造函数 ============
        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsLine() : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// ID
        /// </summary>
        public override int ID { get; } = 16;

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name { get; } = "线段";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public GraphicsLine(Point start, Point end) : base(start, end)
        {
            // Each default is copied at construction, so later default changes apply only to new
            // segments.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.DashLineType;
            this.IsExtendStart = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsExtendStart;
            this.IsExtendEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsExtendEnd;
            this.IsArrowStart = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsArrowStart;
            this.IsArrowEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.Line.IsArrowEnd;
        }
        #endregion

        #region ============ 公共方法 ============
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // The order matters for layering: line, then arrowheads, then key-point index marks,
            // then the base drawing.
            this.DrawLineSegment(drawingContext);
            this.DrawArrowSegment(drawingContext);
            this.DrawKeyPointIndexMark(drawingContext);
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 包含区域
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // The base segment test accounts for whatever extension flags were set from the
            // defaults.
            return this.IsLineSegementContain(point);
        }

        /// <summary>
        /// 移动手柄
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle drags go through the base helper whose name refers to Shift-constrained
            // movement.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
        #endregion
    }
}
