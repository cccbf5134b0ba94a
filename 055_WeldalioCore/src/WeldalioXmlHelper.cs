using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace Weldalio.Core
{
    public static class WeldalioXmlHelper
    {
        /// <summary>
        /// Each call builds a new serializer with an empty overrides object, so the type's own
        /// attributes apply.
        /// </summary>
        public static XmlSerializer CreateXmlSerializer(Type type)
        {
            return (new XmlSerializer(type, new XmlAttributeOverrides()));
        }
    }
}
