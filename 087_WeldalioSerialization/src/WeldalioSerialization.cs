/*
 * Turns attributed ISerializer objects into JSON. ToSerializer reads the type's ProtocolAttribute,
 * and GetSerializerString chooses a builder by protocol name. Both builders make the tree in three
 * ordered steps: the root attribute supplies the starting JObject, class attributes add fixed
 * entries inside named parent objects, and ParseAddProperties lets each property attribute skip
 * its value or choose where it goes. The root comes first because later steps can only add into
 * objects it created. Property attributes call GetJObject back to render nested models.
 */
using Weldalio.Serialization.Base;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Weldalio.Serialization
{
    public static class WeldalioSerialization
    {
        private static string _v4Protocol = "V4";
        private static string _TelsatixProtocol = "Telsatix";
        private static string GetSerializerV4String(ISerializer serializerData)
        {
            // The V4 string is GetJObject's tree rendered by JToken.ToString(), which indents the
            // output.
            return GetJObject(serializerData).ToString();
        }
        /// <summary>
        /// Telsatix output builds the tree the same way as GetJObject; only the rendering path
        /// differs.
        /// </summary>
        private static string GetSerializerTelsatixString(ISerializer serializerData)
        {
            var job = new JObject();

            var objs = serializerData.GetType().GetCustomAttributes(typeof(IProtocolJsonRootAttribute), true);
            if (!objs.Any())
            {
                throw new InvalidOperationException("please Add a IProtocolJsonRootAttribute!");
            }
            // If several root attributes are present, only the first one returned by reflection is
            // used.
            var rootAttribute = objs.First() as IProtocolJsonRootAttribute;
            if (rootAttribute != null)
            {
                job = rootAttribute.GetJsonObject();
                foreach (IProtocolClassAttirbute classAtrribute in serializerData.GetType().GetCustomAttributes(typeof(IProtocolClassAttirbute), true))
                {
                    // Each class attribute's ParentNodeName must name an object already in the
                    // root; otherwise Property returns null and reading Value throws
                    // NullReferenceException.
                    var prop = classAtrribute.ToJsonElement();
                    (job.Property(classAtrribute.ParentNodeName).Value as JObject).Add(prop);
                }

                ParseAddProperties(serializerData, job);
            }
            return job.ToString();
        }
        /// <summary>
        /// Walks every public property of the runtime type and every property attribute on it, in
        /// reflection order, so a property with two attributes yields two entries.
        /// </summary>
        private static void ParseAddProperties(ISerializer serializerData, JObject rootObject)
        {
            foreach (var property in serializerData.GetType().GetProperties())
            {
                foreach (var attribute in property.GetCustomAttributes(typeof(IProtocolPropertyAttribute), true))
                {
                    if (attribute is IProtocolPropertyAttribute attributeProperty)
                    {
                        // The builders rely on this check having run first; for example,
                        // ProtocolNormalV4Attribute calls ToString() on a value that this check
                        // has already found non-null.
                        if (attributeProperty.IsIgnoreNullOrDefault(serializerData, property))
                        {
                            continue;
                        }
                        // An empty or null ParentNodeName puts the entry at the top level;
                        // otherwise the named object must already exist in the root. JObject.Add
                        // throws if a name is already present, so NodeName values must be unique
                        // within their parent.
                        if (string.IsNullOrEmpty(attributeProperty.ParentNodeName))
                        {
                            rootObject.Add(attributeProperty.ToJsonElement(serializerData, property));
                        }
                        else
                        {
                            (rootObject.Property(attributeProperty.ParentNodeName).Value as JObject).Add(attributeProperty.ToJsonElement(serializerData, property));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shared across the whole process and read by ProtocolJsonGmsSubscribeAttribute on each
        /// build, so it must be set before serializing.
        /// </summary>
        public static string Language { get; set; } = "en_us";
        public static string ToSerializer(this ISerializer serializerData)
        {

            if (serializerData == null)
            {
                return string.Empty;
            }
            var objs = serializerData.GetType().GetCustomAttributes(typeof(ProtocolAttribute), true);

            if (!objs.Any())
            {
                // A type without a ProtocolAttribute is an error, unlike an unknown protocol name,
                // which gives an empty string.
                throw new InvalidOperationException("please Add a ProtocolAttribute!");
            }
            var protocolAttribute = objs.First() as ProtocolAttribute;
            if (protocolAttribute != null)
            {
                return GetSerializerString(protocolAttribute.Protocol, serializerData);
            }
            return string.Empty;
        }
        /// <summary>
        /// Protocol names are compared case-sensitively; any name other than "V4" or "Telsatix" yields
        /// an empty string.
        /// </summary>
        public static string GetSerializerString(string protocol, ISerializer serializerData)
        {
            if (protocol == _v4Protocol)
            {
                return GetSerializerV4String(serializerData);
            }
            if (protocol == _TelsatixProtocol)
            {
                return GetSerializerTelsatixString(serializerData);
            }
            return string.Empty;
        }
        /// <summary>
        /// Public so that property attributes can call it to render nested models; each nested type
        /// needs its own root attribute, or the check below throws InvalidOperationException.
        /// </summary>
        public static JObject GetJObject(ISerializer serializerData)
        {
            var job = new JObject();

            var objs = serializerData.GetType().GetCustomAttributes(typeof(IProtocolJsonRootAttribute), true);
            if (!objs.Any())
            {
                throw new InvalidOperationException("please Add a IProtocolJsonRootAttribute!");
            }
            var rootAttribute = objs.First() as IProtocolJsonRootAttribute;
            if (rootAttribute != null)
            {
                job = rootAttribute.GetJsonObject();
                var result = serializerData.GetType().GetCustomAttributes(typeof(IProtocolClassAttirbute), true);
                if (result.Any())
                {
                    foreach (IProtocolClassAttirbute classAtrribute in result)
                    {
                        var prop = classAtrribute.ToJsonElement();
                        (job.Property(classAtrribute.ParentNodeName).Value as JObject).Add(prop);
                    }
                }
                ParseAddProperties(serializerData, job);
            }
            return job;
        }
    }
}
