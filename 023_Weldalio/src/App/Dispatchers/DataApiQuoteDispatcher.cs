/*
 * Binds the tick quote dispatcher base to single-tick intraday requests, adding nothing.
 */
namespace App.Dispatchers
{
    internal class DataApiQuoteDispatcher : TickQuoteDispatcher<KlineRequests.SingleTickIntradayRequest>
    {
        public DataApiQuoteDispatcher()
        {
        }
    }
}
