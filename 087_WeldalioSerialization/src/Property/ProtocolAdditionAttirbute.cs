/*
 * Class-level attribute that adds a fixed name/value string pair to the JSON tree inside the
 * root's ParentNodeName object, which the type's root attribute must already provide.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ProtocolAdditionAttirbute : Attribute, IProtocolClassAttirbute
    {
        public string NodeName { get; set; }
        public string NodeValue { get; set; }
        public string ParentNodeName { get; set; }
        public ProtocolAdditionAttirbute(string nodeName, string nodeValue, string parentNodeName)
        {
            NodeName = nodeName;
            NodeValue = nodeValue;
            ParentNodeName = parentNodeName;
        }
        public JProperty ToJsonElement()
        {
            return new JProperty(NodeName, NodeValue);
        }

        public string ToKeyValueString()
        {
            // For example, NodeName "type" and NodeValue "1" give "type=1".
            return NodeName + "=" + NodeValue;
        }
    }
}
