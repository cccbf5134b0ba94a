using System.Windows;
using Weldalio.Core;

namespace Weldalio.Widgets.BidAskBoard
{
    /// <summary>
    /// The board that holds the full-speed sides (089's FullSpeedBoard): 089's NewBidAskBoardMTPlugin and 108's
    /// NewBidAskBoardWidget. A side places an order from its row, sizes its columns by the board's width, hands a
    /// level marker's press back to the board, and shows the board's quick tip.
    /// </summary>
    public interface IFullSpeedBoardOwner
    {
        double ActualWidth { get; }

        bool IfShowEllipse { get; set; }

        double MouselocateX { get; set; }

        double MouselocateY { get; set; }

        void QuickXiaDanFullSpeed(string cmd, int selectIndex, bool is_sell);

        void TransferTitleEvent(Security security);

        void TransferEvent(object[] context);

        IFullSpeedQuickTip GetQuickTip();
    }

    /// <summary>The part of a board's quick tip that a full-speed side shows and hides (both boards' BidQuickTip).</summary>
    public interface IFullSpeedQuickTip
    {
        IQuickTipFullSpeedInterface FullSpeedService { get; set; }

        void ShowFullSpeedStack(FrameworkElement targetElement, int index);

        void HideTip();
    }
}
