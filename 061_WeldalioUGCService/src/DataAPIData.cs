namespace Weldalio.Table.BaseModel
{
    /// <summary>
    /// A data-API column's source: the index code the table asks the data API for, and the
    /// attributes the web pages give it.
    /// </summary>
    public class DataAPIData
    {
        public string DataAPICode { get; set; }

        public DataAPIAttribute DataAPIAttribute { get; set; }
    }

    /// <summary>
    /// The attributes of a data-API column, as the web pages send them.
    /// </summary>
    public class DataAPIAttribute
    {
        public string RelatedIndexCode { get; set; }

        public string WinStartTimestamp { get; set; }

        public string Currency { get; set; }

        public string DataAuth { get; set; }

        public string RelationType { get; set; }

        public string RelationCode { get; set; }

        public string Level { get; set; }

        public int WinSize { get; set; }
    }
}
