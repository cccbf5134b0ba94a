using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The board checks of 108's header tags (membership of the quotes server's block of that name).
    /// </summary>
    public partial class SecurityToBlock
    {
        /// <summary>A global depositary receipt (the 沪伦通GDR block).</summary>
        public bool IsGdrSecurity(Security security) => IsInBlock(Blocks.cn_GDR, security);

        /// <summary>A Shanghai REIT (上证REITs).</summary>
        public bool IsSHREITs(Security security) => IsInBlock(Blocks.reits_h, security);

        /// <summary>A Shenzhen REIT (深证REITs).</summary>
        public bool IsSZREITs(Security security) => IsInBlock(Blocks.reits_s, security);

        /// <summary>A share of the STAR Market growth tier listed before its start (存量科创成长层股票).</summary>
        public bool IsKCB_CZC_Old(Security security) => IsInBlock(Blocks.KCB_CZC_Old, security);

        /// <summary>A share of the STAR Market growth tier newly registered (新注册科创成长层股票).</summary>
        public bool IsKCB_CZC_New(Security security) => IsInBlock(Blocks.KCB_CZC_New, security);
    }
}
