using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Reads the security level (ZQJB) of a NEEQ security.
    /// </summary>
    public static class NewThreeBoardHelper
    {
        /// <summary>
        /// The level's first letter is the type's code (the enum values are those letters: 'T'
        /// listed company, 'F' issuing by transaction ...). A security outside the NEEQ/Beijing
        /// markets, an empty level or an unknown letter gives Unknow.
        /// </summary>
        public static NewThreeBoardType GetType(Security security, string zqjb)
        {
            if (security == null || !security.Market.IsOneOfNewThreeOrBeiJing() || string.IsNullOrEmpty(zqjb))
            {
                return NewThreeBoardType.Unknow;
            }
            var type = (NewThreeBoardType)zqjb[0];
            return Enum.IsDefined(typeof(NewThreeBoardType), type) ? type : NewThreeBoardType.Unknow;
        }
    }
}
