namespace Product.B2B.BaseControl
{
    using System.Windows;
    using System.Windows.Controls;
    using Weldalio.UI;

    /// <summary>
    /// ToggleButton控件
    /// </summary>
    public class CuteToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CuteToggleButton"/> class.
        /// </summary>
        public CuteToggleButton()
        {
        }
    }
}
