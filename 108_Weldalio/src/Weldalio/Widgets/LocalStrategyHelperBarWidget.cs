using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 本地策略小助手: the user's local strategy groups with their blocks (StrategyGroupTreeViewItem),
    /// as LocalStrategyManager holds them, with a new-group button below. A chosen block becomes
    /// the manager's current block, which the local strategy grid shows; groups and blocks are
    /// renamed, deleted and dragged into another order (DragLocalStrategyBehavior) through the
    /// manager, and the list follows its changes (LocalStrategyEvent).
    /// </summary>
    internal class LocalStrategyHelperBarWidget : Widget
    {
        private DockPanel GroupPanel { get; } = new DockPanel() { LastChildFill = false };

        private ScrollViewer Scroll { get; } = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled };

        public LocalStrategyHelperBarWidget(ViewableModule parent_module) : base(parent_module)
        {
            Scroll.Content = GroupPanel;
            Interaction.GetBehaviors(Scroll).Add(new DragLocalStrategyBehavior(GroupPanel, Scroll));
            var newGroup = new Label() { Content = "+ 新建分组", Height = 28, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand };
            newGroup.SetForegroundKey("Brush.ImageBlue");
            newGroup.MouseLeftButtonUp += NewGroup_MouseLeftButtonUp;
            var root = new DockPanel() { LastChildFill = true };
            root.AddChild(newGroup, Dock.Bottom);
            root.Children.Add(Scroll);
            Child = root;
            LocalStrategyEvent.Instanse.BlockItemsChanged += groupIds => Dispatcher.BeginInvoke(new Action(Rebuild));
            LocalStrategyEvent.Instanse.BlockInfoChanged += blockId => Dispatcher.BeginInvoke(new Action(Rebuild));
            LocalStrategyEvent.Instanse.GroupInfoChanged += groupId => Dispatcher.BeginInvoke(new Action(() => GroupItems.FirstOrDefault(item => item.GroupID == groupId)?.RefreshData()));
            LocalStrategyEvent.Instanse.SelectedBlockChanged += blockId => Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in GroupItems)
                {
                    item.RefreshSelection();
                }
            }));
            Rebuild();
        }

        private StrategyGroupTreeViewItem[] GroupItems => GroupPanel.Children.OfType<StrategyGroupTreeViewItem>().ToArray();

        /// <summary>One item a group, in the manager's order.</summary>
        private void Rebuild()
        {
            GroupPanel.Children.Clear();
            foreach (var group in ((IStrategyGroupSetable)LocalStrategyManager.Instanse).GetAllGroups())
            {
                GroupPanel.AddChild(new StrategyGroupTreeViewItem(group.GroupId), Dock.Top);
            }
        }

        /// <summary>A new group at the end of the list, named by its place, its name ready to edit.</summary>
        private void NewGroup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var manager = (IStrategyGroupSetable)LocalStrategyManager.Instanse;
            var count = manager.GetAllGroups().Count;
            var group = manager.AddNewGroup(count);
            manager.RenameGroup(group.GroupId, "分组" + (count + 1));
        }
    }
}
