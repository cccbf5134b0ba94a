/*
 * Computes KDJ indicator lines for the intraday trend chart and turns them into three polyline
 * visuals, title text and cursor positions. CalcPlotData pulls the filtered trend reply from the
 * data provider and hands it to CalcKdjData, which fills the three series, the per-time lookup and
 * the shared Y range. InitVisualParameter then binds each series to its plotter and skips lines
 * that the indicator settings hide. GetTitleInfoDataSet and GetMoveNextPoint only read what the
 * last calculation stored, so they show empty or old results until CalcPlotData has run.
 */
namespace Weldalio.DataVisualization {
				using System;
				using System.Collections.Generic;
				using System.Linq;
				using System.Windows;
				using Weldalio.Core;
				using Weldalio.DataModel.Business;
				using Weldalio.DataVisualization.Interface;
				using Weldalio.Sdk;
				using Weldalio.Sdk.Misc;
				using Weldalio.Util;
				using Weldalio.UI;
				using GalvoLin.Interface;
	public class TrendKdjHandler :TrendIndicatorsBaseDataHandler {

		PolyLineDataSet k_series_data = new PolyLineDataSet();
		PolyLineDataSet d_series_data = new PolyLineDataSet();
		PolyLineDataSet j_series_data = new PolyLineDataSet();
		IPolyLineVisual kpoLyLinePlotter = new PolyLineVisual();
		IPolyLineVisual dpoLyLinePlotter = new PolyLineVisual();
		IPolyLineVisual jpoLyLinePlotter = new PolyLineVisual();
		/// <summary>
		/// Maps each bar time to its K, D and J values, stored as value1, value2 and value3; the
		/// title lookup reads it, and a repeated time keeps the later bar's values.
		/// </summary>
		SortedDictionary<DateTime, index_item_data> kdj_dic = new SortedDictionary<DateTime, index_item_data>();

		public TrendKdjHandler(ITrendInnerDataProvider trendDataHandler)
			: base(trendDataHandler) {
			visualList.Add(kpoLyLinePlotter);
			visualList.Add(dpoLyLinePlotter);
			visualList.Add(jpoLyLinePlotter);

			_trendDataHandler = trendDataHandler;
		}

		public override void ClearData() {
			kpoLyLinePlotter.listParameter.Clear();
			dpoLyLinePlotter.listParameter.Clear();
			jpoLyLinePlotter.listParameter.Clear();
		}
		/// <summary>
		/// One list is reused by every GetTitleInfoDataSet call, so callers get this same instance,
		/// and the next call clears and refills it.
		/// </summary>
		readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
		public override void CalcPlotData(Security calSecurity,bool isPush = false){
			// Results from the last run are cleared first, so an early return below leaves the
			// chart with no KDJ points rather than old ones.
			kdj_dic.Clear();
			k_series_data.Points.Clear();
			d_series_data.Points.Clear();
			j_series_data.Points.Clear();
			if (_trendDataHandler == null){
				return;
			}
			var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
			if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0){
				return;
			}
			CalcKdjData(trend_replied);
		}
		public void CalcKdjData(TrendReplyData trend_replied) {
					List<double> close_prices = new List<double>();
					foreach (TrendReplyDataItem kline in trend_replied.data)
					{
						FieldValue last;
						kline.field_values.TryGetValue(QuoteFields.latest, out last);
						// Bars whose latest value is marked bad or is NaN get no point and no
						// close, so the series can be shorter than the reply and skip times.
						if (last.IsBad == false && double.IsNaN(last.ValueAsDouble()) == false )
						{
							// 填充
							k_series_data.Points.Add(new PolyLinePoint(0, kline.date_time));
							d_series_data.Points.Add(new PolyLinePoint(0, kline.date_time));
							j_series_data.Points.Add(new PolyLinePoint(0, kline.date_time));
							close_prices.Add(last.ValueAsDouble());
						}
					}

					double[] closes = close_prices.ToArray();

					double[] k = new double[close_prices.Count];
					double[] d = new double[close_prices.Count];
					double[] j = new double[close_prices.Count];
					//使用sdk中写好的方法
					List<int> para_list =IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.KdjPack ,Periods.trend);

