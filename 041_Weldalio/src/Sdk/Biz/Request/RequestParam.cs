using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.Biz.Request
{
    /// <summary>
    /// The request side's shared field lists. UnSupportPushFields: the fields that the quote push does not carry,
    /// which the grids (108 SecurityGridWidget's timer, 089 HeapGrid) request on their timer instead of
    /// subscribing to. The set is empty until a caller adds to it.
    /// </summary>
    public static class RequestParam
    {
        public static HashSet<Field> UnSupportPushFields { get; } = new HashSet<Field>();

        /// <summary>
        /// By page name (FutureHelper.GetPageNameBySecury): the fields that page's securities do not carry, which 089's
        /// HeapGrid shows as empty (NaN); empty until a caller adds to it.
        /// </summary>
        public static Dictionary<string, List<Field>> PageNotSupportFields { get; } = new Dictionary<string, List<Field>>();
    }
}
