/*
 * A ComboBox subclass whose constructor only calls the base, adding no behaviour.
 */
using System.Windows.Controls;

namespace Weldalio.CompositeControl.Trade
{
    public class CuteComboBox : ComboBox
    {
        public CuteComboBox() : base()
        {

        }
    }
}
