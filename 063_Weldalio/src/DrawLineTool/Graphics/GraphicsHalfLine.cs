/*
 * Draws a ray. Default pen, extension and arrow settings come from the ray entry of the shared
 * default properties, while drawing, hit testing and handle moves use shared helpers from the base
 * class.
 */
using Weldalio.DrawLineTool.Util;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 射线
    /// </summary>
    public class GraphicsHalfLine : GraphicsCommon
    {
        #region ============ 构造函数 ============

        /// <summary>
        /// 构造函数
        /// </summary>
        public GraphicsHalfLine() : this(new Point(), new Point())
        {
        }

        /// <summary>
        /// ID
        /// </summary>
        public override int ID { get; } = 48;

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name { get; } = "射线";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public GraphicsHalfLine(Point start, Point end) : base(start, end)
        {
            // Each property is copied at construction, so a later change to the defaults affects
            // only rays created after it.
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.DashLineType;
            this.IsExtendStart = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsExtendStart;
            this.IsExtendEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsExtendEnd;
            this.IsArrowStart = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsArrowStart;
            this.IsArrowEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsArrowEnd;
        }
        #endregion

        #region ============ 公共方法 ============

        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // The segment is drawn first, then the arrowheads, then the key-point index marks, so
            // marks appear on top of the line. The base drawing runs last.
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
            // Hit testing uses the base class's segment test, which takes the extension flags set
            // from the defaults.
            return this.IsLineSegementContain(point);
        }

        /// <summary>
        /// 移动手柄
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Handle moves use the base helper whose name indicates Shift-key constrained
            // movement.
            EnableShiftMoveHandleTo(point, handleNumber);
        }
        #endregion
    }
}
