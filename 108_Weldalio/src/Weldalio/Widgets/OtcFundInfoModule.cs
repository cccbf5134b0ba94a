/*
 * Module that registers under the OtcFundInfos widget key and creates a new OtcFundInfoWidget
 * bound to itself.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    public class OtcFundInfoModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.OtcFundInfos;
        public override Widget CreateWidget()
        {
            return new OtcFundInfoWidget(this);
        }
    }
}
