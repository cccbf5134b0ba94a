using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// <summary>The surface (window) a child instance shows inside the Lumi shell: created and closed on request.</summary>
public interface IPrimarySurfaceProvider
{
    Task<long> CreateAsync(CancellationToken token);

    Task CloseAsync(CancellationToken token);
}
