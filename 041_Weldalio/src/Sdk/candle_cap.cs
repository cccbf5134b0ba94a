namespace Weldalio.Sdk
{
    /// <summary>
    /// The chart display choices that every chart reads without an instance: which price gaps the
    /// candle series marks (is_show_cap: "false", "true", "two_cap" ... "five_cap") and what a
    /// rise is measured from (show_rise_type: "pre_close" or, for options, "pre_settle"). Both
    /// start from the user's saved settings; the settings panel and the rise-type menu set them
    /// when the user changes them.
    /// </summary>
    public static class candle_cap
    {
        public static string is_show_cap = personal_center.instance.GetValue("function_set/information/show_gap");

        public static string show_rise_type = personal_center.instance.GetValue("function_set/information/rise_type");
    }
}
