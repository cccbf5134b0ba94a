/*
 * Draws a row of text cells straight into a DrawingVisual. Each item gets Width pixels, laid out
 * left to right. Its text is right-aligned inside the cell, less TextPadding, and is centred
 * vertically. An item with a MaskKey also draws a 12x12 icon at the cell's right edge and shifts
 * its text 16px left. Each Plot call reopens the visual, so it redraws the whole row.
 */
using Weldalio.UI;
using Weldalio.DataVisualization.Interface;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    class NewDetailTradeSeries : DrawingVisual
    {
        public void Plot(List<NewDetailItem> items, Rect rect, bool isShowBorder)
        {
            // RenderOpen replaces whatever the visual held before, so the early return below
            // leaves it empty instead of showing the previous row.
            DrawingContext draw_cxt = this.RenderOpen();

            if (rect.Height <= 0)
            {
                draw_cxt.Close();
                return;
            }

            // panel_bottom - rect.Height is zero, so every y offset below is measured from the top
            // of the visual.
            double panel_bottom = rect.Height;

            int pos_index = 0;

            foreach(var item in items)
            {
                // An item with no width draws nothing and does not move the next item's position.
                if (item.Width <= 0)
                    continue;

                double suffixPadding = 0;
                if (!string.IsNullOrEmpty(item.MaskKey))
                {
                    suffixPadding = 16;
                    var image = Theme.Drawings[item.MaskKey];
                    // Example: pos_index 0, Width 100, TextPadding 4 and a rect height of 30 put
                    // the icon at x = 100 - 16 - 4 = 80 and y = (30 - 12) / 2 = 9.
                    draw_cxt.DrawImage(image, new Rect(
                        pos_index + item.Width - suffixPadding - item.TextPadding,
                        ChartHelpers.fix_delta_value(panel_bottom - rect.Height + (rect.Height - 12) / 2),
                        12, 12));
                }

                string key = FontKeys.Normal;
                if (!string.IsNullOrEmpty(item.FontKey))
                    key = item.FontKey;
                var formattedtext_left = Theme.Fonts.MakeFormattedText(item.Value, Theme.Brushes[item.ForegroundKey], Theme.Fonts[key]);
                double y = ChartHelpers.fix_delta_value(panel_bottom - rect.Height + (rect.Height - formattedtext_left.Height) / 2);
                // Example: text 30 wide in that same cell gives x = 100 - 30 - 16 - 4 = 50, so the
                // text ends at 80, where the icon starts.
                double x = pos_index + item.Width - formattedtext_left.Width - suffixPadding - item.TextPadding;
                draw_cxt.DrawText(formattedtext_left, new Point(x, y));

                // 下个项的位置
                pos_index += (int)item.Width;

                // This draws a top separator across the full rect width at y 0.5, which keeps the
                // 1px pen on a pixel row.
                if(isShowBorder)
                {
                    var pen = Theme.Pens.MakePen(BrushKeys.L1);
                    draw_cxt.DrawLine(pen, new Point(0, 0.5), new Point(rect.Width, 0.5));
                }
            }

            draw_cxt.Close();
        }
    }

    /// <summary>
    /// Holds one cell of the row. TextPadding defaults to 4, and an empty FontKey falls back to the
    /// normal font.
    /// </summary>
    public class NewDetailItem
    {
        /// <summary>
        /// label的值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 前景颜色
        /// </summary>
        public string ForegroundKey { get; set; }

        /// <summary>
        /// mask图标
        /// </summary>
        public string MaskKey { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 右边距
        /// </summary>
        public double TextPadding { get; set; } = 4;

        /// <summary>
        /// 文字字体
        /// </summary>
        public string FontKey { get; set; }
    }
}
