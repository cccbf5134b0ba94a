/*
 * Supplies funding requests with a credential read from PrimaryProductState, gated by a
 * caller-supplied control check and by its own disposed flag. Read caches the last credential per
 * account epoch under a lock. An IdentityChanged event from the product drops that cache and
 * forwards an optional callback. Disposal happens either explicitly or when the lifetime token is
 * cancelled; it unsubscribes from the product and clears the cache.
 */
using System;
using System.Threading;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// Lumi 侧资金请求专用 provider。
public sealed class PrimaryCredentialProvider : IDisposable
{
    private readonly PrimaryProductState product;
    private readonly Func<bool> hasControl;
    private readonly object gate = new();
    private readonly CancellationTokenRegistration identitySwap;
    private readonly Action? changed;
    private PrimaryCredentialSnapshot? cached;
    private int disposed;

    public PrimaryCredentialProvider(
        PrimaryProductState product,
        Func<bool> hasControl,
        CancellationToken lifetime,
        Action? onIdentityChanged = null)
    {
        this.product = product ?? throw new ArgumentNullException(nameof(product));
        this.hasControl = hasControl ?? throw new ArgumentNullException(nameof(hasControl));
        changed = onIdentityChanged;
        // Registering Dispose on the lifetime token ties this provider's teardown to cancellation
        // of that token.
        identitySwap = lifetime.Register(Dispose);
        product.IdentityChanged += OnIdentityChanged;
    }

    /// <summary>
    /// Readiness is probed by actually calling GetCredential for the current epoch, so the check
    /// costs a credential fetch.
    /// </summary>
    public bool IsAvailable => !disposedFlags() && hasControl() && IsReady();

    private bool disposedFlags()
    {
        return Volatile.Read(ref disposed) != 0;
    }

    private bool IsReady()
    {
        try
        {
            // Only whether this throws matters; the returned credential is discarded.
            product.GetCredential(product.Snapshot().AccountEpoch);
            return true;
        }
        catch (PrimaryProductException)
        {
            return false;
        }
    }

    private void OnIdentityChanged()
    {
        // Drops the cache so the next Read fetches a credential again, even if the epoch number
        // were unchanged.
        lock (gate) cached = null;
        changed?.Invoke();
    }

    public PrimaryCredentialSnapshot Read()
    {
        if (disposedFlags()) throw new PrimaryProductException("unauthorized");
        var identity = product.Snapshot();
        if (identity.Status != "ready" || !hasControl()) throw new PrimaryProductException("not_ready");
        lock (gate)
        {
            // A cached credential is reused only when its epoch equals the product's current
            // epoch. Example: cached epoch 5, current epoch 6, so GetCredential(6) runs and
            // replaces the cache.
            if (cached != null && cached.AccountEpoch == identity.AccountEpoch) return cached;
            var credential = product.GetCredential(identity.AccountEpoch);
            cached = credential;
            return credential;
        }
    }

    /// 资金轮询用的带版本标记身份读取：账户未就绪或无控制会话时返回 null。
    public (string AccountId, long AccountEpoch)? TryReadIdentity()
    {
        // Returns null for the same conditions under which Read would throw, but never fetches a
        // credential.
        if (disposedFlags()) return null;
        var identity = product.Snapshot();
        if (identity.Status != "ready" || !hasControl()) return null;
        return (identity.AccountId, identity.AccountEpoch);
    }

    public void Dispose()
    {
        // Interlocked.Exchange makes the body run only once, even if the token callback and an
        // explicit call race.
        if (Interlocked.Exchange(ref disposed, 1) != 0) return;
        product.IdentityChanged -= OnIdentityChanged;
        identitySwap.Dispose();
        lock (gate) cached = null;
    }
}
