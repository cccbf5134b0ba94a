/*
 * Registers the bid/ask one-board widget key, and each CreateWidget call returns a new
 * BidAskOneBoardWidget given this module instance.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.B2B
{
    using Module = Weldalio.Sdk.ModuleModel.ViewableModule;

    public class BidAskOneBoardModule : Module
    {
        public BidAskOneBoardModule()
        {
        }

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.BidAskOneBoard;
            }
        }

        public override Widget CreateWidget()
        {
            return new BidAskOneBoardWidget(this);
        }
    }
}
