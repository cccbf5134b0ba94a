/*
 * Asynchronously fetches cloud map information for the given parameters and returns it as an
 * IQueryCloudMapResponse.
 */
using System.Threading.Tasks;

using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IQueryCloudMapProvider
    {
		Task<IQueryCloudMapResponse> QueryCloudMapInfoAsync(
			IQueryCloudMapParameters parameters);
    }
}
