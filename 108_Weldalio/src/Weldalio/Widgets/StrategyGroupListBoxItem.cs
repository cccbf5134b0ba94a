using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A group in the save window's list of groups (LocalStrategySaveWidget): its name; the chosen
    /// one takes the saved block. Dragged to reorder the groups (DragLocalStrategListBoxBehavior).
    /// </summary>
    class StrategyGroupListBoxItem : ListBoxItem, IDragMoveAble
    {
        public Guid GroupId { get; }

        public bool dragable { get; set; } = true;

        public FrameworkElement DragControl => new StrategyGroupListBoxItem(GroupId) { Width = ActualWidth, IsSelected = true };

        public StrategyGroupListBoxItem(Guid groupId)
        {
            SetResourceReference(StyleProperty, typeof(ListBoxItem));
            GroupId = groupId;
            var text = new TextBlock { Text = ((IStrategyGroupSetable)LocalStrategyManager.Instanse).GetGroup(groupId)?.Name, Margin = new Thickness(6, 3, 6, 3) };
            text.SetFontSizeKey(FontKeys.Smaller);
            Content = text;
        }
    }
}
