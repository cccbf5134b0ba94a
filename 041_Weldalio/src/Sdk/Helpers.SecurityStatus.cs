using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// Whether the stop brand marks the security as suspended (its callers show 停牌 or
        /// 临时停牌 and stop treating it as trading when this is true), by the codes
        /// the header widgets decode: on Shanghai a first letter 'P'; on Shenzhen a first letter
        /// 'H' (临时停牌); elsewhere, Shenzhen included, a second character '1'. Shanghai uses
        /// the second character for phases ("C1", "T1"), so it is not read there.
        /// </summary>
        public static bool IsSecurityTrading(Security security, string stop_brand)
        {
            if (security == null || string.IsNullOrEmpty(stop_brand))
            {
                return false;
            }
            if (security.Market.ParentMarket == Markets.ShanghaiIndex)
            {
                return stop_brand[0] == 'P';
            }
            return new ProductStatusHelper(security, stop_brand).IsTemporayStop()
                || (stop_brand.Length >= 2 && stop_brand[1] == '1');
        }

        /// <summary>
        /// The header's text of a stop brand (TPBZ) alone, in the codes FieldTextConverter.GetZRZTText reads: F 正常交易,
        /// T 停牌无申报, H 停牌有申报; any other code nothing.
        /// </summary>
        public static string GetTPBZText(string tpbz)
        {
            switch (tpbz)
            {
                case "F": return "正常交易";
                case "T": return "停牌无申报";
                case "H": return "停牌有申报";
                default: return string.Empty;
            }
        }
    }
}
