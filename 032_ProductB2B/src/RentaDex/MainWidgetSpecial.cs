using Weldalio.NanoApps.LegacyPages;
using TabNames = Weldalio.NanoApps.LegacyPages.TabNames;
using Weldalio.NanoApps.NewPage;
using Weldalio.Sdk;
using Weldalio.Sdk.MainMenu;
using Weldalio.Sdk.MalesModel;
using Weldalio.Sdk.ModuleModel;
using WeldalioEdwardApplication.DataSupply;
using WeldalioNext.Sdk.AppRouting;

namespace Product.B2B.RentaDex
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module) { }
    }
}
