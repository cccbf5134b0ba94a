/*
 * Declares an empty user control with no content or behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public class EmptyBlockCol : UserControl
    {
        public EmptyBlockCol()
        {
        }
    }
}
