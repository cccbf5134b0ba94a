/*
 * Contract for handling a CopyDataMessage asynchronously, returning a Task the caller can await.
 */
using System.Threading.Tasks;

namespace Product.Voyager.Trade.Legacy
{
    interface IBatchProtocolHandler
    {
        Task ProcessBatchAsync(CopyDataMessage context);
    }
}
