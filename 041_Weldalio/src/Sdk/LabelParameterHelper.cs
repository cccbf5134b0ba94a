/*
 * Computes where chart labels are drawn. GetBackgroundRect sizes a 20-pixel-high background
 * rectangle just outside the plot area, on the left or right edge at the mouse height. It then
 * picks the largest font of the chosen size class that fits and centers the text in it.
 * GetLatestPriceOffsetY moves a y position away from the top and bottom of the plot area by
 * margins that depend on which labels are visible.
 */
using System.Windows;
using System.Windows.Media;

using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    public class LabelParameterHelper
    {
        /// <summary>
        /// 小标签宽度
        /// </summary>
        public const double SMALLWIDTH = 43;
        /// <summary>
        /// 中标签宽度
        /// </summary>
        public const double MIDDLEWIDTH = 48;
        /// <summary>
        /// 大标签宽度
        /// </summary>
        public const double BIGWIDTH = 53;
        /// <summary>
        /// 标签高度的一半
        /// </summary>
        public const double HALFHEIGHT = 10;
        /// <summary>
        /// 标签高度
        /// </summary>
        public const double RectHeight = 22;
        /// <summary>
        /// 小标签横坐标偏移量
        /// </summary>
        public const double XOFFSET1 = 1;
        public const double XOFFSET2 = 2;

        /// <summary>
        /// labelSize 0 uses SMALLWIDTH and the Smaller font, 1 uses MIDDLEWIDTH and Small, and any
        /// other value uses BIGWIDTH and Normal. Each step down to a smaller font happens only
        /// while the text is wider than the rectangle less 2. The height is 2 × HALFHEIGHT = 20,
        /// not RectHeight.
        /// </summary>
        public static void GetBackgroundRect(string text, bool showOnLeftSide, int labelSize, double plotAreaLeft, double plotAreaRight, double mouseY, out Rect backRect, out Point textPint, out FormattedText formattedText)
        {
            double leftX = plotAreaLeft;
            double rightX = plotAreaRight;
            if (labelSize == 0)
            {
                if (showOnLeftSide)
                {
                    // Rect normalizes its two corners, so the left-side box spans from
                    // plotAreaLeft − 43 to plotAreaLeft, outside the plot area.
                    backRect = new Rect(new Point(leftX, mouseY - HALFHEIGHT), new Point(leftX - SMALLWIDTH, mouseY + HALFHEIGHT));
                }
                else
                {
                    // Example: plotAreaRight 500 and mouseY 100 give a box from (500,90) to
                    // (543,110). Text up to 41 wide keeps the Smaller font.
                    backRect = new Rect(new Point(rightX, mouseY - HALFHEIGHT), new Point(rightX + SMALLWIDTH, mouseY + HALFHEIGHT));
                }
                formattedText = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smaller]);
                if (formattedText.Width > backRect.Width - 2)
                {
                    // The smallest font of the class is kept even if the text still does not fit.
                    // The centering below then gives a negative offset, and the text spills past
                    // both sides of the box.
                    formattedText = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smallest]);
                }
            }
            else if (labelSize == 1)
            {
                if (showOnLeftSide)
                {
                    backRect = new Rect(new Point(leftX, mouseY - HALFHEIGHT), new Point(leftX - MIDDLEWIDTH, mouseY + HALFHEIGHT));
                }
                else
                {
                    backRect = new Rect(new Point(rightX, mouseY - HALFHEIGHT), new Point(rightX + MIDDLEWIDTH, mouseY + HALFHEIGHT));
                }
                formattedText = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Small]);
                if (formattedText.Width > backRect.Width - 2)
                {
                    formattedText = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smaller]);
                }
                if (formattedText.Width > backRect.Width - 2)
                {
                    formattedText = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smallest]);
                }
            }
            else
            {
                if (showOnLeftSide)
                {
                    backRect = new Rect(new Point(leftX, mouseY - HALFHEIGHT), new Point(leftX - BIGWIDTH, mouseY + HALFHEIGHT));
                }
                else
                {
                    backRect = new Rect(new Point(rightX, mouseY - HALFHEIGHT), new Point(rightX + BIGWIDTH, mouseY + HALFHEIGHT));
                }
                formattedText = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Normal]);
                if (formattedText.Width > backRect.Width - 2)
                {
                    formattedText = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Small]);
                }
                if (formattedText.Width > backRect.Width - 2)
                {
                    formattedText = ChartHelpers.GetFormattedText(text, Theme.Brushes[BrushKeys.C1], Theme.Fonts[FontKeys.Smaller]);
                }
            }
            // Centers the text in the box. With the 43-wide box above and text 35 wide, x = 500 +
            // (43 − 35)/2 = 504.
            textPint = new Point(backRect.X + (backRect.Width - formattedText.Width) / 2, backRect.Y + (backRect.Height - formattedText.Height) / 2);
        }

        /// <summary>
        /// Returns baseY unchanged when it is at least 30 below the top and 50 above the bottom,
        /// and otherwise clamps it. The top check runs first and returns at once, so the top margin
        /// wins when the area is too short for both. Margins as (top, bottom without countdown,
        /// bottom with countdown): latest and buy/sell 30, 30, 50; latest only 10, 10, 30; buy/sell
        /// only 20, 20, 40; neither 10 and 10 with countdown, otherwise no change.
        /// </summary>
        public static double GetLatestPriceOffsetY(double baseY, Rect plotArea, bool latestVisbile, bool buySellVisible, bool countDownVisible)
        {
            if (baseY - plotArea.Top >= 30 && plotArea.Bottom - baseY >= 50)
            {
                return baseY;
            }

            if (latestVisbile)
            {
                if (buySellVisible)
                {
                    if (baseY - plotArea.Top < 30)
                    {
                        baseY = plotArea.Top + 30;
                        return baseY;
                    }
                    else
                    {
                        if (countDownVisible)
                        {
                            // Example: Top 0, Bottom 200, baseY 170 with all three visible. The
                            // gap 200 − 170 = 30 fails the first check and the top is fine, so 30
                            // < 50 moves it to 150; without countdown, 30 is not below 30 and 170
                            // is kept.
                            if (plotArea.Bottom - baseY < 50)
                            {
                                baseY = plotArea.Bottom - 50;
                            }
                        }
                        else
                        {
                            if (plotArea.Bottom - baseY < 30)
                            {
                                baseY = plotArea.Bottom - 30;
                            }
                        }
                        return baseY;
                    }
                }
                else
                {
                    // Without buy/sell, only half a label height (10) is kept free at the top.
                    if (baseY - plotArea.Top < HALFHEIGHT)
                    {
                        baseY = plotArea.Top + HALFHEIGHT;
                        return baseY;
                    }
                    else
                    {
                        if (countDownVisible)
                        {
                            if (plotArea.Bottom - baseY < 30)
                            {
                                baseY = plotArea.Bottom - 30;
                            }
                        }
                        else
                        {
                            if (plotArea.Bottom - baseY < HALFHEIGHT)
                            {
                                baseY = plotArea.Bottom - HALFHEIGHT;
                            }
                        }
                        return baseY;
                    }
                }
            }
            else
            {
                if (buySellVisible)
                {
                    // Without the latest label, the buy/sell margins shrink to 20 at the top and
                    // 20 or 40 at the bottom.
                    if (baseY - plotArea.Top < 20)
                    {
                        baseY = plotArea.Top + 20;
                        return baseY;
                    }
                    else
                    {
                        if (countDownVisible)
                        {
                            if (plotArea.Bottom - baseY < 40)
                            {
                                baseY = plotArea.Bottom - 40;
                            }
                        }
                        else
                        {
                            if (plotArea.Bottom - baseY < 20)
                            {
                                baseY = plotArea.Bottom - 20;
                            }
                        }
                        return baseY;
                    }
                }
                else
                {
                    if (countDownVisible)
                    {
                        if (baseY - plotArea.Top < HALFHEIGHT)
                        {
                            baseY = plotArea.Top + HALFHEIGHT;
                            return baseY;
                        }

                        if (plotArea.Bottom - baseY < HALFHEIGHT)
                        {
                            baseY = plotArea.Bottom - HALFHEIGHT;
                        }
                    }
                    // With neither latest nor buy/sell visible and no countdown, baseY passes
                    // through unchanged, even at the very edge.
                    return baseY;
                }
            }
        }
    }
}
