/*
 * Shows large trades in a grid whose columns are generated from the nested row type's properties,
 * all bound to one shared observable collection that SetData refills. Each row wrapper parses its
 * amount and average-price text into numbers, rows are coloured by trade direction, and the
 * numeric helper columns are hidden on load. The amount and average-price headers sort the
 * collection in place on those numbers, other headers use the grid's text sort, and each click
 * moves an arrow onto the clicked header.
 */
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Reflection;
using Weldalio.Sdk.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Threading;
using Theme = Weldalio.UI.Theme;

namespace Module.TransactionDetails.Tools
{
    /// <summary>
    /// BigTradeDetail.xaml 的交互逻辑
    /// </summary>
    public partial class BigTradeDetail : UserControl
    {

        /// <summary>
        /// Row wrapper: the four display strings feed the visible columns, while int_total and
        /// int_ave hold numbers parsed from the amount and average-price text for numeric sorting.
        /// </summary>
        public class TabHeaderClass
        {
            [Display(Name = "代码")]
            public string code { get; set; }
            [Display(Name = "方向")]
            public string fangxiang { get; set; }
            [Display(Name = "大单金额")]
            public string total { get; set; }
            [Display(Name = "平均成本")]
            public string ave { get; set; }

            public double int_ave { get; set; }
            public int int_total { get; set; }
            public TabHeaderClass(string co, string fx, string to, string av)
            {
                code = co;
                fangxiang = fx;
                total = to;
                ave = av;
                try
                {
                    // Keeps only digits and minus signs before converting, so "-3,500" becomes
                    // -3500; an empty result, a value too large for Int32 or null text throws and
                    // is caught, leaving 0.
                    int_total = Convert.ToInt32(Regex.Replace(total, @"[^0-9\-]+", ""));
                }
                catch (Exception)
                {
                    int_total = 0;
                }
                try
                {
                    // Also keeps the decimal point, so "12.34元" parses as 12.34; text that does
                    // not form a number falls back to 0.
                    int_ave = Convert.ToDouble(Regex.Replace(ave, @"[^0-9\-\.]+", ""));
                }
                catch (Exception)
                {
                    int_ave = 0;
                }
            }
        }
        /// <summary>
        /// The one collection bound to the grid; UpdateBySorting reorders it by clearing and
        /// re-adding, so the binding never has to be reset.
        /// </summary>
        private ObservableCollection<TabHeaderClass> list_data = new ObservableCollection<TabHeaderClass>();

        public BigTradeDetail()
        {
            InitializeComponent();
            InitGrid();
        }
        /// <summary>
        /// Replaces all rows with the records in their given order; the code column is filled from
        /// each record's time value.
        /// </summary>
        public void SetData(List<Weldalio.Sdk.big_trade_detail_class> data)
        {
            list_data.Clear();
            foreach(var s in data)
            {
                list_data.Add(new TabHeaderClass(s.time, s.fangxiang, s.money, s.ave_price));
            }
        }
        private void InitGrid()
        {
            data_grid.ItemsSource = list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            // Captured by the Sorting handler so the arrow on the previously sorted header can be
            // removed on the next click.
            DataGridColumn last_column = null;
            data_grid.Sorting += (sender, e) =>
            {
                #region
                // Stripping first also covers a second click on the same header, so the name read
                // below is the bare header text.
                if (last_column != null)
                {
                    if (last_column.Header is DataGridColumnHeader)
                    {
                        var name = (last_column.Header as DataGridColumnHeader).Content.ToString();
                        name = name.Replace("↑", "");
                        name = name.Replace("↓", "");
                        (last_column.Header as DataGridColumnHeader).Content = name;
                    }
                }
                last_column = e.Column;
                if (last_column.Header is DataGridColumnHeader)
                {
                    var name = (last_column.Header as DataGridColumnHeader).Content;
                    // The grid has not flipped the direction yet, so the arrow shows the coming
                    // one: a currently ascending column gets ↓, an unsorted or descending one gets
                    // ↑, matching what the sort then applies.
                    string sortflag = "↑";
                    if (last_column.SortDirection == ListSortDirection.Ascending)
                    {
                        sortflag = "↓";
                    }
                    (last_column.Header as DataGridColumnHeader).Content = name + sortflag;   //排序添加标志，表示升序降序
                    // The amount and average price columns are sorted by hand on int_total and
                    // int_ave; the other columns use the grid's built-in text sort.
                    if (name.ToString().Contains("大单金额") || name.ToString().Contains("平均成本"))
                    {
                        CustomSorting(e);
                    }
                }
                data_grid.SelectedIndex = -1;
                #endregion
            };
            data_grid.Loaded += (s1, e1) =>
            {
                #region
                if (Bratenor.Current.is_enable_blur)
                {
                    data_grid.Background = Brushes.Transparent;
                }
                // Columns are generated in the row type's property order, so indexes 4 and 5 are
                // the int_ave and int_total helper columns.
                if (data_grid.Columns.Count >= 6)
                {
                    data_grid.Columns[4].Visibility = System.Windows.Visibility.Collapsed;
                    data_grid.Columns[5].Visibility = System.Windows.Visibility.Collapsed;
                }
                #endregion
            };
            data_grid.LoadingRow += (sender, e) =>
            {
                #region
                var row = e.Row;
                var item = row.DataContext as TabHeaderClass;
                if (item != null)
                {
                    // A direction containing either sell label gets the fall brush and anything
                    // else the rise brush; both branches set a colour because virtualized rows are
                    // reused for other items.
                    if (item.fangxiang.IndexOf("主动卖出") >= 0 || item.fangxiang.IndexOf("被动卖出") >= 0)
                    {
                        row.Foreground = QuickBrushes.DataFall;
                    }
                    else
                    {
                        row.Foreground = QuickBrushes.DataRise;
                    }

                    if (Bratenor.Current.is_enable_blur)
                    {
                        row.Background = Brushes.Transparent;
                    }
                }
                #endregion
            };
            data_grid.ItemsSource = list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                #region
                var name = e.PropertyName;
                // Reads the property's Display name for the header, falling back to the raw
                // property name.
                var info = (e.PropertyDescriptor as PropertyDescriptor).ComponentType
                    .GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);
                if (info != null)
                {
                    var attr = info.GetCustomAttributes(true)
                        .OfType<DisplayAttribute>().FirstOrDefault();
                    if (attr != null) name = attr.Name;
                }

