/*
 * A drop-down control for picking one block from the list that BlockStockManager returns, with the
 * chosen block kept in current and its name shown in the button title. The context menu is rebuilt
 * each time it opens. Menu items are created lazily and reused, and only blocks absent from the
 * "blocks/watches" setting are listed, each with its security count. Picking an item, clicking the
 * title or calling Invoke raises RadioChanged with BlockChanged. When no listed block matches
 * current, the control falls back to Blocks.bad and the default title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.NanoApps.LegacyPages {
    public class BlockSelectedControl : UserControl {
        public delegate void BarEventHandler(object sender, FavoriteEventArgs e);

        /// <summary>
        /// Read as current.id by the title click, the item clicks and the menu rebuild with no null
        /// check, so it must be set before any of these run.
        /// </summary>
        public Block current;

        public WeldalioCustomComboBox block_button = new WeldalioCustomComboBox()
        {
            Text = "其他",
            MinWidth = 16
        };

        Separator separa = new Separator() { Height = 1 };

        /// <summary>
        /// Only grows. Each item's click handler reads the block from Tag, which is reassigned on
        /// every rebuild, so one item can stand for different blocks over time.
        /// </summary>
        public List<MenuItem> subitems = new List<MenuItem>();

        public ContextMenu menu = new ContextMenu();

        public ToggleButton button = new ToggleButton() { MinWidth = 16 };
        public bool isFirst;
        public BarEventHandler RadioChanged;
        bool _isHasOuterBlock;

        public BlockSelectedControl() {
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            title.MouseDown += (sender, e) => {
                // A title click with no valid block opens the menu instead of raising
                // RadioChanged. Marking the event handled stops it from routing further.
                if (current.id <= 0) {
                    menu.IsOpen = true;
                    e.Handled = true;
                    return;
                }
                WeldalioBratenor.Current.SendActionInPage(25053, BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown, new[] { "隐藏板块", "自定义板块" });
                if (RadioChanged != null)
                    RadioChanged(this, new FavoriteEventArgs() { type = FavoriteCommand.BlockChanged, block = current });
            };

            block_button.DropDownButton.Click += (sender, e) => {
                menu.IsOpen = !menu.IsOpen;
                e.Handled = true;
            };
            menu.Opened += HandleMenuOpened;
            menu.Placement = PlacementMode.Bottom;
            menu.PlacementTarget = this;

            IsVisibleChanged += HandleVisibleChanged;

            Content = block_button;
        }

        /// <summary>
        /// Runs on any visibility change. Without an outer block and with no valid current block,
        /// it preselects the first entry of the full block list, to which the watches filter is not
        /// applied.
        /// </summary>
        void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (!isHasOuterBlock) {
                //这里需要加个对block的判断  因为只有不可用时  才需要进行对block的选择 如果本来就有block 只进行显示即可
                if (current == null || current.id <= 0) {
                    List<BlockStockSubItem> blocks = BlockStockManager.current.GetBlockList();
                    if (blocks.Count > 0) {
                        BlockStockSubItem item = blocks[0];
                        title.Text = item.name;
                        current = new Block(item.id, item.name);
                    }
                }
            }
        }

        public void HandleMenuOpened(bool isCheck) {
            menu.Items.Clear();
            List<BlockStockSubItem> blocks = BlockStockManager.current.GetBlockList();
            if (blocks.Count <= 0) {
                title.Text = "其他";
                return;
            }
            // Starts at the existing count so old items are reused. For example, with 3 items and
            // 5 blocks, only 2 new items are created.
            for (int i = subitems.Count; i < blocks.Count; i++) {
                MenuItem item = new MenuItem();
                item.Click += (sender, e) => {
                    BlockStockSubItem subitem = (sender as MenuItem).Tag as BlockStockSubItem;
                    if (subitem.id != current.id) {
                        current = new Block(subitem.id, subitem.name);
                        title.Text = subitem.name;
                        if (RadioChanged != null)
                            RadioChanged(this, new FavoriteEventArgs() { type = FavoriteCommand.BlockChanged, block = current });
                        WeldalioBratenor.Current.SendActionInPage(25053, BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown, new[] { "隐藏板块", "自定义板块" });
                    }
                };
                subitems.Add(item);
            }
            // Splits the setting on commas and drops empty entries and "-1". For example,
            // "12,,-1,7" gives ["12","7"], which is then cut to WatchesLimitCount entries.
            List<string> watches = (personal_center.instance.GetValue("blocks/watches").Split(',').Where(se => {
                return !String.IsNullOrEmpty(se) && se != "-1";
            })).ToList<string>();
            if (watches.Count > personal_center.instance.WatchesLimitCount)
                watches = watches.GetRange(0, personal_center.instance.WatchesLimitCount);
            // Counts only the listed blocks, so listed blocks take subitems from index 0 upward.
            // Because subitems holds at least as many items as there are blocks, the index stays
            // in range.
            int instance = 0;
            bool is_in_block = false;
            foreach (BlockStockSubItem item in blocks) {
                MenuItem menuitem = subitems[instance];
                List<Weldalio.Core.Security> securities = BlockStockManager.current.GetBlockSecurities(item.id);
                // Find returns null when the id is not in watches, so only blocks outside watches
                // reach the menu.
                if (String.IsNullOrEmpty(watches.Find((watch) => {
                    return watch == item.id.ToString();
                }))) {
                    // If securities is null, num is null and the label reads "()".
                    int? num = securities?.Count;
                    TextBlock textblock = new TextBlock() {
                        Text = item.name,
                        MinWidth = 40
                    };
                    TextBlock secitytextblock = new TextBlock() {
                        Text = "(" + num + ")",
                        Padding = new Thickness() { Top = 1, Left = 1, Right = 1, Bottom = 1 }
                    };
                    StackPanel stk = new StackPanel() { Orientation = Orientation.Horizontal };
                    stk.Children.Add(textblock);
                    stk.Children.Add(secitytextblock);
                    menuitem.Header = stk;
                    menuitem.Tag = item;
                    menuitem.IsChecked = false;
                    menu.Items.Add(menuitem);
                    if (item.id == current.id) {
                        menuitem.IsChecked = true;
                        is_in_block = true;
                        title.Text = item.name;
                    }
                    // With no valid current block, the first listed item is checked and made
                    // current. This happens only when there is no outer block or when the caller
                    // passes isCheck.
                    if (current.IsBad) {
                        if (!isHasOuterBlock || isCheck) {
                            if (instance == 0) {
                                menuitem.IsChecked = true;
                                is_in_block = true;
                                current = new Block(item.id, item.name);
                                title.Text = item.name;
                            }
                        }
                    }
                    instance++;
                }
            }
            // Also covers the case where every block is in watches, which leaves the menu empty.
            if (!is_in_block) {
                title.Text = "其他";
                current = Blocks.bad;
            }
        }

        /// <summary>
        /// Updates the state and title without raising RadioChanged, unlike Invoke.
        /// </summary>
        internal void NotifyChangeToBlock(Block block) {
            current = block;
            title.Text = block.name;
        }

        /// <summary>
        /// The Opened handler always passes false, so automatic selection during a rebuild depends
        /// only on isHasOuterBlock.
        /// </summary>
        public void HandleMenuOpened(object obj, EventArgs e) {
            HandleMenuOpened(false);
        }
        public bool isHasOuterBlock {
            get {
                return _isHasOuterBlock;
            }
            set {
                _isHasOuterBlock = value;
            }
        }


        /// <summary>
        /// Clears the selection silently; no event is raised.
        /// </summary>
        public void reset() {
            title.Text = "其他";
            current = Blocks.bad;
        }

        /// <summary>
        /// Stores a new Block copy as current but sends the caller's block in the event.
        /// </summary>
        public void Invoke(Block block) {
            current = new Block(block.id, block.name);
            title.Text = block.name;
            if (RadioChanged != null)
                RadioChanged(this, new FavoriteEventArgs() { type = FavoriteCommand.BlockChanged, block = block });
        }

        public string Title {
            set {
                title.Text = value;
            }

        }

        /// <summary>
        /// All title changes in this class write to the combo box's TitleBlock.
        /// </summary>
        protected TextBlock title {
            get {
                return block_button.TitleBlock;
            }
        }
    }
}
