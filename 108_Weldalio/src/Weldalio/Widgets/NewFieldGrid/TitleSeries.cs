/*
 * Draws a grid of left-aligned, localized titles into a single DrawingVisual, each item filling
 * one cell. Items fill rows left to right, col cells per row. Each row is height tall, and each
 * column is width wide plus DefaultSpacing after the first. With col=3, width=100 and spacing 8,
 * item 4 sits in column 1, row 1, at x=108 and y=height. col must be nonzero, or the modulo
 * throws.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace Weldalio.Widgets.NewFieldGrid
{
    internal class TitleSeries : DrawingVisual, IDrawingBoardSettable
    {
        public int DefaultSpacing { get; set; } = 8;
        public TitleSeries()
        {
           
            SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Display);
            SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.Aliased);
            
        }
        public void Replot(List<DrawingBoardItem> items, int col, double width, double height, string fontkey)
        {
            if (items == null || items.Count == 0 || double.IsNaN(width) || width <= 0)
            {
                // Opening and closing an empty context clears whatever was drawn before.
                using (var context = RenderOpen()) { };
                return;
            }
            var context1 = RenderOpen();
            var index = 0;
            foreach (var item in items)
            {

                var line = index % col;
                var x = line == 0 ? line * width : (line * width + line * DefaultSpacing);
                var y = index / col * height;
                var brush = Theme.Brushes[BrushKeys.C2];
                var txt = Theme.Fonts.MakeFormattedText(Theme.Languages.GetCurrentLanguageText(item.Title), brush, Theme.Fonts[fontkey]);
                context1.DrawText(txt,new Point(x, y));
                index++;
            }
            context1.Close();

        }

        public int ColumnCount
        {
            get;
            set;
        }
    }
}
