using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    /// <summary>
    /// The CDR and HK widget classes are built here from the same module pattern and differ only in
    /// key and widget type.
    /// </summary>
    public class CDRWidthHsModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return Weldalio.Sdk.ModuleModel.WidgetKeys.CDRWidthHs; }
        }

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new CDRWidthHsWidget(this);
        }
    }
}
