/*
 * Renders one row of a tick list. A time cell and a price cell share the width evenly, and a fixed
 * 80-pixel cell on the right holds a VolumeMask. Callers fill the row through SetTime, SetData and
 * SetMask. ShowBorder and HideBorder switch the top grid line on or off. SetMask builds its
 * VolumeMask on the first call and updates that same object on later calls.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Module.BigTradeHistory;

namespace Module.TransactionDetails
{
    public class DetailPanel : UserControl
    {
        /// <summary>
        /// With LastChildFill set, the last child added is stretched into whatever width the other
        /// cells leave.
        /// </summary>
        private DockPanel MainPanel = new DockPanel()
        {
            LastChildFill = true
        };
        public TextLabel timeLab = new TextLabel()
        {
            TextAlignment = TextAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(10, 0, 2, 0),
            TextPadding = new Thickness(0)
        };
        public TextLabel priceLab = new TextLabel()
        {
            TextAlignment = TextAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(2, 0, 5, 0),
            TextPadding = new Thickness(0)
        };
        public TextLabel maskLab = new TextLabel()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(0, 0, 10, 0),
            TextPadding = new Thickness(0)
        };

        public DetailPanel()
        {
            DockPanel.SetDock(timeLab, Dock.Left);
            DockPanel.SetDock(priceLab, Dock.Left);
            // The mask cell is the only one docked right, so it keeps to the row's right edge.
            DockPanel.SetDock(maskLab, Dock.Right);
            priceLab.SetForegroundKey("Brush.Text");
            // maskLab is added before priceLab so that priceLab is the last child. LastChildFill
            // then lets priceLab absorb any width the fixed cells leave.
            MainPanel.Children.Add(timeLab);
            MainPanel.Children.Add(maskLab);
            MainPanel.Children.Add(priceLab);

            this.timeLab.SetBorderBrushKey("Brush.GridLine");
            this.maskLab.SetBorderBrushKey("Brush.GridLine");
            this.priceLab.SetBorderBrushKey("Brush.GridLine");
            this.SizeChanged += DetailPanel_SizeChanged;
            Content = MainPanel;
        }

        /// <summary>
        /// Keeps the mask cell at 80 pixels and splits the remaining width evenly. At 280 wide,
        /// time and price each get (280-80)/2 = 100. Below 80 wide both are clamped to 0 rather
        /// than a negative width.
        /// </summary>
        private void DetailPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.maskLab.Width = 80;
            double w = System.Math.Max(0, (this.ActualWidth - 80) / 2);
            this.timeLab.Width = w;
            this.priceLab.Width = w;
        }

        /// <summary>
        /// Null until the first SetMask call. From then on it is the only content of maskLab.
        /// </summary>
        private VolumeMask mask;
        /// <summary>
        /// Count becomes the mask's label text, and bids is passed as its ImageMask. Only the first
        /// call creates the VolumeMask and places it in the cell; later calls change that one in
        /// place.
        /// </summary>
        public void SetMask(string Count, int bids)
        {
            if (mask == null)
            {
                mask = new VolumeMask(Count, bids);
                this.maskLab.Content = mask;
            }
            else
            {
                mask.label.Text = Count;
                mask.ImageMask = bids;

            }

        }
        /// <summary>
        /// Replaces the text and colour key of the price cell. The constructor's Brush.Text key is
        /// used only until the first call.
        /// </summary>
        public void SetData(string price, string priceBrushKey)
        {
            priceLab.Text = price;
            priceLab.SetForegroundKey(priceBrushKey);
        }
        /// <summary>
        /// The alignment defaults to left. Passing another value keeps that alignment on this row
        /// until the next call changes it.
        /// </summary>
        public void SetTime(string time, string timeBrushKey, TextAlignment ment = TextAlignment.Left)
        {
            timeLab.Text = time;
            this.timeLab.TextAlignment = ment;
            timeLab.SetForegroundKey(timeBrushKey);
        }
        /// <summary>
        /// The mask cell keeps its right separator in both states. Only the top line differs
        /// between HideBorder and ShowBorder.
        /// </summary>
        public void HideBorder()
        {
            this.timeLab.BorderThickness = new Thickness(0, 0, 0, 0);
            this.priceLab.BorderThickness = new Thickness(0, 0, 0, 0);
            this.maskLab.BorderThickness = new Thickness(0, 0, 1, 0);
        }
        public void ShowBorder()
        {

            this.timeLab.BorderThickness = new Thickness(0, 1, 0, 0);
            this.priceLab.BorderThickness = new Thickness(0, 1, 0, 0);
            this.maskLab.BorderThickness = new Thickness(0, 1, 1, 0);
        }

    }
}
