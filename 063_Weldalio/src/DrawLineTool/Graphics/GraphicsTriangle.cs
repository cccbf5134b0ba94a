/*
 * Draws a closed three-point shape, outlined with the normal pen and filled with the background
 * brush when BackgroundVisible is set. While the third point still holds the (-1,-1) value the
 * default constructor gives it, Draw shows only the segment between the first two points. Contains
 * hit-tests the same triangle and counts the interior as part of the shape only while it is
 * selected.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.Interface;
using static Weldalio.UI.Theme;
using Weldalio.UI;

namespace Weldalio.DrawLineTool.Graphics
{
    /// <summary>
    /// 三角形 
    /// </summary>
    public class GraphicsTriangle : GraphicsCommon
    {
		public override int ID => 83;
		public override string Name => "三角形";

		/// <summary>
		/// (-1,-1) marks the third point as not yet placed; Draw checks for exactly this value.
		/// </summary>
		public GraphicsTriangle() : this(new Point(), new Point(), new Point(-1, -1)) { }
		public GraphicsTriangle(Point first, Point second, Point third) : base(first, second, third)
		{
            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineBrushKey;
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.LineThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.DashLineType;
            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.BackgroundVisible;
            IsShowTextMark = NewLinePropertyManger.NewDrawlineDefaultProperty.TriangleLine.IsShowTextMark;
        }

        #region 绘制

        public override void Draw(DrawingContext drawingContext)
        {
            // The shape is skipped only when all three points are outside the plot area; one point
            // inside is enough to draw it.
            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint) && !InPlotArea(_thirdPoint))
            {
                return;
            }

            Brush background = null;
            if (BackgroundVisible)
            {
                background = _backgroundBrush;
            }
            // Checked before the geometry is built, so an unfinished shape is drawn as a two-point
            // line and returns before Shareable is set.
            if (_thirdPoint.X == -1 && _thirdPoint.Y == -1)
            {
                this.DrawTwoPointLine(drawingContext,_normalPen,_firstPoint,_secondPoint);
                return;
            }
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext sgc = streamGeometry.Open())
            {
                sgc.BeginFigure(_firstPoint, isFilled: true, isClosed: true);
                sgc.LineTo(_secondPoint, isStroked: true, isSmoothJoin: true);
                sgc.LineTo(_thirdPoint, isStroked: true, isSmoothJoin: true);
                sgc.Close();
            }
            drawingContext.DrawGeometry(background, _normalPen, streamGeometry);

            // Each edge gets a mark numbered 1 to 3 in point order, formatted with the digit
            // format from ChartFunction.GetDigit. Marks also appear while key points are being
            // set, even if text marks are off.
            if (IsShowTextMark == true || SettingKeyPoints)
            {
                string formatStr = ChartFunction.GetDigit();
                DrawTextMark(drawingContext, 1, _lineBrush, formatStr, _firstPoint, _secondPoint);
                DrawTextMark(drawingContext, 2, _lineBrush, formatStr, _secondPoint, _thirdPoint);
                DrawTextMark(drawingContext, 3, _lineBrush, formatStr, _thirdPoint, _firstPoint);

            }

            Shareable = true;
            base.Draw(drawingContext);
        }
        #endregion


        public override bool Contains(Point point)
        {
            // This checks whether the first point is at the origin. A shape whose first point lies
            // there is treated as unplaced.
            if (_firstPoint.X == 0 && _firstPoint.Y == 0)
            {
                return false;
            }
            if (!InPlotArea(_firstPoint) && !InPlotArea(_secondPoint) && !InPlotArea(_thirdPoint))
            {
                return false;
            }
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext sgc = streamGeometry.Open())
            {
                sgc.BeginFigure(_firstPoint, isFilled: true, isClosed: true);
                sgc.LineTo(_secondPoint, isStroked: true, isSmoothJoin: true);
                sgc.LineTo(_thirdPoint, isStroked: true, isSmoothJoin: true);
                sgc.Close();
            }
            // A selected triangle is hit anywhere inside it, within LineHitTestWidth pixels. An
            // unselected one is hit only near its edges, so clicks inside an unselected triangle
            // fall through.
            if (IsSelected == true)
            {
                return streamGeometry.FillContains(point, LineHitTestWidth, ToleranceType.Absolute);
            }
            else
            {
                return streamGeometry.StrokeContains(_hitTestPen, point, LineHitTestWidth, ToleranceType.Absolute);
            }
        }
    }
}
