/*
 * Draws one line of text into this series' visual, trimmed with an ellipsis and vertically
 * centred. "STR" text is left-aligned and any other type is right-aligned between the paddings. An
 * IsDrawed flag lets an unusable call clear earlier content only when something was drawn.
 */
using System.Windows;
using System.Windows.Media;

using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.Table.BaseModel;

using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 可以处理单行文本的对象
    /// </summary>
    public class WencaiTextSeries : BaseSeries
    {
        public double LeftPadding = 8;
        public double RightPadding = 8;
        public ColumnAlignment Alignment = ColumnAlignment.Left;
        /// <summary>
        /// Records whether the visual currently holds text, so repeated empty calls skip reopening
        /// it.
        /// </summary>
        private bool IsDrawed;

        public WencaiTextSeries()
        {
            // Display formatting with aliased rendering keeps the text pixel-aligned and sharp.
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);
        }

        public void plot(string text, string type, string ForegroudKey, Rect rect)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(ForegroudKey) || ForegroudKey == BrushKeys.Transparent || rect.Width <= 6)
            {
                if (IsDrawed)
                {
                    // An empty render pass replaces the text the previous call drew.
                    RenderOpen().Close();
                    IsDrawed = false;
                }

                return;
            }

            var drawingContext = RenderOpen();

            var foreground = Theme.Brushes[ForegroudKey];
            var formattedText = Theme.Fonts.MakeFormattedText(text, foreground, Theme.Fonts[FontKey]);
            formattedText.MaxTextHeight = rect.Height;
            formattedText.Trimming = TextTrimming.CharacterEllipsis;
            // The cast applies to the difference before the integer division: height 24 and text
            // height 15 give 9 / 2 = 4.
            var offsetY = (int)(rect.Height - formattedText.Height) / 2;
            formattedText.MaxTextWidth = Math.Max(0, rect.Width - LeftPadding - RightPadding);
            if (type == "STR")
            {
                // Left-aligned text never starts closer than 8 px to the left edge, even if
                // LeftPadding is smaller.
                drawingContext.DrawText(formattedText, new Point(Math.Max(LeftPadding, 8), offsetY));
            }
            else {
                // Non-"STR" text is right-aligned within the padded width. It draws offset by
                // LeftPadding, so RightPadding is the right margin.
                drawingContext.DrawText(formattedText, new Point(LeftPadding + formattedText.MaxTextWidth - formattedText.Width, offsetY));
            }

            drawingContext.Close();
            IsDrawed = true;
        }
    }
}
