/*
 * Builds the block-management dialog: a 200 px list of blocks on the left (leftModule), the
 * selected block's securities on the right (rightModule), a title bar with add and import buttons,
 * and OK/Cancel at the bottom. Selecting a left item sets rightModule.ReleatedItem, and the add
 * popup and import window take that item as their BlockManager. OK, or a confirmed ShowIsSaveTip,
 * commits every item, applies a dragged reorder, joins the watched block ids into a comma string
 * for personal_center, and starts BlockStockManager.AsyncUpdate. The add popup is built on first
 * use and reused; boss-key handlers hide it and restore it. Two exported modules map keys to this
 * widget and to the add-securities widget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.UI.Controls;
using Weldalio.UI;
using NotifyType = Weldalio.Sdk.NotifyType;


namespace Module.BlockStockSetPanel
{
    #region widget user control
    /// <summary>
    /// QuetionSave is the public entry that asks before unsaved item changes are lost; it only
    /// delegates to ShowIsSaveTip.
    /// </summary>
    public class BlockStockManagerWidget : Widget, ISaveSetAble
    {
        private BlockStockLeftModule leftModule = new BlockStockLeftModule();
        private BlockStockManagerTitleBar RightModuleBar = new BlockStockManagerTitleBar();
        private BlockStockRightModule rightModule;
        private TextBlock titile_already_have = new TextBlock() { Text = "已有板块", Padding = new Thickness(3) };
        private DockPanel titile = new DockPanel() { LastChildFill = false };
        private TopMostPopup BlockStockPopup;
        private Widget BlockStockAddWidget;
        public List<SecurityBehavor> behavors = new List<SecurityBehavor>();
        /// <summary>
        /// Last open state set by this code; BossComeHandle closes the popup without touching it,
        /// so BossLeaveHandle can reopen the popup only if it was open.
        /// </summary>
        private bool OldStatue;
        public List<Block> leftModuleBlockList { get; set; }
        public Block current = null;

        public BlockStockManagerWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            BorderThickness = new Thickness(1);
            this.SetBorderBrushKey("Brush.WindowBorder");
            Background = Brushes.Transparent;

        }
        public override WidgetLayout CreateDefaultLayout()
        {
            Grid grid = new Grid() { Margin = new Thickness(3) };
            // Row 0 (25 px) holds the titles, row 1 the two lists, row 2 (40 px) the OK and Cancel
            // buttons; column 0 is fixed at 200 px for the block list and column 1 takes the rest.
            grid.set_grid_column_row(2, 3);
            grid.RowDefinitions[0].Height = new GridLength(25, GridUnitType.Pixel);
            grid.ColumnDefinitions[0].Width = new GridLength(200, GridUnitType.Pixel);
            grid.RowDefinitions[2].Height = new GridLength(40, GridUnitType.Pixel);
            leftModule.Margin = new Thickness(3);
            leftModule.VerticalAlignment = VerticalAlignment.Stretch;
            grid.Children.Add(leftModule);
            Grid.SetRow(leftModule, 1);
            Button addButton = CreateNewButton();
            DockPanel.SetDock(titile_already_have, Dock.Left);
            DockPanel.SetDock(addButton, Dock.Right);
            titile.Children.Add(titile_already_have);
            titile.Children.Add(addButton);
            // Added without SetRow/SetColumn, so the title panel sits in row 0, column 0, above
            // the block list.
            grid.Children.Add(titile);
            titile_already_have.SetFontSizeKey("FontSize.Smaller");
            titile_already_have.SetForegroundKey("Brush.Text");

            // A preview handler runs before child controls handle the press, so any mouse press
            // inside the widget closes the popup and records "closed" as the state to restore.
            this.PreviewMouseDown += (sender, e) =>
                {
                    if (BlockStockPopup != null)
                    {
                        BlockStockPopup.IsOpen = false;
                        OldStatue = BlockStockPopup.IsOpen;
                    }
                };
            this.Unloaded += (sender, e) =>
                {
                    BossKey.Current.BossCome -= BossComeHandle;
                    BossKey.Current.BossLeave -= BossLeaveHandle;
                };
            // Removing before adding keeps a reload from subscribing twice; the null check means
            // the handlers are attached only once a popup exists for them to use.
            this.Loaded += (sender, e) =>
                {
                    if (BlockStockPopup != null)
                    {
                        BossKey.Current.BossCome -= BossComeHandle;
                        BossKey.Current.BossLeave -= BossLeaveHandle;
                        BossKey.Current.BossCome += BossComeHandle;
                        BossKey.Current.BossLeave += BossLeaveHandle;
                    }
                };
            grid.Children.Add(RightModuleBar);
            RightModuleBar.Margin = new Thickness(3, 0, 7, 0);
            Grid.SetRow(RightModuleBar, 0);
            Grid.SetColumn(RightModuleBar, 1);

            RightModuleBar.AddButton.Click += (sender, e) =>
                {
                    // The popup and its widget are built only once and reused on later clicks. The
                    // boss-key handlers are first subscribed here (Loaded subscribes them again after
                    // Unloaded), so BossComeHandle and BossLeaveHandle never run while
                    // BlockStockPopup is null.
                    if (rightModule.ReleatedItem == null)
                    {
                        // Without a selected block the add widget would have no target.
                        return;
                    }
                    if (BlockStockPopup == null)
                    {
                        BlockStockPopup = new TopMostPopup() { Topmost = false };
                        // Shifts the popup 4 px right and 3 px up from its default place to the
                        // right of the grid.
                        BlockStockPopup.HorizontalOffset += 4;
                        BlockStockPopup.VerticalOffset -= 3;
                        // The add widget is created through the module key that
                        // BlockStockAddSecutiryPanelModule below answers with a
                        // BlockStockSetPanelWidget.
                        BlockStockAddWidget = ModuleHost.GetViewableModule(InternalKeys.BlockStockAddSecurities).CreateWidget();
                        BlockStockPopup.Child = BlockStockAddWidget;
                        BlockStockPopup.PlacementTarget = grid;
                        BlockStockPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                        (BlockStockAddWidget as IBlockStockSetable).BlockManager = rightModule.ReleatedItem;
                        BossKey.Current.BossCome += BossComeHandle;
                        BossKey.Current.BossLeave += BossLeaveHandle;
                    }
                    BlockStockPopup.IsOpen = true;
                    // Recording true here lets a later boss-key leave reopen the popup.
                    OldStatue = BlockStockPopup.IsOpen;
                    (BlockStockAddWidget as IBlockSettable).block = new Block(rightModule.ReleatedItem.blockid, rightModule.ReleatedItem.name);
                    BlockStockPopup.Child.Focus();
                    // Reports the click as a user action with a three-part label; the new and
                    // import buttons below send the same kind of report.
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.CarryOut, new string[] { "管理板块", "添加", "自定义板块" });
                };
            addButton.Click += (s, e) =>
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.CarryOut, new string[] { "管理板块", "新建", "自定义板块" });
                    CreateNewBlock();
                };
            RightModuleBar.importButton.Click += (s, e) =>
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.CarryOut, new string[] { "管理板块", "导入", "自定义板块" });
                    importSecurity();
                };


            // The AddButton handler above reads rightModule only at click time, so creating it
            // here is early enough; it must exist before firstItem is assigned further down.
            rightModule = new BlockStockRightModule(ParentModule);
            grid.Children.Add(rightModule);
            Grid.SetRow(rightModule, 1);
            Grid.SetColumn(rightModule, 1);
            rightModule.Margin = new Thickness(0, 3, 7, 3);


            OkButton okButton = new OkButton() { Margin = new Thickness(150, 0, 32, 0) };
            // PreviewMouseDown fires before Click, so items still being renamed commit their names
            // through set_name before update() runs in the Click handler.
            okButton.PreviewMouseDown += (sender, e) =>
            {
                foreach (BlockStockLeftModuleItem item in leftModule.Items)
                {
                    if (item.isEdit)
                    {
                        item.set_name();
                    }
                }
            };
            okButton.Click += (sender, e) =>
            {
                foreach (BlockStockLeftModuleItem item in leftModule.Items)
                {
                    item.update();
                }
                bool isUpdate = false;
                string strwatch = string.Empty;
                List<int> listWatch = new List<int>();//添加自选列表的dailog改动后，listWatch将代表新的自选列表，beforelistWatch代表老的自选列表
                List<int> beforelistWatch = new List<int>();
                // The old watch order is captured before any sort, in the list's current order.
                leftModule.Items.ForEach(it =>{if(it.isWatched)
                                            beforelistWatch.Add(it.blockid);
                                        });
                // A dragged order is applied only when every item has an id in Ids and the network
                // is up; the manager's list is sorted first, then the items are sorted with
                // BlockListSortCompare over the same Ids.
                if (leftModule.IsDragged && leftModule.Items.Count == leftModule.Ids.Count && !BlockStockManager.current.isNetError())
                {
                    BlockStockManager.current.SortBlockList(leftModule.Ids);
                    BlockListSortCompare compare = new BlockListSortCompare(leftModule.Ids);
                    leftModule.Items.Sort(compare);
                    leftModule.Items.ForEach(it => { if (it.isWatched) listWatch.Add(it.blockid); });
                    // A reorder counts as a change only when the watched count is the same but the
                    // order differs, e.g. watched ids [5, 9] becoming [9, 5]; added or removed
                    // watches are caught by isWatchChanged below.
                    if (listWatch.Count == beforelistWatch.Count && !listWatch.SequenceEqual(beforelistWatch)) 
                    {
                        isUpdate = true;
                    }
                }
                
                // Builds the watch string in item order, e.g. watched ids 5 and 9 give "5,9",
                // while OR-ing each item's isWatchChanged into isUpdate.
                foreach (BlockStockLeftModuleItem item in leftModule.Items)
                {
                    isUpdate |= item.isWatchChanged;
                    if (item.isWatched)
                    {
                        if (!string.IsNullOrEmpty(strwatch))
                        {
                            strwatch += ",";
                        }
                        strwatch += item.blockid.ToString();
                    }
                }
                if (isUpdate)
                {
                    // The stored watch list is written only when the order or some item's watch
                    // flag changed.
                    personal_center.instance.SetValue("blocks/watches", strwatch, true);
                }
                // With a network error the local updates stay as they are and no async update is
                // started.
                if (!BlockStockManager.current.isNetError())
                {
                    BlockStockManager.current.AsyncUpdate();
                }
                // The dialog is closed through the hosting WeldalioWindow. If the widget is not
                // hosted in one, the click saves but the window stays open.
                WeldalioWindow parent = grid.get_nearest_parent_with_type<WeldalioWindow>();
                if (parent != null)
                {
                    parent.DialogResult = true;
                }
            };
            okButton.VerticalAlignment = VerticalAlignment.Center;
            okButton.HorizontalAlignment = HorizontalAlignment.Left;
            grid.Children.Add(okButton);
            Grid.SetRow(okButton, 2);
            Grid.SetColumn(okButton, 1);
            DialogButton cancelButton = new DialogButton("Common.DialogCancel") { Margin = new Thickness(12, 0, 12, 0) };
            // Cancel does not call update() on any item, so pending edits are not committed before
            // the dialog result is set to false.
            cancelButton.Click += (sender, e) =>
                {
                    StopDataFeed();
                    WeldalioWindow parent = grid.get_nearest_parent_with_type<WeldalioWindow>();
                    if (parent != null)
                    {
                        parent.DialogResult = false;
                    }
                };
            cancelButton.VerticalAlignment = VerticalAlignment.Center;
            cancelButton.HorizontalAlignment = HorizontalAlignment.Right;
            grid.Children.Add(cancelButton);
            Grid.SetRow(cancelButton, 2);
            Grid.SetColumn(cancelButton, 1);

            // When the list is empty at layout time, neither the selection handler nor the
            // SecuritiesChanged handlers below are attached.
            BlockStockLeftModuleItem firstItem = leftModule.GetFirstItem();
            if (firstItem != null)
            {
                rightModule.ReleatedItem = firstItem;
                leftModule.list_box.SelectedIndex = 0;
                leftModule.list_box.SelectionChanged += (sender, e) =>
                {
                    if (leftModule.list_box.SelectedItem != null)
                    {
                        // Each list entry is a ListBoxItem whose Content is the block item; the
                        // add popup's BlockManager follows the new selection so it always targets
                        // the shown block.
                        rightModule.ReleatedItem = (leftModule.list_box.SelectedItem as System.Windows.Controls.ListBoxItem).Content as BlockStockLeftModuleItem;
                        if (BlockStockAddWidget != null)
                        {
                            (BlockStockAddWidget as IBlockStockSetable).BlockManager = rightModule.ReleatedItem;
                        }
                    }
                };
                // Only items present now are subscribed; a change to an item's securities makes
                // that item the one shown on the right.
                foreach (BlockStockLeftModuleItem i in leftModule.Items)
                {
                    i.SecuritiesChanged += (sender, e) =>
                        {
                            rightModule.ReleatedItem = sender as BlockStockLeftModuleItem;
                        };
                }
            }
            WidgetLayout layout = new WidgetLayout() { Content = grid };
            layout.SetBackgroundKey("Brush.Window");
            return layout;
        }



        /// <summary>
        /// Selects the entry whose name equals the clicked one; the first match wins, so duplicate
        /// names select the earliest entry.
        /// </summary>
        private void LefModeuleList_box_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //得到当前鼠标点击处的列表值
            string name = GetDataByPosition(e);
            if (sender is System.Windows.Controls.ListBox)
            {
                System.Windows.Controls.ListBox box = sender as System.Windows.Controls.ListBox;
                foreach (var item in box.Items)
                {                    
                    if ((item as System.Windows.Controls.ListBoxItem).Content is BlockStockLeftModuleItem)
                    {
                        BlockStockLeftModuleItem b = (item as System.Windows.Controls.ListBoxItem).Content as BlockStockLeftModuleItem;
                        if (name.Equals(b.name))
                        {
                            (item as System.Windows.Controls.ListBoxItem).IsSelected = true;
                            return;
                        }
                    }                    
                }
            }

        }

        /// <summary>
        /// 鼠标当前位置列表名称
        /// </summary>
        /// <param name="e"></param>
        private string GetDataByPosition(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Stays empty when the click does not land inside a block list entry.
            string name = string.Empty;
            Point point = e.GetPosition(leftModule);
            IInputElement element = leftModule.InputHitTest(point);//用于命中测试的元素。始终返回叶元素。
            if (element != null)
            {
                if (element is DependencyObject)
                {
                    DependencyObject d = element as DependencyObject;
                    // Hit testing returns the innermost element, so the code walks up to the
                    // enclosing ListBoxItem to reach the block item.
                    ListBoxItem item = d.get_nearest_parent_with_type<ListBoxItem>();
                    if (item != null)
                    {
                        BlockStockLeftModuleItem i = item.Content as BlockStockLeftModuleItem;
                        if (i != null)
                        {
                            name = i.name;
                        }
                    }
                }
            }
            return name;
        }


        /// <summary>
        /// Prompts only if some item reports isChanged; on confirm it repeats the OK save steps,
        /// except that a reorder alone does not set isUpdate and no window is closed.
        /// </summary>
        public void ShowIsSaveTip()
        {
            bool isAnyDataChanged = false;
            foreach (BlockStockLeftModuleItem item in leftModule.Items)
            {
                if (item.isChanged)
                {
                    isAnyDataChanged = true;
                }
            }
            if (!isAnyDataChanged)
            {
                return;
            }
            NotifyBox nbx = new NotifyBox() { Mode = NotifyType.Confirm };
            nbx.MessageContent.Text = "是否保存操作";
            nbx.MessageContent.TextWrapping = TextWrapping.Wrap;
            nbx.MessageTitle.Visibility = Visibility.Collapsed;
            nbx.RightButton.SetContentKey("Common.DialogCancel");
            WeldalioIcon imgLabelcontest = new WeldalioIcon("DrawingGroup.About");
            nbx.ImageLabel.Content = imgLabelcontest;
            nbx.ImageLabel.Visibility = System.Windows.Visibility.Visible;
            imgLabelcontest.Width = 30;
            imgLabelcontest.Height = 30;
            nbx.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            nbx.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;

            // A 310 × 140 confirm window centred over the application's main window, kept out of
            // the taskbar on the next line.
            Window w = (Window)nbx.MakeNotifyWindow(nbx, 310, 140, WindowStartupLocation.CenterOwner, System.Windows.Application.Current.MainWindow, "提示");
            w.ShowInTaskbar = false;
            bool? result = w.ShowDialog();
            // Only an explicit true saves; false or null from the dialog discards nothing and
            // saves nothing.
            if (result == true)
            {
                foreach (BlockStockLeftModuleItem i in leftModule.Items)
                {
                    i.update();
                }

                bool isUpdate = false;
                string strWatch = string.Empty;
                if (leftModule.IsDragged && leftModule.Items.Count == leftModule.Ids.Count && !BlockStockManager.current.isNetError())
                {
                    BlockStockManager.current.SortBlockList(leftModule.Ids);
                    BlockListSortCompare compare = new BlockListSortCompare(leftModule.Ids);
                    leftModule.Items.Sort(compare);
                }
                foreach (BlockStockLeftModuleItem item in leftModule.Items)
                {
                    isUpdate |= item.isWatchChanged;
                    if (item.isWatched)
                    {
                        if (!string.IsNullOrEmpty(strWatch))
                        {
                            strWatch += ",";
                        }
                        strWatch += item.blockid.ToString();
                    }
                }
                if (isUpdate)
                {
                    personal_center.instance.SetValue("blocks/watches", strWatch, true);
                }
                if (!BlockStockManager.current.isNetError())
                {
                    BlockStockManager.current.AsyncUpdate();
                }
            }
        }

        public void BossComeHandle(object sender, BossKeyComeArgs e)
        {
            // OldStatue is left unchanged so the state before the boss key can be restored.
            BlockStockPopup.IsOpen = false;
        }

        public void BossLeaveHandle(object sender, BossKeyLeaveArgs e)
        {
            // Reopens the popup only if it was open before BossComeHandle closed it.
            BlockStockPopup.IsOpen = OldStatue;
        }


        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public void QuetionSave()
        {
            ShowIsSaveTip();
        }
        /// <summary>
        /// 创建管理板块界面的'新建'按钮 CreateNewButton()
        /// </summary>
        public Button CreateNewButton()
        {
            Button btn = new Button() { Content = "新建", Height = 22, Width = 40 };
            btn.SetFontSizeKey("7");
            btn.Margin = new Thickness(0, 0, 3, 0);
            btn.Padding = new Thickness(0);
            return btn;
        }

        /// <summary>
        /// 添加新建板块处理 CreateNewBlock()
        /// </summary>
        private void CreateNewBlock()
        {
            // No new block is created once the manager holds MaxCount blocks; a tip is shown
            // instead.
            if (BlockStockManager.current.GetBlockList().Count >= BlockStockManager.current.MaxCount)
            {
                Helpers.ShowMaxBlockTip(this.get_nearest_parent_with_type<WeldalioWindow>());
                return;
            }
            Block block = Helpers.ShowCreateNewBlockWindow(this.get_nearest_parent_with_type<WeldalioWindow>());
            // A block returned from the create window is used only if it is not flagged IsBad; it
            // goes to the manager first, then into the left list linked to rightModule.
            if (!block.IsBad)
            {
                BlockStockManager.current.AddBlock(block.name, block.id);
                leftModule.CreatNewItemInBlock(block.name, block.id, rightModule);
            }
        }

        /// <summary>
        /// 导入自选股处理 importSecurity()
        /// </summary>
        public void importSecurity()
        {
            try
            {
                // The import widget comes from the ShowImporWindows key and is set up through its
                // interfaces: target block from leftModule.LModuleBlock, import flagged as going
                // to the block list rather than to favorites, and BlockManager set to the selected
                // item.
                Widget widget = ModuleHost.GetViewableModule(InternalKeys.ShowImporWindows).CreateWidget();
                (widget as IBlock).block = leftModule.LModuleBlock;
                WeldalioWindow window = new WeldalioWindow(false, false);
                (widget as IwhereFromImport).IsFromToBlocklist = true;
                (widget as IwhereFromImport).IsFromToFavorite = false;
                window.Padding = new Thickness(2);
                window.Height = 280;
                window.Width = 420;
                window.Title = "导入自选股";
                // The title and the caption buttons are adjusted once the window has loaded,
                // leaving a fixed-size dialog without maximize or minimize.
                window.Loaded += (s, e) =>
                {
                    window.SetTitleContent("导入自选股");
                    window.MaximizeButton.Visibility = Visibility.Collapsed;
                    window.MinimizeButton.Visibility = Visibility.Collapsed;
                    window.ResizeMode = ResizeMode.NoResize;
                };
                (widget as IBlockStockSetable).BlockManager = rightModule.ReleatedItem;
                window.Content = widget;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.BorderThickness = new Thickness(1);
                // Modal: importSecurity returns only after the import window closes.
                window.ShowDialog();
            }
            catch (Exception)
            {
                ;
            }
        }
    }
    #endregion
    #region module
    /// <summary>
    /// MEF export so the module host can find this module and answer the BlockStockAddSecurities
    /// key used for the add popup.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class BlockStockAddSecutiryPanelModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.BlockStockAddSecurities; }
        }

        public override Widget CreateWidget()
        {
            return new BlockStockSetPanelWidget(this);
        }
    }
    #endregion

    /// <summary>
    /// Exported the same way; the BlockStockManager key yields the manager widget defined above.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class BlockStockManagerPanelModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.BlockStockManager; }
        }

        public override Widget CreateWidget()
        {
            return new BlockStockManagerWidget(this);
        }
    }
}
