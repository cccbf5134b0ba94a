/*
 * An empty ListBoxItem subclass, so styles can target this item type on its own.
 */
namespace Weldalio.UI.Controls
{
    public class CheckComboBoxItem : System.Windows.Controls.ListBoxItem
    {
    }
}
