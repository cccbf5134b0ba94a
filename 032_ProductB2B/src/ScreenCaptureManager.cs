/*
 * A lazily created singleton captures the main window's area of the screen, either copying it to
 * the clipboard with a tip or saving it as a PNG on a timer. StartRaise registers a shortcut whose
 * handler toggles the timer through ChangeAutoTimerEnable. Starting the timer reads the period and
 * unit settings in SetTimer and refuses to run when they are invalid. Each tick gets a bitmap from
 * GetScreenSnapshot, which builds a pixel rectangle from the window position, margins and DPI
 * scale, and writes it to the configured folder; a failed save stops the timer.
 * GetFrameElementScreen instead renders one element directly into a bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Tip;
using Weldalio.Util;
using OS = Weldalio.Sdk.Misc.OS;

namespace Product.B2B {
    class ScreenCaptureManager {
        private static object _sync = new object();   // 线程安全的单例
        /// <summary>
        /// volatile makes a thread that skips the lock see a fully built instance.
        /// </summary>
        private static volatile ScreenCaptureManager current;
        public static ScreenCaptureManager Current {
            get {
                // The outer test avoids locking once the instance exists, and the inner test under
                // the lock stops two threads that both saw null from each creating one.
                if (current == null) {
                    lock (_sync) {
                        if (current == null) {
                            current = new ScreenCaptureManager();
                        }
                    }
                }

                return current;
            }
        }
        // 截屏自动模式定时器
        private DispatcherTimer auto_timer = new DispatcherTimer() { IsEnabled = false };

        /// <summary>
        /// The only accepted unit settings, matched exactly in SetTimer as seconds, minutes and
        /// hours.
        /// </summary>
        private List<string> Uints = new List<string>() { "秒", "分", "时" };


        public bool AutoScreenCaptureEnable {
            get {
                return auto_timer.IsEnabled;
            }
        }

        public ShortcutKey ManualShortcutKey { private set; get; }  // 手动触发快捷键
        public ShortcutKey AutoShortcutKey { private set; get; }    // 自动截屏开启快捷键

        private ScreenCaptureManager () {
            // The Tick handler is attached once here, so starting and stopping the timer never
            // adds it again.
            auto_timer.Tick += new EventHandler(this.HandlerAutoScreenTick);
        }

        public void StartRaise() {
            // The null check makes repeated calls register the shortcut only once.
            if (AutoShortcutKey == null) {
                AutoShortcutKey = new ShortcutKey("function_set/information/screen_capture_auto_key_value", "function_set/information/screen_capture_auto");
                AutoShortcutKey.ShortcutHandler += this.AutoShortcutHandler;
                ShortcutKeyManager.Current.AddShortcutKeyEvent(AutoShortcutKey);
            }
        }

        // 手动捕获触发事件
        private void ManualShortcutHandler (object sender, ShortcutArgs e) {
            GetScreenSnapsshopToClopboardWithTips();
        }

        // 自动捕获触发事件
        private void AutoShortcutHandler (object sender, ShortcutArgs e) {
            ChangeAutoTimerEnable();
        }

        // 自动捕获定时器
        public void ChangeAutoTimerEnable(bool? enable = null) {
            // A null argument means toggle: with the timer running, ChangeAutoTimerEnable() stops
            // it.
            if (!enable.HasValue) {
                enable = !this.auto_timer.IsEnabled;
            }

            if (enable == true) {
                StartAutoScreen();
            } else if (enable == false) {
                StopAutoScreen();
            }
        }

        // 开始定时器
        private void StartAutoScreen() {
            // The settings are read again on every start, so a changed period takes effect the
            // next time the timer starts. Invalid settings stop the timer and show the error tip.
            if (SetTimer()) {
                // If the timer is already running, no second start or tip happens.
                if (!this.auto_timer.IsEnabled) {
                    this.auto_timer.Start();
                    ShowTipPopup("Product.Setting.Screen.TipsAutoOpen");
                }
            } else {
                this.auto_timer.Stop();
                ShowTipPopup("Product.Setting.Screen.TipsSettingError");
            }
        }

        // 停止定时器
        private void StopAutoScreen() {
            // The close tip is shown only when the timer was actually running.
            if (this.auto_timer.IsEnabled) {
                this.auto_timer.Stop();
                ShowTipPopup("Product.Setting.Screen.TipsAutoClose");
            }
        }

        // 自动截屏执行
        private void HandlerAutoScreenTick (object sender, System.EventArgs e) {
            // bitmap is declared outside the try block so finally can dispose it after both a
            // successful save and a failure.
            Bitmap bitmap = null;
            try {
                bitmap = GetScreenSnapshot();
                // A null bitmap, for example when the window is minimized, skips this tick but
                // keeps the timer running.
                if (bitmap == null) {
                    return;
                }

                // The file name comes from the local time to the second and ends in .png.
                string name = "WeldalioBitmap_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
                string dir = personal_center.instance.GetValue("function_set/information/screen_capture_auto_save_path");
                // The folder comes from settings and is created on demand.
                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }
                var path = Path.Combine(dir, name);
                bitmap.Save(path);
            } catch (Exception err) {
                // 失败后定时器状态 停止状态
                this.auto_timer.Stop();
                // Any exception, such as an unusable path, has already stopped the timer above, so
                // the same failure does not repeat on each tick.
                ShowTipPopup("Product.Setting.Screen.TipsSaveError");
                Logger.Error("HandlerAutoScreenTick 截屏失败 " + err.ToString(), true);
            } finally {
                bitmap?.Dispose();
            }
        }

        // 设置定时器
        private bool SetTimer() {
            // 时间值int值 0 < time 
            int.TryParse(personal_center.instance.GetValue("function_set/information/screen_capture_auto_save_period"), out int time);
            // A failed parse leaves 0, so a missing or non-numeric period is rejected the same way
            // as zero or a negative number.
            if (time <= 0) {
                return false;
            }
            // 时间单位
            string period_uint_value = personal_center.instance.GetValue("function_set/information/screen_capture_auto_save_period_unit");
            string uint_time = this.Uints.FirstOrDefault(it => it == period_uint_value);
            // A unit not in Uints gives null and counts as invalid settings.
            if (uint_time == null) {
                return false;
            }

            if (uint_time == "秒") {
                this.auto_timer.Interval = TimeSpan.FromSeconds(time);
            } else if (uint_time == "分") {
                this.auto_timer.Interval = TimeSpan.FromMinutes(time);
            } else if (uint_time == "时") {
                this.auto_timer.Interval = TimeSpan.FromHours(time);
            }

            return true;
        }

        public void GetScreenSnapsshopToClopboardWithTips() {
            // true means the copy succeeded, despite the variable name.
            bool screenIsNull = GetScreenSnapshotToClipboard();
            string tipsValue = "";
            if (screenIsNull) {
                tipsValue = "Product.Setting.Screen.TipsClipboardSuccess";
            } else {
                tipsValue = "Product.Setting.Screen.TipsClipboardError";
            }
            ShowTipPopup(tipsValue);
        }

        /// <summary>
        /// 保存屏幕截图板
        /// </summary>
        /// <returns></returns>
        private bool GetScreenSnapshotToClipboard() {
            try {
                // This bitmap is handed to the clipboard and not disposed here.
                var bitmap = GetScreenSnapshot();
                if (bitmap == null) {
                    return false;
                }
                System.Windows.Clipboard.SetDataObject(bitmap);
                return true;
            } catch (Exception err) {
                Logger.Error("GetScreenSnapshotToClipboard 截屏失败 " + err.ToString(), true);
            }
            return false;
        }

        /// <summary>
        /// 屏幕区域截屏
        /// </summary>
        /// <returns></returns>
        private Bitmap GetScreenSnapshot() {
            try {
                // A minimized window gives null, which callers treat as a failure.
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    return null;
                var rect = GetWindowRectangle();

                // 24-bit RGB without alpha, sized to the computed pixel rectangle.
                var bitmap = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                using (Graphics board = Graphics.FromImage(bitmap)) {
                    board.CompositingQuality = CompositingQuality.HighQuality;
                    // CopyFromScreen copies whatever is on screen in that rectangle into the
                    // bitmap's origin, including any windows lying over the main window.
                    board.CopyFromScreen(rect.X, rect.Y, 0, 0, rect.Size, CopyPixelOperation.SourceCopy);
                }
                return bitmap;
            } catch (Exception err) {
                Logger.Error("GetScreenSnapshot 截屏失败 " + err.ToString(), true);
            }
            return null;
        }

        private System.Drawing.Rectangle GetWindowRectangle() {
            Window winMain = Application.Current.MainWindow;
            // Translating the window's own origin gives (0,0); PointToScreen then gives that
            // origin in screen pixels.
            System.Windows.Point relativePoint = winMain.TranslatePoint(new System.Windows.Point(0, 0), Application.Current.MainWindow);
            relativePoint = Application.Current.MainWindow.PointToScreen(relativePoint);

            // The point is divided by the scale to get device-independent units, where margins and
            // ActualWidth live, then multiplied back. For example, at scale 1.5 a screen point
            // (300,150) becomes (200,100), and width 800 with no margins ends as 1200 pixels at
            // (300,150).
            var scale = OS.dpi_scale;
            var point = new System.Windows.Point(relativePoint.X / scale, relativePoint.Y / scale);

            var left = point.X + winMain.Margin.Left;
            var top = point.Y + winMain.Margin.Top;
            var width = winMain.ActualWidth - winMain.Margin.Left - winMain.Margin.Right;
            var height = winMain.ActualHeight - winMain.Margin.Top - winMain.Margin.Bottom;

            // Clamping moves the origin and shrinks the size by the same amount, so a window partly
            // off the left or top edge keeps its real right or bottom edge.
            if (left < 0) { width += left; left = 0; }
            if (top < 0) { height += top; top = 0; }

            left *= scale;
            top *= scale;
            width *= scale;
            height *= scale;

            // The casts to int truncate any fractional pixels.
            return new System.Drawing.Rectangle((int)left, (int)top, (int)width, (int)height);
        }

        public Bitmap GetFrameElementScreen(System.Windows.FrameworkElement ui) {
            // Hidden or null elements cannot be rendered, so they return null, just as a minimized
            // window does below.
            if (ui == null || !ui.IsVisible) {
                return null;
            }
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                return null;
            try {
                using (MemoryStream memoryStream = new MemoryStream()) {
                    // 将ui内容绘制到bitmap上
                    RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)ui.ActualWidth,
                        (int)ui.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                    renderTargetBitmap.Render(ui);

                    // 指定将被编码或解码的文件格式
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();

                    // 转换bitmap为jepg格式，并包含其中一个打包模式进行优化。
                    encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                    // 将jpeg图像保存到内存流。
                    encoder.Save(memoryStream);
                    // 将流由Image转换成Bitmap（只读获得流的数据信息）
                    Bitmap bitmap;
                    using (System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream)) {
                        // Copying into a new Bitmap frees the result from the stream, which is
                        // disposed on return.
                        bitmap = new Bitmap(image);
                    }
                    memoryStream.Dispose();
                    return bitmap;
                }
            } catch (Exception err) {
                Logger.Error("GetFrameElementScreen 截屏失败 " + err.ToString(), true);
            }
            return null;
        }

        // 调用右下角提示
        private void ShowTipPopup (string tip_string) {
            // Each caller passes one of its tip keys here; the popup is centered on the main
            // window.
            TippBox.Show(tip_string, "", Application.Current.MainWindow, PlacementMode.Center, 1);
        }
    }
}
