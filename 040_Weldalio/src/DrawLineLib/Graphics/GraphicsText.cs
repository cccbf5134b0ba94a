/*
 * Draws a text annotation anchored at one point, with a rounded rectangle behind it when a
 * background or border is shown. Styling comes from the Text defaults in the constructor. Draw
 * calls CreateFormattedText before painting FormattedText at TextLocation inside
 * TextTargetRectangle, and Contains hit-tests that same rectangle.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DrawLineLib.Graphics
{
    public class GraphicsText : OnePointGraphicsBase, IGraphicsTextBase
    {
        public override int HandleCount
        {
            get
            {
                return 1;
            }
        }
        public GraphicsText() : this(string.Empty, default)
        {
        }
        public override int ID => 67;
        public override string Name => "文本";
        public GraphicsText(string text, Point point) : base(point)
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
                Rect plotArea = ChartFunction.GetPlotArea();
                // Shareable is only ever set true here, when the text rectangle as it stands
                // before this draw's CreateFormattedText call overlaps the plot horizontally.
                if (_lineStart.X + TextTargetRectangle.Width > plotArea.Left && _lineStart.X < plotArea.Right)
                {
                    Shareable = true;
                }
                // Drawing is gated by a fixed 400 by 100 box from the anchor rather than the
                // text's measured size, so text is drawn whenever that box touches the plot area.
                if (_lineStart.X <= plotArea.Right && _lineStart.X + 400 >= plotArea.Left && _lineStart.Y <= plotArea.Bottom && _lineStart.Y + 100 >= plotArea.Top)
                {
                    Pen pen = GetPen();
                    Brush brush = null;
                    if (BackgroundVisible)
                    {
                        brush = Theme.SolidColorBrushes.MakeOpacityBrush(BackgroundBrushKey, BackgroundOpacity);
                    }
                    CreateFormattedText(TextContent, _lineStart);
                    // Selection forces the outline so a selected text is always framed; otherwise
                    // only the background is filled, and with neither only the text is drawn.
                    // Corners use a radius of 4.
                    if (BorderVisible || IsSelected)
                    {
                        drawingContext.DrawRoundedRectangle(brush, pen, TextTargetRectangle, 4, 4);
                    }
                    else if (brush != null)
                    {
                        drawingContext.DrawRoundedRectangle(brush, null, TextTargetRectangle, 4, 4);
                    }
                    drawingContext.DrawText(FormattedText, TextLocation);
                    if (SettingKeyPoints)
                    {
                        DrawKeyPointIndex(drawingContext, 1, new Point(_lineStart.X - 6, _lineStart.Y - 20), GetBrush());
                    }
                    base.Draw(drawingContext);
                }
            }
            catch (Exception ex)
            {
                // Any exception while drawing is logged with its details and swallowed, so a
                // failing text does not reach Draw's caller.
                ToolSet.Current.Logger?.Error("文本画线出错：" + ex.ToString());
            }
        }
        public override bool Contains(Point point)
        {
            // An anchor at the origin is treated as unplaced and is never hit.
            if (_lineStart.X != 0 || _lineStart.Y != 0)
            {
                return TextTargetRectangle.Contains(point);
            }
            return false;
        }
        public override bool ReSetKeyPoints()
        {
            // Restores the anchor from the first key point; when there are none it returns false
            // and leaves the anchor unchanged.
            if (KeyPoints.Count > 0)
            {
                _lineStart = KeyPoints[0];
                return true;
            }
            return false;
        }
    }
}
