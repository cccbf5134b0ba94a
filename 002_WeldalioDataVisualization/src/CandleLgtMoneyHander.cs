using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 陆股通资金: the Stock Connect net buying of the shown stock by day, from the holdings
    /// service that 108's CandleLgtMoneyPack reads (id 3, WeldalioHttpUrl.ShareinfoUrl), drawn as columns (rise colour for net
    /// buying, fall colour for net selling).
    /// </summary>
    public class CandleLgtMoneyHander : CandleIndicatorsBaseDataHandler
    {
        private readonly ColumnDataSet moneyData = new ColumnDataSet();
        private readonly IColumnVisual moneyPlotter = new CandleColumnVisual();
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private SortedDictionary<DateTime, Dictionary<string, double>> lgtData = new SortedDictionary<DateTime, Dictionary<string, double>>();
        private readonly YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();

        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;

        public CandleLgtMoneyHander(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(moneyPlotter);
            IsNeedRequestOtherData = true;
        }

        public override async Task RequestOtherData()
        {
            lgtData = await CandleLgtPositionHandler.RequestLgtDataAsync(_candleDataHandler.curSecurity, WeldalioHttpUrl.ShareinfoUrl);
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
            var candles = _candleDataHandler.GetCandleSeriesData();
            if (candles?.points == null)
            {
                return;
            }
            double min = 0, max = 0;
            foreach (var candle in candles.points)
            {
                if (lgtData.TryGetValue(candle.date_time, out var values) && values.TryGetValue("3", out var net))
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
            if (!lgtData.TryGetValue(dateTime, out var values) || !values.TryGetValue("3", out var net))
            {
                titleArgsList.Add(new MainTitleArgs("陆股通资金:--", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness));
                return titleArgsList;
            }
            titleArgsList.Add(new MainTitleArgs("陆股通资金:" + MakeUnit(net), net >= 0 ? BrushKeys.DataRise : BrushKeys.DataFall, null, ChartHelpers.DefaultZeroThickness));
            return titleArgsList;
        }
    }
}
