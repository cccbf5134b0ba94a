using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.BaseControl
{
    /// <summary>
    /// CheckBox控件
    /// </summary>
    public class CuteCheckBox : CheckBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CuteCheckBox"/> class.
        /// </summary>
        public CuteCheckBox()
        {
        }
    }
}
