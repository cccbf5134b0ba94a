using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A group of the local strategy helper bar: its name (renamed and deleted through the manager;
    /// a click beside the name folds it) over its blocks (StrategyBlockContentItem), shown while the
    /// group is expanded. Choosing a block makes it the manager's current block.
    /// </summary>
    class StrategyGroupTreeViewItem : DockPanel, IDragMoveAble
    {
        private StrategyEditControl Header { get; } = new StrategyEditControl() { Padding = new Thickness(6, 0, 0, 0), MinHeight = 24 };

        private ListBox Blocks { get; } = new ListBox() { BorderThickness = ThickNessHelper.zero, Padding = ThickNessHelper.zero };

        private bool _dragable = true;

        public Guid GroupID { get; }

        public string GroupName { get; private set; }

        /// <summary>The height of the group's name row (a block dropped on it goes first in the group).</summary>
        public double InfoHeight => Header.ActualHeight;

        public bool dragable
        {
            get => !Header.IsEdit && _dragable;
            set => _dragable = value;
        }

        public FrameworkElement DragControl
        {
            get
            {
                var item = new StrategyGroupTreeViewItem(GroupID, false);
                item.Header.CanEdit = false;
                item.Header.SetForegroundKey(BrushKeys.Gray10);
                item.Width = ActualWidth;
                return item;
            }
        }

        public StrategyGroupTreeViewItem(Guid groupID) : this(groupID, true)
        {
        }

        private StrategyGroupTreeViewItem(Guid groupID, bool withBlocks)
        {
            GroupID = groupID;
            LastChildFill = false;
            Header.SetFontSizeKey(FontKeys.Smaller);
            Header.SetTextMaxLength(255);
            this.AddChild(Header, Dock.Top);
            RefreshData();
            if (!withBlocks)
            {
                return;
            }
            Header.SaveEvent += () =>
            {
                if (Header.Text != GroupName)
                {
                    ((IStrategyGroupSetable)LocalStrategyManager.Instanse).RenameGroup(GroupID, Header.Text);
                }
            };
            Header.DeleteEvent += () => ((ILocalStrategyOther)LocalStrategyManager.Instanse).DeleteGroupWithMessage(GroupID);
            Header.MouseLeftButtonUp += Header_MouseLeftButtonUp;
            this.AddChild(Blocks, Dock.Top);
            foreach (var block in ((IStrategyBlockSetable)LocalStrategyManager.Instanse).GetGroupBlocks(GroupID))
            {
                Blocks.Items.Add(new StrategyBlockContentItem(block.BlockId));
            }
            Blocks.SelectionChanged += Blocks_SelectionChanged;
            RefreshSelection();
        }

        /// <summary>The block item's place in this group.</summary>
        public int IndexOf(StrategyBlockContentItem item)
        {
            return Blocks.Items.IndexOf(item);
        }

        /// <summary>Shows the group's name and expansion as the manager holds them.</summary>
        public void RefreshData()
        {
            var group = ((IStrategyGroupSetable)LocalStrategyManager.Instanse).GetGroup(GroupID);
            if (group == null)
            {
                return;
            }
            GroupName = group.Name;
            Header.Text = GroupName;
            Blocks.Visibility = group.IsExpand ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Selects the manager's current block when it is one of this group's (else none).</summary>
        public void RefreshSelection()
        {
            var current = ((IStrategyBlockSetable)LocalStrategyManager.Instanse).CurrentBlockId;
            Blocks.SelectedItem = Blocks.Items.OfType<StrategyBlockContentItem>().FirstOrDefault(item => item.BlockID == current);
        }

        private void Blocks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in Blocks.Items.OfType<StrategyBlockContentItem>())
            {
                item.RefreshSelectState();
            }
            if (Blocks.SelectedItem is StrategyBlockContentItem selected)
            {
                ((IStrategyBlockSetable)LocalStrategyManager.Instanse).CurrentBlockId = selected.BlockID;
            }
        }

        private void Header_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Header.IsEdit || e.OriginalSource is DependencyObject source && source.get_nearest_parent_with_type<WeldalioIcon>() != null)
            {
                return;
            }
            ((IStrategyGroupSetable)LocalStrategyManager.Instanse).SetGroupExpand(GroupID, Blocks.Visibility != Visibility.Visible);
        }
    }
}
