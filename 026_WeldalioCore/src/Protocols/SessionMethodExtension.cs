/*
 * Maps the method names used in the session protocol to SessionMethod values and back.
 */
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core.Protocols {
    static class SessionMethodExtension {
        internal static string ToProtocolString(this SessionMethod method) {
            // Linear reverse lookup over the table; a method with no entry gives null.
            return (from x in Methods where x.Value == method select x.Key).FirstOrDefault();
        }
        internal static readonly Dictionary<string, SessionMethod> Methods = new Dictionary<string, SessionMethod>() {
            { "init",SessionMethod.Initialize },
            { "qukline",SessionMethod.Candle },
            { "qucalc",SessionMethod.Caculation },
            { "qufundcalc",SessionMethod.BigDeal },
            {"orderkeeper",SessionMethod.OrderDetail }
        };
    }
}
