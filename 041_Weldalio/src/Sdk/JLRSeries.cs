/*
 * Draws a text value right-aligned in a cell, with an optional 15 px theme image near the right
 * edge; empty text clears the visual, but only if something was drawn.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalvoLin;
using Weldalio.Util;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    public class JLRSeries : DrawingVisual
    {
        public double LeftPadding = 8;
        public double RightPadding = 8;

        public double offset_y = 0;
        public bool isLeft = false;//所在布局判断，左边为特殊样式

        private bool IsDrawed;


        /// <summary>
        /// The usable text width is the rect width minus both paddings, and 20 less again when an
        /// image is drawn. The image sits 8 px from the right edge, vertically centred and raised
        /// by offset_y. Text is drawn only when isLeft is false, right-aligned so it ends at
        /// LeftPadding + maxTextWidth. Example: width 100 with an image gives 100-16-20=64, so text
        /// 30 px wide starts at x 42.
        /// </summary>
        public void plot(string text, string ImageKey, Rect rect)
        {
            if (string.IsNullOrEmpty(text))
            {
                if (IsDrawed)
                {
                    RenderOpen().Close();
                    IsDrawed = false;
                }
                return;
            }

            DrawingContext drawingContext = RenderOpen();

            double maxTextWidth = rect.Width - this.LeftPadding - this.RightPadding;

            if (!string.IsNullOrEmpty(ImageKey))
            {
                DrawingImage imageDrawing = Theme.Drawings[ImageKey];
                drawingContext.DrawImage(imageDrawing, new Rect(rect.Width - 15 - 8, (int)(rect.Height - 15) / 2 - offset_y, 15, 15));
                maxTextWidth -= 20;
            }

            if (maxTextWidth > 0)
            {
                Brush textForeground = Theme.Brushes[BrushKeys.DataFieldValue];
                FormattedText formattedText = Theme.Fonts.MakeFormattedText(text, textForeground, Theme.Fonts[FontKeys.Normal]);
                formattedText.MaxTextWidth = System.Math.Max(0, maxTextWidth);
                formattedText.MaxTextHeight = rect.Height;

                int yPosition = (int)((rect.Height - formattedText.Height) / 2);

                //栏位样式放在两侧
                if (!this.isLeft)
                {
                    drawingContext.DrawText(formattedText, new Point(LeftPadding + (maxTextWidth - formattedText.Width), yPosition));
                }
            }

            drawingContext.Close();
            IsDrawed = true;
        }
    }
}
