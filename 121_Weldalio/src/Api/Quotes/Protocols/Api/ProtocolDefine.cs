/*
 * Holds the string keys the protocol layer shares: version tags, a data-type key and HTTP header
 * names. It also holds ProtocolNode, whose three string properties are filled from XML attributes
 * of the same names.
 */
using System.Xml.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// 协议定义，可以根据协议所有版本服务器地址
    /// </summary>
    public static class ProtocolDefine
    {
        public static string V4 = "V4";
        public static string V3 = "V3";
        public static string V2 = "V2";
        /// <summary>
        /// 数据的类型
        /// </summary>
        public static string Market = "Market";
        /// <summary>
        /// format HttpHeader Definition
        /// </summary>
        public static string RequestID = "RequestID";
        /// <summary>
        /// Header name for the context identifier, used alongside RequestID and TraceId.
        /// </summary>
        public static string ContextId = "ContextId";
        /// <summary>
        /// TraceId用于追踪请求的链路信息，通常包含请求的唯一标识符和相关的上下文信息
        /// 这对于分布式系统中跟踪请求的流程和调试问题非常有用
        /// </summary>
        public static string TraceId = "TraceId";
    }

    /// <summary>
    /// 协议产生的节点
    /// </summary> 
    public class ProtocolNode
    {
        /// <summary>
        /// XmlAttribute makes XmlSerializer read and write Service as an attribute rather than a
        /// child element, and Tag and Convertor work the same way.
        /// </summary>
        [XmlAttribute("Service")]
        public string Service { get; set; }

        [XmlAttribute("Tag")]
        public string Tag { get; set; }

        [XmlAttribute("Convertor")]
        public string Convertor { get; set; }
    }
}
