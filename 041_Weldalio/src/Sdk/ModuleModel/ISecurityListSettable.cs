using Weldalio.Sdk.FuturePro;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A security list told which kind of watch list it shows (the futures or the stock favourites).
    /// </summary>
    public interface ISecurityListSettable
    {
        WatchListType CurrentWatchListType { get; set; }
    }
}
