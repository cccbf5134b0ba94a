using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.BaseControl
{
    /// <summary>
    /// ComboBoxItem控件
    /// </summary>
    public class CuteComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CuteComboBoxItem"/> class.
        /// </summary>

        public CuteComboBoxItem()
        {
        }
    }
}
