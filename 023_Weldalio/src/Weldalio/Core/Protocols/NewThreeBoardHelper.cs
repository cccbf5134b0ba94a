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

        /// <summary>
        /// The level's name, shown for the ZQJB field; a level GetType does not know keeps the
        /// caller's text.
        /// </summary>
        public static string GetZQJBText(Security security, string zqjb, string defaultText)
        {
            switch (GetType(security, zqjb))
            {
                case NewThreeBoardType.ListedCompany: return "挂牌公司";
                case NewThreeBoardType.LiangWangQuit: return "两网及退市公司";
                case NewThreeBoardType.Options: return "期权";
                case NewThreeBoardType.NumberLimit200: return "股东超200人公司";
                case NewThreeBoardType.IssuingTransaction: return "发行业务";
                case NewThreeBoardType.Other: return "其他";
                default: return defaultText;
            }
        }
    }
}
