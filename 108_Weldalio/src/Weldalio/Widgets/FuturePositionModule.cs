using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Module entry that supplies a fresh FuturePositionWidget for the futures position key (076's
    /// index-futures page and 108's DIY brief board ask it).
    /// </summary>
    public class FuturePositionModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FuturePosition;

        public override Widget CreateWidget()
        {
            return new FuturePositionWidget();
        }
    }
}
