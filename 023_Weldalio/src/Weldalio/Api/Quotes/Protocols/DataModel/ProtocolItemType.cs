namespace Weldalio.Api.Quotes.Protocols.DataModel
{
    /// <summary>
    /// Parent node names of the V4 request JSON that request models put their fields under.
    /// </summary>
    public static class ProtocolItemType
    {
        public const string ValueReq = "req";
    }
}
