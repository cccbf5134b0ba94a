/*
 * Declares an empty DockPanel subclass whose constructor adds nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Module.Charting
{
    public class FloatSuperTrade : DockPanel
    {
        public FloatSuperTrade()
        {
        }
    }
}
