/*
 * Writes a Period property under NodeName as the name returned by PeriodHelper.GetGlobalName, and
 * leaves the entry out when the property is null.
 */
using Weldalio.Core;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Helper;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Weldalio.Serialization.Property
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ProtocolPeriodV4Attribute : Attribute, IProtocolPropertyAttribute
    {
        public ProtocolPeriodV4Attribute(string nodeName, bool isIgnoreNull)
        {
            this.NodeName = nodeName;
            this._isIgnoreNullOrDefault = isIgnoreNull;
        }
        /// <summary>
        /// Without a ParentNodeName, the entry goes at the top level of the root object.
        /// </summary>
        public ProtocolPeriodV4Attribute(string nodeName)
        {
            this.NodeName = nodeName;

        }
        public ProtocolPeriodV4Attribute(string nodeName, string parentNodeName)
        {
            this.NodeName = nodeName;
            this.ParentNodeName = parentNodeName;
        }
        public string ParentNodeName { get; set; }
        public string NodeName { get; set; }
        private bool _isIgnoreNullOrDefault;
        public bool IsIgnoreNullOrDefault(ISerializer obj, PropertyInfo info)
        {
            // Returning true on null means ToJsonElement is reached only with a non-null value.
            return info.GetValue(obj) == null;
        }
        public string ToKeyValueString()
        {
            throw new NotImplementedException();
        }
        public JProperty ToJsonElement(ISerializer obj, PropertyInfo info)
        {
            // A non-null value of any other type yields null instead of an entry.
            if (info.GetValue((obj)) is Period period)
            {
                return new JProperty(NodeName, PeriodHelper.GetGlobalName(period));

            }
            return null;
        }
    }
}
