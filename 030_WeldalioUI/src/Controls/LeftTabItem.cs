/*
 * Distinct TabItem subtype with no added behaviour, so styles can target it.
 */
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class LeftTabItem : TabItem
    {
        public LeftTabItem()
        {
        }
    }
}
