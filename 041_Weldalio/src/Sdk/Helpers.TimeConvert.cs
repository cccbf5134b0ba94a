using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// From the source security's time zone and daylight saving to the target security's
        /// (exchange time) or, when exchange time is not shown, to the local zone.
        /// </summary>
        public static ConvertTimeArg GetTimeConvertArg(Security sourceSecurity, bool showExchangeTime, Security targetSecurity)
        {
            var service = time_zone_market_info_service.instance;
            return new ConvertTimeArg
            {
                TimeZone = service.get_time_zone(sourceSecurity),
                IsDayLight = service.get_time_daylights(sourceSecurity),
                TimeZoneConvert = showExchangeTime ? service.get_time_zone(targetSecurity) : Weldalio.Widgets.Constants.local_time_zone,
                IsDayLightConvert = showExchangeTime && service.get_time_daylights(targetSecurity)
            };
        }
    }
}
