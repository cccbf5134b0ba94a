/*
 * Shows a grid of stocks that had large trades, and refreshes it about every 30 seconds.
 * Refresh_DataAsync requests the USHA and USZA super-cash data and merges it.
 * market_cash_replyAsync keeps trades at or above the amount chosen in cb_sel, sums them per code
 * into dic_tabclass, asks for realtime quotes, and rebuilds the TabHeaderClass rows in list_data
 * on the UI thread. A thread-pool timer counts timer_value down once per second and starts the
 * next refresh. Grid handlers add custom sorting on the int_ twins and open a detail window filled
 * from dic_tabclass.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using QuickBrushes = Weldalio.Sdk.QuickBrushes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Weldalio.Widgets
{
	/// <summary>
	/// UserControl1.xaml 的交互逻辑
	/// </summary>
	public partial class UserControl1 : UserControl
	{
		public UserControl1()
		{
			InitializeComponent();

            // Attaches themed brush resource keys to the panel, the two combo-box borders and the
            // grid instead of fixed brushes.
            BorderExtension.SetBackgroundKey(br_panel, BrushKeys.Module);
            BorderExtension.SetBorderBrushKey(br_panel, "SuperTrade.Static.BorderBrush");
            BorderExtension.SetBorderBrushKey(br_combox_left, "SuperTrade.Static.BorderBrush");
            BorderExtension.SetBorderBrushKey(br_combox_right, "SuperTrade.Static.BorderBrush");
            ControlExtension.SetBorderBrushKey(data_grid, "SuperTrade.Static.BorderBrush");
            BorderExtension.SetBackgroundKey(br_datagrid, "DataGridRow.Static.Background");

			// Column generation, sorting and click handlers must be wired before the first refresh
			// fills list_data, because columns are generated when items first appear.
			InitGrid();


            // The timer is created with a 1000 ms interval and is only started after a refresh
            // finishes, on success or on failure, so the countdown never overlaps a request.
            m_reqeuset_timer.Stop();
			// System.Timers.Timer raises Elapsed on a pool thread, so every UI change goes through
			// Dispatcher.Invoke. Trace from 30: ticks show 29 down to 0, and the next tick sees 0,
			// stops, resets to 30 and refreshes. Refreshes are therefore about 31 ticks apart plus
			// request time.
			m_reqeuset_timer.Elapsed += (sender, e) =>
			{
				if (timer_value > 0)
				{
					timer_value--;
					this.Dispatcher.Invoke(() =>
                    {
                        tb_state.Text = "请求结束，最后请求时间:" + last_time + "。 （距离下次刷新还剩" + timer_value.ToString() + "s）";
                        // Start on an already running timer keeps it running, so the 1 s ticks
                        // continue.
                        m_reqeuset_timer.Start();
					}, DispatcherPriority.Send);
				}
				else
				{
					// Stopping here means a slow request cannot pile up further ticks; the timer
					// is restarted inside market_cash_replyAsync.
					m_reqeuset_timer.Stop();
					timer_value = 30;
					this.Dispatcher.Invoke(() =>
					{
						tb_state.Text = "正在请求，请稍后。。。";
						Refresh_DataAsync();
					}, DispatcherPriority.Send);
				}
			};

			// Not awaited; the constructor returns while the first request runs, and the
			// completion path starts the timer.
			Refresh_DataAsync();
            this.IsVisibleChanged += (sender, e) => 
            {
                // Hiding the control pauses the countdown and showing it resumes it. timer_value
                // is kept, so the count continues where it stopped.
                if ((bool)e.NewValue==false)
                {
                    m_reqeuset_timer.Stop();
                }
                else
                {
                    m_reqeuset_timer.Start();
                }
            };

		}

		/// <summary>
		/// Runs once from the constructor. Its lambdas share the locals last_column, last_window
		/// and last_Detail, which live as long as the grid's handlers.
		/// </summary>
		private void InitGrid()
        {
            data_grid.ItemsSource = list_data;
            data_grid.SelectionMode = DataGridSelectionMode.Single;

            //设置列虚拟化
            //开启行的UI虚拟化。
            data_grid.EnableRowVirtualization = true;
            //开启列的UI虚拟化。
            data_grid.EnableColumnVirtualization = true;
            //设置水平滚动条
            data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;

            //DataGrid自动生成列的方法
            data_grid.AutoGeneratingColumn += (sender, e) =>
            {

                // The header defaults to the property name and is replaced by the DisplayAttribute
                // Name when one exists, so the int_ properties keep their raw names.
                var header = e.PropertyName;
                // The descriptor only gives the owning type, so the property is looked up again by
                // name through reflection to read its attributes.
                var pro = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties().FirstOrDefault(x => x.Name == e.PropertyName);
                if (pro != null)
                {
                    var display = pro.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
                    if (display != null)
                        header = display.Name;
                }
                //设置列头样式
                DataGridColumnHeader dc_header = new DataGridColumnHeader()
                {
                    Content = header
                };
                dc_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                // When blur is enabled, headers get a different background key so they blend with
                // the transparent grid set in Loaded.
                if (WeldalioBratenor.Current.is_enable_blur)
                {
                    DataGridColumnHeaderExtension.SetBackgroundKey(dc_header, BrushKeys.NotificationCenterWin10);
                }

                // Every generated column becomes a text column of width 77. The branches below
                // narrow or widen particular properties: code 68, shizhi 69, rise_percent 65 and
                // total 84.
                DataGridTextColumn column = new DataGridTextColumn
                {
                    Header = dc_header
                };

                Style cell_style = Theme.MakeCellStyleCopy();
                Style tb_style = new Style(typeof(TextBlock));
                //设置垂直方向居中
                tb_style.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));

                //设置这一列的绑定
                Binding bind = new Binding(e.PropertyName);
                column.Binding = bind;
                column.Width = 77;

                // A second binding to the same property feeds the cell Foreground through
                // color_convert, so colour can depend on the cell's own text.
                Binding new_bind = new Binding(e.PropertyName);

                //添加前景颜色转换器
                var temp_convert = new color_convert();
                // code and name use the plain text brush and are centred; link is centred and
                // light blue.
                if (e.PropertyName == "code" || e.PropertyName == "name")
                {
                    temp_convert.type_id = color_type.text;
                    if (e.PropertyName == "code")
                    {
                        column.Width = 68;
                    }
                    tb_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                }
                else if (e.PropertyName == "link")
                {
                    temp_convert.type_id = color_type.blue;
                    tb_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
                }
                else if (e.PropertyName == "shizhi" || e.PropertyName == "zhudong_buy" || e.PropertyName == "beidong_buy")
                {
                    temp_convert.type_id = color_type.rise;
                    tb_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                    if (e.PropertyName == "shizhi")
                        column.Width = 69;
                }
                else if (e.PropertyName == "zhudong_sell" || e.PropertyName == "beidong_sell")
                {
                    temp_convert.type_id = color_type.fall;
                    tb_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                }
                else
                {
                    // All other properties, including rise_percent and total, get rise_fall, whose
                    // colour depends on whether the text contains a minus sign.
                    temp_convert.type_id = color_type.rise_fall;
                    tb_style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                    if (e.PropertyName == "total")
                    {
                        column.Width = 84;
                    }
                    else if(e.PropertyName == "rise_percent")
                    {
                        column.Width = 65;
                    }
                }
                column.ElementStyle = tb_style;
                new_bind.Converter = temp_convert;
                cell_style.Setters.Add(new Setter(TextBlock.ForegroundProperty, new_bind));
                column.CellStyle = cell_style;
                e.Column = column;
            };

            // Changing the amount threshold resets the countdown and requests again at once. The
            // new threshold is read from cb_sel.SelectedIndex in Refresh_DataAsync.
            cb_sel.SelectionChanged += (sender, e) =>
            {
                timer_value = 30;
                tb_state.Text = "正在请求，请稍后。。。";
                Refresh_DataAsync();
            };


            data_grid.PreviewMouseDoubleClick += (sender, e) =>
            {
                // Swallowing double-clicks keeps the grid from reacting to them.
                e.Handled = true;
            };


            DataGridColumn last_column = null;
            WeldalioWindow last_window = null;
            BigTradeDetail last_Detail = null;

            //Grid行点击事件
            data_grid.PreviewMouseDown += (sender, e) =>
            {
                // Only a click on the link cell's TextBlock, whose text is "查看详情", opens details.
                // Clicks elsewhere pass through so normal row selection still works.
                if (e.OriginalSource is TextBlock && (e.OriginalSource as TextBlock).Text == "查看详情")
                {
                    try
                    {
                        DependencyObject obj_ = e.OriginalSource as DependencyObject;
                        // The click target is a TextBlock inside a cell, so the row is found by
                        // walking up to the nearest DataGridRow ancestor.
                        var find_row = obj_.get_nearest_parent_with_type<DataGridRow>();
                        if (find_row != null)
                        {
                            string code = (find_row.Item as TabHeaderClass).code;
                            table_class table_temp = null;
                            // dic_tabclass is cleared at the start of each refresh. A click made
                            // before the reply is processed finds no entry and does nothing.
                            if (dic_tabclass.TryGetValue(code, out table_temp))
                            {
                                // If the previous detail window and its content are still visible,
                                // they are reused and only the data and titles are updated, so at
                                // most one detail window is kept in step.
                                if (last_window != null && last_window.IsVisible && last_Detail != null && last_Detail.IsVisible)
                                {
                                    last_Detail.SetData(table_temp.list_Value);
                                    string title = (find_row.Item as TabHeaderClass).name + "(" + (find_row.Item as TabHeaderClass).code.ToString() + ") 大单详情";
                                    last_window.Title = title;
                                    last_window.SetTitleContent(title);
                                }
                                else 
                                {
                                    // Otherwise a fixed 316×360, non-resizable window is created
                                    // and remembered in the shared locals for later clicks.
                                    WeldalioWindow module_window = new WeldalioWindow(true, false);
                                    last_window = module_window;
                                    
                                    BigTradeDetail detail = new BigTradeDetail();
                                    last_Detail = detail;
                                    detail.SetData(table_temp.list_Value);
                                    module_window.Content = detail;

                                    module_window.ResizeMode = ResizeMode.NoResize;

                                    module_window.Width = 316;
                                    module_window.Height = 360;
                                    module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                                    module_window.Focus();

                                    // Title and caption tweaks wait for Loaded, when the caption
                                    // bar and maximize button are available.
                                    module_window.Loaded += (sender1, e1) =>
                                    {

                                        string title = (find_row.Item as TabHeaderClass).name + "(" + (find_row.Item as TabHeaderClass).code.ToString() + ") 大单详情";
                                        module_window.Title = title;
                                        module_window.SetTitleContent(title);

                                        module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                                        module_window.MaximizeButton.Visibility = Visibility.Hidden;

                                    };
                                    module_window.Unloaded += (s1, e1) =>
                                    {
                                        // Clearing Content on unload detaches the detail control
                                        // from the closed window.
                                        module_window.Content = null;
                                    };

                                    module_window.Show();
                                }
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }
                    // Marking the click handled stops the grid from also selecting the row,
                    // whether or not a window opened; errors inside the block are discarded.
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            };


            //列头选择事件
            data_grid.Sorting += (sender, e) =>
            {
                //恢复上次DataGrid的列头样式
                if (last_column != null)
                {
                    // The previous sorted header loses its arrow. Its SortDirection is cleared
                    // only when a different column is sorted, so re-sorting the same column can
                    // toggle.
                    if (last_column.Header is DataGridColumnHeader)
                    {
                        string content_temp = (last_column.Header as DataGridColumnHeader).Content.ToString();
                        content_temp = content_temp.Replace("↑", "");
                        content_temp = content_temp.Replace("↓", "");
                        (last_column.Header as DataGridColumnHeader).Content = content_temp;
                    }
                    if (last_column != e.Column)
                        last_column.SortDirection = null;
                }
                last_column = e.Column;
                //设置DataGrid的列头样式
                if (last_column.Header is DataGridColumnHeader)
                {
                    var content = (last_column.Header as DataGridColumnHeader).Content;
                    // SortDirection still holds the previous direction here. Ascending gets "↓"
                    // because the next sort will be descending; null or Descending gets "↑".
                    string tail = "↑";
                    if (last_column.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                        tail = "↓";
                    (last_column.Header as DataGridColumnHeader).Content = content.ToString() + tail;

                    // content was read before the arrow was appended, so cont is the plain header
                    // text.
                    string cont = content.ToString();
                    // code, name and link headers keep the grid's built-in sort. Every other
                    // column goes through CustomSorting, which reorders by the numeric int_ twin
                    // instead of the formatted string.
                    if (!cont.Contains("代码") && !cont.Contains("名称") && !cont.Contains("操作"))
                    {
                        CustomSorting(e);
                    }

                }

                // Sorting clears the selection, because rows may have moved.
                data_grid.SelectedIndex = -1;
            };


            data_grid.Loaded += (s1, e1) =>
            {
                if (WeldalioBratenor.Current.is_enable_blur)
                {
                    data_grid.Background = Brushes.Transparent;
                }

                // Auto-generation makes a column for every public property of TabHeaderClass: ten
                // display properties plus seven int_ twins, 17 in all. When columns follow
                // declaration order, indices 10 to 16 are the int_ twins, kept only as sort keys
                // and hidden here.
                if (data_grid.Columns.Count >= 17)
                {
                    data_grid.Columns[10].Visibility = Visibility.Collapsed;
                    data_grid.Columns[11].Visibility = Visibility.Collapsed;
                    data_grid.Columns[12].Visibility = Visibility.Collapsed;
                    data_grid.Columns[13].Visibility = Visibility.Collapsed;
                    data_grid.Columns[14].Visibility = Visibility.Collapsed;
                    data_grid.Columns[15].Visibility = Visibility.Collapsed;
                    data_grid.Columns[16].Visibility = Visibility.Collapsed;
                }

                // The initial order is a view sort on int_total descending, so the largest net
                // amount comes first. It is reapplied each time the grid's Loaded event fires.
                var view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new System.ComponentModel.SortDescription("int_total", System.ComponentModel.ListSortDirection.Descending));

            };
		}

        /// <summary>
        /// Together with lastSortMemberPath, this is the last custom sort. market_cash_replyAsync
        /// reapplies it after every refresh; until a custom sort happens the path is null and
        /// nothing is reapplied.
        /// </summary>
        private ListSortDirection lastSortDirection;

        private string lastSortMemberPath;
        /// <summary>
        /// Handles the event itself and sets the direction: the same path as last time flips the
        /// direction, and a new path starts Ascending. It clears the view's SortDescriptions,
        /// including the initial int_total one from Loaded, and then physically reorders list_data.
        /// </summary>
        private void CustomSorting(DataGridSortingEventArgs e)
        {
            // Eliminate auto sorting
            e.Handled = true;

            //check if new column needs sorting

            if (e.Column.SortMemberPath == lastSortMemberPath)
            {
                // Toggle sorting direction
                if (lastSortDirection == ListSortDirection.Ascending)
                    e.Column.SortDirection = System.ComponentModel.ListSortDirection.Descending;
                else
                    e.Column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
            }
            else
            {
                //default sorting is Ascending if no sorting for the new column is applied
                e.Column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
            }

            //save new sorting info
            lastSortDirection = e.Column.SortDirection.Value;
            // SortMemberPath is the bound property name, such as "total", and UpdateBySorting maps
            // it to the int_ field.
            lastSortMemberPath = e.Column.SortMemberPath;

            var view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
            view.SortDescriptions.Clear();

            //Apply sorting
            UpdateBySorting(lastSortMemberPath, lastSortDirection);
        }

        /// <summary>
        /// Sorts a copy of list_data by the int_ twin of path, then refills list_data in the new
        /// order. OrderBy is stable, so rows with equal keys keep their previous relative order.
        /// Paths map as follows: rise_percent to int_rise_percent, shizhi to int_shizhi, and so on
        /// through total to int_total.
        /// </summary>
        private void UpdateBySorting(string path, ListSortDirection direction)
        {
            // The copy is needed because list_data is cleared before the sorted items are added
            // back.
            List<TabHeaderClass> temp = new List<TabHeaderClass>(list_data);
            List<TabHeaderClass> list = null;
            if (direction == ListSortDirection.Ascending)//从小到大
            {
                if (path.Equals("rise_percent"))
                {
                    //对数据根据方针涨跌幅从小到大进行排序
                    list = temp.OrderBy(it => it.int_rise_percent).ToList();
                }
                else if (path.Equals("shizhi"))
                {
                    list = temp.OrderBy(it => it.int_shizhi).ToList();

                }
                else if (path.Equals("zhudong_buy"))
                {
                    list = temp.OrderBy(it => it.int_zhudong_buy).ToList();

                }
                else if (path.Equals("zhudong_sell"))
                {
                    list = temp.OrderBy(it => it.int_zhudong_sell).ToList();

                }
                else if (path.Equals("beidong_buy"))
                {
                    list = temp.OrderBy(it => it.int_beidong_buy).ToList();
                }
                else if (path.Equals("beidong_sell"))
                {
                    list = temp.OrderBy(it => it.int_beidong_sell).ToList();
                }
                else if (path.Equals("total"))
                {
                    list = temp.OrderBy(it => it.int_total).ToList();

                }
            }
            else//从大到小
            {
                if (path.Equals("rise_percent"))
                {
                    list = temp.OrderByDescending(it => it.int_rise_percent).ToList();
                }
                else if (path.Equals("shizhi"))
                {
                    list = temp.OrderByDescending(it => it.int_shizhi).ToList();

                }
                else if (path.Equals("zhudong_buy"))
                {
                    list = temp.OrderByDescending(it => it.int_zhudong_buy).ToList();

                }
                else if (path.Equals("zhudong_sell"))
                {
                    list = temp.OrderByDescending(it => it.int_zhudong_sell).ToList();

                }
                else if (path.Equals("beidong_buy"))
                {
                    list = temp.OrderByDescending(it => it.int_beidong_buy).ToList();

                }
                else if (path.Equals("beidong_sell"))
                {
                    list = temp.OrderByDescending(it => it.int_beidong_sell).ToList();

                }
                else if (path.Equals("total"))
                {
                    list = temp.OrderByDescending(it => it.int_total).ToList();

                }
            }
            // Refilling in place keeps the grid's ItemsSource the same object, so the columns and
            // handlers stay attached.
            list_data.Clear();
            foreach (var item in list)
            {
                list_data.Add(item);
            }

            // With the view's SortDescriptions cleared, the refresh shows the physical order just
            // built.
            ICollectionView view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
            view.Refresh();
        }

        /// <summary>
        /// Chooses which brush color_convert returns. Only rise_fall looks at the cell value.
        /// </summary>
        public enum color_type
        {
            text = 0,
            rise = 1,
            fall = 2,
            rise_fall = 3,
            blue = 4,
        }

        /// <summary>
        /// Returns a foreground brush for a cell from its type_id, which AutoGeneratingColumn sets
        /// per column. For rise_fall, text containing '-', such as "-12万" or "-0.50%", gets the
        /// fall brush, and any other text, such as "+1.23%" or "0.00%", gets the rise brush.
        /// </summary>
        public class color_convert : IValueConverter
        {
            public color_type type_id;
            /// <summary>
            /// The binding is only read for colour, so ConvertBack passes the value through
            /// unchanged.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (type_id == color_type.text)
                {
                    return QuickBrushes.StaticText;
                }
                else if (type_id == color_type.blue)
                {
                    return Brushes.LightBlue;
                }
                else if (type_id == color_type.rise)
                {
                    return QuickBrushes.DataRise;
                }
                else if (type_id == color_type.fall)
                {
                    return QuickBrushes.DataFall;
                }
                else
                {
                    if (((string)value).IndexOf("-") >= 0)
                    {
                        return QuickBrushes.DataFall;
                    }
                    else
                    {
                        return QuickBrushes.DataRise;
                    }
                }
            }
        }

        /// <summary>
        /// One grid row. The string properties hold formatted display text with DisplayAttribute
        /// names used as headers. The int_ twins hold numbers parsed from that text, used only as
        /// sort keys.
        /// </summary>
        public class TabHeaderClass
        {
            [Display(Name = "代码")]
            public string code { set; get; }
            [Display(Name = "名称")]
            public string name { set; get; }
            [Display(Name = "流通市值")]
            public string shizhi { set; get; }
            [Display(Name = "主动买入")]
            public string zhudong_buy { set; get; }
            [Display(Name = "被动买入")]
            public string beidong_buy { set; get; }
            [Display(Name = "主动卖出")]
            public string zhudong_sell { set; get; }
            [Display(Name = "被动卖出")]
            public string beidong_sell { set; get; }
            [Display(Name = "总买入净额")]
            public string total { set; get; }
            [Display(Name = "涨幅")]
            public string rise_percent { set; get; }
            [Display(Name = "操作")]
            public string link { set; get; }
            public int int_shizhi { set; get; }
            public int int_zhudong_buy { set; get; }
            public int int_beidong_buy { set; get; }
            public int int_zhudong_sell { set; get; }
            public int int_beidong_sell { set; get; }
            public int int_total { set; get; }
            public double int_rise_percent { set; get; }
            /// <summary>
            /// Each int_ twin keeps only digits and '-' from its string and parses the result.
            /// "123亿" gives 123 and "-45万" gives -45. For rise_percent, "+1.23%" gives 123: with
            /// two fixed decimals, the key is the percentage times 100. Empty text or a number
            /// outside the Int32 range throws and is stored as 0.
            /// </summary>
            public TabHeaderClass(string co, string na, string shi, string zhub, string beib, string zhus, string beis, string to, string rise, string li)
            {
                code = co;
                name = na;
                shizhi = shi;
                zhudong_buy = zhub;
                beidong_buy = beib;
                zhudong_sell = zhus;
                beidong_sell = beis;
                total = to;
                rise_percent = rise;
                link = li;
                try
                {
                    int_shizhi = Convert.ToInt32(Regex.Replace(shizhi, @"[^0-9\-]", ""));

                }
                catch (Exception)
                {
                    int_shizhi = 0;
                }
                try
                {
                    int_zhudong_buy = Convert.ToInt32(Regex.Replace(zhudong_buy, @"[^0-9\-]", ""));

                }
                catch (Exception)
                {
                    int_zhudong_buy = 0;
                }
                try
                {
                    int_zhudong_sell = Convert.ToInt32(Regex.Replace(zhudong_sell, @"[^0-9\-]", ""));

                }
                catch (Exception)
                {
                    int_zhudong_sell = 0;
                }
                try
                {
                    int_beidong_sell = Convert.ToInt32(Regex.Replace(beidong_sell, @"[^0-9\-]", ""));

                }
                catch (Exception)
                {
                    int_beidong_sell = 0;
                }
                try
                {
                    int_beidong_buy = Convert.ToInt32(Regex.Replace(beidong_buy, @"[^0-9\-]", ""));

                }
                catch (Exception)
                {
                    int_beidong_buy = 0;
                }
                try
                {
                    int_total = Convert.ToInt32(Regex.Replace(total, @"[^0-9\-]", ""));
                }
                catch (Exception)
                {
                    int_total = 0;
                }

                try
                {
                    int_rise_percent = Convert.ToInt32(Regex.Replace(rise_percent, @"[^0-9\-]", ""));
                }
                catch (Exception)
                {
                    int_rise_percent = 0;
                }
                
            }
        }

        /// <summary>
        /// Per-code totals of qualifying large trades by class, their net total, and the detail
        /// entries shown in BigTradeDetail. Instances are stored in dic_tabclass, keyed by code.
        /// </summary>
        public class table_class
        {
            public double Zhudong_Buy;
            public double Zhudong_Sell;
            public double BeiDong_Buy;
            public double BeiDong_sell;
            public double total;
            public List<big_trade_detail_class> list_Value;

            public table_class(double zb, double zs, double bb, double bs, double to, List<big_trade_detail_class> Value)
            {
                Zhudong_Buy = zb;
                Zhudong_Sell = zs;
                BeiDong_Buy = bb;
                BeiDong_sell = bs;
                total = to;
                list_Value = Value;
            }
        }

        /// <summary>
        /// Copied from cb_market. Index 1 restricts rows to securities contained in list_self.
        /// </summary>
        int sel_index = 0;
        double cb_money = 1000;

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            sel_index = cb_market.SelectedIndex;
        }
        private List<Security> list_self;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            m_reqeuset_timer.Stop();
            timer_value = 30;
            tb_state.Text = "正在请求，请稍后。。。";
            Refresh_DataAsync();
        }
        private int timer_value = 30;
        private string last_time = "";
        System.Timers.Timer m_reqeuset_timer = new System.Timers.Timer(1000);
        /// <summary>
        /// Rebuilds dic_tabclass and list_data from scratch. The cb_sel index picks the threshold
        /// in units of ten thousand: 0 gives 100, 1 gives 500, 2 gives 1000, and anything else
        /// gives 2000. Index 1 therefore keeps trades of at least 5,000,000. The two markets are
        /// requested one after the other with the same empty code list.
        /// </summary>
        public async Task Refresh_DataAsync()
		{
            dic_tabclass.Clear();

            if (cb_sel.SelectedIndex == 0)
            {
                cb_money = 100;
            }
            else if (cb_sel.SelectedIndex == 1)
            {
                cb_money = 500;
            }
            else if (cb_sel.SelectedIndex == 2)
            {
                cb_money = 1000;
            }
            else
            {
                cb_money = 2000;
            }
            var list_Code = new List<Code>();
            DataResponseV3 data_rr = await NewProtocol.DataCenter.RequestSuperCashV3(Market.Parse("USHA"), list_Code, 1000000);
            var reply = new SuperCashReplyData(data_rr);

            DataResponseV3 data_rr2 = await NewProtocol.DataCenter.RequestSuperCashV3(Market.Parse("USZA"), list_Code, 1000000);
            var reply2 = new SuperCashReplyData(data_rr2);

            // The replies are merged into one code-to-records map. ToDictionary throws if a code
            // appears in both replies with different entries, and that exception is not caught in
            // this method.
            var list_Union = reply.Dic_Code_To_List_Data.Union(reply2.Dic_Code_To_List_Data).ToDictionary(kv => kv.Key, kv => kv.Value);
            await market_cash_replyAsync(list_Union);
		}

        //记录store里面的数据，用于列头排序
        private ObservableCollection<TabHeaderClass> list_data = new ObservableCollection<TabHeaderClass>();

        private Dictionary<string, table_class> dic_tabclass = new Dictionary<string, table_class>();

        /// <summary>
        /// Aggregates each code's records, drops codes with no qualifying trade, then fetches name,
        /// rise percentage and LTSZ for the survivors. Rows are built only for codes found in
        /// dic_tabclass. The last step publishes the rows, reapplies the last custom sort and
        /// restarts the countdown on the UI thread. On any exception the timer is restarted and the
        /// previous rows stay.
        /// </summary>
        private async Task market_cash_replyAsync(Dictionary<string,List<Dictionary<uint,string>>> list_Data)
        {
            try
            {
                List<Security> list_Code_Security = new List<Security>();
                foreach (var kv in list_Data)
                {
                    string code = kv.Key;
                    var security = new Security(Market.Parse("USZA"), new Code(code));
                    // A code starting with '6' is paired with the USHA market, and every other
                    // code with USZA.
                    if (code[0] == '6')
                    {
                        security = new Security(Market.Parse("USHA"), new Code(code));
                    }

                    if (sel_index == 1)//如果只是自选
                    {
                        if (!list_self.Contains(security))
                        {
                            continue;
                        }
                    }

                    list_Code_Security.Add(security);

                    List<Dictionary<uint, string>> list = kv.Value;

                    double Zhudong_Buy = 0;
                    double Zhudong_Sell = 0;
                    double BeiDong_Buy = 0;
                    double BeiDong_sell = 0;
                    //每个个股的值
                    List<big_trade_detail_class> list_Value = new List<big_trade_detail_class>();
                    bool b_add = false;
                    foreach (var item in list)
                    {
                        // Records with fewer than four fields are skipped. The indexer reads four
                        // specific field IDs and throws if one is absent, which aborts the whole
                        // pass into the catch below.
                        if (item.Count >= 4)
                        {
                            string date_time, volclass, volume, transaction = "";
                            date_time = item[QuoteFields.date_time.FieldID];
                            volclass = item[QuoteFields.volclass.FieldID];
                            volume = item[QuoteFields.transaction_volume.FieldID];
                            transaction = item[QuoteFields.transaction_amount.FieldID];

                            DateTime date = converter.to_datetime(Convert.ToInt64(date_time), -8 * 3600, false);
                            var double_transaction = Convert.ToDouble(transaction);
                            var double_volume = Convert.ToDouble(volume);
                            // Unit price is amount divided by volume. With amount 12,345,678 and
                            // volume 1,000,000, the detail entry shows "1235万" and price "12.35".
                            var Unit_Price = double_transaction / double_volume;//单价
                            // Only trades at or above the threshold count. b_add is set even when
                            // volclass matches none of "1", "2", "-1" or "-2", so such a code is
                            // kept with zero sums.
                            if (double_transaction >= cb_money * 10000)
                            {
                                b_add = true;
                                if (volclass == "1")
                                {
                                    Zhudong_Buy += double_transaction;
                                    list_Value.Add(new big_trade_detail_class(date.ToString("HH:mm:ss"), "主动买入", (double_transaction / 10000).ToString("F0") + "万", Unit_Price.ToString("F2")));
                                }
                                else if (volclass == "2")
                                {
                                    BeiDong_Buy += double_transaction;
                                    list_Value.Add(new big_trade_detail_class(date.ToString("HH:mm:ss"), "被动买入", (double_transaction / 10000).ToString("F0") + "万", Unit_Price.ToString("F2")));

                                }
                                else if (volclass == "-1")
                                {
                                    Zhudong_Sell += double_transaction;
                                    list_Value.Add(new big_trade_detail_class(date.ToString("HH:mm:ss"), "主动卖出", (double_transaction / 10000).ToString("F0") + "万", Unit_Price.ToString("F2")));
                                }
                                else if (volclass == "-2")
                                {
                                    BeiDong_sell += double_transaction;
                                    list_Value.Add(new big_trade_detail_class(date.ToString("HH:mm:ss"), "被动卖出", (double_transaction / 10000).ToString("F0") + "万", Unit_Price.ToString("F2")));
                                }
                            }
                        }
                    }

                    // A code with no qualifying trade gets no dictionary entry, so it gets no
                    // quote request and no row.
                    if (!b_add)
                    {
                        list_Code_Security.Remove(security);
                        continue;
                    }


                    // Net amount is buys minus sells. With active buy 8,000,000, passive buy
                    // 2,000,000, active sell 3,000,000 and passive sell 1,000,000, the net is
                    // 6,000,000, shown as "600万".
                    var total = Zhudong_Buy + BeiDong_Buy - Zhudong_Sell - BeiDong_sell;

                    var table_temp = new table_class(Zhudong_Buy, Zhudong_Sell, BeiDong_Buy, BeiDong_sell, total, list_Value);
                    dic_tabclass[code] = table_temp;
                }


                HashSet<QuoteField> all_fields = new HashSet<QuoteField>
            {
                QuoteFields.full_code,
                QuoteFields.security_name,
                QuoteFields.rise_percentage,
                QuoteFields.LTSZ
            };


                var data_response0 = await NewProtocol.DataCenter.RequestRealtimeV2(list_Code_Security, all_fields);

                var reply = new RealtimeReplyData(data_response0, all_fields);

                List<TabHeaderClass> list_temp = new List<TabHeaderClass>();
                foreach (var item in reply.data)
                {
                    var security = item.Key;
                    var name = reply.data[security][QuoteFields.security_name].ValueAsString();
                    var rise_percent = reply.data[security][QuoteFields.rise_percentage].ValueAsDouble();
                    var shizhi = reply.data[security][QuoteFields.LTSZ].ValueAsDouble();

                    table_class table_temp = null;
                    // Quote replies are matched back to the aggregated totals by code string
                    // alone.
                    if (dic_tabclass.TryGetValue(security.Code.ToString(), out table_temp))
                    {
                        // Two decimals and a '%' are added, and a '+' only when positive. 1.234
                        // becomes "+1.23%", -0.5 becomes "-0.50%", and 0 becomes "0.00%".
                        var rise = rise_percent.ToString("F2") + "%";
                        if (rise_percent > 0)
                        {
                            rise = "+" + rise;
                        }
                        list_temp.Add(new TabHeaderClass(security.Code.ToString(), name,
                            (shizhi / 100000000).ToString("F0") + "亿",
                            (table_temp.Zhudong_Buy / 10000).ToString("F0") + "万",
                            (table_temp.BeiDong_Buy / 10000).ToString("F0") + "万",
                            (table_temp.Zhudong_Sell / 10000).ToString("F0") + "万",
                            (table_temp.BeiDong_sell / 10000).ToString("F0") + "万",
                            (table_temp.total / 10000).ToString("F0") + "万",
                            rise, "查看详情"));
                    }
                }

                // list_data is bound to the grid, so it is only modified on the dispatcher thread.
                this.Dispatcher.Invoke(() =>
                {
                    list_data.Clear();
                    foreach (var item in list_temp)
                    {
                        list_data.Add(item);
                    }
                    if (lastSortMemberPath != null)
                        UpdateBySorting(lastSortMemberPath, lastSortDirection);

                    last_time = DateTime.Now.ToString("HH:mm:ss");
                    // The status text always reports 30 s, matching the timer_value reset that
                    // came before this refresh.
                    tb_state.Text = "请求结束，最后请求时间:" + DateTime.Now.ToString("HH:mm:ss") + "。 （距离下次刷新还剩30s）";
                    m_reqeuset_timer.Start();
                }, DispatcherPriority.Send);

            }
            catch (Exception)
            {
                // Restarting on failure keeps the countdown going, so a later tick retries the
                // request.
                m_reqeuset_timer.Start();
            }
        }
    }
}
