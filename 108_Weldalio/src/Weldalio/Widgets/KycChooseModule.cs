/*
 * Viewable module under the KycChoose widget key; each CreateWidget call builds a new
 * KycChooseWidget bound to it.
 */
#nullable enable

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class KycChooseModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.KycChoose;

        public override Widget CreateWidget() => new KycChooseWidget(this);
    }
}
