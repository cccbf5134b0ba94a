/*
 * Marker attribute with no data, allowed once per property and inherited.
 */
using System;

namespace Weldalio.Table.Core.Table.DataBase.Cells;

[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
public sealed class DataOnlyAttribute : Attribute
{
    public DataOnlyAttribute() { }
}
