/*
 * Asynchronously resolves trade-date information from string parameters into an
 * IQueryTradeDateResponse.
 */
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IQueryTradeDateProvider
    {
        Task<IQueryTradeDateResponse> QueryTradeDateAsync(IQueryTradeDateParameters parameters);
    }
}
