/*
 * Routed event arguments carrying a typed Info value; the one-argument constructor sets only Info,
 * not RoutedEvent or Source.
 */
using System.Windows;

namespace Weldalio.UI.Theming.Data.Args
{
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info) => Info = info;

        public FunctionEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public T Info { get; set; }
    }
}
