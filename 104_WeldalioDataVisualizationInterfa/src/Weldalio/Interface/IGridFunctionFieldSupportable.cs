using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// A grid function that handles the cells of some columns itself (the grid's panel leaves
    /// those cells' cursor to it).
    /// </summary>
    public interface IGridFunctionFieldSupportable
    {
        HashSet<Field> SupportFieldList { get; set; }
    }
}
