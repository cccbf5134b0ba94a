using System.Windows;

namespace Weldalio.CompositeControl.FuturePro
{
    public partial class FuturesDiy : ResourceDictionary
    {
        
    }
}
