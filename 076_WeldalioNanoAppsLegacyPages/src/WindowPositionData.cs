/*
 * Holds saved window bounds in device-independent units and restores them onto the current
 * screens. IsValid rejects NaN or infinite values and sizes that are not positive.
 * TryGetRestoredPosition scales the bounds to pixels by OS.dpi_scale and picks the screen whose
 * working area overlaps them most. It then clamps the top-left corner so the window fits in that
 * area, or returns false with the saved coordinates when no screen overlaps.
 */
using System;
using System.Linq;

using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using System.Windows;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using OS = Weldalio.Sdk.Misc.OS;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 窗口位置数据（用于保存和验证）
    /// </summary>
    public class WindowPositionData
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Top { get; set; }
        public double Left { get; set; }

        /// <summary>
        /// 验证位置数据是否有效
        /// </summary>
        public bool IsValid()
        {
            return IsValidDimension(Width) && IsValidDimension(Height) &&
                   IsValidPosition(Top) && IsValidPosition(Left);
        }

        private static bool IsValidDimension(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value) && value > 0;
        }

        /// <summary>
        /// Negative positions are allowed, since screens can lie left of or above the primary one.
        /// </summary>
        private static bool IsValidPosition(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        public bool TryGetRestoredPosition(out double restoredLeft, out double restoredTop)
        {
            //从配置文件里读出来的
            var scale = OS.dpi_scale;
            // Width and height are kept at least one pixel so the rectangle is never empty.
            var windowRect = new System.Drawing.Rectangle(
                (int)Math.Round(Left * scale),
                (int)Math.Round(Top * scale),
                Math.Max((int)Math.Round(Width * scale), 1),
                Math.Max((int)Math.Round(Height * scale), 1));
            var targetScreen = GetBestVisibleScreen(windowRect);
            //配置文件里的跟现在连接的屏幕的比较,如果现在没有连接 被还原窗口离屏幕左上角的距离的配置文件保持一致就行

            if (targetScreen == null)
            {
                restoredLeft = Left;
                restoredTop = Top;
                return false;
            }
            var workingArea = targetScreen.WorkingArea;
            // Pixels are turned back into device-independent units: at scale 1.5 a left edge of
            // 1920 px becomes 1280.
            var workingLeft = workingArea.Left / scale;
            var workingTop = workingArea.Top / scale;
            var workingRight = workingArea.Right / scale;
            var workingBottom = workingArea.Bottom / scale;

            var minLeft = workingLeft;
            // The right bound keeps the right edge inside. A window wider than the area gets max
            // equal to min, so it is pinned left: for an area from 0 to 1280 and Width 1400,
            // maxLeft is max(0, -120) = 0.
            var maxLeft = Math.Max(workingLeft, workingRight - Width);
            var minTop = workingTop;
            var maxTop = Math.Max(workingTop, workingBottom - Height);
            //在屏幕外,坐标  名称:工作区域等于整个屏幕去掉任务栏之后的区域范围
            //应该保证被还原窗口的左上角的坐标要在工作区内.   同时右下角的坐标要在工作区内部.
            //最大值为最小值:相当于是定死了.
            restoredLeft = Clamp(Left, minLeft, maxLeft);
            restoredTop = Clamp(Top, minTop, maxTop);
            //拿到
            return true;
        }

        private static System.Windows.Forms.Screen GetBestVisibleScreen(System.Drawing.Rectangle windowRect)
        {
            System.Windows.Forms.Screen bestScreen = null;
            var bestArea = 0;

            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                var workingArea = System.Drawing.Rectangle.Intersect(screen.WorkingArea, windowRect);
                // Only a strictly larger overlap replaces the best, so on a tie the earlier screen
                // in AllScreens wins.
                var area = workingArea.Width > 0 && workingArea.Height > 0 ? workingArea.Width * workingArea.Height : 0;
                if (area <= 0 || area <= bestArea)
                    continue;

                bestArea = area;
                bestScreen = screen;
            }

            return bestScreen;
        }

        private static double Clamp(double value, double min, double max)
        {
            // An inverted range yields min.
            if (min > max)
                return min;

            return Math.Min(Math.Max(value, min), max);
        }
    }
}