					// The close array is given for all three price inputs, and the results are
					// written into k, d and j index for index with closes.
					formulas.kdj(closes, closes, closes, para_list[0], para_list[1], para_list[2], k, d, j);

					for (int i = 0; i < close_prices.Count; ++i)
					{
						k_series_data.Points[i].Value = k[i];
						d_series_data.Points[i].Value = d[i];
						j_series_data.Points[i].Value = j[i];
						index_item_data kdj_targs = new index_item_data(){value1=k[i],value2=d[i],value3=j[i]};
						// The key is the point's time, so a duplicate bar time overwrites the
						// earlier entry.
						kdj_dic[k_series_data.Points[i].DateTime] = kdj_targs;
					}

					//动态计算Y坐标
					var min = d.Length == 0 ? 0 : k.Concat(d).Concat(j).Min();
					var max = d.Length == 0 ? 0 : k.Concat(d).Concat(j).Max();
					// Min or Max returns NaN when any K, D or J value is NaN, and NaN would break the
					// axis, so it falls back to 0.
					min = double.IsNaN(min) ? 0 : min;
					max = double.IsNaN(max) ? 0 : max;
					BaseYAxisHandler.SetYSingleRange(min, max);
					BaseYAxisHandler.SetYaSingleRange(min, max);
		}

		public override void InitVisual(IGetContainer chart) {
			// Registers the three plotters as main visuals on the chart; what they draw is filled
			// separately by InitVisualParameter.
			chart.AdjustVisuals(kpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
			chart.AdjustVisuals(dpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
			chart.AdjustVisuals(jpoLyLinePlotter, VisualType.MainVisual, CurdType.Add);
		}

		public override void InitVisualParameter() {
			BaseYAxisHandler.YRightAxisType = YAxisValueType.Time;
			// Each list is cleared before rebuilding, so repeated calls leave at most one
			// parameter per line.
			kpoLyLinePlotter.listParameter.Clear();
			dpoLyLinePlotter.listParameter.Clear();
			jpoLyLinePlotter.listParameter.Clear();

			CreatePolyLineParameter(0, k_series_data, kpoLyLinePlotter.listParameter);
			CreatePolyLineParameter(1, d_series_data, dpoLyLinePlotter.listParameter);
			CreatePolyLineParameter(2, j_series_data, jpoLyLinePlotter.listParameter);
		}
		/// <summary>
		/// PolyLineParameter 的参数配置
		/// </summary>
		private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList) {

			// Index 0, 1 and 2 pick the K, D and J entries of the KDJ line settings; a hidden line
			// returns before adding, leaving that plotter's list empty so it draws nothing.
			// Otherwise the pen comes from the settings and the current plot area and axes go into
			// the parameter.
			PolylineParameter pollineparam = new PolylineParameter();
			List<IndicatorLineInfo> ilineinfo = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.KdjPack ,Periods.trend);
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
					// DateTime.MinValue stands for no chosen time; the last key of the sorted map
					// is the latest bar, so the title then shows current values.
					if ((dateTime == DateTime.MinValue) && (kdj_dic.Count > 0)) {
						dateTime = kdj_dic.LastOrDefault().Key;
					}
					index_item_data kdj_item_data = null;
					if (kdj_dic.ContainsKey(dateTime)) {
						kdj_item_data = kdj_dic[dateTime];
					} else {
						// A time with no KDJ entry yields only the gray parameter label; settings
						// 9, 3 and 3 give (9,3,3).
						List<int> noDataParams =IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.KdjPack ,Periods.trend);
						titleArgsList.Clear();
						MainTitleArgs noDataTitleArgs = new MainTitleArgs(string.Format("({0},{1},{2})", noDataParams[0], noDataParams[1],noDataParams[2]), Weldalio.UI.BrushKeys.Gray8,null, ChartHelpers.DefaultZeroThickness);
						titleArgsList.Add(noDataTitleArgs);
						return titleArgsList;
					}

					// The previous bar is found one step back on the X axis; when it has no entry,
					// every arrow stays unset.
					DateTime preDateTime = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
					index_item_data kdj_item_data_pre; //昨天
					kdj_dic.TryGetValue(preDateTime, out kdj_item_data_pre);
					string kText = "--";
					string dText = "--";
					string jText = "--";
					if (kdj_item_data != null) {
						// Values show with two decimals, so 53.4567 becomes 53.46.
						kText = kdj_item_data.value1.ToString("F2");
						dText = kdj_item_data.value2.ToString("F2");
						jText = kdj_item_data.value3.ToString("F2");
					}

					List<int> kdjParams =IndicatorParamterManager.GetInstance().GetParamList(IndicatorKeys.KdjPack ,Periods.trend);
					titleArgsList.Clear();
					MainTitleArgs paramsTitleArgs = new MainTitleArgs(string.Format("({0},{1},{2})", kdjParams[0], kdjParams[1],kdjParams[2]), Weldalio.UI.BrushKeys.Gray8,null, ChartHelpers.DefaultZeroThickness);
					titleArgsList.Add(paramsTitleArgs);

					List<IndicatorLineInfo> ilineinfo = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.KdjPack ,Periods.trend);
					if(ilineinfo[0].IsShow) {
						// IsRise is true or false only when the previous bar exists and the value
						// changed; a missing previous bar or an equal value gives null and no
						// arrow.
						bool? IsRise;
						if (kdj_item_data_pre != null && kdj_item_data.value1 != kdj_item_data_pre.value1) {
							IsRise = kdj_item_data.value1 > kdj_item_data_pre.value1;
						} else {
							IsRise = null;
						}
						MainTitleArgs kTitleArgs = new MainTitleArgs("K:" + kText, ilineinfo[0].ColorIndex, IsRise, ChartHelpers.DefaultParamThickness);
						titleArgsList.Add(kTitleArgs);
					}
					if(ilineinfo[1].IsShow) {
						bool? IsRise;
						if (kdj_item_data_pre != null && kdj_item_data.value2 != kdj_item_data_pre.value2) {
							IsRise = kdj_item_data.value2 > kdj_item_data_pre.value2;
						} else {
							IsRise = null;
						}
						MainTitleArgs dTitleArgs = new MainTitleArgs("D:" + dText, ilineinfo[1].ColorIndex, IsRise, ChartHelpers.DefaultParamThickness);
						titleArgsList.Add(dTitleArgs);
					}
					if(ilineinfo[2].IsShow) {
						bool? IsRise;
						if (kdj_item_data_pre != null && kdj_item_data.value3 != kdj_item_data_pre.value3) {
							IsRise = kdj_item_data.value3 > kdj_item_data_pre.value3;
						} else {
							IsRise = null;
						}
						MainTitleArgs jTitleArgs = new MainTitleArgs("J:" + jText, ilineinfo[2].ColorIndex, IsRise, ChartHelpers.DefaultParamThickness);
						titleArgsList.Add(jTitleArgs);
					}
					return titleArgsList;

		}

		public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date) {
			DateTime offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
			// The cursor follows the K line's points, so its Y position is the K value.
			PolyLinePoint currentPoint = k_series_data.Points.Find(p => p.DateTime == offestDate);
			// The end keys jump to the first or last point; an offset that lands on no point is
			// clamped to the last point for positive offsets and the first otherwise, and an empty
			// series returns (0,0) with the input date.
			if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd) {
				currentPoint = offest == CandleConfig.KeyRightEnd ? k_series_data.Points.LastOrDefault() : k_series_data.Points.FirstOrDefault();
			}
			if (currentPoint == null) {
				currentPoint = offest > 0 ? k_series_data.Points.LastOrDefault() : k_series_data.Points.FirstOrDefault();
				if (currentPoint == null)
					return new Tuple<Point, DateTime>(new Point(0, 0), date);
			}
			Point PlotOffest = this.plotAreaData.GetPlotArea().TopLeft;
			var moveX = this.BaseXAxisHandler.GetXAxis().DateTimeToPointX(currentPoint.DateTime);
			// The axis ratio is flipped because screen Y grows downward: ratio 0.25, height 200
			// and top 10 give 200 × 0.75 + 10 = 160.
			var moveY = this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(currentPoint.Value, double.NaN)) + PlotOffest.Y;
			return new Tuple<Point, DateTime>(new Point(moveX, moveY), currentPoint.DateTime);
		}
	}

}
