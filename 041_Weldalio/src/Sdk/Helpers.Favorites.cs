using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// The favourites as a table shows them when it is sorted by no quote field: the list in its
        /// own order, with the chosen mark sort (number or colour marks first) applied.
        /// </summary>
        public static Task<List<Security>> GetFavoriteSecuritiesWhenQuoteFieldIsZero()
        {
            return Task.FromResult(SelfStockManager.instance.CheckSort(NewProtocol.SelfStock?.CurrentSecuities));
        }
    }
}
