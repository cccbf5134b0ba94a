/*
 * Serializable key that names one security by market and code. It adds a read-only sub_type fixed
 * to ResponseLookupKeys.KeyThirteen. The ProtocolNormalV4 attributes give each property's wire
 * name.
 */
using App.Parsing;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Diagnostics;

namespace Snapshots
{
    [ProtocolJsonGMSSubAttribute]
    internal class SecurityKeyInfo : ISerializer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly string type = ResponseLookupKeys.KeyThirteen;

        /// <summary>
        /// There is no setter, so every instance serializes the same sub_type.
        /// </summary>
        [ProtocolNormalV4("sub_type")]
        public string SubType => type;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string market;

        /// <summary>
        /// 市场
        /// </summary>
        [ProtocolNormalV4("market")]
        public string Market { get => market; set => market = value; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string code;

        /// <summary>
        /// 代码
        /// </summary>
        [ProtocolNormalV4("code")]
        public string Code { get => code; set => code = value; }


    }
}