                var header = new DataGridColumnHeader()
                {
                    Content = name
                };
                header.SetValue(HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center);
                if (Bratenor.Current.is_enable_blur)
                {
                    header.SetBackgroundKey("Brush.NotificationCenterWin10");
                }
                var column = new DataGridTextColumn()
                {
                    Header = header
                };
                var cellstyle = Theme.MakeCellStyleCopy();
                var textstyle = new Style(typeof(TextBlock));
                textstyle.Setters.Add(new Setter(TextBox.VerticalAlignmentProperty, VerticalAlignment.Center));
                // Binding by property name also gives the column its SortMemberPath, which
                // UpdateBySorting compares with "ave" and "total".
                Binding itemBind = new Binding(e.PropertyName);

                column.Binding = itemBind;
                column.Width = 72;
                column.ElementStyle = textstyle;
                column.CellStyle = cellstyle;
                e.Column = column;
                #endregion
            };
        }

        private void CustomSorting(DataGridSortingEventArgs e)
        {
            // Handling the event stops the built-in sort, so the new direction is set here:
            // unsorted or descending becomes ascending, ascending becomes descending.
            e.Handled = true;
            if (e.Column.SortDirection != null)
            {
                if (e.Column.SortDirection == ListSortDirection.Descending)
                {
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }
                else
                {
                    e.Column.SortDirection = ListSortDirection.Descending;
                }
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }

            var sortDirection = (ListSortDirection)e.Column.SortDirection;
            var sortMemberPath = e.Column.SortMemberPath;

            // Clears any text sort left on the view by another column, which would otherwise
            // reorder the refilled rows again.
            CollectionViewSource.GetDefaultView(data_grid.ItemsSource).SortDescriptions.Clear();
            UpdateBySorting(sortMemberPath, sortDirection);
        }
        void UpdateBySorting(string path, ListSortDirection direction)
        {
            #region
            // Sorts a copy so the shared collection can be cleared and refilled; OrderBy is
            // stable, so equal values, including text that parsed to 0, keep their current
            // relative order.
            var items = new List<TabHeaderClass>(list_data);
            List<TabHeaderClass> source = null;
            if (direction == ListSortDirection.Ascending)
            {
                if (path.Equals("ave"))
                {
                    source = items.OrderBy(it => it.int_ave).ToList();
                }
                else if (path.Equals("total"))
                {
                    source = items.OrderBy(it => it.int_total).ToList();
                }
            }
            else
            {
                if (path.Equals("ave"))
                {
                    source = items.OrderByDescending(it => it.int_ave).ToList();
                }
                else if (path.Equals("total"))
                {
                    source = items.OrderByDescending(it => it.int_total).ToList();
                }
            }
            list_data.Clear();
            foreach (var s in source)
            {
                list_data.Add(s);
            }
            CollectionViewSource.GetDefaultView(data_grid.ItemsSource).Refresh();
            #endregion
        }
    }
}
