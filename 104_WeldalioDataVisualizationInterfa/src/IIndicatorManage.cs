using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart group as the indicator manager and formula editor see it: the toggle buttons of its
    /// main-chart and pane indicators.
    /// </summary>
    public interface IIndicatorManage
    {
        List<ToggleButton> AllMainToggleBtnList { get; }

        List<ToggleButton> AllDeputyToggleBtnList { get; }

        /// <summary>Shows these indicators on the page's chart, in place of the ones it shows (the manager's restore of a default set).</summary>
        void ReStoreDefaultIndicators(List<string> indicators, string pageName);
    }
}
