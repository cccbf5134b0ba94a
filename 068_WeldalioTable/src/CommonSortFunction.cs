/*
 * Holds a private helper that asynchronously fetches favorite securities from the table service
 * provider's self-stock service.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Table;

public class CommonSortFunction
{
    private async Task<List<Security>> GetSelfSecurities()
    {
        return await TableServiceProvider.Instance.SelfStockService.GetFavoriteSecuritiesWhenQuoteFieldIsZeroAsync();
    }
}
