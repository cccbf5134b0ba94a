using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Futures quotes a grid received (security to field values) and the block it shows.
    /// </summary>
    public delegate void futures_handler(Dictionary<Security, Dictionary<Field, object>> data, Block current_block);
}
