using System.Collections.Generic;
using Weldalio.Core;
using Split_Button = Weldalio.CompositeControl.Split_Button;

namespace Weldalio.Widgets
{
    /// <summary>
    /// What the chart grid of this generation hands the multi-period page:
    /// the security and the trend and candle indicator sets its charts start with, pushed by
    /// the grid when they change (the page builds its charts when first shown), and the page's split
    /// button, which the grid marks selected while the page shows.
    /// </summary>
    public partial class MutilPeirodStock
    {
        public Security _security;
        public HashSet<string> _trendIndicator;
        public HashSet<string> _candleindicator;

        public Split_Button MultiPeriodSplitButton => Combox;
    }
}
