/*
 * Defines a two-point arrowed line shape: construction copies the ArrowLine style, extension and
 * arrow flags from the shared default settings, and drawing, hit testing and handle moves are each
 * handed to shared helpers.
 */
using Weldalio.Core.Protocols;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    /// <summary>
    /// 箭头线段
    /// </summary>
    public class GraphicsArrowLine : TwoPointGraphicsBase
    {
        public override int ID { get; } = 62;
        public override string Name { get; } = "箭头线段";

        /// <summary>
        /// Chains to the two-point constructor with default points, so a blank instance still picks
        /// up the ArrowLine defaults.
        /// </summary>
        public GraphicsArrowLine()
            : this(new Point(), new Point())
        {
        }

        public GraphicsArrowLine(Point start, Point end)
            : base(start, end)
        {
            // Every style value and arrow flag starts from the ArrowLine entry of the shared
            // defaults; the caller's points only set position.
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
            // The order sets the stacking: line first, arrow over it, then the key-point marks,
            // with base.Draw last.
            DrawLineSegment(drawingContext);
            DrawArrowSegment(drawingContext);
            DrawKeyPointIndexMark(drawingContext, this.GetBrush());
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return IsLineSegementContain(point);
        }

        /// <summary>
        /// Handle drags go through EnableShiftMoveHandleTo instead of setting the point directly.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            EnableShiftMoveHandleTo(point, handleNumber);
        }
        
    }
}
