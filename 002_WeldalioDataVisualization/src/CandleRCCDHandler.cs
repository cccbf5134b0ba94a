/*
 * Computes two line series from closing prices and draws them over a candle chart. CalcPlotData
 * validates the data and parameters for the indicator key, then passes the closes in date order
 * with three parameters to formulas.RCCD. It keeps one value pair per displayed candle in both
 * point sets and in a date-keyed lookup, and sets the y-axis range from the visible slice.
 * InitVisualParameter hands those same point-set objects to the plotters. GetTitleInfoDataSet
 * reads the lookup for legend text, and GetMoveNextPoint reads the first series to place the
 * cursor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System;

namespace Weldalio.DataVisualization
{
	public class CandleRCCDHandler : CandleIndicatorsBaseDataHandler
	{
		readonly PolyLineDataSet _rccdSeriesData = new PolyLineDataSet();
		readonly PolyLineDataSet _difSeriesData = new PolyLineDataSet();
		readonly IPolyLineVisual _rccdPolylinePlotter = new PolyLineVisual();
		readonly IPolyLineVisual _difPolylinePlotter = new PolyLineVisual();
		/// <summary>
		/// Holds one value pair per displayed candle date. CalcRCCDData fills it, and
		/// GetTitleInfoDataSet returns an empty list for any date missing from it.
		/// </summary>
		readonly Dictionary<System.DateTime, index_item_data> DataDic = new Dictionary<System.DateTime, index_item_data>();
		/// <summary>
		/// Cleared and refilled on each title request, so every call returns this same list
		/// instance.
		/// </summary>
		readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

		public CandleRCCDHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
		{
			this.visualList.Add(_rccdPolylinePlotter);
			this.visualList.Add(_difPolylinePlotter);
			_candleDataHandler = candleDataHandler;
		}

		/// <summary>
		/// Only the plotter parameters are emptied here; the point sets and DataDic keep their
		/// values until the next CalcPlotData.
		/// </summary>
		public override void ClearData()
		{
			_rccdPolylinePlotter.listParameter.Clear();
			_difPolylinePlotter.listParameter.Clear();
		}

		public override void CalcPlotData(Security calSecurity, bool isPush = false)
		{
			// Clearing before validation means a failed check leaves empty series and lookup
			// instead of stale values.
			_rccdSeriesData.Points.Clear();
			_difSeriesData.Points.Clear();
			DataDic.Clear();

			List<int> dictionary;
			if (!this.IsDataLegalWithParamsList(IndicatorKeys.CandleRCCDPack, out System.Collections.Generic.SortedDictionary<System.DateTime, Dictionary<Field, FieldValue>> calData,
				out CandleLineDataSet lineDataSet, out dictionary) || calData == null || lineDataSet == null)
				return;
			CalcRCCDData(lineDataSet.points, calData, dictionary);
		}

		private void CalcRCCDData(List<CandlePoint> plotData, System.Collections.Generic.SortedDictionary<System.DateTime, Dictionary<Field, FieldValue>> calData, List<int> paramList)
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

			// Both output arrays match the number of closes.
			double[] rccdValues = new double[closeData.Count];
			double[] difValues = new double[closeData.Count];

			// paramList must hold at least three entries; they are passed in the order they are
			// stored for this indicator key.
			formulas.RCCD(closeData.ToArray(), rccdValues, difValues, paramList[0], paramList[1], paramList[2]);
			int start = 0;
			int index = 0;
			foreach (CandlePoint cp in plotData)
			{
				DateTime dt = cp.date_time;
				if (start == 0)
				{
					// Looking each candle's date up in cur_keys maps it to its slot in the
					// computed arrays, even when the displayed range starts part-way through
					// calData.
					index = cur_keys.IndexOf(dt);
				}
				else
				{
					index++;
				}
				// Candles whose date is absent from cur_keys get index -1 and are skipped, so they
				// have no line point and no title entry.
				if (index < rccdValues.Length && index != -1)
				{
					index_item_data item = new index_item_data { value1 = rccdValues[index], value2 = difValues[index] };
					DataDic[dt] = item;
					_rccdSeriesData.Points.Add(new PolyLinePoint(item.value1, dt));
					_difSeriesData.Points.Add(new PolyLinePoint(item.value2, dt));
				}
			}
			double[] visibleRccd;
			double[] visibleDif;
			try
			{
				// Limits the range calculation to the visible candles: the slice starts at the
				// first visible date's position and takes one value per visible candle. For 500
				// closes with the first visible candle at key 440 and 60 candles shown, it uses
				// rccdValues[440..499].
				visibleRccd = rccdValues.Skip(cur_keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
				visibleDif = difValues.Skip(cur_keys.IndexOf(plotData[0].date_time)).Take(plotData.Count).ToArray();
			}
			catch (Exception ex)
			{
				// An empty plotData makes plotData[0] throw, so the range falls back to the whole
				// computed arrays and the failure is reported to the APM center. A first date
				// missing from cur_keys gives IndexOf -1, and Skip with a negative count skips
				// nothing.
				visibleRccd = rccdValues;
				visibleDif = difValues;
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "CandleRCCDHandler", Business = "CalcRCCDData" }, ex);
			}

			// Taking the minimum and maximum over both series makes the two lines share one scale.
			double minimum = GetMinValueFromIndicatorResult(new double[][] { visibleRccd, visibleDif });
			double maximum = GetMaxValueFromIndicatorResult(new double[][] { visibleRccd, visibleDif });

			BaseYAxisHandler.SetYSingleRange(minimum, maximum);
			BaseYAxisHandler.SetYaSingleRange(minimum, maximum);

			// Three decimals matches the F3 format used for the title values.
			BaseYAxisHandler.SetDigit("F3");
			BaseYAxisHandler.YRightAxisType = YAxisValueType.Float;
		}

		public override void InitVisual(IGetContainer chart)
		{
			chart.AdjustVisuals(_rccdPolylinePlotter, VisualType.MainVisual);
			chart.AdjustVisuals(_difPolylinePlotter, VisualType.MainVisual);
		}

		public override void InitVisualParameter()
		{
			_rccdPolylinePlotter.listParameter.Clear();
			_difPolylinePlotter.listParameter.Clear();
			// Indexes 0 and 1 select the line-info entries for the first and second line. A hidden
			// line gets no parameter, so nothing is drawn for it.
			CreatePolyLineParameter(0, _rccdSeriesData, _rccdPolylinePlotter.listParameter);
			CreatePolyLineParameter(1, _difSeriesData, _difPolylinePlotter.listParameter);
		}

		private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
		{
			var plotterParam = new PolylineParameter();
			plotterParam.isCandle = true;
			// Line settings are looked up by indicator key and the current k-line period.
			var lineinfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleRCCDPack, _candleDataHandler.KlinePeriod);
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
			// The previous date comes from stepping the x axis back one candle. When DataDic has
			// no entry for it, preData stays null and no direction mark is shown.
			var offsetDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
			DataDic.TryGetValue(offsetDate, out var preData);
			string rccdText = "--";
			string difText = "--";
			if (data != null)
			{
				rccdText = data.value1.ToString("F3");
				difText = data.value2.ToString("F3");
			}

			var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleRCCDPack, this._candleDataHandler.KlinePeriod);
			titleArgsList.Clear();
			// The first title entry lists the three parameters in brackets; for example, 10, 20
			// and 5 give "(10,20,5)".
			var paramsTitleArgs = new MainTitleArgs($"({paramList[0]},{paramList[1]},{paramList[2]})", Weldalio.UI.BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
			titleArgsList.Add(paramsTitleArgs);
			var lineinfo = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleRCCDPack, this._candleDataHandler.KlinePeriod);

			if (lineinfo[0].IsShow)
			{
				bool? rccdRising = null;
				// The mark stays null when there is no previous value or the value is unchanged.
				// true here means the value rose.
				if (preData != null && data.value1 != preData.value1)
				{
					rccdRising = data.value1 > preData.value1;
				}
				var rccdTitleArgs = new MainTitleArgs($@"{"RCCD"}:{rccdText}", lineinfo[0].ColorIndex, rccdRising, ChartHelpers.DefaultParamThickness);
				titleArgsList.Add(rccdTitleArgs);
			}

			if (lineinfo[1].IsShow)
			{
				bool? difRising = null;
				if (preData != null && data.value2 != preData.value2)
				{
					difRising = data.value2 > preData.value2;
				}
				var difTitleArgs = new MainTitleArgs($@"{"DIF"}:{difText}", lineinfo[1].ColorIndex, difRising, ChartHelpers.DefaultParamThickness);
				titleArgsList.Add(difTitleArgs);
			}

			return titleArgsList;
		}

		/// <summary>
		/// Steps offest candles from date along the x axis and returns the screen position of the
		/// first series' point there. End keys jump to the first or last point. When no point
		/// exists at the target date, it falls back to the last point for positive offsets and to
		/// the first point otherwise. With no points at all, it returns (0,0) with the input date.
		/// </summary>
		public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
		{
			DateTime offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
			PolyLinePoint point = this._rccdSeriesData.Points.LastOrDefault(p => p.DateTime == offestDate);
			if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
			{
				point = offest == CandleConfig.KeyRightEnd ? this._rccdSeriesData.Points.LastOrDefault() : this._rccdSeriesData.Points.FirstOrDefault();
			}
			if (point == null)
			{
				point = offest > 0 ? this._rccdSeriesData.Points.LastOrDefault() : this._rccdSeriesData.Points.FirstOrDefault();
				if (point == null)
					return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
			}
			Point plot_area_location = this.plotAreaData.GetPlotArea().TopLeft;
			int _index = this.BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
			var param = this._candleDataHandler.GetCandleSeriesData();
			// The x value centers the point on its candle. For index 3, stick width 7, interval 2,
			// plot left 10 and margin 5: 3*9 + 10 + 5 + 3 = 45.
			double x = _index * (param.stickWidth + param.stickInterval) + plot_area_location.X + param.leftDefaultMargin + ((param.stickWidth - 1d) / 2d);
			// The ratio is measured from the bottom of the plot area. For height 200, ratio 0.25
			// and top 0, y is 200*0.75 = 150.
			double y = this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + plot_area_location.Y;
			return new Tuple<System.Windows.Point, DateTime>(new Point(x, y), point.DateTime);
		}
	}
}
