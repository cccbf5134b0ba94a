/*
 * Contract for the UI window service reached through IBusinessServices. It builds notification
 * windows from a NotifyWindowStyle, shows dialogs and web windows, and shows tip popups placed
 * relative to an element.
 */
using Weldalio.Notification;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.Notification
{
    public interface IWindowsService
    {
        Window MakeNotifyWindow(NotifyWindowStyle notifyParams);

        void OpenWebWindow(string url, string title, double width, double height);

        bool? ShowDialogWithLayer(Window window);

        void TipBoxShow(string messageKey, string text, UIElement uie, PlacementMode mode, int timespan = 1);

        void ShowFeedbackWindow();

        void ShowDefaultTipByText(FrameworkElement targetUI, string text);

        void ShowWechartRegWindow();
    }
}
