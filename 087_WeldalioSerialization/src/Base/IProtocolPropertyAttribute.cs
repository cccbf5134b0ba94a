/*
 * Contract for per-property attributes: given the object and its reflected property, an
 * implementation decides whether to skip the property and turns its value into a JSON property.
 */
using System.Reflection;
using Newtonsoft.Json.Linq;


namespace Weldalio.Serialization.Base
{
    public interface IProtocolPropertyAttribute
    {
        /// <summary>
        /// 父节点名
        /// </summary>
        string ParentNodeName { get; set; }
        /// <summary>
        /// 子节点名
        /// </summary>
        string NodeName { get; set; }

        bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info);
        JProperty ToJsonElement(ISerializer obj, PropertyInfo info);
        /// <summary>
        /// The implementations shown here throw NotSupportedException, so only JSON output is
        /// produced.
        /// </summary>
        string ToKeyValueString();
    }
}
