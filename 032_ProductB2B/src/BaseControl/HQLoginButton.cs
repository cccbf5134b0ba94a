/*
 * A WPF Button subclass whose empty constructor adds no behavior.
 */
namespace Product.B2B.BaseControl
{
    public class HQLoginButton: System.Windows.Controls.Button
    {
        public HQLoginButton()
        {
        }
    }
}
