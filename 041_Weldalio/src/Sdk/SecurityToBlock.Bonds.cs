using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    public partial class SecurityToBlock
    {
        /// <summary>
        /// A convertible bond of any board (Ruling 4: the 沪深, 北证 and 股转 convertible-bond blocks),
        /// as the bond pages and plug-ins ask before showing a bond's conversion fields.
        /// </summary>
        public bool IsAnyKZZSecurity(Security security) => IsKZZSecurity(security)
            || IsInBlock(Blocks.beijing_kezhuan_bonds, security) || IsInBlock(Blocks.newthreeboard_kezhuan_bonds, security);

        /// <summary>An exchange-traded fund (the ETF基金 block).</summary>
        public bool IsETFSecurity(Security security) => IsInBlock(Blocks.etf_fund, security);
    }
}
