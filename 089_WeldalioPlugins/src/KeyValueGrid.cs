/*
 * A WPF Grid subclass whose constructor adds nothing beyond the base Grid.
 */
using System.Windows.Controls;
using PrefabComponent.UI;

namespace Weldalio.Plugins
{
    public class KeyValueGrid : Grid
    {
        public KeyValueGrid()
        {

        }
    }
}
