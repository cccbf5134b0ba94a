/*
 * Computes one line series from closing prices with formulas.RC and one parameter, and draws it
 * over a candle chart. CalcPlotData validates data and parameters, keeps one value per displayed
 * candle in a point set and a date-keyed lookup, then sets the y-axis range from the values of the
 * visible candles. InitVisualParameter gives that point set to the plotter when its line is shown.
 * GetTitleInfoDataSet builds legend text from the lookup, and GetMoveNextPoint converts a point of
 * the series into a screen position for cursor movement.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System;
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
	public class CandleRCHandler : CandleIndicatorsBaseDataHandler
	{
		readonly PolyLineDataSet _arcSeriesData = new PolyLineDataSet();
		readonly IPolyLineVisual _arcPolylinePlotter = new PolyLineVisual();
		readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
		/// <summary>
		/// One value per displayed candle date, filled by CalcRCData and read by
		/// GetTitleInfoDataSet.
		/// </summary>
		readonly Dictionary<System.DateTime, index_item_data> DataDic = new Dictionary<System.DateTime, index_item_data>();

		public CandleRCHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
		{
			this.visualList.Add(_arcPolylinePlotter);
			_candleDataHandler = candleDataHandler;
		}

		public override void ClearData()
		{
			// Only the plotter parameters are cleared; the series and DataDic stay as they are
			// until the next calculation.
			_arcPolylinePlotter.listParameter.Clear();
		}

		public override void CalcPlotData(Security calSecurity, bool isPush = false)
		{
			// Cleared before validation, so failing input leaves an empty line instead of old
			// points.
			_arcSeriesData.Points.Clear();
			DataDic.Clear();
			List<int> dictionary;
			if (!this.IsDataLegalWithParamsList(IndicatorKeys.CandleRCPack, out System.Collections.Generic.SortedDictionary<System.DateTime, Dictionary<Field, FieldValue>> calData,
				out CandleLineDataSet lineDataSet, out dictionary) || calData == null || lineDataSet == null)
				return;
			CalcRCData(lineDataSet.points, calData, dictionary);
		}

		private void CalcRCData(List<CandlePoint> plotData, System.Collections.Generic.SortedDictionary<System.DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
		{
			List<double> closeData = new List<double>();
			List<System.DateTime> cur_keys = new List<System.DateTime>();
			// Entries without a close are skipped together with their keys, so index i of the
			// closes lines up with cur_keys[i].
			foreach (KeyValuePair<System.DateTime, Dictionary<Field, FieldValue>> kv in calData)
			{
				if (kv.Value.ContainsKey(QuoteFields.close))
				{
					closeData.Add(kv.Value[QuoteFields.close].ValueAsDouble());
					cur_keys.Add(kv.Key);
				}
			}

			double[] outReal = new double[closeData.Count];

			// Only the first parameter is used, so paramList needs at least one entry.
			formulas.RC(closeData.ToArray(), outReal, paramList[0]);
			int start = 0;
			int index = 0;

			foreach (CandlePoint cp in plotData)
			{
				DateTime dt = cp.date_time;
				if (start == 0)
				{
					// Each candle's slot in outReal comes from finding its date in cur_keys;
					// candles with dates not in cur_keys get -1.
					index = cur_keys.IndexOf(dt);
				}
				else
				{
					index++;
				}
				// Candles missing from cur_keys are skipped and get no point.
				if (index < outReal.Length && index != -1)
				{
					index_item_data item = new index_item_data { value1 = outReal[index] };
					DataDic[dt] = item;
					_arcSeriesData.Points.Add(new PolyLinePoint(item.value1, dt));
				}
			}
			
			double[] new_outReal;
			try
			{
				// The axis range uses only the visible candles. For 300 closes, with the first
				// visible candle at key 250 and 50 candles shown, this takes outReal[250..299].
				new_outReal = outReal.Skip(cur_keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
			}
			catch (Exception ex)
			{
				// This is reached when plotData is empty, because plotData[0] throws. The range
				// then covers all computed values, and the exception goes to the APM center.
				new_outReal = outReal;
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "CandleRCHandler", Business = "CalcRCData" }, ex);
			}

			double minimal = GetMinValueFromIndicatorResult(new double[][] { new_outReal });
			double maximum = GetMaxValueFromIndicatorResult(new double[][] { new_outReal });
			// The same range is applied to both y-axis settings, with three decimals matching the
			// title format.
			BaseYAxisHandler.SetYSingleRange(minimal, maximum);
			BaseYAxisHandler.SetYaSingleRange(minimal, maximum);

			BaseYAxisHandler.SetDigit("F3");
			BaseYAxisHandler.YRightAxisType = YAxisValueType.Float;
		}

		public override void InitVisual(IGetContainer chart)
		{
			chart.AdjustVisuals(_arcPolylinePlotter, VisualType.MainVisual);
		}

		public override void InitVisualParameter()
		{
			_arcPolylinePlotter.listParameter.Clear();
			// Index 0 selects the single line's settings; if that line is hidden, listParameter
			// stays empty and nothing is drawn.
			CreatePolyLineParameter(0, _arcSeriesData, _arcPolylinePlotter.listParameter);
		}

		private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
		{
			var plotterParam = new PolylineParameter();
			plotterParam.isCandle = true;
		
			var lineinfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleRCPack, _candleDataHandler.KlinePeriod);
			if (!lineinfo[index].IsShow)
				return;
			plotterParam.series_pen = lineinfo[index].pen;
			plotterParam.plot_area = this.plotAreaData.GetPlotArea();
			plotterParam.series_data = series_data;
			plotterParam.axis_x = this.BaseXAxisHandler.GetXAxis();
			plotterParam.axis_y = this.BaseYAxisHandler.GetYAxis();
			plotterParam.stickInterval = this._candleDataHandler.GetCandleSeriesData().stickInterval;
			plotterParam.stickWidth = this._candleDataHandler.GetCandleSeriesData().stickWidth;
			plotterParam.leftDefaultMargin = this._candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
			visualParamList.Add(plotterParam);
		}

		public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
		{

			index_item_data data = null;
			if (DataDic.ContainsKey(dateTime))
			{
				data = DataDic[dateTime];
			}
			else
			{
				return new List<MainTitleArgs>();
			}
			// Steps one candle back on the x axis to find the previous value; without one, preData
			// is null and no direction mark is set.
			var offsetDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
			DataDic.TryGetValue(offsetDate, out var preData);
			string value = "--";
			if (data != null)
			{
				value = data.value1.ToString("F3");
			}


			var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleRCPack, this._candleDataHandler.KlinePeriod);
			titleArgsList.Clear();
			// Shows the single parameter in brackets, e.g. a parameter of 14 gives "(14)".
			var paramTitleArgs = new MainTitleArgs($@"({paramList[0]})", Weldalio.UI.BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
			titleArgsList.Add(paramTitleArgs);

			var lineinfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleRCPack, this._candleDataHandler.KlinePeriod);
			if (lineinfo[0].IsShow)
			{
				bool? isDown = null;
				// isDown is true when the current value is greater than the previous one, false
				// when it is smaller, and null when they are equal.
				if (preData != null && data.value1 != preData.value1)
				{
					isDown = data.value1 > preData.value1;
				}
				var arcTitleArgs = new MainTitleArgs($@"{"ARC"}:{value}", lineinfo[0].ColorIndex, isDown, ChartHelpers.DefaultParamThickness);
				titleArgsList.Add(arcTitleArgs);
			}

			return titleArgsList;
		}

		public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
		{
			// Same cursor stepping as the other handlers: end keys jump to the first or last
			// point, and a missing target falls back by the sign of offest.
			DateTime offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
			PolyLinePoint point = this._arcSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
			if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
			{
				point = offest == CandleConfig.KeyRightEnd ? this._arcSeriesData.Points.LastOrDefault() : this._arcSeriesData.Points.FirstOrDefault();
			}
			if (point == null)
			{
				point = offest > 0 ? this._arcSeriesData.Points.LastOrDefault() : this._arcSeriesData.Points.FirstOrDefault();
				if (point == null)
					return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
			}
			Point plot_area_location = this.plotAreaData.GetPlotArea().TopLeft;
			int _index = this.BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
			var param = this._candleDataHandler.GetCandleSeriesData();
			// Centers x on the candle slot: the index times stick width plus interval, plus the
			// plot's left edge, the left margin and half of (stick width - 1).
			double x = _index * (param.stickWidth + param.stickInterval) + plot_area_location.X + param.leftDefaultMargin + ((param.stickWidth - 1d) / 2d);
			// Turns the value's axis ratio into a y position from the top, so ratio 1 lands on the
			// plot's top edge.
			double y = this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + plot_area_location.Y;
			return new Tuple<System.Windows.Point, DateTime>(new Point(x, y), point.DateTime);
		}
	}
}
