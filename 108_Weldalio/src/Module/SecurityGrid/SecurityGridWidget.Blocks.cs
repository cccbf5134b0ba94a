/*
 * Builds and drives the right-click menu of the security grid, in a normal variant and a mini-app
 * variant. init_context_menu attaches the menu once. On each opening it fills the menu lazily,
 * works out what was clicked, and shows or hides items based on the block, the sort state and the
 * selection. The click handlers are static and shared by every grid, so each one finds its grid
 * through the PlacementTarget of the owning ContextMenu and then calls a command, a manager or a
 * grid method. The "add to my blocks" submenu is static too: it is filled once and rebuilt through
 * a callback registered with BlockStockManager.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.UI.Controls;
using Weldalio.UI;
namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess
    {
        #region context menu

        /// <summary>
        /// Attaches the context menu and its Opening handler to this grid. Menu items are not built
        /// here; they are added on the first opening, when the menu is still empty.
        /// </summary>
        void init_context_menu()
        {
            // Returning early when a menu is already set keeps the Opening handler below from
            // being subscribed twice on repeated calls.
            if (ContextMenu != null)
                return;
            // The mini-app menu is created on demand and kept in GridMiniAppMenu, while the normal
            // variant uses the GridNormalMenu that already exists.
            if (IsMiniApp)
            {
                if (GridMiniAppMenu == null)
                {
                    GridMiniAppMenu = new ContextMenu();
                }
                ContextMenu = GridMiniAppMenu;
            }
            else
            {
                ContextMenu = GridNormalMenu;
            }
            // Runs before every opening, so item visibility always reflects the current block,
            // sort state and selection rather than the state when the menu was built.
            ContextMenuOpening += (sender, e) =>
            {
                if (ContextMenu != null)
                {
                    // An empty menu means this is the first opening, so the items are added now;
                    // on later openings only visibility is updated.
                    bool build_items = ContextMenu.Items.Count == 0;
                    {
                        if (!IsMiniApp)
                        {
                            if (build_items)
                                SupplyNormalContextMenu();
                            // Futures menus never create the share item, so its visibility is
                            // touched only for non-futures grids.
                            if (!IsFuture)
                            {
                                //板块股分享
                                if (_block == Blocks.my_favourite || _block.isBlockStockId)
                                {
                                    this.ShareStockBlockMenu.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    this.ShareStockBlockMenu.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                        else
                        {
                            if (build_items)
                                SupplyMiniAppContextMenu();
                            if (!IsFuture)
                            {
                                //板块股分享
                                if (_block == Blocks.my_favourite || _block.isBlockStockId)
                                {
                                    this.ShareStockBlockMiniMenu.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    this.ShareStockBlockMiniMenu.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                    // The add and delete items differ between the two variants, so the correct
                    // pair is picked once here and used by the selection checks at the end.
                    MenuItem addmenuItem = IsMiniApp ? AddToMyFavouriteMiniMenu : AddToMyFavouriteMenu;
                    MenuItem delmenuItem = IsMiniApp ? DeleteMyFavouriteMiniMenu : DeleteMyFavouriteMenu;
                    // Walks up the visual tree from the clicked element. Reaching a row ends the
                    // walk and processing goes on. Reaching a column header ends the whole
                    // handler, and the grid menu is also cancelled if that header has no menu of
                    // its own. If neither is found, the walk reaches the root and processing goes
                    // on.
                    DependencyObject item = e.OriginalSource as DependencyObject;
                    while (item != null)
                    {
                        if (item is System.Windows.Controls.Primitives.DataGridColumnHeader)
                        {
                            if ((item as System.Windows.Controls.Primitives.DataGridColumnHeader).ContextMenu == null)
                            {
                                // Setting Handled during ContextMenuOpening stops the grid menu
                                // from appearing over a header.
                                e.Handled = true;
                            }
                            return;
                        }
                        var row = item as DataGridRow;
                        if (row != null)
                            break;
                        item = VisualTreeHelper.GetParent(item);
                    }

                    // The top and bottom items appear only for a custom block or the favourites
                    // list, and only while sort_field is QuoteFields.zero and the self-stock sort
                    // type is normal.
                    Visibility UpOrDownVis = Visibility.Collapsed;
                    if (this._block.isBlockStockId || this._block.Equals(Blocks.my_favourite))
                    {
                        if (this.sort_field.Equals(QuoteFields.zero) && SelfStockManager.instance.sort_type == SelfStockSortType.normal)
                            UpOrDownVis = Visibility.Visible;
                    }

                    // The mini-app menu never builds the top and bottom items, so they are only
                    // touched on the normal menu.
                    if (!IsMiniApp)
                        this.set_down_item.Visibility = this.set_top_item.Visibility = UpOrDownVis;
                    // Removing from a block applies only to custom blocks (isBlockStockId);
                    // StockDelMenu is checked for null because it exists only after the normal
                    // menu has been built.
                    if (!IsMiniApp && StockDelMenu != null)
                        StockDelMenu.Visibility = this._block.isBlockStockId ? Visibility.Visible : Visibility.Collapsed;

                    // With no selection, both favourite items are hidden and the menu is
                    // cancelled. With several selected, the favourites list offers only delete and
                    // other lists offer only add. With one selected, the choice depends on whether
                    // it is already in NewProtocol.SelfStock.
                    List<Security> list = get_selected_securities();
                    if (list.Count <= 0)
                    {
                        addmenuItem.Visibility = delmenuItem.Visibility = Visibility.Collapsed;
                        e.Handled = true;
                    }
                    else if (list.Count > 1)
                    {
                        addmenuItem.Visibility = this._block == Blocks.my_favourite ? Visibility.Collapsed : Visibility.Visible;
                        delmenuItem.Visibility = this._block == Blocks.my_favourite ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else if (NewProtocol.SelfStock.Contains(list[0]))
                    {
                        addmenuItem.Visibility = Visibility.Collapsed;
                        delmenuItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        addmenuItem.Visibility = Visibility.Visible;
                        delmenuItem.Visibility = Visibility.Collapsed;
                    }
                }
            };
        }

        #region 设置上下文菜单

        /// <summary>
        /// Adds the mini-app items in a fixed order: add to favourites (with a futures header when
        /// IsFuture), remove from favourites, then the share item for non-futures grids.
        /// </summary>
        void SupplyMiniAppContextMenu()
        {
            if (!IsFuture)
            {
                AddToMyFavouriteMiniMenu = new WeldalioMenuItem();
                GridMiniAppMenu.Items.Add(AddToMyFavouriteMiniMenu);
                AddToMyFavouriteMiniMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.AddToMyFavourite");//添加到自选股
                AddToMyFavouriteMiniMenu.Click += AddToMyFavourite;
            }
            else  //期货迷你版
            {
                AddToMyFavouriteMiniMenu = new WeldalioMenuItem();
                GridMiniAppMenu.Items.Add(AddToMyFavouriteMiniMenu);
                AddToMyFavouriteMiniMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.AddToMyFavouriteFuture");//添加到我的自选品种
                AddToMyFavouriteMiniMenu.Click += AddToMyFavourite;
            }

            DeleteMyFavouriteMiniMenu = new WeldalioMenuItem();
            GridMiniAppMenu.Items.Add(DeleteMyFavouriteMiniMenu);
            DeleteMyFavouriteMiniMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.RemoveFromMyFavourite");//从自选股删除
            DeleteMyFavouriteMiniMenu.Click += DeleteMyFavourite;
            if (!IsFuture)
            {
                //板块股分享
                ShareStockBlockMiniMenu = new WeldalioMenuItem();
                GridMiniAppMenu.Items.Add(ShareStockBlockMiniMenu);
                ShareStockBlockMiniMenu.Header = "板块股分享";
                ShareStockBlockMiniMenu.Click += handle_ShareStockBlock_click;
            }
        }

        /// <summary>
        /// Shared static handler. The target grid is the PlacementTarget of the ContextMenu found
        /// from the clicked item, and a toast is shown only when the command's task returns true.
        /// </summary>
        static async void AddToMyFavourite(object obj, EventArgs e)
        {
            if (await AddToMyFavouriteCommand.Current.ExecuteAsync((obj as FrameworkElement).GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget))
            {
                ToastNotify.Current.ShowToast("指标.添加成功");
            }
        }

        /// <summary>
        /// Same lookup as AddToMyFavourite; the removal toast appears only when
        /// RemoveFromMyFavouriteCommand reports success.
        /// </summary>
        static async void DeleteMyFavourite(object obj, EventArgs e)
        {
            if (await RemoveFromMyFavouriteCommand.Current.ExecuteAsync((obj as FrameworkElement).GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget))
            {
                ToastNotify.Current.ShowToast("指标.删除成功");
            }
        }

        /// <summary>
        /// Removes every selected security (multi-select aware) from the grid's current block,
        /// identified by _block.id.
        /// </summary>
        static void DeleteStockFromMyBlock(object obj, EventArgs e)
        {
            SecurityGridWidget grid = (obj as MenuItem).GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget;
            BlockStockManager.current.DelSecurityToBlock(grid._block.id, grid.GetSelectedSecuritiesWithMuitlSelect());
            //解决删除板块股后出现重复内容
            if (grid.data_grid.SelectedItems.Count > 1)
            {
                grid.set_defaut_selectItem();
                grid.request_securites();
            }
        }

        #endregion

        /// <summary>
        /// Opens the note window for the grid under the menu, then reports the click as a
        /// right-click menu action through WeldalioBratenor.
        /// </summary>
        static void ShowStickyWindow(object obj, EventArgs e)
        {
            (obj as MenuItem).GetByType<ContextMenu>().PlacementTarget.AsType<SecurityGridWidget>().ShowStickyWindow();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorLeftClickInput, BratenorUserInput.BratenorLeftClickInput, BratenorBurying.BratenorBuryingMenuInput, "股市便签", "右键");
        }

        /// <summary>
        /// Runs BelongsToTheBlockCommand for the grid under the menu and shows the success toast
        /// only on a true result.
        /// </summary>
        static async void handle_belongs_click(object obj, EventArgs e)
        {
            if (await BelongsToTheBlockCommand.Current.ExecuteAsync((obj as FrameworkElement).GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget))
            {
                ToastNotify.Current.ShowToast("指标.添加成功");
            }
        }

        /// <summary>
        /// Runs the warning command for the grid under the menu; nothing is shown here whatever the
        /// result.
        /// </summary>
        static async void handle_stock_Warn(object obj, EventArgs e)
        {
            await StockWarningCommand.Current.ExecuteAsync((obj as FrameworkElement).GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget);
        }

        /// <summary>
        /// Runs the share command and shows the link-generated toast only when the command returns
        /// true.
        /// </summary>
        static async void handle_ShareStockBlock_click(object obj, EventArgs e)
        {
            if (await ShareStockBlockCommand.Current.ExecuteAsync((obj as FrameworkElement).GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget))
            {
                ToastNotify.Current.ShowToast("板块股分享.链接生成成功");
            }
        }

        /// <summary>
        /// Switches the main widget to the futures or stock multi-view page first, then lets the
        /// grid hand its selection over through goto_multi_stock_page.
        /// </summary>
        static void handle_multi_stock_click(object obj, EventArgs e)
        {
            SecurityGridWidget grid = (obj as FrameworkElement).GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget;
            if(grid.IsFuture)
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiFuturePage);
            else
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.MultiStockPage);
            
            grid.goto_multi_stock_page();
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorLeftClickInput, BratenorUserInput.BratenorLeftClickInput, BratenorBurying.BratenorBuryingMenuInput, grid.IsFuture?"多品种同列":"多股同列", "右键");
        }
        /// <summary>
        /// Builds the normal menu in a fixed order: favourites add and delete, remove from block,
        /// the add-to-block submenu, notes, the mark submenu, top and bottom, containing blocks,
        /// warnings, the multi-view item and, for non-futures grids, sharing. Headers and labels
        /// switch to futures wording when IsFuture is true.
        /// </summary>
        private void SupplyNormalContextMenu()
        {
            if (!IsFuture)
            {
                AddToMyFavouriteMenu = new WeldalioMenuItem();
                GridNormalMenu.Items.Add(AddToMyFavouriteMenu);
                AddToMyFavouriteMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.AddToMyFavourite");//添加到自选股
                AddToMyFavouriteMenu.Click += AddToMyFavourite;
            }
            else
            {
                AddToMyFavouriteMenu = new WeldalioMenuItem();
                GridNormalMenu.Items.Add(AddToMyFavouriteMenu);
                AddToMyFavouriteMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.AddToMyFavouriteFuture");//添加到我的自选品种
                AddToMyFavouriteMenu.Click += AddToMyFavourite;
            }

            DeleteMyFavouriteMenu = new WeldalioMenuItem();
            GridNormalMenu.Items.Add(DeleteMyFavouriteMenu);
            DeleteMyFavouriteMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.RemoveFromMyFavourite");//从自选股删除
            DeleteMyFavouriteMenu.Click += DeleteMyFavourite;

            // StockDelMenu is created for every normal menu; the Opening handler later hides it
            // unless the current block is a custom block.
            StockDelMenu = new WeldalioMenuItem();
            GridNormalMenu.Items.Add(StockDelMenu);
            StockDelMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.RemoveFromMyBlocks");//从我的板块中删除
            StockDelMenu.Click += DeleteStockFromMyBlock;

            // StockBlockMenu is assigned from an instance method but filled by static methods, so
            // the submenu is shared at class level by every grid.
            StockBlockMenu = new WeldalioMenuItem();
            GridNormalMenu.Items.Add(StockBlockMenu);
            StockBlockMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.AddToMyBlocks");//加入到我的板块

            InitSockBlockItems();

            if (!IsFuture)
            {
                MenuItem mi_note = new WeldalioMenuItem();
                GridNormalMenu.Items.Add(mi_note);
                mi_note.SetResourceReference(MenuItem.HeaderProperty, "Common.Module.MyNotes");
                mi_note.Click += SecurityGridWidget.ShowStickyWindow;
            }
            else
            {
                MenuItem mi_note = new WeldalioMenuItem();
                GridNormalMenu.Items.Add(mi_note);
                mi_note.SetResourceReference(MenuItem.HeaderProperty, "Common.Module.MyNotesFuture");
                mi_note.Click += SecurityGridWidget.ShowStickyWindow;
            }

            // The mark submenu holds one item whose header is a CheckSettingControl, so the
            // control is shown inside the menu.
            var item_mark = new WeldalioMenuItem();

            GridNormalMenu.Items.Add(item_mark);

            m_check_Item = new CheckSettingControl();

            WeldalioMenuItem drawing_menu = new WeldalioMenuItem();

            // Transparent highlight brushes stop the hover highlight from painting over the
            // embedded check control.
            drawing_menu.Resources["MenuItem.Highlight.Background"] = Brushes.Transparent;

            drawing_menu.Resources["MenuItem.Highlight.Border"] = Brushes.Transparent;

            drawing_menu.Header = m_check_Item;

            // PreviewMouseUp is used rather than Click because the header is an interactive
            // control rather than text.
            drawing_menu.PreviewMouseUp += on_click_check_menu;

            // SubmenuOpened lets on_check_context_menu prepare the check control each time the
            // mark submenu opens.
            item_mark.SubmenuOpened += on_check_context_menu;

            item_mark.Items.Add(drawing_menu);

            item_mark.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.Mark");

            // set_top_item and set_down_item are kept in fields because the Opening handler
            // toggles their visibility on every opening.
            set_top_item = new WeldalioMenuItem();

            GridNormalMenu.Items.Add(set_top_item);

            set_top_item.Header = "置顶";

            set_top_item.Click += this.on_security_change_to_top;

            set_down_item = new WeldalioMenuItem();

            GridNormalMenu.Items.Add(set_down_item);

            set_down_item.Header = "置底";

            set_down_item.Click += this.on_security_change_to_down;

            MenuItem belongs_block = new WeldalioMenuItem();

            GridNormalMenu.Items.Add(belongs_block);

            belongs_block.Header = "所属板块";

            belongs_block.Click += handle_belongs_click;

            if (!IsFuture)
            {
                stock_warning_item = new WeldalioMenuItem();

                GridNormalMenu.Items.Add(stock_warning_item);

                stock_warning_item.Header = "股票预警";

                stock_warning_item.Click += handle_stock_Warn;

                multi_stock_page = new WeldalioMenuItem();

                GridNormalMenu.Items.Add(multi_stock_page);

                multi_stock_page.Header = "多股同列";

                multi_stock_page.Click += handle_multi_stock_click;

                //板块股分享
                ShareStockBlockMenu = new WeldalioMenuItem();
                GridNormalMenu.Items.Add(ShareStockBlockMenu);
                ShareStockBlockMenu.Header = "板块股分享";
                ShareStockBlockMenu.Click += handle_ShareStockBlock_click;
            }
            else
            {
                stock_warning_item = new WeldalioMenuItem();
                GridNormalMenu.Items.Add(stock_warning_item);
                stock_warning_item.Header = "预警";
                stock_warning_item.Click += handle_stock_Warn;

                multi_stock_page = new WeldalioMenuItem();
                GridNormalMenu.Items.Add(multi_stock_page);
                multi_stock_page.Header = "多品种同列";
                multi_stock_page.Click += handle_multi_stock_click;
            }
        }

        /// <summary>
        /// Opens a note window for the selected security, owned by the main window, 500 by 360
        /// pixels and centred. Its content is a sticky-notes widget created through ModuleHost and
        /// tagged with the security. The widget is added to Helpers.ShowedWeldalioWindows before
        /// the window is shown, and the Closing handler removes it again.
        /// </summary>
        void ShowStickyWindow()
        {
            // A bad (empty) selection gets no note window.
            if (get_selected_security().IsBad)
                return;
            // Only one note window per security: if one is already open, nothing is built.
            if (Helpers.ShowedWeldalioWindows.Any(q => { return (Security)q.Tag == get_selected_security(); }))
                return;
            // The two flags are passed to the WeldalioWindow constructor as they are;
            // EnableEscapeQuit lets Escape close the window.
            WeldalioWindow note_window = new WeldalioWindow(true, false);
            note_window.EnableEscapeQuit();
            note_window.Owner = Application.Current.MainWindow;
            note_window.SetResourceReference(Window.TitleProperty, "Common.Module.MyNotes");
            note_window.Width = 500;
            note_window.Height = 360;
            note_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Widget stickyNote = ModuleHost.GetViewableModule(InternalKeys.StickyNotes).CreateWidget();
            stickyNote.Tag = get_selected_security();
            // Registering the widget here is what lets the uniqueness check above find this window
            // for the same security.
            Helpers.ShowedWeldalioWindows.Add(stickyNote);
            // The widget's security is assigned only once the window has loaded, and the title is
            // formatted with an empty argument.
            note_window.Loaded += (object sender1, RoutedEventArgs e1) =>
            {
                (stickyNote as ISecuritySettable).security = get_selected_security();//设置投研日记的关联对象

                note_window.SetTitleContent(string.Format(Helpers.StickyNotesTitle, string.Empty));
            };

            // On closing, the widget is first taken out of the open-windows list. Unless the
            // window Tag is "IsConfirm", an unsaved note (GetIsTip true) triggers a save prompt,
            // and a true answer saves through SaveNote and sets the Tag to "true". This handler
            // does not cancel the close.
            note_window.Closing += (s, e) =>
            {
                if (Helpers.ShowedWeldalioWindows.Any(q => { return (Security)q.Tag == (Security)((note_window.Content as Widget).Tag); }))
                {
                    Helpers.ShowedWeldalioWindows.Remove(note_window.Content as Widget);
                }

                if (note_window.Tag == null || (string)note_window.Tag != "IsConfirm")
                {
                    if (((stickyNote.Content as WidgetLayout)?.Content as ICloseWindow)?.GetIsTip() == true)
                    {


                        var result = Helpers.TipIsClose("该日记暂未保存，是否保存？");
                        bool value = true;
                        if (result.HasValue && result.Value == value)
                        {
                            //保存窗口
                            note_window.Tag = "true";
                            ((stickyNote.Content as WidgetLayout).Content as ICloseWindow).SaveNote(stickyNote);
                        }
                    }
                }
            };
            // If the widget content is not a WidgetLayout holding an ICloseWindow, the casts yield
            // null and the exception is swallowed, so the window simply opens without the
            // CloseWindow hook.
            try
            {
                ((stickyNote.Content as WidgetLayout).Content as ICloseWindow).CloseWindow += SecurityGridWidget_CloseWindow;
            }
            catch { }
            note_window.Content = stickyNote;
            note_window.Show();
        }

        /// <summary>
        /// Called by the note widget through its CloseWindow event. When IsClose is true and
        /// ini_file reports written content for the current user and the selected security,
        /// set_number_check is called with -1 and true. The grid then resets its selection and
        /// requests its securities again. Any exception is swallowed.
        /// </summary>
        private void SecurityGridWidget_CloseWindow(bool IsClose)
        {
            try
            {
                if (IsClose == true)
                {
                    var sec = get_selected_security();
                    SecurityNameLabel lab_ctr = Helpers.get_first_visual_child<SecurityNameLabel>(this.data_grid.ItemContainerGenerator.ContainerFromIndex(this.data_grid.SelectedIndex) as DataGridRow);
                    if (ini_file.IsWriteContent(Helpers.GetCurUserName(), sec))
                    {
                        SelfStockManager.instance.set_number_check(sec.ToString(), -1, true);
                    }
                    set_defaut_selectItem();
                    request_securites();
                }
            }
            catch (Exception)
            {
            }
        }
        #region 加入我的板块

        /// <summary>
        /// Adds the selected securities to the block stored in the clicked item's Tag, which
        /// CreateBlockMenuItems sets to the BlockStockSubItem, then reports the action.
        /// </summary>
        static void AddSecurityToBlock(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            SecurityGridWidget grid = item.GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget;
            BlockStockSubItem blockItem = item.Tag as BlockStockSubItem;
            BlockStockManager.current.AddSecurityToBlock(blockItem.id, grid.GetSelectedSecuritiesWithMuitlSelect());
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorLeftClickInput, BratenorUserInput.BratenorLeftClickInput, BratenorBurying.BratenorBuryingMenuInput, "加入板块股", "右键");
        }
        /// <summary>
        /// Adds one submenu item per block from GetBlockList, stopping at MaxCount; with 12 blocks
        /// and a MaxCount of 10, only the first 10 get items.
        /// </summary>
        static void CreateBlockMenuItems()
        {
            var items = BlockStockManager.current.GetBlockList();
            int index = 0;
            foreach (var value in items)
            {
                if (index >= BlockStockManager.current.MaxCount)
                {
                    break;
                }
                var item = new WeldalioMenuItem();

                item.Click += AddSecurityToBlock;
                StockBlockMenu.Items.Add(item);
                item.Header = value.name;
                item.Tag = value;
                index += 1;
            }
        }

        /// <summary>
        /// Refuses to create a block once GetAllBlockListCount has reached MaxCount and shows a tip
        /// instead. Otherwise it opens the creation dialog, and a non-bad result is added as a new
        /// block together with any selected securities.
        /// </summary>
        static void CreateNewBlockFromMenuItem(object sender, EventArgs e)
        {
            SecurityGridWidget grid = (sender as MenuItem).GetByType<ContextMenu>().PlacementTarget as SecurityGridWidget;

            if (BlockStockManager.current.GetAllBlockListCount() >= BlockStockManager.current.MaxCount)
            {
                Helpers.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(grid));
                return;
            }

            var block = Helpers.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(grid));
            // A bad block from the dialog means nothing was created, so nothing is added or
            // reported.
            if (!block.IsBad)
            {
                BlockStockManager.current.AddBlock(block.name, block.id);
                List<Security> ls = grid.GetSelectedSecuritiesWithMuitlSelect();
                if (ls.Count > 0)
                {
                    BlockStockManager.current.AddSecurityToBlock(block.id, ls);
                }



                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.BratenorLeftClickInput, BratenorUserInput.BratenorLeftClickInput, BratenorBurying.BratenorBuryingMenuInput, "新建板块", "右键");
            }
        }

        /// <summary>
        /// Rebuilds the shared submenu. Handlers are detached from the old items before they are
        /// cleared, then the same layout as InitSockBlockItems is added: block items, a separator,
        /// and the new-block entry.
        /// </summary>
        static void ReCreateStockBlockItems()
        {
            foreach (var value in StockBlockMenu.Items)
            {
                // The WeldalioMenuItem test must come first. Block items are WeldalioMenuItem while
                // the "new block" entry is a plain MenuItem, and both pass the MenuItem test.
                if (value is WeldalioMenuItem)
                {
                    (value as WeldalioMenuItem).Click -= AddSecurityToBlock;
                }
                else if (value is MenuItem)
                {
                    (value as MenuItem).Click -= CreateNewBlockFromMenuItem;
                }
            }
            // Items are cleared only after their handlers are detached, since the loop above needs
            // the old items.
            StockBlockMenu.Items.Clear();

            CreateBlockMenuItems();

            var separator = new Separator
            {
                Height = 1,
                Margin = new Thickness(0, 2, 0, 2)
            };
            SeparatorExtension.SetBackgroundKey(separator, BrushKeys.Border);
            StockBlockMenu.Items.Add(separator);
            var add_item = new MenuItem { Header = "新建板块" };
            add_item.Click += CreateNewBlockFromMenuItem;
            StockBlockMenu.Items.Add(add_item);
        }

        /// <summary>
        /// Fills the shared submenu the first time: block items, a separator and the new-block
        /// entry. It also registers a callback with BlockStockManager that rebuilds the submenu
        /// through ReCreateStockBlockItems.
        /// </summary>
        static void InitSockBlockItems()
        {

            CreateBlockMenuItems();

            var separator = new Separator
            {
                Height = 1,
                Margin = new Thickness(0, 2, 0, 2)
            };
            SeparatorExtension.SetBackgroundKey(separator, BrushKeys.Border);
            StockBlockMenu.Items.Add(separator);
            var add_item = new MenuItem { Header = "新建板块" };
            add_item.Click += CreateNewBlockFromMenuItem;
            // The new-block entry is a plain MenuItem, which is how ReCreateStockBlockItems tells
            // it apart from block items when detaching handlers.
            StockBlockMenu.Items.Add(add_item);

            //初始化我的板块
            BlockStockManager.current.RegistorBlockList(e => { ReCreateStockBlockItems(); });
        }
        #endregion
        #endregion
    }
}
