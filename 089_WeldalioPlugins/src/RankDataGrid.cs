/*
 * Shows a window of a ranking in a fixed-height WPF DataGrid without using the grid's own
 * scrolling. Init rebuilds the backing RankDataTable from the given columns, then builds a grid
 * bound to that table's DefaultView, and column generation styles each RankDataColumn. On resize
 * the table is padded or trimmed to exactly the rows that fit, and RefreshUIHandle asks the
 * subscriber to fill them. Arrow keys and the wheel move the selection inside the window and, at
 * its edges, raise RefreshUIHandle with a start index shifted by one; clicks are forwarded as
 * selection events.
 */
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;

using System.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;

using System.Linq;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 跳动排行榜UI类
    /// </summary>
    internal class RankDataGrid : UserControl
    {
        private DataGrid _dataGrid;

        private const Int32 ROW_HEIGHT = 24;

        /// <summary>
        /// These are column names compared against the generated property name: the code column
        /// gets code formatting and the price column a wider right margin.
        /// </summary>
        public const String SecurityCode = "SecurityCode";

        public const String SecurityPrice = "SecurityPrice";

        /// <summary>
        /// The number of rows that fit in the grid, set only in DataGrid_SizeChanged and sent in
        /// every RefreshEventArgs.
        /// </summary>
        public Int32 RowCount { get; private set; }

        public event EventHandler<RefreshEventArgs> RefreshUIHandle;

        public event EventHandler<SelectedInfoArgs> SelectedChangedHandle;

        public event EventHandler<SelectedInfoArgs> DoubleClickHandle;

        /// <summary>
        /// The start offset sent in RefreshEventArgs; the key and wheel handlers propose this value
        /// plus or minus one but never assign it themselves.
        /// </summary>
        public Int32 BeginRowIndex { get; set; }

        private DataTable _dataTable = new RankDataTable();
        public DataTable Init(IEnumerable<RankDataColumn> dataColumns)
        {
            BeginRowIndex = 0;

            // The table must be rebuilt before the grid, because the binding made in InitDataGrid
            // captures whichever _dataTable instance exists at that moment.
            DataTable dataTable = InitDataTable(dataColumns);
            InitDataGrid();

            _dataGrid.PreviewKeyDown += new KeyEventHandler(RankDataGrid_PreviewKeyDown);
            _dataGrid.PreviewMouseWheel += new MouseWheelEventHandler(RankDataGrid_PreviewMouseWheel);
            _dataGrid.MouseDoubleClick += new MouseButtonEventHandler(RankDataGrid_MouseDoubleClick);
            _dataGrid.MouseLeftButtonUp += new MouseButtonEventHandler(RankDataGrid_MouseLeftButtonUp);

            Content = _dataGrid;

            return dataTable;
        }

        private DataTable InitDataTable(IEnumerable<RankDataColumn> dataColumns)
        {
            // Clearing the old table's columns detaches them, so the same RankDataColumn objects
            // can be added to the new table; ADO.NET rejects a column that still belongs to
            // another table.
            if (_dataTable != null)
            {
                _dataTable.Rows.Clear();
                _dataTable.Columns.Clear();
                _dataTable.Dispose();
            }

            _dataTable = new RankDataTable();
            foreach (RankDataColumn dataColumn in dataColumns)
                _dataTable.Columns.Add(dataColumn);

            return _dataTable;
        }

        private void InitDataGrid()
        {
            _dataGrid = new DataGrid();

            _dataGrid.IsReadOnly = true;
            _dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            _dataGrid.AutoGenerateColumns = true;
            _dataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
            _dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.Horizontal;
            _dataGrid.SelectionMode = DataGridSelectionMode.Single;
            // Scrollbars are hidden and virtualization is off because the table holds only as many
            // rows as fit; moving through the ranking is done by raising RefreshUIHandle with a
            // new start index.
            _dataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _dataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _dataGrid.EnableRowVirtualization = false;
            _dataGrid.EnableColumnVirtualization = false;

            //绑定表
            _dataGrid.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding
            {
                Source = _dataTable,
                Path = new PropertyPath(nameof(_dataTable.DefaultView)),
                IsAsync = true
            });

            _dataGrid.SizeChanged += new SizeChangedEventHandler(DataGrid_SizeChanged);
            _dataGrid.AutoGeneratingColumn += new EventHandler<DataGridAutoGeneratingColumnEventArgs>(DataGrid_AutoGeneratingColumn);
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Columns missing from the table, or not of type RankDataColumn, keep the grid's
            // default generated column.
            if (!_dataTable.Columns.Contains(e.PropertyName))
                return;

            if (!(_dataTable.Columns[e.PropertyName] is RankDataColumn dataColumn))
            {
                return;
            }

            DataGridTextColumn textColumn = new DataGridTextColumn();
            Style cellStyle = Theme.MakeCellStyleCopy();

            Style elementStyle = new Style(typeof(TextBlock));

            //设置Binding值
            Binding binding = new Binding(dataColumn.ColumnName);
            // The code column's text is parsed as a security and shown as its code, while other
            // columns show the raw value.
            binding.Converter = new SummaryRankTextConvert() { ConvertType = e.PropertyName == SecurityCode ? SummaryRankConvertType.SecurityCode : SummaryRankConvertType.General };

            textColumn.Binding = binding;
            textColumn.Width = dataColumn.Width;
            textColumn.Visibility = dataColumn.Visibility;

            elementStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
            elementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, dataColumn.TextAlignment));
            Thickness thickness = e.PropertyName == SecurityPrice ? new Thickness(0, 0, 4, 0) : new Thickness(0, 0, 2, 0);
            elementStyle.Setters.Add(new Setter(TextBlock.MarginProperty, thickness));


            //设置颜色样式值
            Binding foreBinding = new Binding(e.PropertyName);
            // Foreground is bound to the same cell value through the color converter, so each
            // cell's brush key picks its text color.
            SummaryRankColorConvert convert = new SummaryRankColorConvert();
            foreBinding.Converter = convert;
            cellStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, foreBinding));

            textColumn.CellStyle = cellStyle;
            textColumn.ElementStyle = elementStyle;

            e.Column = textColumn;

            // The header text is the localized text for dataColumn.Name, and the header is
            // disabled so it takes no mouse input.
            DataGridColumnHeader header = new DataGridColumnHeader();
            header.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(dataColumn.Name, true);
            header.Height = 24;
            header.BorderThickness = new Thickness(0);
            ControlExtension.SetFontSizeKey(header, "FontSize.Smaller");
            header.IsEnabled = false;
            header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, dataColumn.HeaderHoizontalAlignment);
            e.Column.Header = header;
        }

        #region 事件

        private void DataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The event is marked handled before any guard, so it is consumed even when the resize
            // is skipped.
            e.Handled = true;
            DataGrid grid = sender as DataGrid;

            if (!grid.IsVisible)
                return;

            // Twenty-four units are reserved for the header row, so a height of 24 or less leaves
            // no room for data rows.
            if (e.NewSize.Height <= 24)
                return;

            double contentHeight = e.NewSize.Height - 24;

            if (contentHeight < 0)
                return;

            //可以显示的完整行数
            int rowCount = (int)Math.Round(contentHeight / 24);

            if (rowCount <= 0)
                return;

            // Leftover height is spread over the rows. For example, height 250 leaves 226, and
            // 226/24 rounds to 9 rows; scale is (226 - 216)/9, about 1.11, so RowHeight is about
            // 25.11. Math.Round rounds halves to even, so height 300 leaves 276, and 276/24 = 11.5
            // gives 12 rows with RowHeight 23.
            double scale = (contentHeight - ROW_HEIGHT * rowCount) / rowCount;
            grid.RowHeight = scale + 24;

            bool more = rowCount - _dataTable.Rows.Count >= 0;
            int maxCount = more ? rowCount : _dataTable.Rows.Count;

            if (more)
            {
                for (int i = _dataTable.Rows.Count; i < maxCount; i++)
                {
                    _dataTable.Rows.Add();
                }
            }
            else
            {
                // Rows are removed from the end. For example, 15 rows with rowCount 12 removes
                // indexes 14, 13 and 12, leaving 12.
                for (int i = maxCount; i > rowCount; i--)
                {
                    int lastIndex = i - 1;
                    if (lastIndex < 0)
                        continue;

                    _dataTable.Rows.RemoveAt(lastIndex);
                }
            }

            this.RowCount = rowCount;

            RefreshEventArgs args = new RefreshEventArgs()
            {
                BeginIndex = BeginRowIndex,
                RowCount = this.RowCount,
                DataTable = _dataTable
            };
            // The event is raised on every accepted resize with the unchanged BeginRowIndex, so
            // the subscriber can refill the resized table.
            this.RefreshUIHandle?.Invoke(this, args);
        }

        private void RankDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Down && e.Key != Key.Up)
                return;

            e.Handled = true;
            int index = BeginRowIndex;
            if (e.Key == Key.Down)
            {
                // On the last visible row, Down keeps the selection and asks for the window to
                // start one row later; no upper bound is applied to the new start here.
                if (_dataGrid.SelectedIndex == _dataGrid.Items.Count - 1)
                {
                    index += 1;
                }
                else
                    _dataGrid.SelectedIndex += 1;
            }
            else if (e.Key == Key.Up)
            {
                if (_dataGrid.SelectedIndex == 0)
                {
                    // On the first row, Up asks for the window to move back by one, clamped at 0.
                    index = index - 1 >= 0 ? index - 1 : 0;
                }
                else
                    _dataGrid.SelectedIndex -= 1;
            }

            // No event is raised when only the selection moved, or when Up at start 0 clamps back
            // to the same value.
            if (index == BeginRowIndex)
                return;

            RefreshEventArgs args = new RefreshEventArgs()
            {
                BeginIndex = index, // BeginIndex
                RowCount = this.RowCount,
                DataTable = _dataTable
            };
            this.RefreshUIHandle?.Invoke(this, args);
        }

        private void RankDataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The event is handled first so the grid never scrolls itself, and the wheel does
            // nothing until a row is selected.
            e.Handled = true;
            if (_dataGrid.SelectedItem == null)
                return;

            int index = BeginRowIndex;

            //鼠标往下滚 Delta 负
            //鼠标往上滚 Delta 正
            if (e.Delta < 0)
            {
                // The edge logic matches the arrow keys: one wheel event moves one row, whatever
                // the size of Delta.
                if (_dataGrid.SelectedIndex == _dataGrid.Items.Count - 1)
                {
                    index += 1;
                }
                else
                    _dataGrid.SelectedIndex += 1;
            }
            else
            {
                if (_dataGrid.SelectedIndex == 0)
                {
                    index = index - 1 >= 0 ? index - 1 : 0;
                }
                else
                    _dataGrid.SelectedIndex -= 1;
            }

            if (index == BeginRowIndex)
                return;

            RefreshEventArgs args = new RefreshEventArgs()
            {
                BeginIndex = index,//BeginIndex
                RowCount = this.RowCount,
                DataTable = _dataTable
            };
            this.RefreshUIHandle?.Invoke(this, args);
        }

        private void RankDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing is raised when no row is selected; the args carry the index within the
            // visible rows and the underlying DataRow.
            DataRowView rowView = _dataGrid.SelectedItem as DataRowView;
            if (rowView == null)
                return;

            SelectedInfoArgs args = new SelectedInfoArgs()
            {
                SelectedIndex = this._dataGrid.SelectedIndex,
                SelectedRow = rowView.Row
            };
            this.DoubleClickHandle?.Invoke(this, args);
        }

        private void RankDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This fires on each left button release that reaches the grid while a row is
            // selected, whether or not the selection changed.
            DataRowView rowView = _dataGrid.SelectedItem as DataRowView;
            if (rowView == null)
                return;

            SelectedInfoArgs args = new SelectedInfoArgs()
            {
                SelectedIndex = this._dataGrid.SelectedIndex,
                SelectedRow = rowView.Row
            };
            this.SelectedChangedHandle?.Invoke(this, args);
        }

        #endregion

        #region 属性

        /// <summary>
        /// Init must have run first, since _dataGrid is created there.
        /// </summary>
        public Object SelectedItem
        {
            get { return _dataGrid.SelectedItem; }
        }

        #endregion
    }
}
