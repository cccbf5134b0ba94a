/*
 * A ComboBox subclass that adds no behavior; opening its drop-down only runs the base handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class NoBorderComboBox : ComboBox
    {
        public NoBorderComboBox()
        {

        }

        protected override void OnDropDownOpened(System.EventArgs e)
        {
            base.OnDropDownOpened(e);
        }
    }
}
