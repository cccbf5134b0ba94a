/*
 * Stacks a security header widget over a bid/ask board widget, both obtained from ModuleHost by
 * key, with a one-pixel bordered separator row between them. Setting the security forwards the
 * same value to both children, so the header and the board always show one security. A size
 * handler hides the board when the widget is 100 units tall or less. Dispose runs the base
 * disposal first and then disposes each child.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public class DiySecurityHeaderWidget : Widget, ISecuritySettable
    {
        private Grid gridMain;
        private Widget widgetSecurityHeader;
        private Widget widgetBidAskBoard;

        private Security _security;
        public Security security
        {
            get { return _security; }
            set
            {
                // An equal value returns early, so the children are not handed a security they
                // already hold.
                if (_security == value) return;

                _security = value;

                (this.widgetSecurityHeader as ISecuritySettable).Security = value;
                (this.widgetBidAskBoard as ISecuritySettable).Security = value;
            }
        }

        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public DiySecurityHeaderWidget()
        {
            this.Child = this.CreateDefaultLayout();
            // Visibility is rechecked on every resize; until the first SizeChanged the board keeps
            // its default visibility.
            SizeChanged += this.OnSizeChanged;
        }

        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: at ActualHeight 100 the board collapses and only the header shows; at 101
            // it becomes visible again.
            if (this.ActualHeight <= 100)
            {
                this.widgetBidAskBoard.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.widgetBidAskBoard.Visibility = Visibility.Visible;
            }
        }

        private UIElement CreateDefaultLayout()
        {
            this.gridMain = new Grid();
            // Rows: an auto-sized header row, a one-pixel separator row and a star row that gives
            // the board all remaining height.
            this.gridMain.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Pixel), new GridLength(1, GridUnitType.Star));

            this.widgetSecurityHeader = ModuleHost.CreateWidget(WidgetKeys.SecurityHeader, null);
            // Only the header is put in the InLayout cast group; the board keeps whatever group
            // ModuleHost gave it.
            this.widgetSecurityHeader.CastGroup = WidgetGroups.InLayout;

            Border vertivalTopBorder = new Border() { BorderThickness = new Thickness(1, 1, 1, 1) };
            vertivalTopBorder.SetBorderBrushKey(BrushKeys.L2);

            this.widgetBidAskBoard = ModuleHost.CreateWidget(WidgetKeys.DiyBidAskBoard, null);

            this.gridMain.AddChild(this.widgetSecurityHeader, 0, 0);
            this.gridMain.AddChild(vertivalTopBorder, 0, 1);
            this.gridMain.AddChild(this.widgetBidAskBoard, 0, 2);

            return gridMain;
        }

        public override bool isLogicSealMember { get; set; }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public override void Dispose()
        {
            base.Dispose();

            if (this.widgetSecurityHeader != null)
            {
                this.widgetSecurityHeader.Dispose();
            }

            if (this.widgetBidAskBoard != null)
            {
                this.widgetBidAskBoard.Dispose();
            }
        }
    }
}
