using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Weldalio.Screenshot.Interface;
using Weldalio.Screenshot.Interop;
using Weldalio.Screenshot.ViewModels;

namespace Weldalio.Screenshot.Helpers
{
    /// <summary>
    /// What is shot: the whole screen under the mouse, or an area of the client (its main window).
    /// </summary>
    public enum WeldalioScreenMode
    {
        FullScreenMode,
        ClientScreenshot,
    }

    /// <summary>
    /// Takes screenshots: the pixels of the screen area asked for, as a frozen bitmap. No cutting or
    /// drawing window is shown: the whole area is taken and no figure is drawn
    /// (<see cref="ScreenshotConfigModel.FigureCount"/> stays 0).
    /// </summary>
    public class ScreenshotHelper
    {
        private IHSLogger _logger;
        private IBratenorSender _sender;

        public ScreenshotConfigModel ConfigModel { get; } = new ScreenshotConfigModel();

        public void InitLogger(IHSLogger logger, IBratenorSender sender)
        {
            _logger = logger;
            _sender = sender;
        }

        /// <summary>
        /// Shoots <paramref name="bounds"/> (physical pixels) in <see cref="WeldalioScreenMode.ClientScreenshot"/>
        /// mode, else the screen that holds <paramref name="point"/>; returns the image and the area taken.
        /// </summary>
        public Tuple<BitmapSource, Rect> StartScreenshot(WeldalioScreenMode mode, NativeMethods.POINT point, Rect bounds = default, bool isClient = false)
        {
            if (mode != WeldalioScreenMode.ClientScreenshot || bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(point.X, point.Y)).Bounds;
                bounds = new Rect(screen.X, screen.Y, screen.Width, screen.Height);
            }
            ConfigModel.FigureCount = 0;
            _logger?.Info($"StartScreenshot {mode} {bounds}");
            try
            {
                using (var bitmap = new System.Drawing.Bitmap((int)bounds.Width, (int)bounds.Height))
                {
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen((int)bounds.X, (int)bounds.Y, 0, 0, bitmap.Size);
                    }
                    IntPtr hBitmap = bitmap.GetHbitmap();
                    try
                    {
                        var source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        source.Freeze();
                        return Tuple.Create((BitmapSource)source, bounds);
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.Error("StartScreenshot: " + e.Message);
                return Tuple.Create((BitmapSource)null, bounds);
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }

    public static class Extensions
    {
        /// <summary>
        /// The window's handle.
        /// </summary>
        public static IntPtr GetHandle(this Window window)
        {
            return new WindowInteropHelper(window).Handle;
        }
    }

    public static class Win32Helper
    {
        /// <summary>
        /// The mouse position in physical screen pixels.
        /// </summary>
        public static NativeMethods.POINT GetPhysicalMousePosition()
        {
            NativeMethods.GetPhysicalCursorPos(out var point);
            return point;
        }
    }

    public static class RectHelper
    {
        /// <summary>
        /// The rectangle with <paramref name="horizontal"/> taken off its left and right sides and
        /// <paramref name="vertical"/> off its top and bottom (no smaller than empty).
        /// </summary>
        public static Rect ShrinkRect(Rect rect, double horizontal, double vertical)
        {
            return new Rect(rect.X + horizontal, rect.Y + vertical,
                Math.Max(0, rect.Width - 2 * horizontal), Math.Max(0, rect.Height - 2 * vertical));
        }
    }
}

namespace Weldalio.Screenshot.Controls
{
    /// <summary>
    /// The screenshot window's margins: how far a maximized window reaches past the screen on each side.
    /// </summary>
    public static class WeldalioScreenshootWindow
    {
        public const double LEFT_MARGIN = 8;

        public const double BOTTOM_MARGIN = 8;
    }
}
