using System.Collections.Generic;

namespace Weldalio.Core
{
    /// <summary>
    /// Per-security display profile for Weldalio.Core securities: the price precision and the
    /// market-vane members. 041's Sdk/Block.cs holds the older copy over the Weldalio.Sdk types.
    /// </summary>
    public static class collection_profile
    {
        //!< 大盘风向标成员.
        public static List<Security> dp_fx_security = new List<Security>();

        /// <summary>
        /// The number of decimals a price of this security shows: its market's precision.
        /// </summary>
        public static uint GetCodeDecimal(this Security _security)
        {
            return _security.Market.Info.DecimalDigits;
        }
    }
}
