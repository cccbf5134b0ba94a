/*
 * Plain CheckBox and ComboBox subclasses that add no behaviour of their own, giving styles
 * separate types to target.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class StockWarnCheckBox : CheckBox
    {
        public StockWarnCheckBox()
        {
        }
    }

    public class StockWarnComboBox : ComboBox
    {
        public StockWarnComboBox()
        {
        }
    }
}
