using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// A security's trading hours as the quote server gives them: its today time info, asked for
    /// once a security (as the market time manager does) and kept by the time zone service.
    /// </summary>
    public static class TradeTimeServer
    {
        /// <summary>
        /// The security's trading sessions; empty when the quote server gives none.
        /// </summary>
        public static async Task<TradeTimeSpanCollection> GetTradeTimeFromQuote(Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return new TradeTimeSpanCollection();
            }

            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(security)))
            {
                var result = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(security);
                if (!result.IsBad)
                {
                    time_zone_market_info_service.instance.SaveData(security, result.AsString());
                }
            }
            return time_zone_market_info_service.instance.GetTradeTime(security);
        }
    }
}
