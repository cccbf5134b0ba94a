/*
 * Reports the screen's horizontal DPI as a scale factor relative to the 96 DPI baseline.
 */
using System;
using System.Drawing;

namespace Weldalio.DrawLineLib
{
    public class WeldalioOSHelpers
    {
        public static double GetDpiScale()
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // For example, 144 DPI gives 1.5.
                return g.DpiX / 96.0d;
            }
        }
    }
}
