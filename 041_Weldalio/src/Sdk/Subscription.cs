/*
 * Base class for a subscription: SendAsync stores the internal push handler and then calls the
 * subclass's OnSubscribe; subclasses implement Cancel.
 */
namespace Weldalio.Sdk;

using Weldalio.Core;

public delegate void InternalSubscriptionPushHandler(PushData data);

public abstract class Subscription
{
    internal InternalSubscriptionPushHandler PushHandler;

    protected abstract void OnSubscribe();

    public abstract void Cancel();

    protected Subscription() { }

    internal void SendAsync(InternalSubscriptionPushHandler push_handler)
    {
        // Stored before OnSubscribe so a subclass can push through it as soon as subscribing
        // starts.
        PushHandler = push_handler;
        OnSubscribe();
    }
}
