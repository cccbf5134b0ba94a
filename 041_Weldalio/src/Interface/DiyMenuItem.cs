using System;
using System.Collections.Generic;

namespace Weldalio.Interface
{
    /// <summary>
    /// An entry a widget adds to its DIY container's menu: the container shows it as a menu item
    /// (header, check mark, gesture text) and runs its click action when it is clicked.
    /// </summary>
    public class DiyMenuItem
    {
        public DiyMenuItem(string header, bool isChecked, Action clickAction)
        {
            Header = header;
            IsChecked = isChecked;
            ClickAction = clickAction;
        }

        public string Header { get; set; }

        public bool IsChecked { get; set; }

        public string GestureText { get; set; }

        public Action ClickAction { get; set; }

        /// <summary>The entries of its sub-menu (none for a plain entry).</summary>
        public List<DiyMenuItem> ChildMenuItems { get; set; }
    }
}
