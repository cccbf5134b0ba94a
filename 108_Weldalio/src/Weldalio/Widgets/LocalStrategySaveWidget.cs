using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 本地策略保存窗口: the picks handed in (ILocalStrategySettable: name, securities, columns) are
    /// saved as a new block of the chosen group (StrategyGroupListBoxItem; the first group when none
    /// is chosen, a new one when there is none), which becomes the current block. The groups can be
    /// added to and dragged into another order (DragLocalStrategListBoxBehavior).
    /// LocalStrategyManager.ShowStrategySaveWindow opens it.
    /// </summary>
    internal class LocalStrategySaveWidget : Widget, ILocalStrategySettable
    {
        private TextBox NameBox { get; } = new TextBox() { MaxLength = 255, Margin = new Thickness(10, 4, 10, 4) };

        private ListBox GroupList { get; } = new ListBox() { Margin = new Thickness(10, 0, 10, 0) };

        public string BlockName
        {
            get => NameBox.Text;
            set => NameBox.Text = value ?? string.Empty;
        }

        public ICollection<Security> Securities { get; set; }

        public ICollection<IDDtos> Defs { get; set; }

        public LocalStrategySaveWidget(ViewableModule parent_module) : base(parent_module)
        {
            var groupGrid = new Grid();
            groupGrid.Children.Add(GroupList);
            var buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10) };
            buttons.Children.Add(MakeButton("新建分组", (sender, e) => AddGroup()));
            buttons.Children.Add(MakeButton("保存", (sender, e) => Save()));
            buttons.Children.Add(MakeButton("取消", (sender, e) => Window.GetWindow(this)?.Close()));
            var root = new DockPanel() { LastChildFill = true };
            root.AddChild(new TextBlock() { Text = "策略名称", Margin = new Thickness(10, 10, 10, 0) }, Dock.Top);
            root.AddChild(NameBox, Dock.Top);
            root.AddChild(new TextBlock() { Text = "保存到分组", Margin = new Thickness(10, 6, 10, 4) }, Dock.Top);
            root.AddChild(buttons, Dock.Bottom);
            root.Children.Add(groupGrid);
            Child = root;
            // The drag behaviour finds the list's scroll viewer, which is there once the list is loaded.
            GroupList.Loaded += (sender, e) =>
            {
                if (Interaction.GetBehaviors(groupGrid).Count == 0)
                {
                    Interaction.GetBehaviors(groupGrid).Add(new DragLocalStrategListBoxBehavior(GroupList));
                }
            };
            Loaded += (sender, e) => LocalStrategyEvent.Instanse.BlockItemsChanged += Instanse_BlockItemsChanged;
            Unloaded += (sender, e) => LocalStrategyEvent.Instanse.BlockItemsChanged -= Instanse_BlockItemsChanged;
            RefreshGroups(Guid.Empty);
        }

        private static Button MakeButton(string text, RoutedEventHandler click)
        {
            var button = new Button() { Content = text, MinWidth = 64, Margin = new Thickness(6, 0, 0, 0) };
            button.Click += click;
            return button;
        }

        private void Instanse_BlockItemsChanged(params Guid[] groupIds)
        {
            Dispatcher.BeginInvoke(new Action(() => RefreshGroups((GroupList.SelectedItem as StrategyGroupListBoxItem)?.GroupId ?? Guid.Empty)));
        }

        /// <summary>The manager's groups in its order, the given one chosen (else the first).</summary>
        private void RefreshGroups(Guid selected)
        {
            GroupList.Items.Clear();
            foreach (var group in ((IStrategyGroupSetable)LocalStrategyManager.Instanse).GetAllGroups())
            {
                GroupList.Items.Add(new StrategyGroupListBoxItem(group.GroupId));
            }
            GroupList.SelectedItem = GroupList.Items.OfType<StrategyGroupListBoxItem>().FirstOrDefault(item => item.GroupId == selected)
                ?? GroupList.Items.OfType<StrategyGroupListBoxItem>().FirstOrDefault();
        }

        private Guid AddGroup()
        {
            var manager = (IStrategyGroupSetable)LocalStrategyManager.Instanse;
            var count = manager.GetAllGroups().Count;
            var group = manager.AddNewGroup(count);
            manager.RenameGroup(group.GroupId, "分组" + (count + 1));
            RefreshGroups(group.GroupId);
            return group.GroupId;
        }

        private void Save()
        {
            var groupId = (GroupList.SelectedItem as StrategyGroupListBoxItem)?.GroupId ?? AddGroup();
            var blocks = (IStrategyBlockSetable)LocalStrategyManager.Instanse;
            blocks.AddNewBlock(groupId, BlockName, Securities, Defs);
            var block = blocks.GetGroupBlocks(groupId).LastOrDefault();
            if (block != null)
            {
                blocks.CurrentBlockId = block.BlockId;
            }
            Window.GetWindow(this)?.Close();
        }
    }
}
