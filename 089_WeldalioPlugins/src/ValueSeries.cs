/*
 * Draws value text right-aligned in the same cell grid as TitleSeries, each value in its own theme
 * brush and optionally underlined. For items with tooltip text it records the drawn bounds, so
 * ToolTipsContent can map a point back to that text. Each Replot replaces the previous drawing and
 * tooltip data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Plugins
{
     class ValueSeries : DrawingVisual,Weldalio.Sdk.IDrawingBoardSettable
    {

        /// <summary>
        /// 默认间距
        /// </summary>
        public int DefaultSpacing { get; set; } = 8;
        public ValueSeries()
        {
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);
        }
        /// <summary>
        /// Parallel lists: entry i of the rectangles matches entry i of the tooltips.
        /// </summary>
        List<Rect> _toolTipRects = new List<Rect>();
        List<string> _toolTipsList = new List<string>();
        public void Replot(List<DrawingBoardItem> items, int col, double width, double height, string fontkey)
        {
            // Cleared first, so stale tooltips never survive, even on the early return.
            _toolTipRects.Clear();
            _toolTipsList.Clear();
            // An empty list, no width, or every value null clears the previous drawing.
            if (items == null || items.Count == 0 || double.IsNaN(width) || width <= 0 || items.All(item=>item.value == null))
            {
                RenderOpen().Close();
                return;
            }
            var dc = RenderOpen();
            int i = 0;
            foreach (var item in items)
            {
                // An empty value still uses its slot, keeping later values under their matching
                // titles.
                if (string.IsNullOrEmpty(item.value))
                {
                    i++;
                    continue;
                }
                int r = i % col;
                double y = (i / col) * height;
                var brush = Weldalio.UI.Theme.Brushes[item.brush];

                var text = Weldalio.UI.Theme.Fonts.MakeFormattedText(item.value, brush, Weldalio.UI.Theme.Fonts[fontkey]);
                if (item.isUnderline)
                {
                    Weldalio.UI.Theme.Fonts.SetTextDecorations(text);
                }
                // Right-aligns within the cell: width 100, text width 30 and r = 1 with spacing 8
                // give x = 100+100-30+8 = 178.
                double x = r == 0 ? r * width + width - text.Width : r * width + width - text.Width + r * DefaultSpacing;
                if (!string.IsNullOrEmpty(item.tooltips))
                {
                    // Only values with tooltip text get a hit area, sized to the drawn text.
                    _toolTipRects.Add(new Rect(x, y, text.Width, text.Height));
                    _toolTipsList.Add(item.tooltips);
                }
                dc.DrawText(text, new Point(x, y));
                i++;
            }

            dc.Close();
        }

        /// <summary>
        /// 根据坐标获取对应的状态栏文本
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public string ToolTipsContent(Point p)
        {
            // The first rectangle containing the point wins. If none does, or the lists are empty
            // or uneven, the result is null.
            if (_toolTipsList.Count == _toolTipRects.Count && _toolTipRects.Count > 0)
            {
                for (int i = 0; i < _toolTipRects.Count; i++)
                {
                    if (_toolTipRects[i].Contains(p))
                    {
                        return _toolTipsList[i];
                    }
                }
            }
            return null;
        }

        public int ColumnCount { get; set; }
    }
}
