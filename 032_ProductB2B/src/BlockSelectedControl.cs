/*
 * A block picker built on a custom combo box. Its drop-down menu lists the blocks from
 * BlockStockManager with their security counts, leaving out blocks whose ids appear in the
 * "blocks/watches" setting, and the chosen block is kept in current. HandleMenuOpened rebuilds the
 * menu on every opening, reuses cached MenuItems, and may reset current to the first listed block
 * or to Blocks.bad. Choices made by click or through Invoke raise RadioChanged with a BlockChanged
 * command, while NotifyChangeToBlock and reset change the state without raising it.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Control = System.Windows.Controls.Control;

namespace Product.B2B
{
    class BlockSelectedControl : UserControl
    {
        /// <summary>
        /// The selected block; an id of zero or below means no real block is chosen.
        /// </summary>
        public Block current;
        public bool isFirst;
        private bool _isHasOuterBlock;

        public WeldalioCustomComboBox block_button = new WeldalioCustomComboBox() { Text = "其他", MinWidth = 16 };
        Separator separa = new Separator { Height = 1 };
        public List<MenuItem> subitems = new List<MenuItem>();
        public ContextMenu menu = new ContextMenu();
        public ToggleButton button = new ToggleButton() { MinWidth = 16 };
        public BlockSelectedControl():base()
        {
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            title.MouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                // Clicking the title with no real block opens the menu. With a real block, it
                // re-announces the current block through RadioChanged.
                if (current.id <= 0)
                {
                    menu.IsOpen = true;
                    e.Handled = true;
                } 
                else
                {
                    string[] others = { "隐藏板块", "自定义板块" };
                    WeldalioBratenor.Current.SendActionInPage(25053, BratenorInputDevice.Mouse, BratenorUserInput.None, BratenorBurying.None, others);

                    RadioChanged?.Invoke(this, new FavoriteEventArgs { type = Weldalio.Sdk.FavoriteCommand.BlockChanged, block = current });
                }
            };
            block_button.DropDownButton.Click += (object sender, RoutedEventArgs e) =>
            {
                // Toggles the menu, and marks the event handled so the combo box does not act on
                // the click itself.
                menu.IsOpen = !menu.IsOpen;
                e.Handled = true;
            };

            menu.Opened += new RoutedEventHandler(HandleMenuOpened);
            menu.Placement = PlacementMode.Bottom;
            menu.PlacementTarget = this;
            IsVisibleChanged += new DependencyPropertyChangedEventHandler((object sender, DependencyPropertyChangedEventArgs e) =>
            {
                // The non-short-circuit | evaluates both sides; this runs only when there is no
                // outer block and current.id <= 0. It fires on both showing and hiding, and it
                // takes blocks[0] even if that block is hidden by the watches setting.
                if (!(isHasOuterBlock | current.id > 0))
                {
                    var blocks = BlockStockManager.current.GetBlockList();
                    if (blocks.Count > 0)
                    {
                        BlockStockSubItem info = blocks[0];
                        title.Text = info.name;
                        current = new Block(info.id, info.name);
                    }
                }
            });
            Content = block_button;
        }

        public void HandleMenuOpened(bool isCheck)
        {
            menu.Items.Clear();

            var blocks = BlockStockManager.current.GetBlockList();
            if (blocks.Count <= 0)
            {
                title.Text = "其他";
                return;
            }

            // Only creates the MenuItems that are still missing, so each click handler is attached
            // once; the handler finds its block through the Tag set on each rebuild.
            for (int i = subitems.Count; i < blocks.Count; i++)
            {
                MenuItem subitem = new MenuItem();
                subitem.Click += (object sender, RoutedEventArgs e2) =>
                {
                    BlockStockSubItem this_block = (sender as MenuItem).Tag as BlockStockSubItem;
                    if (this_block.id != current.id)
                    {
                        current = new Block(this_block.id, this_block.name);
                        title.Text = this_block.name;
                        RadioChanged?.Invoke(this, new FavoriteEventArgs { type = Weldalio.Sdk.FavoriteCommand.BlockChanged, block = current });

                        string[] others = { "隐藏板块", "自定义板块" };
                        WeldalioBratenor.Current.SendActionInPage(25053, BratenorInputDevice.Mouse, BratenorUserInput.None, BratenorBurying.None, others);
                    }
                };
                subitems.Add(subitem);
            }

            string hide_blocks = personal_center.instance.GetValue("blocks/watches");
            // A comma-separated id list: "3,7" hides blocks 3 and 7 from the menu.
            List<string> all_hide_blocks = hide_blocks.Split(',').ToList();

            int index = 0;
            bool isInAll = false;
            foreach (var item in blocks)
            {
                // index counts only the listed blocks, so cached items are handed out in order to
                // the visible blocks.
                MenuItem subitem = subitems[index];
                var sec = BlockStockManager.current.GetBlockSecurities(item.id);
                var checkcontent = all_hide_blocks.Find((watch) => { return watch == item.id.ToString(); });
                if (string.IsNullOrEmpty(checkcontent))
                {
                    // A null securities list shows as "()".
                    int? num = sec?.Count;
                    TextBlock left = new TextBlock { Text = item.name, MinWidth = 40 };
                    TextBlock right = new TextBlock { Text = $"({num})", Padding = new Thickness(1) };
                    StackPanel stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
                    stackPanel.Children.Add(left); stackPanel.Children.Add(right);
                    subitem.Header = stackPanel;
                    subitem.Tag = item;
                    subitem.IsChecked = false;
                    menu.Items.Add(subitem);
                    if (item.id == current.id)
                    {
                        subitem.IsChecked = true;
                        isInAll = true;
                        title.Text = item.name;
                    }
                    // | binds tighter than &&, so this reads current.IsBad && (!isHasOuterBlock |
                    // isCheck) && index == 0. It selects the first listed block when nothing valid
                    // is chosen.
                    if (current.IsBad && !isHasOuterBlock | isCheck && index == 0)
                    {
                        subitem.IsChecked = true;
                        isInAll = true;
                        current = new Block(item.id, item.name);
                        title.Text = item.name;
                    }
                    index++;
                }
            }

            // The current block is not among the listed ones, so the default title and Blocks.bad
            // are restored.
            if(!isInAll)
            {
                title.Text = "其他";
                current = Blocks.bad;
            }
        }

        /// <summary>
        /// Updates the selection and title without raising RadioChanged.
        /// </summary>
        internal void NotifyChangeToBlock(Block block)
        {
            this.current = block;
            this.Title = block.name;
        }

        /// <summary>
        /// Menu Opened handler; passing false lets an outer block suppress the auto-selection of
        /// the first item.
        /// </summary>
        public void HandleMenuOpened(object obj,EventArgs e)
        {
            HandleMenuOpened(false);
        }

        public delegate void BarEventHandler(object sender, FavoriteEventArgs e);
        public BarEventHandler RadioChanged;

        public bool isHasOuterBlock
        {
            get { return _isHasOuterBlock; }
            set { _isHasOuterBlock = value; }
        }

        public void reset()
        {
            title.Text = "其他";
            current = Blocks.bad;
        }

        /// <summary>
        /// Stores a copy, but raises RadioChanged with the caller's block instance.
        /// </summary>
        public void Invoke(Block block)
        {
            current = new Block(block.id, block.name);
            title.Text = block.name;
            RadioChanged?.Invoke(this, new FavoriteEventArgs { type = Weldalio.Sdk.FavoriteCommand.BlockChanged, block = block });
        }

        public string Title
        {
            set
            {
                this.title.Text = value;
            }
        }

        /// <summary>
        /// Every title write goes to the combo box's TitleBlock.
        /// </summary>
        protected TextBlock title
        {
            get
            {
                return block_button.TitleBlock;
            }
        }

    }
}
