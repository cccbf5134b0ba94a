/*
 * Computes MACD for the intraday trend chart: DIFF and DEA become polylines and the MACD value
 * becomes vertical columns drawn from zero. CalcPlotData fetches the filtered trend reply and
 * passes it to CalcMacdData, which fills both series, the per-time lookup and a Y range symmetric
 * around zero. InitVisualParameter later turns the stored MACD values into column lines and a
 * cursor series, so it has to follow a calculation to show anything. Title text and keyboard
 * cursor movement read only that stored state.
 */
namespace Weldalio.DataVisualization {
				using System;
				using System.Collections.Generic;
				using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.Util;
	public class TrendMacdHandler : TrendIndicatorsBaseDataHandler{
		PolyLineDataSet diff_series_data = new PolyLineDataSet();
		PolyLineDataSet dea_series_data = new PolyLineDataSet();
		/// <summary>
		/// Column lines for the MACD values, built in InitMacdVisualParameter and handed over whole
		/// to the column plotter.
		/// </summary>
		List<LineParameter> macdLineParameter = new List<LineParameter>();
		/// <summary>
		/// Holds one point per drawn column with the MACD value as its Value; GetMoveNextPoint
		/// moves the cursor along it rather than along DIFF or DEA.
		/// </summary>
		PolyLineDataSet KeyDownseriesData = new PolyLineDataSet();
		IPolyLineVisual diffPoLyLinePlotter = new PolyLineVisual();
		IPolyLineVisual deaPoLyLinePlotter = new PolyLineVisual();
		IStraightLineVisual macdColumndPlotter = new StraightLineVisual();
		/// <summary>
		/// Per bar time, value1 is MACD, value2 is DIFF and value3 is DEA, an order that differs
		/// from the KDJ map's K, D, J pattern.
		/// </summary>
		SortedDictionary<DateTime, index_item_data> macd_dic = new SortedDictionary<DateTime, index_item_data>();
		public TrendMacdHandler(ITrendInnerDataProvider trendDataHandler) 
			: base(trendDataHandler)
		{
			visualList.Add(diffPoLyLinePlotter);
			visualList.Add(deaPoLyLinePlotter);
			_trendDataHandler = trendDataHandler;
		}

		readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

