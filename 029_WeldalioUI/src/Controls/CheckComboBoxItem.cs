/*
 * A ListBoxItem subclass that adds no members or behaviour of its own.
 */
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class CheckComboBoxItem : ListBoxItem
    {
        public CheckComboBoxItem()
        {
        }
    }
}
