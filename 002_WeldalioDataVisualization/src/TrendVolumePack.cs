using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The volume pane under an intraday chart: its volume handler reads the line chart's own
    /// data handler (the after-hours, the US pre/post-market or the intraday trend one) and the
    /// pane shades the auctions as the other indicator panes do.
    /// </summary>
    public class TrendVolumePack : TrendBasePack
    {
        private TrendIndicatorsBaseDataHandler volumeHandler;

        public override string PackKey { get; protected set; }

        public override string PackName { get; protected set; }

        public override BaseDataHandler DataHandler => volumeHandler;

        public TrendVolumePack(string key, string name)
        {
            PackKey = key;
            PackName = name;
        }

        /// <summary>
        /// The volume handler of the pack's key (the after-hours, super-trade, US pre/post-market
        /// or intraday volume) on the line chart's data handler; false when that handler is no
        /// intraday one.
        /// </summary>
        public bool CreateDataHandler(BaseDataHandler trendDataHandler)
        {
            if (!(trendDataHandler is ITrendInnerDataProvider trend))
            {
                return false;
            }
            if (PackKey == IndicatorKeys.AfterVolumePack)
            {
                volumeHandler = new AfterTrendVolumeHandler(trend);
            }
            else if (PackKey == IndicatorKeys.SuperTradeVolume)
            {
                volumeHandler = new SuperTradeVolumeHandler(trend);
            }
            else if (PackKey == IndicatorKeys.USABeforeAndAfterVolumPack)
            {
                volumeHandler = new USABeforeAndAfterVolumHandler(trend);
            }
            else
            {
                volumeHandler = new TrendVolumeHandler(trend);
            }
            return true;
        }

        public override void ClearData()
        {
            volumeHandler.ClearData();
        }

        public override void CalcPlotData(Security calSecurity = null, bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return;
            }
            DataHandler.BaseYAxisHandler.SetDigit(Digit);
            volumeHandler.CalcPlotData(calSecurity ?? security, isPush);
        }

        public override void InitVisual()
        {
            base.InitVisual();
            volumeHandler.InitVisual(bindChart);
        }

        public override void PlotParameterInit(bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return;
            }
            SetAuctionRectParameter(security);
            volumeHandler.InitVisualParameter();
            PlotterXYInit(false);
        }

        /// <summary>
        /// The opening auction's shade when the handler shows auctions, the closing one when the
        /// security has a closing auction too.
        /// </summary>
        public override void SetAuctionRectParameter(Security security)
        {
            var opening = volumeHandler.GetAuctionPlotRect();
            if (opening != null && volumeHandler.IsAuctionShow())
            {
                _auctionRectVisual.rectParamter = opening;
            }
            else
            {
                _auctionRectVisual.rectParamter.Clear();
            }
            var closing = volumeHandler.GetAuctionClosePlotRect();
            if (closing != null && volumeHandler.IsAuctionShow() && volumeHandler.IsSupportShowCloseAuction())
            {
                _auctionCloseRectVisual.rectParamter = closing;
            }
            else
            {
                _auctionCloseRectVisual.rectParamter.Clear();
            }
        }
    }
}
