/*
 * Draws an outlined column rectangle, a 2-wide vertical marker line and the header cell text in
 * one pass. DoPlot draws nothing, so content only comes from DrawDragColumn, which replaces the
 * previous drawing on every call, and HideVisual clears it.
 */
using IPaintDrawingVisual = GalvoLin.Interface.IPaintDrawingVisual;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Media;
namespace Weldalio.Widgets.NewSecurityGrid
{
    public class ColumnDragVisual : DrawingVisual,IPaintDrawingVisual
    {
        private GridDataProvider _dataProvider;

        /// <summary>
        /// visual区域
        /// </summary>
        public Rect DrawingArea { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsVisible { get; set; } = true;

        public ColumnDragVisual(GridDataProvider gridDataProvider)
        {
            _dataProvider = gridDataProvider;
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Empty on purpose in effect: without RenderOpen a generic replot leaves the current
        /// drawing as it is.
        /// </summary>
        public void DoPlot()
        {

        }

        /// <summary>
        /// The marker runs from y 1 to RowHeight at linePointX; the header text starts at the
        /// rectangle's left using the definition's alignment and width.
        /// </summary>
        public void DrawDragColumn(Rect columnRect, double linePointX, CellDataModel headCell, RelatedQuotationDefinition define)
        {
            using (var dc = RenderOpen())
            {
                var pen = Weldalio.UI.Theme.Pens.MakePen(UI.BrushKeys.C1, 1, null);
                dc.DrawRectangle(null, pen, columnRect);

                var pen1 = Weldalio.UI.Theme.Pens.MakePen(UI.BrushKeys.C1, 2, null);
                dc.DrawLine(pen1, new Point(linePointX, 1), new Point(linePointX, _dataProvider.RowHeight));
                GridVisualHelper.Instance.DrawText(dc, headCell, columnRect.Left, define.alignment, define.width, 1, true);
                dc.Close();
            }
        }

        /// <summary>
        /// Clears only while visible, so repeated calls skip the redraw; nothing in this class sets
        /// IsVisible back to true.
        /// </summary>
        public void HideVisual()
        {
            if (this.IsVisible)
            {
                this.IsVisible = false;
                using (var dc = RenderOpen())
                {
                    dc.Close();
                }
            }
        }
    }
}
