/*
 * Runs the startup session for the Lumi child role. It takes a per-install named mutex, reads a
 * bootstrap from redirected stdin, verifies the parent shell process, and builds a control host
 * that must authenticate before login goes on. Initialize creates the single Current instance.
 * WaitForControlAsync then waits up to LumiAuthenticationWait for authentication, which can arrive
 * only after the login UI reports that it rendered and background verification has started the
 * control listener. State guarded by controlGate moves toward one of three outcomes: authenticated
 * control, fallback to standalone before any authentication, or ownership lost, which stops the
 * product, cancels Lifetime and raises OwnershipLost.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core.Protocols;
using System.Runtime.CompilerServices;
using Weldalio.Sdk.ModuleModel.PrisalinPrimary;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// Lumi 内置 Weldalio 在启动时直接连接主入口的独立控制会话。
public sealed class PrimaryModeRuntime : IDisposable
{
    private static PrimaryModeRuntime? current;
    /// <summary>
    /// Written by Initialize and by the standalone release paths, and read without a lock by the
    /// static IsLumiChild and IsPrisalinChild, hence volatile.
    /// </summary>
    private static volatile PrimaryStartupRole requestedRole;

    private readonly Mutex instanceMutex;
    private readonly CancellationTokenSource lifetime = new();
    private PrimaryControlHost? host;
    private Task? controlTask;
    private Task? verificationTask;
    private Process? monitoredPeer;
    private readonly object controlGate = new();
    /// <summary>
    /// Replaced with a fresh source when an authenticated session disconnects, so waiters that
    /// capture it under controlGate only see the current connection attempt.
    /// </summary>
    private TaskCompletionSource<bool> authenticated = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// Completes true when login reports it rendered and false on dispose or ownership loss;
    /// background verification waits on it.
    /// </summary>
    private readonly TaskCompletionSource<bool> loginRendered = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private PrimaryBootstrap? bootstrap;
    private LumiPeerVerifier? peerVerifier;
    private PrimaryBusinessEndpoint? business;
    private PrimaryCredentialProvider? credentialProvider;
    private volatile bool controlReady, disposed;
    private string? startupFailureReason;
    private bool hasAuthenticated;
    /// <summary>
    /// Set to 1 once by LoseControl. A non-zero value changes ProcessExitCode and fails both
    /// RequireActiveStartup and CanAuthenticate.
    /// </summary>
    private int ownershipLost;
    internal static readonly TimeSpan LumiAuthenticationWait = TimeSpan.FromSeconds(60);

    public static PrimaryModeRuntime Current => current ?? throw new InvalidOperationException("Startup not initialized");
    public static bool IsLumiChild => hasInitialized && requestedRole == PrimaryStartupRole.LumiChild;

    /// <summary>Started as a child of the Prisalin shell, which manages its navigation.</summary>
    public static bool IsPrisalinChild => hasInitialized && requestedRole == PrimaryStartupRole.PrisalinChild;
    private static bool hasInitialized;
    /// <summary>
    /// True before Initialize has run, or while the current runtime is an undisposed Lumi child
    /// that owns the instance mutex.
    /// </summary>
    public static bool CanStartLauncher => !hasInitialized ||
        current != null && current.Role == PrimaryStartupRole.LumiChild && current.HasInstanceOwnership
        && !current.disposed;
    public PrimaryProductState Product { get; } = new();
    public PrimaryStartupRole Role { get; private set; }
    public bool ReleasedToStandalone { get; private set; }
    public bool HasInstanceOwnership { get; }
    public uint ProcessExitCode => Volatile.Read(ref ownershipLost) != 0 ? 21u : 0u;
    public CancellationToken Lifetime => lifetime.Token;
    public event Action? OwnershipLost;

    private PrimaryModeRuntime(PrimaryStartupRole role, string instanceName)
    {
        Role = role;
        // Requests initial ownership of the named mutex. createdNew is false when a mutex of that
        // name already exists, and then this runtime does not own it.
        instanceMutex = new Mutex(true, instanceName, out var createdNew);
        HasInstanceOwnership = createdNew;
    }

    public static string GetInstanceName(string version, string baseDirectory)
    {
        // Normalising to a full, lower-case path with trailing separators trimmed makes different
        // spellings of the same install directory give the same name.
        var normalized = Path.GetFullPath(baseDirectory).TrimEnd('\\', '/').ToLowerInvariant();
        var hash = 14695981039346656037UL;
        // Each character is XORed into the 64-bit hash, which is then multiplied by the fixed
        // prime. The result is formatted as 16 zero-padded hex digits, so version "1.0" yields
        // "1.0_" followed by 16 hex characters.
        foreach (var c in normalized) { hash ^= c; hash *= 1099511628211; }
        return version + "_" + hash.ToString("x16");
    }

    public static PrimaryModeRuntime Initialize(
        string[] args,
        Func<Stream> openInput,
        bool redirected,
        string instanceName,
        string baseDirectory)
    {
        // Only one runtime may exist per process; a second call throws before any static state is
        // touched.
        if (current != null) throw new InvalidOperationException("Startup already initialized");
        PipeLocalDiagnostics.SetProductVersion(instanceName);
        var role = PrimaryBootstrapReader.ParseRequestedRole(args);
        // The role is stored before construction, so the static role properties answer even if
        // initialization later fails.
        requestedRole = role;
        hasInitialized = true;
        var runtime = new PrimaryModeRuntime(role, GetInstanceName(instanceName, baseDirectory));
        try
        {
            // Only the Lumi child role runs the mutex, stdin, bootstrap and peer checks; every
            // other role becomes Current straight away.
            if (role == PrimaryStartupRole.LumiChild)
            {
                if (!runtime.HasInstanceOwnership) throw new PrimaryStartupException("instance_conflict");
                if (!redirected) throw new PrimaryStartupException("private_stdin_required");
                if (Environment.OSVersion.Version < new Version(6, 2))
                    throw new PrimaryStartupException("unsupported_os");
                var input = openInput();
                try
                {
                    // Blocks synchronously, with a 5-second limit on reading the bootstrap. The
                    // input stream is disposed whether or not reading succeeds.
                    runtime.bootstrap = PrimaryBootstrapReader.ReadAsync(
                        input, TimeSpan.FromSeconds(5), runtime.Lifetime).GetAwaiter().GetResult();
                }
                finally
                {
                    input.Dispose();
                }
                var peer = Process.GetProcessById(runtime.bootstrap.ClientPid);
                runtime.monitoredPeer = peer;
                // Reading Handle forces the process handle to be opened at this point.
                _ = peer.Handle;
                var verifier = new LumiPeerVerifier(runtime.bootstrap, baseDirectory);
                runtime.peerVerifier = verifier;
                // CanAuthenticate is already false if the lifetime was cancelled or the runtime
                // was disposed, so that also ends startup as untrusted_shell.
                if (!verifier.VerifyStartupIdentity(peer) || !runtime.CanAuthenticate())
                    throw new PrimaryStartupException("untrusted_shell");
                // 验证通过即进入接管状态；连接句柄此后转交独立后台验证。
                runtime.MonitorPeer(peer);
                // The host gets no surface or capture authority, and UnavailableSurface throws if
                // it is used anyway. Business connections are routed through OpenBusiness, which
                // enforces control readiness.
                runtime.host = new PrimaryControlHost(
                    runtime.bootstrap,
                    verifier.Verify,
                    new UnavailableSurface(),
                    authorizeSurface: false,
                    authorizeCapture: false,
                    product: runtime.Product,
                    hasControl: runtime.CanAuthenticate,
                    openBusiness: (epoch, connection) => runtime.OpenBusiness(epoch, connection));
                // Each verification opens the client process by id again and disposes it
                // afterwards. The listener starts only after login has rendered.
                runtime.StartBackgroundVerification(() =>
                {
                    using var clientProcess = Process.GetProcessById(runtime.bootstrap.ClientPid);
                    return verifier.Verify(clientProcess);
                });
            }
            current = runtime;
            return runtime;
        }
        catch (Exception ex)
        {
            // Any failure disposes the partial runtime, which releases the mutex. Exceptions of
            // other types are wrapped, so callers only ever see PrimaryStartupException.
            runtime.Dispose();
            if (ex is PrimaryStartupException) throw;
            throw new PrimaryStartupException("startup_initialization_failed");
        }
    }

    public async Task<bool> ConfirmLifecycleAsync(string action)
    {
        if (!IsLumiChild || (action != "exit" && action != "switchAccount")) return false;
        // Weldalio 的 exit/switchAccount 同时触发时，真实生命周期按先入先出保留。
        if (Interlocked.CompareExchange(ref lifecycleRequested, 1, 0) != 0) return true;
        // Only the first caller gets here. It asks the host to confirm the action, and a missing
        // host counts as a refusal.
        var ok = host != null && await host.NotifyLifecycleConfirmedAsync(action).ConfigureAwait(false);
        if (!ok)
        {
            // Weldalio 侧已取消：上抢的锁不得挡死随后的退出/切换。
            Interlocked.Exchange(ref lifecycleRequested, 0);
            return false;
        }
        var app = Application.Current;
        // On confirmation the WPF application is shut down asynchronously through its dispatcher
        // rather than on the calling thread.
        app.Dispatcher.BeginInvoke(new Action(() => app.Shutdown()));
        return ok;
    }

    private object OpenBusiness(long epoch, string connection)
    {
        // Business connections are refused after a release to standalone and before control is
        // authenticated. The provider must also have been bound through BindBusiness.
        if (ReleasedToStandalone) throw new PrimaryProductException("not_ready");
        RequireControlBeforeLogin();
        lock (controlGate)
            return (business ?? throw new PrimaryProductException("not_ready")).Open(epoch, connection);
    }

    public void NotifyLoginRendered()
    {
        RequireActiveStartup();
        // Unblocks background verification. Repeated calls are harmless, since TrySetResult
        // completes the source only once.
        if (Role == PrimaryStartupRole.LumiChild) loginRendered.TrySetResult(true);
    }

    /// The launcher binds exactly one business provider.
    public void BindBusiness(Func<NamedPipeServerStream, PrimaryBusinessLease, Task> serve)
    {
        RequireActiveStartup();
        // Needs a successful Lumi child Initialize, because bootstrap and peerVerifier are set
        // only on that path.
        if (Role != PrimaryStartupRole.LumiChild || bootstrap == null || peerVerifier == null)
            throw new PrimaryStartupException("control_not_ready");
        lock (controlGate)
        {
            if (business != null) throw new InvalidOperationException("Business provider already bound");
            // The endpoint's readiness delegate reads controlReady live, so the same endpoint
            // follows disconnects and reconnects without being rebuilt.
            business = new PrimaryBusinessEndpoint(
                bootstrap, Product, peerVerifier.Verify,
                () => controlReady && !disposed && !Lifetime.IsCancellationRequested,
                Lifetime, serve);
        }
    }

    public PrimaryCredentialProvider CredentialProvider
    {
        get
        {
            RequireActiveStartup();
            if (Role != PrimaryStartupRole.LumiChild)
                throw new PrimaryStartupException("control_not_ready");
            lock (controlGate)
            {
                // Created lazily and shared. After a disconnect or a fallback it is disposed and
                // set to null, so the next access builds a fresh provider.
                credentialProvider ??= new PrimaryCredentialProvider(
                    Product,
                    () => controlReady && !disposed && !Lifetime.IsCancellationRequested,
                    Lifetime);
                return credentialProvider;
            }
        }
    }

    public async Task WaitForLoginRenderedAsync()
    {
        RequireActiveStartup();
        if (Role != PrimaryStartupRole.LumiChild) return;
        // A false result means Dispose or LoseControl completed the source before login rendered.
        if (!await loginRendered.Task.ConfigureAwait(false)) throw new PrimaryStartupException("startup_stopped");
        RequireActiveStartup();
    }

    /// 接管状态下关闭窗口时停止 Lumi 启动。
    public void CancelOwnedStartup()
    {
        // For a Lumi child this goes through LoseControl, which only acts after an authentication
        // has succeeded or after a release to standalone.
        if (Role == PrimaryStartupRole.LumiChild) OnControlLost();
    }

    /// <summary>
    /// Holds 0 or 1. ConfirmLifecycleAsync sets it first-come and resets it when the host refuses.
    /// </summary>
    private int lifecycleRequested;

    public bool LifecycleRequested => Volatile.Read(ref lifecycleRequested) != 0;

    public void ReleaseToStandalone()
    {
        lock (controlGate)
        {
            // Throws unless a Lumi child already holds authenticated control, so a release only
            // happens from an active, verified session.
            RequireControlBeforeLogin();
            if (Role != PrimaryStartupRole.LumiChild) return;
            // 本次启动已启用 Lumi 时不得静默降级为独立运行。
            if (LumiSystemSupport.IsLumiEnabledAtStartup())
                throw new InvalidOperationException("Lumi is enabled for this launch");
            // Once this flag is set, OpenBusiness refuses connections and LoseControl only tears
            // down the control objects while keeping the UI alive.
            ReleasedToStandalone = true;
            Role = PrimaryStartupRole.StandaloneWeldalio;
            requestedRole = PrimaryStartupRole.StandaloneWeldalio;
        }
    }

    private void MonitorPeer(Process peer)
    {
        monitoredPeer = peer;
        peer.Exited += OnPeerExited;
        peer.EnableRaisingEvents = true;
        // Checked after subscribing, so an exit that happened before events were enabled still
        // reaches OnControlLost.
        if (peer.HasExited) OnControlLost();
        RequireActiveStartup();
    }

    private void OnPeerExited(object? sender, EventArgs args) => OnControlLost();

    internal IntPtr GetShellMainWindowHandle()
    {
        lock (controlGate)
        {
            // Returns IntPtr.Zero whenever there is no authenticated Lumi shell. Process errors
            // during the refresh are mapped to zero as well.
            if (disposed || !controlReady || Role != PrimaryStartupRole.LumiChild || monitoredPeer is null)
                return IntPtr.Zero;
            try
            {
                if (monitoredPeer.HasExited) return IntPtr.Zero;
                // Refresh drops cached process information, so MainWindowHandle reflects the
                // shell's current main window.
                monitoredPeer.Refresh();
                return monitoredPeer.MainWindowHandle;
            }
            catch (InvalidOperationException) { return IntPtr.Zero; }
            catch (Win32Exception) { return IntPtr.Zero; }
        }
    }

    /// 会话验证与登录 UI 加载并行进行。
    public async Task WaitForControlAsync(CancellationToken token)
    {
        RequireActiveStartup();
        token.ThrowIfCancellationRequested();
        if (Role != PrimaryStartupRole.LumiChild) return;
        // Marks login as rendered at this point, so background verification runs in parallel with
        // the wait below.
        NotifyLoginRendered();
        // No Weldalio/API action may launch before the Lumi control session is connected and verified.
        Task<bool> authentication;
        // Captured under the lock because OnControlDisconnected may replace the source.
        lock (controlGate) { authentication = authenticated.Task; }
        var cancelled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Cancellation completes a separate task so WhenAny returns promptly;
        // ThrowIfCancellationRequested below then raises OperationCanceledException.
        using var registration = token.Register(() => cancelled.TrySetResult(false));
        var waited = await Task.WhenAny(
            authentication,
            cancelled.Task,
            Task.Delay(LumiAuthenticationWait, token)).ConfigureAwait(false);
        token.ThrowIfCancellationRequested();
        // A timeout or a false authentication result leads to fallback, unless controlReady was
        // set in the meantime. Example: no result within 60 seconds gives reason
        // authentication_timeout, while an authentication task that completed false gives
        // control_lost.
        if (waited != authentication || !await authentication.ConfigureAwait(false))
            lock (controlGate)
            {
                if (!controlReady)
                {
                    var reason = waited == authentication ? "control_lost" : "authentication_timeout";
                    // Fallback is refused once any authentication succeeded, ownership was lost or
                    // the runtime was disposed, and startup then fails.
                    if (!TryFallBackToStandalone(reason))
                        throw new PrimaryStartupException("control_not_authenticated");
                }
            }
        // 启动等待阶段可能已回退为独立 Weldalio。
        if (ReleasedToStandalone) return;
        // For a runtime that is still a Lumi child, this confirms that OnAuthenticated set
        // controlReady.
        RequireControlBeforeLogin();
    }

    private void StartBackgroundVerification(Func<bool> verify)
    {
        // Background verification may only be started once per runtime.
        if (verificationTask != null) throw new PrimaryStartupException("control_already_initialized");
        verificationTask = Task.Run(async () =>
        {
            try
            {
                // Waits for the login UI. If login completes false or the runtime can no longer
                // authenticate, verification ends without touching control state.
                if (!await loginRendered.Task.ConfigureAwait(false) || !CanAuthenticate()) return;
                // CanAuthenticate is checked again after verify, since the runtime may have been
                // disposed or released while verify ran.
                if (!verify() || !CanAuthenticate()) { OnControlLost(); return; }
                StartControlListener();
            }
            catch (Exception) { OnControlLost(); }
        });
    }

    public void StartControlBeforeLogin()
    {
        RequireActiveStartup();
        if (Role != PrimaryStartupRole.LumiChild) return;
        if (host is null || controlTask == null) throw new PrimaryStartupException("control_not_initialized");
        // Blocks the calling thread until the authentication source completes.
        if (!authenticated.Task.GetAwaiter().GetResult())
            throw new PrimaryStartupException("control_not_authenticated");
        RequireControlBeforeLogin();
    }

    private void StartControlListener()
    {
        lock (controlGate)
        {
            if (host is null || controlTask != null) throw new PrimaryStartupException("control_not_initialized");
            RequireActiveStartup();
            // The handlers are attached before RunAsync starts, so no Authenticated or
            // Disconnected event raised by the loop is missed.
            host.Authenticated += OnAuthenticated;
            host.Disconnected += OnControlDisconnected;
            controlTask = Task.Run(host.RunAsync);
            // Whenever the host loop ends, for any reason, control is treated as lost. Reading
            // task.Exception marks a fault as observed.
            controlTask.ContinueWith(task =>
            {
                OnControlLost();
                if (task.IsFaulted) _ = task.Exception;
            }, TaskScheduler.Default);
        }
    }

    /// <summary>
    /// This gate applies both before verification and on each Authenticated event; any single
    /// condition stops a session from becoming ready.
    /// </summary>
    private bool CanAuthenticate() =>
        !disposed && !ReleasedToStandalone && !LifecycleRequested && !Lifetime.IsCancellationRequested
        && Volatile.Read(ref ownershipLost) == 0;

    private void OnAuthenticated()
    {
        lock (controlGate)
        {
            // An authentication that arrives after the runtime can no longer accept it is treated
            // as a loss instead of as readiness.
            if (CanAuthenticate())
            {
                controlReady = true;
                hasAuthenticated = true;
                authenticated.TrySetResult(true);
                return;
            }
        }
        OnControlLost();
    }

    public void RequireActiveStartup()
    {
        // Unlike RequireControlBeforeLogin, this does not need authentication, only a live runtime
        // that still owns its session.
        if (disposed || Lifetime.IsCancellationRequested || Volatile.Read(ref ownershipLost) != 0)
        {
            Logger.Error("RequireActiveStartup PrimaryStartupException control_not_ready", true);
            throw new PrimaryStartupException("control_not_ready");
        }
    }

    public void RequireControlBeforeLogin()
    {
        // Non-Lumi roles, including a runtime released to standalone, pass this check as long as
        // the runtime is alive.
        if (disposed || Lifetime.IsCancellationRequested || (Role == PrimaryStartupRole.LumiChild && !controlReady))
        {
            Logger.Error("RequireControlBeforeLogin PrimaryStartupException control_not_ready", true);
            throw new PrimaryStartupException("control_not_ready");
        }
    }

    private void OnControlLost() => LoseControl();

    private void OnControlDisconnected()
    {
        PrimaryBusinessEndpoint? revoked = null;
        PrimaryCredentialProvider? revokedCredentials = null;
        bool doomed;
        lock (controlGate)
        {
            // A disconnect after a standalone release or while an exit or account switch is
            // pending is final. Otherwise the runtime waits for an authenticated reconnect.
            doomed = ReleasedToStandalone || LifecycleRequested;
            if (!doomed)
            {
                if (controlReady)  // 旧连接断开后，需重新通过验证
                    authenticated = new TaskCompletionSource<bool>(
                        TaskCreationOptions.RunContinuationsAsynchronously);
                controlReady = false;
                revoked = business; // 保留单例，仅撤销当前连接
                revokedCredentials = credentialProvider;
                credentialProvider = null;
            }
        }
        if (doomed) { LoseControl(); return; }
        // Revocation and disposal run outside the lock, after the state change has been made.
        revoked?.RevokeConnection();
        revokedCredentials?.Dispose();
        Logger.Info("[PrimaryControl] Pipe disconnected; waiting for authenticated reconnect", true);
    }

    private void LoseControl()
    {
        lock (controlGate)
        {
            // Standalone continuation: the child owns no Lumi shell, so keep the UI alive.
            if (ReleasedToStandalone)
            {
                controlReady = false;
                host?.Dispose();
                business?.Dispose();
                credentialProvider?.Dispose();
                return;
            }
            // Before the first authentication a loss is not escalated, which leaves that case to
            // the standalone fallback; a disposed runtime has already been cleaned up.
            if (!hasAuthenticated || disposed) return;
            // The exchange makes the teardown below run only once, even if several loss signals
            // arrive together.
            if (Interlocked.Exchange(ref ownershipLost, 1) != 0) return;
            controlReady = false;
            loginRendered.TrySetResult(false);
            authenticated.TrySetResult(false);
        }
        // Stopping the product, stopping control and raising callbacks all run outside
        // controlGate.
        Product.Stop();
        StopControl();
        // Each OwnershipLost subscriber is invoked separately and its exceptions are swallowed, so
        // one failing handler does not stop the rest.
        foreach (Action callback in OwnershipLost?.GetInvocationList() ?? Array.Empty<Delegate>())
            try { callback(); }
            catch (Exception) { }
    }

    private bool TryFallBackToStandalone(string reason)
    {
        // Only a Lumi child that never authenticated may fall back. Its caller holds controlGate.
        if (disposed || hasAuthenticated || Volatile.Read(ref ownershipLost) != 0 || Role != PrimaryStartupRole.LumiChild)
            return false;
        startupFailureReason = reason;
        ReleasedToStandalone = true;
        Role = PrimaryStartupRole.StandaloneWeldalio;
        requestedRole = PrimaryStartupRole.StandaloneWeldalio;
        controlReady = false;
        // Completes the authentication source with false, which releases anything still blocked on
        // it.
        authenticated.TrySetResult(false);
        host?.Dispose();
        business?.Dispose();
        credentialProvider?.Dispose();
        credentialProvider = null;
        Logger.Warning($"[PrimaryStartup] Lumi unavailable before login ({reason}), continuing standalone", true);
        return true;
    }

    private void StopControl()
    {
        credentialProvider?.Dispose();
        credentialProvider = null;
        business?.Dispose();
        // Cancelling the lifetime also runs the Dispose registered by any remaining credential
        // provider, and it makes every readiness delegate built on Lifetime report false.
        try { lifetime.Cancel(); }
        catch (AggregateException) { }
        try { host?.Dispose(); }
        catch (AggregateException) { }
    }

    internal static readonly TimeSpan LoginClosedNotifyWait = TimeSpan.FromSeconds(5);

    /// 登录窗口关闭时，请求 Weldalio 发起受守路径退出，而不是杀进程。
    public bool NotifyLoginClosed()
    {
        if (!IsLumiChild) return false;
        try
        {
            var requested = Task.Run(async () =>
            {
                // If login already rendered but control is not ready yet, waits up to
                // LoginClosedNotifyWait for authentication before deciding.
                if (!controlReady && loginRendered.Task.IsCompleted)
                    await Task.WhenAny(authenticated.Task,
                        Task.Delay(LoginClosedNotifyWait)).ConfigureAwait(false);
                return controlReady && await ConfirmLifecycleAsync("exit").ConfigureAwait(false);
            }).GetAwaiter().GetResult();
            Logger.Info($"[PrimaryStartup] Login closed, Lumi exit {(requested ? "requested" : "not requested (no control session)")}", true);
            return requested;
        }
        catch (Exception ex)
        {
            Logger.Error($"[PrimaryStartup] Login closed, Lumi exit request failed: {ex.GetType().Name}", true);
            return false;
        }
    }

    public void Dispose()
    {
        lock (controlGate)
        {
            // The flags are set under the lock, so racing calls to LoseControl or
            // TryFallBackToStandalone see disposed and return early.
            if (disposed) return;
            disposed = true;
            controlReady = false;
            loginRendered.TrySetResult(false);
            authenticated.TrySetResult(false);
        }
        Product.Stop();
        StopControl();
        if (monitoredPeer != null)
        {
            monitoredPeer.Exited -= OnPeerExited;
            monitoredPeer.Dispose();
            monitoredPeer = null;
        }
        // Overwrites the bootstrap's reference to the secret with an empty string.
        if (bootstrap != null) bootstrap.Secret = "";
        // Gives the host loop up to two seconds to end after the host was disposed; a timeout is
        // ignored.
        if (controlTask != null)
            try { controlTask.Wait(TimeSpan.FromSeconds(2)); }
            catch (AggregateException) { }
        // Only a runtime that acquired the mutex at construction releases it; every runtime
        // disposes its handle.
        if (HasInstanceOwnership) instanceMutex.ReleaseMutex();
        instanceMutex.Dispose();
        if (current == this) current = null;
    }

    /// <summary>
    /// Surface stub handed to a host whose surfaces are not authorized; both methods throw
    /// NotSupportedException.
    /// </summary>
    private sealed class UnavailableSurface : IPrimarySurfaceProvider
    {
        public Task<long> CreateAsync(CancellationToken token) => throw new NotSupportedException();
        public Task CloseAsync(CancellationToken token) => throw new NotSupportedException();
    }
}
