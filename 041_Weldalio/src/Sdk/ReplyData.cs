namespace Weldalio.Sdk;

/// <summary>
/// Base type for the data of a request reply.
/// </summary>
public abstract class ReplyData
{
    protected ReplyData() { }
}
