/*
 * Registers the futures bid/ask board under its widget key and builds its widget on request.
 */
namespace Weldalio.Widgets
{
    using Weldalio.Core.DataModel;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    public class FuturesBidAsBoardModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FuturesBidAskBoard;

        public override Widget CreateWidget()
        {
            return new FuturesBidAskBoardWidget(this);
        }
    }
}
