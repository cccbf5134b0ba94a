using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Theming.Controls
{
    /// <summary>
    /// Tab control whose tabs are EditableTabItems: items that are not tabs get one, and F2
    /// renames the selected tab.
    /// </summary>
    public class EditableTabControl : TabControl
    {
        public EditableTabControl()
        {
            this.SetResourceReference(StyleProperty, typeof(TabControl));
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is EditableTabItem;

        protected override System.Windows.DependencyObject GetContainerForItemOverride() => new EditableTabItem();

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && e.Key == Key.F2 && ItemContainerGenerator.ContainerFromItem(SelectedItem) is EditableTabItem tab)
            {
                tab.BeginEdit();
                e.Handled = true;
            }
        }
    }
}
