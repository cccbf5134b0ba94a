/*
 * Pairs a security with a serial flag; the constructor sets both, and both stay publicly writable
 * afterward.
 */
using Weldalio.Core;

namespace Weldalio.CompositeControl.OptionControl
{
    public class SecurityMonthModel
    {
        /// <summary>
        /// 品种
        /// </summary>
        public Security TarSecurity { get; set; }

        /// <summary>
        /// IsSerial
        /// </summary>
        public bool IsSerial { get; set; }

        /// <summary>
        /// Stores both arguments unchanged, with no null check on the security.
        /// </summary>
        public SecurityMonthModel(Security tarSecurity,bool isSerial)
        {
            TarSecurity = tarSecurity;
            IsSerial = isSerial;
        }
    }
}
