using System;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table.BaseModel;
using Weldalio.UI;

namespace Weldalio.Interface
{
    /// <summary>
    /// The paint grids' shared cell drawing (002's and 108's header, drag and row visuals): one cell's
    /// text drawn into a drawing context, aligned in its column and centred in its row. The row height
    /// that the grid's data provider last set is used where a caller gives none.
    /// </summary>
    public class GridVisualHelper
    {
        private const double TextPadding = 4;

        private Brush _headerBrush;

        public static GridVisualHelper Instance { get; } = new GridVisualHelper();

        public double CurRowHeight { get; set; } = 26;

        /// <summary>
        /// Draws the cell's text in the column [left, left + width) from top: left-, right- or
        /// centre-aligned (Auto: headers centred, numbers right, other text left). A header cell
        /// without its own colour takes the theme's header colour.
        /// </summary>
        public void DrawText(DrawingContext dc, IPaintGridCellModel cell, double left, ColumnAlignment alignment,
            double width, double top, bool isHeader, double rowHeight = double.NaN)
        {
            if (dc == null || cell == null || string.IsNullOrEmpty(cell.DisplayText))
            {
                return;
            }

            if (double.IsNaN(rowHeight))
            {
                rowHeight = CurRowHeight;
            }

            Brush brush = string.IsNullOrEmpty(cell.ForegroundBrushKey)
                ? (isHeader ? HeaderBrush : Theme.Brushes[BrushKeys.C1])
                : Theme.Brushes[cell.ForegroundBrushKey];
            FormattedText text = Theme.Fonts.MakeFormattedText(cell.DisplayText, brush, Theme.Fonts.Normal);
            text.MaxTextWidth = Math.Max(1, width - 2 * TextPadding);
            text.MaxLineCount = 1;
            text.Trimming = TextTrimming.CharacterEllipsis;

            if (alignment == ColumnAlignment.Auto)
            {
                alignment = isHeader ? ColumnAlignment.Center
                    : (double.IsNaN(cell.SourceData) ? ColumnAlignment.Left : ColumnAlignment.Right);
            }

            double x = alignment switch
            {
                ColumnAlignment.Right => left + width - TextPadding - text.Width,
                ColumnAlignment.Center => left + (width - text.Width) / 2,
                _ => left + TextPadding,
            };
            double y = top + (rowHeight - text.Height) / 2;
            dc.DrawText(text, new Point(Math.Round(x), Math.Round(y)));
        }

        /// <summary>The theme changed: the cached header colour is taken again from the new theme.</summary>
        public void HandleThemeColorChanged()
        {
            _headerBrush = Theme.Brushes[BrushKeys.C2];
        }

        private Brush HeaderBrush => _headerBrush ??= Theme.Brushes[BrushKeys.C2];
    }
}
