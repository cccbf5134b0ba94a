using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A list item that a search box's drop-down list shows: it takes no keyboard focus, so the
    /// typing stays in the box, and it is highlighted when it is the selected one.
    /// </summary>
    public class NofocusButHighLightListBoxItem : ListBoxItem
    {
        public NofocusButHighLightListBoxItem()
        {
            Focusable = false;
        }
    }
}
