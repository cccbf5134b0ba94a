/*
 * Maps protocol strings to SessionMethod values. ToProtocolString reverses the map by linear
 * search: Candle gives "qukline", and a value missing from the table gives null, the default key.
 */
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core.Protocols
{
    //协议枚举
    static class SessionMethodExtension
    {
        internal static readonly Dictionary<string, SessionMethod> Methods = new Dictionary<string, SessionMethod>()
        {
               { "init", SessionMethod.Initialize },
               { "qukline", SessionMethod.Candle },
               { "qucalc", SessionMethod.Caculation },
               { "qufundcalc", SessionMethod.BigDeal },
               { "orderkeeper", SessionMethod.OrderDetail },
        };

        internal static string ToProtocolString(this SessionMethod method)
        {
            return Methods.FirstOrDefault((x) => x.Value == method).Key;
        }
    }
}
