/*
 * Popup for a tip: when its dispatcher timer ticks, the handler hides the popup and stops the
 * timer, so the timer fires once per start.
 */
using System;

namespace Product.B2B
{
    public class TipPopup : System.Windows.Controls.Primitives.Popup
    {
        private System.Windows.Controls.Border tipBorder;
        private System.Windows.Controls.Label tipLabel;
        private System.Windows.Threading.DispatcherTimer tipTimer { get; set; }

        private void OnTipTimerTick(object sender, EventArgs e)
        {
            this.IsOpen = false;
            tipTimer.Stop();
        }
     
    }
}
