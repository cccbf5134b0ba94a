/*
 * Counts securities into per-market bar-chart buckets. Each subclass sets its MarketType in its
 * constructor and overrides IsBelong. AmountSelfAdd then increments Amount only for securities
 * that IsBelong accepts. The base IsBelong accepts every security, so a plain BarChartBase counts
 * everything passed to it. The Shanghai test excludes KCB securities and the Shenzhen test
 * excludes CYB ones, so such a security is counted by the KCB or CYB bucket instead.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;

namespace Weldalio.Widgets.LineUp
{
    public class BarChartBase
    {
        public FilterMarketType MarketType { get; set; }
        /// <summary>
        /// Computed on every read, so the tooltip always shows the current Amount.
        /// </summary>
        public string ToolTipText => Amount.ToString();
        public int Amount { get; set; }
        public bool IsSelected { get; set; }

        public virtual bool IsBelong(Security security) { return true; }

        /// <summary>
        /// Amount is never reset here, so repeated calls keep adding to the total.
        /// </summary>
        public virtual void AmountSelfAdd(Security security)
        {
            if (IsBelong(security))
                ++Amount;
        }
    }

    public sealed class BarChartMarketSH : BarChartBase
    {
        public BarChartMarketSH()
        {
            MarketType= FilterMarketType.MarketSH;
        }
        public override bool IsBelong(Security security)
        {
            // A KCB security on the Shanghai market returns false here and is counted only by
            // BarChartMarketKCB.
            return security.Market.IsOneOfShanghaiStock() && !SecurityToBlock.instance.IsKCBSecurity(security);
        }
    }

    public sealed class BarChartMarketSZ : BarChartBase
    {
        public BarChartMarketSZ()
        {
            MarketType= FilterMarketType.MarketSZ;
        }
        public override bool IsBelong(Security security)
        {
            // A CYB security on the Shenzhen market returns false here and is counted only by
            // BarChartMarketCYB.
            return security.Market.IsOneOfShenzhenStock() && !SecurityToBlock.instance.IsCYBSecurity(security);
        }
    }

    public sealed class BarChartMarketCYB : BarChartBase
    {
        public BarChartMarketCYB()
        {
            MarketType= FilterMarketType.MarketCYB;
        }
        public override bool IsBelong(Security security)
        {
            return SecurityToBlock.instance.IsCYBSecurity(security);
        }
    }

    public sealed class BarChartMarketKCB : BarChartBase
    {
        public BarChartMarketKCB()
        {
            MarketType= FilterMarketType.MarketKCB;
        }
        public override bool IsBelong(Security security)
        {
            return SecurityToBlock.instance.IsKCBSecurity(security);
        }
    }
    public sealed class BarChartMarketBJ : BarChartBase
    {
        public BarChartMarketBJ()
        {
            MarketType = FilterMarketType.MarketBJ;
        }
        public override bool IsBelong(Security security)
        {
            return SecurityToBlock.instance.IsBeiJingA(security);
        }
    }
}
