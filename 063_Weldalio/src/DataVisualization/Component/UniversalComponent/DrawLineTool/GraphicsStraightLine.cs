/*
 * Draws a trend line between two points using the inherited segment, arrow and hit-test helpers.
 * Colour, opacity, thickness, dash style, extension and arrow flags come from this tool's stored
 * defaults.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// 趋势线
    /// </summary>
    public class GraphicsStraightLine : TwoPointGraphicsBase
    {
        public GraphicsStraightLine()
            : this(new Point(), new Point())
        {
        }

        public override int ID { get; } = (int)DrawLineSet.StraightLine;

        public override string Name { get; } = DrawLineName.StraightLine;

        public GraphicsStraightLine(Point start, Point end)
            : base(start, end)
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
        /// Arrows are drawn after the segment so they sit on top of it.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            DrawLineSegment(drawingContext);
            DrawArrowSegment(drawingContext);
            // While SettingKeyPoints is set, the numbers 1 and 2 are drawn 5 px left of and 6 px
            // below each end.
            if (SettingKeyPoints)
            {
                var mark = GetBrush();
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), mark);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), mark);
            }
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            return IsLineSegementContain(point);
        }

        /// <summary>
        /// Handle moves go through EnableShiftMoveHandleTo instead of the inherited behaviour.
        /// </summary>
        public override void MoveHandleTo(Point point, int handleNumber)
        {
            EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
