/*
 * Asynchronously fetches limit-up statistics for an optional date and filter list, returning an
 * IQueryLimitUpperResponse.
 */
using System.Threading.Tasks;

using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IQueryLimitUpperProvider
    {
        Task<IQueryLimitUpperResponse> QueryLimitUpperInfoAsync(IQueryLimitUpperParameters parameters);
    }
}
