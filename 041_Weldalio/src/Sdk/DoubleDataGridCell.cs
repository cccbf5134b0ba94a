/*
 *  Table Value Display Element, that contains percentage and value
 */

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Shows a table cell as one line of text: a percentage run in a caller-chosen color, followed
    /// by a count run in gray and in parentheses. Assigning a CellData through the dependency
    /// property triggers a change callback. That callback passes the value, brush key and optional
    /// extra value into FreshTextBlock, which rewrites both runs. FreshTextBlock is public, so
    /// callers can also refresh the runs directly.
    /// </summary>
    public class DoubleDataGridCell : TextBlock
    {
        public static DependencyProperty CellDataTextProperty;

        static DoubleDataGridCell()
        {
            // The default value is itself a CellData, so the first assignment already sees an old
            // CellData and writes text instead of clearing.
            CellDataTextProperty = DependencyProperty.Register("CodeCellDataText", typeof(CellData), typeof(DoubleDataGridCell), new FrameworkPropertyMetadata(new CellData("", BrushKeys.Transparent), FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnCellDataTextPropertyChanged)));
        }

        private Run Percentage = new Run();
        private Run Count = new Run();

        public DoubleDataGridCell()
        {
            // Adding Percentage before Count sets the order in which the two runs appear.
            Inlines.Add(Percentage);
            Inlines.Add(Count);
            this.Margin = new Thickness { Left = 0, Top = 0, Right = 10, Bottom = 0 };
        }

        public CellData CellCodeDataText
        {
            get { return (CellData)GetValue(CellDataTextProperty); }
            set { SetValue(CellDataTextProperty, value); }
        }

        public void FreshTextBlock(string perc, string brushkey, string count)
        {
            Percentage.Text = perc;
            Percentage.SetForegroundKey(brushkey);
            // A null or empty count is passed through unchanged, so no empty brackets appear,
            // while "12" becomes "(12)".
            Count.Text = string.IsNullOrEmpty(count) ? count : "(" + count + ")";
            Count.SetForegroundKey(BrushKeys.Gray9);
        }

        /// <summary>
        /// Objects of other types are ignored, and a null or non-CellData new value leaves the
        /// current text as it is.
        /// </summary>
        private static void OnCellDataTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var tbox = obj as DoubleDataGridCell;
            if (tbox != null)
            {
                var casting = e.NewValue as CellData;
                if (casting != null)
                {
                    // Text is only written when a previous CellData exists, with no count when the
                    // extra part is missing; otherwise the cell is cleared.
                    if (e.OldValue is CellData)
                    {
                        tbox.FreshTextBlock(casting.value, casting.foreground_key, casting.extra != null ? casting.extra.value : string.Empty);
                    }
                    else
                    {
                        tbox.FreshTextBlock(string.Empty, BrushKeys.DataUnchanged, string.Empty);
                    }
                }
            }
        }
    }
}
