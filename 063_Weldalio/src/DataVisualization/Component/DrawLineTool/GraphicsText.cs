/*
 * Draws a text label inside a rounded box anchored at one point on the chart. The constructor
 * copies text, background and border defaults from the shared text settings; the border settings
 * go into the line properties, so GetPen produces the border pen. Draw skips labels outside the
 * plot area, calls CreateFormattedText, and then paints the box, the text and the key-point index.
 * Contains and GetHandle read TextTargetRectangle as it currently stands rather than laying the
 * text out again. Handle 1 moves the anchor; handle 2, on the right edge of the box, sets the text
 * width.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public class GraphicsText : OnePointGraphicsBase, GraphicsTextBase
    {
        #region 属性字段
        public override int ID { get; } = 67;
        public override String Name { get; } = "文本";
        /// <summary>
        /// Handle 1 is the anchor, shown with a SizeAll cursor. Handle 2 is the right-edge width
        /// handle, shown with a SizeWE cursor.
        /// </summary>
        public override int HandleCount => 2;
        #endregion

        /// <summary>
        /// The parameterless form creates empty text at (0,0), which Contains treats as a label
        /// that has not been placed yet.
        /// </summary>
        public GraphicsText() : this(String.Empty, new Point()) { }

        public GraphicsText(String text, Point point) : base(point)
        {
            TextContent = text;

            TextFontBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontBrushKey;
            TextFontFamilyName = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontFamilyName;
            TextBold = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextBold;
            TextFontSize = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextFontSize;
            TextUnderline = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.TextUnderline;

            BackgroundBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundBrushKey;
            BackgroundOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundOpacity;
            BackgroundVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BackgroundVisible;

            // The text border is stored in the general line properties, so the border follows the
            // same pen settings as the other drawings.
            LineOpacity = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderOpacity;
            LineThickness = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderThickness;
            DashLineType = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderDashType;
            BorderVisible = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderVisible;

            LineBrushKey = NewLinePropertyManger.NewDrawlineDefaultProperty.Text.BorderBrushKey;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            try
            {
                Rect PlotAreaRect = ChartFunction.PlotAreaData().GetPlotArea();
                // The box size used for culling is the one held before CreateFormattedText runs
                // for this frame. For example, if the plot's right edge is 800 and the anchor X is
                // 810, the label is skipped.
                if (_lineStart.X > PlotAreaRect.Right || _lineStart.X + TextTargetRectangle.Width < PlotAreaRect.Left
                    || _lineStart.Y > PlotAreaRect.Bottom || _lineStart.Y + TextTargetRectangle.Height < PlotAreaRect.Top)
                    return;

                Pen pen = GetPen();
                Brush backgroundBrush = null;
                if (BackgroundVisible)
                    backgroundBrush = BackgroundBrushKey.MakeOpacityBrush(BackgroundOpacity);

                // This must run before the DrawText call below, because that call reads
                // FormattedText and TextLocation.
                CreateFormattedText(TextContent, _lineStart);
                // A selected label always gets an outline, even when BorderVisible is off.
                // Otherwise only the background fill is drawn, and only when a background brush
                // exists.
                if (BorderVisible || IsSelected)
                {
                    drawingContext.DrawRoundedRectangle(backgroundBrush, pen, TextTargetRectangle, radiusX: 4, radiusY: 4);
                }
                else if (backgroundBrush != null)
                {
                    drawingContext.DrawRoundedRectangle(backgroundBrush, null, TextTargetRectangle, radiusX: 4, radiusY: 4);
                }

                drawingContext.DrawText(FormattedText, TextLocation);

                if (SettingKeyPoints)
                {
                    // The index marker sits 6 px left of the anchor and 20 px above it.
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 6, _lineStart.Y - 20), GetBrush());
                }

                base.Draw(drawingContext);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failing label does not escape the
                // draw call.
                LogHelper.Quote.LogError("文本画线出错：" + ex.ToString());
            }
        }

        public override bool Contains(Point point)
        {
            // An anchor at the origin means the label has not been placed, so it can never be hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
                return false;

            return TextTargetRectangle.Contains(point);
        }

        /// <summary>
        /// 重新设置本画对象关键点，通过此功能可以由新的关键点列表来重新生成这个画对象
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            // Only the first key point is used. With an empty list the position stays the same and
            // false is returned.
            if (KeyPoints.Count > 0)
            {
                _lineStart = KeyPoints[0];

                return true;
            }

            return false;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeAll;
                case 2:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override AnchorPointModel GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                AnchorPoint.Point = this._lineStart;
                AnchorPoint.IsKeyPoint = true;
            }
            else
            {
                // This point lies on the box's right edge, at half the box height below the
                // anchor's Y.
                AnchorPoint.Point = new Point(TextTargetRectangle.X + TextTargetRectangle.Width, this._lineStart.Y + TextTargetRectangle.Height / 2);
                AnchorPoint.IsKeyPoint = false;
            }

            return AnchorPoint;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            if (handleNumber == 1)
            {
                // After the anchor moves, the key-point list is rebuilt so it stays in step with
                // _lineStart.
                point = FixMousePoint(point, true);
                this._lineStart = point;

                ReloadKeyPointsList();
            }
            else if (ChartFunction.CurrentState == State.DrawLineTool)
            {
                // The width is the pointer's X minus the anchor's X, with a floor of 20 px. For
                // example, anchor 100 and pointer 110 give 10, which becomes 20. Outside the
                // DrawLineTool state, dragging handle 2 has no effect.
                TextRectPixLength = point.X - this._lineStart.X;
                if (TextRectPixLength <= 20)
                {
                    TextRectPixLength = 20;
                }
                TextMaxLength = 1;
            }
        }
    }
}
