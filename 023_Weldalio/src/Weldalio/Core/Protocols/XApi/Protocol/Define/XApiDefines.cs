namespace Weldalio.Core.Protocols.XApi.Protocol.Define
{
    // The XApi action types that HdpConfig's `Action` alias names (a handler from an action pack to
    // its result); no file calls a member of them, so they declare none.

    /// <summary>A request pack of an XApi action.</summary>
    public interface IActionBinaryPack
    {
    }

    /// <summary>The item data of an XApi request.</summary>
    public interface IRequestItemData
    {
    }

    /// <summary>The result of an XApi action, carrying its item data.</summary>
    public interface IActionResult<T>
    {
    }
}
