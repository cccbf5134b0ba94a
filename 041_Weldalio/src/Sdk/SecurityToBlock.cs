using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Whether a security belongs to one of the boards the quotes server keeps as blocks (科创板,
    /// 创业板, ST, ...). Each block's securities are asked for once, on its first check, and kept:
    /// until the reply has come, a security counts as outside the block.
    /// </summary>
    public partial class SecurityToBlock : Weldalio.Context.Misc.ISecurityToBlock
    {
        public static readonly SecurityToBlock instance = new SecurityToBlock();

        private readonly ConcurrentDictionary<int, HashSet<Security>> members = new ConcurrentDictionary<int, HashSet<Security>>();

        public bool IsKCBSecurity(Security security) => IsInBlock(Blocks.KCB, security);

        public bool IsCYBSecurity(Security security) => IsInBlock(Blocks.cyb, security);

        /// <summary>创业板 or 科创板: the boards whose after-hours trading the charts ask for.</summary>
        public bool IsCYB_KCB(Security security) => IsCYBSecurity(security) || IsKCBSecurity(security);

        /// <summary>The Shanghai/Shenzhen convertible-bond board (可转债).</summary>
        public bool IsKZZSecurity(Security security) => IsInBlock(Blocks.kezhuan_bonds, security);

        /// <summary>A depositary receipt (the CDR board).</summary>
        public bool IsCdrSecurity(Security security) => IsInBlock(Blocks.cdr_all, security);

        public bool IsREITs(Security security) => IsInBlock(Blocks.reits_hs, security);

        /// <summary>A New Third Board share traded by call auction (集合竞价转让, the base or the innovation layer's block).</summary>
        public bool IsNewThreeJingjiaSecurity(Security security) =>
            IsInBlock(Blocks.BiddingTransfer_three, security) || IsInBlock(Blocks.BiddingTransfer_three_New, security);

        public bool IsBeiJingA(Security security) => IsInBlock(Blocks.BeiJingA, security);

        /// <summary>A Beijing exchange stock whose code was switched (the 北交所存量切换 block).</summary>
        public bool IsBeiJingToggle(Security security) => IsInBlock(Blocks.BeiJingToggle, security);

        /// <summary>A small public-offering bond (the xiaogongmu_bonds block; the security grid marks it "Q").</summary>
        public bool IsXiaoGongMu(Security security) => IsInBlock(Blocks.xiaogongmu_bonds, security);

        /// <summary>
        /// The security's board mark for the margin-trading column: "KCDR" for a CDR on the STAR market, "CDR" for
        /// another CDR, "K" for a STAR share, else empty (the marks the security grid tests).
        /// </summary>
        public string GetSymbol(Security security)
        {
            if (IsCdrSecurity(security))
                return IsKCBSecurity(security) ? "KCDR" : "CDR";
            return IsKCBSecurity(security) ? "K" : string.Empty;
        }

        /// <summary>A Hong Kong security of the CNY-traded block (人民币 counter).</summary>
        public bool IsHKCNYSecurity(Security security) => security != null && security.Market.IsOneOfHongkong() && IsInBlock(Blocks.RMB, security);

        public bool IsSecurity(Security sec, Block block) => IsInBlock(block, sec);

        /// <summary>The Shenzhen SME board (中小板).</summary>
        public bool IsZXBSecurity(Security security) => IsInBlock(Blocks.zxb, security);

        public bool IsInBlock(Block block, Security security)
        {
            if (security == null || block == null)
            {
                return false;
            }
            return GetKnownSecurities(block).Contains(security);
        }

        /// <summary>Takes a block's securities as they arrived from the quotes server.</summary>
        public void SetBlockSecurities(Block block, IEnumerable<Security> securities)
        {
            members[block.id] = new HashSet<Security>(securities);
        }

        private void Load(Block block)
        {
            new RequestSecuritiy(block).RequestNewMarketIni((request, reply) =>
                SetBlockSecurities(block, (reply as MarketSecurities)?.securities ?? Enumerable.Empty<Security>()));
        }
    }
}
