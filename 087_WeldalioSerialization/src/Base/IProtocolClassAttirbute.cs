/*
 * Contract for an attribute that holds a node name, a parent node name and a value, and renders
 * them as a JSON property or as key-value text.
 */
using Newtonsoft.Json.Linq;


namespace Weldalio.Serialization.Base
{
    public interface IProtocolClassAttirbute
    {
        string ParentNodeName { get; set; }
        string NodeName { get; set; }
        string NodeValue { get; set; }
        JProperty ToJsonElement();
        string ToKeyValueString();
    }
}
