/*
 * Draws one row of text items into this visual, replacing what it held before. Left-docked items
 * go in slots from left to right, each with an optional background block. The values of
 * right-docked items are joined into one right-aligned string that fits in the width left over. A
 * one-unit line is drawn along the bottom edge.
 */
namespace Weldalio.Widgets {
    using Weldalio.DataVisualization.Interface;
    using Weldalio.UI;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class RankPanelTextSeries : DrawingVisual 
    {
        public string FontKey { get; set; } = FontKeys.Normal;

        public RankPanelTextSeries()
        {
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);
        }

        public void plot(List<RankPanelItem> items, TextAlignment SeiresTextAlignment, Rect rect) {
            var rightItems = items.Where(p => p.DockType == Dock.Right);
            var leftItems = items.Where(p => p.DockType == Dock.Left);

            // An empty list or a rect of 6 units or less still opens and closes a context, which
            // clears the earlier drawing.
            if (items.Count <= 0 || rect.Width <= 6 || rect.Height <= 6)
            {
                this.RenderOpen().Close();
                return;
            }

            var dc = this.RenderOpen();

            int i = 0;
            double xoffset = 0;
            
            foreach(var item in leftItems)
            {
                // A NaN width fails this test, so such items are checked again once measured.
                // Items that do not fit are skipped rather than ending the loop.
                if (xoffset + item.Width >= rect.Width)  
                    continue;
                var width = item.Width; var backgroudBrush = Theme.Brushes[item.ForegroudKey]; 
                string itemValue = item.Value; 
                if (string.IsNullOrEmpty(itemValue) && !string.IsNullOrEmpty(item.ContentKey))
                    itemValue = Theme.Strings[item.ContentKey];

                var text = Theme.Fonts.MakeFormattedText(itemValue, backgroudBrush, Theme.Fonts[item.FontSize]);
                text.TextAlignment = SeiresTextAlignment;

                // An automatic slot is the measured width plus 12, so 40-unit text takes 52 units.
                if (double.IsNaN(width))
                    width = text.Width + 12;
                if (xoffset + width >= rect.Width)
                    continue;
                
                text.MaxTextWidth = width - 4;
                // The cast truncates before halving: height 24 with text 15 gives 9 / 2 = 4.
                int yOffset = (int)(rect.Height - text.Height) / 2;
                if (!string.IsNullOrEmpty(item.BackgroudKey))
                {
                    var midBrush = Theme.Brushes[item.BackgroudKey];
                    // The background is 2 narrower and 1 shorter than the slot, leaving a gap
                    // between neighbours.
                    var rt = new Rect(new Point(xoffset, rect.Top), new Size(width - 2, rect.Height - 1));
                    dc.DrawRectangle(midBrush, null, rt);
                }
                dc.DrawText(text, new Point(xoffset + (text.TextAlignment == TextAlignment.Left ? 6 : 0), yOffset));

                xoffset += width;
                i++;
            }

            if (rightItems != null && rightItems.Any()) 
            {
                double remindValue = rect.Width - xoffset;

                string _s = string.Empty;
                var brush = Theme.Brushes[BrushKeys.Gray8];
                foreach (var item in rightItems) 
                {
                    // Values are joined greedily with two spaces, and the first overflow drops all
                    // later items.
                    var nexts = (_s + "  " + item.Value).TrimStart();
                    var itemValue = Theme.Fonts.MakeFormattedText(nexts, brush, Theme.Fonts[item.FontSize]);
                    if (remindValue - itemValue.Width < 0) 
                        break;
                    _s = nexts;
                }
                
                FormattedText maxText = Theme.Fonts.MakeFormattedText(_s, brush, Theme.Fonts[rightItems.First()?.FontSize ?? FontKeys.Normal]);
                maxText.TextAlignment = TextAlignment.Right;
                int _yOffsetMax = (int)(rect.Height - maxText.Height) / 2;
                // With right alignment, this point is the text's right edge, 6 units in from the
                // edge.
                dc.DrawText(maxText, new Point(rect.Width - 6, _yOffsetMax));
            }

            var pen = Theme.Pens.MakePen(BrushKeys.L1, 1, null);
            dc.DrawLine(pen, new(0, rect.Height.fix_delta_value()), new(rect.Width.fix_delta_value(), rect.Height.fix_delta_value()));
            dc.Close();
        }
    }
}
