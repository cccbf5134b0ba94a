using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// One parameter group in a pack's settings dialog (made by the dialog code in
    /// SecuritySeriesPack): the group's name in _label, checked while it is the group in use.
    /// A group that CanRename shows a close button (the dialog deletes the group) and is renamed
    /// by a double click: the name turns into a text box, and Enter or leaving it raises
    /// group_change_modify with the old and new name (Escape keeps the old one). The default
    /// group shows DefaultButton instead (the dialog resets the fields).
    /// </summary>
    public class CheckLabel : UserControl
    {
        public Label _label = new Label { VerticalContentAlignment = VerticalAlignment.Center };
        public Label CloseButton = new Label { Content = "×", Cursor = Cursors.Hand, Padding = new Thickness(4, 0, 4, 0) };
        public Label DefaultButton = new Label { Content = "↺", Cursor = Cursors.Hand, Padding = new Thickness(4, 0, 4, 0) };

        /// <summary>Raised after a rename: (this, old name, new name).</summary>
        public event Action<object, string, string> group_change_modify;

        private bool is_checked;
        private bool can_rename;

        public CheckLabel()
        {
            var panel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(CloseButton, Dock.Right);
            DockPanel.SetDock(DefaultButton, Dock.Right);
            panel.Children.Add(CloseButton);
            panel.Children.Add(DefaultButton);
            panel.Children.Add(_label);
            Content = panel;
            _label.SetForegroundKey(BrushKeys.T1);
            CanRename = false;
            IsChecked = false;
            _label.MouseDoubleClick += (sender, e) => begin_rename();
        }

        public bool IsChecked
        {
            get { return is_checked; }
            set
            {
                is_checked = value;
                this.SetBackgroundKey(value ? BrushKeys.F4 : BrushKeys.Transparent);
            }
        }

        /// <summary>A group the user made: it can be renamed and deleted; the default group can be reset.</summary>
        public bool CanRename
        {
            get { return can_rename; }
            set
            {
                can_rename = value;
                CloseButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                DefaultButton.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void begin_rename()
        {
            if (!CanRename || !(_label.Content is string old_name))
                return;
            var box = new TextBox { Text = old_name, MinWidth = 40 };
            bool done = false;
            Action<bool> finish = keep =>
            {
                if (done)
                    return;
                done = true;
                string new_name = keep && !string.IsNullOrWhiteSpace(box.Text) ? box.Text.Trim() : old_name;
                _label.Content = new_name;
                group_change_modify?.Invoke(this, old_name, new_name);
            };
            box.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                {
                    finish(e.Key == Key.Enter);
                    e.Handled = true;
                }
            };
            box.LostKeyboardFocus += (sender, e) => finish(true);
            _label.Content = box;
            box.Focus();
            box.SelectAll();
        }
    }
}
