//*****滑块验证******
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;
using Color = System.Windows.Media.Color;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;


namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// A drag-to-position control: a background picture drawn at 0.8 opacity with a movable piece
    /// on top, and a track below whose handle follows the piece. Dragging either the piece or the
    /// handle moves both horizontally; on release the piece's canvas position is stored in
    /// RelativeX and RelativeY and OnGetTicket is raised.
    /// </summary>
    internal class VerificationCodeSlider : UserControl
    {
        /// <summary>
        /// Piece position on the image canvas: set to the initial offsets by LoadImage and to the
        /// piece's final Canvas.Left and Canvas.Top after each completed drag.
        /// </summary>
        public double RelativeX { get; private set; } = 0;
        public double RelativeY { get; private set; } = 0;
        /// <summary>
        /// Taken from the background image passed to the constructor.
        /// </summary>
        public double ImageWidth { get; private set; } = 0;
        public double ImageHeight { get; private set; } = 0;

        private Grid gridMain;
        private Canvas canvasImg;
        private System.Windows.Controls.Image imgBack;
        private System.Windows.Controls.Image imgFront;
        private Canvas canvasSlider;
        private System.Windows.Controls.Image imgSlider;
        private Rectangle rectTrack;
        /// <summary>
        /// Set on mouse down and cleared on mouse up; move events reposition nothing unless it is
        /// true.
        /// </summary>
        private bool isCanDrag;
        /// <summary>
        /// Set by the first move during a press; mouse up records a result and raises OnGetTicket
        /// only when it is set.
        /// </summary>
        private bool isMoved;
        /// <summary>
        /// Distance from the piece's left edge to the grab point, subtracted from the pointer
        /// during a drag so the piece does not jump to the pointer.
        /// </summary>
        private double offsetX;
        private double offsetY;
        public delegate void OnGetTicketHandle();
        public event OnGetTicketHandle OnGetTicket;
        /// <summary>
        /// Created once for the type from the application's base directory, with the enum member's
        /// name as the file name, and shared by every instance.
        /// </summary>
        private static BitmapImage bmpNormal = new(new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"modules\\loginBox\\{EnumSliderType.Normal}.png")));
        private static BitmapImage bmpDragging = new(new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"modules\\loginBox\\{EnumSliderType.Dragging}.png")));
        private enum EnumSliderType
        {
            Normal,
            Error,
            Dragging
        }
        internal VerificationCodeSlider(double initX, double initY, Image imgB, Image imgF)
        {
            var g = new Grid { Margin = new Thickness(20, 15, 20, 15) };
            gridMain = g;
            canvasImg = new Canvas();
            imgBack = new System.Windows.Controls.Image();
            imgFront = new System.Windows.Controls.Image();
            canvasSlider = new Canvas();
            imgSlider = new System.Windows.Controls.Image();
            // Created here but added to the slider canvas only on mouse down and removed after a
            // completed drag; its width follows the handle.
            rectTrack = new Rectangle { Width = 0, Height = 40, Fill = (SolidColorBrush)new BrushConverter().ConvertFromString("#E5F3FF"), Stroke = (SolidColorBrush)new BrushConverter().ConvertFromString("#1E7FE8") };

            this.Background = System.Windows.Media.Brushes.White;
            gridMain.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(imgB.Height, GridUnitType.Pixel) });
            gridMain.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(15, GridUnitType.Pixel) });
            gridMain.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(42, GridUnitType.Pixel) });

            var child0 = new Grid();
            child0.Children.Add(canvasImg);
            var child2 = new Grid { Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#F7F9FA") };
            child2.Children.Add(canvasSlider);
            var child2_1 = new Border() { BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("#E4E7EB"), BorderThickness = new Thickness(1), Child = child2 };

            gridMain.AddChild(child0, 0, 0);
            gridMain.AddChild(child2_1, 0, 2);
            // Images, positions and handlers are all set up in LoadImage; if it throws, Content is
            // never assigned and the control shows nothing.
            LoadImage(initX, initY, imgB, imgF);
        }
        private void LoadImage(double initX, double initY, Image imgB, Image imgF)
        {
            try
            {
                Canvas.SetLeft(imgFront, initX);
                Canvas.SetTop(imgFront, initY);
                // Both GDI+ bitmaps can be disposed right after conversion because ToImageSource
                // returns a copy of their pixels.
                using (Bitmap bmpBack = SetOpacity(imgB, 0.8f))
                {
                    imgBack.Source = ToImageSource(bmpBack);
                }

                using (Bitmap bmpFront = new Bitmap(imgF))
                {
                    imgFront.Source = ToImageSource(bmpFront);
                }
                canvasImg.Children.Add(imgBack);
                canvasImg.Children.Add(imgFront);
                // The handle starts at the piece's X so the two line up before any drag.
                Canvas.SetLeft(imgSlider, initX);
                Canvas.SetTop(imgSlider, 0);
                imgSlider.Source = bmpNormal;
                canvasSlider.Children.Add(imgSlider);

                // Piece and handle share the same three handlers, so a drag can start on either;
                // PreviewMouseMove is the tunnelling event, seen before the images' own MouseMove.
                imgFront.MouseDown += ImgFrontMouseDown;
                imgFront.MouseUp += ImgFrontMouseUp;
                imgFront.PreviewMouseMove += ImgFrontMouseMove;
                imgSlider.MouseDown += ImgFrontMouseDown;
                imgSlider.MouseUp += ImgFrontMouseUp;
                imgSlider.PreviewMouseMove += ImgFrontMouseMove;
                RelativeX = initX;
                RelativeY = initY;
                ImageWidth = imgB.Width;
                ImageHeight = imgB.Height;
                Content = gridMain;
            }
            catch (Exception ex)
            {
                Logger.Debug("滑块构造异常:" + ex.Message, true);
            }
        }



        /// <summary>
        /// 鼠标拖动
        /// </summary>
        /// <param name="e"></param>
        private void HandleMouseMove(MouseEventArgs e)
        {
            if (isCanDrag)
            {
                try
                {
                    // Capture goes to whichever image raised the event, so moves keep arriving
                    // after the pointer leaves it; a source that is not an Image throws and is
                    // logged.
                    var imageControl = (System.Windows.Controls.Image)e.OriginalSource;
                    imageControl.CaptureMouse();
                    isMoved = true;
                    imgSlider.Source = bmpDragging;
                    // Grabbed 10 pixels into the piece (offsetX 10) with the pointer at x 130 on
                    // the image canvas puts the piece at 120; the track is 2 wider than the
                    // handle's left offset. Any position at or left of zero pins both to 0 and
                    // empties the track.
                    if (e.GetPosition(canvasImg).X - offsetX > 0)
                    {
                        Canvas.SetLeft(imgFront, e.GetPosition(canvasImg).X - offsetX);
                        Canvas.SetLeft(imgSlider, e.GetPosition(canvasSlider).X - offsetX);

                        rectTrack.Width = (e.GetPosition(canvasSlider).X - offsetX) + 2;
                    }
                    else
                    {
                        Canvas.SetLeft(imgFront, 0);
                        Canvas.SetLeft(imgSlider, 0);
                        rectTrack.Width = 0;
                    }


                }
                catch (Exception ex)
                {
                    Logger.Debug("滑块拖动异常" + ex.Message, true);
                }
            }
        }
        private void ImgFrontMouseMove(object sender, MouseEventArgs e)
        {
            HandleMouseMove(e);
        }

        /// <summary>
        /// 点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgFrontMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                isCanDrag = true;
                // Offsets are measured from the piece even when the press lands on the handle, so
                // the handle is moved at once from the slider canvas pointer position.
                offsetX = e.GetPosition(canvasImg).X - Canvas.GetLeft(imgFront);
                offsetY = e.GetPosition(canvasImg).Y - Canvas.GetTop(imgFront);
                this.Cursor = System.Windows.Input.Cursors.Hand;
                imgSlider.Source = bmpDragging;
                Canvas.SetLeft(imgSlider, e.GetPosition(canvasSlider).X - offsetX);
                // Adding an element that is already a child throws, so the track is added only
                // once per press.
                if (!canvasSlider.Children.Contains(rectTrack))
                {
                    canvasSlider.Children.Add(rectTrack);
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("滑块拖动点击异常:" + ex.Message, true);
            }
        }

        /// <summary>
        /// Clears isCanDrag first so later move events stop moving the piece.
        /// </summary>
        private void ImgFrontMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click with no movement clears the drag flag and reports nothing.
            isCanDrag = false;
            if (isMoved)
            {
                try
                {
                    isMoved = false;
                    var imageControl = (System.Windows.Controls.Image)e.OriginalSource;
                    imageControl.ReleaseMouseCapture();

                    // Stored before OnGetTicket is raised, so its handlers read the final
                    // position.
                    RelativeX = Canvas.GetLeft(imgFront);
                    RelativeY = Canvas.GetTop(imgFront);
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    OnGetTicket.Invoke();
                    imgSlider.Source = bmpNormal;
                    if (canvasSlider.Children.Contains(rectTrack))
                    {
                        canvasSlider.Children.Remove(rectTrack);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug("滑块拖动点击异常:" + ex.Message, true);
                }
            }

        }

        /// <summary>
        /// The HBITMAP is deleted once WPF has copied it into the image source.
        /// </summary>
        private static ImageSource ToImageSource(Bitmap bitmap)
        {
            // GetHbitmap allocates a GDI bitmap owned by the caller; the finally block frees it
            // even if conversion throws.
            IntPtr hBitmap = bitmap.GetHbitmap();  //转换位图
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                        Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                Weldalio.UI.Theming.WinApi.DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// 调整图片透明度
        /// </summary>
        /// <param name="imgSource"></param>
        /// <param name="opacity">不透明度，取值0到1</param>
        /// <returns></returns>
        private Bitmap SetOpacity(Image imgSource, float opacity)
        {
            // A new ColorMatrix is the identity; Matrix33 scales alpha, so with 0.8 an alpha of
            // 255 becomes 204 while colours stay unchanged.
            ColorMatrix colormatrix = new ColorMatrix();// 颜色矩阵
            colormatrix.Matrix33 = opacity;// 颜色矩阵设置为一个透明度的颜色矩阵

            using ImageAttributes imgAttributes = new ImageAttributes();// 定义一个图像属性
                                                                  // 用到一个默认色彩调整，图片增加透明度
            imgAttributes.SetColorMatrix(colormatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);


            using Image img = new Bitmap(imgSource.Width, imgSource.Height);
            using (Graphics g = Graphics.FromImage(img))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.DrawImage(
                    imgSource,
                    new System.Drawing.Rectangle(0, 0, imgSource.Width, imgSource.Height),
                    0, 0, imgSource.Width, imgSource.Height,
                    GraphicsUnit.Pixel, imgAttributes // 这里设置颜色调整属性
                );
            }
            // Returns a copy because img is disposed when the method ends; the caller owns and
            // disposes the result.
            return new Bitmap(img);
        }
    }
}
