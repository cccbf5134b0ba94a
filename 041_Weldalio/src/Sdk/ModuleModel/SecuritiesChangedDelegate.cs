using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid's new list of securities and the total count behind it (a paged list holds one page).
    /// </summary>
    public delegate void SecuritiesChangedDelegate(ICollection<Security> securities, int totalCount);
}
