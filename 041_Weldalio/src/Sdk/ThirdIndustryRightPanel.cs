/*
 * Shows a list of sub-industry blocks under a heading and raises ItemChecked with the block whose
 * row gets selected. Assigning a different list to Data builds the heading and list box on first
 * use, then refills the rows. The first block's row is labelled 全部 and is selected after each
 * refill. A map from row to block lets the selection handler find the block, and foreground
 * brushes mark selected and unselected rows. The panel starts collapsed and is collapsed again
 * whenever an empty list is assigned.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public class ThirdIndustryRightPanel : DockPanel
    {
        public List<Block> Data
        {
            get { return data; }
            set
            {
                // Reference comparison: assigning the same list instance again, even after
                // changing its contents, does not rebuild the rows.
                if (data != value)
                {
                    this.data = value;
                    InitPanel();
                    RefreshPanel(value);
                }
            }
        }
        List<Block> data = new List<Block>();
        /// <summary>
        /// Maps each row to its block so selection can report the block; it is cleared on each
        /// refresh, so only current rows stay in it.
        /// </summary>
        readonly Dictionary<ListBoxItem, Block> keyValuePairs = new Dictionary<ListBoxItem, Block>();
        readonly ListBox listBox = new ListBox();
        public int SelectedIndex { get => listBox.SelectedIndex; }
        public event Action<Block>? ItemChecked;
        public ThirdIndustryRightPanel()
        {
            LastChildFill = false;
            Visibility = Visibility.Collapsed;
            listBox.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
        }


        private void InitPanel()
        {
            // No children means first use; the heading and list box are added once, and later
            // refreshes reuse them.
            if (Children.Count == 0)
            {
                var tb = new TextBlock { Text = "包含细分行业：", Margin = new Thickness(8, 8, 8, 4) };
                tb.SetForegroundKey(BrushKeys.C1);
                tb.SetFontSizeKey(FontKeys.Normal);
                this.AddChild(tb, Dock.Top);
                this.AddChild(listBox, Dock.Top);
                Visibility = Visibility.Visible;
            }
        }
        private void RefreshPanel(List<Block> blocks)
        {
            listBox.Items.Clear();
            keyValuePairs.Clear();
            // Runs after InitPanel has made the panel visible, so an empty list collapses it even
            // on the first assignment.
            this.Visibility = blocks.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            foreach (var block in blocks)
            {
                var tb = new TextBlock { Text = block.name, Margin = new Thickness(16, 2, 16, 2) };
                tb.SetFontSizeKey(FontKeys.Normal);
                // IndexOf returns the first match, so a repeat of the first block later in the
                // list would also be labelled 全部.
                if (blocks.IndexOf(block) == 0)
                {
                    tb.Text = "全部";
                }
                var item = new ListBoxItem { Content = tb };
                keyValuePairs[item] = block;
                // Each row is a new item, so handlers are attached once per row.
                item.Selected += Item_Selected;
                item.Unselected += Item_Unselected;
                listBox.Items.Add(item);
            }
            // Selecting row 0 raises Selected on it, so ItemChecked fires for the first block
            // straight after a refill.
            listBox.SelectedIndex = 0;
        }

        private void Item_Unselected(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListBoxItem item)) { return; }
            item.SetForegroundKey(BrushKeys.C2);
        }

        private void Item_Selected(object sender, RoutedEventArgs e)
        {
            // Only rows present in the current map report a block.
            if (sender is ListBoxItem item && keyValuePairs.ContainsKey(item))
            {
                item.SetForegroundKey(BrushKeys.C1);
                var block = keyValuePairs[item];
                ItemChecked?.Invoke(block);
            }
        }
    }
}
