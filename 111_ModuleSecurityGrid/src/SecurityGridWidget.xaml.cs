/*
 * The code supplies the security grid's right-click menu, its selection lookups, its mark and note
 * handling, and the logic that fits the number of rows to the widget's height. Selection helpers
 * map selected DataGrid rows back to entries of _securities by position, so grid row i is taken to
 * show _securities[i]. Menu handlers pass these lists to the favourite, block and mark managers,
 * save, and then call async_sync_user_info. init_context_menu builds the menu only once.
 * updatelayout_rows, driven by updatelayout_rows_timer, pads or trims data_table to the number of
 * rows that fit and calls request_securites to refill them.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid
{
    /// <summary>
    /// Interaction logic for SecurityGridWidget.xaml
    /// </summary>
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation,IConstituentStock,IGridConf, IMiniAppConfig, ISecondCastGroup,IIndexSettable,IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        /// <summary>
        /// Walks data_grid.Columns with a running index to find the column that fits the current
        /// mode, then reads the selected row's text from it. Futures-stock link mode takes the
        /// first TextBlock cell under a matching tag. The AI-similarity block reads data_table
        /// directly. Every other case searches the name-tagged cell for its first TextBlock.
        /// Returns an empty string when nothing is selected, when no column matches, or when any
        /// step throws.
        /// </summary>
        private string get_selected_security_name()
        {
            try
            {
                int selectedIndex = data_grid.SelectedIndex;
                // SelectedIndex is -1 when no row is selected, so the method stops before touching
                // any column.
                if (selectedIndex<0)
                {
                    return "";
                }

                // The index starts at -1 and is incremented at the top of the loop, so it equals
                // the current column's position even when the column is skipped with continue.
                int index = -1;

                foreach (DataGridColumn column in data_grid.Columns)
                {
                    index++;

                    // In link mode only the column whose header Tag equals this literal is
                    // considered. If its cell is not a TextBlock, the loop goes on to later
                    // columns instead of returning.
                    if (is_futures_stock_link)
                    {
                        if ((column.Header as DataGridColumnHeader).Tag.ToString().Equals("A股关联主题") == false)
                        {
                            continue;
                        }

                        data_grid.Columns[index].GetCellContent(data_grid.Items[selectedIndex]);

                        FrameworkElement frameworkElement = data_grid.Columns[index].GetCellContent(data_grid.Items[selectedIndex]);

                        if (frameworkElement is TextBlock)
                        {
                            return (frameworkElement as TextBlock).Text;
                        }
                        
                        continue;
                    }

                    if (_block == Blocks.ai_similiarty_type)
                    {
                        if ((column.Header as DataGridColumnHeader).Tag.ToString().Equals("AI相似个股") == false)
                        {
                            continue;
                        }

                        // For this block the value comes from the backing data_table at the same
                        // row and column index, not from the rendered cell. The result is correct
                        // only while grid column order matches table column order.
                        return data_table.Rows[selectedIndex][index].ToString();
                    }

                    if ((column.Header as DataGridColumnHeader).Tag.ToString().Equals("名称")==false)
                    {
                        continue;
                    }

                    // GetCellContent returns null for a row the grid has not generated, which
                    // yields no name for this column.
                    FrameworkElement frameworkElement2 = data_grid.Columns[index].GetCellContent(data_grid.Items[selectedIndex]);

                    if (frameworkElement2 != null)
                    {
                        // The name cell holds a composed element, so its first TextBlock
                        // descendant supplies the text.
                        TextBlock textBlock = Helpers.get_first_visual_child<TextBlock>(frameworkElement2);
                        if (textBlock != null)
                        {
                            return textBlock.Text;
                        }
                    }
                }
            }
            catch(Exception e)
            {
              
                return string.Empty;
            }



            return string.Empty;
        }


        /// <summary>
        /// Finds the position of the field whose DisplayName equals the name literal in the row's
        /// security_table field list, then reads the CellData at that position of ItemArray. Field
        /// order must match ItemArray order. For fields [code, name, price], field_index ends at 1.
        /// Returns empty if the field is absent, if the value is empty, or if a cast fails.
        /// </summary>
        private string  get_selected_name(System.Data.DataRowView  row)
        {
            try
            {
                ICollection<Field> fields = (row.Row.Table as security_table).fields;
                int field_index = 0;
                Field name_filed = null;
                foreach (Field field in fields)
                {
                    if (field.DisplayName == "名称")
                    {
                        name_filed = field;
                        break;
                    }

                    // The increment comes after the match test, and break leaves before it, so
                    // field_index counts only the fields that precede the match.
                    field_index++;
                }

                if (name_filed != null)
                { 
                    string str_name =(row.Row.ItemArray[field_index] as CellData).value;
                    if (!string.IsNullOrEmpty(str_name))
                    {
                        return str_name;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                return string.Empty;
            }


            return string.Empty;
        }

        /// <summary>
        /// Returns the entry at index only when securities is a List&lt;Security&gt; and the index
        /// is in range. Otherwise it returns a new default Security instead of null. For example,
        /// an index of -1 for an empty selection gives new Security().
        /// </summary>
        Security get_security(int index)
        {
            List<Security> securities_copy = securities as List<Security>;
            if (securities_copy != null && index < securities_copy.Count && index >= 0)
            {
                return securities_copy[index];
            }
            return new Security();
        }

        /// <summary>
        /// Enumerates grid items in display order with a position counter, and for each selected
        /// item takes the _securities entry at the same position. Rows at or beyond
        /// _securities.Count are skipped because they are padding rows with no security. With 30
        /// rows, 12 securities and rows 3 and 20 selected, only _securities[3] is returned. If
        /// _securities is null, the result is an empty list.
        /// </summary>
        List<Security> get_selected_securities()
        {
            List<Security> sels = new List<Security>();
            int index = 0;
            if (this._securities == null)
            {
                return sels;
            }
            foreach (DataRowView item in data_grid.Items)
            {
                if (data_grid.SelectedItems.IndexOf(item) >= 0 && index < _securities.Count)
                {
                    // The cast requires _securities to be a List<Security>.
                    sels.Add((_securities as List<Security>)[index]);
                }
                index++;
            }
            return sels;
        }

        /// <summary>
        /// Uses the same positional walk as get_selected_securities but returns the DataRowViews,
        /// so both results line up entry for entry.
        /// </summary>
        List<DataRowView> get_selected_rows()
        {
            List<DataRowView> sels = new List<DataRowView>();
            int index = 0;
            if (this._securities == null)
            {
                return sels;
            }
            foreach (DataRowView item in data_grid.Items)
            {
                if (data_grid.SelectedItems.IndexOf(item) >= 0 && index < _securities.Count)
                {
                    sels.Add(item as DataRowView);
                }
                index++;
            }
            return sels;
        }
            

        /// <summary>
        /// Builds the context menu once: if ContextMenu is already set, it returns, so later calls
        /// cannot attach the click handlers of reused fields such as set_top_item a second time.
        /// The order of Items.Add calls sets the menu order, and mini-app mode leaves out most
        /// entries.
        /// </summary>
        void init_context_menu()
        {

            if (ContextMenu != null)
                return;

            ContextMenu = new System.Windows.Controls.ContextMenu();
            var item1 = new MenuItem();
            // Mini-app mode leaves the add-to-favourites entry out of the menu.
            if (IsMiniApp == false)
            {
                ContextMenu.Items.Add(item1);
            }            
            item1.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.AddToMyFavourite");
            // Adds each selected security by its string form, then saves once after the loop,
            // reports the action and syncs the favourite list.
            item1.Click += delegate
            {
                foreach (var sec in get_selected_securities())
                {
                    personal_center.instance.add_to_favorite(sec.ToString(), true);
                }

                SelfStockManager.instance.save();
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.M, BratenorUserInput.M_CLICK, BratenorBurying.M_BTN_CLICK, new string[] { "加入自选股", "右键" });
                sync_service.async_sync_user_info(new string[] { "self_src"});

                // In financial_briefing mode the last action is also recorded in
                // EventDriver.current_snd_order_use_status.
                if (weldalio_func == weldalio_function.financial_briefing)
                {
                    EventDriver.current_snd_order_use_status = CurSndOrderUseStatus.add_to_my_favorite;
                }
            };

            var item2 = new MenuItem();
            ContextMenu.Items.Add(item2);
            item2.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.RemoveFromMyFavourite");
            // Mirrors the add handler: removes each selected security, saves once, reports the
            // action and syncs.
            item2.Click += delegate
            {
                foreach (var sec in get_selected_securities())
                {
                    personal_center.instance.delete_from_favorite(sec.ToString());
                }

                SelfStockManager.instance.save();
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.M, BratenorUserInput.M_DBLCLICK, BratenorBurying.M_BTN_CLICK, new string[] { "删除自选股", "右键" });
                sync_service.async_sync_user_info(new string[] { "self_src" });

                if (weldalio_func == weldalio_function.financial_briefing)
                {
                    EventDriver.current_snd_order_use_status = CurSndOrderUseStatus.remove_from_my_favorite;
                }
            };

            if (IsMiniApp == false)
            {
                ContextMenu.Items.Add(StockDelMenu);
            }            
            StockDelMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.RemoveFromMyBlocks");

            StockDelMenu.Click += delegate
            {
                // The two win-limit blocks skip confirmation. Every other block needs OK in the
                // dialog, and any other result returns before anything changes.
                if (_block != Blocks.win_limit_break_win_block && _block != Blocks.win_limit_break_loss_block)
                {
                    string text1;
                    var global_res = Application.Current.Resources;
                    text1 = string.Format((string)global_res["SecurityGrid.RemoveSecuritiesFromBlocksTips"], _block.name);
                    var dialog = Dialog.Create(text1,
                                                (string)global_res["Common.ConfirmDialog.Title"],
                                                DialogButton.OKCancel,
                                                Helpers.get_window(this));
                    dialog.ShowDialog();
                    if (dialog.Result != DialogResult.OK)
                    {
                        return;
                    }
                }
               

                // Only selected securities whose string form matches a symbol already in the
                // block's content are converted with ToSelfSecurity and passed to
                // DeleteSecurityFromBlock.
                List<Security> stks = new List<Security>();
                var cur_blocks = BlockStockManager.current.GetStockListBlock(_block);
                foreach (var sel in get_selected_securities())
                {
                    bool contain = false;
                    foreach (var s in cur_blocks.Content)
                    {
                        if (sel.ToString() == s.symbol)
                        {
                            contain = true;
                            break;
                        }
                    }
                    if (contain)
                        stks.Add(sel.ToSelfSecurity());
                }
                BlockStockManager.current.DeleteSecurityFromBlock(_block.id, stks);
                BlockStockManager.current.Save();

                // add_del_ids counts add and delete operations per block id, and a block's first
                // deletion creates its entry at 1.
                if (block_utility.add_del_ids.ContainsKey(_block.id))
                {
                    block_utility.add_del_ids[_block.id] += 1;
                }
                else
                {
                    block_utility.add_del_ids[_block.id] = 1;
                }
                if (weldalio_func == weldalio_function.financial_briefing)
                {
                    // Each selected row overwrites EventDriver.current_title, so after the loop
                    // only the last selected row's name remains in it.
                    foreach (var selected_row in get_selected_rows())
                    {
                        string stock_name = get_selected_name(selected_row);
                        BlockStockItem currentBlockStockItem = Block.get_current_block_stock_item();
                        if (currentBlockStockItem != null)
                        {
                            string block_name = currentBlockStockItem.content;
                            EventDriver.current_title = string.Format(Helpers.StrOfCompareNewOrderOfProfessionnameAndStockName, block_name, stock_name);

                            EventDriver.current_snd_order_use_status = CurSndOrderUseStatus.add_or_remove_from_block;
                        }
                    }
                }


                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.M, BratenorUserInput.M_DBLCLICK, BratenorBurying.M_BTN_CLICK, new string[] { "删除自定义板块股", "右键" });
                sync_service.async_sync_user_info(new string[] { "block_src" });
            };



            if (IsMiniApp == false)
            {
                ContextMenu.Items.Add(StockBlockMenu);
            }
            StockBlockMenu.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.AddToMyBlocks");
            // The block slots are created before the SubmenuOpened handler that relabels them on
            // every opening.
            InitSockBlockItems();
            // On each opening, every slot tagged with a stock-type BlockStockItem gets its header
            // reset from block.content. A block with zero items gets a "（0）" suffix and is
            // disabled. The entry whose ToolTip matches the literal is re-enabled with a fresh
            // header once CreateNewBlockValue returns less than MaxCount.
            StockBlockMenu.SubmenuOpened += delegate
           {
               foreach (MenuItem item in StockBlockMenu.Items)
               {
                   if (item.Tag != null &&
                        item.Tag is BlockStockItem &&
                        (item.Tag as BlockStockItem).type == BlockStockItem.block_type_stocks)
                   {
                       var block = item.Tag as BlockStockItem;
                       // Resetting the header on every opening keeps the zero-count suffix from
                       // being appended again each time.
                       item.Header = block.content;

                       int icount = block.get_block_item_count();

                       if (icount > 0)
                       {
                           item.IsEnabled = true;
                       }
                       else
                       {
                           item.Header = (item.Header as string) + "（0）";
                           item.IsEnabled = false;
                       }
                   }
                   else if (item.ToolTip != null && item.ToolTip.ToString() == "create newbuild")
                   {
                       if (item.IsEnabled)
                       {
                           BlockStockManager.current.CreateNewBlockValue();
                       }
                       else
                       {
                           if (BlockStockManager.current.CreateNewBlockValue() < BlockStockManager.current.MaxCount)
                           {
                               item.Header = get_current_weldalio_language().Get("SecurityGrid.BuildNewBlock");
                               item.IsEnabled = true;
                           }
                       }
                   }
               }
           };

            // The notes entry is present in every mode and opens the per-security note window.
            MenuItem item_note = new MenuItem();
            ContextMenu.Items.Add(item_note);
            item_note.SetResourceReference(MenuItem.HeaderProperty, "Common.Module.MyNotes");
            item_note.Click += delegate (object sender, RoutedEventArgs e)
            {
                ShowStickyWindow();
            };

            if (IsMiniApp == false)
            {
                MenuItem item_set_flags = new MenuItem();
                ContextMenu.Items.Add(item_set_flags);

                // m_check_Item, the mark-setting control, is hosted inside a single menu item. Its
                // highlight brushes are made transparent so hovering the composite item does not
                // paint the menu highlight over the control.
                m_check_Item = new CheckSettingControl();

                MenuItem item_check_compose = new MenuItem();


                item_check_compose.Resources["MenuItem.Highlight.Background"] = Brushes.Transparent;
                item_check_compose.Resources["MenuItem.Highlight.Border"] = Brushes.Transparent;

                item_check_compose.Header = m_check_Item;
                // PreviewMouseUp is used because on_click_check_menu has to resolve which inner
                // part of the control was hit from the mouse target.
                item_check_compose.PreviewMouseUp += on_click_check_menu;

                // Opening the Mark submenu first syncs the control to the selected security's
                // current number and colour marks.
                item_set_flags.SubmenuOpened += on_check_context_menu;
                item_set_flags.Items.Add(item_check_compose);
                item_set_flags.SetResourceReference(MenuItem.HeaderProperty, "SecurityGrid.Mark");
            }

            if (IsMiniApp == false)
            {
                // set_top_item and set_down_item are fields, so their handlers are attached only
                // once, thanks to the early return at the top of this method.
                ContextMenu.Items.Add(set_top_item);
                set_top_item.Header = "置顶";
                set_top_item.Click += new RoutedEventHandler(on_security_change_to_top);

                ContextMenu.Items.Add(set_down_item);
                set_down_item.Header = "置底";
                set_down_item.Click += new RoutedEventHandler(on_security_change_to_down);
            }

            if (IsMiniApp == false)
            {
                MenuItem item_open_security = new MenuItem();
                ContextMenu.Items.Add(item_open_security);
                item_open_security.Header = "所属板块";
                item_open_security.Click += delegate
                {
                    // An empty name, such as when no row is selected or no column matches, opens
                    // nothing.
                    string name = get_selected_security_name();
                    if (!string.IsNullOrEmpty(name))
                    {
                        Helpers.CreateBelongStockMoreLines( name);
                    }
                };

                ContextMenu.Items.Add(stock_warning_item);
                stock_warning_item.Header = "股票预警";
                stock_warning_item.Click += delegate
                {
                    Helpers.CreateStockSecurityWarnWindow();
                };

                ContextMenu.Items.Add(multi_stock_page);
                multi_stock_page.Header = "多股同列";
                multi_stock_page.Click += delegate
                {
                    Helpers.CreateMultiStockPage();
                };
            }

            // The user name is read once when the menu is built and reused by every later opening.
            string curUser = Helpers.GetCurUserName();
            // The share entry is offered only for the favourites block or for blocks flagged with
            // isBlockStockId.
            if (_block == Blocks.my_favourite || _block.isBlockStockId == true)
            {
                MenuItem item_share_stock_blocks = new MenuItem();
                ContextMenu.Items.Add(item_share_stock_blocks);
                item_share_stock_blocks.Header = "板块股分享";
                item_share_stock_blocks.Click += delegate
               {
                   var sel_securities = get_selected_securities();
                   List<SendToSecurityItem> sllist = new List<SendToSecurityItem>();
                   // The news page is opened only when at least one security is selected.
                   if (sel_securities.Count >0)
                   {
                       foreach (var item in sel_securities)
                       {
                           SendToSecurityItem sit = new SendToSecurityItem();
                           sit.security = item;
                           sllist.Add(sit);
                       }

                       // Each selected security is wrapped in a SendToSecurityItem, and the list
                       // is passed as the navigation argument to the news page.
                       ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.NewsPage, sllist);
                   }
               };
            }


            // Runs before each menu display. With no selection it returns, leaving the enabled
            // states from the previous opening. Delete-from-block follows
            // FocusValuableItemIsUnpacked. In the hkex block, remove-from-favourites is disabled
            // for multi-selection and, for a single row, enabled only if that security is in the
            // user's favourites. In other cases it is enabled.
            ContextMenuOpening += delegate (object sender, ContextMenuEventArgs e)
            {
                if (data_grid.SelectedIndex < 0)
                    return;

                if (FocusValuableItemIsUnpacked())
                {
                    StockDelMenu.IsEnabled = true;
                }
                else
                {
                    StockDelMenu.IsEnabled = false;
                }

                if (_block == Blocks.hkex && FocusValuableItemIsUnpacked())
                {
                    if (data_grid.SelectedItems.Count > 1)
                    {
                        item2.IsEnabled = false;
                    }
                    else if (data_grid.SelectedItems.Count == 1)
                    {
                        int selected_row = data_grid.SelectedIndex;
                        // Reads the Security from the DataContext of column 1's cell, which
                        // requires that cell to be a TextBlock bound to a Security.
                        string security_code = ((Security)(data_grid.Columns[1].GetCellContent(data_grid.Items[selected_row]) as TextBlock).DataContext).FirstID;
                        bool contained = personal_center.instance.contain(curUser, security_code);
                        item2.IsEnabled = contained;
                    }
                }
                else
                {
                   item2.IsEnabled = true;
                }

                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.MUTATOR, BratenorUserInput.M_ENTER, BratenorBurying.M_BTN_CLICK, new string[] { "右键菜单", WeldalioBratenor.Current.GetHoveredObject().ToString() });

            };
        }

        /// <summary>
        /// Opens at most one note window per security. Windows already open are tracked in
        /// Helpers.ShowedWeldalioWindows by the Security stored in the widget Tag.
        /// </summary>
        private void ShowStickyWindow()
        {

            // A bad Security, such as the default one returned for an empty selection, opens no
            // note.
            if (get_selected_security().IsBad)
            {
                return;
            }

            // The duplicate test compares each tracked widget's Tag with the current selection
            // using Security's == operator.
            if (Helpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == get_selected_security()))
            {
                return;
            }
            


            // The note window is owned by the main window, is 500×360, opens centred on screen,
            // and closes on Esc.
            WeldalioWindow note_window = new WeldalioWindow(true, false);
            note_window.EnableEscapeQuit();

            note_window.Owner = System.Windows.Application.Current.MainWindow;
            note_window.SetResourceReference(Window.TitleProperty, "Common.Module.MyNotes");
            note_window.Width = 500;
            note_window.Height = 360;
            note_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The note widget is created only after the duplicate check has passed.
            Widget stickyNote = ModuleHost.GetViewableModule(InternalKeys.StickyNotes).CreateWidget();
            

            // The widget is tagged and registered before Show, so a second request for the same
            // security during this call is rejected by the check above.
            stickyNote.Tag = get_selected_security();
            Helpers.ShowedWeldalioWindows.Add(stickyNote);


            // The note widget receives its security only on Loaded, reading the selection at that
            // moment.
            note_window.Loaded +=
            (sender1, e1) =>
            {
                (stickyNote as ISecuritySettable).security = get_selected_security();
                note_window.SetTitleContent(string.Format(Helpers.StickyNotesTitle, string.Empty));
            };


            // On closing, the widget is removed from the tracked set. Unless the window Tag is
            // "IsConfirm", a note control that reports unsaved content through GetIsTip prompts
            // the user. Answering yes marks the window Tag and saves the note.
            note_window.Closing += (s, e) =>
            {

                if (Helpers.ShowedWeldalioWindows.Any(q => (Security)q.Tag == (Security)(note_window.Content as Widget).Tag))
                {
                    Helpers.ShowedWeldalioWindows.Remove(note_window.Content as Widget);
                }


                if (note_window.Tag == null || (string)note_window.Tag != "IsConfirm")
                {


                if (((stickyNote.Content as WidgetLayout)?.Content as ICloseWindow)?.GetIsTip() == true)
                {
                    if (Helpers.TipIsClose("该日记暂未保存，是否保存？")==true)
                    {
                        note_window.Tag = "true";   //标记已经保存了。
                            ((stickyNote.Content as WidgetLayout).Content as ICloseWindow).SaveNote(stickyNote);
                        }
                }

                    
                }
            };

            // If the note content is not a WidgetLayout holding an ICloseWindow, the exception is
            // swallowed and the grid gets no CloseWindow callback.
            try
            {
                ((stickyNote.Content as WidgetLayout).Content as ICloseWindow).CloseWindow += SecurityGridWidget_CloseWindow;
            }
            catch
            {
            }

            note_window.Content = stickyNote;
            note_window.Show();
        }

        /// <summary>
        /// Called when a note reports closing. When IsClose is true and ini_file holds content for
        /// the security, the note text is copied into the row's name label. The multi-selection is
        /// then collapsed and the grid refreshed. It uses whatever security is selected when the
        /// callback fires.
        /// </summary>
        private void SecurityGridWidget_CloseWindow(bool IsClose)
        {
            try
            {
                Security temp = get_selected_security();
                // The row container is null for a row the grid has not generated; the label lookup
                // then finds nothing and the copy is skipped.
                var row = data_grid.ItemContainerGenerator.ContainerFromIndex(data_grid.SelectedIndex) as DataGridRow;
                SecurityNameLabel lbl = Helpers.get_first_visual_child<SecurityNameLabel>(row);
                if (IsClose)
                {
                    if (ini_file.IsWriteContent(Helpers.GetCurUserName(), temp))
                    {
                        SelfStockManager.instance.set_number_check(temp.ToString(), -1, true);
                        if (lbl != null)
                        {
                            lbl.CellDataText.extra.Lbl_StickyNote = ini_file.GetSecurityContents(Helpers.GetCurUserName(), temp);
                        }
                    }

                    set_defaut_selectItem();
                    request_securites();
                }
            }
            catch(Exception ee)
            {
               
            }
        }

        /// <summary>
        /// Creates MaxCount slot items up front. Their number is fixed when the menu is built, and
        /// the SubmenuOpened handler fills them in later. A click reads the BlockStockItem from the
        /// slot's Tag and adds the selected securities to that block. A separator and a
        /// create-new-block entry follow the slots.
        /// </summary>
        void InitSockBlockItems()
        {
            for (int i = 0; i < BlockStockManager.current.MaxCount; i++)
            {
                var item = new MenuItem();

                StockBlockMenu.Items.Add(item);
                item.Click += delegate (object sender, RoutedEventArgs e)
                {
                    var bItem = (sender as MenuItem).Tag as BlockStockItem;

                    BlockStockManager.current.AddSecurityToBlock(bItem.id, GetSelectedSecuritiesWithMuitlSelect());

                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.M, BratenorUserInput.M_DBLCLICK, BratenorBurying.M_BTN_CLICK, new string[] { "加入板块股", "右键" });
                };

            }

            var block_seperat = new System.Windows.Controls.Separator()
            {
                Height = 1,
                Margin = new Thickness(0, 2, 0, 2)
            };
            block_seperat.SetBackgroundKey("Brush.Border");

            StockBlockMenu.Items.Add(block_seperat);
            var item_block_create_new = new MenuItem()
            {
                Header = "新建板块"
            };

            item_block_create_new.Click += delegate
           {
               // The new-block dialog receives the owning window, all_category, false, and the
               // whole _securities list, not only the selection.
               BlockStockManager.current.CreateNewBlock(this.ParentWindow, static_datatable.all_category,false, this._securities);
               if (weldalio_func == weldalio_function.financial_briefing)
               {
                   EventDriver.current_snd_order_use_status = CurSndOrderUseStatus.build_new_blockstock_custom;
               }
           };
            

            StockBlockMenu.Items.Add(item_block_create_new);
        }

        /// <summary>
        /// With more than one row selected, both marks in the control are cleared to -1. Otherwise
        /// the selected security's stored number and colour marks are loaded. If the selection
        /// holds only padding rows, nothing changes.
        /// </summary>
        void on_check_context_menu(object sender, RoutedEventArgs e)
        {
            if (m_check_Item != null)
            {
                if (data_grid.SelectedItems.Count > 1)
                {
                    m_check_Item.number_check.active_number = -1;
                    m_check_Item.color_check.active_color = -1;
                    return;
                }

                List<Security> stocks = get_selected_securities();
                if (stocks.Count <= 0)
                {
                    return;
                }
                foreach(Security security in stocks)
                {
                    int active_number = SelfStockManager.instance.get_number_check(security.ToString());
                    m_check_Item.number_check.active_number = active_number;
                    active_number = SelfStockManager.instance.get_color_check(security.ToString());
                    m_check_Item.color_check.active_color = active_number;
                }
            }
        }
        /// <summary>
        /// Collapses a multi-selection to SelectedItem. UnselectAll comes first, and assigning
        /// SelectedItem afterwards leaves exactly that row selected.
        /// </summary>
        void set_defaut_selectItem()
        {
            if (data_grid.SelectedItems.Count > 1)
            {
                var _item = data_grid.SelectedItem;
                data_grid.UnselectAll();
                data_grid.SelectedItem = _item;
            }
        }

        /// <summary>
        /// Resolves the clicked part from the mouse target. The two text literals become cancel and
        /// description actions. A Border without a Tag is resolved to its nearest Label ancestor,
        /// whose Tag carries a check_info with the mark index. The result is applied to every
        /// selected security.
        /// </summary>
        void on_click_check_menu(object sender, MouseButtonEventArgs e)
        {
            if (e.MouseDevice.Target != null)
            {
                FrameworkElement ele = e.MouseDevice.Target as FrameworkElement;
                if (ele != null && ele.GetType() == typeof(TextBlock))
                {
                    if ((ele as TextBlock).Text == "取消标记")
                    {
                        ele.Tag = new check_info() { m_type = check_type.check_cancel };
                    }
                    else if ((ele as TextBlock).Text == "标记文字")
                    {
                        ele.Tag = new check_info() { m_type = check_type.check_desc };
                    }
                }

                if(ele != null && ele.Tag == null&&ele.GetType() == typeof(Border))
                {
                    ele = Helpers.get_nearest_parent_with_type<Label>(ele);
                }
               
                if (ele != null && ele.Tag != null && ele.Tag.GetType() == typeof(check_info))
                {
                    var check_item = ele.Tag as check_info;
                    int index = 0;
                    // The description action opens the note window before the marks loop runs.
                    if (check_item.m_type == check_type.check_desc)
                    {
                        ShowStickyWindow();
                    }
                    bool need_save = false;
                    foreach (DataRowView item in data_grid.Items)
                    {
                        if (data_grid.SelectedItems.IndexOf(item) >= 0 && index < _securities.Count)
                        {
                            var security = (_securities as List<Security>)[index];
                            // Toggle rule: with a single row selected, clicking the mark index
                            // already active removes it. For example, if number 3 is active,
                            // clicking 3 deletes it and sets the active mark to -1, while clicking
                            // 5 stores 5. With several rows selected, the clicked mark is always
                            // set.
                            int active_number = m_check_Item.number_check.cur_index;
                            int active_color = m_check_Item.color_check.cur_index;
                           
                            switch (check_item.m_type)
                            {
                                case check_type.check_number:
                                    {
                                        if (data_grid.SelectedItems.Count <= 1 && active_number == check_item.m_index)
                                        {
                                            SelfStockManager.instance.delete_number_check(security.ToString());
                                            m_check_Item.number_check.active_number = -1;
                                        }
                                        else
                                        {
                                            SelfStockManager.instance.set_number_check(security.ToString(), check_item.m_index, false);
                                            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.M, BratenorUserInput.M_DBLCLICK, BratenorBurying.M_BTN_CLICK, new string[] { "标记", "数字标记" , "右键"});

                                        }

                                        if (weldalio_func == weldalio_function.financial_briefing)
                                        {
                                            string stockName = security.Name;
                                            EventDriver.current_title = string.Format(Helpers.StrOfMarkForStock, Helpers.get_locale_string(Loc_StrConsts.SignNumberLabel), stockName);

                                            EventDriver.current_snd_order_use_status = CurSndOrderUseStatus.signnum_or_signcolor_some_stock;
                                        }

                                        break;
                                    }
                                case check_type.check_color:
                                    {
                                        if (data_grid.SelectedItems.Count <= 1 && active_color == check_item.m_index)
                                        {
                                            SelfStockManager.instance.delete_color_check(security.ToString());
                                            m_check_Item.color_check.active_color = -1;
                                        }
                                        else
                                        {
                                            SelfStockManager.instance.set_color_check(security.ToString(), check_item.m_index, false);
                                            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.M, BratenorUserInput.M_DBLCLICK, BratenorBurying.M_BTN_CLICK, new string[] { "标记", "颜色标记" , "右键"});
                                        }

                                        if (weldalio_func == weldalio_function.financial_briefing)
                                        {
                                            string stockName = security.Name;
                                            EventDriver.current_title = string.Format(Helpers.StrOfMarkForStock, Helpers.get_locale_string(Loc_StrConsts.SignColorLabel), stockName);

                                            EventDriver.current_snd_order_use_status = CurSndOrderUseStatus.signnum_or_signcolor_some_stock;
                                        }
                                        break;
                                    }
                                // Cancel clears the number mark, the colour mark and the note's
                                // spare title, passing false to each. It then sets need_save so
                                // the ini files are flushed after the loop.
                                case check_type.check_cancel:
                                    {
                                        SelfStockManager.instance.delete_number_check(security.ToString(), false);
                                        m_check_Item.number_check.active_number = -1;
                                        SelfStockManager.instance.delete_color_check(security.ToString(), false);
                                        m_check_Item.color_check.active_color = -1;
                                        ini_file.DeleteNoteSecuritySpareTitle(security, false);
                                        need_save = true;
                                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.M, BratenorUserInput.M_DBLCLICK, BratenorBurying.M_BTN_CLICK, new string[] { "标记", "取消标记" , "右键"});

                                        if (weldalio_func == weldalio_function.financial_briefing)
                                        {
                                            string stockName = security.Name;
                                            EventDriver.current_title = string.Format(Helpers.StrOfMarkForStock, Helpers.get_locale_string(Loc_StrConsts.CancleMarkLabel), stockName);

                                            EventDriver.current_snd_order_use_status = CurSndOrderUseStatus.signnum_or_signcolor_some_stock;
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                        index++;
                    }


                    // A colour change invokes change_color_ui once after the loop, not once per
                    // security.
                    if (check_item.m_type ==check_type.check_color)
                    {
                        command_delegate_class.change_color_ui?.Invoke();
                    }

                    if (need_save)
                    {
                        ini_file.update_wait_files();
                        SelfStockManager.instance.save();
                    }
                    SelfStockManager.instance.save();
                    // After saving, the selection is collapsed to one row and the visible rows are
                    // requested again so the new marks appear.
                    set_defaut_selectItem();
                    request_securites();

                }


            }
            // Marking the preview event handled stops the mouse-up from also being processed as an
            // ordinary menu-item click.
            e.Handled = true;
        }


        /// <summary>
        /// Uses the measured height of the first column header. Before layout has measured it, the
        /// height is 0, so row_height (26) is used instead. With no columns, row_height is also
        /// returned.
        /// </summary>
        double header_actual_height
        {
            get
            {
                if (data_grid.Columns.Count > 0)
                {
                    double ret = (data_grid.Columns[0].Header as DataGridColumnHeader).ActualHeight;

                    if (ret <= 0)
                    {
                        ret = row_height;

                        if (is_industry_in_quotion_page)
                        {
                            if (_block == Blocks.ai_similiarty_type)
                            {
                                ret = row_height;
                            }
                            else
                            {
                                ret = row_height;
                            }
                        }

                    }


                    return ret;
                }

                if (is_industry_in_quotion_page)
                {
                    return row_height;
                }
                return row_height;
            }


        }

        /// <summary>
        /// Height reserved below the rows for a horizontal scroll bar. When the bar is Auto or
        /// Visible, it is scroll_bar's measured width, or the theme's ScrollBarThickness before
        /// measurement. Otherwise it is 2.
        /// </summary>
        double horical_bar_height
        {
            get
            {
                if ((data_grid.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto || data_grid.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible))
                {
                    if (scroll_bar.ActualWidth > 0)
                        return scroll_bar.ActualWidth;
                    else
                        return Theme.ResourceLength("ScrollBarThickness");
                }
                return 2.0;
            }


        }

        double max_row_height
        {
            get
            {
                return 32;
            }
        }

        /// <summary>
        /// Base row height of 26 that the visible-row count and the stretched RowHeight are
        /// computed from.
        /// </summary>
        double row_height
        {
            get
            {
                return 26;
            }
         }
 
        /// <summary>
        /// Divides the height left after the header, the scroll bar and 2 spare pixels by 26 and
        /// truncates. For example, 300 − 26 − 2 − 2 = 270, and 270 / 26 ≈ 10.38, giving 10 rows.
        /// Mini-app mode adds one so a partly visible row is also filled, giving 11. The int cast
        /// truncates toward zero, so −0.5 becomes 0.
        /// </summary>
        private int cacluate_current_visible_row_count()
        {

            double temp_row_count = (this.ActualHeight - header_actual_height - horical_bar_height - 2) / row_height;
            if (IsMiniApp)
            {
                temp_row_count = (int)temp_row_count + 1;
            }
            else
            {
                temp_row_count = (int)(temp_row_count);
            }
            return (int)temp_row_count;
            
        }

        /// <summary>
        /// Timer tick handler. It stops the timer so each start gives one run and sets a 300 ms
        /// interval for the next start. It does work only when the height has moved by at least 0.1
        /// since the last run. The work recomputes the row count, stretches rows to fill the space,
        /// resizes data_table to the count and requests data.
        /// </summary>
        public void updatelayout_rows(object sender, EventArgs e)
        {
            updatelayout_rows_timer.Stop();
            updatelayout_rows_timer.Interval = new TimeSpan(0 , 0, 0, 0, 300);

            if (preActualHeight >= ActualHeight + 0.1 || preActualHeight <= ActualHeight - 0.1)
            {
                preActualHeight = this.ActualHeight;

                int cant_load_row_count = cacluate_current_visible_row_count();

                // preActualHeight has already been updated, so a count of 200 or more is not
                // retried until the height changes again.
                if (cant_load_row_count >= 200)
                    return;

                if (cant_load_row_count > 0)
                {
                    // Spreads leftover pixels evenly over the rows. For example, (300 − 26 − 2 − 2
                    // − 26×10) / 10 = 1, giving a RowHeight of 27.
                    double extra_row_height = (this.ActualHeight - header_actual_height - horical_bar_height - 2 - row_height * cant_load_row_count) / cant_load_row_count;
                    if (weldalio_func == weldalio_function.block_same_column || is_float_horizontal_scrollbar)
                    {
                        // These modes reserve a fixed 16 pixels instead of the scroll-bar height
                        // plus 2. They also accept a negative extra, which shrinks rows below 26.
                        extra_row_height = (this.ActualHeight - header_actual_height - 16 - row_height * cant_load_row_count) / cant_load_row_count;
                    }

                    if (extra_row_height > 0)
                    {
                        if (is_industry_in_quotion_page == false && IsMiniApp == false)
                        {
                            data_grid.RowHeight = row_height + extra_row_height;
                        }
                    }
                    else if (weldalio_func == weldalio_function.block_same_column || is_float_horizontal_scrollbar)
                    {
                        data_grid.RowHeight = row_height + extra_row_height;
                    }

                    // Mini-app rows always stay at the base 26, because the count already includes
                    // one partly visible row.
                    if (IsMiniApp)
                    {
                        data_grid.RowHeight = row_height;
                    }
                }

                if (cant_load_row_count < 0)
                    return;

                // When the count is unchanged, only the row height may have changed, so the table
                // and viewport are left alone.
                if (cant_load_row_count == data_table.Rows.Count)
                    return;

                set_scrollbar_view_port_size(cant_load_row_count);
                if (is_releted_page_linkage == false)
                {
                    // The grid is hidden while rows are removed and added, except in linked-page
                    // mode.
                    data_grid.Visibility = Visibility.Hidden;
                }

                while (data_table.Rows.Count > cant_load_row_count)
                {
                    if (data_table.Rows.Count > 0)
                        data_table.Rows.RemoveAt(data_table.Rows.Count - 1);
                    else
                        break;
                }


                while (data_table.Rows.Count < cant_load_row_count)
                {
                    // Padding rows are empty; request_securites fills visible rows with data.
                    data_table.Rows.Add(new object[0] { });
                }

                data_grid.Visibility = Visibility.Visible;

                if (data_table.Rows.Count > 0)
                    request_securites();

                // With the one-screen scroll setting, step_count becomes the number of visible
                // rows, so one scroll step moves a whole screen.
                if ("true" == personal_center.instance.GetValue("basic_set/scroll/one_screem"))
                {
                    step_count = data_grid.Items.Count;

                }
            }           
       }

        /// <summary>
        /// Same procedure as updatelayout_rows, except that only block_same_column reserves a fixed
        /// 15 pixels and may shrink rows. It also does not call request_securites after resizing
        /// the table.
        /// </summary>
        public void updatelayout_rowsByBlockSameCol(object sender, EventArgs e)
        {
            updatelayout_rows_timer.Stop();
            updatelayout_rows_timer.Interval = new TimeSpan(0 , 0, 0, 0, 300);

            if (preActualHeight >= ActualHeight + 0.1 || preActualHeight <= ActualHeight - 0.1)
            {
                preActualHeight = this.ActualHeight;

                int cant_load_row_count = cacluate_current_visible_row_count();

                if (cant_load_row_count >= 200)
                    return;

                if (cant_load_row_count > 0)
                {
                    double extra_row_height = (this.ActualHeight - header_actual_height - horical_bar_height - 2 - row_height * cant_load_row_count) / cant_load_row_count;
                    if (weldalio_func == weldalio_function.block_same_column)
                    {
                        extra_row_height = (this.ActualHeight - header_actual_height - 15 - row_height * cant_load_row_count) / cant_load_row_count;
                    }

                    if (extra_row_height > 0)
                    {
                        if (is_industry_in_quotion_page == false && IsMiniApp == false)
                        {
                            data_grid.RowHeight = row_height + extra_row_height;
                        }
                    }
                    else if (weldalio_func == weldalio_function.block_same_column)
                    {
                        data_grid.RowHeight = row_height + extra_row_height;
                    }

                    if (IsMiniApp)
                    {
                        data_grid.RowHeight = row_height;
                    }
                }

                if (cant_load_row_count < 0)
                    return;

                if (cant_load_row_count == data_table.Rows.Count)
                    return;

                set_scrollbar_view_port_size(cant_load_row_count);
                if (is_releted_page_linkage == false)
                {
                    data_grid.Visibility = Visibility.Hidden;
                }

                while (data_table.Rows.Count > cant_load_row_count)
                {
                    if (data_table.Rows.Count > 0)
                        data_table.Rows.RemoveAt(data_table.Rows.Count - 1);
                    else
                        break;
                }


                while (data_table.Rows.Count < cant_load_row_count)
                {
                    data_table.Rows.Add(new object[0] { });
                }

                data_grid.Visibility = Visibility.Visible;

                if ("true" == personal_center.instance.GetValue("basic_set/scroll/one_screem"))
                {
                    step_count = data_grid.Items.Count;

                }
            }
        }
        
            

        /// <summary>
        /// Adapts request_securites to an event-handler signature so it can be driven by a timer or
        /// event.
        /// </summary>
        public void handle_delay_request(object sender, EventArgs e)
        {
            request_securites();
        }

        /// <summary>
        /// Navigates to the quotation page first, then executes the keyboard result command with
        /// the chosen security, so the security is cast to the page after it is shown.
        /// </summary>
        void go_to_quotation_page(Security code)
        {
            int selected_row = data_grid.SelectedIndex;
            KeyboardElfResultCastArgs hline_args = new KeyboardElfResultCastArgs
            {
                new_security = code
            };
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(hline_args, ParentWindow);
        }
    }
}
