/*
 * Shows a list of large trades in a read-only grid whose columns are generated from the public
 * properties of the nested row type, with each header's text taken from its property's Display
 * name. SetData wraps each incoming record in a row object, which also parses the amount and price
 * strings into hidden numbers. Clicking the amount or average-cost header skips the grid's own
 * sort: CustomSorting sets the direction itself, and UpdateBySorting rewrites the shared row
 * collection in numeric order. Rows are coloured by trade direction as they load, and the sorted
 * header carries an arrow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Text.RegularExpressions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Weldalio.Sdk.Misc;
using Weldalio.Util;

namespace Weldalio.Widgets {
    /// <summary>大笔交易详单</summary>
    public class BigTradeDetail : UserControl {
        /// <summary>
        /// InitGrid wires up everything the grid needs, including its columns, so the collection
        /// must exist before that call; the grid then becomes the control's whole content.
        /// </summary>
        public BigTradeDetail() {
            this.data_grid = new DataGrid { BorderThickness = new Thickness(1) };
            this.list_data = new ObservableCollection<TabHeaderClass>();
            InitGrid();
            this.Content = data_grid;
            this.Padding = new Thickness(0, 1, 15, 15);
        }

        #region 业务逻辑

        ///<summary>设置数据</summary>
        ///<param name="data">数据</param>
        public void SetData(List<big_trade_detail_class> data) {

            // Detaching the source before clearing and refilling keeps the grid from reacting to
            // each single change. The same collection object is reattached, so the sorting code,
            // which reorders list_data, still controls what is shown. data must not be null, since
            // the loop would throw.
            this.data_grid.ItemsSource = null;
            list_data.Clear();
            foreach (big_trade_detail_class sub_data in data) {
                // Only time, direction, money and average price are copied; the row object derives
                // its numeric sort keys from the money and price strings.
                list_data.Add(new TabHeaderClass(sub_data.time, sub_data.fangxiang, sub_data.money, sub_data.ave_price));
            }
            this.data_grid.ItemsSource = list_data;
        }

        #endregion


        #region 私有方法

        private void InitGrid() {
            data_grid.RowHeight = 24;
            data_grid.IsReadOnly = true;
            data_grid.ItemsSource = list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            // The sorting handler captures this variable, so the next click can strip the arrow
            // from whichever header was sorted before.
            DataGridColumn last_column = null;
            data_grid.Sorting += delegate (object sender, DataGridSortingEventArgs e) {
                // Removing both arrow characters works whichever arrow was appended, including
                // when the same header is clicked again and last_column is still that column.
                if ((last_column != null) && (last_column.Header is DataGridColumnHeader)) {
                    string strContent = (last_column.Header as DataGridColumnHeader).Content.ToString();
                    strContent = strContent.Replace("↑", "");
                    strContent = strContent.Replace("↓", "");
                    (last_column.Header as DataGridColumnHeader).Content = strContent;
                }
                last_column = e.Column;
                // Headers built in AutoGeneratingColumn are DataGridColumnHeader objects, and
                // these type checks depend on that; a plain string header would get no arrow and
                // no numeric sorting.
                if (last_column.Header is DataGridColumnHeader) {
                    var content = (last_column.Header as DataGridColumnHeader).Content;
                    // The Sorting event fires before the grid applies the new sort, so
                    // SortDirection still holds the old direction here. An ascending column is
                    // about to turn descending, which is why it gets ↓, while an unsorted or
                    // descending column gets ↑.
                    string arrow = "↑";
                    if (last_column.SortDirection == ListSortDirection.Ascending) {
                        arrow = "↓";
                    }
                    (last_column.Header as DataGridColumnHeader).Content = content.ToString() + arrow;
                    // The match is on the header's display text, so renaming the "大单金额" or
                    // "平均成本" label in the Display attribute turns off numeric sorting for it.
                    if (content.ToString().Contains("大单金额") || content.ToString().Contains("平均成本")) {
                        // Other columns fall through to the grid's default sort, which compares
                        // the bound string values.
                        CustomSorting(e);
                    }
                }
                // The selection is cleared after every header click, whichever way the sort was
                // done.
                this.data_grid.SelectedIndex = -1;
            };

            this.data_grid.Loaded += delegate (object s1, RoutedEventArgs e1) {
                this.data_grid.Background = Brushes.Transparent;
                if (data_grid.Columns.Count >= 6) {
                    data_grid.Columns[4].Visibility = Visibility.Collapsed;
                    data_grid.Columns[5].Visibility = Visibility.Collapsed;
                }

            };

            // With row virtualization on, rows are reused and LoadingRow fires again on each
            // reuse, so the colour is recomputed from the row's own item every time. Both sell
            // directions use the fall brush; buys, and any direction text containing neither
            // phrase (including an empty one), use the rise brush.
            this.data_grid.LoadingRow += new EventHandler<DataGridRowEventArgs>(delegate (object sender, DataGridRowEventArgs e) {
                var row = e.Row;
                var tmpModel = row.DataContext as TabHeaderClass;
                if (tmpModel == null) return;
                if (tmpModel.fangxiang.IndexOf("主动卖出") >= 0 || tmpModel.fangxiang.IndexOf("被动卖出") >= 0) {
                    row.SetForegroundKey(BrushKeys.DataFall);
                } else {
                    row.SetForegroundKey(BrushKeys.DataRise);
                }
                row.SetBackgroundKey(BrushKeys.Transparent);
            });
            data_grid.ItemsSource = list_data;

            data_grid.SelectionMode = DataGridSelectionMode.Single;
            data_grid.EnableRowVirtualization = true;
            data_grid.EnableColumnVirtualization = true;
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            data_grid.AutoGeneratingColumn += (s, e) => {
                string hdr = e.PropertyName;
                // The parsed numbers serve only as sort keys, so no columns are generated for
                // them; the visible amount and cost columns stay bound to the original strings.
                if (e.PropertyName == "int_ave" || e.PropertyName == "int_total") {
                    e.Cancel = true;
                    return;
                }
                // The header label comes from the property's Display name (for example, total
                // shows as 大单金额) and falls back to the raw property name when the attribute is
                // absent; the sorting handler matches on this label.
                PropertyInfo info = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties()
                    .FirstOrDefault(x => x.Name == e.PropertyName);
                if (info != null) {
                    DisplayAttribute da = info.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
                    if (da != null)
                        hdr = da.Name;
                }
                // The header is a DataGridColumnHeader instance rather than plain text, so the
                // Sorting handler can read and rewrite its Content.
                var dataGridHeaderTemplate = new DataGridColumnHeader() { Content = hdr, FontSize = Theme.Fonts.Smaller, HorizontalContentAlignment = HorizontalAlignment.Center };
                dataGridHeaderTemplate.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
                var column = new DataGridTextColumn
                {
                    Header = dataGridHeaderTemplate,
                };
                Style cell_style = Theme.MakeCellStyleCopy();
                // Cell text is right-aligned with a small right pad; only the time column
                // additionally gets left alignment and left padding.
                Style template = new Style(typeof(TextBlock));
                template.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                template.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                template.Setters.Add(new Setter(TextBlock.FontSizeProperty, Theme.Fonts.Smaller));
                template.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0, 0, 4, 0)));
                if (e.PropertyName == "time") {
                    template.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                    template.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(4, 0, 0, 0)));
                }
                // The binding path is the property name, and the column takes it as its
                // SortMemberPath, which is the path UpdateBySorting later receives as total or
                // ave.
                var col_bind = new Binding(e.PropertyName);
                column.Binding = col_bind;
                column.Width = 72;
                column.ElementStyle = template;
                column.CellStyle = cell_style;
                e.Column = column;
            };
        }
        #endregion

        #region 嵌入类
        /// <summary>
        /// Row model for the grid: four display strings plus two numeric copies computed once in
        /// the constructor, so later changes to total or ave through their setters do not update
        /// the sort keys.
        /// </summary>
        public class TabHeaderClass {
            public TabHeaderClass(string co, string fx, string to, string av) {
                this.time = co;
                this.fangxiang = fx;
                this.total = to;
                this.ave = av;
                try {
                    // Every character except digits and '-' is removed before conversion, so
                    // "1200万元" gives 1200. A string with no digits, a value beyond the int range,
                    // or a null string throws inside the try and leaves 0.
                    int_total = Convert.ToInt32(Regex.Replace(this.total, @"[^0-9\-]", ""));
                } catch (Exception) {
                    int_total = 0;
                }
                // A limit prefix, as in "(涨停)12.50", is stripped along with any other non-numeric
                // text, so that price still sorts as 12.5.
                try {
                    // Digits, '-' and '.' are kept, so "12.50" becomes 12.5.
                    this.int_ave = Convert.ToDouble(Regex.Replace(this.ave, @"[^0-9\-\.]", ""));
                } catch (Exception) {
                    // Unparsable text, such as a bare "-" or more than one '.', sorts as 0.
                    int_ave = 0;
                }
            }
            [Display(Name = "时间")]
            public string time { get; set; }
            [Display(Name = "方向")]
            public string fangxiang { get; set; }
            [Display(Name = "大单金额")]
            public string total { get; set; }
            [Display(Name = "平均成本")]
            public string ave { get; set; }
            public double int_ave { get; set; }
            public int int_total { get; set; }
        }
        #endregion

        #region 私有成员
        private DataGrid data_grid;
        /// <summary>
        /// This is the one collection the grid shows; SetData refills it and UpdateBySorting
        /// reorders it in place, and neither replaces the object.
        /// </summary>
        private ObservableCollection<TabHeaderClass> list_data;
        #endregion



        private void CustomSorting(DataGridSortingEventArgs e) {


            // Marking the event handled stops the grid's own sort, so the direction has to be set
            // here by hand.
            e.Handled = true;
            // A column sorted for the first time, or one whose direction the grid's own sort of
            // another column cleared, begins ascending; otherwise its direction is turned.
            if (e.Column.SortDirection != null) {
                if (e.Column.SortDirection == ListSortDirection.Ascending) {
                    e.Column.SortDirection = ListSortDirection.Descending;
                } else {
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }
            } else {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            ListSortDirection direction = e.Column.SortDirection.Value;
            // Sort descriptions left by an earlier default sort of another column would reorder
            // the view on top of the in-place order, so they are cleared first.
            CollectionViewSource.GetDefaultView(data_grid.ItemsSource).SortDescriptions.Clear();
            UpdateBySorting(e.Column.SortMemberPath, direction);
        }
        private void UpdateBySorting(string path, ListSortDirection direction) {

            // A copy is sorted because list_data is cleared before the sorted items are written
            // back. OrderBy is stable, so rows with equal keys (for instance several unparsable
            // amounts at 0) keep their current relative order.
            List<TabHeaderClass> datalist = new List<TabHeaderClass>(list_data);
            List<TabHeaderClass> newlist = null;
            if (direction == ListSortDirection.Ascending)//升序
            {
                if (path.Equals("ave")) {
                    newlist = datalist.OrderBy(it => it.int_ave).ToList();
                } else if (path.Equals("total")) {
                    newlist = datalist.OrderBy(it => it.int_total).ToList();
                }
            } else//降序
             {
                if (path.Equals("ave")) {
                    newlist = datalist.OrderByDescending(it => it.int_ave).ToList();
                } else if (path.Equals("total")) {
                    newlist = datalist.OrderByDescending(it => it.int_total).ToList();
                }
            }
            list_data.Clear();
            foreach (TabHeaderClass it in newlist) {
                list_data.Add(it);
            }
            // Refresh makes the default view re-read the collection after the bulk clear-and-add.
            CollectionViewSource.GetDefaultView(data_grid.ItemsSource).Refresh();
        }

    }

}
