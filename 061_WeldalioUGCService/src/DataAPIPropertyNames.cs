namespace Weldalio.Table.BaseModel
{
    /// <summary>
    /// The keys of a data-API column's attributes in the web pages' column objects (DataAPIData),
    /// in the pages' snake_case form (each key is its name).
    /// </summary>
    public static class DataAPIPropertyNames
    {
        public const string data_api_code = "data_api_code";
        public const string related_index_code = "related_index_code";
        public const string win_start_timestamp = "win_start_timestamp";
        public const string currency = "currency";
        public const string data_auth = "data_auth";
        public const string relation_type = "relation_type";
        public const string relation_code = "relation_code";
        public const string level = "level";
        public const string win_size = "win_size";
    }
}
