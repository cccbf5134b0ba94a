/*
 * Computes the K and D lines of a KDJ indicator for a candle chart and supplies what the chart
 * asks for: polyline parameters, title text and a crosshair point. CalcPlotData takes close, high
 * and low for each date from the base class's checked data and runs formulas.kdj over all dates.
 * It then keeps only the values whose dates match the drawn candles, filling the two series and
 * DataDic. InitVisualParameter, GetTitleInfoDataSet and GetMoveNextPoint read those series and
 * DataDic, so they reflect the last CalcPlotData run, which also sets the Y axis range.
 */
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization
{
	public class CandleKDHandler : CandleIndicatorsBaseDataHandler
	{
		readonly PolyLineDataSet _kSeriesData = new PolyLineDataSet();
		readonly PolyLineDataSet _dSeriesData = new PolyLineDataSet();
		readonly IPolyLineVisual _kPolylinePlotter = new PolyLineVisual();
		readonly IPolyLineVisual _dPolylinePlotter = new PolyLineVisual();
		/// <summary>
		/// Maps each drawn candle's date to its K (value1) and D (value2), so title lookups by date
		/// need no search.
		/// </summary>
		readonly Dictionary<DateTime, index_item_data> DataDic = new Dictionary<DateTime, index_item_data>();
		/// <summary>
		/// Reused by each GetTitleInfoDataSet call; the returned list is this same instance and is
		/// refilled on the next call.
		/// </summary>
		readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        public CandleKDHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
		{
			// visualList is inherited; both plotters are added here so the base class can handle
			// them with its other visuals.
			visualList.Add(_kPolylinePlotter);
			visualList.Add(_dPolylinePlotter);
			_candleDataHandler = candleDataHandler;
		}

		public override void ClearData()
		{
			// Empties only the drawing parameters; the series and DataDic keep their points until
			// the next CalcPlotData.
			_kPolylinePlotter.listParameter.Clear();
			_dPolylinePlotter.listParameter.Clear();
		}

		public override void CalcPlotData(Weldalio.Core.Security calSecurity, bool isPush=false)
		{
			_kSeriesData.Points.Clear();
			_dSeriesData.Points.Clear();
			DataDic.Clear();
			SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData;
			CandleLineDataSet candleSeries;

			// paramList carries the three periods passed to formulas.kdj; a failed check or null
			// data returns after the clears above, leaving both series and DataDic empty.
			if (!IsDataLegalWithParamsList(IndicatorKeys.CandleKDPack, out calData, out candleSeries, out List<int> paramList)||calData==null||candleSeries==null)
				return;

			CalcKDData(candleSeries.points, calData, paramList);
		}

		void CalcKDData(List<CandlePoint> plotData, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
		{
			var close = new List<double>();
			var high = new List<double>();
			var low = new List<double>();
			// A bar that lacks close, high or low holds NaN in that list, so the three arrays
			// stay aligned with each other and with the keys of calData.
			foreach (var item in calData)
			{
				var map_data = item.Value;
				close.Add(map_data.ContainsKey(QuoteFields.close) ? map_data[QuoteFields.close].ValueAsDouble() : double.NaN);
				high.Add(map_data.ContainsKey(QuoteFields.high) ? map_data[QuoteFields.high].ValueAsDouble() : double.NaN);
				low.Add(map_data.ContainsKey(QuoteFields.low) ? map_data[QuoteFields.low].ValueAsDouble() : double.NaN);

			}
			
			var kValues = new double[close.Count];
			var dValues = new double[close.Count];
			var jValues = new double[close.Count];
			// kdj fills the three output arrays in place; J is computed but never drawn or shown.
			formulas.kdj(high.ToArray(),low.ToArray(),close.ToArray(),paramList[0], paramList[1], paramList[2],kValues,dValues,jValues);
			var dt_spans = calData.Keys.ToList();
			// now_pos stays 0, so each candle's position is found again with IndexOf on its own
			// date rather than by counting on from the first.
			int now_pos = 0;
			int cal_pos = 0;
			foreach (var item in plotData)
			{
				DateTime dt = item.date_time;
				if (now_pos == 0)
				{
					cal_pos = dt_spans.IndexOf(dt);
				}
				else
				{
					cal_pos++;
				}
				// A candle whose date is not in calData (IndexOf gives -1) or lies past the
				// results gets no point, so the series can be shorter than plotData.
				if (cal_pos >= kValues.Length||cal_pos==-1)
					continue;
				var dtdata = new index_item_data { value1 = kValues[cal_pos], value2 = dValues[cal_pos] };
				DataDic[dt] = dtdata;
				_kSeriesData.Points.Add(new PolyLinePoint(dtdata.value1, dt));
				_dSeriesData.Points.Add(new PolyLinePoint(dtdata.value2, dt));
			}
			double[] kWindow; double[] dWindow;
			// If plotData is empty, plotData[0] throws, and the catch sizes the axis from the
			// whole result arrays and reports the error; a first date not found gives Skip(-1),
			// which skips nothing.
			try
			{
				// The axis range uses only the visible part of the results. For example, with the
				// first candle at index 40 and 60 candles shown, the range covers kValues[40..99].
				kWindow =  kValues.Skip(dt_spans.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
				dWindow =  dValues.Skip(dt_spans.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
			}
			catch (Exception ex)
			{
				kWindow = kValues;
				dWindow = dValues;
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(CandleKDHandler), Business = nameof(CalcKDData) }, ex);
			}
			// The same min and max go to both Y scales, the right axis shows no labels, and values
			// print with three decimals.
			var min_value = GetMinValueFromIndicatorResult(kWindow, dWindow);
			var max_value = GetMaxValueFromIndicatorResult(kWindow, dWindow);
			BaseYAxisHandler.SetYSingleRange(min_value, max_value);
			BaseYAxisHandler.SetYaSingleRange(min_value, max_value);
			BaseYAxisHandler.YRightAxisType = YAxisValueType.None;
			BaseYAxisHandler.SetDigit("F3");
		}
		public override void InitVisual(IGetContainer chart)
		{
			// Registers both polylines with the chart as main visuals, K first, then D.
			chart.AdjustVisuals(_kPolylinePlotter, VisualType.MainVisual, CurdType.Add);
			chart.AdjustVisuals(_dPolylinePlotter, VisualType.MainVisual, CurdType.Add);
		}


		public override void InitVisualParameter()
		{
			_kPolylinePlotter.listParameter.Clear();
			_dPolylinePlotter.listParameter.Clear();
			// Index 0 and 1 select the K and D entries of the indicator's line settings for the
			// current candle period.
			CreatePolyLineParameter(0, _kSeriesData, _kPolylinePlotter.listParameter);
			CreatePolyLineParameter(1, _dSeriesData, _dPolylinePlotter.listParameter);
		}

		private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
		{
			var parameter = new PolylineParameter { isCandle=true };   
			var list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleKDPack, _candleDataHandler.KlinePeriod);
            // A hidden line adds no parameter, so its plotter's list stays empty and nothing is
            // drawn for it.
            if (!list[index].IsShow)
            {
                return;
            }
			parameter.series_pen = list[index].pen;
			parameter.plot_area = plotAreaData.GetPlotArea();
			parameter.series_data = series_data;
			parameter.axis_x = BaseXAxisHandler.GetXAxis();
			parameter.axis_y = BaseYAxisHandler.GetYAxis();
			// Stick width, spacing and left margin come from the candle series so each point lines
			// up with its candle.
			parameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
			parameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
			parameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
			visualParamList.Add(parameter);
		}
		public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
		{
			index_item_data current_item;
			// A date without a computed value gives an empty title rather than dashes.
			if (DataDic.ContainsKey(dateTime)) current_item = DataDic[dateTime];
			else return new List<MainTitleArgs>();
			// The previous bar is one step left on the X axis; its values decide the up or down
			// flag of each shown line.
			var dtt = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
			DataDic.TryGetValue(dtt, out index_item_data last_item);
			string k = "--";
			string d = "--";
			if (current_item != null)
			{
				k = current_item.value1.ToString("F3");
				d = current_item.value2.ToString("F3");
			}
			var paraList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleKDPack, _candleDataHandler.KlinePeriod);
			titleArgsList.Clear();
			// The first entry always shows the three periods, for example (9,3,3), whichever lines
			// are shown.
			var argsA = new MainTitleArgs($"({paraList[0]},{paraList[1]},{paraList[2]})", BrushKeys.Gray8, thickness: ChartHelpers.DefaultZeroThickness);
			titleArgsList.Add(argsA);
			var list = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleKDPack, _candleDataHandler.KlinePeriod);
            if (list[0].IsShow)
            {
                bool? up;
                // up is null when there is no previous value or it is equal; otherwise it is true
                // for a rise and false for a fall.
                if (last_item != null && current_item.value1 != last_item.value1)
                {
                    up = current_item.value1 > last_item.value1;
                }
                else
                {
                    up = null;
                }
                var args_k = new MainTitleArgs($"K:{k}", list[0].ColorIndex, up, thickness: ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args_k);
            }
            if (list[1].IsShow)
            {
                bool? up;
                if (last_item != null && current_item.value2 != last_item.value2)
                {
                    up = current_item.value2 > last_item.value2;
                }
                else
                {
                    up = null;
                }
                var args_d = new MainTitleArgs($"D:{d}", list[1].ColorIndex, up, thickness: ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args_d);
            } 
            return titleArgsList;
		}

		public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
		{
			// offest steps through X-axis dates; the two end keys jump to the first or last K
			// point instead.
			DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
			var point = _kSeriesData.Points.Find(p => p.DateTime == offestDate);
			if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
			{
				point = offest == CandleConfig.KeyRightEnd ? _kSeriesData.Points.LastOrDefault() : _kSeriesData.Points.FirstOrDefault();
			}
			// An offset landing outside the data falls back to the last point when moving right
			// and to the first when moving left; with no K points at all the result is the origin
			// and the input date.
			if (point == null)
			{
				point = offest > 0 ? _kSeriesData.Points.LastOrDefault() : _kSeriesData.Points.FirstOrDefault();
				if (point == null)
					return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
			}
			var areaPt = plotAreaData.GetPlotArea().TopLeft;
			int index = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime, false);
			var candleSeries = _candleDataHandler.GetCandleSeriesData();

			// Centres x on the candle: for example index 3, width 7, spacing 2, area left 10 and
			// margin 5 give 27 + 10 + 5 + 3 = 45.
			var point_pixel_x = index * (candleSeries.stickWidth + candleSeries.stickInterval) + areaPt.X + candleSeries.leftDefaultMargin + (candleSeries.stickWidth - 1) / 2.0d;
			// The crosshair follows the K line; a ratio of 1 maps to the top of the plot area and
			// 0 to the bottom.
			var point_pixel_y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value, double.NaN, false)) + areaPt.Y;
			return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(point_pixel_x, point_pixel_y), point.DateTime);
		}
	}
}
