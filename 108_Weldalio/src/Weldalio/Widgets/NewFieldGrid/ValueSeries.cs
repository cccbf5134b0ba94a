/*
 * Draws the value half of the grid whose titles TitleSeries draws, using the same cell layout, but
 * right-aligns each value within its cell. Each item uses its own brush and can be underlined. For
 * example, with col=2, width=80 and a text width of 30, item 3 sits in column 1, row 1. Its x is
 * 80+80-30+8=138 and its y is height.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.NewFieldGrid
{
    internal class ValueSeries : DrawingVisual, IDrawingBoardSettable
    {
        public int DefaultSpacing { get; set; } = 8;
        public int ColumnCount
        {
            get;
            set;
        }
        public ValueSeries()
        {
            SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);
            SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.Aliased);

        }
        public void Replot(List<DrawingBoardItem> items, int col, double width, double height, string fontkey)
        {
            if (items == null || items.Count == 0 || double.IsNaN(width) || width <= 0 || items.All(item => item.value == null))
            {
                // When no item has a value, or the size is unusable, the visual is cleared by
                // rendering nothing.
                using (var context = RenderOpen()) { };
                return;
            }
            var context1 = RenderOpen();
            var index = 0;
            foreach (var item in items)
            {
                // An empty value still uses up its cell, so later values stay lined up with their
                // titles.
                if (string.IsNullOrEmpty(item.value))
                {
                    index++;
                    continue;
                }
                var line = index % col;
                var y = index / col * height;
                var brush = Theme.Brushes[item.brush];
                var txt = Theme.Fonts.MakeFormattedText(item.value, brush, Theme.Fonts[fontkey]);
                if (item.isUnderline)
                {
                    Theme.Fonts.SetTextDecorations(txt);
                }
                var x = line == 0 ? line * width + width - txt.Width : (line * width + width - txt.Width + line * DefaultSpacing);
                context1.DrawText(txt, new Point(x, y));
                index++;
            }
            context1.Close();

        }
    }
}
