/*
 * Draws a small intraday price line for one security and keeps it current. Assigning a security
 * starts a load that fetches the trading session, the previous-price fields and the minute trend,
 * caches them, and builds the chart's X axis, price series and dashed baseline. After the load the
 * widget either subscribes to trend pushes itself or, in timer mode, leaves its owner to call
 * TimerRequestTrendAsyac and InsertPushedData. After each await the load checks that the security
 * is unchanged, so late replies for an earlier security are dropped. Pushed ticks are merged into
 * the cached minute list and appended to the chart, and the line is coloured by comparing the
 * latest price with the previous-price baseline.
 */
using Flight.Base;
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.Widgets.ChartCore;
using Weldalio.DataModel.Business;
using static Weldalio.Table.PushJobsExtension;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets;

public sealed class FuturesMiniTrendNewWidget : Widget, ISecuritySettable, IMiniTrendRequestSettable
{
	private double _gridBaseline { get; set; }

	private ChartContainer? _chartContainer = null;

	private ChartOptions? _chartOption = null;

	private double _preSettlement;

	/// <summary>
	/// Realtime fields from the last full load; a timer run draws only while this is set, so
	/// clearing it in StopDataFeed blanks the line on the next timer run.
	/// </summary>
	private Dictionary<Field, FieldValue>? PreRealtimeCache;

	/// <summary>
	/// Minute list from the last trend reply, into which pushed ticks are merged by minute.
	/// </summary>
	private TrendReplyData? _trendReplyDataCache;

	/// <summary>
	/// Live trend subscription; each load stops and clears it before adding its new job.
	/// </summary>
	private List<DataPushJob> PushJobs = new List<DataPushJob>();

	private ChartData? _chartData = null;

	private DataSeries? _dataSeries = null;

	/// <summary>
	/// Series name used both when the series is built and as the key in each PushData call, so the
	/// two must stay identical.
	/// </summary>
	private readonly string yValueString = "现价";

	private Security _security = Security.BadSecurity;

	public bool IsStopRequest { get; set; }

	public bool IsSubscribe { get; set; } = true;

	/// <summary>
	/// A row that refreshes the tile on its own timer keeps the widget from subscribing.
	/// </summary>
	public bool IsTimerRequestMode
	{
		get => !IsSubscribe;
		set => IsSubscribe = !value;
	}

	Security ISecuritySettable.Security { get => security; set => security = value; }

	public override bool isLogicSealMember { get; set; }

	public Security security
	{
		get
		{
			return _security;
		}
		set
		{
			// Re-assigning the same security does nothing, so an unchanged selection never
			// reloads.
			if (!(_security == value))
			{
				_security = value;
				if (Weldalio.Core.Security.IsNullOrBad(_security))
				{
					// A bad security empties the chart and redraws it blank instead of starting a
					// load.
					_chartContainer?.Clear();
					DrawPloyLine();
				}
				else
				{
					StartDataFeed();
				}
			}
		}
	}

	public FuturesMiniTrendNewWidget()
	{
		_chartOption = new ChartOptions();
		// The chart is a bare line: grid, axes, legend, crosshair and tooltip are all off, and
		// zero Y margins let the line fill the tile's full height.
		_chartOption.Visual.ShowGrid = false;
		_chartOption.Visual.ShowAxis = false;
		_chartOption.Visual.ShowLegend = false;
		_chartOption.Visual.AlwaysShowLegend = false;
		_chartOption.Interaction.ShowCrosshair = false;
		_chartOption.Interaction.ShowTooltip = false;
		_chartOption.XAxis.Type = AxisType.Discrete;
		_chartOption.YAxis.TopMarginRatio = 0.0;
		_chartOption.YAxis.BottomMarginRatio = 0.0;
		_chartOption.YAxis.ReferenceLine = new ReferenceLineConfig
		{
			Color = BrushKeys.C1,
			Thickness = 0.4,
			IsDashed = true,
			IsSymmetricCenter = true
		};
		_chartContainer = new ChartContainer(_chartOption);
		_chartContainer.SetRenderer(new LineChartRenderer
		{
			DownsamplingMethod = DownsamplingMethod.NthPoint,
			MinDownsamplingPoints = 0,
			DownsamplingDensity = 1.0
		});
		_chartContainer.VerticalAlignment = VerticalAlignment.Stretch;
		_chartContainer.HorizontalAlignment = HorizontalAlignment.Stretch;
		Child = _chartContainer;
		// Resizing redraws from the data already held and issues no new request; it is skipped
		// while the tile is hidden or has no valid security.
		SizeChanged += delegate
		{
			if (base.Visibility == Visibility.Visible && !Weldalio.Core.Security.IsNullOrBad(_security))
			{
				ReplotTrendLine();
			}
		};
		// A change of the rise/fall mode setting reloads the data while the tile is visible;
		// Dispose removes this subscription.
		AppService.ConfigAccessor.Subscribe((Expression<Func<ChartShowConfig, int>>)((ChartShowConfig s) => s.RiseAndFallMode), new Action(OnRiseTypeChanged));
	}

