/*
 * Registers the rank widget module, which reports WidgetKeys.Rank as its key and creates a new
 * RankWidiget bound to itself on each call.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;

namespace Weldalio.Widgets
{
    public class RankModule : ViewableModule
    {        
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.Rank;
            }
        }

        public override Widget CreateWidget()
        {
            return new RankWidiget(this);
        }

    }
}
