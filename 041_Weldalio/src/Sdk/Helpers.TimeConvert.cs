using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// From the source security's time zone and daylight saving to the target security's
        /// (exchange time) or, when exchange time is not shown, to the local zone.
        /// </summary>
        public static ConvertTimeArg GetTimeConvertArg(this Security sourceSecurity, bool showExchangeTime, Security targetSecurity)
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

        /// <summary>A time as the packed minute the quote protocol uses (minute, hour, day, month, years since 1900).</summary>
        public static long to_garvitia_time(this System.DateTime time)
        {
            return Weldalio.Core.Protocols.GarvitiaMinuteTime.EncodeGarvitiaTime(time);
        }

        /// <summary>A packed protocol minute read back as a time.</summary>
        public static System.DateTime from_garvitia_time(long packed)
        {
            return Weldalio.Core.Protocols.GarvitiaMinuteTime.GarvitiaTimeToUnixDateTime((int)packed);
        }
    }
}
