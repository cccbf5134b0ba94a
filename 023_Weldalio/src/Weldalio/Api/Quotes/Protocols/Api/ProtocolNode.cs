/*
 * Describes one registered protocol entry for XML serialization, where service, tag and convertor
 * are read from attributes of the same names rather than from child elements.
 */
using System.Xml.Serialization;
using Weldalio.Core.DataModel;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// When XML is deserialized, a missing attribute leaves its property null.
    /// </summary>
    public class ProtocolNode
    {
        /// <summary> 
        /// 注册服务类型
        /// </summary>
        [XmlAttribute("Service")]
        public string Service { get; set; }

        /// <summary>
        /// 注册服务唯一英文标识
        /// </summary>
        [XmlAttribute("Tag")]
        public string Tag { get; set; }

        /// <summary>
        /// 数据编码协议
        /// </summary>
        [XmlAttribute("Convertor")]
        public string Convertor { get; set; }
    }
}
