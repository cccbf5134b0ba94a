/*
 * XML-serializable request with a "local" element holding the query id, plus the element names a
 * reply uses.
 */
using System.Xml.Serialization;

namespace Product.B2B
{
    public class XDRequest
    {
        [XmlElement("local")]
        public Local Local { get; set; } = new Local();
    }

    public class Local
    {
        [XmlElement("query_id")]
        public int QueryId { get; set; }
    }

    public class XDRequestConst
    {
        public const string LOCAL = "local";
        public const string QUERY_ID = "query_id";
        /// <summary>
        /// Name of the reply element that carries the payload.
        /// </summary>
        public const string DATA = "data";
    }
}
