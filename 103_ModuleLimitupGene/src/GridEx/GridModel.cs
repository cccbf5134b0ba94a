/*
 * Shows a WPF Grid whose row 0 holds a header grid, with one inner Grid per data item in each
 * later row. RenderHeader builds the header column definitions and keeps them in
 * ColumnDefinitionList. Each data row copies their ActualWidth into its own columns on Loaded and
 * whenever the header resizes, which keeps the cells aligned under the header. Setting DataSource
 * removes everything except the header and rebuilds the rows, and WhenTodoWhat lets callers
 * restyle matching rows. Once the header loads, a height change of the parent rebuilds the rows.
 */
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Module.LimitupGene.GridEx.Design;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Module.LimitupGene.GridEx
{
    public class GridModel<T> : Grid, IGridModel where T:class {

        /// <summary>
        /// Used only to compute cell border thicknesses.
        /// </summary>
        GridFactory gf = new GridFactory();

        /// <summary>
        /// Inner row grids in data order, kept so header resizes can be pushed to every row.
        /// </summary>
        public ObservableCollection<Grid> DataRows {
            get; set;
        } = new ObservableCollection<Grid>();

        private IEnumerable<T> _dataSource;

        /// <summary>
        /// After a row's cells are built, each entry whose predicate is true for that item runs its
        /// action on the row grid. Several entries may style one row, in dictionary enumeration
        /// order.
        /// </summary>
        public Dictionary<Func<T, bool>, Action<Grid>> WhenTodoWhat
        {
            get; set;
        } = new Dictionary<Func<T, bool>, Action<Grid>>();

        public IEnumerable<T> DataSource
        {
            get
            {
                return _dataSource;
            }
            // Keeps child 0 and row definition 0, the header from RenderHeader, and removes
            // everything after them before rebuilding. The value must be a non-null sequence
            // because SetData enumerates it directly.
            set
            {
                _dataSource = value;
                DataRows.Clear();
                if (this.Children.Count>1)
                {
                    this.Children.RemoveRange(1, this.Children.Count - 1);
                    this.RowDefinitions.RemoveRange(1, this.RowDefinitions.Count() - 1);
                }
                SetData(value);
            }
        }
        public List<GridColumn> Columns { get; set; } = new List<GridColumn>();
        public List<ColumnDefinition> ColumnDefinitionList { get; set; } = new List<ColumnDefinition>();
        private void SetData(IEnumerable<T> data)
        {
            // Starts at 1 because row 0 holds the header.
            int row = 1;
            foreach (T item in data)
            {
                int col = 0;
                RowDefinition rowDef = new RowDefinition();
                this.RowDefinitions.Add(rowDef);
                // The height comes from the grid-level RowHeight, so GridAttribute must be set
                // before data is assigned.
                Grid RowGrid = new Grid() {
                    Height = this.GridAttribute.RowHeight
                };
                foreach (var columnInfo in Columns)
                {        
                    ColumnDefinition cd = new ColumnDefinition();
                    RowGrid.ColumnDefinitions.Add(cd);
                    // Looks up the property on the item's runtime type by the name GridForEx
                    // recorded.
                    System.Reflection.PropertyInfo info = item.GetType().GetProperty(columnInfo.PropertyName);
                    var value = info.GetValue(item, null);
                    // The column's field becomes the single key of the dictionary passed to both
                    // the text and colour converters.
                    GeneField geneField = GeneField.FromID(columnInfo.ColumnAttribute.BingdingFieldID);
                    Dictionary<Field, FieldValue> fieldValues = new Dictionary<Field, FieldValue>() {
                        [geneField]= new FieldValue( value )
                    };
                    string cellText = string.Empty;
                    // Null values show as "--" without calling the converter.
                    if (value != null)
                    {
                     cellText = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(Security.BadSecurity, geneField , value.ToString(),columnInfo.ColumnAttribute.Format, fieldValues.ConvertToObjectDic());
                    }
                    else
                    {
                        cellText = "--";
                    }
                    // totalrow counts the header plus every item. With 3 items it is 4, so the
                    // cell at col 1, row 2 gets (0,0,1,1) and leaves its left and top edges to its
                    // neighbours.
                    var cellBorder = new Border() {
                        BorderThickness = gf.GetBorderThickness(col, row, data.Count() + 1, Columns.Count),
                    };
                    cellBorder.SetBorderBrushKey("Brush.Border");
                    var txt = new TextBlock() {
                        Text = cellText,
                        TextTrimming = TextTrimming.WordEllipsis,
                        TextWrapping = TextWrapping.NoWrap,
                    };
                    txt.HorizontalAlignment = columnInfo.ColumnAttribute.HorizontalAlignment;
                    txt.SetFontSizeKey(columnInfo.GridAttribute.FontSize);
                    cellBorder.Child = txt;
                   // The colour is a resource key chosen by the column's Color mode from the same
                   // field value, and it is applied as the foreground.
                   string colorKey = FieldColorKeyCoverter.Convert(Security.BadSecurity, geneField, fieldValues.ConvertToObjectDic(), columnInfo.ColumnAttribute.Color);
                    txt.SetForegroundKey(colorKey);
                    RowGrid.AddElement(cellBorder, col, 0);
                    col++;
                }
                foreach(var action in WhenTodoWhat){
                    if (action.Key(item)){
                        action.Value(RowGrid);
                    }
                }
                // On first layout, each row column takes the matching header column's ActualWidth
                // in pixels. The indexes match because both were created from Columns in the same
                // order.
                RowGrid.Loaded += (sender,e)=> {
                    int cols = 0;
                    foreach (var roww in RowGrid.ColumnDefinitions) {
                        roww.Width = new GridLength(this.ColumnDefinitionList[cols].ActualWidth);
                        cols = cols + 1;
                    }
                };
                DataRows.Add(RowGrid);
                 // Placed in the outer row matching its item, under the header.
                 AddElement(RowGrid, 0, row, Columns.Count);
                row++;

            }

         
        }

        void SetRowWidth(double width ) {
            foreach (var item in DataRows)
            {
                item.Width =  width;
            }
        }

        /// <summary>
        /// Only height changes while the grid is loaded and visible trigger a rebuild, which
        /// reassigns DataSource. A null source becomes an empty list so the setter does not
        /// enumerate null.
        /// </summary>
        private void GridModel_SizeChanged(object sender, SizeChangedEventArgs e) {
            if (e.HeightChanged && this.IsLoaded && this.IsVisible) {
                if (_dataSource != null)
                {
                    DataSource = _dataSource;
                }
                else
                {
                    DataSource = new List<T>();


                }
            }

        }


        public IEnumerable<GridColumnAttribute> GridColumnAttribute { get; set; }

        /// <summary>
        /// Read for RowHeight here and by every cell through GridColumn; GridForEx assigns it
        /// before RenderHeader.
        /// </summary>
        public GridAttribute GridAttribute { get; set; }


        #region 加载行
        public void InitCol()
        {


        }
        /// <summary>
        /// Adds element to the outer grid and sets its Grid row, column and span attached
        /// properties.
        /// </summary>
        private void AddElement(UIElement element,int column,int row,int column_span=1,int row_span=1)
        {
            this.Children.Add(element);
            SetColumn(element, column);
            SetColumnSpan(element, column_span);
            SetRow(element, row);
            SetRowSpan(element, row_span);
        }
        #endregion


        /// <summary>
        /// Holds the header cells; RenderHeader adds it as child 0 of the outer grid.
        /// </summary>
        Grid headerGrid = new Grid();
        /// <summary>
        /// Builds one ColumnDefinition per column from Width and UnitType, e.g. Width 2 with Star
        /// gives 2*. The same instance goes to both headerGrid and ColumnDefinitionList, so data
        /// rows can read its laid-out ActualWidth.
        /// </summary>
        public void RenderHeader()
        {
            // Only the inner header grid gets column definitions; those of the outer grid are
            // cleared.
            this.ColumnDefinitions.Clear();
            ColumnDefinitionList.Clear();
            headerGrid.Height = this.GridAttribute.RowHeight;
            int colindex = 0;
            foreach (var item in Columns)
            {
                ColumnDefinition cd = new ColumnDefinition() {
                    Width = new GridLength(item.ColumnAttribute.Width, item.ColumnAttribute.UnitType),
                };
                var maxwidth = item.ColumnAttribute.MaxWidth;
                // Zero means no limit, so MaxWidth is left at its default.
                if (maxwidth!=0)
                {
                    cd.MaxWidth = maxwidth;
                }
                headerGrid.ColumnDefinitions.Add(cd);
                ColumnDefinitionList.Add(cd);
                TextBlock headercontent = new TextBlock() {
                    Text = item.ColumnAttribute.HeaderText
                };
                headercontent.SetFontSizeKey(item.GridAttribute.FontSize);
                headercontent.HorizontalAlignment = HorizontalAlignment.Center;

                // Only one row definition, for the header, is added here.
                if (this.RowDefinitions.Count == 0)
                    this.RowDefinitions.Add(new RowDefinition());
                // With y 0 every header cell keeps its top edge, and only column 0 keeps its left
                // edge: three columns give (1,1,1,1), (0,1,1,1), (0,1,1,1).
                var b = new Border() {
                    BorderThickness = gf.GetBorderThickness(colindex,0,1,Columns.Count),
                };
                b.SetBorderBrushKey("Brush.Border");
                b.Child = headercontent;
                headerGrid.AddElement(b, colindex, 0);
                colindex++;
            }
            AddElement(headerGrid, 0, 0, Columns.Count);
            double lastWidth = 0;
            // Whenever the header resizes, every data row takes the header's new width and copies
            // each column's ActualWidth again, keeping the cells aligned with the header columns.
            headerGrid.SizeChanged += (sender, e) => {
                foreach (Grid me in DataRows) {
                    me.Width = e.NewSize.Width;
                    int cols = 0;
                    foreach (var roww in me.ColumnDefinitions) {
                        roww.Width = new GridLength(this.ColumnDefinitionList[cols].ActualWidth);
                        cols = cols + 1;
                    }
                   cols = 0;
                }
                lastWidth = headerGrid.Width;
            };
            // Removing the handler before adding it leaves one handler on the parent even if the
            // header loads several times; the parent is assumed to be a FrameworkElement.
            this.headerGrid.Loaded+=(object se,RoutedEventArgs ee)=> {
                (this.Parent as FrameworkElement).SizeChanged -= this.GridModel_SizeChanged;
                (this.Parent as FrameworkElement).SizeChanged += this.GridModel_SizeChanged;
            };
        }

    }
}
