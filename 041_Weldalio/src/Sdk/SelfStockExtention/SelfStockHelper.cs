using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk.SelfStockExtention
{
    /// <summary>
    /// Adds securities to the user's self-stock list (NewProtocol.SelfStock), at its head as the list's
    /// own Add does; a security already in the list, or a bad one, is left as it is.
    /// </summary>
    public static class SelfStockHelper
    {
        public static void AddSecurity(Security code)
        {
            AddSecurity(new List<Security> { code });
        }

        public static void AddSecurity(List<Security> codes)
        {
            var selfStock = NewProtocol.SelfStock;
            var added = (codes ?? new List<Security>()).Where(s => !Security.IsNullOrBad(s) && !selfStock.Contains(s)).Distinct().ToList();
            if (added.Count > 0)
            {
                selfStock.AddRange(added);
            }
        }
    }
}
