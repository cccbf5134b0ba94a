using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Controls
{
    /// <summary>
    /// Tab whose text header is renamed in place: a double click on the header (or F2 on the
    /// selected tab) shows it in a text box; Enter or leaving the box keeps the new text, Escape
    /// or an empty text keeps the old one.
    /// </summary>
    public class EditableTabItem : TabItem
    {
        private TextBox _editor;
        private object _headerBeforeEdit;

        public EditableTabItem()
        {
            this.SetResourceReference(StyleProperty, typeof(TabItem));
        }

        public bool IsEditing => _editor != null;

        public void BeginEdit()
        {
            if (IsEditing || !(Header is string text))
            {
                return;
            }
            _headerBeforeEdit = Header;
            _editor = new TextBox { Text = text, MinWidth = 40 };
            _editor.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                {
                    EndEdit(e.Key == Key.Enter);
                    e.Handled = true;
                }
            };
            _editor.LostKeyboardFocus += (sender, e) => EndEdit(true);
            Header = _editor;
            _editor.Loaded += (sender, e) =>
            {
                _editor?.Focus();
                _editor?.SelectAll();
            };
        }

        public void EndEdit(bool commit)
        {
            if (!IsEditing)
            {
                return;
            }
            string text = _editor.Text?.Trim();
            _editor = null;
            Header = commit && !string.IsNullOrEmpty(text) ? text : _headerBeforeEdit;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Only a double click on the header edits it, not one inside the tab's content.
            if (!e.Handled && e.OriginalSource is DependencyObject source && !IsInContent(source))
            {
                BeginEdit();
                e.Handled = true;
            }
        }

        private bool IsInContent(DependencyObject source)
        {
            return Content is Visual content && source is Visual visual && (visual == content || visual.IsDescendantOf(content));
        }
    }
}
