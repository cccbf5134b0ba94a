/*
 * A Popup subclass whose only member is an empty constructor.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.CompositeControl.Trade
{
    public class CutePopup : Popup
    {
        public CutePopup()
        {
        }
    }
}
