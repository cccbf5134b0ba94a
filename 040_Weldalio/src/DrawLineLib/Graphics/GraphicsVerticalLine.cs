/*
 * Draws a vertical line through one anchor point's X, limited to the plot area. Extended only
 * downward, it runs from the anchor to the plot bottom; extended only upward, from the plot top to
 * the anchor; with both flags or neither, across the full height. Draw and Contains choose between
 * these three cases the same way.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsVerticalLine : OnePointGraphicsBase
    {
        public override int ID { get; } = (int)ConfigModels.ToolType.VerticalLine;

        public override string Name { get; } = "垂直线";

        /// <summary>
        /// Style and both extension flags come from the VerticalLine defaults at construction.
        /// </summary>
        public GraphicsVerticalLine(Point start)
            : base(start)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.DashLineType;
            IsExtendUpLine = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.IsExtendUpLine;
            IsExtendDownLine = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.IsExtendDownLine;
        }

        public GraphicsVerticalLine()
            : this(new Point())
        {
        }
     
        //画线
        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.GetPlotArea();
            // Only X is checked: a line whose X lies within the plot area is drawn even when the
            // anchor Y is outside it.
            if (_lineStart.X > plotArea.Right || _lineStart.X < plotArea.Left)
            {
                return;
            }

            var pen = this.GetPen();
            var lineStart1 = new Point(_lineStart.X, plotArea.Top);
            var lineEnd1 = new Point(_lineStart.X, plotArea.Bottom);
            // With both flags or neither set, the final branch draws the full-height line.
            if (!IsExtendUpLine && IsExtendDownLine)
            {
                DrawTwoPointLine(drawingContext, pen, _lineStart, lineEnd1);
            }
            else if (IsExtendUpLine && !IsExtendDownLine)
            {
                DrawTwoPointLine(drawingContext, pen, lineStart1, _lineStart);
            }
            else
            {
                DrawTwoPointLine(drawingContext, pen, lineStart1, lineEnd1);
            }

            if (SettingKeyPoints)
            {
                // The key point index sits 15 px left of the anchor, clear of the line itself.
                DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 15, _lineStart.Y + 6), GetBrush());
            }

            Shareable = true;
            base.Draw(drawingContext);
        }

        public override bool Contains(Point point)
        {
            // An anchor at (0,0), as the parameterless constructor leaves it, never hits.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }

            var plotArea = ChartFunction.GetPlotArea();
            if (_lineStart.X > plotArea.Right || _lineStart.X < plotArea.Left)
            {
                return false;
            }

            // 垂直线延长线
            if (!IsExtendUpLine && IsExtendDownLine)
            {
                // The hit segments repeat the three drawing cases so the hit area matches the
                // visible line.
                return IsContainsPoint(point, _lineStart, new Point(_lineStart.X, plotArea.Bottom));
            }
            else if (IsExtendUpLine && !IsExtendDownLine)
            {
                return IsContainsPoint(point, new Point(_lineStart.X, plotArea.Top), _lineStart);
            }

            return IsContainsPoint(point, new Point(_lineStart.X, plotArea.Top), new Point(_lineStart.X, plotArea.Bottom));
        }
    }
}
