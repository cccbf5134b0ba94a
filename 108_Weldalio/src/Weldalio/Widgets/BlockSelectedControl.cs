/*
 * Lets the user pick one block from a drop-down menu built from BlockStockManager's block list,
 * shows the chosen block's shortened name and, if enabled, its rise percentage, and raises
 * RadioChanged when a block is confirmed. HandleMenuOpened rebuilds the menu each time it opens.
 * It leaves out blocks already listed in WatchesControler.OutLookItems and reuses MenuItems kept
 * in subitems. The Current setter copies every selection into BlockStockItemPercentData, so
 * percent requests follow the selected block. When the control's visibility changes, there is no
 * outer block and no valid block is selected, the first block in the list is selected. The file
 * also holds a small module class that creates a CapitalFlowWidget.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 板块控件
    /// </summary>
    public class BlockSelectedControl : UserControl, Weldalio.Sdk.IBolockStockChangeable
    {
        /// <summary>
        /// The constructor casts this combo box's Content to a StackPanel and inserts into it, so
        /// the content must be a StackPanel.
        /// </summary>
        public WeldalioCustomComboBox block_button = new WeldalioCustomComboBox { MinWidth = 16 };
        /// <summary>
        /// A pool of menu items that only grows, to match the block count. Each item gets the
        /// OnHandleClick handler once, when it is created, so rebuilding the menu never subscribes
        /// the handler twice.
        /// </summary>
        public readonly List<MenuItem> subitems = new List<MenuItem>();
        /// <summary>
        /// Starts as the bad block, so Current.IsBad holds until a real block is chosen.
        /// </summary>
        private Block _current = Block.BadBlock;
        private readonly ContextMenu menu = new ContextMenu();

        private readonly IBlockStockPercentSettable blockstockpercent;
        private bool _isShowpercent = false;
        /// <summary>
        /// The "bad_value" result is treated as "no setting stored". The flag falls back to false
        /// and false is written back, so later reads parse normally. Any other value goes to
        /// bool.Parse, which throws on text other than true or false.
        /// </summary>
        private void ReloadShowPercentFlag()
        {
            var flag = personal_center.instance.GetValue("blocks/showpercent");
            if (flag == "bad_value")
            {
                _isShowpercent = false;
                personal_center.instance.SetValue("blocks/showpercent", false.ToString(), true);
            }
            else
                _isShowpercent = bool.Parse(flag);
        }
        public readonly BlockStockPercentData BlockStockItemPercentData = new BlockStockPercentData();
        readonly BlockStockBarModuleItem BlockStockItem = new BlockStockBarModuleItem(BlockStockBarItemType.Simple);
        public BlockSelectedControl()
        {
            // blockstockpercent is the same object as BlockStockItem, seen through its interface.
            // It is inserted at index 0 so it appears before the button's existing content.
            var button_content = block_button.Content as StackPanel;
            blockstockpercent = BlockStockItem;
            BlockStockItem.BlockName = "其他";
            BlockStockItem.Set_BlockPercentImpl(BlockStockItemPercentData);
            button_content.Children.Insert(0, BlockStockItem);
            this.SetResourceReference(Control.BackgroundProperty, Weldalio.UI.BrushKeys.Transparent);
            BlockStockItem.MouseDown += (sender, e) =>
            {
                // With no valid block selected (id zero or below), a click on the name opens the
                // menu instead of raising RadioChanged. Setting Handled stops the click from being
                // routed further.
                if (Current.id <= 0)
                {
                    menu.IsOpen = true;
                    e.Handled = true;
                    MenuMaxLength();
                    return;
                }

                WeldalioBratenor.Current.SendActionInPage(25053, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Click, "隐藏板块", "自定义板块");
                RadioChanged?.Invoke(this, new FavoriteEventArgs() { type = FavoriteCommand.Checked, block = Current });
            };

            block_button.DropDownButton.Click += (sender, e) =>
            {
                // The arrow toggles the menu, so a second click closes it.
                menu.IsOpen = !menu.IsOpen;
                e.Handled = true;
                MenuMaxLength();
            };
            menu.Opened += HandleMenuOpened;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.PlacementTarget = this;
            this.IsVisibleChanged += HandleVisibleChanged;
            Content = block_button;
        }
        /// <summary>
        /// The height is capped at 544 only when the item count exceeds length, 20 by default.
        /// Nothing in this class resets MaxHeight, so once set, the cap stays for shorter lists
        /// too.
        /// </summary>
        private void MenuMaxLength(int length = 20)
        {
            if (menu.Items?.Count > length)
            {
                menu.MaxHeight = 544;
            }
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both show and hide. It only auto-selects when no outer block is assigned and
            // nothing valid is selected, and then takes the first block in the list.
            if (!IsHasOuterBlock)
            {
                if (Current == null || Current.id <= 0)
                {
                    var blocks = BlockStockManager.current.GetBlockList();
                    if (blocks.Count > 0)
                    {
                        var block = blocks[0];
                        Current = new Block(block.id, block.name);
                        blockstockpercent.BlockName = GetBlockName(block.name);
                        blockstockpercent.NeedPercentRequest = _isShowpercent;
                    }
                }
            }
        }
        async void OnHandleClick(object sender, EventArgs e)
        {
            // Choosing the block that is already selected does nothing, so RadioChanged is not
            // raised again.
            var tag = (sender as MenuItem).Tag as BlockStockSubItem;
            if (tag.id == Current.id)
            {
                return;
            }
            Current = new Block(tag.id, tag.name);
            blockstockpercent.BlockName = GetBlockName(tag.name);
            blockstockpercent.NeedPercentRequest = _isShowpercent;
            // The percent fetch is awaited before RadioChanged is raised, so listeners are
            // notified only after the request completes.
            if (_isShowpercent)
            {
                await BlockStockItemPercentData.GetRisePercentageAsync(false);
            }
            RadioChanged?.Invoke(this, new FavoriteEventArgs() { type = FavoriteCommand.Checked, block = Current });

            WeldalioBratenor.Current.SendActionInPage(25053, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Click, "隐藏板块", "自定义板块");
        }

        public IWatchesModule WatchesControler { get; set; }

        public void HandleMenuOpened(bool isCheck)
        {
            menu.Items.Clear();
            var blocks = BlockStockManager.current.GetBlockList();//板块列表
            if (blocks.Count <= 0)
            {
                blockstockpercent.BlockName = "其他";
                blockstockpercent.NeedPercentRequest = false;
                Weldalio.Core.Protocols.Logger.Info("其他获取为空");
                return;
            }

            // Adds menu items only for the shortfall. With 3 pooled items and 5 blocks, it creates
            // 2 more. Pooled items are never removed.
            for (int i = subitems.Count; i < blocks.Count; i++)
            {
                var menuItem = new MenuItem();
                menuItem.Click += OnHandleClick;
                subitems.Add(menuItem);
            }

            // WatchesControler must be assigned before the menu opens with a non-empty block list,
            // because it is dereferenced here.
            var outlooks = WatchesControler.OutLookItems; //输出版画中已有的板块id,Watches控件显示的数据结合
            ReloadShowPercentFlag();

            // outlook_index counts only the blocks actually shown. It chooses the pooled item, so
            // shown blocks use pool slots 0, 1, 2… in order, however many blocks were skipped.
            int outlook_index = 0;
            bool outlook_Flag = false;
            foreach (var subitem in blocks)
            {
                var menuItem = subitems[outlook_index];
                var block_securities = BlockStockManager.current.GetBlockSecurities(subitem.id);//获取版块中Secutiry列表
                if (!outlooks.Contains(subitem.id))
                {
                    // count is null when there is no securities list, and then the suffix reads
                    // "()".
                    var count = block_securities?.Count;

                    var nametext = new TextBlock() { Text = subitem.name, MinWidth = 40 };
                    var counttext = new TextBlock() { Text = $"({count})", Padding = new Thickness(1, 0, 1, 0) };
                    var header = new StackPanel() { Orientation = Orientation.Horizontal };
                    header.Children.Add(nametext);
                    header.Children.Add(counttext);
                    menuItem.Header = header;
                    menuItem.Tag = subitem;
                    menuItem.IsChecked = false;
                    menu.Items.Add(menuItem);
                    // Re-marks the current selection while rebuilding, and records that the
                    // current block is still among the shown items.
                    if (subitem.id == Current.id)
                    {
                        menuItem.IsChecked = true;
                        outlook_Flag = true;
                        blockstockpercent.BlockName = GetBlockName(subitem.name);
                        blockstockpercent.NeedPercentRequest = _isShowpercent;
                    }

                    // Auto-selects only the first shown block, and only while nothing is selected
                    // and either no outer block exists or the caller passed isCheck. Example:
                    // Current is bad, IsHasOuterBlock is false, and the first shown block is {7,
                    // "X"}, so Current becomes block 7 and it is checked.
                    bool current_flag = Current.IsBad && (!IsHasOuterBlock || isCheck) && outlook_index == 0;

                    if (current_flag)
                    {
                        menuItem.IsChecked = true;
                        outlook_Flag = true;
                        Current = new Block(subitem.id, subitem.name);
                        blockstockpercent.BlockName = GetBlockName(subitem.name);
                        blockstockpercent.NeedPercentRequest = _isShowpercent;
                    }
                    outlook_index++;
                }
            }

            // If the current block is hidden by OutLookItems or missing from the list, and nothing
            // was auto-selected, the selection falls back to the bad block with percent requests
            // off.
            if (!outlook_Flag)
            {
                Current = Blocks.bad;
                blockstockpercent.BlockName = "其他";
                blockstockpercent.NeedPercentRequest = false;
            }

            if ((this.menu.Items.Count == 0))
            {
                Weldalio.Core.Protocols.Logger.Info($"error: other menu no show :Watches={outlooks.Count}");
            }

        }

        /// <summary>
        /// Names longer than 6 characters are cut to 6 and get "...". Example: an 8-character name
        /// "ABCDEFGH" becomes "ABCDEF...", while "ABCDEF" stays as it is.
        /// </summary>
        private string GetBlockName(string blockName)
        {
            if (blockName.Length <= 6)
            {
                return blockName;
            }
            else
            {
                return blockName.Substring(0, 6) + "...";
            }
        }

        internal void NotifyChangeToBlock(Block block)
        {
            // Unlike the other setters, this shows the full, untruncated name, turns percent
            // requests off and raises no RadioChanged.
            Current = block;
            blockstockpercent.BlockName = block.name;
            blockstockpercent.NeedPercentRequest = false;
        }

        /// <summary>
        /// 菜单Opened事件。不知道的前方，只能修改入参为object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        public void HandleMenuOpened(object obj, EventArgs e)
        {
            // The menu's Opened handler always passes isCheck as false, so opening the menu by
            // hand auto-selects only when IsHasOuterBlock is false.
            HandleMenuOpened(false);
        }

        /// <summary>
        /// 当前板块：Block类型
        /// </summary>
        public Block Current
        {
            set
            {

                _current = value;
                // Keeps the percent data's block the same as the selection, so every path that
                // assigns Current also redirects percent requests.
                BlockStockItemPercentData.block = _current;
            }
            get
            {
                return _current;
            }
        }

        /// <summary>
        /// 外部自定义板块
        /// </summary>
        public bool IsHasOuterBlock { get; set; } = false;

        public void Reset()
        {
            // Same end state as the fallback in HandleMenuOpened: bad block, default name, no
            // percent request.
            Current = Blocks.bad;
            blockstockpercent.BlockName = "其他";
            blockstockpercent.NeedPercentRequest = false;
        }

        public void Invoke(Block block)
        {
            Current = new Block(block.id, block.name);
            blockstockpercent.BlockName = GetBlockName(block.name);
            blockstockpercent.NeedPercentRequest = _isShowpercent;
            // The event carries the block passed in, not the copy stored in Current.
            RadioChanged?.Invoke(this, new FavoriteEventArgs() { type = FavoriteCommand.Checked, block = block });
        }

        /// <summary>
        /// Icon 点击，Title的事件
        /// </summary>
        public event BarEventHandler RadioChanged;
    }
    /// <summary>
    /// 资金流向组件
    /// </summary>
    public class CapitalFlowModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {


        /// <summary>
        /// Ties this module to the capital-flow widget key. CreateWidget gives each call a new
        /// CapitalFlowWidget that holds this module.
        /// </summary>
        public override string WidgetKey => Weldalio.Sdk.ModuleModel.WidgetKeys.CapitalFlow;

        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new CapitalFlowWidget(this);
        }
    }
}
