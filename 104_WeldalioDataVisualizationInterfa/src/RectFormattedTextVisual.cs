/*
 * Draws, for each dictionary entry, a rectangle with the key's brush and pen and then the value's
 * formatted text at its draw point, so each text sits on top of its own rectangle. A null
 * dictionary closes an empty drawing, which clears whatever was drawn before.
 */
using GalvoLin.Interface;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// RectFormattedText背景矩形
    /// </summary>
    public class RectFormattedTextVisual : DrawingVisual, IRectFormattedTextVisual, IPaintDrawingVisual
    {

        public Dictionary<RectParameter, FormattedTextPoint> RectFormattedTextParameter { get; set; } = new Dictionary<RectParameter, FormattedTextPoint>();
        /// <summary>
        /// Passes through to the visual's VisualEdgeMode, so Aliased draws the rectangles without
        /// antialiased edges.
        /// </summary>
        public EdgeMode EdgeMode
        {
            get
            {
                return VisualEdgeMode;
            }
            set
            {
                VisualEdgeMode = value;
            }
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
        public void DoPlot()
        {
            DrawingContext currentDc = RenderOpen();
            if (RectFormattedTextParameter == null)
            {
                currentDc.Close();
                return;
            }
            else
            {
                // Entries draw in dictionary enumeration order, each later pair over earlier ones.
                foreach (var current in RectFormattedTextParameter)
                {
                    currentDc.DrawGeometry(current.Key.brush, current.Key.pen, new RectangleGeometry(current.Key.rect));
                    //在坐标点画字
                    currentDc.DrawText(current.Value.formattedText, current.Value.drawPoint);
                }
            }
            currentDc.Close();
        }
    }
}
