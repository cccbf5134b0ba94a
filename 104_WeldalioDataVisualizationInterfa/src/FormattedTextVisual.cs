/*
 * Draws each prepared formatted text of DataParameter at its own point, replacing earlier content
 * on every DoPlot.
 */
using GalvoLin.Interface;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 自定义文字绘制
    /// </summary>
    public class FormattedTextVisual : DrawingVisual, IFormattedTextVisual
    {
        #region property
        public FormattedTextDataSet DataParameter { get; set; } = new FormattedTextDataSet();

        #endregion

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public void DoPlot()
        {
            DrawingContext dc = base.RenderOpen();
            // An empty points list still opens and closes the context, which clears the visual.
            foreach (var item in DataParameter.points)
            {
                dc.DrawText(item.formattedText, item.drawPoint);
            }
            dc.Close();
        }
    }
}
