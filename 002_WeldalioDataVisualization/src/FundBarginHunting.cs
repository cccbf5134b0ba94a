/*
 * Computes and draws a 0 to 100 indicator sub-chart for candle data: one polyline value per bar,
 * dashed horizontal guides at 20 and 80, and up arrows on bars that get a buy signal.
 * RequestOtherData fetches extra per-date quote fields into series_cache_dic. CalcPlotData later
 * joins those fields to the candle points by exact date in DealData. DealData passes price and
 * field lists to gotRiskFactorData, keeps the per-date results in kdj_dic, and fills the series
 * and arrow data sets that InitVisualParameter hands to the visuals. If the cache is empty,
 * DealData is skipped and no series or arrows are produced. GetTitleInfoDataSet and
 * GetMoveNextPoint read the same results for the title bar and for cursor movement.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Indicator;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using static Weldalio.UI.Theme;


using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
	/// <summary>
	/// Result for one candle date, filled by DealData. obv_value is NaN for the first bar.
	/// index_value is the bar's position in the candle list. isBuy_value decides whether an arrow
	/// is drawn.
	/// </summary>
	public class FundBarginHunting_Item_Data
	{
		/// <summary>
		/// obv值
		/// </summary>
		public double obv_value;

		/// <summary>
		/// 序列号
		/// </summary>
		public int index_value;
		/// <summary>
		/// 多空标志
		/// </summary>
		public bool isBuy_value;
	}

	/// <summary>
	/// Handler for the indicator sub-chart. It keeps state across calls in three places: the
	/// fetched field cache, the per-date results in kdj_dic, and the data sets that the visuals
	/// draw from.
	/// </summary>
	public class CandleFundBarginHuntingHander : CandleIndicatorsBaseDataHandler
	{
		/// <summary>
		/// Stays null until InitLineParam has run, which is why InitVisualParameter checks it
		/// before adding it.
		/// </summary>
		private LineParameter downLineParam;
		private LineParameter upLineParam;
		// 自定义数据源--FundBarginHuntingData数据 
		private PolyLineDataSet FundBarginHuntingSeriesData = new PolyLineDataSet();
		//FundBarginHunting绘制到图表上-箭头数据 
		private ArrowDataSet ArrowDataSet = new ArrowDataSet();
		//FundBarginHunting绘制到图表上-线的表达 
		private IPolyLineVisual FundBarginHuntingPoLyLineVisual = new PolyLineVisual();
		private StraightLineVisual downLineVisual = new StraightLineVisual();
		private StraightLineVisual upLineVisual = new StraightLineVisual();
		/// FundBarginHunting绘制到图表上-箭头显示 
		protected IArrowVisual ArrowVisual = new ArrowVisual();

		public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();
		private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
		/// <summary>
		/// Keyed by candle date_time. It is rebuilt on every CalcPlotData, and GetTitleInfoDataSet
		/// looks values up in it by exact date.
		/// </summary>
		private SortedDictionary<DateTime, FundBarginHunting_Item_Data> kdj_dic = new SortedDictionary<DateTime, FundBarginHunting_Item_Data>();
		/// <summary>
		/// Indicator values where the two dashed guides are placed. The title labels are literal
		/// strings, so changing these values does not change the labels.
		/// </summary>
		private double lowValue = 20; //下线的值
		private double upValue = 80; //上线的值

		/// <summary>
		/// DealData also reads QuoteFields.DQLTG from the cache, so that field is in this
		/// request list.
		/// </summary>
		private readonly List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.ZDMR, QuoteFields.ZDMC, QuoteFields.BDMR, QuoteFields.BDMC, QuoteFields.DQLTG };
		//缓存接收到的技术序列
		private SortedDictionary<DateTime, Dictionary<Field, FieldValue>> series_cache_dic = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();

		/// <summary>
		/// Registers the polyline, both guide visuals and the arrow visual in visualList, and sets
		/// IsNeedRequestOtherData so the handler is marked as needing data beyond the candles.
		/// </summary>
		public CandleFundBarginHuntingHander(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
		{
			//将要绘制到画布上的可绘制类型visual 
			visualList.Add(FundBarginHuntingPoLyLineVisual); //控制FundBarginHunting绘制
			visualList.Add(downLineVisual);
			visualList.Add(upLineVisual);
			visualList.Add(ArrowVisual);
			IsNeedRequestOtherData = true;
		}

		/// <summary>
		/// Rebuilds everything from scratch on each call: first the guide positions, then clearing
		/// of the old results, then the computation. The computation runs only when the cache holds
		/// fetched fields.
		/// </summary>
		public override void CalcPlotData(Security calSecurity, bool isPush = false)
		{
			//计算FundBarginHunting数据
			InitLineParam();
			InitPreData();
			// The indicator's Y range is always fixed at 0 to 100, whatever values are computed.
			double y_value_min = 0;
			double y_value_max = 100;
			if (series_cache_dic.Count > 0)
			{
				DealData();
			}
			// 计算Y轴
			BaseYAxisHandler.SetYSingleRange(y_value_min, y_value_max);
			BaseYAxisHandler.SetYaSingleRange(y_value_min, y_value_max);
		}

		/// <summary>
		/// 对基础数据做二次处理
		/// </summary>
		private void gotRiskFactorData(List<double> close, List<double> open, List<double> high, List<double> low, List<double> zdmr, List<double> bdmr, List<double> zdmc, List<double> bdmc, List<double>outstanding_shares, List<double> obvData, List<int> indexs, List<bool> isBuys)
		{

			// Every input list must hold at least close.Count entries, in candle order. The four
			// output lists are appended to, one entry per bar.
			int size = close.Count;

			List<double> yesterdayClose = new List<double>();
			FundBarginHuntingAlgorithm fundBarginHuntingAlgorithm = new FundBarginHuntingAlgorithm();
			// The previous close is shifted by one bar, and the first bar reuses its own close.
			// For closes 10, 11, 12 this gives 10, 10, 11.
			for (int i = 0; i < size; i++)//处理昨收盘数据
			{
				if ((i - 1) < 0)
				{
					yesterdayClose.Add(close[0]);
				}
				else
				{
					yesterdayClose.Add(close[i - 1]);
				}

			}
			// Highest high and lowest low over 8-bar windows, written into arrays as long as the
			// close list.
			double[] hhv = new double[close.Count];
			formulas.HHV(high.ToArray(), 8, hhv);
			double[] llv = new double[close.Count];
			formulas.LLV(low.ToArray(), 8, llv);
			List<bool> cdfs = new List<bool>();
			double preObv = double.NaN;
			double preLow = double.NaN;
			for (int i = 0; i < close.Count; i++)
			{
				// The first bar has no real previous close, so its value is replaced by NaN right
				// after this.
				double obv = fundBarginHuntingAlgorithm.GetFXXS(close[i], yesterdayClose[i], hhv[i], llv[i]);
				if ((i - 1)<0)
				{
					obv = double.NaN;
				}
				// obvData keeps the unfiltered value, so the NaN on bar 0 reaches the plot and the
				// title. The signal conditions use the filtered value instead.
				obvData.Add(obv);
				// The previous value is read from the unfiltered list. On bar 0 it is obvData[0],
				// the NaN just added.
				preObv = (i - 1) < 0 ? obvData[0] : obvData[i - 1];
				preLow = (i - 1) < 0 ? low[0] : low[i - 1];
				obv = fundBarginHuntingAlgorithm.filterDoubleType(obv);
				double ddjl = fundBarginHuntingAlgorithm.GetDDJL(zdmr[i], zdmc[i],bdmr[i],bdmc[i], outstanding_shares[i]);
				bool cd1 = fundBarginHuntingAlgorithm.getCD1(obv, close[i], open[i], ddjl);
				bool cd2 = fundBarginHuntingAlgorithm.getCD2(obv,low[i],preLow,ddjl);
				bool cd3 = fundBarginHuntingAlgorithm.getCD3(obv, preObv);
				// The raw per-bar condition. The final signal is derived from it in the next loop.
				bool isBuy = fundBarginHuntingAlgorithm.getSignalBuy(cd1, cd2, cd3);
				cdfs.Add(isBuy);
			}
			bool signalBuy = false;
			for (int i = 0; i < size;i++)
			{
				// Bars 0 to 3 never signal, because signalBuy keeps its initial false until i is
				// 4.
				if(i>3)
				{
					// True only when bar i is true and bars i-1 and i-2 are false. For raw flags
					// F,F,F,F,T,T, bar 4 sees F,F,T and signals. Bar 5 sees F,T,T, which holds two
					// trues, so it does not signal.
					signalBuy = cdfs.GetRange(i-2,3).ToList().Where(it => it.Equals(true)).ToList().Count.Equals(1) && cdfs[i].Equals(true)? true : false;
				}
				indexs.Add(i);
				isBuys.Add(signalBuy);
			}
		}


		/// <summary>
		/// Converts the guide values to pixel Y as height*(1-ratio)+top, because screen Y grows
		/// downward. With a ratio of 0.2, a height of 100 and a top of 0, the line sits at Y 80.
		/// Each guide spans the full plot width.
		/// </summary>
		private void InitLineParam()
		{

			Rect plotArea = plotAreaData.GetPlotArea();
			double areaWidth = plotArea.Width;
			double areaHeight = plotArea.Height;

			NumericAxis yAxis = BaseYAxisHandler.GetYAxis();

			// Dash pattern of 3 units drawn and 3 units skipped, starting at offset 0.
			DashStyle ds = new DashStyle();
			ds.Offset = 0;
			ds.Dashes = new DoubleCollection();
			ds.Dashes.Add(3);
			ds.Dashes.Add(3);
			// The lower guide uses the CandleRise brush and the upper guide uses CandleFall. The
			// two zone labels in the title use the same brushes.
			Pen downPen = Pens.MakePen(BrushKeys.CandleRise, 1, ds);
			Pen upPen = Pens.MakePen(BrushKeys.CandleFall, 1, ds);
			downLineParam = new LineParameter();
			downLineParam.IsDash = true;
			downLineParam.LinePen = downPen;
			double leftX = plotArea.Left;
			double offsetVolumn = areaHeight * (1 - yAxis.ConvertValueToRatio(lowValue)) + plotArea.Top;
			downLineParam.Point1 = new Point(leftX, offsetVolumn);
			downLineParam.Point2 = new Point(plotArea.Left + areaWidth, offsetVolumn);
			upLineParam = new LineParameter();
			upLineParam.IsDash = true;
			upLineParam.LinePen = upPen;
			double offsetVolumn2 = areaHeight * (1 - yAxis.ConvertValueToRatio(upValue)) + plotArea.Top;
			upLineParam.Point1 = new Point(leftX, offsetVolumn2);
			upLineParam.Point2 = new Point(plotArea.Left + areaWidth, offsetVolumn2);

		}

		/// <summary>
		/// 初始化前置数据
		/// </summary>
		private void InitPreData()
		{
			// Clears only the per-calculation data. The visuals' parameter lists are kept, unlike
			// in ClearData.
			kdj_dic.Clear();
			ArrowDataSet.datas.Clear();
			FundBarginHuntingSeriesData.Points.Clear();
		}

		/// <summary>
		/// 清空数据
		/// </summary>
		public override void ClearData()
		{
			// Leaves kdj_dic and series_cache_dic untouched, so title lookups still find the old
			// values until the next calculation.
			FundBarginHuntingPoLyLineVisual.listParameter.Clear();
			downLineVisual.ListLineParameter.Clear();
			upLineVisual.ListLineParameter.Clear();
			ArrowDataSet.datas.Clear();
			FundBarginHuntingSeriesData.Points.Clear();
		}

		/// <summary>
		/// 根据偏移量获取移动后的点位置及其日期
		/// </summary>
		public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
		{
			// The target date comes from the X axis. A point is found only if the series holds
			// exactly that date.
			DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
			var point = FundBarginHuntingSeriesData.Points.Find(p => p.DateTime == offestDate);
			// The end keys ignore the date lookup and jump to the first or last point.
			if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
			{
				if (offest == CandleConfig.KeyRightEnd)
				{
					point = FundBarginHuntingSeriesData.Points.LastOrDefault();
				}
				else
				{
					point = FundBarginHuntingSeriesData.Points.FirstOrDefault();
				}
			}

			// When no point is found, a positive offset falls back to the last point and any other
			// offset to the first. An empty series returns (0,0) with the original date.
			if (point == null)
			{
				point = offest > 0 ? FundBarginHuntingSeriesData.Points.LastOrDefault() : FundBarginHuntingSeriesData.Points.FirstOrDefault();
				if (point == null)
				{
					return new Tuple<Point, DateTime>(new Point(0, 0), date);
				}
			}

			var areaPoint = plotAreaData.GetPlotArea().TopLeft;

			int axisIndex = BaseXAxisHandler.GetXAxis().value_to_index(point.DateTime);
			var candleData = _candleDataHandler.GetCandleSeriesData();
			// Centre of the stick. At axis index 3, with stick width 7 and interval 2, this gives
			// 27 + area X + margin + 3.
			double newXPoint = (double)axisIndex * (candleData.stickWidth + candleData.stickInterval) + areaPoint.X + candleData.leftDefaultMargin + (candleData.stickWidth - 1) / 2;
			// Same flip as the guides. With a ratio of 0.25, a height of 200 and a top of 10, this
			// gives 160.
			double yPos = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value)) + areaPoint.Y;
			return new Tuple<Point, DateTime>(new Point(newXPoint, yPos), point.DateTime);
		}

		/// <summary>
		/// 将要绘制到画布上的可绘制类型visual
		/// </summary>
		public override void InitVisual(IGetContainer chart)
		{
			// Adds all four visuals to the chart as main visuals.
			chart.AdjustVisuals(FundBarginHuntingPoLyLineVisual, VisualType.MainVisual);
			chart.AdjustVisuals(downLineVisual, VisualType.MainVisual);
			chart.AdjustVisuals(upLineVisual, VisualType.MainVisual);
			chart.AdjustVisuals(ArrowVisual, VisualType.MainVisual);
		}
		public override void InitVisualParameter()
		{
			// Clearing first keeps repeated calls from stacking duplicate parameters.
			FundBarginHuntingPoLyLineVisual.listParameter.Clear();
			downLineVisual.ListLineParameter.Clear();
			upLineVisual.ListLineParameter.Clear();
			//风险系数数据
			PolylineParameter FundBarginHuntingParas = new PolylineParameter { isCandle = true };
			// The series parameters are given the same series data set, axes and stick geometry
			// that DealData and GetMoveNextPoint use.
			FundBarginHuntingParas.series_pen = Pens.MakePen(IndexedPalette.IndexToBrushKey(4));
			FundBarginHuntingParas.plot_area = plotAreaData.GetPlotArea();
			FundBarginHuntingParas.series_data = FundBarginHuntingSeriesData;
			FundBarginHuntingParas.axis_x = BaseXAxisHandler.GetXAxis();
			FundBarginHuntingParas.axis_y = BaseYAxisHandler.GetYAxis();
			FundBarginHuntingParas.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
			FundBarginHuntingParas.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
			FundBarginHuntingParas.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
			FundBarginHuntingPoLyLineVisual.listParameter.Add(FundBarginHuntingParas);
			if (downLineParam != null)
				downLineVisual.ListLineParameter.Add(downLineParam);
			if (upLineParam != null)
				upLineVisual.ListLineParameter.Add(upLineParam);
			//箭头 
			//配置数据 
			ArrowDataSet.plot_area = plotAreaData.GetPlotArea();
			ArrowDataSet.axis_x = BaseXAxisHandler.GetXAxis();
			ArrowDataSet.axis_y = BaseYAxisHandler.GetYAxis();
			var candleData = _candleDataHandler.GetCandleSeriesData();
			ArrowDataSet.stickWidth = candleData.stickWidth;
			ArrowDataSet.stickInterval = candleData.stickInterval;
			ArrowDataSet.leftDefaultMargin = candleData.leftDefaultMargin;
			// Arrow line width equals the stick width.
			ArrowDataSet.LineWidth = ArrowDataSet.stickWidth;
			ArrowVisual.DataParameter = ArrowDataSet;
		}

		public override async Task RequestOtherData()
		{
			await ZDMR_request();
		}

		private async Task ZDMR_request()
		{
			// The cache is cleared before the early return, so an empty candle series also leaves
			// it empty.
			series_cache_dic.Clear();
			var candleData = _candleDataHandler.GetCandleSeriesData();
			if (candleData == null || candleData.points == null || candleData.points.Count == 0)
				return;
			int size = 500;
			RightArgs roaEndDate = new RightArgs { Status = RightStatus.EntireBackward, IsVolumeExclude = false };
			// Requests the fields in request_fields for the current security with a count of 500
			// and entire-backward rights. The reply is wrapped in CandleReplyDataV2 on a pool
			// thread and then merged.
			var rsp2_v2 = await NewProtocol.DataCenter.RequestCandleV2(_candleDataHandler.curSecurity, Periods.candle_financial, size, "0", request_fields, roaEndDate);
			CandleReplyDataV2 data = await Task<CandleReplyDataV2>.Run(() => new CandleReplyDataV2(rsp2_v2, Periods.candle_financial));
			on_ZDMR_replied(data);
		}

		/// <summary>
		/// Merges the reply into series_cache_dic by date. A record whose date_time does not parse
		/// as yyyyMMdd is skipped. The date field itself is not stored. A repeated date is merged
		/// field by field, and later values overwrite earlier ones.
		/// </summary>
		public void on_ZDMR_replied(CandleReplyDataV2 data)
		{
			foreach (var record in data.data)
			{
				var hasTime = DateTime.TryParseExact(record[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var updateTime);
				if (hasTime)
				{
					foreach (var kv in record)
					{
						if (kv.Key.FieldID != QuoteFields.date_time.FieldID)
						{
							if (series_cache_dic.ContainsKey(updateTime))
							{
								series_cache_dic[updateTime][kv.Key] = kv.Value;
							}
							else
							{
								Dictionary<Field, FieldValue> fieldValDict = new Dictionary<Field, FieldValue>();
								fieldValDict.Add(kv.Key, kv.Value);
								series_cache_dic.Add(updateTime, fieldValDict);
							}
						}
					}
				}
			}
		}

		private void DealData()
		{
			// The cache is joined to the candles by exact DateTime equality. A parsed date is
			// midnight, so only candle times at midnight can match.
			var candleData = _candleDataHandler.GetCandleSeriesData();
			if (candleData == null || candleData.points == null || candleData.points.Count == 0)
				return;
			try
			{
                List<double> close = new List<double>();
                List<double> high = new List<double>();
                List<double> low = new List<double>();
                List<double> open = new List<double>();
                List<double> zdmr = new List<double>();
                List<double> bdmr = new List<double>();
                List<double> zdmc = new List<double>();
                List<double> bdmc = new List<double>();
                List<double> dqltg = new List<double>();
				FundBarginHuntingAlgorithm fundBarginHuntingAlgorithm = new FundBarginHuntingAlgorithm();
                foreach (var v in candleData.points)
                {
                    var key = v.date_time;
                    close.Add(v.close);
                    open.Add(v.open);
                    high.Add(v.high);
                    low.Add(v.low);
                    var cache_dic = series_cache_dic;
                    // Each of the five field blocks follows the same rule: a missing date or a
                    // missing field gives 0, and a present value goes through filterDoubleType.
                    if (cache_dic.ContainsKey(key))
                    {
						if (cache_dic[key].TryGetValue(QuoteFields.ZDMR, out var zdmr_field_value))
                        {
                            double zdmr_v = zdmr_field_value.ValueAsDouble();
                            zdmr_v = fundBarginHuntingAlgorithm.filterDoubleType(zdmr_v);
                            zdmr.Add(zdmr_v);
                        }
                        else
                        {
                            zdmr.Add(0);
                        }
                    }
                    else
                    {
                        zdmr.Add(0);
                    }

					if (cache_dic.ContainsKey(key))
					{
						if (cache_dic[key].TryGetValue(QuoteFields.BDMR, out var bdmr_field_value))
						{
							double bdmr_v = bdmr_field_value.ValueAsDouble();
							bdmr_v = fundBarginHuntingAlgorithm.filterDoubleType(bdmr_v);
							bdmr.Add(bdmr_v);
						}
						else
						{
							bdmr.Add(0);
						}
					}
					else
					{
						bdmr.Add(0);
					}

					if (cache_dic.ContainsKey(key))
					{
						if (cache_dic[key].TryGetValue(QuoteFields.ZDMC, out var zdmc_field_value))
						{
							double zdmc_v = zdmc_field_value.ValueAsDouble();
							zdmc_v = fundBarginHuntingAlgorithm.filterDoubleType(zdmc_v);
							zdmc.Add(zdmc_v);
						}
						else
						{
							zdmc.Add(0);
						}
					}
					else
					{
						zdmc.Add(0);
					}
					if (cache_dic.ContainsKey(key))
					{
						if (cache_dic[key].TryGetValue(QuoteFields.BDMC, out var bdmc_field_value))
						{
							double bdmc_v = bdmc_field_value.ValueAsDouble();
							bdmc_v = fundBarginHuntingAlgorithm.filterDoubleType(bdmc_v);
							bdmc.Add(bdmc_v);
						}
						else
						{
							bdmc.Add(0);
						}
					}
					else
					{
						bdmc.Add(0);
					}
                    if (cache_dic.ContainsKey(key))
                    {
                        if (cache_dic[key].TryGetValue(QuoteFields.DQLTG, out var dqltg_field_value))
                        {
                            double dqltg_v = dqltg_field_value.ValueAsDouble();
                            dqltg_v = fundBarginHuntingAlgorithm.filterDoubleType(dqltg_v);
                            dqltg.Add(dqltg_v);
                        }
                        else
                        {
                            dqltg.Add(0);
                        }
                    }
                    else
                    {
                        dqltg.Add(0);
                    }
                }
                List<double> obvData = new List<double>();
                List<int> indexs = new List<int>();
                List<bool> isBuys = new List<bool>();
                // dqltg is passed as the outstanding_shares argument.
                gotRiskFactorData(close, open, high, low, zdmr, bdmr, zdmc, bdmc, dqltg, obvData, indexs, isBuys);
				// Relies on every output list holding exactly one entry per candle point, in the
				// same order as the loop below.
				kdj_dic.Clear();
				int index = 0; 
                foreach (var v in candleData.points)
                {
                    var key = v.date_time;
                    var item = new FundBarginHunting_Item_Data
                    {
                        obv_value = obvData[index],
                        index_value = indexs[index],
						isBuy_value = isBuys[index]
                    };
                    kdj_dic[key] = item;
                    index++;
                }

            }
            catch (Exception e)
			{
				// A failure is reported to the APM centre, and the method returns before plotting.
				// Because InitPreData has already cleared the series and arrows, both stay empty.
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(CandleFundBarginHuntingHander), Business = nameof(DealData) }, e);
				return;
			}

			// 风险系数数值绘制
			foreach (var v in candleData.points)
			{
				var key = v.date_time;
				// Every candle date was stored just above, so this indexer finds an entry for each
				// point.
				var kdj_item = kdj_dic[key];
				// A point is added even when its value is NaN, as on bar 0.
				FundBarginHuntingSeriesData.Points.Add(new PolyLinePoint(kdj_item.obv_value, key));
				if(kdj_item.isBuy_value)
				{
					// Arrows are placed at value 20, the same value as the lower guide, with a
					// fixed resource and size.
					var row = new ArrowParameter()
					{
						Time = key,
						Price = 20,
						ArrowResource = "DrawingGroup.TradeUpArrowRise",
						ArrowSize = new Size(10, 15)
					};
					ArrowDataSet.datas.Add(row);
				}
			}
		}

		/// <summary>
		/// The same list instance is cleared and returned on every call.
		/// </summary>
		public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
		{
			titleArgsList.Clear();
			var lastDateTime = dateTime;
			// A date missing from kdj_dic gives 0, shown as "0.00". A NaN value is shown as "--".
			double curKdj = 0;
			if (kdj_dic.ContainsKey(lastDateTime))
			{
				curKdj = kdj_dic[lastDateTime].obv_value;
			}

			// The previous bar's date comes from the X axis. When it is absent from kdj_dic,
			// preValue stays null.
			DateTime preDateTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
			kdj_dic.TryGetValue(preDateTime, out var preValue);

			string obv_str = "--";
			if (!double.IsNaN(curKdj))
			{
				obv_str = curKdj.ToString("F2");
			}

			// 统一绘制顺序
			var cdqdj = new MainTitleArgs("机会区:20.00", BrushKeys.CandleRise, null, ChartHelpers.DefaultZeroThickness);
			titleArgsList.Add(cdqdj);
			var fxqdj = new MainTitleArgs("风险区:80.00", BrushKeys.CandleFall, null, ChartHelpers.DefaultParamThickness);
			titleArgsList.Add(fxqdj);
			bool? isNeedShowArrow = null;
			// The arrow is null when there is no previous value, when the value is unchanged, or
			// when the current value is NaN. Otherwise it is true for a rise. A NaN previous value
			// gives false.
			if (preValue != null && curKdj != preValue.obv_value && !double.IsNaN(curKdj))
			{
				isNeedShowArrow = curKdj > preValue.obv_value;
			}

			var volBaseKDJ = new MainTitleArgs("风险系数:" + obv_str, IndexedPalette.IndexToBrushKey(4), isNeedShowArrow, ChartHelpers.DefaultParamThickness);
			titleArgsList.Add(volBaseKDJ);

			return titleArgsList;
		}
	}
}
