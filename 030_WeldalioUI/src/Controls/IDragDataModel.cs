/*
 * Describes a cloneable drag data item with name, full name and integer default.
 */
using System;

namespace Weldalio.UI.Controls
{
    public interface IDragDataModel : ICloneable
    {
        string Name { get; set; }
        int Default { get; set; }
        string FullName { get; set; }
    }
}
