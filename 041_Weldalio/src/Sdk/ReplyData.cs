namespace Weldalio.Sdk;

/// <summary>
/// Base type for the data of a request reply: the SDK's replies are the core's (Weldalio.Core.ReplyData).
/// </summary>
public abstract class ReplyData : Weldalio.Core.ReplyData
{
    protected ReplyData() { }
}
