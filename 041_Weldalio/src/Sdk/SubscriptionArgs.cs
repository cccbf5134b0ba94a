/*
 * Abstract subscription arguments: IsBad reports invalid input, MakeSubscription creates the
 * subscription, and MakeSubscriptor builds a Subscriptor around it.
 */
namespace Weldalio.Sdk;

using Weldalio.Core;

public abstract class SubscriptionArgs : IVerifyable
{
    public abstract bool IsBad { get; }

    public abstract string subscrib_info { get; }

    internal abstract Subscription MakeSubscription();
    internal abstract Subscriptor MakeSubscriptor(Subscription impl);

    protected SubscriptionArgs() { }
}
