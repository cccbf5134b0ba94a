/*
 * Creates product instances and keeps the shared login identity for a hosted client, and reports
 * failures as bare category strings such as "unauthorized", "stale_identity" or "not_ready".
 * PrimaryProductState guards every field with one lock and bumps an epoch counter on every
 * identity change, so any epoch a caller captured earlier stops matching. Bind must run once
 * before the login, surface and credential paths can act. The login flow is BeginLogin, then
 * CompleteLogin or FailLogin with the returned attempt number, and later callers pass the
 * post-login epoch read from Snapshot. Identity subscribers are told outside the lock after each
 * change.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel.PrisalinPrimary;
namespace Weldalio.Sdk.ModuleModel.LumiPrimary
{
/// <summary>
/// 创建产品实例，并还原构造时抛出的启动异常。
/// </summary>
internal static class PrimaryProductActivator
{
    internal static object CreateInstance(Type productType)
    {
        try
        {
            // Activator wraps any exception thrown by the constructor in a
            // TargetInvocationException; the filter below unwraps only PrimaryStartupException,
            // and all other failures propagate still wrapped.
            return Activator.CreateInstance(productType);
        }
        catch (TargetInvocationException ex) when (ex.InnerException is PrimaryStartupException)
        {
            // Rethrows the inner startup exception with its original stack trace, so callers see
            // the constructor's failure rather than the reflection wrapper.
            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            // Never reached after Throw(); it lets the catch block end in a throw, as C# requires
            // in a method that returns a value.
            throw;
        }
    }
}
/// <summary>
/// 返回脱敏后的稳定失败类别，不外泄底层异常文本。
/// </summary>
public sealed class PrimaryProductException : Exception
{
    /// <summary>
    /// The category string becomes the exception message, so no underlying exception text is
    /// carried.
    /// </summary>
    public PrimaryProductException(string category) : base(category) { }
}
/// <summary>
/// 只读凭据快照。
/// </summary>
public sealed class PrimaryCredentialSnapshot
{
    public string AccountId { get; set; } = "";
    public long AccountEpoch { get; set; }
    public string Cookie { get; set; } = "";
    public object Business { get; set; }
    public string AvatarUrl { get; set; } = "";
    public string ClientVersion { get; set; } = "";
    /// <summary>命名管道名；未提供时为空串。</summary>
    public string PipeName { get; set; } = "";
}
/// <summary>宿主绑定的产品提供程序，保持原有运行时 Cookie 路径。</summary>
public sealed class PrimaryProductState
{
    /// <summary>
    /// Guards every mutable field below; RequireReady assumes the caller already holds it.
    /// </summary>
    private readonly object gate = new object();
    /// <summary>
    /// Rises on every transition (begin, complete, fail, stop) and never goes down, so an equality
    /// check against it detects any change in between.
    /// </summary>
    private long epoch;
    /// <summary>
    /// Takes one of "login-required", "switching" or "ready".
    /// </summary>
    private string status = "login-required";
    private string account;
    private bool stopped;
    private bool lumiEnabled = true;
    private Func<CancellationToken, Task> showLogin;
    private Func<CancellationToken, Task<long>> createSurface;
    private Func<CancellationToken, Task> hideSurface;
    private Func<string, string> readCookie;
    private Func<string, string> readAvatar;
    private string clientVersion = "";
    /// <summary>身份放弃或重置时通知上层显示退出卡。</summary>
    public event Action IdentityChanged;
    /// <summary>向原生身份变化订阅点广播状态，避免 UI 失去唯一恢复点。</summary>
    private void NotifyIdentityChanged()
    {
        // Each subscriber is invoked separately and its exception is swallowed, so one failing
        // handler cannot stop the rest or break the state change that has already been committed.
        foreach (var subscriber in IdentityChanged?.GetInvocationList() ?? Array.Empty<Delegate>())
        {
            try { ((Action)subscriber)(); }
            catch (Exception) { }
        }
    }
    /// <summary>把既有运行时路径挂到共享身份纪元上。</summary>
    public void Bind(
        Func<CancellationToken, Task> login,
        Func<CancellationToken, Task<long>> surface,
        Func<CancellationToken, Task> hide,
        Func<string, string> credential,
        Func<string, string> avatar = null,
        string clientVersion = "")
    {
        lock (gate)
        {
            // Binding after Stop is reported as a startup failure, not as a product failure.
            if (stopped) throw new PrimaryStartupException("control_not_ready");
            // A non-null showLogin marks the provider as bound, so a second Bind is rejected.
            if (showLogin != null) throw new InvalidOperationException("Product provider already bound");
            showLogin = login ?? throw new ArgumentNullException(nameof(login));
            createSurface = surface ?? throw new ArgumentNullException(nameof(surface));
            hideSurface = hide ?? throw new ArgumentNullException(nameof(hide));
            readCookie = credential ?? throw new ArgumentNullException(nameof(credential));
            readAvatar = avatar;
            this.clientVersion = clientVersion;
        }
    }
    /// <summary>取消旧远端交换，并开启一个全新请求代际。</summary>
    public long BeginLogin()
    {
        long start;
        // Example: with epoch 4, this moves it to 5 and returns 5, which the caller then passes to
        // CompleteLogin or FailLogin.
        lock (gate)
        {
            if (stopped) throw new PrimaryProductException("unauthorized");
            epoch++;
            account = null;
            status = "switching";
            start = epoch;
        }
        NotifyIdentityChanged();
        return start;
    }
    /// <summary>只提交仍是最新请求且已由授权交换证明的身份。</summary>
    public bool CompleteLogin(long attempt, string accountId, bool enableLumi = true)
    {
        lock (gate)
        {
            // Accepts only the attempt just returned by BeginLogin while still switching, with an
            // account id of 1 to 128 characters; a newer BeginLogin or a Stop makes the old
            // attempt fail here.
            if (stopped || attempt != epoch || status != "switching" || string.IsNullOrEmpty(accountId) || accountId.Length > 128)
                return false; // 过期结果直接丢弃。
            // Bumps again so the attempt number never equals the ready epoch: after attempt 5
            // completes, epoch is 6, and GetCredential(5) throws stale_identity while
            // GetCredential(6) succeeds.
            epoch++;
            account = accountId;
            status = "ready";
            // With false, the identity is ready yet RequireReady still throws not_ready.
            lumiEnabled = enableLumi;
        }
        NotifyIdentityChanged();
        return true;
    }
    /// <summary>远端失败时立即失效旧缓存；后续重试使用新代际。</summary>
    public void FailLogin(long attempt)
    {
        lock (gate)
        {
            // Only the epoch is compared and status is not, so a stale attempt is ignored without
            // notifying anyone.
            if (stopped || attempt != epoch) return;
            epoch++;
            account = null;
            status = "login-required";
        }
        NotifyIdentityChanged();
    }
    /// <summary>阻止后续 Show 并失效所有已拿到的凭据。</summary>
    public void Stop()
    {
        lock (gate)
        {
            // Repeat calls return early, so subscribers hear about the stop only once.
            if (stopped) return;
            stopped = true;
            epoch++;
            account = null;
            status = "login-required";
        }
        NotifyIdentityChanged();
    }
    /// <summary>构造只读身份快照。</summary>
    public PrimaryIdentity Snapshot()
    {
        lock (gate) return new PrimaryIdentity {
            AccountEpoch = epoch,
            Status = status,
            AccountId = account,
            LumiEnabled = !lumiEnabled ? (bool?)false : null
        };
    }
    /// <summary>只有固定请求代际的 ready 身份可以继续。</summary>
    private string RequireReady(long expectedEpoch)
    {
        if (stopped)
        {
            // The second argument to Logger.Warning is true in all three branches.
            Weldalio.Core.Protocols.Logger.Warning($"[PrimaryProduct] RequireReady unauthorized: stopped (requested={expectedEpoch}, current={epoch})", true);
            throw new PrimaryProductException("unauthorized");
        }
        if (expectedEpoch != epoch)
        {
            Weldalio.Core.Protocols.Logger.Warning($"[PrimaryProduct] RequireReady stale_identity (requested={expectedEpoch}, current={epoch})", true);
            throw new PrimaryProductException("stale_identity");
        }
        // Even with the current epoch, the call fails unless status is ready, an account is set
        // and Lumi is enabled.
        if (status != "ready" || account == null || !lumiEnabled)
        {
            Weldalio.Core.Protocols.Logger.Warning($"[PrimaryProduct] RequireReady not_ready (status={status}, account={account ?? "null"}, lumiEnabled={lumiEnabled}, requested={expectedEpoch}, current={epoch})", true);
            throw new PrimaryProductException("not_ready");
        }
        return account;
    }
    /// <summary>读取当前纪元的运行时 Cookie。</summary>
    public PrimaryCredentialSnapshot GetCredential(long expectedEpoch)
    {
        lock (gate)
        {
            var owner = RequireReady(expectedEpoch);
            // Runs the bound callbacks while gate is held; before Bind readCookie is null, so the
            // cookie is empty and the call throws not_ready.
            var cookie = readCookie?.Invoke(owner);
            if (string.IsNullOrEmpty(cookie))
            {
                Weldalio.Core.Protocols.Logger.Warning($"[PrimaryProduct] GetCredential not_ready: cookie 为空 (owner={owner}, requested={expectedEpoch})", true);
                throw new PrimaryProductException("not_ready");
            }
            // AccountEpoch equals expectedEpoch, because RequireReady has just checked it;
            // Business and PipeName keep their defaults.
            return new PrimaryCredentialSnapshot {
                AccountId = owner,
                AccountEpoch = epoch,
                Cookie = cookie,
                AvatarUrl = readAvatar?.Invoke(owner) ?? "",
                ClientVersion = clientVersion
            };
        }
    }
    /// <summary>打开属于产品的登录流程。</summary>
    public async Task ShowLoginAsync(CancellationToken token)
    {
        Func<CancellationToken, Task> action;
        lock (gate)
        {
            if (stopped) throw new PrimaryProductException("unauthorized");
            // An already ready identity skips the login flow without calling the callback.
            if (status == "ready") return;
            action = showLogin ?? throw new PrimaryProductException("not_ready");
        }
        // The callback is awaited outside the lock, so gate is not held while login UI runs.
        token.ThrowIfCancellationRequested();
        await action(token).ConfigureAwait(false);
    }
    /// <summary>把全新且当前仍有效的执行面交给宿主。</summary>
    public async Task<long> CreateSurfaceAsync(long expectedEpoch, CancellationToken token)
    {
        Func<CancellationToken, Task<long>> action;
        lock (gate)
        {
            // First check: stop here before the host creates a surface for an identity that is
            // already out of date.
            RequireReady(expectedEpoch);
            action = createSurface ?? throw new PrimaryProductException("not_ready");
        }
        token.ThrowIfCancellationRequested();
        var revision = await action(token).ConfigureAwait(false);
        token.ThrowIfCancellationRequested();
        lock (gate)
        {
            RequireReady(expectedEpoch); // 异步挂载返回后，旧纪元不得读出新修订号。
            // A revision of zero or below counts as a failed mount.
            if (revision <= 0) throw new PrimaryProductException("not_ready");
        }
        return revision;
    }
    /// <summary>在宿主关闭前把客户端从执行面移除，让 bridge 协议自然关闭。</summary>
    public async Task DetachSurfaceAsync(long expectedEpoch, CancellationToken token)
    {
        Func<CancellationToken, Task> action;
        lock (gate)
        {
            // Only the epoch is checked, not readiness, so detaching works in any status as long
            // as no transition happened.
            if (expectedEpoch != epoch) throw new PrimaryProductException("stale_identity");
            action = hideSurface ?? throw new PrimaryProductException("not_ready");
        }
        token.ThrowIfCancellationRequested();
        await action(token).ConfigureAwait(false);
        // The hide callback has already run by now; this only reports that the identity changed
        // while it was running.
        lock (gate) { if (expectedEpoch != epoch) throw new PrimaryProductException("stale_identity"); }
    }
}
}
