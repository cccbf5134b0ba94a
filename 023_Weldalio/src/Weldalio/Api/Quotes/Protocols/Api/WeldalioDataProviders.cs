/*
 * Holds the data provider instances as settable properties. The query providers start out null
 * until someone assigns them, while DataPoolProvider and HttpProvider default to new
 * WeldalioDataPoolProvider and WeldalioHttpProvider instances.
 */
using Weldalio.Api.Quotes.Protocols.DataAccess;
using Weldalio.Core.Interfaces.DataAccess.DataFetch.DataProviders;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.Api
{ 
    internal class WeldalioDataProviders : IDataProviders
    {
        /// <summary>
        /// These nine provider properties have no initializer, so each stays null until it is
        /// assigned.
        /// </summary>
        public IQueryNewsProvider QueryNewsProvider { get; set; }
        public IQueryHotDiagramProvider QueryHotDiagramProvider { get; set; }
        public IQueryLimitUpperProvider QueryLimitUpperProvider { get; set; }
        public ITelsatixDataProvider TelsatixDataProvider { get; set; }
        public IQueryFinanceDataProvider FinanceDataProvider { get; set; }
        public IQueryKeyRemindersProvider QueryKeyRemindersProvider { get; set; }
        public IQueryVolumeProfileProvider QueryVolumeProfileProvider { get; set; }
        public IQueryCloudMapProvider QueryCloudMapProvider { get; set; }
        public IQueryTradeDateProvider TradeDateProvider { get; set; }

        /// <summary>
        /// A new pool provider is created for each WeldalioDataProviders instance and can be
        /// replaced through the setter.
        /// </summary>
        public IDataPoolProvider DataPoolProvider { get; set; } = new WeldalioDataPoolProvider();


        public IHttpProvider HttpProvider { get; set; } = new WeldalioHttpProvider();
    }
}
