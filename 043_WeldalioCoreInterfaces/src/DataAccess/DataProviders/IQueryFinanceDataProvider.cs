/*
 * Fetches finance data asynchronously; the caller picks the response type T, which must implement
 * IFinanceDataResponse.
 */
using System.Threading.Tasks;

using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IQueryFinanceDataProvider
    {
		Task<T> QueryFinanceData<T>(
			IFinanceDataParameters parameters) where T : IFinanceDataResponse;
    }
}
