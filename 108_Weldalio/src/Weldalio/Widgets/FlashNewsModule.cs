/*
 * Registers the flash-news widget: WidgetKey returns WidgetKeys.FlashNews, and CreateWidget builds
 * a new FlashNewsWidget owned by this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class FlashNewsModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {
        /// <summary>
        /// WidgetKey
        /// </summary>
        public override string WidgetKey
        {
            get => WidgetKeys.FlashNews;
        }

        public override Widget CreateWidget()
        {
            return new FlashNewsWidget(this);
        }
    }
}
