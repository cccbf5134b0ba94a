/*
 * Draws a set of images into one WPF DrawingVisual. DoPlot opens the visual's drawing context,
 * which replaces anything drawn before, and draws each ImageSource into its rectangle. It sets
 * low-quality bitmap scaling on each source, then closes the context to commit the drawing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;
using Weldalio.Interface;

namespace Weldalio.Common
{
    public class ImageVisual : DrawingVisual, IImageVisual
    {
        public List<ImageParameter> Paramters { get; set; } = new List<ImageParameter>();
        
        public void DoPlot()
        {

            if (Paramters == null)
            {
                return;
            }
            var dc = RenderOpen();
            foreach (var p in Paramters)
            {
                dc.DrawImage(p.ImageSource, p.ImageRect);
                RenderOptions.SetBitmapScalingMode(p.ImageSource, BitmapScalingMode.LowQuality);
            }
            dc.Close();
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
