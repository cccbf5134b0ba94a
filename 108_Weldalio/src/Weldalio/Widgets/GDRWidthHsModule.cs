using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    public class GDRWidthHsModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return Weldalio.Sdk.ModuleModel.WidgetKeys.GDRWidthHs; }
        }

        public override Sdk.ModuleModel.Widget CreateWidget()
        {
            return new GDRWidthHsWidget(this);
        }
    }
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
