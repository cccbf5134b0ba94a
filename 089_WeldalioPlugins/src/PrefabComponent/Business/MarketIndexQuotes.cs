using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Reponse;

namespace PrefabComponent.Business
{
    /// <summary>
    /// The A-share markets as the market components show them, each by its composite index (the indexes 041's
    /// market-overview tool asks: Shanghai 1A0001, Shenzhen 399001, Beijing 899050), and the realtime request of
    /// their quotes.
    /// </summary>
    public static class MarketIndexQuotes
    {
        public static IReadOnlyList<(string Name, Security Index)> Markets { get; } = new[]
        {
            ("沪", Security.FromString("USHI", "1A0001")),
            ("深", Security.FromString("USZI", "399001")),
            ("京", Security.FromString("USTI", "899050")),
        };

        public static async Task<IQuerySecurityData> RequestAsync(params QuoteField[] fields)
        {
            var parameters = DataCenter.DataAccessor.ParameterFactory.Realtime.Create(Markets.Select(market => market.Index).ToArray(), fields.ToList());
            return await DataCenter.DataAccessor.RequestRealtimeDataAsync(parameters);
        }
    }
}
