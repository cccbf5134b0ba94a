/*
 * Declares a ComboBoxItem subclass that adds no members or behavior of its own.
 */
using System.Windows.Controls;

namespace Module.SecurityGrid
{
    public class HeaderComboBoxItem : ComboBoxItem
    {
        public HeaderComboBoxItem()
        {
        }
    }
}
