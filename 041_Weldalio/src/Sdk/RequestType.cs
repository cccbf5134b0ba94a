namespace Weldalio.Sdk
{
    /// <summary>
    /// Selects how a request names its target: by block id, by block name, or by market.
    /// </summary>
    public enum RequestType
    {
        ByBlockId = 0,
        ByBlockName = 1,
        ByMarket = 2,
    }
}
