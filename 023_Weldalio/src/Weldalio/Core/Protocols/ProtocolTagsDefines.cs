namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The server tag of the V1 (legacy) quote sessions, which a V1 subscription names as its
    /// ServerTag and DataSessionRouter matches against each V1 session's ServiceTags (the Tags of
    /// the QuoteV1 EndPoint in workspace\datacenter.xml), as ProtocolV2/V4TagsDefines do for theirs.
    /// </summary>
    public static class ProtocolTagsDefines
    {
        public const string UniversalHq = "UniversalHq";
    }
}
