/*
 * Module that reports the notification center widget key and creates a NotificationCenterWidget
 * bound to itself on each CreateWidget call.
 */
using Weldalio.Context;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;

namespace Weldalio.Widgets
{
    public class NotificationCenterModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.NotificationCenter;
            }
        }

        public override Widget CreateWidget()
        {
            return new NotificationCenterWidget(this);
        }
    }
}
