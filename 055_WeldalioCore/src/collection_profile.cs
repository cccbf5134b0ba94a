using System.Collections.Generic;
using System.Text.RegularExpressions;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    /// <summary>
    /// Per-security display profile for Weldalio.Core securities: the price precision, the
    /// market-vane members and the fund blocks' membership by code. 041's Sdk/Block.cs holds the older copy over the Weldalio.Sdk types.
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

        /// <summary>
        /// Decides membership for fund blocks by code prefix. Every other block, including
        /// classification_fund, returns false.
        /// </summary>
        public static bool is_security_belong_block(Security _security, Block _block_id)
        {
            string _code = _security.Code.ToString();

            if (_block_id == Blocks.sh_sz_close_fund)
            {
                // The patterns are anchored only at the start, so "^50.*" accepts any code
                // beginning 50, for example 500001, and also covers the 510/518/519 ETF prefixes.
                if (!Regex.IsMatch(_code, "^150.*") &&
                    !Regex.IsMatch(_code, "^50.*") &&
                    !Regex.IsMatch(_code, "^18.*"))
                {
                    return false;
                }
                return true;
            }

            else if (_block_id == Blocks.etf_fund)
            {
                if (!Regex.IsMatch(_code, "^510.*") &&
                    !Regex.IsMatch(_code, "^159.*") &&
                    !Regex.IsMatch(_code, "^511.*") &&
                    !Regex.IsMatch(_code, "^513.*") &&
                    !Regex.IsMatch(_code, "^518.*") &&
                    !Regex.IsMatch(_code, "^519.*") && 
                    !Regex.IsMatch(_code, "^512.*")
                    )
                {
                    return false;
                }
                return true;
            }

            else if (_block_id == Blocks.lofs_fund || _block_id == Blocks.t_zero_fund)
            {
                // "^51.*" already matches every 51x code, so the lof and t+0 checks accept all ETF
                // codes starting with 51. "^159920.*" adds a single 159 code.
                if (!Regex.IsMatch(_code, "^16.*") &&
                    !Regex.IsMatch(_code, "^51.*") &&
                    !Regex.IsMatch(_code, "^159920.*"))
                {
                    return false;
                }
                return true;
            }

            else if (_block_id == Blocks.classification_fund)
            {
                return false;
            }

            return false;
        }
    }
}
