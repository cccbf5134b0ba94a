/*
 * Builds the menus, column headers and popups of the security grid widget, and reads back which
 * securities, rows or names are selected. add_header makes each column header and picks its
 * content from the field, the block and several mode flags. It wires clicks to sorting,
 * double-click callbacks, the search popup, the restore text or the gear menu that
 * GetDropContextMenu builds once and caches. Header resizes are written into m_conrol_columns_defs
 * and saved through a queued dispatcher call. The gear items open the scheme editor or the
 * add-stock popup, or switch back to label ordering. The selection helpers pair the nth grid item
 * with the nth entry of securities or data_table by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using System.Windows.Media.Imaging;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid {
    public partial class SecurityGridWidget : Widget,
        ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp,
        ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable,
        IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess
    {

        /// <summary>
        /// Opens a new popup centred on the screen. On IE6 it shows a cached tip image, or a text
        /// label if building the image throws, and never navigates. Otherwise it creates a fresh
        /// WebBrowser on each call and stores it in m_browser, so the next call can find and close
        /// that browser's window.
        /// </summary>
        private void popup_news_window(string url)
        {
            // The window holding the browser or the IE6 image is looked up on each call, so the
            // previous popup is closed before a new one opens. The widget's window field keeps the
            // grid's own window.
            if (m_browser != null)
            {
                var popup_window = WeldalioWindow.GetParentWindow(m_browser);

                if (popup_window != null && popup_window.IsVisible)
                {
                    popup_window.Close();
                }
            }

            if (ie6_image != null)
            {
                var popup_window = WeldalioWindow.GetParentWindow(ie6_image);

                if (popup_window != null)
                {
                    if (popup_window.IsVisible)
                        popup_window.Close();
                    // The cached ie6_image is detached from the old window's content so that it
                    // can be placed into the new popup, because a WPF element can have only one
                    // logical parent.
                    popup_window.Content = null;
                }
            }

            WeldalioWindow news_popup = new WeldalioWindow(false, false);
            news_popup.Title = "问财选股";

            //IE6时
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    // The image is built once and then reused on later calls, which is why the old
                    // window has to release it first.
                    if (ie6_image == null)
                    {
                        ie6_image = new Image();
                        ie6_image.Height = 218;
                        ie6_image.Width = 329;
                        BitmapImage img = new BitmapImage();

                        img.BeginInit();
                        // The tip image is read from res/ie6_tip.png under the application base
                        // directory. An exception thrown while building it falls to the catch, and
                        // the popup shows a text label instead.
                        img.UriSource = new Uri(AppDomain.CurrentDomain.BaseDirectory + @"res/ie6_tip.png");
                        img.EndInit();
                        ie6_image.Source = img;
                        ie6_image.Stretch = Stretch.None;
                    }

                    news_popup.Content = ie6_image;
                }
                catch(Exception)
                {
                    news_popup.Content = new Label() { Content = "您的IE版本过低，无法打开该页面。\r\n请升级至IE8及以上", VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };
                }
                
            }
            else
            {
                m_browser = new System.Windows.Controls.WebBrowser();
                news_popup.Content = m_browser;

                // Navigation waits for the browser's Loaded event, so the url starts loading only
                // once the control is part of the shown window.
                m_browser.Loaded += (sender1, e1) => 
                {
                    m_browser.Navigate(url);
                };
            }
            news_popup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The caption title and the hidden maximize button are applied in the window's Loaded
            // handler, once the window has loaded.
            news_popup.Loaded += (sender1, e1) => 
            {
                WeldalioWindow temp = sender1 as WeldalioWindow;
                if (temp != null)
                {
                    temp.SetTitleContent("问财选股");
                    temp.MaximizeButton.Visibility = Visibility.Collapsed;
                }
            };
            news_popup.Show();
        }



        //安全退出處理方法
        private static void on_close_scheme(object sender, EventArgs e)
        {
           

            // This handles closing of the scheme editor window. If the window's content is a
            // custom_list_head_set_module with unsaved changes, a fixed-size modal question dialog
            // asks about them. The dialog is owned by the window of Header_menu_targe, which is
            // the grid that opened the editor.
            custom_list_head_set_module setting = (sender as WeldalioWindow).Content as custom_list_head_set_module;

            if (setting != null && setting.is_scheme_modify())
            {
                WeldalioWindow hw = new WeldalioWindow(false, false);
                hw.Title = "提示";
                hw.Owner = Window.GetWindow(Header_menu_targe);
                hw.Width = 370;
                hw.Height = 170;
                hw.BorderBrush = System.Windows.Media.Brushes.Black;
                SchemeTipQuestion tip_question = new SchemeTipQuestion();
                hw.Content = tip_question;
                hw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                hw.Focus();
                hw.ResizeMode = ResizeMode.NoResize;
                hw.Loaded += (sender1, e1) =>
                {

                    (sender1 as WeldalioWindow).SetTitleContent("提示");
                    WeldalioWindow temp = sender1 as WeldalioWindow;
                    temp.MaximizeButton.Visibility = Visibility.Collapsed;
                    temp.MinimizeButton.Visibility = Visibility.Collapsed;
                };
                // save_scheme runs only when the dialog result is true. Any other answer leaves
                // the edits unsaved.
                if (hw.ShowDialog().Value)
                {
                    setting.save_scheme();
                }
            }
            
            // The editor's control is released whether or not the scheme was saved. Afterwards the
            // window holding Header_menu_targe is activated again, so focus returns to the grid.
            setting.ReleaseControl();
            Window parentWindow = Window.GetWindow(Header_menu_targe);
            if (parentWindow != null)
            {
                parentWindow.Activate();
            }
            
        }


        /// <summary>
        /// The header text is a dynamic resource reference to Key rather than a fixed string, so
        /// the menu text follows the resource dictionary at run time.
        /// </summary>
        private static MenuItem GetMenuItem(string Key)
        {
            WeldalioMenuItem item = new WeldalioMenuItem();
            TextBlock labletxt = new TextBlock();
            labletxt.SetResourceReference(TextBlock.TextProperty, Key);

            item.Header = labletxt;
            return item;
        }
        private void ColumnSizeChanged(object sender, SizeChangedEventArgs e)
        {

            // The header's Tag holds its Field. A resize of the sequence column (QuoteFields.zero)
            // is never recorded.
            Field field = (sender as DataGridColumnHeader).Tag as Field;

            if(field.Equals(QuoteFields.zero))
            {
                return;
            }

            // Widths are compared as truncated ints. A header that goes from 80.4 to 80.9 pixels
            // gives 80 both times and triggers no save. A change to 81 sets
            // is_need_calc_request_list, stores 81 and saves.
            if (m_conrol_columns_defs[field].width != (int)(((sender as DataGridColumnHeader).ActualWidth)))
            {
                is_need_calc_request_list = true;
                m_conrol_columns_defs[field].width = (int)((sender as DataGridColumnHeader).ActualWidth);
                // save_scheme(true) is queued at Send priority instead of being called inline, so
                // it runs after this SizeChanged handler returns.
                Dispatcher.BeginInvoke(new Action(() =>
                { 
                    save_scheme(true);
                }), DispatcherPriority.Send);
            }
        }



        private void modify_scheme_by_setting(object obj, RoutedEventArgs e)
        {
            // Header_menu_targe is static and shared by every grid. It is set to this grid before
            // the editor opens, because the static on_close_scheme uses it to find the owner
            // window and reactivate it.
            Header_menu_targe = this;
            show_scheme_window2();
            //hc
            WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.widget_click, "编辑", "齿轮设置", "表头项");
        }

        private void add_stock_by_setting(object obj, RoutedEventArgs e)
        {
            // Opens a non-modal, fixed-size popup owned by this grid's window and sized to its
            // content. The popup hosts a widget created from the BlockStockAddSecurities module,
            // with Escape closing it and dragging enabled.
            WeldalioWindow BlockStockPopup = new WeldalioWindow(false, false);
            BlockStockPopup.Title = "盘口数据设置";
            BlockStockPopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            BlockStockPopup.ResizeMode = ResizeMode.NoResize;

            // The created widget is cast to IHeaderSet, IBlockStockSetable and IBlockSettable
            // without checks, so that module's widget has to implement all three.
            Widget widget = ModuleHost.GetViewableModule(InternalKeys.BlockStockAddSecurities).CreateWidget();
            (widget as IHeaderSet).ShowHeader();
            BlockStockPopup.Content = widget;
            BlockStockPopup.Owner = (Window)Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this);
            BlockStockPopup.SizeToContent = SizeToContent.WidthAndHeight;
            BlockStockPopup.EnableEscapeQuit();
            BlockStockPopup.EnableDragging();
            BlockStockPopup.ShowInTaskbar = false;
            BlockStockPopup.Loaded += (sender1, e1) =>
            {
                // The caption bar is hidden only after the window has loaded.
                BlockStockPopup.CaptionBar.Visibility = Visibility.Collapsed;
            };


            // The nearest ancestor that implements IBlockStockChangeSetable becomes the popup's
            // BlockManager, and the popup receives this grid's current block.
            IBlockStockChangeSetable temp = Helpers.get_nearest_parent_with_type<IBlockStockChangeSetable>(this);
                
          

            (widget as IBlockStockSetable).BlockManager = temp;
            (widget as IBlockSettable).block = this.block;

            BlockStockPopup.Show();
            //hc
            WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.widget_click, "添加股票", "齿轮设置");

        }

        /// <summary>
        /// 设置成绑定道具，根据block进行排序
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void check_sort_by_setting(object obj, RoutedEventArgs e)
        {
            // Resets to label ordering. Setting sort_field to the sequence field drops any column
            // sort, the gear label is collapsed and the restore text is shown in its place.
            sort_field = QuoteFields.zero;
            restore_combo.Visibility = Visibility.Collapsed;
            restore_head_text.Visibility = Visibility.Visible;


            //设置成通过序号排序
            SelfStockManager.instance.sort_type = SelfStockSortType.sort_by_time;

            // The previously sorted header loses its arrow when its text is reset to the field's
            // plain display name. The Content is cast to TextBlock because add_header gives sorted
            // headers a TextBlock.
            if(sort_column_header != null)
            { 
                (sort_column_header.Content as TextBlock).Text = FieldEx.GetFieldDisplayName(sort_column_header.Tag as Field);
            }
            
            // The grid scrolls to the top, is_first_requset is set and the selection is cleared
            // before request_securites, so the reload starts from the first row in the new order.
            set_scrollbar_value(0);
            
            is_first_requset = true;
            data_grid.UnselectAll();
            request_securites();
            //hc
            WeldalioBratenor.Current.SendActionAnywhere(PageNames.FavouritesPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.widget_click, "标记排序", "齿轮设置");
        }


        ///<summary>
        ///添加比较成绑定时候的设置
        ///</summary>
        private void add_sort_settting(DataGridColumnHeader column_header,Field field)
        {

            // Builds the sequence header used for label ordering: a DockPanel with the restore
            // text, hidden at first, docked left, followed by the gear label. LastChildFill is
            // false so the gear keeps its own width instead of stretching across the header.
            DockPanel dock_panel = new DockPanel() { LastChildFill = false};
            restore_head_text = new TextBlock() { Text = "恢复", Visibility = Visibility.Collapsed };
            column_header.ToolTip = "还原成默认排序";
            DockPanel.SetDock(restore_head_text, Dock.Left);
            dock_panel.Children.Add(restore_head_text);


            sort_setting = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.Settings") { Height = 16 };
            restore_combo = new Label() { Content =  sort_setting, BorderThickness = ThickNessHelper.zero, Background = Brushes.Transparent,  Margin = new Thickness(-3, 0, 5, 0) , Padding = new Thickness(5, 0, 0, 0)};
            dock_panel.Children.Add(restore_combo);
            DockPanel.SetDock(restore_combo, Dock.Left);
            // PreviewMouseDown on the gear runs sort_setting_click, and on the restore text runs
            // head_set_click. Both fields are replaced every time this method runs, so the most
            // recently built header owns them.
            restore_combo.PreviewMouseDown+=new MouseButtonEventHandler(sort_setting_click );
            restore_combo.MouseEnter += new MouseEventHandler(sort_mouse_enter);
            restore_head_text.PreviewMouseDown += new MouseButtonEventHandler(head_set_click);
          
            column_header.Content = dock_panel;

        }
        //齿轮设置控件菜单
        internal ContextMenu GetDropContextMenu()
        {
            // The menu is built on the first call and cached in DropContextMenu, and later calls
            // return it as it is.
            if(DropContextMenu != null)
            {
                return DropContextMenu;
            } 
            DropContextMenu = new ContextMenu();
            add_stock_menu_item = GetMenuItem("SecurityGrid.AddStock");
            check_item = GetMenuItem("SecurityGrid.LabelOrdering");
            modify_scheme_menu_item = GetMenuItem("SecurityGrid.EditHeader");

            // A freshly created menu has no items, so this branch runs on the first build. The
            // edit-header item is added only when is_support_head_setting is true, but all three
            // Click handlers are wired either way.
            if (DropContextMenu.Items.Count < 2)
            {
                DropContextMenu.Items.Add(add_stock_menu_item);
                DropContextMenu.Items.Add(check_item);
                if (is_support_head_setting)
                {
                    DropContextMenu.Items.Add(modify_scheme_menu_item);
                }
                DropContextMenu.Placement = PlacementMode.Bottom;
                modify_scheme_menu_item.Click += new RoutedEventHandler(modify_scheme_by_setting);
                add_stock_menu_item.Click += new RoutedEventHandler(add_stock_by_setting);
                check_item.Click += new RoutedEventHandler(check_sort_by_setting);

            }


            // With Placement set to Bottom, the menu opens below the gear label.
            DropContextMenu.PlacementTarget = restore_combo;

            return DropContextMenu;
            

        }


        /// <summary>
        /// Creates one column header whose Tag is its field. Content is chosen in this order: the
        /// label-ordering gear, the search icon on the sequence column of the jalsavan_hs_bk block,
        /// restore text for the mini-app name column or the local-security sequence column, and
        /// otherwise a text header with sort, double-click and context-menu handlers.
        /// </summary>
        private DataGridColumnHeader add_header(Field field)
        {
            DataGridColumnHeader header = new DataGridColumnHeader { Tag = field,Cursor = Cursors.Hand};


            // Fields whose FieldID is listed in UnSurportIds get no SizeChanged handler, so
            // resizing those columns is never saved.
            if(!(list_head_scheme_manager.UnSurportIds.IndexOf(field.FieldID) >= 0))
            {
                header.SizeChanged += new SizeChangedEventHandler(ColumnSizeChanged); 
            }

            // The label-ordering gear goes only on the sequence column, when IsHasCheckNameBlock
            // holds and none of the three is_new_three flags is set.
            if (IsHasCheckNameBlock && field.Equals(QuoteFields.zero) && !is_new_three_self && !is_new_three_add && !is_new_three_new)
            {
                add_sort_settting(header, field);
                
            }

            //R007相关 对序号加搜索 暂用 10 数据设置为正常数据，以后功能扩展可以单独定义
            else if ((!is_in_quotation_page) && _block.Equals(Blocks.jalsavan_hs_bk) && (field.Equals(QuoteFields.zero)) && weldalio_func != weldalio_function.local_security)
            {
                // A single search label is created once and reused by rebuilt headers. The search
                // popup is re-anchored to the newest sequence header each time.
                if(lb_search == null)
                {
                    lb_search = new System.Windows.Controls.Label() { Height = 15, Width = 15, Name = "hotpage_search_lb" };
                    WeldalioIcon hvIcon = new WeldalioIcon("DrawingGroup.Search") { Name = "hotpage_search_image" };
                    lb_search.Content = hvIcon;
                }
                popup_search.PlacementTarget = header;
                header.Content = lb_search;
                header.Click += new RoutedEventHandler(show_search_popup);
            }
            else
            {
                // In mini-app mode, the name column of favourites or of a block-stock block shows
                // restore text, and clicking it runs header_restore_click.
                if (IsMiniApp && field.Equals(QuoteFields.security_name) && (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId))
                {
                    name_restore_head_text = add_header_textblock(field);
                    name_restore_head_text.PreviewMouseDown += new MouseButtonEventHandler(header_restore_click);
                    header.Content = name_restore_head_text;
                }
                //本地选股模块的序号可以点击还原 .有不想看到这些万恶的if else 的话,请靠一边站,手动弄成继承关系吧
                else if (weldalio_func == weldalio_function.local_security && field.Equals(QuoteFields.zero))
                {
                    name_restore_head_text = add_header_textblock(field);

                    // The sequence header is visible for favourites, or for a block-stock block
                    // when no strategy block of type IndexInfo exists. Otherwise it is collapsed.
                    if (name_restore_head_text != null)
                    {
                        if (_block.Equals(Blocks.my_favourite) || (_block.isBlockStockId && !BlockStockManager.current.GetStragyBlockList().Any(o=>o.BlockType==BlockType.IndexInfo)))
                        {
                            name_restore_head_text.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            name_restore_head_text.Visibility = Visibility.Collapsed;
                        }
                    }
                    // The text reads restore while any column sort is active, and sequence number
                    // when sort_field is the sequence field.
                    name_restore_head_text.Text = sort_field != QuoteFields.zero ? "恢复" : "序号";
                    name_restore_head_text.PreviewMouseDown += new MouseButtonEventHandler(header_restore_click_for_local_sec);
                    header.Content = name_restore_head_text;
                }
                else
                {
                    TextBlock head_text = add_header_textblock(field);
                    // The sorted column shows ↓ for descending and ↑ for any other order. A
                    // display name containing the stock classification mark text is dropped,
                    // leaving only the arrow. The header is kept in sort_column_header so that
                    // check_sort_by_setting can strip the arrow later.
                    if (field.Equals(sort_field) && (!field.Equals(QuoteFields.zero)))
                    {
                        head_text.Text =
                            (FieldEx.GetFieldDisplayName(field).Contains("股票分类标记") ? string.Empty : FieldEx.GetFieldDisplayName(field))
                            + (sort_order_type == SortOrder.descending ? "↓" : "↑");
                        sort_column_header = header;
                    }

                    if (field is IwencaiField)
                    {
                        IwencaiField iwencai_field = field as IwencaiField;
                        // An IwencaiField with a timestamp has its header TextBlock stored in
                        // Iwencai_update_headers by field, so its text can be changed later
                        // without rebuilding the header.
                        if (!string.IsNullOrEmpty(iwencai_field.timestamp))
                        {
                            Iwencai_update_headers[iwencai_field] = head_text;
                        }
                    }
                    header.Content = head_text;
                    if(is_support_head_setting)
                    {
                        if(field is IwencaiField)
                        {
                            // An IwencaiField gets its full name as a tooltip only when that name
                            // is 7 or more characters long. Every other field gets the right-click
                            // edit hint.
                            if(field.DisplayName.Length >= 7)
                            {
                                header.ToolTip = field.DisplayName;
                            }
                           
                        }
                        else
                        {
                            header.ToolTip = "右键可以编辑表头项";
                        }
                        
                    }

                    //小工模块我们这里不响应表头的单击和双击事件
                    if (!block.Equals(Blocks.xiaogongmu_bonds))
                    {
                        // The xiaogongmu_bonds block gets no click or double-click handlers here.
                        header.Click += new RoutedEventHandler((sender, e) =>
                        {
                            //得到所点击的表头字段的ID
                            Field headField = (sender as DataGridColumnHeader).Tag as Field;

                            // Outside local-security query mode, a click continues only when a
                            // history scheme is active and the header text ends with '*'. Every
                            // other click returns without sorting. In local-security mode, every
                            // column except the name column reaches on_head_click.
                            if (!IsLocalSecurityQuery)
                            {
                                if ((list_head_scheme_manager.instance.is_history_scheme &&
                                     head_text.Text[head_text.Text.Length - 1] == '*') )
                                {
                                    //目前的点击事件只是为了大盘云的历史快照跳转到k线
                                }
                                else
                                {
                                    return;
                                }
                            }

                            if (headField.Equals(QuoteFields.security_name)) //名称
                            {
                                return;
                            }

                            on_head_click(headField);
                            // After on_head_click, StateNeedToSave is raised when the search popup
                            // sits in a masterView window and quote filter mode is on.
                            Window p = null;
                            if(popup_search != null)
                            {
                                p = Window.GetWindow(popup_search);
                            }
                            
                            if ((p is masterView) && IsInQuoteFilterMode)
                            {
                                StateNeedToSave = true;
                            }
                        });
                        //双击表头事件
                        header.PreviewMouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
                        {
                            //得到所点击的表头字段的ID
                            Field field2 = (sender as DataGridColumnHeader).Tag as Field;

                            if (field2.Equals(QuoteFields.security_name)) //如果双击的是名称字段 那么返回
                            {
                                return;
                            }

                            // A double click on any column except the name goes to the
                            // on_double_head callback, but only when a callback is set.
                            if (on_double_head != null)
                            {
                                on_double_head(field2);
                            }
                        });
                    }

                    if (is_support_head_setting)
                    {
                        // All headers share one lazily built Header_menu, and on_scheme_menu runs
                        // each time the menu is about to open on any header.
                        if (Header_menu == null)
                        {
                            Header_menu = CreateHeaderMenu();
                        }
                        header.ContextMenu = Header_menu;
                        header.ContextMenuOpening += new ContextMenuEventHandler(on_scheme_menu);
                    }
                }

            }

            if (IsMiniApp)
            {
                header.SetBackgroundKey("datagrid.changeRowColor");
            }
             //双击序号列表头事件
            header.PreviewMouseDoubleClick += (sender, e) =>
            {
                //得到所点击的表头字段的ID
                Field field2 = ((sender as DataGridColumnHeader).Tag as Field);

                // This handler is attached to every header, but Header_DoubleClick is raised only
                // for the sequence column, with SecurityGridCommands.NullCmd passed by ref.
                if (null != Header_DoubleClick)
                {
                   
                    if(field2.Equals(Weldalio.Core.QuoteFields.zero))
                    Header_DoubleClick(field2, ref SecurityGridCommands.NullCmd);
                }
            };
             //鼠标移动事件
            header.PreviewMouseMove += new MouseEventHandler((sender, e) =>
            {
                DataGridColumnHeader dgch = sender as DataGridColumnHeader;
                // A header narrower than 50 pixels is given a fixed Width of 50 when the mouse
                // moves over it, so the column does not stay dragged below that size.
                if (dgch.ActualWidth < 50) dgch.Width = 50;
            });


            // Code, name, LKYY and industry columns are left aligned, and every other column is
            // right aligned.
            if (field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name) || field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry))
            {
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            }
            else
            {
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
            }

            return header;


        }


        /// <summary>
        ///通过右键菜单选择方案
        /// </summary>
        private ContextMenu CreateHeaderMenu()
        {
            ContextMenu _header_menu;
            

            _header_menu = new ContextMenu();

            // Adds one item per favourite scheme, tagged with its board_type key for
            // on_choose_scheme, and puts the edit-header item last. add_header caches the result
            // in Header_menu, so the items reflect favorite_schemes as they were at that first
            // build.
            foreach (KeyValuePair<board_type, string> kv in list_head_scheme_manager.instance.favorite_schemes)
            {
                MenuItem item = new MenuItem() { Tag = kv.Key };
                _header_menu.Items.Add(item);
                item.Header = kv.Value;
                item.Click += new RoutedEventHandler(on_choose_scheme);
            }

            modifySchemeItem = GetMenuItem("SecurityGrid.EditHeader");
            _header_menu.Items.Add(modifySchemeItem);
            modifySchemeItem.Click += new RoutedEventHandler(on_modify_scheme);
            return _header_menu;
        }


        //搜索框的显示
        private void show_search_popup(object sender, RoutedEventArgs e)
        {
            // The search popup opens only for the jalsavan_hs_bk block and only when it is closed.
            // It loads the search history, then its Width animates from default_width to
            // expand_width with a duration argument of 200.
            if (!block.Equals(Blocks.jalsavan_hs_bk))
            {
                return;
            }

            if (!popup_search.IsOpen)
            {
                popup_search.IsOpen = true;
                security_search.show_history_data();
                ShowSearchAnimation = AnimationCacheHelper.GetDoubleAnimation(default_width, SecuritySearch.expand_width, 200);
                // Each Completed handler removes itself in its own callback, so it runs once per
                // show or hide and does not pile up.
                ShowSearchAnimation.Completed += expand_complete;
                popup_search.BeginAnimation(Popup.WidthProperty, ShowSearchAnimation);
            }
        }
        private DoubleAnimation hide_search_animation { get; set; }
        //搜索框的隐藏
        private void hide_search_popup(object sender, RoutedEventArgs e)
        {
            // Hiding clears the input at once and animates Width back to default_width. The popup
            // is closed only in hide_complete, after the shrink has finished.
            hide_search_animation = AnimationCacheHelper.GetDoubleAnimation(SecuritySearch.expand_width, default_width, 200);
            hide_search_animation.Completed += hide_complete;
            popup_search.BeginAnimation(Popup.WidthProperty, hide_search_animation);
            security_search.search_input_box.Text = "";
        }

        private void expand_complete(object sender, EventArgs e)
        {
            ShowSearchAnimation.Completed -= expand_complete;
            // Focus moves to the input box only after the expand animation has finished.
            security_search.search_input_box.Focus();
            security_search.search_input_box.Text = "";
        }
        private void hide_complete(object sender, EventArgs e)
        {
            hide_search_animation.Completed -= hide_complete;
            popup_search.IsOpen = false;
        }

        //添加新手指引需要的视图，如果模块提供有特殊视图，子类需要重写
        public override WidgetLayout CreateDefaultLayout()
        {
            // The onboarding layout used by this widget is the whole root_layout_panel.
            return new WidgetLayout
            {
                Content = root_layout_panel
            };
        }


        private void BtnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            // Hides every ISecuritySettable widget found under ParentModuleGroupObject, skipping
            // any SecurityGridWidget, not only this one. BtnVisable_Click below makes the same set
            // visible again.
            IEnumerable<ISecuritySettable> ss = Helpers.find_logic_Wiget__children<ISecuritySettable>(ParentModuleGroupObject);
            foreach (ISecuritySettable s in ss)
            {
                Widget widget = s as Widget;
                if (widget == null) continue;
                if (widget is SecurityGridWidget) continue; //自己不用改变

                widget.Visibility = Visibility.Collapsed;

            }
           

        }
        private void BtnVisable_Click(object sender, RoutedEventArgs e)
        {
            IEnumerable<ISecuritySettable> ss = Helpers.find_logic_Wiget__children<ISecuritySettable>(ParentModuleGroupObject);
            foreach (ISecuritySettable s in ss)
            {
                Widget widget = s as Widget;
                if (widget == null) continue;
                if (widget is SecurityGridWidget) continue; //自己不用改变

                widget.Visibility = Visibility.Visible;

            }
           
        }


        //获取选择的股票
        private Security get_selected_security()
        {
            // SelectedIndex is mapped straight into securities. No selection (-1), an index past
            // the end, or securities not being a List<Security> returns a new empty Security
            // rather than null.
            int selected_index = data_grid.SelectedIndex;
            List<Security> sss = securities as List<Security>;
            if (sss != null && selected_index < sss.Count && selected_index >= 0)
            {
                Security ss = sss[selected_index];
                return ss;
            }
            else
            {
                return new Security();
            }
        }
        private List<Security> GetSelectedSecuritiesWithMuitlSelect()
        {
            // When MultiSelectSecurities already holds entries, the grid's selected securities are
            // added to it and the combined collection is returned. MultiSelectSecurities is
            // cleared on every call, so a collected multi-selection is used once.
            List<Security> square_group_securitys = get_selected_securities();

            if (MultiSelectSecurities.Count > 0)
            {
                foreach (Security s in square_group_securitys)
                {
                    MultiSelectSecurities.Add(s);
                }
                square_group_securitys = MultiSelectSecurities.ToList();
            }
            MultiSelectSecurities.Clear();

            return square_group_securitys;
        }
        private string get_selected_security_name()
        {
            try
            {
                // Reads the selected row's name column by column, with i tracking the column
                // index. In futures-stock link mode only the linked-theme column counts, and its
                // cell must be a TextBlock. For the ai_similiarty_type block only the column
                // tagged for similar stocks counts, read from data_table. Otherwise the column
                // named as the name column supplies its first TextBlock.
                int index = this.data_grid.SelectedIndex;
                if (index < 0)
                {
                    return "";
                }
                //禁强制转换 weldalio.sdk.rowdata--> security
                int i = 0;
                
                foreach (DataGridColumn column in data_grid.Columns)
                {
                    if (is_futures_stock_link)
                    {
                        if (!((column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Tag as QuoteField).DisplayName.Equals("A股关联主题"))
                        {
                            i++;
                            continue;
                        }

                        // Under row virtualization, GetCellContent returns null for a row that is
                        // not realized. That cell fails the TextBlock test, so the loop moves on
                        // and can end with an empty string.
                        FrameworkElement cell = data_grid.Columns[i].GetCellContent(data_grid.Items[index]);
                        if (!(cell is TextBlock))
                        {
                            i++;
                            continue;
                        }
                        return (cell as TextBlock).Text;
                    }

                    //AI选股目前支持 【 相似公司】 tag = ai_similiarty_type
                    if (_block == Blocks.ai_similiarty_type)
                    {
                        if (!(column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Tag.ToString().Equals("AI相似个股"))
                        {
                            i++;
                            continue;
                        }
                        // data_table is indexed by the grid's selected index, which pairs the nth
                        // grid item with the nth table row.
                        return data_table.Rows[index][i].ToString();
                        
                    }

                    if (((column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Tag as QuoteField).DisplayName.Equals("名称"))
                    {

                        FrameworkElement nameElement = data_grid.Columns[i].GetCellContent(data_grid.Items[index]);
                        if (nameElement != null)
                        {
                            TextBlock child = Helpers.get_first_visual_child<TextBlock>(nameElement);
                            if (child != null)
                            {
                                return child.Text;
                            }
                        }
                    }
                    i++;
                }
            }
            catch (Exception)
            {
                // Any exception, such as a header Tag that is not a QuoteField, gives an empty
                // string.
                return string.Empty;
            }

            return string.Empty;
        }
        ///<summary>
        ///根据row取得名字——该方法又添加
        ///</summary>   
        private string get_selected_name(DataRowView row)
        {
            try
            {
                // Finds the position of the name field among the row table's fields, then reads
                // the CellData value at that same position in ItemArray, so the two have to share
                // order. A missing name field, an empty value or any exception returns an empty
                // string.
                ICollection<Field> field = ((row.Row.Table as security_table).fields);
                int i = 0;
                Field f = null;
                foreach (var v in field)
                {
                    if (FieldEx.GetFieldDisplayName(v) == "名称")
                    {
                        f = v;
                        break;
                    }
                    i++;
                }
                if (f != null)
                {
                    string name = (row.Row.ItemArray[i] as CellData).value;
                    if (!string.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                    return string.Empty;
                }

            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }
        private Security get_security(int index)
        {
            // Uses the same bounds rule as get_selected_security: asking for index 5 with three
            // securities returns a new empty Security.
            List<Security> sss = securities as List<Security>;
            if (sss != null && index < sss.Count && index >= 0)
            {
                Security ss = sss[index];
                return ss;
            }
            else
            {
                return new Security();
            }
        }
        ///<summary>
        ///取得选中的多只股票
        ///</summary>
        private List<Security> get_selected_securities()
        {
            // Walks data_grid.Items in display order with a running position and takes the
            // security at that position for each selected item. Positions at or past
            // _securities.Count are skipped. For example, with four items, items 1 and 3 selected
            // and three securities, only securities[1] is returned.
            List<Security> list_security = new List<Security>();
            int loop = 0;
            if (_securities == null)
            {
                return list_security;
            }
            foreach (DataRowView item in data_grid.Items)
            {
                if ((data_grid.SelectedItems.IndexOf(item) >= 0) && (loop < _securities.Count))
                {
                    //禁强制转换
                    list_security.Add((_securities as List<Security>)[loop]);
                }
                loop++;
            }

            return list_security;
        }
        ///<summary>
        ///取得选中的多只股票对应的rows
        ///</summary>
        private List<DataRowView> get_selected_rows()
        {
            // Walks the grid the same way as get_selected_securities but returns the selected
            // DataRowView items themselves. It applies the same _securities.Count limit, so both
            // lists line up entry for entry.
            List<DataRowView> list_row = new List<DataRowView>();
            int loop = 0;
            if (_securities == null)
            {
                return list_row;
            }
            foreach (DataRowView item in data_grid.Items)
            {
                if ((data_grid.SelectedItems.IndexOf(item) >= 0) && (loop < _securities.Count))
                {
                    //禁强制转换
                    list_row.Add(item);
                }
                loop++;
            }

            return list_row;
        }

    }

}
