using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The sign beside a level of a bid/ask board (108's NewBidAskBoardWidget and UnitPanel, 089's
    /// NewBidAskBoardMTPlugin and FullSpeedBoard): the buy or sell flag of the theme, then what the caller docks
    /// (the bordered label with the volume of the user's own orders at that price). It holds the level's price
    /// and those orders, so a drag of the sign to another level amends them (IBidAskSignDragMoveAble, which the
    /// boards' DragSignBehavior picks up).
    /// </summary>
    public class BidAskSignPanel : DockPanel, IBidAskSignDragMoveAble
    {
        private string icon_resource;
        private ThemeDraingImage icon;

        public BidAskSignPanel()
        {
            LastChildFill = true;
        }

        /// <summary>
        /// The key of the theme drawing shown first ("DrawingGroup.BuyFlag"/"DrawingGroup.SellFlag").
        /// </summary>
        public string IconResource
        {
            get => icon_resource;
            set
            {
                icon_resource = value;
                if (icon != null)
                {
                    Children.Remove(icon);
                }
                icon = string.IsNullOrEmpty(value) ? null : new ThemeDraingImage(value) { Width = 12, Height = 12, Margin = new Thickness(0, 0, 2, 0) };
                if (icon != null)
                {
                    SetDock(icon, Dock.Left);
                    Children.Insert(0, icon);
                }
            }
        }

        /// <summary>The price of the level the sign stands at (NaN when none).</summary>
        public double Price { get; set; } = double.NaN;

        public TradeHandicapData HandicapData { get; set; }

        public bool dragable { get; set; } = true;

        /// <summary>
        /// A copy of the sign for the drag's popup: the same flag and the volume it shows, at its size.
        /// </summary>
        public FrameworkElement DragControl
        {
            get
            {
                var copy = new BidAskSignPanel { Width = ActualWidth, Height = ActualHeight, IconResource = IconResource, Price = Price, HandicapData = HandicapData };
                var label = this.GetFirstVisualChild<Label>();
                copy.Children.Add(new Label { Content = label?.Content, Padding = new Thickness(0), VerticalAlignment = VerticalAlignment.Center });
                return copy;
            }
        }
    }
}
