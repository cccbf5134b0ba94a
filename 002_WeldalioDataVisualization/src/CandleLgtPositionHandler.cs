using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 陆股通持股: the Stock Connect holdings of the shown stock by day (id 1 held shares, id 2 their
    /// share of the free float), as 108's CandleLgtPositionPack reads them
    /// (WeldalioHttpUrl.ShareinfoUrl2), drawn as a line under the candles.
    /// </summary>
    public class CandleLgtPositionHandler : CandleLgtBaseHandler
    {
        private readonly PolyLineDataSet holdData = new PolyLineDataSet();
        private readonly IPolyLineVisual holdPlotter;

        protected override string UrlFormat => WeldalioHttpUrl.ShareinfoUrl2;

        public CandleLgtPositionHandler(ICandleInnerDataProvider candleDataHandler) : this(candleDataHandler, new PolyLineVisual())
        {
        }

        private CandleLgtPositionHandler(ICandleInnerDataProvider candleDataHandler, IPolyLineVisual plotter) : base(candleDataHandler, plotter)
        {
            holdPlotter = plotter;
        }

        public override void ClearData()
        {
            holdPlotter.listParameter.Clear();
        }

        /// <summary>
        /// One point per shown candle that has held shares that day.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            holdData.Points.Clear();
            foreach (var candle in _candleDataHandler.GetCandleSeriesData()?.points ?? new List<CandlePoint>())
            {
                if (TryGetDayValue(candle.date_time, "1", out var held))
                {
                    holdData.Points.Add(new PolyLinePoint(held, candle.date_time));
                }
            }
            double min = holdData.Points.Count > 0 ? holdData.Points.Min(p => p.Value) : 0;
            double max = holdData.Points.Count > 0 ? holdData.Points.Max(p => p.Value) : 0;
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(holdPlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            var candles = _candleDataHandler.GetCandleSeriesData();
            holdPlotter.listParameter.Clear();
            holdPlotter.listParameter.Add(new PolylineParameter
            {
                isCandle = true,
                series_pen = ChartHelpers.BollMidPen,
                plot_area = plotAreaData.GetPlotArea(),
                series_data = holdData,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickInterval = candles.stickInterval,
                stickWidth = candles.stickWidth,
                leftDefaultMargin = candles.leftDefaultMargin
            });
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            titleArgsList.Clear();
            if (!TryGetDayValue(dateTime, "1", out var held))
            {
                titleArgsList.Add(new MainTitleArgs("陆股通持股:--", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness));
                return titleArgsList;
            }
            titleArgsList.Add(new MainTitleArgs("陆股通持股:" + MakeUnit(held), BrushKeys.Yellow6, null, ChartHelpers.DefaultZeroThickness));
            if (TryGetDayValue(dateTime, "2", out var share))
            {
                titleArgsList.Add(new MainTitleArgs("占流通股:" + share.ToString("F2") + "%", BrushKeys.Gray8, null, ChartHelpers.DefaultParamThickness));
            }
            return titleArgsList;
        }
    }
}
