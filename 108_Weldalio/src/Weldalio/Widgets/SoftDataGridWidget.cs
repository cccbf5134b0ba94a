using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The soft data grid (WidgetKeys.SoftDataGrid), the history table of 076's limit-up review. It shows
    /// the rows set through ISoftDataGridDataSettable in a plain grid: one column for each
    /// SoftDataGridColumnObject key of the first row, in their order, each header with its note from
    /// Annotation as its tooltip; the cells' text and colour come from SoftDataGridTypeValue. Choosing a
    /// row raises RequseStockDate with the row's key as the date text.
    /// </summary>
    public class SoftDataGridWidget : Widget, ISoftDataGridDataSettable
    {
        private readonly DataGrid _grid = new DataGrid();
        private readonly SoftDataGridColorConvert _color_convert = new SoftDataGridColorConvert();
        private Dictionary<string, string> _annotation = new Dictionary<string, string>();
        private string _head_font_size;

        public event RequseStockDateEventHandler RequseStockDate;

        public SoftDataGridWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            _grid.IsReadOnly = true;
            _grid.AutoGenerateColumns = false;
            _grid.CanUserSortColumns = false;
            _grid.CanUserReorderColumns = false;
            _grid.SelectionMode = DataGridSelectionMode.Single;
            _grid.SelectionUnit = DataGridSelectionUnit.FullRow;
            _grid.HeadersVisibility = DataGridHeadersVisibility.Column;
            _grid.Background = Brushes.Transparent;
            _grid.RowBackground = Brushes.Transparent;
            _grid.SelectionChanged += (sender, e) =>
            {
                if (_grid.SelectedItem is SoftDataGridRow row)
                    RequseStockDate?.Invoke(row.Date);
            };
            SetBackgroundKey(ModuleBackgroundKey);
            Child = _grid;
        }

        /// <summary>
        /// The columns' notes by header text; a header without one has no tooltip.
        /// </summary>
        public Dictionary<string, string> Annotation
        {
            set { _annotation = value ?? new Dictionary<string, string>(); }
        }

        /// <summary>
        /// The font size key of the headers, applied when the rows are next set.
        /// </summary>
        public string HeadFontSize
        {
            set { _head_font_size = value; }
        }

        /// <summary>
        /// Replaces the shown columns and rows.
        /// </summary>
        public Dictionary<object, Dictionary<SoftDataGridColumnObject, SoftDataGridDataObject>> SoftDataGridData
        {
            set
            {
                _grid.ItemsSource = null;
                _grid.Columns.Clear();
                if (value == null || value.Count == 0)
                    return;
                List<SoftDataGridColumnObject> columns = value.Values.First().Keys.ToList();
                for (int i = 0; i < columns.Count; i++)
                    _grid.Columns.Add(MakeColumn(columns[i], i));
                _grid.ItemsSource = value.Select(pair => new SoftDataGridRow(pair.Key, pair.Value.Values)).ToList();
            }
        }

        private DataGridTextColumn MakeColumn(SoftDataGridColumnObject column, int index)
        {
            TextBlock header = new TextBlock { Text = column.Cloumnheadername };
            if (_annotation.TryGetValue(column.Cloumnheadername, out string note) && !string.IsNullOrEmpty(note))
                header.ToolTip = note;
            if (_head_font_size != null)
                header.SetFontSizeKey(_head_font_size);
            Style cell_style = new Style(typeof(TextBlock));
            cell_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, column.Alignment));
            cell_style.Setters.Add(new Setter(TextBlock.ForegroundProperty,
                new Binding("Values[" + index + "]") { Converter = _color_convert }));
            return new DataGridTextColumn
            {
                Header = header,
                Width = new DataGridLength(column.Width),
                Binding = new Binding("Texts[" + index + "]"),
                ElementStyle = cell_style,
            };
        }

        /// <summary>
        /// One shown row: its key as the date text, and its cells in column order.
        /// </summary>
        internal sealed class SoftDataGridRow
        {
            public SoftDataGridRow(object key, IEnumerable<SoftDataGridDataObject> cells)
            {
                Date = Convert.ToString(key);
                Values = cells.Select(cell => new SoftDataGridTypeValue(cell)).ToArray();
                Texts = Values.Select(cell => cell.ToString()).ToArray();
            }

            public string Date { get; }

            public SoftDataGridTypeValue[] Values { get; }

            public string[] Texts { get; }
        }
    }
}
