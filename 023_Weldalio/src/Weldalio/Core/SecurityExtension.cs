using System.Collections.Generic;
using Weldalio.Sdk;

namespace Weldalio.Core
{
    /// <summary>
    /// The index securities whose call auction is served as a whole-market file rather than by
    /// code: the Shanghai composite and the Shenzhen component index (the auction requests' own
    /// comment names these two; the securities are the SDK's sh_index and sz_index).
    /// </summary>
    public static partial class SecurityExtension
    {
        private static readonly List<Security> SecurityIndexList = new List<Security>
        {
            releated_securites.sh_index,
            releated_securites.sz_index,
        };

        public static ICollection<Security> GetSecurityIndexList() => SecurityIndexList.AsReadOnly();
    }
}
