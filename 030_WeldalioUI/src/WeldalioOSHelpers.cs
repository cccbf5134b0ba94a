/*
 * Reads the horizontal DPI of the screen's device context and returns it as a multiple of 96; for
 * example, 144 DPI gives 1.5.
 */
using System;
using System.Drawing;

namespace Weldalio.UI
{
    public static class WeldalioOSHelpers
    {
        public static double GetDpiScale()
        {
            var ptr = IntPtr.Zero;
            using (Graphics hdc = Graphics.FromHwnd(ptr))
            {
                double dpi = (double)hdc.DpiX;
                double scalingFactor = dpi / 96.0;

                return scalingFactor;
            }
        }
    }
}
