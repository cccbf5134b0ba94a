/*
 * Main widget for the CyraRio edition that swaps in its own announcement manager.
 */
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.CyraRio
{
    class MainWidgetSpecial : MainWidget
    {
        public MainWidgetSpecial(ViewableModule parent_module) : base(parent_module)
        {
            // Runs after the base constructor, so the static instance is replaced every time a
            // widget is built.
            AnnouncementManager.Instanse = new AnnouncementManagerSpecial();
        }
    }
}
