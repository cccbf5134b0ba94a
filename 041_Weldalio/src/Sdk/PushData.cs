/*
 * Abstract base for data passed to a Subscription's push handler.
 */
namespace Weldalio.Sdk;

public abstract class PushData
{
    protected PushData() { }
}
