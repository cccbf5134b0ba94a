/*
 * A cell showing one order's volume in whole units, with a bottom border line, a background that
 * depends on IsBid, and the order time as its tooltip. SetValue stores the order in Tag, and
 * IsDefaultMatched and IsVolumeInRange read it back from Tag to compare it with an entrust item or
 * a volume range. UpdateBackground recolors the cell only while it is visible, and ResetBackground
 * restores the background chosen by SetValue.
 */
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.controls.Rank;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;


namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 成交量（成交手数）
    /// </summary>
    public class VolumePanle : UserControl
    {
		public TextBlock Block;
		private Border border;
        private string backgroundKey;
		public string Text => Block.Text; 
		public VolumePanle()
		{
			TextBlock block = new TextBlock { Width = 50, TextAlignment = TextAlignment.Center, Padding = new Thickness(0, 3, 10, 3) };
			Block = block;
			border = new Border() { BorderThickness = new Thickness(0, 0, 0, 1) };
            this.backgroundKey = UI.BrushKeys.Transparent;
			border.Child = block;
			border.SetBorderBrushKey(UI.BrushKeys.L2);
			Visibility = Visibility.Collapsed;
			Content = border;
		}

		public void SetValue(IOrderLevelItem @delegate, string BigDefualt, double baseSecurity)
        {
            // Text uses DataRise when BigDefualt is Red3 and DataFall otherwise. The background is
            // BigDefualt only for bid orders and transparent for the rest.
            string textKey = BigDefualt == UI.BrushKeys.Red3 ? UI.BrushKeys.DataRise : UI.BrushKeys.DataFall;

            backgroundKey = UI.BrushKeys.Transparent;

            if (@delegate.IsBid) {
                backgroundKey = BigDefualt;
            }

            Tag = @delegate;
			ToolTip = @delegate.Time.ToLongTimeString();
            // Math.Round rounds midpoints to even. For example, volume 1250 with baseSecurity 100
            // gives 12.5, which is shown as 12.
            Block.Text = ConvertToHands(@delegate.Volume,baseSecurity).ToString("F0");
			border.SetBackgroundKey(backgroundKey);
			Block.SetForegroundKey(textKey);
            Visibility = Visibility.Visible;
        }

        public void ClearValue()
		{
			Block.Text = "";
			border.SetBackgroundKey(UI.BrushKeys.Transparent);
			// Hidden keeps the cell's layout space, unlike the Collapsed state set in the
			// constructor. Tag is not cleared, so both match methods still see the last order.
			Visibility = Visibility.Hidden;
			ToolTip = null;
		}

		public bool IsDefaultMatched(EntrustSimpleItem item)
		{
			if (Tag is IOrderLevelItem record) {
				// This uses the fixed DEFAULTWINDOW of 5 seconds, not a configurable SearchWindow.
				return record.Volume == item.WTAmount && record.IsTimeMatch(item.WTTime, DelegateSearchIndexConst.DEFAULTWINDOW);
			}

			return false;
		}

		public bool IsVolumeInRange(long start,long end,double shareCountPerUnit)
        {
			if (Tag is IOrderLevelItem record) {
                // The volume is rounded to whole units before the inclusive range test. For
                // example, 1250 with a unit of 100 becomes 1200, which is inside [1000, 1200].
                double rounduNint = Math.Round(record.Volume/ shareCountPerUnit, 0) * shareCountPerUnit;
				return rounduNint >= start && rounduNint <= end;			
			}

			return false;
		}

        public void UpdateBackground(string brushKeys)
        {
            if (Visibility == Visibility.Visible)
            {
                border.SetBackgroundKey(brushKeys);
            }
        }
        public void ResetBackground()
        {
            border.SetBackgroundKey(backgroundKey);
        }
        #region 静态方法

        public static double ConvertToHands(long volume, double shareCountPerUnit)
        {
            return Math.Round(volume / shareCountPerUnit, 0);
        }
        #endregion
    }
}
