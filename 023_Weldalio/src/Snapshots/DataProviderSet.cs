/*
 * Bundles the data providers for the snapshot side into one IDataProviders object; every provider
 * is a settable property, so a caller can swap any of them after construction.
 */
using Api.Quotes.OrdersLevel;
using Weldalio.Core.Interfaces.DataAccess.DataFetch.DataProviders;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;

namespace Snapshots
{
    internal class DataProviderSet : IDataProviders
    {
        public IQueryNewsProvider QueryNewsProvider { get; set; }

        public IQueryHotDiagramProvider QueryHotDiagramProvider { get; set; }

        public IDataPoolProvider DataPoolProvider { get; set; } = new global::Api.Quotes.OrdersLevel.DataPoolProvider();

        public IHttpProvider HttpProvider { get; set; } = new HttpProvider2();
        /// <summary>
        /// Only the data pool and HTTP providers above get defaults; this and every provider below
        /// stays null until a caller assigns one.
        /// </summary>
        public IQueryLimitUpperProvider QueryLimitUpperProvider { get; set; }
        public ITelsatixDataProvider TelsatixDataProvider { get; set; }
        public IQueryFinanceDataProvider FinanceDataProvider { get; set; }
        public IQueryKeyRemindersProvider QueryKeyRemindersProvider { get; set; }
        public IQueryVolumeProfileProvider QueryVolumeProfileProvider { get; set; }
        public IQueryCloudMapProvider QueryCloudMapProvider { get; set; }
        public IQueryTradeDateProvider TradeDateProvider { get; set; }
    }
}
