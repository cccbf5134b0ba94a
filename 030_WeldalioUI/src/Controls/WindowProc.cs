using System;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Hook for raw window messages on a WeldalioWindow. Setting handled to true stops further
    /// processing of the message, and the IntPtr return value becomes the message result.
    /// </summary>
    public delegate IntPtr WindowProc(WeldalioWindow window, System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled);
}
