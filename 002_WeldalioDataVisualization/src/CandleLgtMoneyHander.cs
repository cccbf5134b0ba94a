using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 陆股通资金: the Stock Connect net buying of the shown stock by day (id 3), as 108's
    /// CandleLgtMoneyPack reads it (WeldalioHttpUrl.ShareinfoUrl), drawn as columns (rise colour
    /// for net buying, fall colour for net selling).
    /// </summary>
    public class CandleLgtMoneyHander : CandleLgtBaseHandler
    {
        private readonly ColumnDataSet moneyData = new ColumnDataSet();
        private readonly IColumnVisual moneyPlotter;

        protected override string UrlFormat => WeldalioHttpUrl.ShareinfoUrl;

        public CandleLgtMoneyHander(ICandleInnerDataProvider candleDataHandler) : this(candleDataHandler, new CandleColumnVisual())
        {
        }

        private CandleLgtMoneyHander(ICandleInnerDataProvider candleDataHandler, IColumnVisual plotter) : base(candleDataHandler, plotter)
        {
            moneyPlotter = plotter;
        }

        public override void ClearData()
        {
            ((SeriesDataSet)moneyPlotter.columnParameter?.series_data)?.Clear();
        }

        /// <summary>
        /// One column per shown candle with that day's net buying; the range always holds zero.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            moneyData.points.Clear();
            double min = 0, max = 0;
            foreach (var candle in _candleDataHandler.GetCandleSeriesData()?.points ?? new List<CandlePoint>())
            {
                if (TryGetDayValue(candle.date_time, "3", out var net))
                {
                    moneyData.points.Add(new ColumnPonit(candle.date_time, 0, net, net >= 0 ? ChartHelpers.RisePen : ChartHelpers.FallPen, true, -1));
                    min = Math.Min(min, net);
                    max = Math.Max(max, net);
                }
            }
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(moneyPlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            var candles = _candleDataHandler.GetCandleSeriesData();
            moneyPlotter.columnParameter = new CandleColumnLineParameter
            {
                plot_area = plotAreaData.GetPlotArea(),
                series_data = moneyData,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickInterval = candles.stickInterval,
                stickWidth = candles.stickWidth,
                leftDefaultMargin = candles.leftDefaultMargin,
            };
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            titleArgsList.Clear();
            if (!TryGetDayValue(dateTime, "3", out var net))
            {
                titleArgsList.Add(new MainTitleArgs("陆股通资金:--", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness));
                return titleArgsList;
            }
            titleArgsList.Add(new MainTitleArgs("陆股通资金:" + MakeUnit(net), net >= 0 ? BrushKeys.DataRise : BrushKeys.DataFall, null, ChartHelpers.DefaultZeroThickness));
            return titleArgsList;
        }
    }
}
