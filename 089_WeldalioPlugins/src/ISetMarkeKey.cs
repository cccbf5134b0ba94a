namespace Weldalio.Plugins
{
    /// <summary>
    /// A field board whose fields follow a market key (MarketKeyHelper's keys, or "TrendPlayback"), as the new-watch
    /// plug-in hands its board the key of each security it is given.
    /// </summary>
    public interface ISetMarkeKey
    {
        void SetMarkeKey(string marketKey);
    }
}
