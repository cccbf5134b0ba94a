/*
 * Draws a fixed 262 by 40 watermark image centred in plotArea when Visible is set. It uses the
 * white image for the light theme and the black one otherwise.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Weldalio.Common
{
    public class WaterMarkVisual : DrawingVisual, GalvoLin.Interface.IPaintDrawingVisual
    {
        private string _imgBlackPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\WaterMark\\WaterMark_Black.png");
        private string _imgWhitePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\WaterMark\\WaterMark_White.png");
        private BitmapImage _blackWaterMark;
        private BitmapImage _whiteWaterMark;

        private double _imageWidth = 262;
        private double _imageHeight = 40;

        public Rect plotArea
        {
            get;
            set;
        }

        public bool Visible { get; set; }

        public WaterMarkVisual()
        {
            // Both bitmaps are loaded once here, from absolute paths under the application base
            // directory, and reused on every plot.
            _blackWaterMark = new BitmapImage(new Uri(_imgBlackPath));
            _whiteWaterMark = new BitmapImage(new Uri(_imgWhitePath));
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = RenderOpen();
            if (Visible)
            {
                // Centres the image in the plot area. For example, a plotArea at (0,0) sized 800
                // by 400 gives a top-left corner of (400 - 131, 200 - 20) = (269, 180).
                var imgArea = new Rect(new Point(plotArea.Left + (plotArea.Width / 2.0) - _imageWidth / 2.0, plotArea.Top + (plotArea.Height / 2.0) - _imageHeight / 2.0), new Size(_imageWidth, _imageHeight));
                if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
                {
                    dc.DrawImage(_whiteWaterMark, imgArea);
                }
                else
                {
                    dc.DrawImage(_blackWaterMark, imgArea);
                }
                
            }

            // Closing the context even when hidden commits an empty drawing, which clears any
            // watermark drawn earlier.
            dc.Close();
        }
    }
}
