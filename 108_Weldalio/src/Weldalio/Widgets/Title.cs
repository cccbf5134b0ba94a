/*
 * Builds a fixed header row of localized gear, price, volume and detail labels in a DockPanel,
 * each with a thin L1 border. Gear docks left. Detail docks right first, so it is rightmost, with
 * volume and then price to its left. A size handler keeps gear and detail 40 wide and splits the
 * remaining width between price and volume.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class Title : UserControl
    {
        //主面板
        private DockPanel MainPanel = new DockPanel()
        {
            LastChildFill = true,
            
        };

        public Title()
        {
            //档位
            var IndexLab = new Label()
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Padding = new Thickness(5, 2, 0, 2),
            };
            IndexLab.SetContentKey("Common.FullQuoteOfShares.Gear");

            //委托价格
            var PriceLab = new Label()
            {
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 2, 5, 2),
            };
            PriceLab.SetContentKey("Common.FullQuoteOfShares.EntrustedPrice");

            //委托手数
            var CountLab = new Label()
            {
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 2, 5, 2),
            };
            CountLab.SetContentKey("Common.FullQuoteOfShares.GeneralEntrustedVolume");

            //明细
            var DetailLab = new Label()
            {
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(2, 2, 3, 2),
            };
            DetailLab.SetContentKey("Common.FullQuoteOfShares.Detailed");

            //档位
            this.MainPanel.AddChild(IndexLab, Dock.Left);
            //明细
            this.MainPanel.AddChild(DetailLab, Dock.Right);
            //委托手数
            this.MainPanel.AddChild(CountLab, Dock.Right);
            //委托价格
            this.MainPanel.AddChild(PriceLab, Dock.Right);

            //细线
            IndexLab.SetBorderBrushKey(BrushKeys.L1);
            CountLab.SetBorderBrushKey(BrushKeys.L1);
            PriceLab.SetBorderBrushKey(BrushKeys.L1);
            DetailLab.SetBorderBrushKey(BrushKeys.L1);

            // The 80 is the two fixed 40-wide columns. With an ActualWidth of 280, price and
            // volume each get 100. At 80 or less, both keep their previous widths.
            this.SizeChanged += (sender, e) =>
            {
                double width = 80;
                IndexLab.Width = 40;
                DetailLab.Width = 40;
                var w = (ActualWidth - width) / 2;
                if (w > 0)
                {
                    PriceLab.Width = w;
                    CountLab.Width = w;
                }
            };

            this.Content = MainPanel;
        }
    }
}
