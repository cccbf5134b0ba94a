/*
 * Declares an empty Grid subclass with no behaviour of its own.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class KeyValueGrid : Grid
    {
        public KeyValueGrid()
        {
        }
    }
}
