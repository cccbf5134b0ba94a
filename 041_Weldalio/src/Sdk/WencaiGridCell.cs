using Weldalio.Table.BaseModel;
using Weldalio.UI;
using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The grids' cell of an iwencai or Telsatix column: a WencaiTextSeries fed from the bound
    /// CellData. The grid sets the alignment from the field's value type (text left, numbers
    /// right) and the padding on that side; the series takes the text type "STR" for a left
    /// column.
    /// </summary>
    public class WencaiGridCell : BaseGridCell
    {
        public static readonly DependencyProperty WencaiTextProperty = DependencyProperty.Register("WencaiText", typeof(CellData), typeof(WencaiGridCell), new FrameworkPropertyMetadata(new CellData("", BrushKeys.Transparent), OnCellChanged));

        public static readonly DependencyProperty WemcaiColumnAlignmentProperty = DependencyProperty.Register("WemcaiColumnAlignment", typeof(ColumnAlignment), typeof(WencaiGridCell), new FrameworkPropertyMetadata(ColumnAlignment.Left, OnCellChanged));

        public static readonly DependencyProperty WencaiPaddingProperty = DependencyProperty.Register("WencaiPadding", typeof(Thickness), typeof(WencaiGridCell), new FrameworkPropertyMetadata(new Thickness(8, 0, 8, 0), OnCellChanged));

        public WencaiGridCell()
        {
            _series = new WencaiTextSeries();
            AddVisualChild(_series);
            AddLogicalChild(_series);
            SizeChanged += (sender, e) => Replot();
        }

        public CellData WencaiText
        {
            get { return (CellData)GetValue(WencaiTextProperty); }
            set { SetValue(WencaiTextProperty, value); }
        }

        public ColumnAlignment WemcaiColumnAlignment
        {
            get { return (ColumnAlignment)GetValue(WemcaiColumnAlignmentProperty); }
            set { SetValue(WemcaiColumnAlignmentProperty, value); }
        }

        public Thickness WencaiPadding
        {
            get { return (Thickness)GetValue(WencaiPaddingProperty); }
            set { SetValue(WencaiPaddingProperty, value); }
        }

        protected override void Replot()
        {
            var series = _series as WencaiTextSeries;
            series.Alignment = WemcaiColumnAlignment;
            series.LeftPadding = WencaiPadding.Left;
            series.RightPadding = WencaiPadding.Right;
            CellData cell = WencaiText;
            series.plot(cell?.value, WemcaiColumnAlignment == ColumnAlignment.Left ? "STR" : string.Empty, cell?.foreground_key, new Rect(0, 0, ActualWidth, ActualHeight));
        }

        private static void OnCellChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as WencaiGridCell)?.Replot();
        }
    }
}
