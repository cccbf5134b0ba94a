/*
 * Property attribute that writes an int sort direction as a JSON string: 0 becomes ascend, 1
 * becomes descend, and any other value throws. The property is never skipped, and key-value output
 * is unsupported.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Weldalio.Serialization.Property
{

    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolSortDirectAttribute : Attribute, Weldalio.Serialization.Base.IProtocolPropertyAttribute
    {
        private bool _isIgnoreNullOrDefault;
        /// <summary>
        /// Only these two keys are accepted; the lookup in ToJsonElement fails for anything else.
        /// </summary>
        private Dictionary<int, string> _sortDirect = new Dictionary<int, string> { { 0, "ascend" }, { 1, "descend" } };
        public ProtocolSortDirectAttribute(string nodeName, string parentNodeName, bool isIgnoreNull)
        {
            NodeName = nodeName;
            _isIgnoreNullOrDefault = isIgnoreNull;
            ParentNodeName = parentNodeName;
        }
        public ProtocolSortDirectAttribute(string nodeName, string parentNodeName)
        {
            NodeName = nodeName;
            ParentNodeName = parentNodeName;
        }
        /// <summary>
        /// 父节点名
        /// </summary>
        public string ParentNodeName { get; set; }
        public ProtocolSortDirectAttribute(string nodeName)
        {
            NodeName = nodeName;
            // A lone node name defaults the parent node to req.
            ParentNodeName = "req";
        }
        /// <summary>
        /// 子节点名
        /// </summary>
        public string NodeName { get; set; }

        /// <summary>
        /// Always false, so the property is emitted even when the ignore flag was passed in.
        /// </summary>
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            return false;
        }
        public string ToKeyValueString()
        {
            throw new NotSupportedException();
        }

        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            // The boxed value must unbox to int. A null value throws NullReferenceException, and
            // another boxed type throws InvalidCastException.
            int sortValue = (int)info.GetValue(obj);
            if (_sortDirect.TryGetValue(sortValue, out string sort))
            {
                return new JProperty(NodeName, sort);
            }
            else
            {
                // Any int other than 0 or 1, for example 2, ends here.
                throw new IndexOutOfRangeException("ProtocolSortDirectAttribute can't supported the enum!");
            }
        }
    }
}
