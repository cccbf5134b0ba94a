using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// <summary>
/// Plain stand-in for the control session with the Lumi shell, a host program that is not part
/// of this project. It holds what the runtime hands it;
/// with no shell to answer, RunAsync ends at once without authenticating, Disconnected is raised,
/// and no lifecycle change is confirmed, so the runtime falls back as it does on a lost shell.
/// </summary>
public sealed class PrimaryControlHost : IDisposable
{
    private readonly PrimaryBootstrap bootstrap;
    private readonly Func<Process, bool> verify;
    private readonly Func<long, string, object> openBusiness;
    private bool disposed;

    public PrimaryControlHost(PrimaryBootstrap bootstrap, Func<Process, bool> verify, IPrimarySurfaceProvider surface,
        bool authorizeSurface, bool authorizeCapture, PrimaryProductState product, Func<bool> hasControl,
        Func<long, string, object> openBusiness)
    {
        this.bootstrap = bootstrap;
        this.verify = verify;
        this.openBusiness = openBusiness;
    }

    public event Action Authenticated;

    public event Action Disconnected;

    public Task RunAsync()
    {
        if (!disposed)
        {
            Disconnected?.Invoke();
        }
        return Task.CompletedTask;
    }

    public Task<bool> NotifyLifecycleConfirmedAsync(string action)
    {
        return Task.FromResult(false);
    }

    public void Dispose()
    {
        disposed = true;
    }
}
