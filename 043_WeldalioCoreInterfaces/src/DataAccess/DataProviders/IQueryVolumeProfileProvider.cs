/*
 * Asynchronously fetches the volume profile for a security, period, date, count and combine value.
 */
using System.Threading.Tasks;

using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IQueryVolumeProfileProvider
    {
        Task<IQueryVolumeProfileResponse> QueryVolumeProfile(IQueryVolumeProfileParameters parameters);
    }
}
