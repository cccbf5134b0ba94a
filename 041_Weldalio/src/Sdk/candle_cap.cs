namespace Weldalio.Sdk
{
    /// <summary>
    /// The candle chart's display choices that every chart group shares (written from its
    /// callers: the candle series, the candle and trend packs and handlers, the chart groups'
    /// menus). is_show_cap says how many price gaps the candles mark ("true" one, "two_cap" to
    /// "five_cap", anything else none): the saved "show_gap" setting until a menu sets it.
    /// show_rise_type is what futures and options rise against: "pre_settle" (the previous
    /// settlement) or "pre_close" (the previous close, the starting choice).
    /// </summary>
    public static class candle_cap
    {
        private const string show_gap_setting = "function_set/information/show_gap";
        private static string show_cap;

        public static string is_show_cap
        {
            get { return show_cap ?? personal_center.instance.GetValue(show_gap_setting); }
            set { show_cap = value; }
        }

        public static string show_rise_type = "pre_close";
    }
}
