using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The fund, Stock Connect and Hong Kong boards that 089's MarketKeyHelper asks for to choose a
    /// security's key-statistics fields (each the block of its name).
    /// </summary>
    public partial class SecurityToBlock
    {
        /// <summary>An exchange-traded fund (the ETF基金 block).</summary>
        public bool IsETFFund(Security security) => IsInBlock(Blocks.etf_fund, security);

        /// <summary>A Shanghai or Shenzhen closed-end fund (沪深封闭式基金).</summary>
        public bool IsHSCloseFund(Security security) => IsInBlock(Blocks.sh_sz_close_fund, security);

        /// <summary>A listed open-ended fund (the lofs基金 block).</summary>
        public bool IsLofsFund(Security security) => IsInBlock(Blocks.lofs_fund, security);

        /// <summary>A fund traded T+0 (the t+0基金 block).</summary>
        public bool IsT0EtfSecurity(Security security) => IsInBlock(Blocks.t_zero_fund, security);

        /// <summary>A trust fund open to Stock Connect (陆股通信托基金).</summary>
        public bool IsLGTXTJJSecurity(Security security) => IsInBlock(Blocks.LGTXTJJ, security);

        /// <summary>An ETF open to Stock Connect (陆股通ETF).</summary>
        public bool IsLGTETFSecurity(Security security) => IsInBlock(Blocks.LGTETF, security);

        /// <summary>A Hong Kong index (港指指数).</summary>
        public bool IsHKIndexSecurity(Security security) => IsInBlock(Blocks.hk_index, security);

        /// <summary>A Hong Kong ETF (香港ETF).</summary>
        public bool IsHKETFSecurity(Security security) => IsInBlock(Blocks.HK_ETF, security);
    }
}
