/*
 * One row of a trade list showing time, price, count and trade-count labels. SetData fills texts
 * and colors, SetMask puts the price into a lazily created PriceMask, SetFocus and UnFocus switch
 * the row highlight together with IsFocus, and ClearAll blanks the row for reuse. The label fields
 * are used without null checks, so they must be assigned before any of these calls.
 */
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.TradeDetails;

namespace Weldalio.Widgets
{


    public class DelaPanel : UserControl
    {
        DockPanel MainPanel;
        public TextLabel timeLab;
        public Label priceLab;
        public TextLabel countLab, bitcountLab;
        PriceMask mask;
        /// <summary>
        /// The first call creates the PriceMask and installs it as priceLab's content; later calls
        /// only update its icon and text.
        /// </summary>
        public void SetMask(string price, string imagKey, string filleKey, string brushKey)
        {
            if (mask == null)
            {
                mask = new PriceMask();
                priceLab.Content = mask;
            }
            mask.SetIcon(imagKey, filleKey);
            mask.SetText(price, brushKey);
        }
        public bool IsFocus
        {
            get;
            set;
        }
        public int Index
        {
            get;
            set;
        }
        public void SetData(string time, string price, string bitcount, string priceBrushKey, int bitType)
        {
            this.timeLab.Text = time;// 时间
            this.countLab.Text = price;
            this.bitcountLab.Text = bitcount;//笔数
            this.priceLab.SetForegroundKey(priceBrushKey);
            // The count label's color is chosen from bitType by TradeDetailHelpers.GetBidsColor.
            this.countLab.SetForegroundKey(TradeDetailHelpers.GetBidsColor(bitType));
        }
        public void SetFocus()
        {
            this.SetBackgroundKey(BrushKeys.T2);
            IsFocus = true;
        }
        public void UnFocus()
        {
            this.SetBackgroundKey(BrushKeys.Transparent);
            IsFocus = false;
        }
        /// <summary>
        /// Price lives in the mask, so it is cleared only if SetMask has created one.
        /// </summary>
        public void ClearAll()
        {
            timeLab.Text = "";
            countLab.Text = "";
            bitcountLab.Text = "";
            if (mask != null)
            {
                mask.Clear();
            }
        }
        private void DelaPanel_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Splits the width into four equal columns; 400 wide gives 100 for each label, with
            // bitcountLab made two narrower at 98.
            var width = ActualWidth / 4;
            timeLab.Width = width;
            priceLab.Width = width;
            countLab.Width = width;
            bitcountLab.Width = width - 2;
        }
    }
}
