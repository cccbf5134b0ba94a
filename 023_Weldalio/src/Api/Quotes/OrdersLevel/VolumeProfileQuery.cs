/*
 * Parameters for a volume profile query on one security; trade period and date are strings, and
 * count and combine are integers that default to 0.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Net.Http;

namespace Api.Quotes.OrdersLevel
{
    class VolumeProfileQuery : IQueryVolumeProfileParameters
    {
        public Security Security { get; set; }

        public string TradePeriod { get; set; }

        public string TradeDate { get; set; }

        public int Count { get; set; }

        public int Combine { get; set; }
    }
}
