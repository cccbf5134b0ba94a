using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    public partial class SecurityToBlock
    {
        /// <summary>
        /// A convertible bond of any board (the 沪深, 北证 and 股转 convertible-bond blocks),
        /// as the bond pages and plug-ins ask before showing a bond's conversion fields.
        /// </summary>
        public bool IsAnyKZZSecurity(Security security) => IsKZZSecurity(security)
            || IsInBlock(Blocks.beijing_kezhuan_bonds, security) || IsInBlock(Blocks.newthreeboard_kezhuan_bonds, security);

        /// <summary>A bond of the Beijing exchange (the 北证债券 block), whose bid/ask board has its own page.</summary>
        public bool IsBeiJingBonds(Security security) => IsInBlock(Blocks.beijing_bonds, security);

        /// <summary>A convertible bond of the Beijing exchange (the 可转债（北证） block).</summary>
        public bool IsBJKZZSecurity(Security security) => IsInBlock(Blocks.beijing_kezhuan_bonds, security);

        /// <summary>An exchange-traded fund (the ETF基金 block).</summary>
        public bool IsETFSecurity(Security security) => IsInBlock(Blocks.etf_fund, security);
    }
}
