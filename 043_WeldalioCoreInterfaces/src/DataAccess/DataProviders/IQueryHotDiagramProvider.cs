/*
 * Asynchronously queries the plate hot diagram for the given parameters and returns an
 * IQueryHotDiagramResponse.
 */
using System.Threading.Tasks;

using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IQueryHotDiagramProvider
    {
        Task<IQueryHotDiagramResponse> QueryPlateHotDiagram(IQueryHotDiagramParameters parameters);
    }
}
