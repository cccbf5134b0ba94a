/*
 * Holds one security together with a display name and a string naming where it came from; the
 * constructor only copies its three arguments into the public settable properties.
 */
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 股票信息
    /// </summary>
    public class SecurityInformation
    {
        /// <summary>
        /// 股票
        /// </summary>
        public Security security { get; set; }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string sName { get; set; }

        /// <summary>
        /// 股票来源
        /// </summary>
        public string whereFrom { get; set; }

        public SecurityInformation(Security security, string sName, string whereFrom)
        {
            this.security = security;
            this.sName = sName;
            this.whereFrom = whereFrom;
        }
    }
}
