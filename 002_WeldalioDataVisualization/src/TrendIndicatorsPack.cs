/*
 * Indicator pack for the trend chart that picks a concrete data handler from its PackKey and
 * passes calculation and visual setup on to it. CreateDataHandler must succeed before ClearData,
 * CalcPlotData, InitVisual, PlotParameterInit or SetAuctionRectParameter are called, because they
 * use the handler without a null check. The base class axis and grid code reaches the same handler
 * through DataHandler. PlotParameterInit sets the auction rectangles, then the handler's visual
 * parameters, then the axes and grid.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    public class TrendIndicatorsPack : TrendBasePack
    {
        /// <summary>
        /// Stays null until CreateDataHandler matches a known key.
        /// </summary>
        private TrendIndicatorsBaseDataHandler trendIndexDataHandler;

        public override string PackKey { get; protected set; }

        public override string PackName { get; protected set; }

        public override BaseDataHandler DataHandler
        {
            get
            {
                return trendIndexDataHandler;
            }
        }

        public TrendIndicatorsPack(string key, string name)
        {
            this.PackKey = key;
            this.PackName = name;
        }

        /// <summary>
        /// 创建数据处理器
        /// </summary>
        public bool CreateDataHandler(ITrendInnerDataProvider trendDataHandler)
        {
            // Each known key maps to one handler type. A key that matches no branch leaves the
            // field unassigned.
            if (PackKey == IndicatorKeys.VolumePack)
            {
                trendIndexDataHandler = new TrendVolumeHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.PositionPack)
            {
                trendIndexDataHandler = new TrendPositionHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.KdjPack)
            {
                trendIndexDataHandler = new TrendKdjHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.MacdPack)
            {
                trendIndexDataHandler = new TrendMacdHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.RsiPack)
            {
                trendIndexDataHandler = new TrendRsiHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.BigVolumePack)
            {
                trendIndexDataHandler = new TrendBigVolumeHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.FutureQZXVolumePack)
            {
                trendIndexDataHandler = new TrendFutureQZXVolumeHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.YestodayVolumePack)
            {
                trendIndexDataHandler = new TrendYesterdayVolumeHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.TASVolumePack)
            {
                trendIndexDataHandler = new TrendTasVolumeHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.BeatPack)
            {
                trendIndexDataHandler = new TrendBeatHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.TrendBigMoneyPack)
            {
                trendIndexDataHandler = new TrendBigMoneyHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.BbiPack)
            {
                trendIndexDataHandler = new TrendBbiHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.SaleStrengthPack)
            {
                trendIndexDataHandler = new TrendSaleStrengthHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.BollfsPack)
            {
                trendIndexDataHandler = new TrendBollfsHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.ImmediateVolumeRatioPack)
            {
                trendIndexDataHandler = new TrendImmediateVolumeRatioHandler(trendDataHandler);
            }
            else if (PackKey == IndicatorKeys.VolumeRatioPack)
            {
                trendIndexDataHandler = new TrendVolumeRatioHandler(trendDataHandler);
            }
            // Reports whether a handler now exists. It is false for an unrecognised key on a new
            // pack.
            return trendIndexDataHandler != null;
        }

        public override void ClearData()
        {
            trendIndexDataHandler.ClearData();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Nothing is calculated while the plot area is invalid, and the handler keeps its
            // previous data.
            if (!ChartHelpers.IsPlotAreaValid(this.PlotAreaData))
            {
                return;
            }
            // The pack's Digit is passed to the Y-axis handler before the handler calculates, so
            // the handler's calculation starts with the pack's current Digit.
            this.DataHandler.BaseYAxisHandler.SetDigit(this.Digit);
            trendIndexDataHandler.CalcPlotData(calSecurity);
        }

        public override void InitVisual()
        {
            // The base class adds the two auction rectangles first. The handler then adds its own
            // visuals to the same chart.
            base.InitVisual();
            trendIndexDataHandler.InitVisual(bindChart);
        }

        public override void PlotParameterInit(bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(this.PlotAreaData))
            {
                return;
            }
            // The security here is the pack's inherited field, not a parameter of this method. The
            // axes are always set up with overflow off.
            SetAuctionRectParameter(security);
            trendIndexDataHandler.InitVisualParameter();
            PlotterXYInit(false);
        }

        public override void SetAuctionRectParameter(Security security)
        {
            // A rectangle is shown only when the handler returns a set and auction display is on.
            // Otherwise the visual's existing list is cleared so an old rectangle is not drawn.
            var auctionPlotRectSet = trendIndexDataHandler.GetAuctionPlotRect();
            if (auctionPlotRectSet != null && trendIndexDataHandler.IsAuctionShow())
            {
                // The handler's set is assigned directly as the visual's rectangle parameter.
                _auctionRectVisual.rectParamter = auctionPlotRectSet;
            }
            else
            {
                _auctionRectVisual.rectParamter.Clear();
            }

            auctionPlotRectSet = trendIndexDataHandler.GetAuctionClosePlotRect();
            // The closing auction rectangle also needs the handler to support showing the closing
            // auction.
            if (auctionPlotRectSet != null && trendIndexDataHandler.IsAuctionShow() &&
                trendIndexDataHandler.IsSupportShowCloseAuction())
            {
                _auctionCloseRectVisual.rectParamter = auctionPlotRectSet;
            }
            else
            {
                _auctionCloseRectVisual.rectParamter.Clear();
            }
        }
    }
}
