/*
 * Converts screen coordinates into DPI-scaled units by dividing them by the scale from
 * WeldalioOSHelpers.GetDpiScale.
 */
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace Weldalio.Util
{
    internal static class ScreenHelper
    {
        /// <summary>
        /// 通过Dpi转化,获取点所在屏幕的工作区域
        /// </summary>
        /// <param name="point"></param>
        public static Rectangle GetDpiAdaptiveWorkingAreaFromPoint(Point point)
        {
            var currentScreen = Screen.FromPoint(point);
            var screenScale = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
            // Each edge of the working area is divided by the scale and truncated, so a working
            // area 2880 wide at scale 1.5 becomes 1920 wide.
            var rectangle = new Rectangle
            {
                X = (int)(currentScreen.WorkingArea.X / screenScale),
                Y = (int)(currentScreen.WorkingArea.Y / screenScale),
                Width = (int)(currentScreen.WorkingArea.Width / screenScale),
                Height = (int)(currentScreen.WorkingArea.Height / screenScale)
            };

            return rectangle;
        }

        /// <summary>
        /// 通过Dpi转化,获取真实鼠标的位置
        /// </summary>
        public static Point GetDpiAdaptiveMousePoint()
        {
            var point = Cursor.Position;
            var screenScale = (float)Weldalio.UI.WeldalioOSHelpers.GetDpiScale();
            // The cursor position is divided the same way, so (1500, 900) at scale 1.5 becomes
            // (1000, 600).
            point = new Point() { X = (int)(point.X / screenScale), Y = (int)(point.Y / screenScale) };
            return point;
        }
    }
}
