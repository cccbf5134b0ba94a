/*
 * A list box item that carries a display name, an attached value object and a delete label.
 */
using System.Windows.Controls;

namespace Weldalio.CompositeControl.WatchAssist.Model
{
    public class QueryResultListBoxItem : ListBoxItem
    {
        private TextBlock _textBlock;
        private DockPanel _dockPanel;

        public string ItemName { get; set; }

        public object CurrentValue { get; set; }

        public Label DeleteLabel { get; set; }
    }
}
