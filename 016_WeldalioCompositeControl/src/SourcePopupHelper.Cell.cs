using System.Windows;
using System.Windows.Threading;
using Weldalio.Sdk.global;
using Weldalio.Sdk.WebIntegration;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Where a quote table's cell shows the source page (108's TipService and the cell mouse handlers): the
    /// shared source browser is put into the table's global tip, which opens after the same rest as the popup.
    /// </summary>
    public partial class SourcePopupHelper
    {
        /// <summary>Where the delayed tip is placed when it opens (TipService fills it when it hands the browser over).</summary>
        public class ShowPopInfo
        {
            public double VerticalOffset { get; set; }
            public double DepencyObjectActualHeight { get; set; }
        }

        public static ShowPopInfo CustomShowPopInfo { get; } = new ShowPopInfo();

        /// <summary>Added to the offset of a tip moved above the cursor (0, the tip's bottom at the cursor).</summary>
        public static double CustomCellOffset { get; set; }

        /// <summary>Set by a cell that placed the tip at its own point; the delayed open then places it again from CustomShowPopInfo.</summary>
        public static bool IsCustomOffset { get; set; }

        /// <summary>The shared source browser; the popup and the browser are created on first use.</summary>
        public static CefWinformBrowser PopCrowserControl
        {
            get
            {
                _ = source_popup;
                return pop_browser_control;
            }
        }

        private static void create_pop_broser_control()
        {
            pop_browser_control = new CefWinformBrowser(DispatchType.WeldalioCef, DispatchType.Util, DispatchType.CefExternal, DispatchType.external);
            pop_browser_control.webBrowser.FrameLoadEnd += WebBrowser_FrameLoadEnd;
        }

        /// <summary>The tip that holds the browser now (null while no cell has shown it).</summary>
        private static GlobalToolTip HoldingTip => pop_browser_control?.Parent as GlobalToolTip;

        /// <summary>True while the mouse is over the shown source page.</summary>
        public static bool IsInSourcePopup()
        {
            return pop_browser_control != null && pop_browser_control.IsVisible && pop_browser_control.IsMouseOver;
        }

        private static DispatcherTimer _tipDelayTimer;

        /// <summary>
        /// With isInTip, the tip that holds the browser opens once the mouse has rested 600 ms (as the popup does) and
        /// is still over the tip's target; otherwise the popup's own delayed show.
        /// </summary>
        public static void PopupShow(bool isInTip)
        {
            if (!isInTip)
            {
                PopupShow();
                return;
            }
            if (_tipDelayTimer == null)
            {
                _tipDelayTimer = new DispatcherTimer { Interval = System.TimeSpan.FromMilliseconds(600) };
                _tipDelayTimer.Tick += (sender, e) =>
                {
                    _tipDelayTimer.Stop();
                    var tip = HoldingTip;
                    if (tip == null || !(tip.PlacementTarget is FrameworkElement target) || !target.IsMouseOver)
                        return;
                    if (IsCustomOffset)
                    {
                        // The rule TipService places by: a tip that would run past the target's bottom goes above the point.
                        double height = pop_browser_control.Height;
                        double offset = CustomShowPopInfo.VerticalOffset;
                        double above = offset - height + CustomCellOffset;
                        tip.VerticalOffset = offset + height > CustomShowPopInfo.DepencyObjectActualHeight && above >= 0 ? above : offset;
                        IsCustomOffset = false;
                    }
                    tip.IsOpen = true;
                };
            }
            _tipDelayTimer.Stop();
            _tipDelayTimer.Start();
        }
    }
}
