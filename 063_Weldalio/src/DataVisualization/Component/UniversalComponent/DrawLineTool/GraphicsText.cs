/*
 * Draws a text note anchored at one point, with an optional rounded background and border, and
 * hit-tests it against the text's bounding rectangle. Font, colours, border and background
 * settings come from this tool's stored text defaults. Any exception thrown inside Draw is logged
 * instead of being passed to the caller.
 */
namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    using Weldalio.UI;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class GraphicsText : OnePointGraphicsBase, GraphicsTextBase
    {
        /// <summary>
        /// The single handle is the anchor point.
        /// </summary>
        public override int HandleCount
        {
            get { return 1; }
        }

        public GraphicsText()
            : this(string.Empty, new Point())
        {
        }

        public override int ID { get; } = (int)DrawLineSet.Text;

        public override string Name { get; } = DrawLineName.Text;

        public GraphicsText(string text, Point point)
            : base(point)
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
                var plotArea = this.ChartFunction.PlotAreaData().GetPlotArea();
                // Shareable is only ever set to true here, when the text's horizontal span
                // overlaps the plot. This test reads the TextTargetRectangle that was current
                // before CreateFormattedText runs in this pass.
                if (_lineStart.X + TextTargetRectangle.Width > plotArea.Left && _lineStart.X < plotArea.Right)
                {
                    Shareable = true;
                }
                // Drawing is skipped once the anchor is past the right or bottom edge, or more
                // than 400 px left of or 100 px above the plot. These are fixed margins, not the
                // measured text size.
                if ((_lineStart.X > plotArea.Right || _lineStart.X + 400 < plotArea.Left) || (_lineStart.Y > plotArea.Bottom || _lineStart.Y + 100 < plotArea.Top))
                {
                    return;
                }
                var pen = this.GetPen();
                Brush textBackgroundBrush = null;
                if (BackgroundVisible)
                {
                    textBackgroundBrush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                }
                CreateFormattedText(TextContent, _lineStart);
                // A selected note draws its border even when BorderVisible is off. Otherwise only
                // the background is drawn, and only if it is enabled.
                if (BorderVisible || IsSelected)
                {
                    drawingContext.DrawRoundedRectangle(textBackgroundBrush, pen, TextTargetRectangle, 4.0, 4.0);
                }
                else
                {
                    if (textBackgroundBrush != null)
                    {
                        drawingContext.DrawRoundedRectangle(textBackgroundBrush, null, TextTargetRectangle, 4.0, 4.0);
                    }
                }
                drawingContext.DrawText(FormattedText, TextLocation);

                if (SettingKeyPoints)
                {
                    DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 6, _lineStart.Y - 20), GetBrush());
                }
                base.Draw(drawingContext);
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so this block never throws to the caller
                // of Draw.
                Weldalio.Core.Protocols.Logger.Error("文本画线出错：" + e.ToString(), true);
            }
        }

        public override bool Contains(Point point)
        {
            // A note still at the origin has not been placed and is never hit.
            if (_lineStart.X == 0 && _lineStart.Y == 0)
            {
                return false;
            }
            return TextTargetRectangle.Contains(point);
        }

        /// <summary>
        /// Restores the anchor from the first stored key point. It returns false and leaves the
        /// anchor unchanged when there are no key points.
        /// </summary>
        public override bool ReSetKeyPoints()
        {
            if (KeyPoints.Count > 0)
            {
                _lineStart = KeyPoints[0];
                return true;
            }
            return false;
        }
    }
}
