using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A data-grid cell drawn by one visual (its series) instead of a tree of controls. The grids
    /// set the font-size key per column (GridCellFontSizeKeyProperty); a change of key is handed to
    /// the series and draws it again.
    /// </summary>
    public abstract class BaseGridCell : Panel
    {
        public static readonly DependencyProperty GridCellFontSizeKeyProperty = DependencyProperty.Register("GridCellFontSizeKey", typeof(string), typeof(BaseGridCell), new FrameworkPropertyMetadata(FontKeys.Normal, OnGridCellFontSizeKeyChanged));

        /// <summary>The visual the cell draws into.</summary>
        public BaseSeries _series;

        protected BaseGridCell()
        {
            // A non-null background makes the whole cell hit-testable for the mouse.
            Background = Brushes.Transparent;
        }

        public string GridCellFontSizeKey
        {
            get { return (string)GetValue(GridCellFontSizeKeyProperty); }
            set { SetValue(GridCellFontSizeKeyProperty, value); }
        }

        /// <summary>Draws the cell's current data into its series.</summary>
        protected abstract void Replot();

        protected override int VisualChildrenCount
        {
            get { return _series == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return index == 0 ? _series : null;
        }

        private static void OnGridCellFontSizeKeyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is BaseGridCell cell && cell._series != null)
            {
                cell._series.FontKey = (string)e.NewValue ?? FontKeys.Normal;
                cell.Replot();
            }
        }
    }
}
