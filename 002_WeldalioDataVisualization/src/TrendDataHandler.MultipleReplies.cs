/*
 * Fetches and prepares multi-day intraday trend data for the chart's main security and for
 * overlaid securities. For overlays, RequestMultipleTrendOverlapDataAsync fills a per-security,
 * per-date cache of day replies, and GetMultipleOverlapBaseValueAndYRange rebuilds their
 * polylines, combined Y range and base price from that cache. For the main security,
 * OnMultipleTrendReplied merges each day's reply into trendReplyDataCache, re-sorts it, and
 * rebuilds the x-axis scales and sessions. It then appends average, price and HLZ series through
 * CalculateMultipleTrendMaxMinValue; RemoveMultipleTrendData takes a day back out.
 * GetPerDayRequestAsync and GetBatchTrendAsync issue the requests and fill data_ex with previous
 * close or pre-settlement, and the title methods format latest and average values.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.DataVisualization
{
	public partial class TrendDataHandler : BaseDataHandler, ITrendInnerDataProvider, ITrendOuterDataProvider, IBaseOuterDataProvider, ITrendLimitDataProvider
	{
		/// <summary>
		/// Requests only the dates that are not yet cached for this security, for indices 2 through
		/// _multipleTrendCount inclusive. For example, a count of 3 checks the dates for indices 2
		/// and 3, and index 1 is never requested here.
		/// </summary>
		internal async Task RequestMultipleTrendOverlapDataAsync(Security se)
		{
			// Awaited before the loop, so every date lookup below runs after it has completed.
			await SetMultipleDate();
			for (int i = 2; i <= _multipleTrendCount; i++)
			{
				var trendDate = GetMultipleTrendDate(i);
				OverlapMultipleTrendReplyDataDic.TryGetValue(se, out var overlapTrendDataSetDic);
				if (overlapTrendDataSetDic == null || !overlapTrendDataSetDic.ContainsKey(trendDate))
				{
					if (overlapTrendDataSetDic == null)
					{
						overlapTrendDataSetDic = new Dictionary<string, TrendReplyData>();
					}

					// A null reply is stored as it is; its key then exists, so it is not requested
					// again, and the null checks in GetMultipleOverlapBaseValueAndYRange skip it.
					var reply_data_temp = await GetPerDayRequestAsync(se, trendDate);
					overlapTrendDataSetDic[trendDate] = reply_data_temp;
					// Written back on each pass so that a newly created inner dictionary is
					// attached to the security.
					OverlapMultipleTrendReplyDataDic[se] = overlapTrendDataSetDic;
				}
			}
		}

		/// <summary>
		/// Returns the Y range over all cached overlay days together with the base price used for
		/// percentages.
		/// </summary>
		internal Tuple<YSingleRange, double> GetMultipleOverlapBaseValueAndYRange(Security sec)
		{
			// GetMultipleOverlapYSingleRange appends one polyline per day, so the security's old
			// list is dropped first; otherwise each call would stack duplicate lines.
			OverlapMultipleTrendPolylineDataDic.Remove(sec);
			// Overwritten by each usable day, so the last date in the loop that carries the field
			// wins; it stays NaN when none does.
			double single_pre_close = double.NaN;
			// The extremes start inverted so the first real value replaces them; with no usable
			// day, these sentinels are passed to GetYAxisRange unchanged.
			var single_min = double.MaxValue;
			var single_max = double.MinValue;
			for (int i = 2; i <= _multipleTrendCount; i++)
			{
				var trendDate = GetMultipleTrendDate(i);
				OverlapMultipleTrendReplyDataDic.TryGetValue(sec, out var overlapTrendDataSetDic);
				if (overlapTrendDataSetDic != null &&
					overlapTrendDataSetDic.TryGetValue(trendDate, out var overlap_replied_data) &&
						overlap_replied_data != null && overlap_replied_data.data != null && overlap_replied_data.data_ex != null)
				{
					// For options in "pre_settle" mode only pre_settlement is read; if it is
					// missing, the prev_close branch is not tried, because the else-if belongs to
					// the outer condition.
					if (sec.Market.IsOption() && Weldalio.Sdk.candle_cap.show_rise_type == "pre_settle")
					{
						if (overlap_replied_data.data_ex.ContainsKey(QuoteFields.pre_settlement))
						{
							single_pre_close = overlap_replied_data.data_ex[QuoteFields.pre_settlement].ValueAsDouble();
						}
					}
					else if (overlap_replied_data.data_ex.ContainsKey(QuoteFields.prev_close))
					{
						single_pre_close = overlap_replied_data.data_ex[QuoteFields.prev_close].ValueAsDouble();
					}
					// Empty days yield a NaN pair, which the two checks below ignore.
					var overlapSingleRange = GetMultipleOverlapYSingleRange(sec, overlap_replied_data);
					if (!double.IsNaN(overlapSingleRange.Item1) && overlapSingleRange.Item1 < single_min)
					{
						single_min = overlapSingleRange.Item1;
					}
					if (!double.IsNaN(overlapSingleRange.Item2) && overlapSingleRange.Item2 > single_max)
					{
						single_max = overlapSingleRange.Item2;
					}
				}
			}

			var range = GetYAxisRange(sec, true, single_pre_close, single_max, single_min);
			return new Tuple<YSingleRange, double>(range, single_pre_close);
		}

		private async Task<TrendReplyData> GetPerDayRequestAsync(Security requestSecurity, string trendDate)
		{
			// A set, so the unions with the additional field lists below add no duplicates.
			HashSet<QuoteField> fieldList = new HashSet<QuoteField>
			{
				QuoteFields.transaction_volume,
				QuoteFields.transaction_amount
			};
			if (requestSecurity.Market.CanSupportLeadIndex())
			{
				fieldList.Add(QuoteFields.lead_index);
			}
			if (_needHlz && requestSecurity.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
			{
				fieldList.Add(QuoteFields.rise_trend);
			}
			if (requestSecurity.Market.IsOneofBonds())
			{
				fieldList.Add(QuoteFields.index_futures_average);
			}
			if (requestSecurity.Market.IsOption() || requestSecurity.Market.IsCalRisePercentByPreSettle())
			{
				fieldList.Add(QuoteFields.position);
				fieldList.Add(QuoteFields.position_increase);
				fieldList.Add(QuoteFields.index_futures_average);
				fieldList.Add(QuoteFields.pre_settlement);
			}
			if (requestSecurity.Market.IsSpot())
			{
				fieldList.Add(QuoteFields.bid_count);
				fieldList.Add(QuoteFields.ask_count);
			}
			fieldList.UnionWith(AdditionFieldList);
			fieldList.UnionWith(AdditionRealtimeFieldList);
			// These two fields go to the realtime or daily-candle request in GetBatchTrendAsync
			// and end up in data_ex, not in the trend points.
			var dataExFieldList = new[] { QuoteFields.prev_close, QuoteFields.pre_settlement };
			if (_isHistoryTrend)
			{
				// The history date is captured before the await and compared afterwards; if it
				// changed meanwhile, the reply is flagged Donthandle so the result for the old
				// date can be told apart.
				var trade_date = _historyTrendDate;
				var temp_reply_data = await GetBatchTrendAsync(requestSecurity, GetFormattedDateTimeStr(trade_date), fieldList, dataExFieldList);
				if (trade_date != _historyTrendDate)
				{
					temp_reply_data.Donthandle = true;
				}
				return temp_reply_data;
			}
			// A copy without prev_close and pre_settlement, so they are not sent as per-point
			// trend fields even if the additional lists contain them.
			var NotIncludeTodayfieldList = new HashSet<QuoteField>(fieldList);
			NotIncludeTodayfieldList.Remove(QuoteFields.prev_close);
			NotIncludeTodayfieldList.Remove(QuoteFields.pre_settlement);
			// In multi-day mode each day is requested by its own date; otherwise "0" is sent,
			// which GetBatchTrendAsync treats as the current trading day when not in history mode.
			if (_multipleTrendCount > 1)
			{
				if (trendDate == "")
				{
					return null;
				}
				return await GetBatchTrendAsync(requestSecurity, trendDate, NotIncludeTodayfieldList, dataExFieldList);
			}
			return await GetBatchTrendAsync(requestSecurity, "0", NotIncludeTodayfieldList, dataExFieldList);
		}

		/// <summary>
		/// Returns "0" for the latest history day or an unset date, otherwise the date as eight
		/// digits, year then month then day.
		/// </summary>
		protected string GetFormattedDateTimeStr(DateTime date)
		{
			if (_isHistoryLatestDay || date == DateTime.MinValue)
			{
				return "0";
			}
			return date.ToString("yyyyMMdd");
		}

		protected async Task<TrendReplyData> GetBatchTrendAsync(Security security, string date, IEnumerable<QuoteField> fields, IEnumerable<QuoteField> dataExFields)
		{
			// The trend request carries only the point fields; data_ex is filled afterwards by one
			// of the two branches below.
			var dataResponses = await NewProtocol.DataCenter.RequestTrendV2(security, date, fields);
			var convertArgs = Weldalio.Sdk.Helpers.GetTimeConvertArg(security, _isShowExchangeTime, security);

			var reply_data = new TrendReplyData(dataResponses, convertArgs);
			//当天的交易日，请求获取均价线数据（昨收价）
			if (string.IsNullOrEmpty(date) || (date == "0" && !_isHistoryTrend))
			{
				// Current day: previous close and pre-settlement come from a realtime snapshot of
				// the security.
				var dataResponse = await NewProtocol.DataCenter.RequestRealtimeV2(security, dataExFields);
				RealtimeReplyData replied_data = new RealtimeReplyData(dataResponse, null);
				dataResponse.Reset();
				// data_ex is only replaced when the snapshot contains this security; otherwise it
				// keeps whatever the TrendReplyData constructor set.
				if (replied_data.data != null && replied_data.data.ContainsKey(security))
				{
					reply_data.data_ex = replied_data.data[security].ConvertToFieldValueDic();
				}
			}
			else
			{
				// Past day: one daily candle is requested for the date, and its fields are copied
				// from the candle whose date string equals the requested date.
				var dataResponse = await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, 1, date, dataExFields, RightOpt);
				var _replyData = new CandleReplyDataV2(dataResponse, Periods.day);
				for (int i = 0; i < _replyData.data.Count; i++)
				{
					var data = _replyData.data[i];
					string kv = data[QuoteFields.date_time].ValueAsString();
					string kDate = date;
					// In history mode "0" stands for the selected history date, so it is converted
					// to that date's string before matching.
					if (date == "0")
					{
						kDate = GetFormattedDateTimeStr(_historyTrendDate);
					}
					if (kv == kDate)
					{
						foreach (var kPair in data)
						{
							// All fields of the matching candle are merged into data_ex,
							// overwriting equal keys; the loop stops at the first match.
							if (reply_data.data_ex != null)
							{
								reply_data.data_ex[kPair.Key] = kPair.Value;
							}
						}
						break;
					}
				}
			}
			return reply_data;
		}

		/// <summary>
		/// Builds a conversion argument from the time zone service's zone and daylight values for
		/// the security, with fixed conversion settings.
		/// </summary>
		protected static Weldalio.Core.ConvertTimeArg GetTimeConvertArg(Weldalio.Core.Security security)
		{
			return new Weldalio.Core.ConvertTimeArg()
			{
				TimeZone = Weldalio.Sdk.time_zone_market_info_service.instance.get_time_zone(security),
				IsDayLight = Weldalio.Sdk.time_zone_market_info_service.instance.get_time_daylights(security),
				TimeZoneConvert = -28800,
				IsDayLightConvert = false
			};
		}

		/// <summary>
		/// Handles one day's reply for the main security: updates the base price, merges the points
		/// into the cache, rebuilds the x axis, then appends the day's series.
		/// </summary>
		private void OnMultipleTrendReplied(Weldalio.Core.Security repliedSecurity, Weldalio.Core.ReplyData replied)
		{
			try
			{
				var replyData = replied as Weldalio.Core.TrendReplyData;
				// All base-price updates depend on prev_close being present; option and pre-settle
				// markets then replace it with pre_settlement.
				if (replyData.data_ex.TryGetValue(QuoteFields.prev_close, out Weldalio.Core.FieldValue pre_close_value))
				{
					pre_close = pre_close_value.ValueAsDouble();
					if (repliedSecurity.Market.IsOption() || repliedSecurity.Market.IsCalRisePercentByPreSettle())
					{
						replyData.data_ex.TryGetValue(QuoteFields.pre_settlement, out Weldalio.Core.FieldValue pre_settlement_value);
						pre_close = pre_settlement_value.ValueAsDouble();
					}

					GridBaseLineValue = pre_close;
					if (replyData.data.Count > 0)
					{
						// The close is recorded for the reply's trade day only when that date is
						// already a key; no new keys are added here.
						var formatTrendDate = GetFormattedDateTimeStr(GetTradeDay(replyData.data));
						if (_multipleTrendDateToCloseValueDic.ContainsKey(formatTrendDate))
						{
							_multipleTrendDateToCloseValueDic[formatTrendDate] = pre_close;
						}
					}
				}

				// Without a cache, the base price and grid baseline are still updated, but no
				// points are merged and no series are computed.
				if (trendReplyDataCache == null)
				{
					return;
				}

				// Merges the reply into trendReplyDataCache before the sorted copy below is taken,
				// so the copy includes this day.
				CalculateFuturesXAxis(replyData);

				//按时间重新排序
				var temp = new Weldalio.Core.TrendReplyData(
						((List<Weldalio.Core.TrendReplyDataItem>)trendReplyDataCache.data).OrderBy(u => u.date_time).ToList(),
						trendReplyDataCache.data_ex
					);

				// The x-axis scales and sessions are rebuilt only when the market service reports
				// a session for the security.
				if (!string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(repliedSecurity)))
				{
					List<DateTime> timeTickerList = new List<DateTime>();
					foreach (var maItem in temp.data)
					{
						timeTickerList.Add(maItem.date_time);
					}
					BaseXAxisHandler.SetScales(timeTickerList);
					// When an auction span exists, every trade time span except the one matching
					// it exactly by start and stop is kept, so the axis omits the auction period.
					var timeSpanData = time_zone_market_info_service.instance.GetAuctionTimeSpan(repliedSecurity);
					var newSessionTradeTimeSpanCollection = new Core.TradeTimeSpanCollection(Array.Empty<string>());
					if (repliedSecurity.Market.Info?.TradeTime != null)
					{
						if (timeSpanData == null)
						{
							BaseXAxisHandler.SetTradeSessionNoClear(repliedSecurity.Market.Info.TradeTime);
						}
						else
						{
							foreach (var tradeTimeSpan in repliedSecurity.Market.Info.TradeTime)
							{
								if (tradeTimeSpan.start != timeSpanData.start || tradeTimeSpan.stop != timeSpanData.stop)
								{
									newSessionTradeTimeSpanCollection.Add(tradeTimeSpan);
								}
							}
							BaseXAxisHandler.SetTradeSessionNoClear(newSessionTradeTimeSpanCollection);
						}
					}
					// The same scale list serves as all three time lists, and the x positions are
					// then computed over the plot width from the plot area's left edge.
					var trendDiscreteXAxisData = new TrendDiscreteXAxisData();
					var xAxisTickerValues = BaseXAxisHandler.GetXAxis().scales;
					trendDiscreteXAxisData.ListDateTime = xAxisTickerValues;
					trendDiscreteXAxisData.ListTotalDateTime = xAxisTickerValues;
					trendDiscreteXAxisData.ListTimeWithoutAuction = xAxisTickerValues;
					(BaseXAxisHandler.GetXAxis() as Weldalio.DataVisualization.Interface.TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData = trendDiscreteXAxisData;
					trendDiscreteXAxisData.CalPointsX(BaseXAxisHandler.PlotAreaData.PlotAreaWidth, 0.0, 0.0, BaseXAxisHandler.PlotAreaData.GetPlotArea().TopLeft.X);
				}
				// The sorted copy replaces the cache only after the axis has been rebuilt from it.
				trendReplyDataCache = temp;
				// Passing false widens the running max and min instead of resetting them.
				CalculateMultipleTrendMaxMinValue(repliedSecurity, replyData, false);
				
			}
			catch (Exception ex)
			{
				// Errors are logged and reported to APM and not rethrown, so a bad reply leaves
				// the earlier state in place.
				Weldalio.Core.Protocols.Logger.Error("TrendDataHandler -> OnMultipleTrendReplied -> " + ex.Message);
				Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo()
				{
					WidgetName = "TrendDataHandler",
					Business = "OnMultipleTrendReplied",
					Message = "处理多日分时返回回来的数据"
				}, ex);
			}
		}

		/// <summary>
		/// Appends one day's average, price and HLZ series and updates the trend extremes; after
		/// the try block it always runs the redraw command, even when calculation failed.
		/// </summary>
		private void CalculateMultipleTrendMaxMinValue(Weldalio.Core.Security repliedSecurity, Weldalio.Core.TrendReplyData replyData, bool isReduceMultipleTrend)
		{
			Weldalio.Core.TrendReplyData trendReplyData = replyData;
			if (trendReplyData == null)
			{
				return;
			}

			try
			{
				// Percentages are based on pre-settlement for option and pre-settle markets,
				// otherwise on the previous close.
				var value = pre_close;
				if (security.Market.IsCalRisePercentByPreSettle() || security.Market.IsOption())
				{
					value = pre_settlement;
				}
				var trendCalculateData = CalculateAveragePrice(repliedSecurity, trendReplyData.data, value, null, null, (BaseXAxisHandler as TrendXAxisHandler).IsMultipleTrend);
				var maPolyLineDataSet = trendCalculateData.MaPolyLineDataSet;
				var trendPolyLinedataSet = trendCalculateData.TrendPolyLinedataSet;

				MultipleHlzSeriesLineParameterList.Add(trendCalculateData.HlzLineParameters);
				// Reducing recomputes the extremes from the whole cache. Otherwise they only
				// widen: a current max of 10.5 and a cache max of 10.8 give 10.8.
				if (isReduceMultipleTrend)
				{
					this._trendMaxValue = GetTrendReplyDataMaxValue(security, pre_close, trendReplyDataCache);
					this._trendMinValue = GetTrendReplyDataMinValue(security, pre_close, trendReplyDataCache);
				}
				else
				{
					this._trendMaxValue = Math.Max(_trendMaxValue, GetTrendReplyDataMaxValue(security, pre_close, trendReplyDataCache));
					this._trendMinValue = Math.Min(_trendMinValue, GetTrendReplyDataMinValue(security, pre_close, trendReplyDataCache));
				}
				// One entry per call is added to each list; RemoveMultipleTrendData clears all
				// three lists.
				MultipleMaSeriesData.Add(maPolyLineDataSet);
				MultipleTrendSeriesData.Add(trendPolyLinedataSet);
			}
			catch (Exception ex)
			{
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
				{
					WidgetName = "TrendDataHandler",
					Business = "CalculateMultipleTrendMaxMinValue",
					Message = "计算多日分时的均价和最新价数据 加入到集合中"
				}, ex);
			}
			((RoutedCommand)ConsoleCommands.app_reload_drawline_command.command).Execute(null, Application.Current.MainWindow);
		}

		/// <summary>
		/// Scans every point's latest price and, where supported, its lead index. Returns 0 only
		/// for null data, and double.MinValue when no point has either field.
		/// </summary>
		private double GetTrendReplyDataMaxValue(Security sec,double preClose,TrendReplyData replyData)
		{
			if (replyData == null || replyData.data == null)
			{
				return 0;
			}
			double max = double.MinValue;
			foreach (var item in replyData.data)
			{
				if (item.field_values.ContainsKey(QuoteFields.latest))
				{
					var latest = item.field_values[QuoteFields.latest].ValueAsDouble();
					if (latest == double.NaN)
					{
						continue;
					}
					if (latest > max)
					{
						max = latest;
					}
				}
				//港股不计算领先指标
				if (sec.Market.CanSupportLeadIndex() &&
					item.field_values.ContainsKey(QuoteFields.lead_index))
				{
					// The lead index is read as a ratio in ten-thousandths of the base price: 150
					// with preClose 20 gives (0.015 + 1) × 20 = 20.3.
					var lead_index = (item.field_values[QuoteFields.lead_index].ValueAsDouble() / 10000.0 + 1) * preClose;
					if (lead_index > max)
					{
						max = lead_index;
					}
				}
			}
			return max;
		}

		/// <summary>
		/// Mirror of the max scan; additionally skips latest prices of zero so empty points cannot
		/// pull the minimum down, and returns double.MaxValue when nothing qualifies.
		/// </summary>
		private double GetTrendReplyDataMinValue(Security sec, double preClose, TrendReplyData replyData)
		{
			if (replyData == null || replyData.data == null)
			{
				return 0;
			}
			double min = double.MaxValue;
			foreach (var item in replyData.data)
			{
				if (item.field_values.ContainsKey(QuoteFields.latest))
				{
					var latest = item.field_values[QuoteFields.latest].ValueAsDouble();
					if (latest == double.NaN || latest == 0)
					{
						continue;
					}
					if (latest < min)
					{
						min = latest;
					}
				}
				//港股不计算领先指标
				if (sec.Market.CanSupportLeadIndex() &&
					item.field_values.ContainsKey(QuoteFields.lead_index))
				{
					var lead_index = (item.field_values[QuoteFields.lead_index].ValueAsDouble() / 10000.0 + 1) * preClose;
					if (lead_index < min)
					{
						min = lead_index;
					}
				}
			}
			return min;
		}

		/// <summary>
		/// 多日分时 x坐标根据交易日期适配
		/// </summary>
		/// <param name="repliedData"></param>
		private void CalculateFuturesXAxis(TrendReplyData repliedData)
		{
			// Maps the first timestamp of the reply, and of the cache, to its trade day; TryAdd
			// keeps the first mapping for a timestamp. The reply must have at least one point.
			var tradeDay = GetTradeDay(repliedData.data);
			_futuresMultipleTrendTimeIndex.TryAdd(repliedData.data[0].date_time, tradeDay);
			if (trendReplyDataCache.data.Count > 0)
			{
				var tradeDayCache = GetTradeDay(trendReplyDataCache.data);
				_futuresMultipleTrendTimeIndex.TryAdd(trendReplyDataCache.data[0].date_time, tradeDayCache);
			}

			//1-5日分时时间数据时这样获取更合理
			trendReplyDataCache.data.TryAddWithoutDuplicates(repliedData.data);
		}

		/// <summary>
		/// Computes one overlay day's polyline, appends it to the security's list, and returns its
		/// (min, max) price pair.
		/// </summary>
		private Tuple<double, double> GetMultipleOverlapYSingleRange(Weldalio.Core.Security resolveSecurity, Weldalio.Core.ReplyData replyData)
		{
			var overlap_replied_data = replyData as Weldalio.Core.TrendReplyData;
			// Empty or missing days return a NaN pair instead of calculating.
			if (overlap_replied_data == null || overlap_replied_data.data == null || overlap_replied_data.data.Count == 0)
			{
				return new Tuple<double, double>(double.NaN, double.NaN);//HIr-115708 周末弹出的多日分时都为空数据导致报错 日志报错
			}
			Tuple<double, double> singleMaxMinItem;
			try
			{
				var trendCalculateData = CalculateOverlapRepliedData(resolveSecurity, overlap_replied_data.data);
				var trendPolyLinedataSet = trendCalculateData.TrendPolyLinedataSet;
				// Lists accumulate across days; GetMultipleOverlapYSingleRange is only called
				// after its caller has removed the security's old list.
				OverlapMultipleTrendPolylineDataDic.TryGetValue(resolveSecurity, out var perSecPolylineDataSets);
				if (perSecPolylineDataSets == null)
				{
					perSecPolylineDataSets = new List<PolyLineDataSet>();
				}
				perSecPolylineDataSets.Add(trendPolyLinedataSet);
				OverlapMultipleTrendPolylineDataDic[resolveSecurity] = perSecPolylineDataSets;
				singleMaxMinItem = new Tuple<double, double>(trendCalculateData.TrendMin, trendCalculateData.TrendMax);
			}
			catch (Exception ex)
			{
				Weldalio.Core.Protocols.Logger.Error("TrendDataHandler -> GetMultipleOverlapYSingleRange -> 计算多日分时 叠加品种的数据出错" + ex.Message);
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
				{
					WidgetName = "TrendDataHandler",
					Business = "GetMultipleOverlapYSingleRange",
					Message = "计算多日分时叠加品种的数据异常"
				}, ex);
				throw ex;//报错抛出去 异步调用只会抛出第一个 无法取交集
			}
			return singleMaxMinItem;
		}

		/// <summary>
		/// For futures, options, foreign futures and CME realtime markets, the trade day is the
		/// first point stamped between 8:00 and 9:59. Failing that, it is the market service's
		/// trade date, and failing that, the first point.
		/// </summary>
		private DateTime GetTradeDay(List<TrendReplyDataItem> trendReplied)
		{
			if (security.Market.IsChinaFutures() || security.Market.IsOption() || security.Market == Markets.ForeignFutures || security.Market.IsCMERealtimeMarket())
			{
				var trendReplyDataItem = trendReplied.FirstOrDefault(item => item.date_time.Hour > 7 && item.date_time.Hour < 10);
				if (trendReplyDataItem != null)
				{
					return trendReplyDataItem.date_time;
				}
				DateTime.TryParseExact(Weldalio.Sdk.time_zone_market_info_service.instance.GetTradeDate(security), "yyyyMMdd",
							System.Globalization.CultureInfo.InvariantCulture,
							System.Globalization.DateTimeStyles.None,
							out DateTime nextTradeDate);
				// TryParseExact leaves the date as DateTime.MinValue when parsing fails, which
				// sends the code to the first point's time.
				if (nextTradeDate != DateTime.MinValue)
				{
					return nextTradeDate;
				}
				else
				{
					// Both fallbacks to the first point require a non-empty list.
					return trendReplied[0].date_time;
				}
			}
			else
			{
				return trendReplied[0].date_time;
			}
		}

		/// <summary>
		/// Takes one day out of the cache: by exact item when both per-date dictionaries know the
		/// date, otherwise by matching each point's formatted date. It then resets the scales and
		/// clears the series lists, so the series have to be recalculated afterwards.
		/// </summary>
		private void RemoveMultipleTrendData(string trendDate)
		{
			var scales = new List<DateTime>();
			if (_multipleTrendDateToCloseValueDic.ContainsKey(trendDate) && _multipleTrendDataCacheDic.ContainsKey(trendDate))
			{
				foreach (var item in _multipleTrendDataCacheDic[trendDate].data)
				{
					trendReplyDataCache.data.Remove(item);
				}
			}
			else
			{
				trendReplyDataCache.data.RemoveAll(q => GetFormattedDateTimeStr(q.date_time).Equals(trendDate));
			}

			// Scales are collected from the remaining points, in the order the cache holds them.
			foreach (var item in trendReplyDataCache.data)
			{
				scales.Add(item.date_time);
			}

			//调整时间刻度
			if (!string.IsNullOrEmpty(Weldalio.Sdk.time_zone_market_info_service.instance.GetSession(security)))
			{
				BaseXAxisHandler.SetScales(scales);
				BaseXAxisHandler.SetTradeSessionNoClear(security.Market.Info.TradeTime);
			}
			MultipleTrendSeriesData.Clear();
			MultipleMaSeriesData.Clear();
			MultipleHlzSeriesLineParameterList.Clear();
		}

		#region Title Info

		/// <summary>
		/// 获取副标题数据
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
		{
			// An unset date falls back to the last plotted point.
			if (date == DateTime.MinValue && trend_series_data.Points.Count > 0)
			{
				date = trend_series_data.Points.LastOrDefault().DateTime; //不交易了，有值的最后一个作为浮窗数据
			}
			Weldalio.DataVisualization.Interface.FloatWindowDataSet dataSet = GeFloatWindowData(security, date);

			// Bad or null securities use two decimal places.
			var decimalPlace = Weldalio.Core.Security.IsNullOrBad(security) ? 2 : Weldalio.Core.collection_profile.GetCodeDecimal(security);
			string valueText = double.IsNaN(dataSet.lastest_price) ? "--" : dataSet.lastest_price.ToString(string.Format("F{0}", decimalPlace));
			var avePriceF2 = false;
			// An average still at a double.MinValue or double.MaxValue sentinel is treated as
			// missing and shown as "--", just like NaN.
			if (double.MinValue >= dataSet.average_price || double.MaxValue <= dataSet.average_price)
			{
				avePriceF2 = true;
			}
			string avePriceText = avePriceF2 || double.IsNaN(dataSet.average_price) ? "--" : dataSet.average_price.ToString(string.Format("F{0}", decimalPlace));
			return MakeMainTitleArgs(valueText, avePriceText);
		}

		protected virtual string GetSelfStockBrushColorKey()
		{
			return Weldalio.Sdk.Helpers.GetSelfStockBrushColorKey(security);
		}

		/// <summary>
		/// 组建主标题格式，上证指数(000001) 3000 2900
		/// </summary>
		protected List<MainTitleArgs> MakeMainTitleArgs(string lastest, string ave_prive)
		{
			// titleArgsList is a shared field that is cleared and refilled, so each call returns
			// the same list instance with new contents.
			var name = GetRealtimeFieldValue(security, QuoteFields.security_name);
			var mainTitleColorKey = GetSelfStockBrushColorKey();
			titleArgsList.Clear();

			titleArgsList.Add(new MainTitleArgs(name ?? "", mainTitleColorKey)); //证券指数名称（暂时去掉代码）
			titleArgsList.Add(new MainTitleArgs("最新" + lastest, TrendConfig.TrendLine.BrushKey));
			// Lead-index markets label the second value as lead; the listed index markets stop
			// after name and latest; the rest show the average only when the average line is
			// enabled.
			if (security.Market.CanSupportLeadIndex())
			{
				titleArgsList.Add(new MainTitleArgs("领先" + ave_prive, TrendConfig.AverageLine.BrushKey));
			}
			else if (security.Market.IsOneOf(Markets.UsaIndex) || security.Equals(releated_securites.hs300_index) ||
					security.Market.IsOneOf(Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.HongkongJalsavanIndex) ||
					security.Market.IsOneOfForeign()) //港海指 均价没有意义 美股指数没有均价
			{
				return titleArgsList;
			}
			else if (_isShowAveragePriceLine)
			{
				titleArgsList.Add(new MainTitleArgs("均价" + ave_prive, TrendConfig.AverageLine.BrushKey));
			}
			return titleArgsList;
		}

		/// <summary>
		/// Overlay titles start at the width of a single block.
		/// </summary>
		internal double GetOverlapTitleLeft()
		{
			return _singleBlockWidth;
		}

		#endregion

	}
}
