/*
 * Converts between the physical pixels that Windows Forms reports and DPI-scaled units, using the
 * factor from WeldalioOSHelpers.GetDpiScale, which is read anew on every call. Three methods find
 * a screen from a rectangle, a window handle or a point and divide its working area by that
 * factor. The cursor position and RectangleTransactionByDpi use the same division.
 * IsPointWithinScreen goes the other way: it multiplies before testing against every screen.
 */
using System.Drawing;
using System.Linq;
using System.Windows;
using Rectangle = System.Drawing.Rectangle;

namespace Weldalio.Util
{
    /// <summary>
    /// 屏幕信息相关
    /// </summary>
    public static class ScreenHelper
    {
        /// <summary>
        /// 根据Rectangle获取自适应DPI后的所在屏幕可用区域.
        /// </summary>
        /// <param name="rect">区域</param>
        public static Rectangle GetDpiAdaptiveWorkingAreaFromRectangle(Rectangle rect)
        {
            // Screen.FromRectangle picks the screen holding the largest part of rect, so a
            // rectangle spanning two monitors maps to one of them.
            var screen = System.Windows.Forms.Screen.FromRectangle(rect);

            float dpi = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
            // Each field is divided by the scale and truncated toward zero by the int cast; at
            // scale 1.25, a working-area width of 1366 gives 1092.8, stored as 1092.
            return
                    new Rectangle
                    {
                        X = (int)(screen.WorkingArea.X / dpi),
                        Y = (int)(screen.WorkingArea.Y / dpi),
                        Width = (int)(screen.WorkingArea.Width / dpi),
                        Height = (int)(screen.WorkingArea.Height / dpi)
                    };
        }

        /// <summary>
        /// 根据HWND获取自适应DPI后的所在屏幕可用区域.
        /// </summary>
        /// <param name="hwnd">句柄</param>
        public static Rectangle GetDpiAdaptiveWorkingAreaFromHandle(nint hwnd)
        {
            var screen = System.Windows.Forms.Screen.FromHandle(hwnd);

            float dpi = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
            return
                    new Rectangle
                    {
                        X = (int)(screen.WorkingArea.X / dpi),
                        Y = (int)(screen.WorkingArea.Y / dpi),
                        Width = (int)(screen.WorkingArea.Width / dpi),
                        Height = (int)(screen.WorkingArea.Height / dpi)
                    };
        }
        /// <summary>
        /// 根据点坐标获取自适应DPI后的所在屏幕可用区域.
        /// </summary>
        /// <param name="point">点坐标</param>
        public static Rectangle GetDpiAdaptiveWorkingAreaFromPoint(System.Drawing.Point point)
        {
            var screen = System.Windows.Forms.Screen.FromPoint(point);

            float dpi = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
            return
                    new Rectangle
                    {
                        X = (int)(screen.WorkingArea.X / dpi),
                        Y = (int)(screen.WorkingArea.Y / dpi),
                        Width = (int)(screen.WorkingArea.Width / dpi),
                        Height = (int)(screen.WorkingArea.Height / dpi)
                    };
        }

        /// <summary>
        /// 根据DPI获取自适应DPI后的鼠标所在屏幕坐标.
        /// </summary>
        public static System.Drawing.Point GetDpiAdaptiveMousePoint()
        {
            var mousePosition = System.Windows.Forms.Cursor.Position;

            float dpi = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
            // Uses the same division as the working-area methods, so the point matches their
            // units; at scale 1.5, cursor (900, 600) becomes (600, 400).
            mousePosition = new System.Drawing.Point((int)(mousePosition.X / dpi), (int)(mousePosition.Y / dpi));

            return mousePosition;
        }

        /// <summary>
        /// 判断某个区域是否在屏幕可用区域内部
        /// </summary>
        public static bool IsPointWithinScreen(System.Windows.Point pointExpected, double width, double height)
        {
            float dpi = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
            // Multiplies rather than divides, turning scaled values back into pixels; at scale 2,
            // point (100, 50) with size 300x200 becomes a 600x400 rectangle at (200, 100).
            System.Drawing.Rectangle rec = new System.Drawing.Rectangle((int)(pointExpected.X * dpi), (int)(pointExpected.Y * dpi), (int)(width * dpi), (int)(height * dpi));

            // True only when the whole rectangle lies inside a single screen's working area; one
            // straddling two monitors gives false even if together they cover it.
            return System.Windows.Forms.Screen.AllScreens.Any(r => r.WorkingArea.Contains(rec));
        }

        /// <summary>
        /// 区域转换为DPI 如果本身的DPI就是这个值，就等于这个值；
        /// </summary>
        public static Rectangle RectangleTransactionByDpi(Rectangle rect)
        {
            // At scale 1 the rectangle comes back unchanged.
            float dpi = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
            return
                    new Rectangle
                    {
                        X = (int)(rect.X / dpi),
                        Y = (int)(rect.Y / dpi),
                        Width = (int)(rect.Width / dpi),
                        Height = (int)(rect.Height / dpi)
                    };
        }
    }
}
