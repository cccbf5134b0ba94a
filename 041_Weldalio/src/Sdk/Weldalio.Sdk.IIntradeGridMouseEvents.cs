/*
 * Returns selected rows as security and field-value pairs, and raises WPF click and double-click
 * events.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows.Input;

namespace Weldalio.Sdk
{
    public interface IIntradeGridMouseEvents
    {
        List<KeyValuePair<Security, Dictionary<Field, object>>> GetSeletedLocalItems();

        event MouseButtonEventHandler GridMouseClickDelegate;
        event MouseButtonEventHandler GridMouseDoubleClickDelegate;
    }
}
