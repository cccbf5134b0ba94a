/*
 * Asynchronous keyword search that returns an enumerable of stock search results.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public interface IStockSearchProvider
    {
        Task<IEnumerable<StockSearchResult>> SearchAsync(string keyword);
    }
}
