/*
 * Groups one settable instance of each data provider, so a consumer reaches every source through a
 * single object. The sources are the data pool, HTTP, news, hot diagram, limit-up, cloud map,
 * Telsatix, key reminders, volume profile, finance data and trade date. Every property has a
 * setter, so each provider can be assigned or replaced on its own without touching the others.
 */
using Weldalio.Core.Interfaces.DataAccess.DataFetch.DataProviders;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
    public interface IDataProviders
    {
        IDataPoolProvider DataPoolProvider { get; set; }

        IHttpProvider HttpProvider { get; set; }

        IQueryNewsProvider QueryNewsProvider { get; set; }

        IQueryHotDiagramProvider QueryHotDiagramProvider { get; set; }

        IQueryLimitUpperProvider QueryLimitUpperProvider { get; set; }
        IQueryCloudMapProvider QueryCloudMapProvider { get; set; }
        ITelsatixDataProvider TelsatixDataProvider { get; set; }
        IQueryKeyRemindersProvider QueryKeyRemindersProvider { get; set; }
        IQueryVolumeProfileProvider QueryVolumeProfileProvider { get; set; }
        IQueryFinanceDataProvider FinanceDataProvider { get; set; }
        IQueryTradeDateProvider TradeDateProvider { get; set; }
    }
}
