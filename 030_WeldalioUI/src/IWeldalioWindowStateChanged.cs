/*
 * Passes the main window's WindowState to implementers through a single callback.
 */
using System.Windows;

namespace Weldalio.UI
{
    public interface IWeldalioWindowStateChanged
    {
        void HandleWeldalioWindowStateChanged(WindowState main_window_state);
    }
}
