/*
 * Converts Windows Forms screen geometry into units divided by the system DPI ratio, and checks
 * whether a WPF-space rectangle fits on one monitor. The three GetDpiAdaptiveWorkingArea methods
 * differ only in how they pick the screen (by rectangle, window handle or point). All three divide
 * by the DPI read from a desktop Graphics. IsPointWithinScreen goes the other way: it scales the
 * requested rectangle up by the ratio GetCurrentScreenDpi reports for the main window's screen. It
 * then tests the result against each monitor's current display mode from EnumDisplaySettings.
 * SystemDpiScaling maps one window's DPI to a scaling factor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Util;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Weldalio.Util;

public static class ScreenHelper
{
    [DllImport("user32.dll")]
    private static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

    public static System.Drawing.Rectangle GetDpiAdaptiveWorkingAreaFromRectangle(System.Drawing.Rectangle rect)
    {
        using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
        {
            var screen = System.Windows.Forms.Screen.FromRectangle(rect);
            // A Graphics from a zero handle reports the desktop DPI, so every monitor gets the
            // same scale; at 144 DPI the scale is 1.5 and a 1920-wide working area becomes 1280.
            var scale = graphics.DpiX / 96f;
            System.Drawing.Rectangle workingArea = default;
            // Each value is truncated after division, so 1000 / 1.5 gives 666, not 667.
            workingArea.X = (int)(screen.WorkingArea.X / scale);
            workingArea.Y = (int)(screen.WorkingArea.Y / scale);
            workingArea.Width = (int)(screen.WorkingArea.Width / scale);
            workingArea.Height = (int)(screen.WorkingArea.Height / scale);

            return workingArea;
        }
    }

    public static System.Drawing.Rectangle GetDpiAdaptiveWorkingAreaFromWindow(Window win)
    {
        // Handle is zero until the window's native handle has been created.
        var hwnd = new WindowInteropHelper(win).Handle;
        return GetDpiAdaptiveWorkingAreaFromHandle(hwnd);
    }

    public static System.Drawing.Rectangle GetDpiAdaptiveWorkingAreaFromHandle(IntPtr hwnd)
    {
        using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
        {
            var screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            var scale = graphics.DpiX / 96f;
            System.Drawing.Rectangle workingArea = default;
            workingArea.X = (int)(screen.WorkingArea.X / scale);
            workingArea.Y = (int)(screen.WorkingArea.Y / scale);
            workingArea.Width = (int)(screen.WorkingArea.Width / scale);
            workingArea.Height = (int)(screen.WorkingArea.Height / scale);

            return workingArea;
        }
    }

    public static System.Drawing.Rectangle GetDpiAdaptiveWorkingAreaFromPoint(System.Drawing.Point point)
    {
        using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
        {
            var screen = System.Windows.Forms.Screen.FromPoint(point);
            var scale = graphics.DpiX / 96f;
            System.Drawing.Rectangle workingArea = default;
            workingArea.X = (int)(screen.WorkingArea.X / scale);
            workingArea.Y = (int)(screen.WorkingArea.Y / scale);
            workingArea.Width = (int)(screen.WorkingArea.Width / scale);
            workingArea.Height = (int)(screen.WorkingArea.Height / scale);

            return workingArea;
        }
    }

    public static System.Drawing.Point GetDpiAdaptiveMousePoint()
    {
        using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
        {
            // Get the mouse position
            var mousePos = System.Windows.Forms.Cursor.Position;
            var scale = graphics.DpiX / 96f;
            // The cursor is divided by the same desktop ratio, so at 120 DPI the point (1250, 500)
            // becomes (1000, 400).
            mousePos = new System.Drawing.Point((int)(mousePos.X / scale), (int)(mousePos.Y / scale));
            return mousePos;
        }
    }

    public static bool IsPointWithinScreen(System.Windows.Point pointExpected, double width, double height)
    {
        var mainWindow = System.Windows.Application.Current.MainWindow;
        // The ratio comes from the screen holding the main window's bounds (cast to int) and is
        // applied to every screen tested below.
        var curSacleRate = GetCurrentScreenDpi(System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle((int)mainWindow.Left, (int)mainWindow.Top, (int)mainWindow.ActualWidth, (int)mainWindow.ActualHeight)));
        // With ratio 1.5, a 400 by 300 box at (100, 100) becomes 600 by 450 at (150, 150).
        System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)(pointExpected.X * curSacleRate), (int)(pointExpected.Y * curSacleRate), (int)(width * curSacleRate), (int)(height * curSacleRate));
        foreach (var screen in System.Windows.Forms.Screen.AllScreens)
        {
            try
            {
                DEVMODE defaultDevMode = default(DEVMODE);
                // dmSize must be set to the structure size before the call, as the Win32 API
                // requires.
                defaultDevMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
                // Mode number -1 asks for the current display settings, whose bounds cover the
                // whole monitor including the taskbar.
                if (EnumDisplaySettings(screen.DeviceName, -1, ref defaultDevMode))
                {
                    System.Drawing.Rectangle other = new System.Drawing.Rectangle(defaultDevMode.dmPositionX, defaultDevMode.dmPositionY, defaultDevMode.dmPelsWidth, defaultDevMode.dmPelsHeight);
                    // Contains needs the whole rectangle inside one monitor, so a box straddling
                    // two monitors returns false.
                    if (other.Contains(rect))
                    {
                        return true;
                    }
                    // Once the mode was read, the working area of this screen is not checked.
                    continue;
                }
                // The working area is used only when the display mode could not be read, or after
                // an exception.
                if (screen.WorkingArea.Contains(rect))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "ScreenHelper.IsPointWithinScreen");
                if (screen.WorkingArea.Contains(rect))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static double SystemDpiScaling(IntPtr hwnd)
    {
        // Unlike the other methods, this reads the DPI of the given window handle.
        using (var graphics = System.Drawing.Graphics.FromHwnd(hwnd))
        {
            // Each 24 DPI above 96 adds 25 percent.
            switch (graphics.DpiX)
            {
                // 100%
                case 96:
                    return 1;

                // 125%
                case 120:
                    return 1.25;

                // 150%
                case 144:
                    return 1.5;

                // 175%（特殊情况）
                case 168:
                    return 1.75;

                // 200%
                case 192:
                    return 2;

                // 225%（特殊情况）
                case 216:
                    return 2.25;

                // 250%（特殊情况）
                case 240:
                    return 2.5;

                // 275%（特殊情况）
                case 264:
                    return 2.75;

                // 300%
                case 288:
                    return 3;
                // Any DPI not listed, such as 110, maps to 1 rather than a proportional value.
                default:
                    return 1;
            }
        }
    }

    private static double GetCurrentScreenDpi(System.Windows.Forms.Screen screen)
    {
        try
        {
            DEVMODE defaultDevMode = default(DEVMODE);
            defaultDevMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            if (EnumDisplaySettings(screen.DeviceName, -1, ref defaultDevMode))
            {
                using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    var scale = graphics.DpiX / 96f;
                    var actualValue = defaultDevMode.dmPelsWidth * scale;
                    // Mode width times the desktop ratio, over the screen's Bounds width, rounded
                    // to two places: 3840 pixels at 144 DPI with Bounds.Width 3840 gives 1.5.
                    return Math.Round(actualValue / screen.Bounds.Width, 2);
                }
            }
            // Returns 1 when the mode cannot be read or an exception is thrown, so callers fall
            // back to unscaled sizes.
            return 1;
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "ScreenHelper.GetCurrentScreenDpi");
            return 1;
        }
    }


    public static int GetScreenCount()
    {
        return System.Windows.Forms.Screen.AllScreens.Count();
    }

}
