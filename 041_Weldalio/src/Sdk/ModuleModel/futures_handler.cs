using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A futures grid's fresh rows (each security with its field values) and the block they came from.
    /// </summary>
    public delegate void futures_handler(Dictionary<Security, Dictionary<Field, object>> data, Block current_block);
}
