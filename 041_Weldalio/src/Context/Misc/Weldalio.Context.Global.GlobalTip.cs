/*
 * Shows and hides a tip by raising GlobalTipRoutedEvents.ToolTipPopEvent, so a handler on the
 * event's route opens or closes the popup. Both methods raise the same event and differ only in
 * what the args carry.
 */
using Weldalio.Sdk.@global;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IGlobalTip))]
    class GlobalTip : Singleton<GlobalTip>, IGlobalTip
    {

        public void ShowTip(UIElement tipContent, UIElement placementTarget, Point offset, PlacementMode placement)
        {
            var e = new GlobalTipRoutedEventArgs();
            e.RoutedEvent = GlobalTipRoutedEvents.ToolTipPopEvent;
            e.Placement = placement;
            e.HorizontalOffset = offset.X;
            e.VerticalOffset = offset.Y;
            e.Content = tipContent;
            e.PlacementTarget = placementTarget;
            e.IsOpen = true;

            // The event is raised on the placement target itself, so only handlers on that
            // element's route see it. The args carry the content, placement mode and offsets the
            // handler needs to place the tip.
            placementTarget.RaiseEvent(e);
        }


        public void HideTip(UIElement parentUI)
        {
            var e = new GlobalTipRoutedEventArgs();
            e.RoutedEvent = GlobalTipRoutedEvents.ToolTipPopEvent;
            e.IsOpen = false;

            // The hide args carry only IsOpen false, with no content, target or placement, and are
            // raised from the element the caller passes in.
            parentUI.RaiseEvent(e);
        }
    }
}
