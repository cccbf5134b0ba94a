/*
 * A WPF Grid that shows a header and one row Grid per item of T. GridForEx fills Columns and
 * GridAttribute, then calls RenderHeader, so both must be set before DataSource is assigned.
 * Setting DataSource clears all rows and children, and SetData builds one row Grid per item into
 * DataRows. RenderHeader then adds a new header and hooks its Loaded and IsVisibleChanged events
 * to RenderData. RenderData places the stored rows below the header, copying the header's column
 * widths into each row by index.
 */
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.GridExtension;
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace Weldalio.Plugins
{
    public class GridModel<T> : Grid,IGridModel
        where T : class
    {
        /// <summary>
        /// Used only to compute cell border thicknesses.
        /// </summary>
        private readonly GridFactory gf = new GridFactory();
        private IEnumerable<T> _dataSource;

        public IEnumerable<T> DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                // Clearing DataRows, Children and RowDefinitions drops the previous header and
                // rows. SetData must run before RenderHeader because the header's handlers place
                // whatever DataRows holds.
                DataRows.Clear();
                Children.Clear();
                RowDefinitions.Clear();

                SetData(value);
                RenderHeader();
            }
        }

        void SetData(IEnumerable<T> data)
        {
            // Starts at 1 because row 0 is the header; here it feeds only the border calculation.
            int rowI = 1;
            foreach (var row in data)
            {
                int columnI = 0;
                var rowGrid = new Grid() { Height = GridAttribute.RowHeight };

                foreach (var column in Columns)
                {
                    //列定义视图
                    rowGrid.ColumnDefinitions.Add(new ColumnDefinition());

                    //绑定
                    var bindData = row.GetType().GetProperty(column.PropertyName).GetValue(row);

                    string text=String.Empty;
                    // Looks up the field for the column's BingdingFieldID; keyValues pairs it with
                    // the raw value for both converters.
                    var property = GeneField.FromID(column.ColumnAttribute.BingdingFieldID);
                    var keyValues = new Dictionary<Core.Field, object>()
                    {
                        {property,bindData }
                    };
                    if (bindData != null)
                    {
                        text = Sdk.ModuleModel.FieldTextConverter.Convert(Security.BadSecurity, property, bindData.ToString(), column.ColumnAttribute.Format, keyValues);
                    }
                    else
                    {
                        // A null value is shown as "--" and is not passed to the text converter.
                        text = "--";
                    }
                    //border
                    var border = new System.Windows.Controls.Border()
                    {
                        BorderThickness = gf.GetBorderThickness(columnI,  rowI,data.Count() + 1, Columns.Count)
                    };

                    //内容过长，提示框提示
                    if (text.Length > column.ColumnAttribute.MaxWords)
                    {
                        // MaxWords defaults to int.MaxValue, so text is cut only when a column
                        // sets it. With MaxWords 5, "abcdefgh" shows as "abcde..." and the tooltip
                        // holds the full text.
                        border.ToolTip = new TextBlock()
                        {
                            TextWrapping = TextWrapping.Wrap,
                            MaxWidth = 300,
                            Text = text
                        };


                        text = text.Substring(0, column.ColumnAttribute.MaxWords) + "...";
                    }

                    border.SetBorderBrushKey(BrushKeys.L1);

                    var textBlock = new TextBlock()
                    {
                        Text = text,
                        TextTrimming = TextTrimming.WordEllipsis,
                        TextWrapping = TextWrapping.NoWrap,
                        HorizontalAlignment = column.ColumnAttribute.HorizontalAlignment,
                    };
                    textBlock.SetFontSizeKey(column.GridAttribute.FontSize);
                    border.Child = textBlock;

                    // The foreground brush key is computed from the field, its value and the
                    // column's Color.
                    string foregroundKey = FieldColorKeyCoverter.Convert(Security.BadSecurity, property, keyValues, column.ColumnAttribute.Color, FieldColorKeyCoverter.ConvertStatus.NotSystemSet);
                    textBlock.SetForegroundKey(foregroundKey);

                    //添加元素
                    rowGrid.AddElement(border, columnI, 0, 1, 1);

                    //列索引加1
                    columnI++;
                }
                //回调到表格行
                foreach (var item in WhenTodoWhat)
                {
                    // Every predicate in WhenTodoWhat that accepts the item runs its action on the
                    // finished row grid, so actions can override cell content or styling.
                    if (item.Key(row))
                    {
                        item.Value(rowGrid);
                    }
                }


                // Rows are only stored here; RenderData adds them to Children.
                DataRows.Add(rowGrid);
                rowI++;
            }

        }

        public ObservableCollection<Grid> DataRows { set; get; } = new ObservableCollection<Grid>();
        /// <summary>
        /// 条件完成什么操作
        /// </summary>
        public Dictionary<Func<T, bool>, Action<Grid>> WhenTodoWhat { set; get; } = new Dictionary<Func<T, bool>, Action<Grid>>();
        public List<GridColumn> Columns { set; get; } = new List<GridColumn>();
        /// <summary>
        /// Holds the header's column definitions; RenderData copies their widths into each row by
        /// position.
        /// </summary>
        public System.Collections.Generic.List<ColumnDefinition> ColumnDefinitionList { set; get; } = new List<ColumnDefinition>();
        public IEnumerable<GridColumnAttribute> GridColumnAttribute { set; get; }

        public GridAttribute GridAttribute { get; set; }



        /// <summary>
        /// Adds the element to this grid's Children and sets its Grid position and spans.
        /// </summary>
        void AddElement(UIElement element, int column, int row, int column_span = 1, int row_span = 1)
        {
            Children.Add(element);
            Grid.SetColumn(element as UIElement, column);
            Grid.SetColumnSpan(element as UIElement, column_span);
            Grid.SetRow(element as UIElement, row);
            Grid.SetRowSpan(element as UIElement, row_span);
        }

        /// <summary>
        /// Rebuilds the header grid with one ColumnDefinition per column, sized by the attribute's
        /// Width and UnitType. MaxWidth is applied only when it is nonzero.
        /// </summary>
        public void RenderHeader()
        {
            Grid headerGrid = new Grid();
            ColumnDefinitions.Clear();
            ColumnDefinitionList.Clear();
            headerGrid.MinHeight = GridAttribute.RowHeight;
            int columnI = 0;

            foreach (var column in Columns)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition()
                {
                    Width = new GridLength(column.ColumnAttribute.Width, column.ColumnAttribute.UnitType),
                };
                var cMaxWidth = column.ColumnAttribute.MaxWidth;
                if (cMaxWidth != 0)
                {
                    columnDefinition.MaxWidth = cMaxWidth;
                }
                headerGrid.ColumnDefinitions.Add(columnDefinition);
                ColumnDefinitionList.Add(columnDefinition);
                //正文
                TextBlock tb = new TextBlock()
                {
                    Text = column.ColumnAttribute.HeaderText
                };
                tb.SetFontSizeKey(column.GridAttribute.FontSize);
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                // One RowDefinition is added for the header row, on the first column only.
                if (columnI == 0) RowDefinitions.Add(new RowDefinition());
                var border = new System.Windows.Controls.Border()
                {
                    BorderThickness = gf.GetBorderThickness(columnI,  0, 1,Columns.Count)
                };

                border.SetBorderBrushKey(BrushKeys.L1);
                border.Child = tb;

                headerGrid.AddElement(border, columnI, 0, 1, 1);
                columnI++;
            }


            // The header occupies row 0 and spans all columns.
            AddElement(headerGrid, 0, 0, Columns.Count, 1);


            // The data rows are placed once the header is loaded and visible. These handlers are
            // added again on every render, so they can run several times.
            headerGrid.Loaded += RenderData;
            headerGrid.IsVisibleChanged += (s, args) => RenderData(s, EventArgs.Empty);

        }

        /// <summary>
        /// Places the stored row grids in rows 1 to n under the header, sizing them from the
        /// header.
        /// </summary>
        public void RenderData(object sender, EventArgs e)
        {
            Grid headerGrid = sender as Grid;
            // Rows are only placed while the header is visible. If the header is hidden at load
            // time, the rows are placed once it becomes visible.
            if (headerGrid!=null && headerGrid.IsVisible)
            {
                int rowI = 1;
                foreach (var row in DataRows)
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    // A RowDefinition is added only when missing, so repeat calls do not grow the
                    // list. With 3 rows and 1 header definition, the first call adds three and
                    // later calls add none.
                    if (RowDefinitions.Count <= rowI) RowDefinitions.Add(rowDefinition);
                    row.Width = headerGrid.Width;
                    int columnI = 0;
                    foreach (ColumnDefinition definition in row.ColumnDefinitions)
                    {
                        // Each row has one definition per column from SetData, so the index lines
                        // up with ColumnDefinitionList.
                        definition.Width = ColumnDefinitionList[columnI].Width;
                        columnI++;
                    }

                    // Removing the row first lets repeated calls re-add it without placing it
                    // twice.
                    if (Children.Contains(row))
                    {
                        Children.Remove(row);
                    }
                    AddElement(row, 0, rowI, Columns.Count,1);
                    rowI++;
                }

                lastWidth = headerGrid.ActualWidth;
            }

        }

        double lastWidth;
    }
}
