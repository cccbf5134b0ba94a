using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// Which tabs and securities the pages of an edition show. The product reads it from its
    /// instance factory at start (B2BProduct.TabConfig); an edition overrides the members it
    /// changes.
    /// </summary>
    public class EnableTabConfig
    {
        /// <summary>
        /// The indexes of the bottom quote bar's mainland group by default, with their short
        /// names, in bar order. A new dictionary on every read.
        /// </summary>
        public virtual Dictionary<Security, string> BottomNormalSecurityIndex => new Dictionary<Security, string>
        {
            { new Security(Markets.ShanghaiIndex, "1A0001"), "沪指" },
            { new Security(Markets.ShenzhenIndex, "399001"), "深指" },
            { new Security(Markets.ShenzhenIndex, "399006"), "创指" }
        };

        /// <summary>
        /// The three indexes of the US page, left to right.
        /// </summary>
        public virtual Security UsaPageLeftIndex => new Security(Markets.UsaIndex, "DJI");

        public virtual Security UsaPageMidIndex => releated_securites.UsaIndexIXIC;

        public virtual Security UsaPageRightIndex => releated_securites.UsaIndexSpx;

        /// <summary>
        /// The tab the Hong Kong page opens on.
        /// </summary>
        public virtual string HkPageMainTabTargetTab => Weldalio.NanoApps.LegacyPages.TabNames.HkPage.HkHome;

        /// <summary>
        /// Whether the intraday profit and loss plug-in is offered among the tool plug-ins.
        /// </summary>
        public virtual bool EnableIntradeProfitAndLoss => true;

        /// <summary>
        /// Page keys the futures page leaves out; none by default.
        /// </summary>
        public virtual List<string> FuturesPageDisabledPages => new List<string>();
    }
}
