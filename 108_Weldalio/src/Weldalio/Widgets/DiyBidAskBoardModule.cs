/*
 * Registers the DIY bid/ask board under its widget key and gives the host a new
 * DiyBidAskBoardWidget on each CreateWidget call.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class DiyBidAskBoardModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiyBidAskBoard;

        public override Widget CreateWidget()
        {
            return new DiyBidAskBoardWidget();
        }
    }
}
