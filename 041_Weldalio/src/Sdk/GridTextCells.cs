using System;
using System.Windows;
using System.Windows.Media;

using Weldalio.Table.BaseModel;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The visual of the security grid's text cells: the bound CellData's background keys, then its text in its
    /// colour key on the column's side of the cell, inside the padding, trimmed with an ellipsis and underlined
    /// when the cell asks for it.
    /// </summary>
    public class CellTextSeries : BaseSeries
    {
        private bool IsDrawed;

        public CellTextSeries()
        {
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);
        }

        public void plot(CellData cell, ColumnAlignment alignment, Thickness padding, Rect rect)
        {
            bool has_text = cell != null && !string.IsNullOrEmpty(cell.value) && !string.IsNullOrEmpty(cell.foreground_key)
                && cell.foreground_key != BrushKeys.Transparent && rect.Width > padding.Left + padding.Right;
            bool has_background = cell?.background_key != null && cell.background_key.Exists(key => !string.IsNullOrEmpty(key) && key != BrushKeys.Transparent);
            if (!has_text && !has_background)
            {
                if (IsDrawed)
                {
                    RenderOpen().Close();
                    IsDrawed = false;
                }
                return;
            }

            var drawingContext = RenderOpen();
            if (has_background)
            {
                foreach (var key in cell.background_key)
                {
                    if (!string.IsNullOrEmpty(key) && key != BrushKeys.Transparent)
                        drawingContext.DrawRectangle(Theme.Brushes[key], null, rect);
                }
            }
            if (has_text)
            {
                var formattedText = Theme.Fonts.MakeFormattedText(cell.value, Theme.Brushes[cell.foreground_key], Theme.Fonts[FontKey]);
                formattedText.MaxTextHeight = Math.Max(1, rect.Height);
                formattedText.MaxTextWidth = rect.Width - padding.Left - padding.Right;
                formattedText.Trimming = TextTrimming.CharacterEllipsis;
                if (cell.isUnderline)
                    formattedText.SetTextDecorations(TextDecorations.Underline);
                double x;
                switch (alignment)
                {
                    case ColumnAlignment.Left:
                        x = padding.Left;
                        break;
                    case ColumnAlignment.Center:
                        x = (rect.Width - formattedText.Width) / 2;
                        break;
                    default:
                        x = rect.Width - padding.Right - formattedText.Width;
                        break;
                }
                drawingContext.DrawText(formattedText, new Point(Math.Max(padding.Left, x), (int)(rect.Height - formattedText.Height) / 2));
            }
            drawingContext.Close();
            IsDrawed = true;
        }
    }

    /// <summary>A text cell of the security grid: the bound CellData on the column's side, inside its padding.</summary>
    public class WeldalioGridCell : BaseGridCell
    {
        public static readonly DependencyProperty CellDataTextProperty = DependencyProperty.Register("CellDataText", typeof(CellData), typeof(WeldalioGridCell), new FrameworkPropertyMetadata(null, OnCellChanged));

        public static readonly DependencyProperty ColumnAlignmentProperty = DependencyProperty.Register("ColumnAlignment", typeof(ColumnAlignment), typeof(WeldalioGridCell), new FrameworkPropertyMetadata(ColumnAlignment.Right, OnCellChanged));

        public static readonly DependencyProperty CellPaddingProperty = DependencyProperty.Register("CellPadding", typeof(Thickness), typeof(WeldalioGridCell), new FrameworkPropertyMetadata(new Thickness(8, 0, 8, 0), OnCellChanged));

        public WeldalioGridCell()
        {
            _series = new CellTextSeries();
            AddVisualChild(_series);
            AddLogicalChild(_series);
            SizeChanged += (sender, e) => Replot();
        }

        public CellData CellDataText
        {
            get { return (CellData)GetValue(CellDataTextProperty); }
            set { SetValue(CellDataTextProperty, value); }
        }

        public ColumnAlignment ColumnAlignment
        {
            get { return (ColumnAlignment)GetValue(ColumnAlignmentProperty); }
            set { SetValue(ColumnAlignmentProperty, value); }
        }

        public Thickness CellPadding
        {
            get { return (Thickness)GetValue(CellPaddingProperty); }
            set { SetValue(CellPaddingProperty, value); }
        }

        protected override void Replot()
        {
            (_series as CellTextSeries).plot(CellDataText, ColumnAlignment, CellPadding, new Rect(0, 0, ActualWidth, ActualHeight));
        }

        internal static void OnCellChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as WeldalioGridCell)?.Replot();
        }
    }

    /// <summary>The grid's cell of a research-text (R) column: the text from the left.</summary>
    public class WeldalioRCell : WeldalioGridCell
    {
        public static readonly DependencyProperty CellRTextProperty = DependencyProperty.Register("CellRText", typeof(CellData), typeof(WeldalioRCell), new FrameworkPropertyMetadata(null, OnTextChanged));

        public WeldalioRCell()
        {
            ColumnAlignment = ColumnAlignment.Left;
        }

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as WeldalioGridCell).CellDataText = e.NewValue as CellData;
        }
    }

    /// <summary>The grid's cell of a JLR column (right under its right-aligned header).</summary>
    public class WeldalioGridJLRCell : WeldalioGridCell
    {
        public static readonly DependencyProperty CellJLRDataTextProperty = DependencyProperty.Register("CellJLRDataText", typeof(CellData), typeof(WeldalioGridJLRCell), new FrameworkPropertyMetadata(null, OnTextChanged));

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as WeldalioGridCell).CellDataText = e.NewValue as CellData;
        }
    }

    /// <summary>The grid's cell of a several-number (double array) column, right-aligned.</summary>
    public class IndexGridCell : WeldalioGridCell
    {
        public static readonly DependencyProperty CellDataIndexTextProperty = DependencyProperty.Register("CellDataIndexText", typeof(CellData), typeof(IndexGridCell), new FrameworkPropertyMetadata(null, OnTextChanged));

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as WeldalioGridCell).CellDataText = e.NewValue as CellData;
        }
    }
}
