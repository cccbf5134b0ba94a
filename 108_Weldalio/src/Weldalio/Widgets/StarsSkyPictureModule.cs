/*
 * Supplies the StarsSkyPicture widget key and builds a new StarsSkyPictureWidget bound to this
 * module each time CreateWidget is called.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class StarsSkyPictureModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.StarsSkyPicture;

        public override Widget CreateWidget()
        {
            return new StarsSkyPictureWidget(this);
        }
    }
}
