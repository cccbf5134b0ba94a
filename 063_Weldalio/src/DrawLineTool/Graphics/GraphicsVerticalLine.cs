/*
 * Draws a vertical line at the single handle's X, spanning the plot area's full height by default.
 * When exactly one extension flag is set, the line runs only from the handle down to the bottom or
 * up to the top. A handle whose X lies outside the plot horizontally draws nothing and matches no
 * clicks, and Contains tests the same span that Draw draws.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DrawLineTool.Graphics
{
    public class GraphicsVerticalLine : GraphicsCommon
    {
        public override int ID { get; } = 55;

        public override string Name { get; } = "垂直线";

        /// <summary>
        /// Only a start point is taken, and style and extension defaults come from the VerticalLine
        /// entry of the shared defaults.
        /// </summary>
        public GraphicsVerticalLine(Point start):base(start)
        {
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.DashLineType;
            IsExtendUpLine = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.IsExtendUpLine;
            IsExtendDownLine = NewLinePropertyManger.NewDrawlineDefaultProperty.VerticalLine.IsExtendDownLine;
        }

        public GraphicsVerticalLine():this(new Point())
        { }

        public override void Draw(DrawingContext drawingContext)
        {
            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_firstPoint.X > plotArea.Right || _firstPoint.X < plotArea.Left)
                return;

            var top = new Point(_firstPoint.X, plotArea.Top);
            var bottom = new Point(_firstPoint.X, plotArea.Bottom);

            // Only one flag set picks a half line from the handle. Both set, or neither, falls
            // through to the full top-to-bottom line.
            if (!IsExtendUpLine && IsExtendDownLine)
                DrawTwoPointLine(drawingContext, _normalPen, _firstPoint, bottom);
            else if (IsExtendUpLine && !IsExtendDownLine)
                DrawTwoPointLine(drawingContext, _normalPen, top, _firstPoint);
            else
                DrawTwoPointLine(drawingContext, _normalPen, top, bottom);

            // The index mark is offset 15 px left of and 6 px below the handle.
            if (SettingKeyPoints)
                DrawKeyPointIndex(drawingContext, 1, new Point(_firstPoint.X - 15, _firstPoint.Y + 6), _lineBrush);

            // Reaching this point means the line lies within the plot horizontally, so it is
            // marked shareable.
            Shareable = true;
            base.Draw(drawingContext);
        }

        /// <summary>
        /// 是否包含某点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // A handle at the origin is treated as not yet placed.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
                return false;

            var plotArea = ChartFunction.PlotAreaData().GetPlotArea();
            if (_firstPoint.X > plotArea.Right || _firstPoint.X < plotArea.Left)
                return false;

            // The span chosen here mirrors Draw's flag cases, so hit areas match the drawn line.
            if (!IsExtendUpLine && IsExtendDownLine)
                return IsContainsPoint(point, _firstPoint, new Point(_firstPoint.X, plotArea.Bottom));
            if (IsExtendUpLine && !IsExtendDownLine)
                return IsContainsPoint(point, new Point(_firstPoint.X, plotArea.Top), _firstPoint);

            return IsContainsPoint(point, new Point(_firstPoint.X, plotArea.Top), new Point(_firstPoint.X, plotArea.Bottom));
        }
    }
}
