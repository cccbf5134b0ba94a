using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 板块导航栏: the favourites plug-in's header bar. One tag per block (the favourites, the holdings,
    /// then the user's blocks in the block service's order); checking a tag makes its block the current one
    /// and is passed on as a ChangeBlock command. The user's blocks can be dragged into another order,
    /// which is handed to the block service.
    /// </summary>
    public class BlockStockBarWidget : Widget, IBolockStockChangeable, IBolckStockSelectable, IBlock
    {
        private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly string _groupName = "BlockStockBar" + Guid.NewGuid().ToString("N");
        private Block _block = Blocks.my_favourite;
        private bool _selecting;

        public event BarEventHandler BlockSelectionChanged;

        public BlockStockBarWidget(ViewableModule module) : base(module)
        {
            var dragBehavior = new DragWeldalioTagStackPanelBehavior();
            dragBehavior.PosChanged += OnPosChanged;
            Interaction.GetBehaviors(_panel).Add(dragBehavior);
            Child = _panel;
            LoadBlocks();
            Loaded += (s, e) => BlockStockManager.current.RegistorBlockList(OnBlockListChanged);
            Unloaded += (s, e) => BlockStockManager.current.UnregistorBlockList(OnBlockListChanged);
        }

        public override bool isLogicSealMember { get; set; }

        public Block block
        {
            get { return _block; }
            set { Check(value, false); }
        }

        /// <summary>
        /// Shows the saved block (its id; an id the bar does not hold falls back to the favourites) and
        /// tells the listeners, so the grid shows it too.
        /// </summary>
        public void InitBlock(int blockId)
        {
            var item = Items.FirstOrDefault(i => i.BlockStockId.id == blockId) ?? Items.First();
            Check(item.BlockStockId, true);
        }

        public void SelectItem(Block block)
        {
            Check(block, false);
        }

        /// <summary>
        /// The user's blocks shown in the bar, in its order, each as "BlockId:&lt;id&gt; BlockName:&lt;name&gt;".
        /// </summary>
        public IEnumerable<string> GetVisibleBlocks()
        {
            return Items.Where(i => i.dragable && i.Visibility == Visibility.Visible)
                .Select(i => $"BlockId:{i.BlockStockId.id} BlockName:{i.BlockStockId.name}").ToList();
        }

        private IEnumerable<BlockStockBarModuleItem> Items => _panel.Children.OfType<BlockStockBarModuleItem>();

        private void LoadBlocks()
        {
            foreach (var item in Items)
            {
                item.BlockSelectionChanged -= OnItemSelected;
            }
            _panel.Children.Clear();
            AddItem(Blocks.my_favourite, false);
            AddItem(Blocks.HoldStock, false);
            foreach (var sub in BlockStockManager.current.GetBlockList())
            {
                AddItem(new Block(sub.id, sub.name), true);
            }
            Check(_block, false);
        }

        private void AddItem(Block block, bool dragable)
        {
            var item = new BlockStockBarModuleItem { BlockName = block.name, BlockStockId = block, dragable = dragable };
            item.BlockButton.Tag = block;
            item.BlockButton.GroupName = _groupName;
            item.BlockSelectionChanged += OnItemSelected;
            _panel.Children.Add(item);
        }

        /// <summary>
        /// Checks the tag of the block (by id) and makes it current; raises ChangeBlock only when asked.
        /// </summary>
        private void Check(Block block, bool notify)
        {
            if (block == null)
            {
                return;
            }
            _block = block;
            var item = Items.FirstOrDefault(i => i.BlockStockId.id == block.id);
            _selecting = !notify;
            try
            {
                if (item != null)
                {
                    item.BlockButton.IsChecked = true;
                }
                else
                {
                    foreach (var other in Items)
                    {
                        other.BlockButton.IsChecked = false;
                    }
                }
            }
            finally
            {
                _selecting = false;
            }
            if (notify)
            {
                RaiseChangeBlock(block);
            }
        }

        private void OnItemSelected(object sender, FavoriteEventArgs e)
        {
            if (_selecting || (sender as BlockStockBarModuleItem)?.BlockStockId == null)
            {
                return;
            }
            _block = e.block;
            RaiseChangeBlock(e.block);
        }

        private void RaiseChangeBlock(Block block)
        {
            BlockSelectionChanged?.Invoke(this, new FavoriteEventArgs { type = FavoriteCommand.ChangeBlock, block = block });
        }

        private void OnPosChanged(object sender, EventArgs e)
        {
            BlockStockManager.current.SortBlockList(Items.Where(i => i.dragable).Select(i => i.BlockStockId.id).ToList());
        }

        private void OnBlockListChanged(Weldalio.Sdk.ReplyData reply)
        {
            Dispatcher.InvokeAsync(LoadBlocks);
        }
    }
}
