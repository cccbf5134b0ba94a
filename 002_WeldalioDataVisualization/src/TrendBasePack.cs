/*
 * Base class for trend-chart packs that adds two auction rectangle visuals, one for the auction
 * and one for the closing auction, and fills the grid, X-axis and left and right Y-axis visuals
 * from the data handler's axis handlers. Subclasses decide what the rectangles hold through
 * SetAuctionRectParameter. InitVisual adds both rectangles to the bound chart as main visuals.
 */
using GalvoLin.Interface;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    public abstract class TrendBasePack : BasePack
    {
        /// <summary>
        /// The auction rectangle uses the split visual and the closing auction rectangle the plain
        /// one. The subclass either fills or empties both in SetAuctionRectParameter.
        /// </summary>
        protected IRectVisual _auctionRectVisual = new RectSplitVisual();
        protected IRectVisual _auctionCloseRectVisual = new RectVisual();

        protected TrendBasePack()
        {
        }

        public abstract void SetAuctionRectParameter(Security security);

        /// <summary>
        /// 设置横纵轴数据
        /// </summary>
        /// <param name="isYAxisOverflow">是否Y轴溢出</param>
        public virtual void PlotterXYInit(bool isYAxisOverflow = false)
        {
            // Vertical grid lines come from the X-axis handler and horizontal ones from the Y-axis
            // handler. They are joined into one list so the grid visual draws both.
            List<LineParameter> listLineParameter = this.DataHandler.BaseXAxisHandler.GetVerticalParameter();
            List<LineParameter> baseHorizontalPara = this.DataHandler.BaseYAxisHandler.GetHorizontalParameter();
            listLineParameter.AddRange(baseHorizontalPara);
            gridLineVisual.ListLineParameter = listLineParameter;

            if (XAxisVisiblity)
            {
                #region baseDataHandler.XAxisHandler给XAxisVisual赋值data
                xAxisVisual.DataParameter = this.DataHandler.BaseXAxisHandler.GetAxisPlotParamer();
                #endregion
            }
            else
            {
                // A hidden X axis keeps its visual, but its data is emptied in place so no labels
                // are drawn.
                xAxisVisual.DataParameter.Clear();
            }

            #region baseDataHandler.YAxisHandler给YAxisVisual赋值data
            // Both Y axes get the same overflow flag and differ only in position.
            yLeftAxisVisual.DataParameter = this.DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, isYAxisOverflow);
            yRightAxisVisual.DataParameter = this.DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, isYAxisOverflow);
            #endregion
        }

        /// <summary>
        /// 设置AuctionVisual和CloseAuctionVisual
        /// </summary>
        public override void InitVisual()
        {
            bindChart.AdjustVisuals(_auctionRectVisual, VisualType.MainVisual);
            bindChart.AdjustVisuals(_auctionCloseRectVisual, VisualType.MainVisual);
        }
    }
}
