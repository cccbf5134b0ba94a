using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.FuturePro
{
    /// <summary>
    /// Module the host uses to build the futures news boxes under WidgetKeys.FuturesNews, the key
    /// that DiyFuturesNewsWidget asks for a gold-spot or index-futures security.
    /// </summary>
    public class FuturesNewsModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FuturesNews;

        public override Widget CreateWidget()
        {
            return new FuturesNewsWidget(this);
        }
    }
}
