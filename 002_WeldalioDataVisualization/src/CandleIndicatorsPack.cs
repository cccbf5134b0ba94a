/*
 * Wraps one candle-chart technical indicator as a chart pack and feeds the chart's shared candle
 * data to that indicator's handler. The constructor picks the handler from the pack key and keeps
 * it for the pack's lifetime; every calculation, JSON export, clear and visual call is passed on
 * to it. Before the handler sets up its visuals, PlotterXYInit copies the provider's layout
 * (margin, stick width and interval, period) onto the handler's X axis. It then builds the grid
 * lines, both Y-axis label sets and the X-axis labels from the handler's axis objects. The two
 * auction indicators can also ask the pack to rebuild its title bar, which OnTitleUpdateRequested
 * does.
 */
using System;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataVisualization.DataHandler.Candle;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// k线基础指标，蜡烛技术指标pack
    /// </summary>
    class CandleIndicatorsPack : CandleBasePack
    {
        /// <summary>
        /// The one indicator handler chosen in the constructor; it is also returned as DataHandler,
        /// so the base pack's axis and visual code work on it.
        /// </summary>
        private CandleIndicatorsBaseDataHandler candleIndexDataHandler;
        /// <summary>
        /// Shared candle data provider; PlotterXYInit reads the stick layout, period and current
        /// security from it on every call.
        /// </summary>
        private ICandleInnerDataProvider _candleDataHandler;

        public override string PackKey { get; protected set; }
        public override string PackName { get; protected set; }

        public override BaseDataHandler DataHandler
        {
            get
            {
                return candleIndexDataHandler;
            }
        }

        public override Newtonsoft.Json.Linq.JArray GetPackJsonData()
        {
            // The handler stays null when the constructor's key matched no branch; JSON export
            // then yields null instead of data.
            if (candleIndexDataHandler != null)
            {
                return candleIndexDataHandler.GetPackJsonData();
            }
            return null;
        }

        /// <summary>
        /// Maps a pack key to its indicator handler; each handler gets the shared candle data
        /// provider. Keys are compared with ordinal string equality, so a key must match an
        /// IndicatorKeys value exactly.
        /// </summary>
        public CandleIndicatorsPack(string key, string name, ICandleInnerDataProvider candleDataHandler)
        {
            this._candleDataHandler = candleDataHandler;
            if (key == Sdk.IndicatorKeys.CandleKdjPack)
            {
                candleIndexDataHandler = new CandleKdjHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleMacdPack)
            {
                candleIndexDataHandler = new CandleMacdHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleRsiPack)
            {
                candleIndexDataHandler = new CandleRsiHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleBollMelviNexPack)
            {
                candleIndexDataHandler = new CandleBollMelviNexDataHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleBiasPack)
            {
                candleIndexDataHandler = new CandleBiasHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.candle_volume_pack)
            {
                candleIndexDataHandler = new CandleVolumeHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandlePositionPack)
            {
                candleIndexDataHandler = new CandlePositionHandle(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleKDPack)
            {
                candleIndexDataHandler = new CandleKDHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleMTMPack)
            {
                candleIndexDataHandler = new CandleMTMHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandlePSYPack)
            {
                candleIndexDataHandler = new CandlePSYHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleARBRPack)
            {
                candleIndexDataHandler = new CandleARBRHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleROCPack)
            {
                candleIndexDataHandler = new CandleROCHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleADTMPack)
            {
                candleIndexDataHandler = new CandleADTMHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleATRPack)
            {
                candleIndexDataHandler = new CandleATRHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleB3612Pack)
            {
                candleIndexDataHandler = new CandleB3612Handler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleCRPack)
            {
                candleIndexDataHandler = new CandleCRHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleDBCDPack)
            {
                candleIndexDataHandler = new CandleDBCDHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.candle_amount_pack)
            {
                candleIndexDataHandler = new CandleAmountHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleBasisPack)
            {
                candleIndexDataHandler = new CandleBasisHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleAsiPack)
            {
                candleIndexDataHandler = new CandleAsiHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleWrPack)
            {
                candleIndexDataHandler = new CandleWrHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleDDIPack)
            {
                candleIndexDataHandler = new CandleDDIHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleMIPack)
            {
                candleIndexDataHandler = new CandleMIHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleMICDPack)
            {
                candleIndexDataHandler = new CandleMICDHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleQHLSRPack)
            {
                candleIndexDataHandler = new CandleQHLSRHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleRCPack)
            {
                candleIndexDataHandler = new CandleRCHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleRCCDPack)
            {
                candleIndexDataHandler = new CandleRCCDHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleSRDMPack)
            {
                candleIndexDataHandler = new CandleSRDMHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleZDZBPack)
            {
                candleIndexDataHandler = new CandleZDZBHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleLongLinePack)
            {
                candleIndexDataHandler = new CandleLongLineHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleShortLinePack)
            {
                candleIndexDataHandler = new CandleShortLineHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleVrPack)
            {
                candleIndexDataHandler = new CandleVrHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleCciPack)
            {
                candleIndexDataHandler = new CandleCciHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleDmiPack)
            {
                candleIndexDataHandler = new CandleDmiHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleFutureQZXPack)
            {
                candleIndexDataHandler = new CandleQZXHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleTASVolumePack)
            {
                candleIndexDataHandler = new Weldalio.DataVisualization.DataHandler.Candle.CandleTasVolumeHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleOBV_Pack)
            {
                candleIndexDataHandler = new CandleOBVHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleLgtPositionPack)
            {
                candleIndexDataHandler = new CandleLgtPositionHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleLgtMoneyPack)
            {
                candleIndexDataHandler = new CandleLgtMoneyHander(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleAuctionDealPack)
            {
                // The auction handlers raise a title update request; subscribing here lets
                // OnTitleUpdateRequested rebuild the title whenever they ask.
                candleIndexDataHandler = new CandleAuctionDealHandler(candleDataHandler);
                (candleIndexDataHandler as ICandleAuctionIndicatorHandler).TitleUpdateRequestedEvent += OnTitleUpdateRequested;
            }
            else if (key == Sdk.IndicatorKeys.CandleAuctionYdRatioPack)
            {
                // Same subscription as the auction deal handler, so this indicator's title is
                // refreshed the same way.
                candleIndexDataHandler = new CandleAuctionYdRatioHandler(candleDataHandler);
                (candleIndexDataHandler as ICandleAuctionIndicatorHandler).TitleUpdateRequestedEvent += OnTitleUpdateRequested;
            }
            else if (key == Sdk.IndicatorKeys.CandleMagicWavePack)
            {
                candleIndexDataHandler = new CandleMagicWaveHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleMainCapitalPack)
            {
                candleIndexDataHandler = new CandleMainCapitalFlowSignalHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleSCQXPack)
            {
                candleIndexDataHandler = new CandleSCQXHandler(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleCapitalWarehousePack)
            {
                candleIndexDataHandler = new CandleCapitalWarehouseHander(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleFundBarginHuntingPack)
            {
                candleIndexDataHandler = new CandleFundBarginHuntingHander(candleDataHandler);
            }
            else if (key == Sdk.IndicatorKeys.CandleMainPack)
            {
                candleIndexDataHandler = new CandleMainHandler(candleDataHandler);
            }
            // Key and name are stored whether or not a branch matched, so PackKey always echoes
            // the requested key.
            PackKey = key;
            PackName = name;
        }

        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            // Skips all work while the plot area is not valid, so no calculation runs for an area
            // that cannot be drawn.
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData)) return;
            // The isPush argument is not passed on; the handler is always asked for a full,
            // non-push calculation.
            candleIndexDataHandler.CalcPlotData(calSecurity, false);
        }

        public override void PlotParameterInit(bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData)) return;

            // Axis layout and grid are set before the handler's visual parameters, so the handler
            // builds them against the current stick width, interval and period.
            PlotterXYInit();

            candleIndexDataHandler.InitVisualParameter();
        }

        public override void ClearData()
        {
            // Null-conditional, so clearing a pack whose key matched no indicator does nothing.
            candleIndexDataHandler?.ClearData();
        }

        public override void InitVisual()
        {
            // The handler creates its own visuals on the chart this pack is bound to.
            candleIndexDataHandler.InitVisual(bindChart);
        }

        /// <summary>
        /// Copies the provider's candle layout onto the handler's X axis, then rebuilds grid lines,
        /// both Y-axis label sets and, when visible, the X-axis labels and mark lines;
        /// isYAxisOverflow is passed unchanged to the Y axis.
        /// </summary>
        public void PlotterXYInit(bool isYAxisOverflow = false)
        {
            ((this.DataHandler.BaseXAxisHandler as CandleXAxisHandler) as CandleXAxisHandler).LeftDefaultMargin = this._candleDataHandler.LeftDefaultMargin;
            ((this.DataHandler.BaseXAxisHandler as CandleXAxisHandler) as CandleXAxisHandler).StickInterval = this._candleDataHandler.stickInterval;
            ((this.DataHandler.BaseXAxisHandler as CandleXAxisHandler) as CandleXAxisHandler).StickWidth = this._candleDataHandler.stickWidth;
            ((this.DataHandler.BaseXAxisHandler as CandleXAxisHandler) as CandleXAxisHandler).Candle_period = this._candleDataHandler.KlinePeriod;
            // NeedSplit changes only for a valid security, where it is true just for
            // Shanghai/Shenzhen A-share markets; otherwise the axis keeps its earlier value.
            if (Core.Security.IsGood(_candleDataHandler.curSecurity))
            {
                (this.DataHandler.BaseXAxisHandler as CandleXAxisHandler).NeedSplit = _candleDataHandler.curSecurity.Market.IsOneOfShanghaiShenzhenStockA();
            }
            // Vertical lines come from the X axis and horizontal lines from the Y axis; both are
            // merged into the one list the grid visual draws.
            var gridParams = this.DataHandler.BaseXAxisHandler.GetVerticalParameter();
            var sParams = this.DataHandler.BaseYAxisHandler.GetHorizontalParameter();
            gridParams.AddRange(sParams);
            gridLineVisual.ListLineParameter = gridParams;
            // Labels are always built for both the left and the right Y axis here.
            yLeftAxisVisual.DataParameter = this.DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, isYAxisOverflow);
            yRightAxisVisual.DataParameter = this.DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, isYAxisOverflow);
            // When visible, the X axis yields labels in Item1 and mark lines in Item2.
            if (XAxisVisiblity)
            {
                var xAxisParameter = this.DataHandler.BaseXAxisHandler as CandleXAxisHandler;
                var tuple = xAxisParameter.GetCandleAxisPlotParamer();
                xAxisVisual.DataParameter = tuple.Item1;
                xAxisMarkLinePlotter.ListLineParameter = tuple.Item2;
            }
            else
            {
                // A hidden X axis has its existing labels and mark lines cleared, not replaced, so
                // nothing stale stays on screen.
                xAxisVisual.DataParameter.Clear();
                xAxisMarkLinePlotter.ListLineParameter.Clear();
            }
        }

        public void OnTitleUpdateRequested()
        {
            ICandleAuctionIndicatorHandler candleIndicatorsHandler = candleIndexDataHandler as ICandleAuctionIndicatorHandler;
            if (candleIndicatorsHandler != null)
            {
                // Asks the handler's X axis for the date at the CandleConfig.KeyRightEnd position,
                // with DateTime.MinValue as the start, and rebuilds the title for that date;
                // handlers that are not auction handlers are ignored.
                DateTime rightKDate = candleIndicatorsHandler.BaseXAxisHandler.GetXAxis().GetPerNextDate(DateTime.MinValue, CandleConfig.KeyRightEnd);
                TitleInfoControlInit(rightKDate);
            }
        }
    }
}
