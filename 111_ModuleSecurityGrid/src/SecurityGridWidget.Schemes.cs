/*
 * Rebuilds the grid's column headers and runs the windows that edit the column-header scheme.
 * re_create_colums resets the table to the same number of blank rows, clears every column lookup
 * and turns each column definition into a Field before assigning fields. add_header then gives
 * each header its content and handlers: sort-on-click, a restore or sequence label, a search
 * trigger or a settings drop menu, chosen by block, function and page. The static scheme-window
 * methods read the static Header_menu_targe, so it must point at the right widget before they run.
 * Sorting state lives in sort_field, sort_column_header and is_first_requset, which several
 * handlers reset before re-requesting securities from the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp,
    ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable,
    IScollToSpecifyIndex,IMainAndFollow,ISecuritySearchConfig,ISetStockPoolDataSettable,IShanghaiFuturesGettabe
    {
        #region 改变列的类型，重新创建列
        /// <summary>
        /// Detaches ItemsSource first so the grid is not bound to the table while its rows are
        /// dropped and re-added.
        /// </summary>
        public void re_create_colums(board_type type, RelatedQuotationDefinition[] column_array)
        {
            data_grid.ItemsSource = null;

            // Keeps the row count but drops all cell values: a table with 20 rows ends with 20
            // empty rows.
            int row_count = data_table.Rows.Count;
            data_table.Clear();
            for (int i = 0; i < row_count; i++)
            {
                data_table.Rows.Add();
            }

            // Every column lookup is cleared together so none of them keeps entries for columns
            // that no longer exist.
            data_grid.Columns.Clear();
            _column_index.Clear();
            _column_disply_index.Clear();
            m_conrol_columns_defs.Clear();
            // Forces the request list to be recomputed, since the set of columns it was built from
            // has changed.
            is_need_calc_request_list = true;
            m_board_type = type;
            head_list = column_array;
            List<Field> columns = new List<Field>();
            foreach (var info in column_array)
            {
                // An empty itext means a plain quote column built from its numeric id and name;
                // otherwise it is an iwencai column, reusing related_obj when that is already an
                // IwencaiField and parsing name and itext when it is not.
                if (String.IsNullOrEmpty(info.itext))
                {
                    columns.Add(QuoteField.FromID((uint)info.id, info.name));
                }
                else
                {
                    if(info.related_obj!=null&&info.related_obj is IwencaiField)
                    {
                        columns.Add(info.related_obj as IwencaiField);
                    }
                    else
                        columns.Add(IwencaiField.from_ui_text(info.name, info.itext));
                }
            }
            // Field order follows column_array, so the n-th definition becomes the n-th field.
            fields = columns;
        }
        #endregion

        #region 设置列表头菜单
        /// <summary>
        /// Opens the local header-editing window for the widget in Header_menu_targe;
        /// on_close_scheme runs when it closes and decides whether to save.
        /// </summary>
        static void show_scheme_window()
        {

            var window = new WeldalioWindow(false, false)
            {
                Name = ModifySchemeStr,
                Title = ModifySchemeStr
            };
            window.DisableDragging();
            window.ResizeMode = ResizeMode.NoResize;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Content = new custom_list_head_set_module(Header_menu_targe);
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Closed += on_close_scheme;
            window.Owner = Window.GetWindow(Header_menu_targe);
            // Caption setup runs once the window has loaded. Under the F10_zuixin_jiaoyi function
            // the title gets the extra block-scheme text appended.
            window.Loaded += (sender1, e1) =>
            {
                (sender1 as WeldalioWindow).ResizeMode = ResizeMode.NoResize;
                WeldalioWindow w = (sender1 as WeldalioWindow);
                string str = Header_menu_targe.weldalio_func == weldalio_function.F10_zuixin_jiaoyi ?
                    ModifySchemeStr + ModifyBlockSameColSchemeStr : ModifySchemeStr;

                w.SetTitleContent(str);
                w.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                w.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            };
            window.ShowInTaskbar = false;
            window.Show();

        }
        /// <summary>
        /// Opens the web-based header editor by reusing the window that InstanceWindow.GetWebWindow
        /// returns. Nothing is shown when there is no InstanceWindow ancestor, no such window, or
        /// when its content is not a CefWinformBrowser.
        /// </summary>
        static void show_scheme_window2()
        {
            CefWinformBrowser wb = null;
            WeldalioWindow old_window = null;
            var win = Helpers.get_nearest_parent_with_type<InstanceWindow>(Header_menu_targe);
            if (win != null)
            {
                old_window = win.GetWebWindow(list_head_key, DispatchType.small_market, DispatchType.theme_block);
            }
            if (old_window != null)
            {
                wb = old_window.Content as CefWinformBrowser;
            }
            if (wb != null)
            {
                // The page receives the usable width, which is the widget width minus the scroll
                // bar: 800 - 17 gives 783.
                double width = Header_menu_targe.ActualWidth;
                width -= Header_menu_targe.scroll_bar.ActualWidth;
                wb.user_data = new head_scheme_info { width = width, type = Header_menu_targe.m_board_type };
                // Board types from hotetf_board to hotfound_board, both ends included by the enum
                // comparison, allow 5; every other board allows 1.
                int allownum = 1;
                if (Header_menu_targe.m_board_type >= board_type.hotetf_board && Header_menu_targe.m_board_type <= board_type.hotfound_board)
                {
                    allownum = 5;
                }
                // An empty Url marks the first use of this browser. The window is shrunk to 0×0,
                // the browser is flagged to set its own size, and the window is kept off the
                // taskbar.
                if (String.IsNullOrEmpty(wb.Url))
                {
                    old_window.WindowStateChangedCaptionBar();
                    wb.isSetWebSize = true;
                    old_window.Width = 0;
                    old_window.Height = 0;
                    old_window.ShowInTaskbar = false;
                }
                // The query carries allownum and the board type as its integer value under
                // tableId.
                wb.Url = String.Format("http://client.quotes-host.example/tableheader/_index.html?allownum={0}&tableId={1}",
                       allownum, (int)Header_menu_targe.m_board_type);
                old_window.HideCaptionBar();
                old_window.Name = ModifySchemeStr;
                old_window.Title = ModifySchemeStr;
                old_window.ResizeMode = ResizeMode.NoResize;
                old_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // A minimized window is restored first, because otherwise Show would leave it
                // minimized.
                if (old_window.WindowState == WindowState.Minimized)
                {
                    old_window.WindowState = WindowState.Normal;
                }
                old_window.Show();
            }
        }
        /// <summary>
        /// Handler for the header context menu's modify item. It opens the web editor and records
        /// the click with its labels.
        /// </summary>
        static void on_modify_scheme(object sender, RoutedEventArgs e)
        {
            show_scheme_window2();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.No, new string[]{
                "编辑","表头项"
            });
        }
        /// <summary>
        /// Same as on_modify_scheme; only the label sent with the recorded action differs.
        /// </summary>
        static void on_modify_scheme2(object sender, RoutedEventArgs e)
        {
            show_scheme_window2();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.No, new string[]{
                "编辑","表头项(web)"
            });
        }

        #endregion

        /// <summary>
        /// Shows the stock-picking page in a new window, first hiding the window that holds a
        /// browser or tip image from an earlier call. The window field is refreshed whenever the
        /// browser or tip image has moved to another host, so the latest host is hidden.
        /// </summary>
        private void popup_news_window(string url)
        {

            if (m_browser != null)
            {
                if (window == null || window.Content != m_browser)
                {
                    window = m_browser.get_nearest_parent_with_type<WeldalioWindow>();
                }
                if (window != null && window.IsVisible)
                {
                    window.Hide();
                }
            }
            if (ie6_image != null)
            {
                if (window == null || window.Content != ie6_image)
                {
                    window = ie6_image.get_nearest_parent_with_type<WeldalioWindow>();
                }
                if (window != null && window.IsVisible)
                {
                    window.Hide();
                }
            }
            // A new window is built on every call. The browser or tip image from the previous call
            // is moved into it rather than shared.
            var news_window = new WeldalioWindow(false, false) { Title = "问财选股" };
            // On an old browser engine, a fixed tip image is shown in place of the page, and url
            // is not used.
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    // The image is created once and kept in ie6_image. It loads from the res
                    // folder under the application base directory.
                    if (ie6_image == null)
                    {
                        ie6_image = new System.Windows.Controls.Image();
                        BitmapImage bitmap = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/ie6_tip.png"));
                        ie6_image.Height = 218;
                        ie6_image.Width = 329;
                        ie6_image.Source = bitmap;
                        ie6_image.Stretch = Stretch.None;
                    }
                    // A WPF element can have only one parent, so the image is taken out of its
                    // previous window before being placed in the new one.
                    var old_host = ie6_image.Parent as ContentControl;
                    if (old_host != null)
                    {
                        old_host.Content = null;
                    }
                    news_window.Content = ie6_image;
                }
                catch (Exception)
                {
                    news_window.Content = new Label()
                    {
                        Content = "您的IE版本过低，无法打开该页面。\r\n请升级至IE8及以上",
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                }
            }
            else
            {
                // A fresh WebBrowser replaces m_browser each time. Navigation waits until the
                // control has loaded.
                m_browser = new WebBrowser();
                news_window.Content = m_browser;
                m_browser.Loaded += (sender1, e1) =>
                {
                    m_browser.Navigate(url);
                };
            }
            news_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            news_window.Loaded += (sender1, e1) =>
            {
                var w = sender1 as WeldalioWindow;
                if (w != null)
                {


                    w.SetTitleContent("问财选股");
                    w.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                }

            };
            news_window.Show();
        }

        /// <summary>
        /// Close handler for the local header-editing window. When the scheme was changed it asks
        /// in a modal prompt and saves only if the prompt returns true; it then releases the editor
        /// and reactivates the widget's own window so focus goes back to it.
        /// </summary>
        static void on_close_scheme(object sender, EventArgs e)
        {
            var content = (sender as WeldalioWindow).Content as custom_list_head_set_module;
            if (content != null)
            {
                if (content.is_scheme_modify())
                {
                    WeldalioWindow save_scheme_window = new WeldalioWindow(false, false)
                    {
                        Title = "提示",
                        Owner=Window.GetWindow(Header_menu_targe),
                        Width=370,
                        Height=170,
                        BorderBrush=Brushes.Black,
                    };
                    SchemeTipQuestion sch = new SchemeTipQuestion();
                    save_scheme_window.Content = sch;
                    save_scheme_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    save_scheme_window.Focus();
                    save_scheme_window.ResizeMode = ResizeMode.NoResize;
                    save_scheme_window.Loaded += (sender1, e1) =>
                    {
                        (sender1 as WeldalioWindow).SetTitleContent("提示");
                        var w = sender1 as WeldalioWindow;
                        w.MaximizeButton.Visibility = System.Windows.Visibility.Collapsed;
                        w.MinimizeButton.Visibility = System.Windows.Visibility.Collapsed;
                    };

                    // ShowDialog returns a nullable bool, and its Value is read directly.
                    if (save_scheme_window.ShowDialog().Value)
                    {
                        content.save_scheme();
                    }


                }
            }

            content.ReleaseControl();
            var header_window = Window.GetWindow(Header_menu_targe);
            if (header_window != null)
            {
                header_window.Activate();
            }
        }

        /// <summary>
        /// Records user-resized column widths in m_conrol_columns_defs and saves the scheme. The
        /// zero-field column is ignored.
        /// </summary>
        void ColumnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var field = (sender as DataGridColumnHeader).Tag as Field;
            if (field.Equals(QuoteField.zero))
            {
                return;
            }
            // Widths are compared as truncated ints, so 80.6 and 80.2 both count as 80 and a
            // sub-pixel change causes no save.
            if (m_conrol_columns_defs[field].width != (int)(sender as DataGridColumnHeader).ActualWidth)
            {
                is_need_calc_request_list = true;
                m_conrol_columns_defs[field].width = (int)(sender as DataGridColumnHeader).ActualWidth;

                // The save is queued on the dispatcher at Send priority, so it runs after this
                // size-change handler has returned and not inside it.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    save_scheme(true);

                }), System.Windows.Threading.DispatcherPriority.Send, new object[0]);



            }


        }
        //修改表头
        void modify_scheme_by_setting(object obj, RoutedEventArgs e)
        {
            // show_scheme_window2 is static and reads Header_menu_targe, so it is pointed at this
            // widget before the call.
            Header_menu_targe =this;
            show_scheme_window2();
            WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.No, new string[]{
                "编辑","齿轮设置","表头项"
            });
        }
        /// <summary>
        /// Opens the block-stock adding widget in an owned, draggable window that closes on Escape.
        /// The widget is given this widget's block and the nearest IBlockStockChangeSetable
        /// ancestor as its block manager.
        /// </summary>
        void add_stock_by_setting(object obj, RoutedEventArgs e)
        {
            var BlockStockPopup = new WeldalioWindow(false, false)
            {
                Title = "盘口数据设置",
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize
            };
            var w = ModuleHost.GetViewableModule(InternalKeys.BlockStockAddSecurities).CreateWidget();
            (w as IHeaderSet).ShowHeader();
            BlockStockPopup.Content = w;
            BlockStockPopup.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
            BlockStockPopup.SizeToContent = SizeToContent.WidthAndHeight;
            BlockStockPopup.EnableEscapeQuit();
            BlockStockPopup.EnableDragging();
            BlockStockPopup.ShowInTaskbar = false;
            BlockStockPopup.Loaded += (sender1, e1) =>
            {
                // The caption bar is collapsed once the window has loaded, so the window shows
                // only the widget.
                BlockStockPopup.CaptionBar.Visibility = System.Windows.Visibility.Collapsed;
            };
            IBlockStockChangeSetable list_target_module = Helpers.get_nearest_parent_with_type<IBlockStockChangeSetable>(this);
            (w as IBlockStockSetable).BlockManager = list_target_module;
            (w as IBlockSettable).block = block;
            BlockStockPopup.Show();
            WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.No, new string[]{
               "添加股票","齿轮设置"
            });
        }
        /// <summary>
        /// Settings-menu action that clears any custom sort. The sorted header text goes back to
        /// the plain UniqueName, which drops the arrow, and the list is re-requested from the top
        /// with no selection.
        /// </summary>
        void check_sort_by_setting(object obj, RoutedEventArgs e)
        {

            sort_field = QuoteField.zero;
            restore_combo.Visibility = System.Windows.Visibility.Collapsed;//整个恢复菜单隐藏
            restore_head_text.Visibility = System.Windows.Visibility.Visible;
            SelfStockManager.instance.sort_type = SelfStockSortType.Normal;
            if (sort_column_header != null)
            {
                (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName;
            }
            set_scrollbar_value(0);
            is_first_requset = true;
            data_grid.UnselectAll();
            request_securites();
            WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.No, new string[]{
                "标记排序","齿轮设置"
            });

        }
        void add_sort_settting(DataGridColumnHeader column_header, Field field)
        {
            // Builds the zero-field header as a DockPanel holding a restore text, hidden at first,
            // and a settings icon that opens DropContextMenu.
            DockPanel dockPanel = new DockPanel() { LastChildFill = false };//放置排序和恢复信息列
            restore_head_text = new TextBlock() { Text = "恢复", Visibility = System.Windows.Visibility.Collapsed };
            column_header.ToolTip = "还原成默认排序";
            DockPanel.SetDock(restore_head_text, Dock.Left);
            dockPanel.Children.Add(restore_head_text);//恢复菜单项
            //设置菜单按钮
            sort_setting = new WeldalioIcon("DrawingGroup.SettingsDisable") { Height = 12 };
            restore_combo = new Label() { Content = sort_setting, BorderThickness = new Thickness(0), Background = Brushes.Transparent, Margin = new Thickness(-3, 0, 5, 0), Padding = new Thickness(5, 0, 0, 0) };
            // The three items and their Click handlers are added only while the menu has fewer
            // than two items. This way rebuilding headers neither duplicates items nor attaches
            // the handlers twice.
            if (DropContextMenu.Items.Count < 2)
            {
                DropContextMenu.Items.Add(add_stock_menu_item);
                DropContextMenu.Items.Add(check_item);
                DropContextMenu.Items.Add(modify_scheme_menu_item);
                DropContextMenu.Placement = PlacementMode.Bottom;
                modify_scheme_menu_item.Click += modify_scheme_by_setting;
                add_stock_menu_item.Click += add_stock_by_setting;
                check_item.Click += check_sort_by_setting;
            }
            // The menu's placement target is moved to the newest icon on each build, since earlier
            // icons belong to headers that were replaced.
            DropContextMenu.PlacementTarget = restore_combo;
            dockPanel.Children.Add(restore_combo);//设置菜单
            DockPanel.SetDock(restore_combo, Dock.Left);
            // Marking the press handled keeps the header underneath from also treating it as a
            // click.
            restore_combo.PreviewMouseDown += ((sender1, e1) =>
            {
                e1.Handled = true;
                DropContextMenu.IsOpen = true;
                DropContextMenu.PlacementTarget = restore_combo;
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left);
            });
            restore_combo.MouseEnter += ((sender1, e1) =>
            {
                // While DropContextMenu is open and is not gg.ContextMenu, entering the icon
                // closes gg.ContextMenu and keeps this menu open at the icon.
                if (DropContextMenu.IsOpen && DropContextMenu != gg.ContextMenu)
                {
                    gg.ContextMenu.IsOpen = false;
                    DropContextMenu.IsOpen = true;
                    DropContextMenu.PlacementTarget = restore_combo;
                }
            });
            restore_head_text.PreviewMouseDown += ((sender1, e1) =>
            {
                e1.Handled = true;
                // Restore does nothing when no sort is active.
                if (sort_field == QuoteField.zero)     //恢复菜单
                {
                    return;
                }

                // Restoring undoes the sorted header's menu and arrow text, forgets that header,
                // and re-requests from row 0. It then hides both the restore text and the settings
                // icon.
                sort_column_header.ContextMenu.IsOpen = false;//设置菜单
                SelfStockManager.instance.sort_type = SelfStockSortType.Normal;
                (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName;
                sort_column_header = null;
                sort_field = QuoteField.zero;
                set_scrollbar_value(0);
                is_first_requset = true;
                data_grid.UnselectAll();    //单击取消选中行
                request_securites();
                restore_combo.Visibility = restore_head_text.Visibility = System.Windows.Visibility.Collapsed;
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.No, new string[]{
                    "标记排序","恢复"
                });

            }); //恢复菜单项单击
            column_header.Content = dockPanel;
        }
        //自选点击
        private DataGridColumnHeader add_header(Field field)
        {
            // Builds one column header. The Tag holds the field, and later handlers read it back
            // from there.
            DataGridColumnHeader column_header = new DataGridColumnHeader()
            {
                Tag = field,
                Cursor = System.Windows.Input.Cursors.Hand
            };
            // Width tracking is attached only to fields whose id is not listed in UnSurportIds.
            if (list_head_scheme_manager.UnSurportIds.IndexOf(field.id) < 0)
                column_header.SizeChanged += ColumnSizeChanged;
            // Picks the header's content: a settings drop menu for the zero field when a
            // check-name block is shown, a search trigger for the zero field on jalsavan_hs_bk
            // outside the quotation page, special restore labels for a mini app's name column or
            // the F10 zero column, and otherwise a sortable text header.
            if (IsHasCheckNameBlock && field.Equals(QuoteField.zero))
            {
                add_sort_settting(column_header, field);
            }
            else if (!is_in_quotation_page && _block.Equals(Blocks.jalsavan_hs_bk) && field.Equals(QuoteField.zero) && weldalio_func != weldalio_function.F10_zuixin_jiaoyi)        //股票搜索
            {
                // The search popup is anchored to this header, and clicking the header opens it.
                popup_search.PlacementTarget = column_header;
                column_header.Content = lb_search;
                column_header.Click += show_search_popup;
            }
            else
            {
                // In a mini app on favourites or a block-stock block, the name header works as
                // restore: clicking it clears the sort, removes the sorted header's menu, and
                // reloads from the top.
                if (IsMiniApp && field.Equals(QuoteField.security_name) && (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId))       //全景首列
                {
                    name_restore_head_text = add_header_textblock(field);
                    name_restore_head_text.PreviewMouseDown += ((sender1, e1) =>
                    {
                        e1.Handled = true;
                        sort_field = QuoteField.zero;
                        SelfStockManager.instance.sort_type = SelfStockSortType.Normal;
                        if (sort_column_header != null)
                        {
                            (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName;
                            sort_column_header.ContextMenu = null;
                        }
                        sort_column_header = null;
                        set_scrollbar_value(0);
                        is_first_requset = true;
                        data_grid.UnselectAll();    //单击取消选中行
                        request_securites();
                       
                    });

                    column_header.Content = name_restore_head_text;
                }
                else if (weldalio_func == weldalio_function.F10_zuixin_jiaoyi && field.Equals(QuoteField.zero))
                {
                   // Under F10_zuixin_jiaoyi the zero header is visible only for favourites or for
                   // block-stock blocks that are not in the strategy block list. Its text shows
                   // one label while sort_field is set and the other when unsorted.
                   name_restore_head_text = add_header_textblock(field);
                    if (name_restore_head_text != null)
                    {
                        //当前页不是交易板块时候隐藏恢复列
                        if (_block.Equals(Blocks.my_favourite) || (_block.isBlockStockId && !BlockStockManager.current.GetStragyBlockList().Any(m => { return m.block_id == _block.block_id; })))
                            name_restore_head_text.Visibility = System.Windows.Visibility.Visible;
                        else
                            name_restore_head_text.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    name_restore_head_text.Text = sort_field != QuoteField.zero ? "恢复" : "序号";
                    // Clicking it resets sorting the same way as the mini-app name header.
                    name_restore_head_text.PreviewMouseDown += ((sender1, e1) =>
                    {
                        e1.Handled = true;
                        sort_field = QuoteField.zero;
                        SelfStockManager.instance.sort_type = SelfStockSortType.Normal;
                        if (sort_column_header != null)
                        {
                            (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).UniqueName;
                            sort_column_header.ContextMenu = null;
                        }
                        sort_column_header = null;
                        set_scrollbar_value(0);
                        is_first_requset = true;
                        data_grid.UnselectAll();    //单击取消选中行
                        request_securites();
                    });
                    column_header.Content = name_restore_head_text;

                }
                else
                {
                    // Default case: a sortable text header.
                    var head_text = add_header_textblock(field);
                    //页面上的恢复菜单和作用域内的变量     默认排序
                    if (field.Equals(sort_field) && !field.Equals(QuoteField.zero))
                    {
                        // The current sort column shows its name plus an arrow, for example
                        // "Price↓" for descending. Names containing the classification marker show
                        // only the arrow.
                        head_text.Text = (field.UniqueName.Contains("股票分类标记") ? string.Empty : field.UniqueName) + (sort_order_type == sort_order.desc ? "↓" : "↑");
                        sort_column_header = column_header;
                    }
                    if (field is IwencaiField)
                    {

                        var idx = field as IwencaiField;
                        if (!String.IsNullOrEmpty(idx.timestamp))
                        {
                            // Iwencai fields that carry a timestamp are registered with their
                            // TextBlock, so that header text can be found and updated later.
                            Iwencai_update_headers[idx] = head_text;
                        }
                    }
                    column_header.Content = head_text; //TextBlock
                    if (is_support_head_setting)
                    {

                        if (field is IwencaiField)
                        {
                            // Iwencai headers get a tooltip only when the name is 7 or more
                            // characters long; other fields get the editing hint.
                            if (field.UniqueName.Length >= 7)
                            {
                                column_header.ToolTip = field.UniqueName;
                            }
                        }
                        else
                        {
                            column_header.ToolTip = "右键可以编辑表头项";
                        }

                    }
                    // Clicking toggles the order. A different field, or the same field while
                    // ascending, sorts descending; the same field while descending switches to
                    // ascending and clears the header background.
                    column_header.Click += (sender, e) =>
                    {
                        e.Handled = true;
                        var header = sender as DataGridColumnHeader;
                        var new_order = sort_order.desc;
                        if (field.Equals(sort_field) && sort_order_type == sort_order.desc)
                        {
                            new_order = sort_order.asc;
                            header.Background = null;
                        }
                        SelfStockManager.instance.sort_type = SelfStockSortType.CustomField;//设置股票的排序规则
                        set_sorting_data(field, new_order, header);
                        set_scrollbar_value(0);
                        is_first_requset = true;
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.No, new string[]{
                            (header.Content as TextBlock).Text, null, new_order.ToString()
                        });
                    };
                    // Double-clicking opens scheme creation for this header with the shared
                    // Header_menu.
                    column_header.PreviewMouseDoubleClick += ((sender, e) =>
                    {
                        var header = sender as DataGridColumnHeader;
                        list_head_scheme_manager.instance.CreateListHeadScheme(Header_menu, header);
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.No, new string[]{
                            (header.Content as TextBlock).Text,"双击修改"
                        });
                    });

                    if (is_support_head_setting)
                    {
                        // A single Header_menu is created on first use and shared by every header
                        // that supports header settings.
                        if (Header_menu == null)
                        {
                            Header_menu = CreateHeaderMenu();
                        }
                        column_header.ContextMenu = Header_menu;
                        column_header.ContextMenuOpening += on_scheme_menu;
                    }
                }


            }
            if (IsMiniApp)//全景表头类型
                column_header.SetBackgroundKey("datagrid.changeRowColor");

            // Every header also opens the info window for the selected security on double-click.
            // This happens only when securities is a List<Security> and the selected index is
            // inside it.
            column_header.PreviewMouseDoubleClick += ((sender, e) =>
            {
                int idx = data_grid.SelectedIndex;
                var ns = securities as List<Security>;
                if (ns != null && idx < ns.Count && idx >= 0)
                {
                    Security security = ns[idx];
                    data_grid.OpenSecurityInfoWindow(security, true, false);
                }

            });
            column_header.PreviewMouseMove += ((sender, e) =>
            {
            });

            // Code, name, LKYY and industry headers are left-aligned; all other columns are
            // right-aligned.
            if (field.Equals(QuoteField.full_code) || field.Equals(QuoteField.security_name) || field.Equals(QuoteField.LKYY) || field.Equals(QuoteField.industry))
            {
                column_header.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else
            {
                column_header.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            }

            return column_header;
        }

        /// <summary>
        /// Builds the header context menu with one item per favourite scheme, each tagged with the
        /// scheme key. A final item opens the web editor.
        /// </summary>
        ContextMenu CreateHeaderMenu()
        {

            ContextMenu m = new ContextMenu();
            foreach (var dic in list_head_scheme_manager.instance.favorite_schemes)
            {
                MenuItem i = new MenuItem()
                {
                    Tag = dic.Key
                };
                m.Items.Add(i);
                i.Header = dic.Value;
                i.Click += on_choose_scheme;
            }
            modifySchemeItem = new MenuItem();
            m.Items.Add(modifySchemeItem);
            modifySchemeItem.Header = ModifySchemeStr;
            modifySchemeItem.Click += on_modify_scheme;
            return m;
        }
        //股票搜索
        void show_search_popup(object sender, RoutedEventArgs e)
        {
            // The search popup opens only on jalsavan_hs_bk, and only if it is not already open.
            if (!block.Equals(Blocks.jalsavan_hs_bk))
            {
                return;
            }
            // Opening expands the popup from default_width to expand_width over 200 ms, and the
            // input is focused when the animation finishes.
            if (!popup_search.IsOpen)
            {
                popup_search.IsOpen = true;
                security_search.show_history_data();
                DoubleAnimation animation = new DoubleAnimation
                {
                    From = default_width,
                    To = SecuritySearch.expand_width,
                    Duration = new TimeSpan(0, 0, 0, 0, 200),
                    BeginTime = TimeSpan.FromMilliseconds(0)
                };
                animation.Completed += expand_complete;
                popup_search.BeginAnimation(FrameworkElement.WidthProperty, animation);
            }
        }
        /// <summary>
        /// Shrinks the popup back over 200 ms. IsOpen is cleared only in hide_complete, so the
        /// shrink is visible before the popup closes.
        /// </summary>
        void hide_search_popup(object sender, RoutedEventArgs e)
        {
            DoubleAnimation animation = new DoubleAnimation
            {
                From = SecuritySearch.expand_width,
                To = default_width,
                Duration = new TimeSpan(0, 0, 0, 0, 200),
                BeginTime = TimeSpan.FromMilliseconds(0)
            };
            animation.Completed += hide_complete;
            popup_search.BeginAnimation(FrameworkElement.WidthProperty, animation);
            security_search.search_input_box.Text = "";
        }
        void expand_complete(object sender, EventArgs e)
        {
            // The input is cleared again after expanding, so text typed during the animation is
            // dropped.
            security_search.search_input_box.Focus();
            security_search.search_input_box.Text = "";
        }
        void hide_complete(object sender, EventArgs e)
        {
            popup_search.IsOpen = false;
        }

      
        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout() { Content = root_layout_panel };
        }
        /// <summary>
        /// Maps the grid's selected row to securities by index. It returns the default value when
        /// securities is not a List&lt;Security&gt; or when the index is out of range, which
        /// includes -1 when nothing is selected.
        /// </summary>
        private Security get_selected_security()  //自选
        {
            int selected_index = data_grid.SelectedIndex;
            var list = securities as List<Security>;

            if (list != null && selected_index < list.Count && selected_index >= 0)
            {
                return list[selected_index];
            }
            return default(Security);
        }

        /// <summary>
        /// When multi-selected securities were collected, the current selection is merged into that
        /// collection and the result is built from it. The collection is cleared on every call, so
        /// each call uses it up.
        /// </summary>
        List<Security> GetSelectedSecuritiesWithMuitlSelect()       //自选股
        {
            var list = get_selected_securities();
            if (MultiSelectSecurities.Count > 0)
            {
                foreach (var m in list)
                {
                    MultiSelectSecurities.Add(m);
                }
                list = MultiSelectSecurities.ToList();
            }
            MultiSelectSecurities.Clear();
            return list;
        }
    }
}
