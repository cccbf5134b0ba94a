/*
 * XML-serializable request whose root holds a "local" element carrying the query id, with element
 * names taken from XDRequestConst.
 */
using System.Xml.Serialization;

namespace Product.B2B
{
    public class XDRequest
    {
        [XmlElement(XDRequestConst.LOCAL)]
        public Local Local { get; set; } = new Local();
    }

    public class Local
    {
        [XmlElement(XDRequestConst.QUERY_ID)]
        public int QueryId { get; set; }
    }
}
