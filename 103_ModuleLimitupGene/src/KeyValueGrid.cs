/*
 * A WPF Grid subclass that adds nothing beyond an empty constructor.
 */
using System.Windows;
using System.Windows.Controls;

using Newtonsoft.Json.Linq;

using Weldalio.Sdk;

namespace Module.LimitupGene
{
    public class KeyValueGrid : Grid
    {
        public KeyValueGrid()
        {
        }
    }
}
