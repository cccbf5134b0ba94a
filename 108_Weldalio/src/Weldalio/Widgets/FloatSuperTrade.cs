/*
 * Declares a DockPanel subclass whose empty constructor adds nothing to the base panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Weldalio.Widgets
{
    public class FloatSuperTrade: System.Windows.Controls.DockPanel
    {

        public FloatSuperTrade()
        {
         
        }

    }
}
