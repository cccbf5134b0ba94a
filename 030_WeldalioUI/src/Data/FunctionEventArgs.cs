/*
 * Routed event arguments carrying a typed Info payload; the second constructor leaves Info at
 * default(T) until set.
 */
#region Using Directives

using System.Windows;

#endregion

namespace Weldalio.UI.Data;

public class FunctionEventArgs<T> : RoutedEventArgs {
    public FunctionEventArgs(T info) {
        Info = info;
    }

    public FunctionEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) {
    }

    public T Info { get; set; }
}
