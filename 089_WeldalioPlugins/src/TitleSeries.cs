/*
 * Draws a grid of localized title labels into a DrawingVisual. Item i goes in column i % col and
 * row i / col, with a fixed gap between columns, using the theme brush Brush.C2 and the given font
 * key. Each Replot replaces the previous drawing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    class TitleSeries : DrawingVisual, Weldalio.Sdk.IDrawingBoardSettable
    {

        /// <summary>
        /// 默认间距
        /// </summary>
        public int DefaultSpacing { get; set; } = 8;

        public TitleSeries()
        {
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);
        }
        public void Replot(List<DrawingBoardItem> items, int col, double width, double height, string fontkey)
        {
            // Opening and closing without drawing clears the old content.
            if (items==null || items.Count ==0 || double.IsNaN(width) || width <= 0)
            {
                RenderOpen().Close();
                return;
            }
            var dc = RenderOpen();
            int i = 0;
            foreach (var item in items)
            {
                // col must be above 0. Example with col 2, width 100 and spacing 8: item 3 lands
                // at r = 1, x = 100+8 = 108, y = height.
                int r = i % col;
                double x = r == 0 ? r * width : r * width + r * DefaultSpacing;
                double y = (i / col) * height;
                var brush = Weldalio.UI.Theme.Brushes["Brush.C2"];

                var text = Weldalio.UI.Theme.Fonts.MakeFormattedText(Weldalio.UI.Theme.Languages.GetCurrentLanguageText(item.Title, true), brush, Weldalio.UI.Theme.Fonts[fontkey]);
                dc.DrawText(text, new Point(x, y));
                i++;
            }

            dc.Close();
        }

        public int ColumnCount { get; set; }
    }
}
