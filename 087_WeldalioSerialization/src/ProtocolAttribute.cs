/*
 * Class-level attribute naming the protocol, "V4" or "Telsatix", that ToSerializer uses to choose
 * the string builder for the type.
 */
using System;

namespace Weldalio.Serialization
{
    /// <summary>
    /// 协议
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ProtocolAttribute : Attribute
    {
        /// <summary>
        /// 协议
        /// </summary>
        public string Protocol { get; set; }

        public ProtocolAttribute(string protocol)
        {
            this.Protocol = protocol;
        }
    }
}