	private void OnRiseTypeChanged()
	{
		if (IsVisible)
		{
			StartDataFeed();
		}
	}

	private static HashSet<QuoteField> GetPerRequestField(Security _security)
	{
		HashSet<QuoteField> fields = new HashSet<QuoteField>();
		// Futures, spot and options ask for settlement, previous close and open, and other markets
		// ask only for previous close; the reply is parsed with the same set.
		if (MarketTypeExtension.IsFutureOrSpot(_security.Market) || MarketTypeExtension.IsOption(_security.Market))
		{
			fields.Add(QuoteFields.pre_settlement);
			fields.Add(QuoteFields.prev_close);
			fields.Add(QuoteFields.open);
		}
		else
		{
			fields.Add(QuoteFields.prev_close);
		}
		return fields;
	}

	private static HashSet<QuoteField> GetTrendRequestField()
	{
		return new HashSet<QuoteField>
		{
			QuoteFields.latest
		};
	}

	private static HashSet<QuoteField> GetSubscribeFields()
	{
		return new HashSet<QuoteField>
		{
			QuoteFields.date_time,
			QuoteFields.latest
		};
	}

	/// <summary>
	/// isTimerExecute skips the session lookup and the realtime request and reuses
	/// PreRealtimeCache, so a timer run re-fetches only the trend.
	/// </summary>
	private async Task RequestTrendAsync(Security tempSecurity, bool isTimerExecute = false)
	{
		if (!IsVisible)
		{
			return;
		}
		if (IsStopRequest)
		{
			return;
		}
		if (!_security.Equals(tempSecurity))
		{
			return;
		}
		List<Task<DataResponseV2>> Tasklist = new List<Task<DataResponseV2>>();
		if (!isTimerExecute)
		{
			// The session text is fetched once per security and stored in the shared service;
			// UpdateReplied needs it to build the X axis.
			if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(tempSecurity)))
			{
				string session = (await DataCenterWrap.RequestTodayTimeInfoV2(tempSecurity)).AsString();
				time_zone_market_info_service.instance.SaveData(tempSecurity, session);
			}
			if (!_security.Equals(tempSecurity))
			{
				return;
			}
			// IDs 200 and 207 tag the realtime and trend requests so their replies can be told
			// apart after WhenAll.
			Tasklist.Add(DataCenterWrap.RequestRealtimeV2(200u, tempSecurity.Market, new List<Weldalio.Core.Code> { tempSecurity.Code }, GetPerRequestField(tempSecurity)));
		}
		HashSet<QuoteField> trendRequestField = GetTrendRequestField();
		Tasklist.Add(DataCenterWrap.RequestTrendV2(207u, tempSecurity, "0", trendRequestField, true));
		DataResponseV2[] rsps_v2 = await Task.WhenAll(Tasklist.ToArray());
		if (!_security.Equals(tempSecurity))
		{
			return;
		}
		RealtimeReplyData? preReplyData = null;
		TrendReplyData? trendReplyData = null;
		// Replies are parsed off the UI thread; the loop stops at the first sign that the security
		// changed.
		await Task.Run(delegate
		{
			Debugger.Log(0, "", $"taskRunDealdata MiniTrend  {_security.Code}");
			foreach (DataResponseV2 dataResponseV in rsps_v2)
			{
				if (!_security.Equals(tempSecurity))
				{
					break;
				}
				if (dataResponseV.Request is DataRequestV2 dataRequest)
				{
					if (!dataResponseV.IsBad && dataResponseV.Request != null)
					{
						RequestTypeV2 requestType = dataRequest.RequestType;
						if (requestType.RequestID.Equals(200u))
						{
							preReplyData = new RealtimeReplyData(dataResponseV, _security, GetPerRequestField(_security));
							continue;
						}
						requestType = dataRequest.RequestType;
						if (requestType.RequestID.Equals(207u))
						{
							ConvertTimeArg convertTimeArg = Helpers.GetTimeConvertArg(_security, false, _security);
							trendReplyData = new TrendReplyData(dataResponseV, convertTimeArg);
						}
					}
					else if (!dataResponseV.IsTimeOutResponse && dataResponseV.Request != null)
					{
						RequestTypeV2 requestType = dataRequest.RequestType;
						if (requestType.RequestID.Equals(207u))
						{
							trendReplyData = new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue>
							{
								{
									QuoteFields.full_code,
									new FieldValue(_security.ToString())
								}
							});
						}
					}
				}
			}
		});
		if (!_security.Equals(tempSecurity))
		{
			return;
		}
		Debugger.Log(0, "", $"begininvoke   {_security.Code}");
		if (!isTimerExecute)
		{
			// Without the realtime reply there is no baseline, so a full load gives up and blanks
			// the line.
			if (preReplyData == null)
			{
				ClearTrendLine();
				return;
			}
			CachePreRealtimeData(preReplyData, security);
			CachePrePrice();
		}
		// Both the trend and the previous-price cache are needed to draw; a failure of either
		// clears the line.
		if (trendReplyData != null && PreRealtimeCache != null)
		{
			_trendReplyDataCache = trendReplyData;
			UpdateReplied(tempSecurity, _gridBaseline, _preSettlement);
			// The old subscription is stopped before the new one is requested, and again after the
			// await, because another load may have added a job while this one waited.
			PushJobs?.Stop();
			PushJobs?.Clear();
			if (IsVisible && IsSubscribe)
			{
				DataPushJob dataPushJob = await DataCenterWrap.SubscribeTrendV2("trend_push", tempSecurity, GetSubscribeFields());
				// A load for a security that is no longer shown drops its job and leaves the
				// current feed alone.
				if (!_security.Equals(tempSecurity))
				{
					dataPushJob.Stop();
					return;
				}
				PushJobs?.Stop();
				PushJobs?.Clear();
				dataPushJob.Pushed += PushJobr_Pushed;
				PushJobs?.Add(dataPushJob);
			}
		}
		else
		{
			ClearTrendLine();
		}
	}

	private void ClearTrendLine()
	{
		_chartContainer?.Clear();
		_dataSeries?.Values?.Clear();
		DrawPloyLine();
	}

	/// <summary>
	/// Pushes arrive off the UI thread and are applied synchronously on the dispatcher; the push is
	/// parsed with a default time argument.
	/// </summary>
	private void PushJobr_Pushed(DataPushJob pushjob, DataResponse data_response)
	{
		Dispatcher.Invoke((Action)delegate
		{
			if (data_response is DataResponseV2 val)
			{
				TrendPushDataV2 lastedPushReply = new TrendPushDataV2(val, new ConvertTimeArg());
				ApplyPushedData(lastedPushReply);
			}
		});
	}

	/// <summary>
	/// External pushes are accepted only in timer mode, so a widget with its own subscription never
	/// applies the same tick twice.
	/// </summary>
	public void InsertPushedData(TrendPushDataV2 lastedPushReply)
	{
		if (!IsSubscribe)
		{
			ApplyPushedData(lastedPushReply);
		}
	}

	private void ApplyPushedData(TrendPushDataV2 lastedPushReply)
	{
		if (lastedPushReply == null || Weldalio.Core.Extension.FieldValueExtension.IsBad(lastedPushReply))
		{
			return;
		}
		// Pushes for any security other than the one shown are ignored.
		if (!lastedPushReply.FullCode.Equals(security))
		{
			return;
		}
		if (_trendReplyDataCache != null && _chartData != null)
		{
			TrendPushDataItemV2 trendPushDataItemV = lastedPushReply.data[0];
			DateTime dateTime;
			// The tick's time is cut to the minute; in the shifted mode it moves to the next
			// minute, except that a result landing on minute 1 steps back. E.g. 10:15:42 becomes
			// 10:16:00, while 10:00:30 becomes 10:01:00 and then 10:00:00; otherwise 10:15:42
			// becomes 10:15:00.
			if (time_zone_market_info_service.instance.IsNewTime(_security))
			{
				DateTime date_time = trendPushDataItemV.date_time;
				date_time = date_time.AddSeconds(-trendPushDataItemV.date_time.Second);
				dateTime = date_time.AddMinutes(1.0);
				if (dateTime.Minute == 1)
				{
					dateTime = dateTime.AddMinutes(-1.0);
				}
			}
			else
			{
				DateTime date_time = trendPushDataItemV.date_time;
				dateTime = date_time.AddSeconds(-trendPushDataItemV.date_time.Second);
			}
			long time_stamp = WeldalioHelper.DateTimeToLocalUnixTimeStamp(dateTime);
			// A time outside the session's X axis is redirected onto the last cached minute, so
			// the tick overwrites the line's final point instead of adding one off the axis.
			if (!_chartData.XValues.Contains(time_stamp))
			{
				if (_trendReplyDataCache == null || _trendReplyDataCache.data.Count == 0 || _dataSeries == null || _dataSeries.Values.Count == 0)
				{
					return;
				}
				dateTime = _trendReplyDataCache.data[_trendReplyDataCache.data.Count - 1].date_time;
				time_stamp = WeldalioHelper.DateTimeToLocalUnixTimeStamp(dateTime);
			}
			bool is_new_minute = true;
			// A minute already cached gets the pushed fields merged into it; otherwise a new
			// minute is appended.
			foreach (TrendReplyDataItem datum in _trendReplyDataCache.data)
			{
				if (datum.date_time == dateTime)
				{
					foreach (KeyValuePair<QuoteField, FieldValue> field_value in trendPushDataItemV.field_values)
					{
						datum.field_values[field_value.Key] = field_value.Value;
					}
					is_new_minute = false;
					break;
				}
			}
			if (is_new_minute)
			{
				_trendReplyDataCache.data.Add(new TrendReplyDataItem(dateTime, trendPushDataItemV.field_values, true));
			}
			// A missing, NaN or MinValue price is drawn at the baseline, keeping the line
			// unbroken.
			double latest_price = ((!trendPushDataItemV.field_values.ContainsKey(QuoteFields.latest)) ? double.NaN : trendPushDataItemV.field_values[QuoteFields.latest].ValueAsDouble());
			if (double.IsNaN(latest_price) || latest_price == double.MinValue)
			{
				latest_price = _gridBaseline;
			}
			if (_dataSeries != null)
			{
				// With a baseline of 3500, a tick at 3512 turns the line DataRise, 3490 DataFall
				// and exactly 3500 C1.
				if (latest_price > _gridBaseline)
				{
					_dataSeries.Color = BrushKeys.DataRise;
				}
				else if (latest_price < _gridBaseline)
				{
					_dataSeries.Color = BrushKeys.DataFall;
				}
				else
				{
					_dataSeries.Color = BrushKeys.C1;
				}
			}
			_chartContainer.PushData(time_stamp, new Dictionary<string, double>
			{
				{ yValueString, latest_price }
			});
		}
	}

	public void CachePreRealtimeData(RealtimeReplyData realtime_replied, [DisallowNull] Security security)
	{
		try
		{
			if (PreRealtimeCache == null)
			{
				PreRealtimeCache = new Dictionary<Field, FieldValue>();
			}
			// The reply's fields for this security replace the cache; if the security is absent
			// the cache keeps its old contents, or stays empty when it was null. Errors are
			// logged, not rethrown.
			if (((Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>)realtime_replied.data).ContainsKey(security))
			{
				Dictionary<Field, object> val = ((Dictionary<Weldalio.Core.Security, Dictionary<Field, object>>)realtime_replied.data)[security];
				PreRealtimeCache = Weldalio.Core.Extension.FieldValueExtension.ConvertToFieldValueDic(val);
			}
		}
		catch (Exception ex)
		{
			APMLogger.AddQuoteExceptionAndLocal(ex, "FuturesMiniTrendNewWidget.CachePreRealtimeData", "");
		}
	}

	private void CachePrePrice()
	{
		if (PreRealtimeCache != null)
		{
			// The baseline and pre-settlement are set to the same value from GetPreviousPrice.
			double previousPrice = RiseFallModeHelper.GetPreviousPrice(_security, PreRealtimeCache);
			_gridBaseline = previousPrice;
			_preSettlement = _gridBaseline;
		}
	}

	public void UpdateReplied(Security security, double grid_base_line, double pre_settlement)
	{
		if (_chartData == null)
		{
			_chartData = new ChartData();
		}
		// The X axis is rebuilt from the trading session only when one is stored; otherwise the
		// old axis values remain.
		string session = time_zone_market_info_service.instance.GetSession(security);
		if (!string.IsNullOrEmpty(session))
		{
			ConvertTimeArg timeConvertArg = Helpers.GetTimeConvertArg(security, false, security);
			TradeTimeSpanCollection timeSpanCollection;
			SecurityTradeTimeManager.TrySetTradeTime(security, session, timeConvertArg, out timeSpanCollection);
			List<double> item = OpsDataConverter.GetXAxis(timeSpanCollection).Item1;
			_chartData.XValues = item;
		}
		_chartData.Series.Clear();
		// With no trend data the series list stays empty and the chart is redrawn without a line.
		if (_trendReplyDataCache == null || _trendReplyDataCache.data_ex == null)
		{
			ReplotTrendLine();
			return;
		}
		List<double> list = new List<double>();
		foreach (TrendReplyDataItem datum in _trendReplyDataCache.data)
		{
			// Each minute without a usable latest price is plotted at grid_base_line, e.g. 3500,
			// so gaps appear flat.
			double num = ((!datum.field_values.ContainsKey(QuoteFields.latest)) ? double.NaN : datum.field_values[QuoteFields.latest].ValueAsDouble());
			if (double.IsNaN(num) || num == double.MinValue)
			{
				num = grid_base_line;
			}
			list.Add(num);
		}
		_dataSeries = new DataSeries
		{
			Name = yValueString,
			Values = list
		};
		_chartData.Series.Add(_dataSeries);
		// The dashed reference line is pinned to the baseline so the line reads as above or below
		// it.
		if (_chartOption.YAxis.ReferenceLine != null)
		{
			_chartOption.YAxis.ReferenceLine.Value = grid_base_line;
		}
		ReplotTrendLine();
	}

	public void ReplotTrendLine(string? foregroundKey = null)
	{
		InitPlotter(_dataSeries, foregroundKey);
		DrawPloyLine();
	}

	private void InitPlotter(DataSeries? seriesData, string? foregroundKey = null)
	{
		if (seriesData == null)
		{
			return;
		}
		// Without a forced foreground key, the colour follows the last value against the baseline;
		// an empty series or a value equal to the baseline gives C1.
		if (string.IsNullOrEmpty(foregroundKey))
		{
			if (seriesData.Values.Count > 0 && Enumerable.Last(seriesData.Values) > _gridBaseline)
			{
				seriesData.Color = BrushKeys.DataRise;
			}
			else if (seriesData.Values.Count > 0 && Enumerable.Last(seriesData.Values) < _gridBaseline)
			{
				seriesData.Color = BrushKeys.DataFall;
			}
			else
			{
				seriesData.Color = BrushKeys.C1;
			}
		}
		else
		{
			seriesData.Color = foregroundKey;
		}
		_chartContainer.SetData(_chartData);
	}

	private void DrawPloyLine()
	{
		_chartContainer.Refresh();
	}

	public override void MarketChanged(string market)
	{
		// Only a two-character market code reloads the feed, and only when it appears in the
		// security's market text starting at index 1.
		if (market.Length == 2 && !Weldalio.Core.Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
		{
			RestartDataFeed();
		}
	}

	/// <summary>
	/// The owner's timer run: only the trend is asked again, on the previous price already held.
	/// </summary>
	public Task TimerRequestTrendAsyac()
	{
		return Weldalio.Core.Security.IsNullOrBad(_security) ? Task.CompletedTask : RequestTrendAsync(_security, true);
	}

	/// <summary>
	/// Loads only for a valid, visible security, after stopping the current feed and caches; the
	/// load runs unawaited.
	/// </summary>
	public override void StartDataFeed()
	{
		if (Weldalio.Core.Security.IsNullOrBad(_security) || !IsVisible)
		{
			return;
		}
		try
		{
			StopDataFeed();
			_ = RequestTrendAsync(_security);
		}
		catch (Exception ex)
		{
			APMLogger.AddQuoteExceptionAndLocal(ex, "FuturesMiniTrendNewWidget.StartDataFeed", "");
		}
	}

	/// <summary>
	/// Clears both caches as well as the subscription, so pushes and timer runs have nothing to
	/// merge into until a full load completes.
	/// </summary>
	public override void StopDataFeed()
	{
		PreRealtimeCache = null;
		_trendReplyDataCache = null;
		PushJobs?.Stop();
		PushJobs?.Clear();
	}

	public override void Dispose()
	{
		base.Dispose();
		AppService.ConfigAccessor.Unsubscribe((Expression<Func<ChartShowConfig, int>>)((ChartShowConfig s) => s.RiseAndFallMode), new Action(OnRiseTypeChanged));
	}
}
