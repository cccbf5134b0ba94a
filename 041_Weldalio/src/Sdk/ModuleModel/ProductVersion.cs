namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The edition settings of the running product that its widgets read (IProduct.Version).
    /// </summary>
    public class ProductVersion
    {
        /// <summary>
        /// Whether the info bars and trade lists show times in the exchange's time zone: the user's
        /// "exchange local time" setting, which the trade lists read again when settings are applied.
        /// </summary>
        public bool IsInfobarExchangeTimeZoneVisible =>
            personal_center.instance.GetValue("function_set/other_settle/exchange_local_time") == "true";
    }
}
