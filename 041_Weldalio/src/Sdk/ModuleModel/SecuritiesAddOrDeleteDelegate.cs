using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Tells that securities were added to (is_add) or taken from a list.
    /// </summary>
    public delegate void SecuritiesAddOrDeleteDelegate(ICollection<Security> securities, bool is_add);

    /// <summary>
    /// Supplies the securities a grid lists in place of its own request.
    /// </summary>
    public delegate System.Threading.Tasks.Task<List<Security>> LocalSecuritesCallBackDelegate();
}
