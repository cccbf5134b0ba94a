/*
 * Builds the grid's right-click menu and keeps the grid's visible row count and row height matched
 * to its height. SupplyNormalContextMenu adds the menu items in display order. The static handlers
 * find the grid they act on through the owning ContextMenu's PlacementTarget, so one set of
 * handlers can serve any grid showing the menu. The "add to block" submenu is rebuilt whenever the
 * block manager reports a new block list. Mark clicks write to SelfStockManager, save, collapse
 * the selection and call request_securites. UpdateLayoutRows, driven by a timer, resizes
 * data_table to the number of rows that fit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Nano;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Misc;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CefSharp.Wpf;
using Newtonsoft.Json.Linq;
using Rengine.Foundations;
using Rengine.Engine.Extensions;
using System.Runtime.CompilerServices;
using Weldalio.UI;
using Weldalio.UI.Controls;
using CChartingModels = Weldalio.Charting.Models;
using Rengine.Communication.Processor.Native;
using System.Timers;
using Microsoft.Win32;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp,
        ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2,
        IBelongsLocation, IConstituentStock,
        IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow,
        ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable
        , INotSupportSortFieldsSettable, IMarketChanged,IWeakEventListener,IPythonGroupEventHandleAble
    {
        #region data_grid_context_menu

        /// <summary>
        /// Items are appended to GridNormalMenu in the order the user sees them, so moving a block
        /// here reorders the menu. The block submenu is filled by InitSockBlockItems, which also
        /// subscribes to block list changes.
        /// </summary>
        void SupplyNormalContextMenu()
        {
            AddToMyFavouriteMenu = new MenuItem();
            GridNormalMenu.Items.Add(AddToMyFavouriteMenu);
            AddToMyFavouriteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, Weldalio.Sdk.Helpers.GetSpecialResourceKey("SecurityGrid.AddToMyFavourite"));
            AddToMyFavouriteMenu.Click += AddToMyFavourite;

            DeleteMyFavouriteMenu = new MenuItem();
            GridNormalMenu.Items.Add(DeleteMyFavouriteMenu);
            DeleteMyFavouriteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "SecurityGrid.RemoveFromMyFavourite");
            DeleteMyFavouriteMenu.Click += DeleteMyFavourite;

            StockDelMenu = new MenuItem();
            GridNormalMenu.Items.Add(StockDelMenu);
            StockDelMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "SecurityGrid.RemoveFromMyBlocks");
            StockDelMenu.Click += DeleteStockFromMyBlock;

            StockBlockMenu = new MenuItem();

            GridNormalMenu.Items.Add(StockBlockMenu);
            StockBlockMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "SecurityGrid.AddToMyBlocks");

            // Fills StockBlockMenu with one item per existing block, a separator and a
            // create-block item, and registers the callback that rebuilds them.
            InitSockBlockItems();

            MenuItem myNoteMenu = new MenuItem();
            GridNormalMenu.Items.Add(myNoteMenu);
            myNoteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, Weldalio.Sdk.Helpers.GetSpecialResourceKey("Common.Module.MyNotes"));
            myNoteMenu.Click += ShowStickyWindow;

            MenuItem stock_mark_item = new MenuItem();
            GridNormalMenu.Items.Add(stock_mark_item);
            // m_check_Item is read and written by the static mark handlers below, so it holds the
            // mark picker used by whichever grid last built this menu.
            m_check_Item = new CheckSettingControl();
            var multiSelectorP2 = new MenuItem();
            // The picker control is hosted as the header of a menu item; clearing the highlight
            // brushes stops the whole picker being painted as a hovered menu row.
            multiSelectorP2.Resources["MenuItem.Highlight.Background"] = System.Windows.Media.Brushes.Transparent;
            multiSelectorP2.Resources["MenuItem.Highlight.Border"] = System.Windows.Media.Brushes.Transparent;
            multiSelectorP2.Header = m_check_Item;
            // PreviewMouseUp rather than Click, because on_click_check_menu has to look at which
            // element inside the picker was hit.
            multiSelectorP2.PreviewMouseUp += on_click_check_menu;
            // Opening the Mark submenu first syncs the picker's active number and colour with the
            // current selection.
            stock_mark_item.SubmenuOpened += on_check_context_menu;
            stock_mark_item.Items.Add(multiSelectorP2);
            stock_mark_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "SecurityGrid.Mark");

            //置顶
            set_top_item = new MenuItem();
            GridNormalMenu.Items.Add(set_top_item);
            set_top_item.Header = "置顶";
            set_top_item.Click += on_security_change_to_top;

            //置底
            set_down_item = new MenuItem();
            GridNormalMenu.Items.Add(set_down_item);
            set_down_item.Header = "置底";
            set_down_item.Click += on_security_change_to_down;

            //所属板块
            MenuItem belongs_location_item = new MenuItem();
            GridNormalMenu.Items.Add(belongs_location_item);
            belongs_location_item.Header = "所属板块";
            belongs_location_item.Click += handle_belongs_click;

            //个股预警
            stock_warning_item = new MenuItem();
            GridNormalMenu.Items.Add(stock_warning_item);
            stock_warning_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, Weldalio.Sdk.Helpers.GetSpecialResourceKey("Charting.StockWarning"));
            stock_warning_item.Click += handle_stock_Warn;

            //个股多页面
            multi_stock_page = new MenuItem();
            GridNormalMenu.Items.Add(multi_stock_page);
            multi_stock_page.SetResourceReference(HeaderedItemsControl.HeaderProperty, Weldalio.Sdk.Helpers.GetSpecialResourceKey("SecurityGrid.MultiStockPage"));
            multi_stock_page.Click += handle_multi_stock_click;
            // The share item is added only when the ShareSelfStock config is on; with no stored
            // value it counts as on.
            if (Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.ShareSelfStock, true))
            {
                //板块股分享
                ShareStockBlockMenu = new MenuItem();
                GridNormalMenu.Items.Add(ShareStockBlockMenu);
                ShareStockBlockMenu.Header = "板块股分享";
                ShareStockBlockMenu.Click += handle_ShareStockBlock_click;
            }
        }
        /// <summary>
        /// Opens a note window for the selected security. Only one note window per security is
        /// kept: a widget for each open window is listed in ShowedWeldalioWindows, with its
        /// security in Tag.
        /// </summary>
        private void ShowStickyWindow()
        {
            Weldalio.Core.Security currentSecurity = this.get_selected_security();

            // With no usable selection the method returns before any window or widget is made.
            if (currentSecurity.IsBad) { return; }

            WeldalioWindow note_window = new WeldalioWindow(true, false);
            note_window.EnableEscapeQuit();
            note_window.Owner = Application.Current.MainWindow;
            note_window.SetResourceReference(Window.TitleProperty, "Common.Module.MyNotes");
            note_window.Width = 500;
            note_window.Height = 360;
            note_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Widget stickyNote = ModuleHost.CreateWidget(WidgetKeys.StickyNotes);
            // If a widget for this security is already registered, the new window is not shown and
            // nothing is registered.
            if (Weldalio.Sdk.Helpers.ShowedWeldalioWindows.Any(q => (Weldalio.Core.Security)q.Tag == currentSecurity))
            {
                return;
            }
            stickyNote.Tag = currentSecurity;
            Weldalio.Sdk.Helpers.ShowedWeldalioWindows.Add(stickyNote);
            // The security is handed to the note widget only once the window has loaded, reading
            // the grid's selection again at that moment.
            note_window.Loaded += (object sender1, RoutedEventArgs e1) =>
            {
                (stickyNote as ISecuritySettable).security = this.get_selected_security();
                note_window.SetTitleContent(string.Format(Weldalio.Sdk.Helpers.StickyNotesTitle, string.Empty));
            };
            note_window.Closing += (s, e) =>
            {
                // Closing removes the widget from ShowedWeldalioWindows whenever its security is
                // still listed, so the security can be opened again later.
                if (Weldalio.Sdk.Helpers.ShowedWeldalioWindows.Any(q => (Weldalio.Core.Security)q.Tag == (Weldalio.Core.Security)(note_window.Content as Widget).Tag))
                {
                    Weldalio.Sdk.Helpers.ShowedWeldalioWindows.Remove(note_window.Content as Widget);
                }
                // A Tag of "IsConfirm" ends the closing handler before the save prompt.
                if (note_window.Tag != null && (string)note_window.Tag == "IsConfirm")
                {
                    return;
                }

                // When the note reports unsaved changes, the user is asked; a true answer marks
                // the window Tag "true" and saves through the note before it closes. Any other
                // answer lets it close without saving.
                if (((stickyNote.Content as UserControl).Content as ICloseWindow).GetIsTip())
                {
                    bool? a = Helpers.TipIsClose(this.TryFindResource("Charting.MyNotes.TipIsNeedSave") as string);
                    if (a.HasValue && a.Value)
                    { //如果返回值为 true 根据该方法的上下文，则表示 是。
                        note_window.Tag = "true";
                        ((stickyNote.Content as UserControl).Content as ICloseWindow).SaveNote(stickyNote);
                        return;
                    }
                }


            };
            // If the note content is not an ICloseWindow, the cast yields null and the exception
            // is swallowed, so the window still opens without the close callback.
            try
            {
                ((stickyNote.Content as UserControl).Content as ICloseWindow).CloseWindow += SecurityGridNewWidget_CloseWindow;
            }
            catch { }
            note_window.Content = stickyNote;
            note_window.Show();
        }

        /// <summary>
        /// Runs when the note asks to close. If the ini store reports content written for the
        /// current user and security, the security's number mark is set to -1 with the final flag
        /// true. The selection is then collapsed to one row and the grid data is requested again;
        /// any exception is swallowed.
        /// </summary>
        private void SecurityGridNewWidget_CloseWindow(bool IsClose)
        {
            try
            {
                if (IsClose)
                {
                    Security security = this.get_selected_security();
                    SecurityNameLabel selected_name_label = (data_grid.ItemContainerGenerator.ContainerFromIndex(data_grid.SelectedIndex) as DataGridRow)?.get_first_visual_child<SecurityNameLabel>();
                    if (ini_file.IsWriteContent(Weldalio.Sdk.Helpers.GetCurUserName(), security))
                    {
                        SelfStockManager.instance.set_number_check(security.ToString(), -1, true);
                    }
                    set_defaut_selectItem();
                    request_securites();
                }
            }
            catch (Exception)
            {
            }
        }

        //创建板块菜单====================================================
        static void AddSecurityToBlock(object sender, EventArgs e)
        {
            // The grid is found from the menu item's ContextMenu. The clicked block travels in the
            // item's Tag, set in CreateBlockMenuItems.
            var item = sender as MenuItem;
            SecurityGridNewWidget owner_parent_grid = item.get_nearest_logical_parent_with_type<ContextMenu>().PlacementTarget as SecurityGridNewWidget;
            BlockStockSubItem idx = item.Tag as BlockStockSubItem;

            // All selected securities are added in one call, not only the focused row.
            Weldalio.Sdk.BlockStockManager.current.AddSecurityToBlock(idx.id, owner_parent_grid.GetSelectedSecuritiesWithMuitlSelect());

            // Records the action with id 24995 and its labels through WeldalioBratenor before the
            // block manager is told to notify.
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(
                24995,
                Weldalio.Sdk.BratenorInputDevice.Mouse,
                Weldalio.Sdk.BratenorUserInput.Left,
                Weldalio.Sdk.BratenorBurying.AutoClick,
                "加入板块股", "右键");

            // NotifyUpdate follows the add, so listeners see the block with its new members.
            Weldalio.Sdk.BlockStockManager.current.NotifyUpdate();
        }

        /// <summary>
        /// Adds one menu item per block, in the order GetBlockList returns, stopping at MaxCount.
        /// For example, with MaxCount 3 and five blocks only the first three get items.
        /// </summary>
        static private void CreateBlockMenuItems()
        {
            List<BlockStockSubItem> block_set = Weldalio.Sdk.BlockStockManager.current.GetBlockList();
            int i = 0;
            foreach (var block in block_set)
            {
                if (i >= Weldalio.Sdk.BlockStockManager.current.MaxCount)
                    break;

                MenuItem t = new MenuItem();
                t.Click += AddSecurityToBlock;
                StockBlockMenu.Items.Add(t);
                t.Header = block.name;
                t.Tag = block;
                i++;

            }
        }
        //创建新板块
        static private void CreateNewBlockFromMenuItem(object sender, EventArgs e)
        {
            // Handler for the create-block item; the grid is found the same way as in
            // AddSecurityToBlock.
            var item = sender as MenuItem;
            SecurityGridNewWidget owner_parent_grid = item.get_nearest_logical_parent_with_type<ContextMenu>().PlacementTarget as SecurityGridNewWidget;
            // Uses the count of all blocks, not the listed ones, against MaxCount; at or over the
            // limit only a tip is shown and no dialog opens.
            if (Weldalio.Sdk.BlockStockManager.current.GetAllBlockListCount() >= Weldalio.Sdk.BlockStockManager.current.MaxCount)
            {
                Helpers.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(owner_parent_grid));
                return;
            }

            var block = Helpers.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(owner_parent_grid));
            // A bad block from the dialog means no block was created, so nothing is added or
            // recorded.
            if (!block.IsBad)
            {
                Weldalio.Sdk.BlockStockManager.current.AddBlock(block.name, block.id);
                var sources = owner_parent_grid.GetSelectedSecuritiesWithMuitlSelect();
                // Selected securities are added, and NotifyUpdate sent, only when at least one is
                // selected; an empty selection just creates the empty block.
                if (sources.Count > 0)
                {
                    Weldalio.Sdk.BlockStockManager.current.AddSecurityToBlock(block.id, sources);
                    Weldalio.Sdk.BlockStockManager.current.NotifyUpdate();
                }
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(
                    25017,
                    Weldalio.Sdk.BratenorInputDevice.Mouse,
                    Weldalio.Sdk.BratenorUserInput.Left,
                    Weldalio.Sdk.BratenorBurying.AutoClick,
                    "新建板块", "右键");
            }
        }

        /// <summary>
        /// Called from the block list callback. It removes the old items and rebuilds the submenu
        /// in the same layout as InitSockBlockItems: block items first, then a separator, then the
        /// create-block item last.
        /// </summary>
        static private void ReCreateStockBlockItems()
        {
            // Handlers are detached before Items.Clear, so the removed items no longer point at
            // the static handlers.
            foreach (var item in StockBlockMenu.Items)
            {
                if (item is MenuItem)
                    (item as MenuItem).Click -= AddSecurityToBlock;
                else if (item is MenuItem)
                    (item as MenuItem).Click -= CreateNewBlockFromMenuItem;
            }
            StockBlockMenu.Items.Clear();

            CreateBlockMenuItems();

            Separator seprator = new Separator() { Height = 1.0, Margin = new Thickness(0.0, 2.0, 0.0, 2.0) };
            seprator.SetBackgroundKey(BrushKeys.Border);
            StockBlockMenu.Items.Add(seprator);

            MenuItem t0 = new MenuItem();
            t0.Header = "新建板块";
            t0.Click += CreateNewBlockFromMenuItem;
            StockBlockMenu.Items.Add(t0);
        }

        /// <summary>
        /// Builds the first version of the block submenu. The callback registered at the end makes
        /// every later block list reply go through ReCreateStockBlockItems.
        /// </summary>
        static private void InitSockBlockItems()
        {
            CreateBlockMenuItems();

            Separator seprator = new Separator() { Height = 1.0, Margin = new Thickness(0.0, 2.0, 0.0, 2.0) };
            seprator.SetBackgroundKey(BrushKeys.Border);
            StockBlockMenu.Items.Add(seprator);

            MenuItem t = new MenuItem();
            t.Header = "新建板块";
            t.Click += CreateNewBlockFromMenuItem;
            StockBlockMenu.Items.Add(t);

            Weldalio.Sdk.BlockStockManager.current.RegistorBlockList((ReplyData e) => { ReCreateStockBlockItems(); });
        }
        //=============================================================
        static void on_check_context_menu(object sender, RoutedEventArgs e)
        {
            // Runs when the Mark submenu opens and sets which number and colour the picker shows
            // as active.
            SecurityGridNewWidget owner_parent_grid = (sender as FrameworkElement).get_nearest_logical_parent_with_type<ContextMenu>().PlacementTarget as SecurityGridNewWidget;
            if (m_check_Item != null)
            {
                // With more than one row selected no single mark applies, so both are shown as
                // none (-1).
                if (owner_parent_grid.data_grid.SelectedItems.Count > 1)
                {
                    m_check_Item.number_check.active_number = -1;
                    m_check_Item.color_check.active_color = -1;

                }
                else
                {
                    // With one selection the stored number and colour for that security are shown.
                    // If several securities came back, the last one's marks win; with none it
                    // returns and leaves the picker as it was.
                    var securities = owner_parent_grid.get_selected_securities();
                    if (securities.Count <= 0) return;
                    foreach (var item in securities)
                    {
                        int i = SelfStockManager.instance.get_number_check(item.ToString());
                        m_check_Item.number_check.active_number = i;

                        i = SelfStockManager.instance.get_color_check(item.ToString());
                        m_check_Item.color_check.active_color = i;
                    }
                }
            }
        }
        /// <summary>
        /// Collapses a multi-row selection to the single item DataGrid reports as SelectedItem; a
        /// selection of zero or one row is left alone.
        /// </summary>
        private void set_defaut_selectItem()
        {
            if (data_grid.SelectedItems.Count > 1)
            {
                object obj = data_grid.SelectedItem as object;
                data_grid.UnselectAll();
                data_grid.SelectedItem = obj;
            }
        }

        /// <summary>
        /// 选中的重要  key类型 标记类型  0 代表数字 1 代表颜色  2 代表文字标注 3代表取消标记  key 数字0-9号  colorkey 0-9号
        /// </summary>
        static void on_click_check_menu(object sender, MouseButtonEventArgs e)
        {
            // The picker hosts plain elements, so the element under the mouse decides the action.
            // Two TextBlocks are recognised by their text and get a check_info tag here. A Border
            // without a tag is replaced by its nearest Label ancestor, whose Tag is expected to
            // carry the check_info.
            SecurityGridNewWidget owner_parent_grid = (sender as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>().PlacementTarget as SecurityGridNewWidget;
            if (e.MouseDevice.Target != null)
            {
                FrameworkElement sourceItem = e.MouseDevice.Target as FrameworkElement;
                if ((sourceItem as FrameworkElement) != null && sourceItem.GetType() == typeof(TextBlock))
                {
                    if ((sourceItem as TextBlock).Text == "取消标记")
                    {
                        sourceItem.Tag = new check_info { m_type = check_type.cancel_mark };
                    }
                    else if ((sourceItem as TextBlock).Text == "标记文字")
                    {
                        sourceItem.Tag = new check_info { m_type = check_type.text };
                    }
                }
                if (sourceItem.Tag == null && sourceItem.GetType() == typeof(Border))
                {
                    sourceItem = (sourceItem as FrameworkElement).get_nearest_parent_with_type<Label>();
                }

                if ((sourceItem as FrameworkElement) != null && sourceItem.Tag != null && (sourceItem.Tag).GetType() == typeof(check_info))
                {
                    check_info info_tag = sourceItem.Tag as check_info;
                    int temp_index = 0;
                    // The text mark opens the note window for the selected security, and the loop
                    // below then runs as for any other tag.
                    if (info_tag.m_type == check_type.text)
                    {
                        owner_parent_grid.ShowStickyWindow();
                    }
                    bool IsJudge = false;
                    // temp_index counts every row in data_grid.Items, so the row at position n
                    // maps to _securities[n]. This only holds while the grid rows and _securities
                    // share the same order.
                    foreach (DataRowView row in owner_parent_grid.data_grid.Items)
                    {
                        if (owner_parent_grid.data_grid.SelectedItems.IndexOf(row) >= 0)
                        {
                            if (temp_index < owner_parent_grid._securities.Count)
                            {
                                Security temp_security = (owner_parent_grid._securities as List<Security>)[temp_index];
                                int number_index = m_check_Item.number_check.cur_index;
                                int color_index = m_check_Item.color_check.cur_index;
                                if (info_tag.m_type == check_type.number)
                                {
                                    // Toggle for a single selection: clicking the number already
                                    // active removes it and leaves the loop. For example, if
                                    // number 3 is active and 3 is clicked, the mark is deleted and
                                    // the picker shows none. With several rows selected, each
                                    // selected row is set to the clicked number.
                                    if (owner_parent_grid.data_grid.SelectedItems.Count <= 1 && number_index == info_tag.m_index)
                                    {
                                        SelfStockManager.instance.delete_number_check(temp_security.ToString(), true);
                                        m_check_Item.number_check.active_number = -1;
                                        break;
                                    }
                                    SelfStockManager.instance.set_number_check(temp_security.ToString(), info_tag.m_index, false);
                                    WeldalioBratenor.Current.SendActionInPage(24970, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.AutoClick, "标记", "数字标记", "右键");
                                }
                                else if (info_tag.m_type == check_type.color)
                                {
                                    // Same toggle rule as for numbers, applied to colour marks.
                                    if (owner_parent_grid.data_grid.SelectedItems.Count <= 1 && color_index == info_tag.m_index)
                                    {
                                        SelfStockManager.instance.delete_color_check(temp_security.ToString(), true);
                                        m_check_Item.color_check.active_color = -1;
                                        break;
                                    }
                                    SelfStockManager.instance.set_color_check(temp_security.ToString(), info_tag.m_index, false);
                                    WeldalioBratenor.Current.SendActionInPage(24944, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.AutoClick, "标记", "颜色标记", "右键");
                                }
                                else if (info_tag.m_type == check_type.cancel_mark)
                                {
                                    // Cancel clears the number, the colour and the note title for
                                    // each selected row. IsJudge records that the note files need
                                    // updating after the loop.
                                    SelfStockManager.instance.delete_number_check(temp_security.ToString(), false);
                                    m_check_Item.number_check.active_number = -1;
                                    SelfStockManager.instance.delete_color_check(temp_security.ToString(), false);
                                    m_check_Item.color_check.active_color = -1;
                                    ini_file.DeleteNoteSecuritySpareTitle(temp_security, false);
                                    IsJudge = true;
                                    WeldalioBratenor.Current.SendActionInPage(24890, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.AutoClick, "标记", "取消标记", "右键");
                                }
                            }
                        }
                        temp_index++;
                    }
                    // Colour cells are repainted through the shared change_color_ui delegate, if
                    // one is set, only after a colour change.
                    if (info_tag.m_type == check_type.color)
                    {
                        //通知单元格颜色改变
                        command_delegate_class.change_color_ui?.Invoke();
                    }
                    if (IsJudge == true)
                    {
                        Weldalio.Sdk.ini_file.update_wait_files();
                        SelfStockManager.instance.save();
                    }
                    // Marks are saved on every path that reaches here; a cancel also updates the
                    // waiting ini files first.
                    SelfStockManager.instance.save();
                    owner_parent_grid.set_defaut_selectItem();
                    owner_parent_grid.request_securites();
                    return;
                }
            }
            // Reached only when the click hit no mark. Marking the event handled stops it there,
            // so the menu item does not handle it further.
            e.Handled = true;
        }
        #endregion
        /// <summary>
        /// Height used for the header when computing rows. With no columns, or before the first
        /// header has a measured height, row_height (26) is used.
        /// </summary>
        double header_actual_height
        {
            get
            {
                if (data_grid.Columns.Count == 0)
                {
                    return row_height;
                }
                double temp_value = (data_grid.Columns[0].Header as DataGridColumnHeader).ActualHeight;
                if (temp_value <= 0) //第一次加载自选股不支持分类时  表头高度为负数
                {
                    temp_value = row_height;
                    //AI研究院自定义分型表头
                    if (is_industry_in_quotion_page)
                    {
                        if (_block == Weldalio.Core.Blocks.ai_similiarty_type)
                        {
                            temp_value = row_height;
                        }
                        else
                        {
                            temp_value = row_height;
                        }
                    }
                }

                return temp_value;
            }
        }
        /// <summary>
        /// Height taken by the horizontal scroll bar: 2 when it cannot show. Otherwise scroll_bar's
        /// measured width, or the theme's ScrollBarThickness before it has been measured.
        /// </summary>
        double horical_bar_height
        {
            get
            {
                if (data_grid.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled || data_grid.HorizontalScrollBarVisibility == ScrollBarVisibility.Hidden)
                {
                    return 2;
                }
                else
                {
                    if (scroll_bar.ActualWidth <= 0)
                    {
                        return Weldalio.UI.Theme.ResourceLength("ScrollBarThickness");
                    }
                    return scroll_bar.ActualWidth;
                }
            }
        }
        double max_row_height
        {
            get { return 32.0; }
        }
        double row_height
        {
            get { return 26.0; }
        }
        /// <summary>
        /// Whole rows that fit below the header and scroll bar with 2 units to spare. Example:
        /// height 300, header 26, bar 2 gives (300 - 26 - 2 - 2) / 26 = 10.38, truncated to 10.
        /// </summary>
        private int cacluate_current_visible_row_count() => (int)((ActualHeight - header_actual_height - horical_bar_height - 2.0) / row_height);

        System.Timers.Timer UpdateLayoutRowsTimer { get; } = new System.Timers.Timer();
        System.Timers.Timer DelayRequestTimer { get; } = new System.Timers.Timer();
        /// <summary>
        /// System.Timers.Timer raises Elapsed off the UI thread, so the layout work is sent to the
        /// Dispatcher before it touches the grid.
        /// </summary>
        public void HandleUpdateLayoutRowsTimerElapsed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() => UpdateLayoutRows());
        }

        /// <summary>
        /// Only acts while the widget is not loaded. preActualHeight is reset to 0 so the next
        /// UpdateLayoutRows does not skip as unchanged. ItemsSource is detached while rows are
        /// cleared and then attached again.
        /// </summary>
        public void Clear()
        {
            if (!IsLoaded)
            {
                preActualHeight = 0;
                data_grid.ItemsSource = null;
                data_table.Rows.Clear();
                set_scrollbar_view_port_size(0);
                data_grid.ItemsSource = data_table.DefaultView;
            }
        }
        /// <summary>
        /// Stops the timer so each start gives one layout pass; later starts wait 150 ms.
        /// </summary>
        void UpdateLayoutRows()
        {
            UpdateLayoutRowsTimer.Stop();
            UpdateLayoutRowsTimer.Interval = 150;


            // Heights within 0.1 of the last handled height are treated as unchanged and skipped.
            if (preActualHeight < ActualHeight + 0.1 && preActualHeight > ActualHeight - 0.1)
                return;
            // The new height is stored before the checks below, so a pass that leaves early is not
            // repeated for the same height.
            preActualHeight = ActualHeight;



            int row_size = cacluate_current_visible_row_count(); //显示的行数
            // 200 or more rows is treated as an unusable size and nothing is changed.
            if (row_size >= 200)
            {
                return;
            }

            if (row_size > 0)
            {
                // The space left after whole rows is shared out across them. Example: height 300,
                // header 26, bar 2 and 10 rows gives (300 - 26 - 2 - 2 - 260) / 10 = 1, so rows
                // become 27 high.
                double spare_height = (ActualHeight - header_actual_height - horical_bar_height - 2.0 - row_height * row_size) / row_size;
                // For C_Optional or a floating horizontal scroll bar a fixed 16 is reserved
                // instead of the bar height plus 2.
                if (weldalio_func == Weldalio.Sdk.ModuleModel.weldalio_function.C_Optional || is_float_horizontal_scrollbar)
                {
                    spare_height = (ActualHeight - header_actual_height - 16 - row_height * row_size) / row_size;
                }
                // Extra space stretches rows except in the industry quote page and mini apps. A
                // negative share is applied, shrinking rows, only in the C_Optional and floating
                // scroll bar modes.
                if (spare_height > 0)
                {
                    if (!is_industry_in_quotion_page && !IsMiniApp)
                    {
                        data_grid.RowHeight = row_height + spare_height;
                    }
                }
                else if (weldalio_func == Weldalio.Sdk.ModuleModel.weldalio_function.C_Optional || is_float_horizontal_scrollbar)
                {
                    data_grid.RowHeight = row_height + spare_height;
                }
                else if (spare_height == 0)
                {
                    data_grid.RowHeight = row_height;
                }
            }

            if (row_size < 0) return;

            // When the row count matches manager.portview_size, the view port, the data request
            // and the table are left alone.
            if (row_size == manager.portview_size) return;

            set_scrollbar_view_port_size(row_size);


            //需要重新开放滚动条
            if (row_size > 0)
            {
                // A new row count needs new data for the changed window of securities.
                request_securites();
            }

            // data_table is trimmed from the end or padded with empty rows until it holds exactly
            // row_size rows, with notifications held back until EndLoadData.
            data_table.BeginLoadData();
            while (data_table.Rows.Count > row_size) data_table.Rows.RemoveAt(data_table.Rows.Count - 1);
            while (data_table.Rows.Count < row_size) data_table.Rows.Add();

            // With the one-screen scroll setting on, one scroll step moves a whole page of rows.
            if (personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true")
            {
                step_count = data_table.Rows.Count;
            }

            data_table.EndLoadData();
        }

        /// <summary>
        /// Fills a newly created data row from the matching security. The row's position is taken
        /// as data_table's last index, which matches row only when row is the last row in the
        /// table.
        /// </summary>
        void UpateRowWhenCreate(DataRow row, List<Field> QuotionFields, List<Field> iwencailist)
        {
            //报警
            List<Security> SecurityList = Warn.WarnSeccurityList;

            row.BeginEdit();

            int idx = data_table.Rows.Count - 1;
            if (_securities != null && _securities.Count >= 0 && idx < _securities.Count)
            {
                // The index column shows the 1-based position in the whole list. For example, with
                // visible_begin 20 the first visible row shows "21".
                if (is_has_index)
                {
                    row[0] = new CellData((visible_begin + 1 + idx).ToString(), BrushKeys.Text);//把索引row[0]
                }

                Security sec = (_securities as List<Security>)[idx];
                // For securities in the warning list, the name label in the bell column cell is
                // cached by row index and given the security, when the cell and label exist.
                if (SecurityList.IndexOf(sec) >= 0)
                {
                    DataGridCell cell = Warn.GetCell(data_grid, idx, Bell_ColumIndex);
                    if (cell != null)
                    {
                        SecurityNameLabel label_child = cell.get_first_visual_child<SecurityNameLabel>();
                        if (label_child != null)
                        {
                            SecurityNameLabelsDic[idx] = label_child;
                            SecurityNameLabelsDic[idx].security = sec;
                        }
                    }
                }
                // Quotation fields are written first; the iwencai fields are written after them
                // into the same row.
                UpdateTableRow(sec, row, data_table.fields, QuotionFields, false);

                // The extra field list, from an iwencai query, is applied only when it exists.
                if (iwencailist.Count != 0)
                    UpdateTableRow(sec, row, data_table.fields, iwencailist, false);
            }

            row.EndEdit();
        }
    }
}
