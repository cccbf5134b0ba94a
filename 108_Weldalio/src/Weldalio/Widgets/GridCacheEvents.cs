using System.Collections.Generic;
using Weldalio.Core;
using TelsatixField = Weldalio.Sdk.Datas.Telsatix.TelsatixField;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Raised by the grid cache with the smart-search fields whose value type changed in a reply;
    /// the grid rebuilds those columns (SecurityGridWidget.IwencaiTypeUpdate).
    /// </summary>
    public delegate void DataTypeChangedEventHandler(List<Field> changed_field);

    /// <summary>
    /// Raised by the grid cache with the Telsatix fields whose header text a reply changed
    /// (SecurityGridWidget.TelsatixHeadUpdate).
    /// </summary>
    public delegate void TelsatixHeaderEventHandler(List<TelsatixField> changeFields);

    /// <summary>
    /// The kind of grid a cache serves, set through GridCache.SetGridType; it has no
    /// members.
    /// </summary>
    public enum GridType
    {
    }
}
