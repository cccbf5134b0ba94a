namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Status codes of a gateway reply head (ResponsePack.Head.StatusCode): 0 is a good reply, as
    /// DataResponseSlot.IsBad reads it.
    /// </summary>
    public static class GmsPackHeadCode
    {
        public const int Ok = 0;
    }
}
