namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// How a full-screen navigation entry's grid gets its securities (BarInformation.requestmode):
    /// a local list, the V2, multi-V2 or V3 requests, an index's members, or an iwencai query. No
    /// file gives the numbers (in order of the navigation bar's first use, from 0).
    /// </summary>
    public enum RequestMode
    {
        Local,
        V2,
        V3,
        HttpIwencai,
        Index,
        MultiV2,
    }
}
