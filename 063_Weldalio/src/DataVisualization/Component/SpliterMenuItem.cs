using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.DataVisualization.Component
{
    public class SpliterMenuItem : Separator, IMenuItem
    {
        public string HeaderTextKey { get; set; }

        public Period period { get; set; }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {

        }

        public SpliterMenuItem()
        {
            // The separator has no per-opening logic. It is always visible with the L2 background.
            this.SetBackgroundKey(BrushKeys.L2);
        }
    }

    public class SpliterMenuItemExceptSTockB : Separator, IMenuItem
    {
        public string HeaderTextKey { get; set; }

        public Period period { get; set; }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            // Hides alongside the ranking entry on B-share markets, so no separator is left
            // dangling.
            if (security.Market.IsOneOfStockB())
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }
        }

        public SpliterMenuItemExceptSTockB()
        {
            this.SetBackgroundKey(BrushKeys.L2);
        }
    }
}
