using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.CompositeControl.FutureWatchAssistSet.Controls;
using Weldalio.CompositeControl.FutureWatchAssistSet.Model;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Picks the user's own blocks for the watch assistant: a search box over the user's blocks
    /// (a name containing the text, or the block id), whose rows add a block with a click, and the
    /// list of the blocks chosen, each with a delete button.
    /// </summary>
    public class QueryAndAddControl : UserControl
    {
        private readonly TextBox _queryBox = new TextBox { Height = 24, Margin = new Thickness(0, 0, 0, 6), VerticalContentAlignment = VerticalAlignment.Center };
        private readonly ListBox _queryResult = new ListBox();
        private readonly ListBox _blockResult = new ListBox { Margin = new Thickness(12, 0, 0, 0) };

        public QueryAndAddControl()
        {
            var left = new DockPanel { Width = 200, LastChildFill = true };
            DockPanel.SetDock(_queryBox, Dock.Top);
            left.Children.Add(_queryBox);
            left.Children.Add(_queryResult);
            var panel = new DockPanel { Margin = new Thickness(16), LastChildFill = true };
            DockPanel.SetDock(left, Dock.Left);
            panel.Children.Add(left);
            panel.Children.Add(_blockResult);
            Content = panel;
            this.SetForegroundKey(BrushKeys.C2);
            _queryBox.TextChanged += (sender, e) => Query(_queryBox.Text);
            Loaded += (sender, e) => Query(_queryBox.Text);
        }

        /// <summary>Shows the blocks with these ids as chosen (ids of no block are dropped).</summary>
        public void SetBlockResult(List<int> blockIds)
        {
            _blockResult.Items.Clear();
            var blocks = BlockStockManager.current.GetBlockList() ?? new List<BlockStockSubItem>();
            foreach (var id in blockIds ?? new List<int>())
            {
                var block = blocks.FirstOrDefault(b => b.id == id);
                if (block != null)
                {
                    AddBlock(block);
                }
            }
        }

        /// <summary>The ids of the chosen blocks, in the list's order.</summary>
        public List<int> GetBlockResult()
        {
            return _blockResult.Items.OfType<QueryResultListBoxItem>()
                .Select(item => ((BlockStockSubItem)item.CurrentValue).id).ToList();
        }

        /// <summary>A result row was clicked: its block is added unless it is chosen already.</summary>
        public void RaiseBlockEvent(KeyboardSelfBlockItem item)
        {
            if (item.IsFinded || !int.TryParse(item.CodeItem.code, out var id))
            {
                return;
            }
            var block = (BlockStockManager.current.GetBlockList() ?? new List<BlockStockSubItem>()).FirstOrDefault(b => b.id == id);
            if (block != null)
            {
                AddBlock(block);
                Query(_queryBox.Text);
            }
        }

        private void AddBlock(BlockStockSubItem block)
        {
            var row = new QueryResultListBoxItem(block, block.name);
            row.DeleteLabel.MouseLeftButtonUp += (sender, e) =>
            {
                _blockResult.Items.Remove(row);
                Query(_queryBox.Text);
            };
            _blockResult.Items.Add(row);
        }

        private void Query(string text)
        {
            _queryResult.Items.Clear();
            text = (text ?? string.Empty).Trim();
            foreach (var block in BlockStockManager.current.GetBlockList() ?? new List<BlockStockSubItem>())
            {
                var code = block.id.ToString();
                if (text.Length > 0 && !block.name.Contains(text) && code != text)
                {
                    continue;
                }
                _queryResult.Items.Add(new KeyboardSelfBlockItem(_blockResult, this)
                {
                    CodeItem = new CodeListItem(string.Empty, code, block.name, code, "自选板块")
                });
            }
        }
    }
}
