using Weldalio.DataModel.Business;
using Weldalio.Sdk;

namespace Weldalio.Core
{
    public static partial class SecurityExtension
    {
        /// <summary>
        /// An open-ended (场外) fund: a member of one of the quotes server's three open-ended fund
        /// blocks (stock, bond, money-market).
        /// </summary>
        public static bool IsOtcFund(this Security security)
        {
            var blocks = SecurityToBlock.instance;
            return blocks.IsInBlock(Blocks.security_otc_fund, security)
                || blocks.IsInBlock(Blocks.bond_otc_fund, security)
                || blocks.IsInBlock(Blocks.currency_otc_fund, security);
        }
    }
}
