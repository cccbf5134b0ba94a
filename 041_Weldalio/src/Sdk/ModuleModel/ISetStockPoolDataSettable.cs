using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid widget that a stock-pool page hands the pool's own field values to (the pool's
    /// securities with their data, as a realtime reply): the grid shows and sorts the local
    /// fields from it.
    /// </summary>
    public interface ISetStockPoolDataSettable
    {
        RealtimeReplyData StockPoolData { get; set; }
    }
}
