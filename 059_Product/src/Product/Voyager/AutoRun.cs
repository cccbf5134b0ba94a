/*
 * An empty StackPanel subclass whose constructor adds no children and sets no properties.
 */
using Weldalio.Sdk;
using System.Windows.Controls;

using System.Windows.Threading;
using Weldalio.Sdk.Controls;
using Newtonsoft.Json;

namespace Product.Voyager
{
    public class AutoRun : StackPanel
    {
        public AutoRun()
        {
        }
    }
}
