/*
 * Captures images of a screen or of a WPF grid. The two screen methods copy the whole bounds of a
 * System.Windows.Forms.Screen with GDI+ and scale it to a tenth through ZoomBitMap. They then
 * either return a WPF BitmapImage decoded from JPEG bytes by GetImageFromBytes, or write a PNG
 * file. GridScreenShot renders a grid at full size over a theme background and writes PNG or JPEG
 * depending on the file extension. The two file-writing methods log failures through APMLogger
 * instead of throwing.
 */
using System;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    public static class ScreenCutHelper
    {
        /// <summary>
        /// 获取屏幕截图
        /// </summary>
        /// <param name="currentScreen">当前窗口所在屏幕</param>
        public static BitmapImage GetScreenCutBitmapImage(System.Windows.Forms.Screen currentScreen)
        {
            if (currentScreen == null) {
                return null;
            }
            int imgWidth = currentScreen.Bounds.Width;
            int imgheight = currentScreen.Bounds.Height;
            // Bounds X and Y can be negative on multi-monitor desktops; CopyFromScreen reads from
            // those desktop coordinates and writes at 0,0 of the bitmap.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(imgWidth, imgheight, System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap)) {
                    g.CopyFromScreen(currentScreen.Bounds.X, currentScreen.Bounds.Y, 0, 0, new System.Drawing.Size(imgWidth, imgheight), System.Drawing.CopyPixelOperation.SourceCopy);
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    // Ceiling keeps every dimension at least one pixel for a non-empty screen:
                    // 1366 by 768 gives 137 by 77, and 1920 by 1080 gives 192 by 108.
                    int zoomWidth = (int)Math.Ceiling(imgWidth / 10.0);
                    int zoomHeight = (int)Math.Ceiling(imgheight / 10.0);
                    // ZoomBitMap disposes the bitmap it is given, so bitmap is not read after this
                    // call.
                    System.Drawing.Bitmap zoomedBitmap = ZoomBitMap(bitmap, zoomWidth, zoomHeight);
                    zoomedBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    zoomedBitmap.Dispose();
                    // The JPEG bytes are copied out with ToArray and decoded into a WPF image, so
                    // the result does not depend on the GDI+ bitmaps disposed here.
                    return GetImageFromBytes(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// 保存屏幕截图
        /// </summary>
        /// <param name="currentScreen">当前窗口所在屏幕</param>
        /// <param name="saveDir">存储路径</param>
        /// <param name="imgName">图片名称</param>
        public static string SaveScreenCutImg(System.Windows.Forms.Screen currentScreen, string saveDir, string imgName)
        {
            string path = string.Empty;
            // Returns an empty string for a null screen, the same value a caller gets if capture
            // fails before path is set.
            if (currentScreen == null) {
                return path;
            }
            int imgWidth = currentScreen.Bounds.Width;
            int imgheight = currentScreen.Bounds.Height;
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(imgWidth, imgheight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap)) {
                    g.CopyFromScreen(currentScreen.Bounds.X, currentScreen.Bounds.Y, 0, 0, new System.Drawing.Size(imgWidth, imgheight), System.Drawing.CopyPixelOperation.SourceCopy);
                }
                if (!System.IO.Directory.Exists(saveDir))
                {
                    System.IO.Directory.CreateDirectory(saveDir);
                }
                // path is assigned before scaling and saving, so an exception in those steps is
                // logged and the combined path is still returned.
                path = System.IO.Path.Combine(saveDir, imgName);
                using (MemoryStream ms = new MemoryStream())
                {
                    int zoomWidth = (int)Math.Ceiling(imgWidth / 10.0);
                    int zoomHeight = (int)Math.Ceiling(imgheight / 10.0);
                    // ZoomBitMap disposes the full-size bitmap, and bitmap then holds the scaled
                    // copy that the finally block disposes. If something throws before this line,
                    // the finally block disposes the full-size bitmap instead.
                    bitmap = ZoomBitMap(bitmap, zoomWidth, zoomHeight);
                    // Always writes PNG data, whatever extension imgName has.
                    bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "ScreenCutHelper.SaveScreenCutImg", ex.ToString() ?? "");
            }
            finally
            {
                bitmap.Dispose();
            }
            return path;
        }

        /// <summary>
        /// OnLoad makes EndInit decode the whole stream at once, so the image stays usable after
        /// the using block closes the MemoryStream.
        /// </summary>
        public static BitmapImage GetImageFromBytes(byte[] imgBytes)
        {
            using (MemoryStream ms = new MemoryStream(imgBytes))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = ms;
                bitmap.EndInit();
                return bitmap;
            }
        }

        /// <summary>
        /// Stretches the whole source into a width by height rectangle with the fastest,
        /// lowest-quality settings, without keeping the aspect ratio, and disposes the source. The
        /// caller owns only the returned bitmap, and a zero width or height makes the Bitmap
        /// constructor throw ArgumentException.
        /// </summary>
        public static System.Drawing.Bitmap ZoomBitMap(System.Drawing.Bitmap bitmap, int width, int height)
        {
            System.Drawing.Image imageSource = (System.Drawing.Image)bitmap;
            System.Drawing.Bitmap newBitmap = new System.Drawing.Bitmap(width, height);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(newBitmap);
            graphics.Clear(System.Drawing.Color.Transparent);
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
            graphics.DrawImage(imageSource,
                               new System.Drawing.Rectangle(0, 0, width, height),
                               0,
                               0,
                               imageSource.Width,
                               imageSource.Height,
                               System.Drawing.GraphicsUnit.Pixel);
            graphics.Dispose();
            imageSource.Dispose();
            return newBitmap;
        }

        /// <summary>
        // 在当前线程获取一个Panel界面的截图
        /// </summary>
        public static void GridScreenShot(string saveDir, string fileName, Grid chartGrid)
        {
            if (string.IsNullOrEmpty(saveDir) || string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // The grid must belong to the calling thread: reading its size from another thread
            // throws, and the catch below logs the exception.
            try
            {
                if (!Directory.Exists(saveDir))
                {
                    Directory.CreateDirectory(saveDir);
                }

                string fullPath = Path.Combine(saveDir, fileName);
                // The pixel size is the grid's actual size cut to whole numbers at 96 DPI, so
                // 800.6 becomes 800. A grid not yet laid out has zero size, and the exception this
                // raises is logged.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)chartGrid.ActualWidth, (int)chartGrid.ActualHeight, 96, 96, PixelFormats.Default);
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // The F1 background is drawn first so that transparent areas of the grid come
                    // out in that colour, which matters for JPEG since it has no alpha channel.
                    drawingContext.DrawRectangle(Theme.Brushes[BrushKeys.F1], null, new Rect(new Point(0, 0), new Size(chartGrid.ActualWidth, chartGrid.ActualHeight)));
                    VisualBrush visualBrush = new VisualBrush(chartGrid);
                    drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(0, 0), new Size(chartGrid.ActualWidth, chartGrid.ActualHeight)));
                }
                bmp.Render(drawingVisual);

                BitmapEncoder pngEncoder;
                // The lowered extension is checked with Contains, so ".PNG" gives PNG, while any
                // other extension, or none, gives JPEG data.
                if (Path.GetExtension(fileName).ToLower().Contains("png")){
                    pngEncoder = new PngBitmapEncoder();
                } else {
                    pngEncoder = new JpegBitmapEncoder();
                }
                pngEncoder.Frames.Add(BitmapFrame.Create(bmp));
                if (File.Exists(fullPath))
                {
                    // FileMode.Create truncates the existing file, so no old bytes remain at the
                    // end when the new image is smaller.
                    using (Stream stm = new FileStream((fullPath), FileMode.Create))
                    {
                        pngEncoder.Save(stm);
                    }
                }
                else
                {
                    using (Stream stm = File.Create(fullPath))
                    {
                        pngEncoder.Save(stm);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "ScreenCutHelper.ScreenShot", ex.ToString() ?? "");
            }
        }
    }
}
