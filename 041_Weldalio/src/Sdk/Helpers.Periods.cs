using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// The periods in their own order (Period's comparison, by period id), as the period bars
        /// list them; the given list is left as it is.
        /// </summary>
        public static List<Period> sort_list_period(List<Period> list_period) => list_period.OrderBy(period => period).ToList();
    }
}
