/*
 * Draws a list of images into this drawing visual, each into its own rectangle. DoPlot rebuilds
 * the whole content each time it runs.
 */
using Drawing.Abstraction.Interface;
using Weldalio.Interface;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Media;


namespace Weldalio.Common
{
    public class ImageVisual : DrawingVisual, IImageVisual, IPaintDrawingVisual
    {
        public List<ImageParameter> Paramters { get; set; } = new List<ImageParameter>();

        public void DoPlot()
        {
            // A null list returns early and leaves the previous drawing untouched.
            if (this.Paramters == null)
                return;
            // RenderOpen starts new content that replaces the old content at Close. An empty list
            // therefore clears the visual.
            var draw = this.RenderOpen();

            foreach (var pInf in Paramters)
            {
                draw.DrawImage(pInf.ImageSource, pInf.ImageRect);
                RenderOptions.SetBitmapScalingMode(pInf.ImageSource, BitmapScalingMode.LowQuality);
            }
            draw.Close();
        }


        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

    }
}
