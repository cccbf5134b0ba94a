/*
 * Shows keyed rows of field values in a fixed-height, read-only DataGrid backed by a DataTable.
 * Setting EntiretyStyle rebuilds the columns and regenerates the grid's columns, which styles each
 * one and wires its header click to toggle the sort. MaxRowCount fixes the number of table rows,
 * and assigning WidgetDatas fills them at once. That fill uses FieldIndex and CellDataStyle.
 * DefaultSort is read only while columns are generated, so it must be set before EntiretyStyle.
 * Sort clicks and the page buttons raise RequsetDate with an offset; other header clicks raise
 * AllRequsetDate. A double-click raises DoubleClick.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Media;
using System;

namespace Weldalio.Widgets
{
    #region UI for listView
    /// <summary>
    /// Turns a CellData cell into the theme brush named by its foreground_key. A null or
    /// non-CellData value gives a transparent foreground. ConvertBack passes the value through.
    /// </summary>
    class newcell_textCellData_converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var cell_data = value as CellData;
            if (cell_data == null)
            {
                return System.Windows.Media.Brushes.Transparent;
            }
            return Theme.Brushes[cell_data.foreground_key];
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
    class NewContributionDataGridWidget : UserControl, IGroupable
    {
        private readonly DataTable data_table = new DataTable();
        private readonly DockPanel dockpanel = new DockPanel();
        private readonly DockPanel title_panel = new DockPanel();
        private readonly Label title = new Label();
        private string _titel;
        public TextBlock column_sort_head_text;
        /// <summary>
        /// The offset sent with paged sort requests. The page buttons move it by 8, and a new sort
        /// column does not reset it.
        /// </summary>
        public int sort_begin = 0;//排序请求的起始位置
        /// <summary>
        /// Holds "D" or "A", shown as ↓ or ↑ after the header text.
        /// </summary>
        public string _sortOrder;
        public Field _sortField;
        /// <summary>
        /// When true, sorting and paging raise RequsetDate with an offset; when false, a sort click
        /// raises AllRequsetDate instead.
        /// </summary>
        public bool _isSortfalg = false;

        public event RequsetDateEventHandler RequsetDate;//请求部分排序数据
        public event RequsetALLDateEventHandler AllRequsetDate;//请求全量排序数据和其他数据

        public string TitleContent
        {
            get => _titel;
            set
            {
                _titel = value;
                title.Content = value;
            }
        }
        /// <summary>
        /// Its keys become the DataTable column names and thus the generated columns' PropertyName.
        /// Column generation and ResetGridColumnWidth both take widths from these entries.
        /// </summary>
        private Dictionary<string, EntiretyStyle> _entiretyStyle;
        public Dictionary<string, EntiretyStyle> EntiretyStyle
        {
            get => _entiretyStyle;
            set
            {
                _entiretyStyle = value;
                _columnHeaderList.Clear();

                data_table.Columns.Clear();
                // Each key becomes one CellData-typed column, so every cell holds a CellData or
                // null.
                foreach (var style in value.Keys)
                {
                    data_table.Columns.Add(new DataColumn(style, typeof(CellData)));
                }
                // Clearing ItemsSource first makes the grid regenerate its columns for the new
                // table shape, firing AutoGeneratingColumn once per key.
                ContributionGrid.ItemsSource = null;
                ContributionGrid.ItemsSource = data_table.DefaultView;
            }
        }
        public Dictionary<Field, CellDataStyle> CellDataStyle { get; set; }//列设置数据结构
        public Field DefaultSort { get; set; }

        public List<Field> NoSort { get; set; }

        /// <summary>
        /// Outer keys are either Security objects or other row keys, one per grid row in
        /// enumeration order. Each maps field to raw value.
        /// </summary>
        private Dictionary<object, Dictionary<Field, object>> _widgetDatas;

        public Dictionary<object, Dictionary<Field, object>> WidgetDatas
        {
            get => _widgetDatas; set
            {
                _widgetDatas = value;
                // The fill runs on every assignment, so MaxRowCount, FieldIndex and CellDataStyle
                // must already be set. The entry count must not exceed the row count, because row
                // i is read by index.
                do_security_and_fill_grid();
            }
        }
        /// <summary>
        /// Maps a field to its DataTable column index. A field missing from it falls back to index
        /// 0.
        /// </summary>
        public Dictionary<Field, int> FieldIndex { get; set; }
        public DataGrid ContributionGrid { get; }

        /// <summary>
        /// The title bar (the title left, the page buttons right) over the grid; it shows only for a sorting part
        /// (IsSortPart), which pages through its sort with the buttons.
        /// </summary>
        public NewContributionDataGridWidget(bool IsSortPart)
        {
            _isSortfalg = IsSortPart;
            CastGroup = WidgetGroups.InLayout;
            ContributionGrid = new DataGrid
            {
                IsReadOnly = true,
                CanUserResizeColumns = false,
                CanUserReorderColumns = false,
                BorderThickness = new Thickness(0),
                RowHeight = 22,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalScrollBarVisibility = ScrollBarVisibility.Hidden,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
            };
            ContributionGrid.AutoGeneratingColumn += do_grid_column_style_customization;
            ContributionGrid.MouseDoubleClick += to_grid_column_style_customization;
            Content = dockpanel;
            dockpanel.Children.Add(title_panel);
            title_panel.Children.Add(title);
            title_panel.LastChildFill = false;
            DockPanel.SetDock(title, Dock.Left);
            title.SetBackgroundKey(BrushKeys.F2);
            var next_page = new TransparentButton { Content = Theme.Languages.GetCurrentLanguageText("下一页") + " >", BorderThickness = ThickNessHelper.zero, Margin = new Thickness(10, 0, 0, 0) };
            next_page.Click += do_next_request_data;
            var previous_page = new TransparentButton { Content = " < " + Theme.Languages.GetCurrentLanguageText("上一页"), BorderThickness = ThickNessHelper.zero };
            previous_page.Click += to_previous_request_data;
            title_panel.Children.Add(next_page);
            DockPanel.SetDock(next_page, Dock.Right);
            title_panel.Children.Add(previous_page);
            DockPanel.SetDock(previous_page, Dock.Right);
            // Hidden still reserves the bar's layout space in a non-sorting part.
            title_panel.Visibility = IsSortPart ? Visibility.Visible : Visibility.Hidden;
            dockpanel.Children.Add(ContributionGrid);
            DockPanel.SetDock(ContributionGrid, Dock.Bottom);
            // The title bar is added first and docked Bottom, so it sits at the bottom edge. The
            // grid, as the DockPanel's last child, fills the space left above it.
            DockPanel.SetDock(title_panel, Dock.Bottom);
        }
        public Security Security { get; set; }
        private int _maxRowCount;
        /// <summary>
        /// Grows or shrinks the table to exactly this many rows by appending blank rows or removing
        /// from the end. For example, 10 rows set to 8 removes the last two. A zero or negative
        /// value removes all rows.
        /// </summary>
        public int MaxRowCount
        {
            get => _maxRowCount;
            set
            {
                _maxRowCount = value;
                while (data_table.Rows.Count < value)
                {
                    data_table.Rows.Add();
                }
                while (data_table.Rows.Count > value && data_table.Rows.Count > 0)
                {
                    data_table.Rows.RemoveAt(data_table.Rows.Count - 1);
                }
            }
        }

        #region DataGryid列样式设置、数据请求、数据懒加载
        /// <summary>
        /// Builds one column per generated property. e.PropertyName is an EntiretyStyle key, so enS
        /// holds that column's width, alignment, margin and Field.
        /// </summary>
        void column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            EntiretyStyle enS;
            _entiretyStyle.TryGetValue(e.PropertyName.ToString(), out enS);
            var column = new DataGridTextColumn();
            column.CanUserSort = false;
            // With no explicit Width the style width is used. Otherwise widths are shared in
            // proportion: styles 2, 1 and 1 with Width 400 give the first column 2/4*400 = 200.
            column.Width = double.IsNaN(this.Width) ? enS.Width : new DataGridLength((enS.Width.Value / _entiretyStyle.Sum(s => s.Value.Width.Value)) * this.Width);
            Style ElementStyle = new Style(typeof(TextBlock));
            ElementStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            ElementStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
            ElementStyle.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, enS.HorizontalAlignment));
            ElementStyle.Setters.Add(new Setter(TextBlock.MarginProperty, enS.Thickness));

            #region columnHeader样式设置
            var head_txt = new TextBlock { Text = Theme.Languages.GetCurrentLanguageText(e.PropertyName, false, false) };
            head_txt.SetFontSizeKey(FontKeys.Smaller);
            head_txt.HorizontalAlignment = enS.HorizontalAlignment;
            var columnHeader = new DataGridColumnHeader();
            columnHeader.HorizontalAlignment = enS.HorizontalAlignment; //列对齐方式
            columnHeader.Content = head_txt;
            columnHeader.Padding = enS.Thickness;
            columnHeader.SetValue(HorizontalContentAlignmentProperty, enS.HorizontalAlignment);
            column.Header = columnHeader;

            columnHeader.PreviewMouseDoubleClick += (clicked, clickArgs) => { clickArgs.Handled = true; };
            #endregion

            #region listview交叉数据填充
            var binding = new Binding(e.PropertyName);
            column.Binding = binding;
            var cell_style = Theme.MakeCellStyleCopy();
            // The foreground binds to the same CellData as the text, and the converter maps it to
            // a brush.
            cell_style.Setters.Add(new Setter(ForegroundProperty, new Binding(e.PropertyName) { Converter = new newcell_textCellData_converter() }));
            column.CellStyle = cell_style;

            column.ElementStyle = ElementStyle;
            #endregion

            #region DataGryid点击表头数据请求
            // The default sort column starts descending with a ↓ and becomes the remembered sorted
            // header. No request is raised here.
            if (DefaultSort != null && enS.Field.FieldID == DefaultSort.FieldID)
            {
                _sortField = enS.Field;
                _sortOrder = "D";
                head_txt.Text = Theme.Languages.GetCurrentLanguageText(e.PropertyName, false, false) + (_sortOrder == "D" ? "↓" : "↑");
                column_sort_head_text = head_txt;
            }

            columnHeader.Click += (clicked, clickArgs) =>
            {
                // Sorting is enabled only when NoSort is set and omits this field. With NoSort
                // null, no header click does anything.
                if (NoSort != null && !NoSort.Contains(enS.Field))
                {
                    // column_sort_head_text and _sortField stay null until a default sort column
                    // or an earlier click sets them.
                    string head_text = column_sort_head_text?.Text ?? "";
                    head_text = head_text.Replace("↓", "");
                    head_text = head_text.Replace("↑", "");
                    // Clicking the current sort field flips D and A; any other field starts at D.
                    // For example, clicking price twice gives D, then A, and clicking volume next
                    // gives D.
                    _sortOrder = (_sortField != null && enS.Field.FieldID.ToString().Equals(_sortField.FieldID.ToString())
                            ? (_sortOrder == "D" ? "A" : "D") : "D");
                    // Strips the arrow from the previously sorted header before this header takes
                    // it over.
                    if (column_sort_head_text != null) column_sort_head_text.Text = head_text;
                    column_sort_head_text = head_txt;
                    head_txt.Text = Theme.Languages.GetCurrentLanguageText(e.PropertyName, false, false) + (_sortOrder == "D" ? "↓" : "↑");
                    _sortField = enS.Field;
                    if (_isSortfalg)
                    {
                        RequsetDate?.Invoke(_sortField.FieldID, _sortOrder, sort_begin);//请求部分排序数据
                    }
                    else
                    {
                        AllRequsetDate?.Invoke();//请求全量排序数据
                    }
                }
            };
            #endregion

            // Only the first header ever generated gets this hook. When its height changes, the
            // rest of the grid height is split across MaxRowCount rows: grid 200, header 24 and 8
            // rows give (200-24-0.001)/8 ≈ 22 per row.
            if (_dataGridColumnHeader == null)
            {
                _dataGridColumnHeader = columnHeader;
                columnHeader.SizeChanged += (m, n) =>
                {
                    if (n.HeightChanged)
                    {
                        var height = (ContributionGrid.ActualHeight - n.NewSize.Height - 0.001) / MaxRowCount;
                        ContributionGrid.RowHeight = height;
                    }
                };
            }

            _columnHeaderList.Add(columnHeader);
            e.Column = column;
        }
        /// <summary>
        /// Walks _widgetDatas in key order, writing entry i into table row i at each field's
        /// FieldIndex column. Every field but security_name needs a CellDataStyle entry.
        /// Afterwards, rows past the entry count are blanked, all inside a
        /// BeginLoadData/EndLoadData pair.
        /// </summary>
        public void do_security_and_fill_grid()
        {

            data_table.BeginLoadData();
            int i = 0;
            foreach (var item in _widgetDatas.Keys)
            {
                var row = data_table.Rows[i];
                Dictionary<Field, object> row_datas;
                _widgetDatas.TryGetValue(item, out row_datas);
                foreach (var field_entry in row_datas)
                {
                    var field_data = field_entry.Key;
                    CellData cell_data = null;
                    int data_index;
                    FieldIndex.TryGetValue(field_data, out data_index);

                    #region 添加个股名称
                    // The security name field is always shown as localized gold text, whether or
                    // not it has a CellDataStyle.
                    if (((object)field_data).Equals(QuoteFields.security_name))
                    {
                        cell_data = new CellData(Theme.Languages.GetCurrentLanguageText(field_entry.Value.ToString(), false, false), BrushKeys.Gold8);
                    }
                    else
                    #endregion
                    {
                        CellDataStyle ent;
                        CellDataStyle.TryGetValue(field_data, out ent);
                        if (ent == null)
                        {
                            // A field with no style skips the write, so the cell keeps whatever
                            // value it held before.
                            continue;
                        }
                        switch (item)
                        {
                            // Security keys are formatted from their own real-time data. Any other
                            // key is formatted against the widget's Security through
                            // CandleDataConverter.
                            case Security bsecurity:
                                cell_data = new CellData(FieldTextConverter.Convert(bsecurity, field_data, row_datas, ent.FieldValueFormat), FieldColorKeyCoverter.Convert(bsecurity, field_data, row_datas, ent.FieldValueColor, FieldColorKeyCoverter.ConvertStatus.RealTime));
                                break;
                            default:
                                if (!Security.IsNullOrBad(Security))
                                {
                                    KeyValuePair<string, string> active_security_year_fields = CandleDataConverter.GetDisplayTextAndForegroundKey(Security, field_data, row_datas);
                                    cell_data = new CellData(Theme.Languages.GetCurrentLanguageText(active_security_year_fields.Key, false, false), active_security_year_fields.Value);
                                }
                                break;
                        }
                    }
                    // cell_data is reset for each field, so a skipped default case clears the
                    // cell.
                    row[data_index] = cell_data;
                }
                i++;
            }
            // For example, 8 rows and 5 entries clear every cell of rows 5 to 7, so shorter data
            // leaves no stale rows.
            if (_widgetDatas.Count < data_table.Rows.Count)
            {
                for (int j = _widgetDatas.Count; j < data_table.Rows.Count; j++)
                {
                    for (int p = 0; p < data_table.Columns.Count; p++)
                    {
                        if (data_table.Rows[j][p] != null)
                        {
                            data_table.Rows[j][p] = null;
                        }
                    }
                }
            }
            data_table.EndLoadData();
        }
        #endregion

        #region 双击行进入行情页面
        public event DoDoubleClick DoubleClick;
        /// <summary>
        /// Hit-tests the click point and ignores double-clicks that land inside a scroll bar.
        /// Otherwise it raises DoubleClick with the grid's SelectedIndex, which is -1 when no row
        /// is selected.
        /// </summary>
        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            Point clickPoint = e.GetPosition(ContributionGrid);
            System.Windows.IInputElement element = ContributionGrid.InputHitTest(clickPoint);
            int index = ContributionGrid.SelectedIndex;
            if (element != null && element is DependencyObject)
            {
                DependencyObject cltElement = (DependencyObject)element;
                var hand = Helpers.get_nearest_parent_with_type<ScrollBar>(cltElement);
                if (hand != null)
                {
                    return;
                }
                else
                {
                    DoubleClick?.Invoke(index);
                }
            }
        }
        #endregion

        protected WidgetGroup _cast_group;
        public WidgetGroup CastGroup
        {
            get => _cast_group;
            set { _cast_group = value; }
        }

        private DataGridColumnHeader _dataGridColumnHeader;
        //调整数据翻转时列表内容的高度
        public void ResetGridRowHeight()
        {
            if (WidgetDatas == null || WidgetDatas.Count < 1)
                return;
            if (_dataGridColumnHeader != null)
            {
                var height = (this.Height - _dataGridColumnHeader.ActualHeight - 0.001) / MaxRowCount;
                ContributionGrid.RowHeight = height;
            }
        }
        private readonly List<DataGridColumnHeader> _columnHeaderList = new List<DataGridColumnHeader>();
        /// <summary>
        /// Runs only when the grid has one column per style entry. Column i takes the i-th style
        /// width in dictionary enumeration order, scaled to this.Width, and its header is sized to
        /// match.
        /// </summary>
        public void ResetGridColumnWidth()
        {
            if (_entiretyStyle != null && ContributionGrid.Columns.Count == _entiretyStyle.Count)
            {
                ContributionGrid.Width = this.Width;
                var oldList_width = _entiretyStyle.Sum(s => s.Value.Width.Value);
                var widthlist = _entiretyStyle.Select(s => s.Value.Width.Value).ToList();
                for (int i = 0; i < ContributionGrid.Columns.Count; i++)
                {
                    var curr_width = (widthlist[i] / oldList_width) * this.Width;
                    ContributionGrid.Columns[i].Width = curr_width;
                    if (i < _columnHeaderList.Count)
                    {
                        _columnHeaderList[i].Width = curr_width;
                    }
                }
            }
        }
        private void do_grid_column_style_customization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            column_style_customization(sender, e);
        }//DataGrid列配置
        private void to_grid_column_style_customization(object sender, MouseButtonEventArgs e)
        {
            go_to_quotation_page(sender, e);
        }
        private void do_next_request_data(object sender, RoutedEventArgs e)
        {
            if (_sortField == null) return;
            // Each page moves the offset forward by 8, with no upper limit here. Nothing happens
            // until a sort field exists.
            this.sort_begin += 8;
            RequsetDate?.Invoke(_sortField.FieldID, _sortOrder, sort_begin);
        }//DataGrid翻页下一页
        private void to_previous_request_data(object sender, RoutedEventArgs e)
        {
            if (_sortField == null) return;
            // Steps back by 8, clamped at 0. The request is still raised when already at 0.
            if (sort_begin > 0)
            {
                this.sort_begin -= 8;
                if (sort_begin < 0)
                {
                    sort_begin = 0;
                }
            }
            RequsetDate?.Invoke(_sortField.FieldID, _sortOrder, sort_begin);
        }//DataGrid翻页上一页
    }
    #endregion
}
