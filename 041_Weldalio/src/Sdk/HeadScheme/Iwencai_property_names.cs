namespace Weldalio.Sdk.HeadScheme
{
    /// <summary>
    /// The attribute names under which a header scheme's XML keeps an iwencai column's properties
    /// (each the name of the IwencaiField property it holds, as the web pages' field keys are).
    /// </summary>
    public static class Iwencai_property_names
    {
        public const string index_name = "index_name";
        public const string show_name = "show_name";
        public const string timestamp = "timestamp";
        public const string index = "index";
        public const string unit = "unit";
        public const string tracesource_flag = "tracesource_flag";
        public const string type = "type";
        public const string Scheme = "Scheme";
        public const string Option = "option";
        public const string iwc_field = "iwc_field";
    }
}