		public override void CalcPlotData(Security calSecurity,bool isPush = false) {
			// Old results are dropped first, so an early return leaves empty series.
			macd_dic.Clear();
			diff_series_data.Clear();
			dea_series_data.Clear();
			if (_trendDataHandler == null){
				return;
			}
			var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
			if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0){
				return;
			}
			CalcMacdData(trend_replied);
		}
		/// <summary>
		/// Running extremes over DIFF, DEA and MACD for the Y range, reset at the start of every
		/// CalcMacdData.
		/// </summary>
		double highest = double.MinValue;
		double lowest = double.MaxValue;
			public void CalcMacdData(TrendReplyData trend_replied) {
				try
				{
					highest = double.MinValue;
					lowest = double.MaxValue;
					List<double> close_prices = new List<double>();
					foreach (TrendReplyDataItem kline in trend_replied.data) {
						double last;
						// A bar the helper rejects adds no point and no close, which keeps index i
						// in both series matched to the formula arrays.
						if(TryGetFieldValueAsDouble(kline.field_values, QuoteFields.latest, out last)) {
							// 填充
							dea_series_data.Points.Add(new PolyLinePoint(0, kline.date_time));
							diff_series_data.Points.Add(new PolyLinePoint(0, kline.date_time));
							close_prices.Add(last);
						}
					}

					double[] closes = close_prices.ToArray();
					double[] diff = new double[close_prices.Count];
					double[] dea = new double[close_prices.Count];
					double[] macd = new double[close_prices.Count];
					//使用sdk中写好的方法
					List<int> para_list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.MacdPack, Periods.trend);
					// The close array fills both price inputs; results land in diff, dea and macd,
					// index for index with closes.
					formulas.diff_dea_macd(false, closes, closes, para_list[0], para_list[1], para_list[2], diff, dea, macd, null, 3);

					for (int i = 0; i < close_prices.Count; ++i) {
						dea_series_data.Points[i].Value = dea[i];
						diff_series_data.Points[i].Value = diff[i];
						index_item_data targs = new index_item_data() { value1=macd[i],value2=diff[i],value3=dea[i] };
						macd_dic[dea_series_data.Points[i].DateTime] = targs;
						// When any of the three values beats the running high, the high moves to
						// the largest of the three, and the low works the same way; comparisons
						// with NaN are false, so a bar whose values are all NaN changes nothing.
						if (highest < dea[i] || highest < diff[i] || highest < macd[i]) {
							highest = Math.Max(Math.Max(dea[i], diff[i]), macd[i]);
						}
						if (lowest > dea[i] || lowest > diff[i] || lowest > macd[i]) {
							lowest = Math.Min(Math.Min(dea[i], diff[i]), macd[i]);
						}
					}
					//动态计算YMax 按照中心值轴 上下对称
					var different = Math.Max(Math.Abs(highest), Math.Abs(lowest));
					different = double.IsNaN(different)||different.Equals(double.MaxValue) ? 0 : different;
					// Foreign markets pad by a tenth, such as 1.2 to 1.32; others add a fixed
					// 0.001. When every value is 0, both take 0.001, so the range is never zero.
					if (_trendDataHandler.security.Market.IsOneOfForeign()) {
						different = different > 0 ? different + different / 10.0 : 0.001;
					}else {
						different += 0.001;
					}
					BaseYAxisHandler.SetYSingleRange(-different, different);
					BaseYAxisHandler.SetYaSingleRange(-different, different);
				}catch (Exception ex) {
					// Any exception is reported to the APM statistics and swallowed; the Y range
					// then keeps its earlier value and the series may be partly filled.
					StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo{WidgetName = "TrendMacdHandler",Business = "CalcMacdData",Message = "计算MACD数据异常"} ,ex); //传入apm统计数据
				}
			}

		public override void ClearData() {
			diffPoLyLinePlotter.listParameter.Clear();
			deaPoLyLinePlotter.listParameter.Clear();
			macdColumndPlotter.ListLineParameter.Clear();
		}

		public override void InitVisual(IGetContainer chart) {
			chart.AdjustVisuals(diffPoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
			chart.AdjustVisuals(deaPoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
			chart.AdjustVisuals(macdColumndPlotter, VisualType.MainVisual, CurdType.Add);
		}

		public override void InitVisualParameter() {
			BaseYAxisHandler.YRightAxisType = YAxisValueType.Time;
			diffPoLyLinePlotter.listParameter.Clear();
			deaPoLyLinePlotter.listParameter.Clear();
			macdColumndPlotter.ListLineParameter.Clear();
			// The cursor series is rebuilt from macd_dic here, so before this runs
			// GetMoveNextPoint finds no points.
			KeyDownseriesData.Points.Clear();
			InitMacdVisualParameter();
			CreatePolyLineParameter(0, diff_series_data, diffPoLyLinePlotter.listParameter);
			CreatePolyLineParameter(1, dea_series_data, deaPoLyLinePlotter.listParameter);
			// The column plotter gets the macdLineParameter list itself, replacing the list
			// cleared above.
			macdColumndPlotter.ListLineParameter = macdLineParameter;
		}

		private void InitMacdVisualParameter() {
			// Sorted map order makes columns and cursor points run from earliest to latest time,
			// and NaN MACD values get neither. GetLinePoint gives the two ends of a column from 0
			// to the value; a positive value uses the rise pen, zero or negative the fall pen.
			foreach (var item in macd_dic) {
				if (double.IsNaN(item.Value.value1) == false) {
					System.Windows.Point[] point = GetLinePoint(item.Key, 0, item.Value.value1);
					macdLineParameter.Add(new LineParameter((item.Value.value1 > 0 ? CandleConfig.NormalCandleLineBorderRisePen : CandleConfig.NormalCandleLineBorderFallPen), point[0], point[1], false));
					KeyDownseriesData.Points.Add(new PolyLinePoint(item.Value.value1, item.Key));
				}
			}
		}

		/// <summary>
		/// PolyLineParameter 的参数配置
		/// </summary>
		private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList) {

			// Index 0 is DIFF and 1 is DEA in the MACD line settings; a hidden line leaves its
			// plotter's list empty.
			PolylineParameter pollineparam = new PolylineParameter();
			List<IndicatorLineInfo> ilineinfo = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.MacdPack, Periods.trend);
			if(!ilineinfo[index].IsShow) {
				return;
			}
			pollineparam.series_pen = ilineinfo[index].pen;
			pollineparam.plot_area = plotAreaData.GetPlotArea();
			pollineparam.series_data = series_data;
			pollineparam.axis_x = BaseXAxisHandler.GetXAxis();
			pollineparam.axis_y = BaseYAxisHandler.GetYAxis();
			visualParamList.Add(pollineparam);
		}

		public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime) {
			// MinValue means no chosen time; the last key of the sorted map is the latest bar.
			if ((dateTime == DateTime.MinValue) && (macd_dic.Count > 0)) {
				dateTime = macd_dic.LastOrDefault().Key;
			}
			index_item_data macd_item_data = null;//今天
			if (macd_dic.ContainsKey(dateTime)) {
				macd_item_data = macd_dic[dateTime];
			} else {
				// Without an entry for the time, only the gray parameter label is returned.
				List<int> list = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.MacdPack, Periods.trend);
				titleArgsList.Clear();
				MainTitleArgs arg = new MainTitleArgs(string.Format("({0},{1},{2})", list[0], list[1], list[2]), Weldalio.UI.BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
				titleArgsList.Add(arg);
				return titleArgsList;
			}

			DateTime preDateTime = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
			index_item_data macd_item_data_pre; //昨天
			macd_dic.TryGetValue(preDateTime, out macd_item_data_pre);
			string macdText=  "--";
			string diffText = "--";
			string deaText = "--";
			if (macd_item_data != null) {
				// 境外市场MACD指标值保留4位小数
				if (_trendDataHandler.security.Market.IsOneOfForeign()) {
					macdText = MakeFormatData(macd_item_data.value1, "F4");
					diffText = MakeFormatData(macd_item_data.value2, "F4");
					deaText = MakeFormatData(macd_item_data.value3, "F4");
				}
				else {
					macdText = MakeFormatData(macd_item_data.value1, "F3");
					diffText = MakeFormatData(macd_item_data.value2, "F3");
					deaText = MakeFormatData(macd_item_data.value3, "F3");
				}
			}
			List<int> paramList = IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.MacdPack, Periods.trend);
			titleArgsList.Clear();
			MainTitleArgs paramTitleArgs = new MainTitleArgs(string.Format("({0},{1},{2})", paramList[0], paramList[1], paramList[2]), Weldalio.UI.BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness);
			titleArgsList.Add(paramTitleArgs);

			bool? IsRise;
			// The MACD label defaults to the rise brush. Only when the previous bar exists and the
			// value changed does the brush follow the sign, rise for zero or above and fall below
			// zero, and the arrow follow the change; -0.020 after -0.030 gets an up arrow but the
			// fall brush.
			string kDataRise =Weldalio.UI.BrushKeys.DataRise;
			if (macd_item_data_pre != null && macd_item_data.value1 != macd_item_data_pre.value1) {
				if (macd_item_data_pre != null && macd_item_data.value1 != macd_item_data_pre.value1) {
					IsRise = macd_item_data.value1 > macd_item_data_pre.value1;
					kDataRise = (macd_item_data.value1 >= 0 ? Weldalio.UI.BrushKeys.DataRise : Weldalio.UI.BrushKeys.CandleFall);
				}
				else {
					IsRise = null;
				}
			} else {
				IsRise = null;
			}
			MainTitleArgs macdTitleArgs = new MainTitleArgs("MACD:" + macdText, kDataRise, IsRise, ChartHelpers.DefaultParamThickness);
			titleArgsList.Add(macdTitleArgs);

			// DIFF and DEA labels appear only for lines the settings show, and their arrows are
			// set the same way as for MACD.
			List<IndicatorLineInfo> ilineinfo = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.MacdPack, Periods.trend);
			if(ilineinfo[0].IsShow) {
				if (macd_item_data_pre != null && macd_item_data.value2 != macd_item_data_pre.value2) {
					IsRise = macd_item_data.value2 > macd_item_data_pre.value2;
				} else {
					IsRise = null;
				}
				MainTitleArgs diffTitleArgs = new MainTitleArgs("DIFF:" + diffText, ilineinfo[0].ColorIndex, IsRise, ChartHelpers.DefaultParamThickness);
				titleArgsList.Add(diffTitleArgs);
			}

			if(ilineinfo[1].IsShow) {
				if (macd_item_data_pre != null && macd_item_data.value3 != macd_item_data_pre.value3) {
					IsRise = macd_item_data.value3 > macd_item_data_pre.value3;
				} else {
					IsRise = null;
				}
				MainTitleArgs deaTitleArgs = new MainTitleArgs("DEA:" + deaText, ilineinfo[1].ColorIndex, IsRise, ChartHelpers.DefaultParamThickness);
				titleArgsList.Add(deaTitleArgs);
			}

			return titleArgsList;
		}

		public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date) {
			DateTime offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
			// The cursor follows the MACD column points, so its Y position is the column's end,
			// not DIFF or DEA.
			PolyLinePoint currentPoint = KeyDownseriesData.Points.Find(p => p.DateTime == offestDate);
			// The end keys jump to the first or last column; an offset that lands on no point is
			// clamped to the last for positive offsets and the first otherwise, and an empty
			// series returns (0,0) with the input date.
			if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd) {
				currentPoint = offest == CandleConfig.KeyRightEnd ? KeyDownseriesData.Points.LastOrDefault() : KeyDownseriesData.Points.FirstOrDefault();
			}
			if (currentPoint == null) {
				currentPoint = offest > 0 ? KeyDownseriesData.Points.LastOrDefault() : KeyDownseriesData.Points.FirstOrDefault();
				if (currentPoint == null)
					return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
			}
			System.Windows.Point PlotOffest = this.plotAreaData.GetPlotArea().TopLeft;
			var moveX = this.BaseXAxisHandler.GetXAxis().DateTimeToPointX(currentPoint.DateTime);
			// Screen Y grows downward, hence 1 minus the ratio: ratio 0.6, height 100 and top 5
			// give 100 × 0.4 + 5 = 45.
			var moveY = this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(currentPoint.Value, double.NaN)) + PlotOffest.Y;
			return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(moveX, moveY), currentPoint.DateTime);
		}

	}

}
