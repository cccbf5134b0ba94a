using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace Weldalio.Core
{
    public static class WeldalioXmlHelper
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializerCache = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// Builds a serializer with an empty overrides object once per type and reuses it, so the
        /// type's own attributes apply.
        /// </summary>
        public static XmlSerializer CreateXmlSerializer(Type type)
        {
            return serializerCache.GetOrAdd(type, t => new XmlSerializer(t, new XmlAttributeOverrides()));
        }
    }
}
