using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core
{
    /// <summary>
    /// The checks the request helpers make on their arguments before anything is sent.
    /// </summary>
    public static class ParamCheckExtension
    {
        /// <summary>
        /// True for a list that cannot be requested: null or empty.
        /// </summary>
        public static bool ListNullCheck<T>(this IEnumerable<T> list) => list == null || !list.Any();
    }
}
