using System;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A tab of a DragTabControl that was added, removed, renamed, moved or reset.
    /// </summary>
    public class DragTabItemEventArgs : EventArgs
    {
        public DragTabItemEventArgs(TabItem dragTabItem)
        {
            DragTabItem = dragTabItem;
        }

        public TabItem DragTabItem { get; }

        public bool Handled { get; set; }
    }
}
