using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;

namespace Module.BlockStockSetPanel
{
    /// <summary>
    /// The order the user gave a list by dragging (the block manager's left list, which its drag
    /// behaviour fills on release).
    /// </summary>
    public interface IShortIds
    {
        bool IsDragged { get; set; }

        List<int> Ids { get; set; }
    }

    /// <summary>
    /// The block manager's left list: one row per custom block of BlockStockManager, in its order.
    /// The rows can be dragged into another order (BlockStockDrag fills Ids and IsDragged), renamed
    /// and marked as watched; the manager saves them on OK. The selected row's block is the one the
    /// import dialog fills (B_ID, B_Name, LModuleBlock).
    /// </summary>
    public class BlockStockLeftModule : UserControl, IShortIds
    {
        public static int B_ID;
        public static string B_Name = string.Empty;

        public ListBox list_box = new ListBox();

        public List<BlockStockLeftModuleItem> Items { get; } = new List<BlockStockLeftModuleItem>();

        public bool IsDragged { get; set; }

        public List<int> Ids { get; set; } = new List<int>();

        public Block LModuleBlock => new Block(B_ID, B_Name);

        public BlockStockLeftModule()
        {
            var watched = (personal_center.instance.GetValue("blocks/watches") ?? string.Empty).Split(',');
            foreach (BlockStockSubItem block in BlockStockManager.current.GetBlockList())
            {
                AddItem(new BlockStockLeftModuleItem(block.name, block.id, watched.Contains(block.id.ToString())));
            }
            list_box.SelectionChanged += (sender, e) =>
            {
                if ((list_box.SelectedItem as ListBoxItem)?.Content is BlockStockLeftModuleItem item)
                {
                    B_ID = item.blockid;
                    B_Name = item.name;
                }
            };
            new BlockStockDrag(this).Attach(list_box);
            Content = list_box;
        }

        public BlockStockLeftModuleItem GetFirstItem()
        {
            return Items.FirstOrDefault();
        }

        /// <summary>
        /// Adds a row for a block just made, selects it and shows its (empty) securities on the right.
        /// </summary>
        public void CreatNewItemInBlock(string name, int id, BlockStockRightModule right_module)
        {
            var item = new BlockStockLeftModuleItem(name, id, false);
            item.SecuritiesChanged += (sender, e) => right_module.ReleatedItem = item;
            list_box.SelectedItem = AddItem(item);
            right_module.ReleatedItem = item;
        }

        private ListBoxItem AddItem(BlockStockLeftModuleItem item)
        {
            Items.Add(item);
            var row = new ListBoxItem { Content = item };
            list_box.Items.Add(row);
            return row;
        }
    }

    /// <summary>
    /// One block of the manager's left list: its name (edited in place after a double click), whether
    /// it is watched, and its securities as edited in the dialog. update() saves a changed row to
    /// BlockStockManager.
    /// </summary>
    public class BlockStockLeftModuleItem : UserControl, IBlockStockChangeSetable
    {
        public int blockid;
        public string name;
        public TextBox blockName = new TextBox { IsReadOnly = true, BorderThickness = new Thickness(0), VerticalAlignment = VerticalAlignment.Center };
        private readonly CheckBox watch_box = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
        private readonly bool was_watched;

        public List<Security> securities { get; }

        /// <summary>
        /// Set by every edit of the row (and by the drag when the row moved): update() saves it.
        /// </summary>
        public bool isChanged { get; set; }

        public bool isEdit { get; private set; }

        public bool isWatched => watch_box.IsChecked == true;

        public bool isWatchChanged => isWatched != was_watched;

        public event EventHandler SecuritiesChanged;

        public BlockStockLeftModuleItem(string block_name, int id, bool watched)
        {
            name = block_name;
            blockid = id;
            was_watched = watched;
            watch_box.IsChecked = watched;
            securities = BlockStockManager.current.GetBlockSecurities(id).ToList();
            blockName.Text = block_name;
            blockName.SetForegroundKey("Brush.Text");
            blockName.Background = System.Windows.Media.Brushes.Transparent;
            blockName.MouseDoubleClick += (sender, e) =>
            {
                isEdit = true;
                blockName.IsReadOnly = false;
                blockName.SelectAll();
                blockName.Focus();
            };
            blockName.LostFocus += (sender, e) => set_name();
            blockName.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                    set_name();
            };
            var panel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(watch_box, Dock.Right);
            panel.Children.Add(watch_box);
            panel.Children.Add(blockName);
            Content = panel;
        }

        /// <summary>
        /// Ends the editing of the name: an empty name keeps the old one.
        /// </summary>
        public void set_name()
        {
            if (!isEdit)
                return;
            isEdit = false;
            blockName.IsReadOnly = true;
            string text = blockName.Text.Trim();
            if (text.Length == 0 || text == name)
            {
                blockName.Text = name;
                return;
            }
            name = text;
            blockName.Text = text;
            isChanged = true;
        }

        public void update()
        {
            if (!isChanged)
                return;
            BlockStockManager.current.UpdateNameToBlock(blockid, name);
            BlockStockManager.current.UpdateSecuriesToBlock(blockid, securities);
            isChanged = false;
        }

        public void RemoveSecurity(Security security)
        {
            DelBlock(null, new List<Security> { security });
        }

        public bool IsInBlock(Block block, Security security)
        {
            return securities.Contains(security);
        }

        public bool AddSecurityToBlock(Block block, List<Security> codes)
        {
            var added = codes.Where(code => !securities.Contains(code)).Distinct().ToList();
            if (added.Count == 0)
                return false;
            securities.AddRange(added);
            OnSecuritiesChanged();
            return true;
        }

        public bool DelBlock(Block block, List<Security> codes)
        {
            if (securities.RemoveAll(codes.Contains) == 0)
                return false;
            OnSecuritiesChanged();
            return true;
        }

        private void OnSecuritiesChanged()
        {
            isChanged = true;
            SecuritiesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
