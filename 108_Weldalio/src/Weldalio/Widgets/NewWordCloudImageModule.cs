/*
 * Module that reports the new word cloud image widget key and builds a NewWordCloudImageWidget
 * bound to itself on each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class NewWordCloudImageModule : ViewableModule
    {

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.NewWordCloudImageWidget;
            }
        }
        
        public override Widget CreateWidget()
        {
            return new NewWordCloudImageWidget(this);
        }
    }
}
