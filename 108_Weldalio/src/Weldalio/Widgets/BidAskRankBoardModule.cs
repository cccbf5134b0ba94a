/*
 * Registers the bid-ask rank board as a viewable module by reporting its widget key and building
 * its widget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class BidAskRankBoardModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.BidAskRankBoard;
            }
        }

        public override Widget CreateWidget()
        {
            // Each call returns a new widget, with this module passed to its constructor.
            return new BidAskRankBoardWidget(this);
        }
    }
}
