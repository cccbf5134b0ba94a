/*
 * A CheckBox subclass whose constructor only calls the base, adding no behaviour.
 */
using System.Windows.Controls;

namespace Weldalio.CompositeControl.Trade
{
    public class CuteCheckBox : CheckBox
    {
        public CuteCheckBox() : base()
        {

        }

    }
}
