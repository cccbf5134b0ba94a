/*
 * Maps the SummaryRank widget key to a new SecurityRankWidget on each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class SummaryRankModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SummaryRank;

        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new SecurityRankWidget();
        }
    }
}
