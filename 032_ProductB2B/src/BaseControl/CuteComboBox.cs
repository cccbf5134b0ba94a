namespace Product.B2B.BaseControl
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ComboBox控件
    /// </summary>
    public class CuteComboBox : ComboBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CuteComboBox"/> class.
        /// </summary>
        public CuteComboBox()
        {
        }
    }
}
