/*
 * Keeps a string status value and fills a per-security cache of today's time info, requesting it
 * from the data center only when nothing is stored yet.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using static Weldalio.Sdk.time_zone_market_info_service;

namespace Weldalio.Widgets
{
    public class MarketOpenOrClosedModel
    {

        private string _marketOpenClosed;
        public string MarketOpenClosed
        {
            get
            {
                return _marketOpenClosed;
            }
            set
            {
                _marketOpenClosed = value;
            }
        }






        private async void getTimeAsync(Security sesstion_security)
        {

            // A null or empty cached session means no data yet; any non-empty value skips the
            // request.
            if (string.IsNullOrEmpty(instance.GetSession(sesstion_security)))
            {
                var txt = (await Sdk.NewProtocol.DataCenter.RequestTodayTimeInfoV2(sesstion_security)).AsString();
                // Stores the awaited reply's string form under the same security.
                instance.SaveData(sesstion_security, txt);
            }
        }

    }
}
