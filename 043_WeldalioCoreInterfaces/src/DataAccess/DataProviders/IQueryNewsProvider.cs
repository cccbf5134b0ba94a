/*
 * Serves news in two async queries: QueryNewsFlash returns a list of flash items from a start id
 * and count, and QueryNewsConfigAsync returns the news configuration for a business and culture.
 */
using System.Threading.Tasks;

using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IQueryNewsProvider
    {
        Task<IQueryNewsFlashResponse> QueryNewsFlash(IQueryNewsFlashParameters parameters);
        Task<IQueryNewsConfigResponse> QueryNewsConfigAsync(IQueryNewsConfigParameters parameters);
    }
}
