/*
 * A WPF Grid that shows items of T as a header plus rows, driven by the column list built in
 * GridForEx. Assigning DataSource clears everything, and SetData turns each item into a row Grid
 * of bordered text cells; RenderHeader then rebuilds the header. Rows enter the outer grid only
 * through RenderData, which runs when the header grid loads or changes visibility and copies the
 * header's column widths onto each row. Columns and GridAttribute must therefore be filled before
 * DataSource is assigned. Row 0 holds the header and data rows start at row 1.
 */
using static Weldalio.Sdk.GridExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Data;
namespace Weldalio.Widgets
{
    public class GridModel<T> : Grid, IGridModel where T : class
    {
        private GridFactory gf = new GridFactory();
        /// <summary>
        /// Built row Grids waiting for RenderData to place them; refilled on each DataSource
        /// assignment.
        /// </summary>
        public ObservableCollection<Grid/*row*/> DataRows { get; set; } = new ObservableCollection<Grid>();
        private IEnumerable<T> _dataSource;
        /// <summary>
        /// key:判断方法，value:满足key时执行的方法，这是一个key-value对，如有多条则回调顺序为它们被add的顺序
        /// </summary>
        public Dictionary<Func<T, bool>, Action<Grid>> WhenTodoWhat { get; set; } = new Dictionary<Func<T, bool>, Action<Grid>>();
        /// <summary>
        /// 必须是全属性无Field,且全属性必须有get,set
        /// 详细的结构如下：
        ///  [GridColumn]
        ///  public ConnectorBreakReason reason { get; set; }
        ///  [GridColumn]
        ///  public string name_reason { get; set; }
        ///  [GridColumn]
        ///  public int order_reason { get; set; }
        /// </summary>
        public System.Collections.Generic.IEnumerable<T> DataSource
        {
            get => this._dataSource;
            set
            {
                // Clearing Children and RowDefinitions first removes the old header and rows,
                // because RenderHeader adds a new header grid each time rather than reusing one.
                this._dataSource = value;
                this.DataRows.Clear();
                this.Children.Clear();
                this.RowDefinitions.Clear();
                this.SetData(value);
                this.RenderHeader();
            }
        }
        private void SetData(IEnumerable<T> data)
        {
            // Starts at 1 because row 0 is the header; here it only feeds the border thickness.
            int y = 1;

            foreach (var item in data)
            {
                int x = 0;
                Grid row = new Grid() { Height = GridAttribute.RowHeight };
                foreach (var cell in this.Columns)
                {
                    row.ColumnDefinitions.Add(new ColumnDefinition());
                    var propertyValue = item.GetType().GetProperty(cell.PropertyName).GetValue(item, null);

                    // An unset BingdingFieldID is 0, which maps to the "id" entry; IDs absent from
                    // id_name_map give a null field.
                    GeneField field = GeneField.FromID(cell.ColumnAttribute.BingdingFieldID);
                    Dictionary<Field, object> fieldToValue = new Dictionary<Field, object>() { { field, propertyValue } };

                    string cell_displaystr = string.Empty;
                    // Null values show "--" and skip the converter.
                    if (propertyValue != null)
                        cell_displaystr = FieldTextConverter.Convert(Weldalio.Core.Security.BadSecurity, field, propertyValue.ToString(), cell.ColumnAttribute.Format, fieldToValue);
                    else
                        cell_displaystr = "--";
                    Border border = new Border
                    {
                        BorderThickness = GridExtension.GetBorderThickness(gf, x, y, data.Count() + 1, this.Columns.Count)
                    };
                    // Cut after conversion: MaxWords 5 turns "abcdefgh" into "abcde...".
                    if (cell_displaystr.Length > cell.ColumnAttribute.MaxWords)
                        cell_displaystr = cell_displaystr.Substring(0, cell.ColumnAttribute.MaxWords) + "...";

                    border.SetBorderBrushKey(BrushKeys.L1);
                    TextBlock content = new TextBlock()
                    {
                        Text = cell_displaystr,
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        TextWrapping = TextWrapping.NoWrap,
                        HorizontalAlignment = cell.ColumnAttribute.HorizontalAlignment
                    };
                    // Font size and colour are resource keys; the colour key is chosen from the
                    // field, its value and the column's Color.
                    content.SetFontSizeKey(cell.GridAttribute.FontSize);
                    border.Child = content;
                    string color = FieldColorKeyCoverter.Convert(Weldalio.Core.Security.BadSecurity, field, fieldToValue, cell.ColumnAttribute.Color);
                    content.SetForegroundKey(color);
                    row.AddElement(border, x, 0, row_span: 1);
                    x++;
                }
                foreach (var e in this.WhenTodoWhat)
                {
                    if (e.Key(item))
                        e.Value(row);
                }
                // The row is only stored here; it reaches the visual tree in RenderData.
                DataRows.Add(row);
                y++;
            }
        }
        private void SetRowWidth(double width)
        {
            foreach (Grid grid in DataRows)
            {
                grid.Width = width;
            }
        }
        /// <summary>
        /// On a height change while loaded and visible, reassigning DataSource rebuilds header and
        /// rows; a null source becomes an empty list so the setter has something to enumerate.
        /// </summary>
        private void GridModel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged && IsLoaded && IsVisible)
            {
                if (_dataSource != null)
                    DataSource = _dataSource;
                else
                    DataSource = new List<T>();
            }
        }
        public IEnumerable<GridColumnAttribute> GridColumnAttribute { get; set; }
        public GridAttribute GridAttribute { get; set; }
        public List<GridColumn> Columns { get; set; } = new List<GridColumn>();

        public List<ColumnDefinition> ColumnDefinitionList { get; set; } = new List<ColumnDefinition>();
        public void InitCol()
        {

        }
        #region Method
        /// <summary>
        /// Places an element in this outer grid; column_span lets header and row Grids stretch
        /// across the columns.
        /// </summary>
        private void AddElement(UIElement element, int column, int row, int column_span = 1, int row_span = 1)
        {
            this.Children.Add(element);
            Grid.SetColumn(element, column);
            Grid.SetColumnSpan(element, column_span);
            Grid.SetRow(element, row);
            Grid.SetRowSpan(element, row_span);
        }

        /// <summary>
        /// Clears column definitions and builds a fresh header row with one row definition.
        /// </summary>
        public void RenderHeader()
        {
            // A new header grid is built on every call, and ColumnDefinitionList is rebuilt as the
            // width source that RenderData copies onto rows.
            Grid headersGrid = new Grid();
            ColumnDefinitions.Clear();
            ColumnDefinitionList.Clear();
            headersGrid.MinHeight = GridAttribute.RowHeight;
            int i = 0;
            foreach (var item in Columns)
            {
                // Width and unit come from the column attribute, e.g. Width 2 with Star gives a 2*
                // column.
                ColumnDefinition cd = new ColumnDefinition() { Width = new GridLength(item.ColumnAttribute.Width, item.ColumnAttribute.UnitType) };
                double maxwidth = item.ColumnAttribute.MaxWidth;
                if (maxwidth != 0)
                    cd.MaxWidth = maxwidth;
                headersGrid.ColumnDefinitions.Add(cd);
                ColumnDefinitionList.Add(cd);
                TextBlock content = new TextBlock() { Text = item.ColumnAttribute.HeaderText };
                content.SetFontSizeKey(item.GridAttribute.FontSize);
                content.HorizontalAlignment = HorizontalAlignment.Center;//中间对齐

                // Only one RowDefinition is added, on the first column; with no columns none is
                // added.
                if (i == 0) RowDefinitions.Add(new RowDefinition());
                // totalrow 1 and y 0 give every header cell a top edge, while only the first cell
                // gets a left edge.
                Border border = new Border()
                {
                    BorderThickness = GridExtension.GetBorderThickness(gf, i, 0, 1, Columns.Count)
                };
                
                border.SetBorderBrushKey(BrushKeys.L1);

                border.Child = content;
                headersGrid.AddElement(border, i, 0, row_span: 1);
                i++;
            }
            AddElement(headersGrid, 0, 0, Columns.Count);
            // Data rows attach once the header is loaded and visible, since rows take the header's
            // width and column widths.
            headersGrid.Loaded += RenderData;
            headersGrid.IsVisibleChanged += (s, args) => RenderData(s, EventArgs.Empty);
        }
        double lastWidth = 0;
        /// <summary>
        /// Acts only for a visible header grid. A RowDefinition for index y is added only if
        /// missing, so repeated calls reuse definitions. Widths are copied by index, which lines up
        /// because SetData gives each row one column per entry in Columns.
        /// </summary>
        public void RenderData(object sender, EventArgs e)
        {
            Grid headersGrid = sender as Grid;
            if (headersGrid != null && headersGrid.IsVisible)
            {
                int y = 1;
                foreach (var item in DataRows)
                {
                    RowDefinition rd = new RowDefinition();
                    if (RowDefinitions.Count <= y) RowDefinitions.Add(rd);
                    item.Width = headersGrid.Width;
                    int ii = 0;
                    foreach (var cd in item.ColumnDefinitions)
                    {
                        cd.Width = ColumnDefinitionList[ii].Width;
                        ii++;
                    }
                    // Both Loaded and visibility events can run this, and WPF rejects adding an
                    // element that is already a child, so it is removed first.
                    if (Children.Contains(item)) Children.Remove(item);
                    AddElement(item, 0, y, Columns.Count);
                    y++;
                }
                // Header's ActualWidth at the last placement.
                lastWidth = headersGrid.ActualWidth;
            }
        }
        #endregion
    }
}
