/*
 * A title label and a toggle button that together act as a drop-down picker for the user's custom
 * blocks. The context menu is rebuilt from BlockStockManager's block list each time it opens. The
 * rebuild skips blocks whose ids appear in the comma-separated blocks/watches setting and checks
 * the current block. Choosing a block from the menu, creating one, clicking the title while a
 * valid block is current, or calling Invoke each update current and the title and raise
 * RadioChanged with FavoriteCommand.BlockChanged. The isHasOuterBlock flag stops the control from
 * picking a default block by itself when an outer block is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    partial class BlockSelectedControl : System.Windows.Controls.UserControl
    {
        public delegate void BarEventHandler(object sender, FavoriteEventArgs e);
        /// <summary>
        /// A title click treats an id of zero or less as no block selected, while the menu rebuild
        /// checks IsBad instead.
        /// </summary>
        public Block current;
        Separator separa = new Separator() { Height = 1 };
        MenuItem newBlockItem = new MenuItem { Header = "新建板块" };
        MenuItem SetBlockItem = new MenuItem { Header = "管理板块" };

        /// <summary>
        /// Pool of menu items reused by position across rebuilds; it only grows, so it always holds
        /// at least as many items as the last block list.
        /// </summary>
        public List<MenuItem> subitems = new List<MenuItem>();

        public bool isFirst = false;
        public ContextMenu menu = new ContextMenu();

        bool _isHasOuterBlock = false;

        public Label title = new Label() { Content = "其他", FontSize = 13, Padding = new Thickness(7, 0, 7, 0), HorizontalContentAlignment = HorizontalAlignment.Center, Height = 24 };
        public System.Windows.Controls.Primitives.ToggleButton button = new System.Windows.Controls.Primitives.ToggleButton() { VerticalAlignment = VerticalAlignment.Stretch, MinWidth = 16 };
        public BlockSelectedControl()
        {
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            button.SetResourceReference(StyleProperty, "WeldalioToggleButton");
            sp.Children.Add(title);
            sp.Children.Add(button);
            button.Margin = new Thickness(1, 0, 0, 0);

            separa.SetBackgroundKey("Brush.Border");
            button.SetBorderBrushKey("Brush.Module");
            this.MouseEnter += (sender, e) =>
            {
                button.BorderThickness = new Thickness(1, 0, 0, 0);
                button.Margin = new Thickness(0);
            };
            this.MouseLeave += (sender, e) =>
            {
                button.BorderThickness = new Thickness(0);
                button.Margin = new Thickness(1, 0, 0, 0);
            };
            // With no valid current block, a title click opens the menu and marks the event
            // handled; otherwise it reports the action and re-announces the current block.
            title.MouseDown += (sender, e) =>
            {
                if 
                    (current.id <=0)
                {
                    menu.IsOpen = true;
                    e.Handled = true;
                }
                else
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.move_out, BratenorBurying.show_block_stock, new string[]{"隐藏板块", "自定义板块"});
                    if (RadioChanged != null)
                    {
                        RadioChanged(this, new FavoriteEventArgs()
                        {
                            type = FavoriteCommand.BlockChanged,
                            block = current,
                        });
                    }
                }
            };
            // Checked and Unchecked both flip IsOpen, so each press of the toggle opens a closed
            // menu or closes an open one, whatever the toggle state.
            button.Checked += (sender, e) =>
            {
                menu.IsOpen= !menu.IsOpen;
                e.Handled = true;
            };
            button.Unchecked += (sender, e) =>
            {
                menu.IsOpen = !menu.IsOpen;
                e.Handled = true;
            };
            newBlockItem.Click += HandleCreateNewBlock;
            SetBlockItem.Click += ShowManagerBlockStockWindow;
            menu.Opened += HandleMenuOpened;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.PlacementTarget = this;
            // The handler runs on every visibility change, hiding included, and compares ids as
            // strings against the split watches value; when every block is watched, title and
            // current stay as they are.
            this.IsVisibleChanged += (sender, e) =>
                {
                    // When shown with no outer block and no valid current one, the first block in
                    // the list that is not in the watches list is picked.
                    if (!isHasOuterBlock && current.id <= 0)
                    {
                        var blocks = BlockStockManager.current.GetBlockList();
                        var blockWatch = personal_center.instance.GetValue("blocks/watches").Split(',').ToList();
                        var blockLast = blocks.FirstOrDefault(b => !blockWatch.Contains(b.id.ToString()));
                        if (blockLast != null)
                        {

                            title.Content = blockLast.name;
                            current = new Block(blockLast.id, blockLast.name);
                        }
                    }
                };
            this.Content = sp;
        }


        void HandleCreateNewBlock(object obj, EventArgs e)
        {
            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.move_out, BratenorBurying.show_block_stock, new string[]{"新增板块"});
            // At the limit, the max-count tip is shown and no creation window opens.
            if (BlockStockManager.current.GetBlockList().Count >= BlockStockManager.current.MaxCount)
            {
                Helpers.ShowMaxBlockTip(Weldalio.Sdk.Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                return;
            }
            var _current = Helpers.ShowCreateNewBlockWindow(Weldalio.Sdk.Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
            // When the window returns a bad block, nothing changes.
            if (_current.IsBad == false)
            {
                current = _current;
                title.Content = _current.name;
                // The new block is added to BlockStockManager before RadioChanged is raised, so
                // listeners that read the block list already see it.
                BlockStockManager.current.AddBlock(_current.name, _current.id);
                if (RadioChanged != null)
                {
                    RadioChanged(this, new FavoriteEventArgs()
                    {
                        type = FavoriteCommand.BlockChanged,
                        block = _current
                    });
                }
            }
        }

        public void HandleMenuOpened(bool isCheck)
        {
            // Clearing first lets the shared separator and the two fixed items be added again at
            // the end of every rebuild.
            menu.Items.Clear();

            var items = BlockStockManager.current.GetBlockList();
            if (items.Count > 0)
            {
                // Only the shortfall is created: with 3 pooled items and 5 blocks, indices 3 and 4
                // get new items and click handlers.
                for (int j = subitems.Count; j < items.Count; j++)
                {
                    var menu_item = new MenuItem();
                    menu_item.Click += ((sender, e2) =>
                        {
                            // The block is read from Tag, which each rebuild rebinds, so a pooled
                            // item always acts on the block it currently shows; choosing the
                            // current block again does nothing.
                            var item = (sender as MenuItem).Tag as BlockStockItem;
                            if (item.id != current.id)
                            {
                                current = new Block(item.id, item.name);
                                title.Content = item.name;

                                if (RadioChanged != null)
                                {
                                    RadioChanged(this, new FavoriteEventArgs()
                                    {
                                        type = FavoriteCommand.BlockChanged,
                                        block = current
                                    });
                                }
                            WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.move_out, BratenorBurying.show_block_stock, new string[]{"隐藏板块", "自定义板块"});

                            }
                        });
                    subitems.Add(menu_item);
                }
                var blockWatch=personal_center.instance.GetValue("blocks/watches").Split(',').ToList();
                // i counts only shown (unwatched) blocks, so pool slot i holds the i-th shown
                // block; with A watched, B and C, B uses slot 0 and C slot 1.
                int i = 0;
                bool _isSet = false;
                foreach (var item in items)
                {
                    MenuItem menuItem = subitems[i];
                    var itemSecurities = BlockStockManager.current.GetBlockSecurities(item.id);

                    // Find returns null when the id is not in the watches list, so only unwatched
                    // blocks reach the menu.
                    if (string.IsNullOrEmpty(blockWatch.Find(watch => watch == item.id.ToString())))
                    {

                        // When GetBlockSecurities returns null, the count label reads "()".
                        int? securityCount = itemSecurities?.Count;
                        var label_item = new Label { Content = item.name, MinWidth = 40 };
                        var ss_item = new Label { Content = string.Format("({0})", securityCount), Padding = new Thickness(1) };
                        StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
                        sp.Children.Add(label_item);
                        sp.Children.Add(ss_item);
                        menuItem.Header = sp;
                    
                        menuItem.Tag = item;
                        menuItem.IsChecked = false;
                        menu.Items.Add(menuItem);
                        if (item.id == current.id)
                        {
                            menuItem.IsChecked = true;
                            _isSet = true;
                            title.Content = item.name;

                        }
                        // With no current block, the first shown block is selected, unless an
                        // outer block is set and isCheck is false; the menu-open handler always
                        // passes false.
                        if (current.IsBad && (isHasOuterBlock == false || isCheck == true) && i == 0)
                        {
                            menuItem.IsChecked = true;
                            _isSet = true;
                            current = new Block(item.id, item.name);

                           
                            title.Content = item.name;

                        }
                        i++;
                    }
                }
                // If the current block is watched, no longer listed, or still unset, the selection
                // falls back to the "其他" title and Blocks.bad.
                if (_isSet == false)
                {
                    title.Content = "其他";
                    current = Blocks.bad;
                }
                menu.Items.Add(separa);
                menu.Items.Add(newBlockItem);
                menu.Items.Add(SetBlockItem);
            }
            else
            {
                // With an empty list only the title is reset; current keeps its value here.
                title.Content = "其他";
                menu.Items.Add(newBlockItem);
                menu.Items.Add(SetBlockItem);
            }
        }

        public void HandleMenuOpened(object obj, EventArgs e)
        {
            HandleMenuOpened(false);
        }

        public bool isHasOuterBlock
        {
            get
            {
                return _isHasOuterBlock;
            }
            set
            {
                _isHasOuterBlock = value;
            }
        }


        /// <summary>
        /// A plain delegate field, so every raise checks it for null first.
        /// </summary>
        public BarEventHandler RadioChanged;

        /// <summary>
        /// Clears the selection without raising RadioChanged.
        /// </summary>
        public void reset()
        {
            title.Content = "其他";
            current = Blocks.bad;
        }

        /// <summary>
        /// Stores a copy of the block in current, but raises RadioChanged with the block that was
        /// passed in.
        /// </summary>
        public void Invoke(Block block)
        {
            current = new Block(block.id, block.name);
            title.Content = block.name;
            if (RadioChanged != null)
            {
                RadioChanged(this, new FavoriteEventArgs()
                {
                    type = FavoriteCommand.BlockChanged,
                    block = block
                });
            }
        }
    }
}
