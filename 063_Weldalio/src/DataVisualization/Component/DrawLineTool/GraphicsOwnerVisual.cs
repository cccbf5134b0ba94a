/*
 * Repaints every shape of the attached chart function into this drawing visual in one pass.
 * DrawAllVisual opens a fresh render, which replaces the previous content, and clips it to the
 * plot area. It then draws each visible, drawable shape in list order. Nothing is drawn when no
 * chart function is set.
 */
using Weldalio.Interface;
using GalvoLin.Interface;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component.DrawLineTool {
    public class GraphicsOwnerVisual : DrawingVisual, IPaintDrawingVisual {
        public DrawLineChartFunction CurChartFunction { get; set; }
        public GraphicsOwnerVisual(DrawLineChartFunction drawLineChartFunction) {
            this.CurChartFunction = drawLineChartFunction;
        }

        public DrawingVisual AsDrawingVisual() {
            return this;
        }

        public void DoPlot() {
        }

        #region 画画相关操作

        public void DrawAllVisual() {
            if (this.CurChartFunction != null) {
                using (DrawingContext drawingContext = this.RenderOpen()) {
                    Rect plotArea = this.CurChartFunction.PlotAreaData().GetPlotArea();
                    drawingContext.PushClip(new RectangleGeometry(plotArea));
                    for (int i = 0; i < this.CurChartFunction.GraphicsList.Count; i++) {
                        GraphicsBase graphicsBase = this.CurChartFunction.GraphicsList[i];
                        if (graphicsBase.IsVisible && graphicsBase.CanDraw) {
                            graphicsBase.Draw(drawingContext);
                        }
                    }
                    // Removes the plot-area clip pushed before the loop, so it doesn't outlive
                    // this render.
                    drawingContext.Pop();
                }
            }
        }

        #endregion 画画相关操作
    }
}
