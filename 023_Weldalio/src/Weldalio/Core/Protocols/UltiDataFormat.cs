namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// The keys of a V1 request's text (<see cref="UltiDataSession"/>). Each is
    /// the key the project's other quote requests send for the same value (121's
    /// DataCenterExtension: codelist, field_list, datatype, start, end, date, period, fuquan).
    /// </summary>
    public static class UltiDataFormat
    {
        public static class Security
        {
            /// <summary>The securities as "market(code,code);market(code)".</summary>
            public const string CODE_NAME = "codelist";

            /// <summary>The same code list, sent with a start time.</summary>
            public const string SQUEEZE_FORMAT = "codelist";
        }

        public static class DataTag
        {
            public const string FIELDS = "field_list";

            public const string CANDLE_FIELDS = "datatype";

            public const string BEGIN_TIME = "start";

            public const string END_TIME = "end";

            public const string REQ_DATE = "date";

            public const string PERIOD = "period";

            public const string DATA_TAG = "data_tag";
        }

        public static class Candle
        {
            public const string PERIOD = "period";

            public const string REQUEST_START = "start";

            public const string REQUEST_END = "end";

            public const string RIGHTS_ARGS = "fuquan";
        }
    }
}
