/*
 * A list box row showing a name on the left and a delete icon on the right; it carries the object
 * it stands for in CurrentValue.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl.FutureWatchAssistSet.Model
{
    public class QueryResultListBoxItem : ListBoxItem
    {
        public string ItemName { get; set; } = "";

        public Label DeleteLabel { get; set; } = new Label()
        {
            Content = new WeldalioIcon("DrawingGroup.WhiteCircleMinus"),
            Height = 16,
            Width = 16
        };

        /// <summary>
        /// The text is capped at 140 pixels, so the panel tooltip carries the full name.
        /// </summary>
        private TextBlock _textBlock = new TextBlock()
        {
            MaxWidth = 140,
            FontSize = 14
        };


        /// <summary>
        /// With LastChildFill false, the delete label, added last, keeps its right dock instead of
        /// stretching.
        /// </summary>
        private DockPanel _dockPanel = new DockPanel()
        {
            Width = 190,
            Height = 22,
            LastChildFill = false,
        };

        public object CurrentValue { get; set; }
        public QueryResultListBoxItem(object sec, string name)
        {

            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(ListBoxItem));
            this.CurrentValue = sec;
            this.ItemName = name;
            _textBlock.Text = this.ItemName;
            _dockPanel.Children.Add(_textBlock);
            _dockPanel.Children.Add(DeleteLabel);
            _dockPanel.ToolTip = _textBlock.Text;
            DockPanel.SetDock(_textBlock, Dock.Left);
            DockPanel.SetDock(DeleteLabel, Dock.Right);
            // Tag points back at the row, so a handler on the delete label can tell which row it
            // belongs to.
            DeleteLabel.Tag = this;
            this.Content = _dockPanel;
        }
    }

}
