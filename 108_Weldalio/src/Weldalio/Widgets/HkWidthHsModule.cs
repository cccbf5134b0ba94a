using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    public class HkWidthHsModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return Weldalio.Sdk.ModuleModel.WidgetKeys.HkWidthHs; }
        }

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new HkWidthHsWidget(this);
        }
    }
}
