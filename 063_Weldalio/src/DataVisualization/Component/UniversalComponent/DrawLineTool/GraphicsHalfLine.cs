/*
 * Draws a two-point ray whose style, extension directions and arrowheads come from the stored
 * defaults for this tool. Draw strokes the segment and its arrows through the base helpers, then
 * adds handle numbers when key points are being set. Hit testing goes through
 * IsLineSegementContain, and handle moves go through EnableShiftMoveHandleTo.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using System.Xml.Serialization;
using Weldalio.DataObject.Output.ChartObject.ChartElement;
using Weldalio.DataVisualization.Component.UniversalComponent;
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class GraphicsHalfLine : TwoPointGraphicsBase
    {
        public GraphicsHalfLine() : this(new Point(), new Point())
        {
        }
        public override int ID
        {
            get
            {
                return 48;
            }
        }

        public override string Name
        {
            get { return "射线"; }
        }
        public GraphicsHalfLine(Point start, Point end) : base(start, end)
        {
            //设置样式
            this.LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineBrushKey;
            this.LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineOpacity;
            this.LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.LineThickness;
            this.DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.DashLineType;

            //设置延长方向
            this.IsExtendStart = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsExtendStart;
            this.IsExtendEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsExtendEnd;
            this.IsArrowStart = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsArrowStart;
            this.IsArrowEnd = NewLinePropertyManger.NewDrawlineDefaultProperty.HalfLine.IsArrowEnd;
        }
        public override void Draw(DrawingContext drawingContext)
        {
            // Arrows are drawn after the segment so they paint over its ends.
            this.DrawLineSegment(drawingContext);
            this.DrawArrowSegment(drawingContext);
            if (SettingKeyPoints)
            {
                Brush brush = GetBrush();

                // Both handle numbers sit 5 px left of and 6 px below their point.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 5, _lineStart.Y + 6), brush);
                DrawKeyPointIndex(drawingContext, 2, new Point(_lineEnd.X - 5, _lineEnd.Y + 6), brush);
            }
            base.Draw(drawingContext);
        }
        public override bool Contains(Point point)
        {
           return this.IsLineSegementContain(point);
        }



        public override void MoveHandleTo(Point point, int handleNumber)
        {
            this.EnableShiftMoveHandleTo(point, handleNumber);
        }
    }
}
