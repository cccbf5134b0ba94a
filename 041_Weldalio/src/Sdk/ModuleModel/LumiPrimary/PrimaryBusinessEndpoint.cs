using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// <summary>
/// Plain stand-in for the business pipe the Lumi shell opens to a child instance (the shell is
/// a host program not part of this project). Without a shell no connection is opened: Open
/// answers not_ready, as the runtime does before the provider is bound.
/// </summary>
public sealed class PrimaryBusinessEndpoint : IDisposable
{
    private readonly Func<NamedPipeServerStream, PrimaryBusinessLease, Task> serve;
    private PrimaryBusinessLease lease;

    public PrimaryBusinessEndpoint(PrimaryBootstrap bootstrap, PrimaryProductState product, Func<Process, bool> verify,
        Func<bool> isReady, CancellationToken lifetime, Func<NamedPipeServerStream, PrimaryBusinessLease, Task> serve)
    {
        this.serve = serve;
    }

    public object Open(long epoch, string connection)
    {
        throw new PrimaryProductException("not_ready");
    }

    /// <summary>Ends the lease of the current connection, if one was opened.</summary>
    public void RevokeConnection()
    {
        Interlocked.Exchange(ref lease, null)?.Revoke();
    }

    public void Dispose()
    {
        RevokeConnection();
    }
}

/// <summary>
/// The hold a business connection has on the instance: current until it is revoked (the control
/// session dropped) or its token is cancelled.
/// </summary>
public sealed class PrimaryBusinessLease
{
    private readonly CancellationTokenSource revoked = new CancellationTokenSource();

    public CancellationToken Token => revoked.Token;

    public bool IsCurrent => !revoked.IsCancellationRequested;

    public void RequireCurrent()
    {
        if (!IsCurrent) throw new PrimaryProductException("lease_revoked");
    }

    public void Revoke()
    {
        revoked.Cancel();
    }
}
