using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// ConvertTimeArgBuilder
    /// </summary>
    public static class ConvertTimeArgBuilder
    {
        /// <summary>
        /// Sets the source time zone and daylight flag from the security's registered values, with
        /// the defaults when none is registered.
        /// </summary>
        public static ConvertTimeArg From(this ConvertTimeArg args, Security security)
        {
            args.TimeZone = PublicDictionary.instance.get_time_zone(security);
            args.IsDayLight = PublicDictionary.instance.get_time_daylights(security);
            return args;
        }

        /// <summary>
        /// Sets the target zone and daylight flag the same way, leaving the source untouched, so
        /// From and To can be chained in either order.
        /// </summary>
        public static ConvertTimeArg To(this ConvertTimeArg args, Security security)
        {
            args.TimeZoneConvert = PublicDictionary.instance.get_time_zone(security);
            args.IsDayLightConvert = PublicDictionary.instance.get_time_daylights(security);
            return args;
        }

        /// <summary>
        /// UTC as source: offset 0 and no daylight saving.
        /// </summary>
        public static ConvertTimeArg FromUTC(this ConvertTimeArg args)
        {
            args.TimeZone = 0;
            args.IsDayLight = false;
            return args;
        }

        public static ConvertTimeArg ToUTC(this ConvertTimeArg args)
        {
            args.TimeZoneConvert = 0;
            args.IsDayLightConvert = false;
            return args;
        }
    }
}
