/*
 * Draws a parent security's price line over the trend chart of a bond that passes IsKZZSecurity;
 * the parent is the first result that NewUndirectedGraph returns for the charted security. Host
 * events arrive in OnNotifyCustomizedEvent. A quotes feed loads earlier-day replies, the time
 * axis, and today's trend plus realtime fields. It then computes a polyline, plots it and starts a
 * push subscription, whose updates are merged into the cached reply on the UI dispatcher and
 * replotted. Each line is rescaled to the chart's grid baseline by its ratio to the parent's
 * previous close, and the host is asked to widen the Y range when the line runs outside it. A
 * title text block shows the parent's name and its percent change at the crosshair minute or at
 * the latest point.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Extension;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataModel.Business;
using GalvoLin.Interface;
using Weldalio.Sdk;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Thickness = System.Windows.Thickness;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Threading;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// A chart function the host drives through IChartFunction; NeededEvents lists the event types
    /// that OnNotifyCustomizedEvent reacts to.
    /// </summary>
    public class UnderlyingStockLine : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Guards InitVisual so the two visuals and the title are added to the containers only once
        /// per instance.
        /// </summary>
        private bool _isInit;
        public ComponentType componentType => ComponentType.UnderlyingStockLine;
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }

        /// <summary>
        /// The charted security, replaced on every SecurityChanged event; it starts as BadSecurity,
        /// so all checks fail until one arrives.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// The only field requested for each earlier day in RequestMultipleTrendDataAsync.
        /// </summary>
        private readonly List<QuoteField> fields = new List<QuoteField>() { QuoteFields.date_time };
        /// <summary>
        /// Today's line for the parent security; PlotLine gives it at most one parameter.
        /// </summary>
        private readonly PolyLineVisual _underlyingVisual = new PolyLineVisual { IsDrawSkipLine = false };

        /// <summary>
        /// Lines for the earlier days of the multi-day view; MultipleTrendPlotLine gives it one
        /// parameter per day polyline.
        /// </summary>
        private readonly PolyLineVisual _multipleUnderlyingVisual = new PolyLineVisual { IsDrawSkipLine = false };

        /// <summary>
        /// Docked left in the element mask by InitVisual; UpdateTitleInfo writes its text and the
        /// show/hide paths toggle its visibility.
        /// </summary>
        private readonly TextBlock _titletbk = new TextBlock()
        {

            FontSize = ChartHelpers.LabelFontSize,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(12, 0, 0, 0)
        };
        /// <summary>
        /// Fields asked for in the realtime request with ID 200; prev_close and security_name later
        /// feed the base value and the title.
        /// </summary>
        private readonly List<QuoteField> _realTimeRequestField = new List<QuoteField> { QuoteFields.high, QuoteFields.low,
        QuoteFields.prev_close, QuoteFields.pre_settlement, QuoteFields.security_name};

        /// <summary>
        /// Resolved on SecurityChanged; every request, push filter and plot in this class works on
        /// this security rather than on _security.
        /// </summary>
        private Security _parentSecurity = Security.BadSecurity;
        /// <summary>
        /// Empty after ResetData; RequestTrendDataAsync fills it from the first reply and only
        /// while it is still empty.
        /// </summary>
        private string _parentSecurityName = string.Empty;
        /// <summary>
        /// Mirrors the personal_center show setting; it is read in InitVisual and again each time
        /// the show command executes.
        /// </summary>
        private bool _isShow;
        /// <summary>
        /// The one live subscription. It is stopped before being replaced, on ResetData, on
        /// DataRequestAbolished, when the line is hidden and in RemoveComponent.
        /// </summary>
        private DataPushJob _pushJob;
        /// <summary>
        /// ResetData sets this to NaN, which RequestTrendDataAsync takes as "not loaded" and
        /// UpdateTitleInfo as "show --".
        /// </summary>
        private double _parentPreclose;
        /// <summary>
        /// Latest price per point time, written by CalculateRepliedData for every day it computes;
        /// UpdateTitleInfo reads the title value from it.
        /// </summary>
        private readonly Dictionary<DateTime, FloatWindowDataSet> _floatWindowDic = new Dictionary<DateTime, FloatWindowDataSet>();

        /// <summary>
        /// The parent's trend reply per security; pushed minutes are merged into it, and the
        /// polyline is rebuilt from it.
        /// </summary>
        private readonly Dictionary<Security, TrendReplyData> _underlyingStockTrendReplyDataDic = new Dictionary<Security, TrendReplyData>();

        /// <summary>
        /// Realtime reply per security from the ID 200 request; the stored value is null when that
        /// request failed.
        /// </summary>
        private readonly Dictionary<Security, RealtimeReplyData> _underlyingStockRealtimeDataDic = new Dictionary<Security, RealtimeReplyData>();

        /// <summary>
        /// Polyline per security; its points are cleared and rebuilt from the whole reply each
        /// time, never appended across calls.
        /// </summary>
        private readonly Dictionary<Security, PolyLineDataSet> _underlyingStockTrendPolylineDataDic = new Dictionary<Security, PolyLineDataSet>();
        /// <summary>
        /// Earlier-day replies keyed by their yyyyMMdd string. Only good responses are stored, so a
        /// failed day is requested again next time; ResetData empties it.
        /// </summary>
        private readonly Dictionary<string, TrendReplyData> _multipleTrendReplyDataCache = new Dictionary<string, TrendReplyData>();

        /// <summary>
        /// Earlier days shown in the multi-day view as yyyyMMdd strings, with the latest day
        /// removed.
        /// </summary>
        private List<string> _multiDateTime = new List<string>();
        /// <summary>
        /// Replies in _multiDateTime order, including failed ones. The last entry supplies the
        /// prev_close base for multi-day plotting and the title.
        /// </summary>
        private readonly List<TrendReplyData> _multipleTrendReplyData = new List<TrendReplyData>();

        /// <summary>
        /// One polyline per earlier-day reply whose full_code matches the parent security.
        /// </summary>
        private readonly List<PolyLineDataSet> _multipleTrendSeriesData = new List<PolyLineDataSet>();
        /// <summary>
        /// While true, plot calls leave the title alone so it keeps showing the crosshair minute.
        /// </summary>
        private bool _crossIsShow;

        /// <summary>
        /// Set after the first quotes feed is handled; crosshair, Y-grid and underlying-data events
        /// are ignored until then, and ResetData clears it.
        /// </summary>
        private bool _firstDataFeedFinish = false;
        public bool IsNeedReverseNotify { get; set; } = true;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.QuotesFeedFinished,
            EventType.NotifyYCaptionsWidthChanged,

            EventType.QuotesFeed,
            EventType.IsVisibleChanged,
            EventType.SecurityChanged,
            EventType.InstrumentIdChanged,
            EventType.CrossDateChanged,
            EventType.CrossDateClean,
            EventType.UnderlyingDataChanged,
            EventType.YGridPositioningFinish,
            EventType.DataRequestAbolished
        };

        public event ChartNotifyHostEventHandler NotifyHostEvent;
        /// <summary>
        /// Subscribes to the show command for the instance's lifetime; RemoveComponent removes the
        /// handler.
        /// </summary>
        public UnderlyingStockLine()
        {
            ((Weldalio.Sdk.ConsoleCommand)Weldalio.Sdk.ConsoleCommands.ShowUnderlyingStockLineCommand).command_binding.Executed += Command_binding_Executed;
        }
        /// <summary>
        /// The setting is read fresh on each command. Showing needs both the charted and the parent
        /// security to be valid and starts a full load without awaiting it. Hiding empties both
        /// visuals, collapses the title, stops the push and tells the host to recompute Y caption
        /// widths with null arguments.
        /// </summary>
        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _isShow = personal_center.instance.GetValue("function_set/information/show_underlyingstock_line_trend") == "true";
            if (_isShow)
            {
                if (_security.IsBad() || Security.IsNullOrBad(_parentSecurity))
                {
                    return;
                }
                _titletbk.Visibility = Visibility.Visible;
                this.InitTrendHandler();
            }
            else
            {
                _underlyingVisual.listParameter.Clear();
                _multipleUnderlyingVisual.listParameter.Clear();
                _titletbk.Visibility = Visibility.Collapsed;
                this._pushJob?.Stop();
                NotifyHostEvent.Invoke(EventType.NotifyYCaptionsWidthChanged, null, null);
            }
        }
        /// <summary>
        /// The security is taken from the event before the support check, so a switch to an
        /// unsupported security resets the data at once. For any event, a bad or unsupported
        /// security ends in ResetData and the switch never runs.
        /// </summary>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                _security = (e as SecurityChangedArgs)?.NewSecurity;
            }

            if (Security.IsNullOrBad(this._security) || !IsSupportUnderlyingStockLine())
            {
                ResetData();
                return;
            }
            switch (type)
            {
                case EventType.SecurityChanged:
                    {
                        // InitVisual runs first so the containers hold the visuals before
                        // ResetData replots them empty.
                        InitVisual();
                        ResetData();
                        this._security = (e as SecurityChangedArgs)?.NewSecurity;

                        // The parent is the first security the query returns, or BadSecurity when
                        // it returns null or nothing, which blocks every later load.
                        this._parentSecurity = NewUndirectedGraph.Instance.Query(this._security)?.FirstOrDefault() ?? Security.BadSecurity;
                        Security.IsNullOrBad(_parentSecurity);
                    }
                    break;
                case EventType.IsVisibleChanged:
                    // Becoming visible only ensures the visuals are attached; hiding does nothing
                    // here.
                    if ((e as IsVisibleChangedArgs).IsVisible)
                    {
                        InitVisual();
                    }
                    break;
                // Each feed event starts a full reload. InitTrendHandler is not awaited, so
                // _firstDataFeedFinish is set before the data arrives.
                case EventType.QuotesFeed:
                case EventType.QuotesFeedFinished:
                    if (Security.IsNullOrBad(_parentSecurity) || !_isShow)
                    {
                        return;
                    }
                    InitVisual();
                    InitTrendHandler();
                    _firstDataFeedFinish = true;
                    break;

                case EventType.CrossDateChanged:
                    if (Security.IsNullOrBad(_parentSecurity) || !_firstDataFeedFinish || !_isShow)
                    {
                        return;
                    }
                    // A default time carries no minute to look up, so the title is left unchanged.
                    if ((e as CrossDateChangedArgs).time == default)
                    {
                        return;
                    }
                    // Marks the crosshair as active so that replots caused by pushes do not
                    // overwrite the crosshair value in the title.
                    _crossIsShow = true;
                    UpdateTitleInfo((e as CrossDateChangedArgs).time);
                    break;
                case EventType.CrossDateClean:
                    if (Security.IsNullOrBad(_parentSecurity) || !_firstDataFeedFinish || !_isShow)
                    {
                        return;
                    }
                    _crossIsShow = false;
                    // The default time has no entry in _floatWindowDic, so UpdateTitleInfo falls
                    // back to the latest point.
                    UpdateTitleInfo(default);
                    break;
				case EventType.UnderlyingDataChanged:
				case EventType.YGridPositioningFinish:
				    if (Security.IsNullOrBad(_parentSecurity) || _security.IsBad() || !_isShow || !_firstDataFeedFinish)
				    {
				        return;
                    }
				    // Both visuals are emptied first. MultipleTrendHandler then reloads earlier
				    // days (mostly from the cache) and replots today's cached reply without a new
				    // single-day request.
				    this._multipleUnderlyingVisual.listParameter.Clear();
				    this._underlyingVisual.listParameter.Clear();
				    this.MultipleTrendHandler();
				    break;
				case EventType.DataRequestAbolished:
                    {
                        // Only the push stops; the cached replies and the drawn lines stay as they
                        // are.
                        if (_pushJob != null)
                        {
                            _pushJob.Stop();
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Both conditions must hold: the market is one of the bond markets and
        /// SecurityToBlock.IsKZZSecurity accepts the security.
        /// </summary>
        private bool IsSupportUnderlyingStockLine()
        {
            return _security.Market.IsOneofBonds() && SecurityToBlock.instance.IsKZZSecurity(this._security);
        }
        /// <summary>
        /// Returns the component to its unloaded state. It clears and replots both visuals empty,
        /// stops the push, resets the name and previous-close sentinels, empties the title-value
        /// and earlier-day caches, and clears the first-feed flag. The per-security reply and
        /// polyline dictionaries are kept and are overwritten by the next load.
        /// </summary>
        private void ResetData()
        {
            _underlyingVisual?.listParameter?.Clear();
            _multipleUnderlyingVisual?.listParameter?.Clear();
            _underlyingVisual?.DoPlot();
            _multipleUnderlyingVisual?.DoPlot();
            _pushJob?.Stop();
            _parentSecurityName = string.Empty;
            _parentPreclose = double.NaN;
            _floatWindowDic?.Clear();
            _multipleTrendReplyData?.Clear();
            _multipleTrendReplyDataCache?.Clear();
            _firstDataFeedFinish = false;
            if (_titletbk != null)
            {
                _titletbk.Text = string.Empty;
            }

        }
        /// <summary>
        /// Returns null for a null or bad security; StartUnderlyingStockPush then leaves no job
        /// running.
        /// </summary>
        internal DataPushJob GetTrendRequestPushJob(Security reqSecurity)
        {
            if (Security.IsNullOrBad(reqSecurity))
            {
                return null;
            }
            return NewProtocol.DataCenter.SubscribeTrendV2("trend_push", reqSecurity, GetSubscribeFields());
        }
        /// <summary>
        /// Earlier days load first, so that PlotLine can take its base value from
        /// _multipleTrendReplyData when it draws today's line.
        /// </summary>
        private async Task InitTrendHandler()
        {
            await DoRequestMultipleTrendAsync();
            await DoRequestDataAsync();
        }
        private async Task MultipleTrendHandler()
        {
            await DoRequestMultipleTrendAsync();
            ReplytDataHandle();
        }
        /// <summary>
        /// Steps in order: make sure the session time info is cached, fetch and store today's
        /// reply, compute and plot it, then subscribe to pushes for later minutes.
        /// </summary>
        private async Task DoRequestDataAsync()
        {
            if (_isShow)
            {
                await RequestTimeAxisAsync(_parentSecurity);
                await RequestTrendDataAsync(_parentSecurity);
                ReplytDataHandle();
                StartUnderlyingStockPush(_parentSecurity);
            }
        }

        /// <summary>
        /// Rebuilds and plots today's line from the cached reply. If no reply is cached, it returns
        /// without plotting. When the line is hidden, PlotLine gets the empty new reply and only
        /// clears the visual.
        /// </summary>
        private void ReplytDataHandle()
        {
            TrendReplyData trendReply = new TrendReplyData();
            if (_isShow)
            {
                _underlyingStockTrendReplyDataDic.TryGetValue(_parentSecurity, out trendReply);
                if (trendReply == null)
                {
                    return;
                }

                _underlyingStockTrendPolylineDataDic.TryGetValue(_parentSecurity, out var polylineData);
                // CalculateRepliedData appends to the set it is given, so the old points are
                // removed first to avoid duplicates.
                polylineData?.Points.Clear();
                var calulateData = CalculateRepliedData(trendReply.data, polylineData);
                _underlyingStockTrendPolylineDataDic[_parentSecurity] = calulateData.TrendPolyLinedataSet;
            }

            PlotLine(trendReply);
        }

        /// <summary>
        /// Runs only in multi-day status. It stops when no earlier day exists, and each earlier-day
        /// reply for the parent becomes a fresh polyline, which is then plotted.
        /// </summary>
        private async Task DoRequestMultipleTrendAsync()
        {
            if (DataProvider.trendDataCollection.IsMultiStatus())
            {
                var reuqestResult = await this.RequestMultipleTrendDataAsync(_parentSecurity);
                if (!reuqestResult)
                {
                    return;
                }

                _multipleTrendSeriesData.Clear();
                foreach (TrendReplyData item in _multipleTrendReplyData)
                {
                    if (item.data != null)
                    {
                        // A reply is matched to the parent by comparing string forms, so a failed
                        // reply without full_code is skipped only if its string differs.
                        item.data_ex.TryGetValue(QuoteFields.full_code, out var fullCode);
                        if (_parentSecurity.ToString().Equals(fullCode.ToString()))
                        {
                            _multipleTrendSeriesData.Add(this.CalculateRepliedData(item.data, new PolyLineDataSet()).TrendPolyLinedataSet);
                        }
                    }
                }
                this.MultipleTrendPlotLine();
            }
        }
        /// <summary>
        /// Requests the realtime fields (ID 200) and today's trend (ID 207) together and tells the
        /// replies apart by the request ID. The result is false only when no trend reply was built,
        /// for example when the trend request timed out.
        /// </summary>
        public async Task<bool> RequestTrendDataAsync(Security requestSecurity)
        {

            var taskList = new List<Task<DataResponseV2>>
            {
                NewProtocol.DataCenter.RequestRealtimeV2(200,requestSecurity.Market,new List<Code> { requestSecurity.Code },_realTimeRequestField ),

                NewProtocol.DataCenter.RequestTrendV2(207,requestSecurity,"0",  new List<QuoteField> { QuoteFields.latest }, true)
            };

            DataResponseV2[] result = await Task.WhenAll(taskList);
            DataResponseV2[] rsps_v2 = result;
            TrendReplyData trendReplyData = null;
            RealtimeReplyData preTrendReplyData = null;
            // Parsing runs on a pool thread; the two captured variables are read only after the
            // await.
            await Task.Run(() =>
            {
                Array.ForEach(rsps_v2, rsp =>
                {
                    if (!rsp.IsBad)
                    {
                        if ((rsp.Request as DataRequestV2).RequestType.RequestID.Equals(200U))
                        {
                            preTrendReplyData = new RealtimeReplyData(rsp, requestSecurity, GetPreRequestField());

                        }
                        else if ((rsp.Request as DataRequestV2).RequestType.RequestID.Equals(207U))
                        {
                            // The security is passed as both arguments to build the time
                            // conversion for its own session.
                            var timeConvertArg = requestSecurity.GetTimeConvertArg(false, requestSecurity);
                            trendReplyData = new TrendReplyData(rsp, timeConvertArg);
                        }
                    }
                    else
                    {
                        // A bad trend response that did not time out still yields an empty reply
                        // that carries only full_code, so the parent is marked as loaded but
                        // without points.
                        if (!rsp.IsTimeOutResponse && (rsp.Request as DataRequestV2).RequestType.RequestID.Equals(207U))
                        {
                            trendReplyData = new TrendReplyData(new List<TrendReplyDataItem>(), new Dictionary<Field, FieldValue>()
                            {
                                {
                                    QuoteFields.full_code, new FieldValue(requestSecurity.ToString())

                                }
                            });
                        }
                    }
                });
            });
            if (trendReplyData == null)
            {
                return false;
            }
            // When the realtime reply holds the security, its fields replace data_ex entirely, and
            // prev_close and security_name are read from there.
            if (preTrendReplyData != null && preTrendReplyData.data.ContainsKey(requestSecurity))
            {
                trendReplyData.data_ex = preTrendReplyData.data[requestSecurity].ConvertToFieldValueDic();
            }
            this._underlyingStockTrendReplyDataDic[requestSecurity] = trendReplyData;
            this._underlyingStockRealtimeDataDic[requestSecurity] = preTrendReplyData;
            // The name and previous close are set only once after each ResetData, so later reloads
            // do not change the title's base.
            if (string.IsNullOrEmpty(_parentSecurityName))
            {
                trendReplyData.data_ex.TryGetValue(QuoteFields.security_name, out var securityName);
                _parentSecurityName = securityName.ToString();
            }

            if (double.IsNaN(_parentPreclose))
            {
                trendReplyData.data_ex.TryGetValue(QuoteFields.prev_close, out var prevclose);
                prevclose.TryValueAsDouble(out double val);
                _parentPreclose = val;

            }
            return true;
        }
        /// <summary>
        /// The server is asked only when no session string is cached for the security; a bad
        /// response leaves the cache empty, so the next load asks again.
        /// </summary>
        private async Task RequestTimeAxisAsync(Security sec)
        {
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sec)))
            {
                var todayTimeInfoResponse = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sec);
                if (todayTimeInfoResponse.IsBad)
                {
                    return;
                }
                string todayTimeInfo = todayTimeInfoResponse.AsString();
                time_zone_market_info_service.instance.SaveData(sec, todayTimeInfo);
            }
        }
        /// <summary>
        /// Fields parsed out of the realtime reply. The set is wider than _realTimeRequestField: it
        /// adds latest, volume and the price limits.
        /// </summary>
        private HashSet<QuoteField> GetPreRequestField()
        {
            return new HashSet<QuoteField>()
            {
                QuoteFields.security_name,
                QuoteFields.high,
                QuoteFields.low,
                QuoteFields.latest,
                QuoteFields.transaction_volume,
                QuoteFields.prev_close,
                QuoteFields.upperlim,
                QuoteFields.lowerlim
            };
        }

        /// <summary>
        /// Fields of the trend push subscription; CacheRealtimePushedData uses only latest from
        /// them.
        /// </summary>
        private HashSet<QuoteField> GetSubscribeFields()
        {
            return new HashSet<QuoteField>()
            {
                QuoteFields.date_time,
                QuoteFields.latest,
                QuoteFields.transaction_volume,
                QuoteFields.transaction_amount,
                QuoteFields.high,
                QuoteFields.low
            };
        }
        /// <summary>
        /// Handles one push for the parent security. Because &amp;&amp; binds tighter than ||, it
        /// drops the push either when the server time is before the first trade span starts or when
        /// the chart is in its auction duration.
        /// </summary>
        private void OnUnderlyingStockPushJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            var tradeTimeSpan = this.GetTradeTimeSpan(this._parentSecurity);
            if (tradeTimeSpan != null && DataCenter.Current.ServerTimeV2 < tradeTimeSpan.start
                || this.DataProvider!=null&&this.DataProvider.trendDataCollection!=null&& this.DataProvider.trendDataCollection.IsInAuctionDuration(0))
            {
                return;
            }

            // A default ConvertTimeArg is used, unlike the session-based one used for requested
            // replies.
            TrendPushDataV2 reply = new TrendPushDataV2((data_response as DataResponseV2), new ConvertTimeArg());

            // Empty pushes and pushes for any security other than the current parent are ignored,
            // which also covers a job left over from an earlier parent.
            if (reply.data.Count == 0 || reply.FullCode != _parentSecurity)
            {
                return;
            }

            // The merge and replot are queued on the application dispatcher at ApplicationIdle
            // priority, so they run on the UI thread after pending work, and the parent may have
            // changed by then.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!_underlyingStockTrendReplyDataDic.ContainsKey(_parentSecurity))
                {
                    return;
                }

                this.CacheRealtimePushedData(reply, _underlyingStockTrendReplyDataDic[reply.FullCode], reply.FullCode);
                _underlyingStockTrendReplyDataDic.TryGetValue(reply.FullCode, out var trendReply);
                if (trendReply == null)
                {
                    return;
                }
                _underlyingStockTrendPolylineDataDic.TryGetValue(reply.FullCode, out var polylineData);
                polylineData?.Points.Clear();
                var calulateData = CalculateRepliedData(trendReply.data, polylineData);
                _underlyingStockTrendPolylineDataDic[reply.FullCode] = calulateData.TrendPolyLinedataSet;
                PlotLine(trendReply);
            }), DispatcherPriority.ApplicationIdle);
        }
        /// <summary>
        /// Merges only the first pushed item into the cached reply, keyed by minute. Any exception,
        /// such as a missing latest field, is reported to APM and the logger, and the push is
        /// dropped.
        /// </summary>
        private void CacheRealtimePushedData(TrendPushDataV2 reply, TrendReplyData cachedData, Security sec)
        {
            try
            {
                TrendPushDataItemV2 item = reply.data[0];
                FieldValue latestValue = item.field_values[QuoteFields.latest];
                double latest = latestValue.ValueAsDouble();
                // NaN, zero or MinValue prices are not written, so the line keeps its last valid
                // minute.
                if (double.IsNaN(latest) || latest == 0 || latest == double.MinValue)
                {
                    return;
                }

                DateTime date_time;
                // In new-time mode a push stamps the end of its minute. For example, 09:31:25 is
                // truncated to 09:31:00 and moved to 09:32:00. When the result lands on minute 1
                // and the X axis has no index for it, it is stepped back one minute.
                if (time_zone_market_info_service.instance.IsNewTime(sec))
                {
                    date_time = item.date_time;
                    date_time = date_time.AddSeconds(-(item.date_time.Second));
                    date_time = date_time.AddMinutes(1);
                    if (date_time.Minute == 1 && DataProvider.trendDataCollection.GetXAxis().value_to_index(date_time, false) < 0)
                    {
                        date_time = date_time.AddMinutes(-1);
                    }
                }
                else
                {
                    // Otherwise the push stays in its own minute: 09:31:25 becomes 09:31:00.
                    date_time = item.date_time;
                    date_time = date_time.AddSeconds(-(item.date_time.Second));
                }

                DateTime lastDateTime = DateTime.MinValue;
                // Without a float-window dictionary from the host the push is not merged.
                if (DataProvider.trendDataCollection.GetFloatWindowDic() == null)
                {
                    return;
                }

                foreach (var element in DataProvider.trendDataCollection.GetFloatWindowDic())
                {
                    if (element.Key < date_time && element.Key > lastDateTime)
                    {
                        lastDateTime = element.Key;
                    }
                }

                // A cached reply with no items, such as the empty reply built after a failed
                // request, never receives pushes.
                if (cachedData == null || cachedData.data.Count == 0)
                {
                    return;
                }

                // The sort does not affect the outcome; only whether the minute exists matters. A
                // new minute is appended at the end with all pushed fields, and an existing minute
                // gets only its latest value replaced.
                if (cachedData.data.OrderBy(f => f.date_time).Select(f => f.date_time).ToList().IndexOf(date_time) == -1)
                {
                    cachedData.data.Add(new TrendReplyDataItem(date_time, item.field_values, true));

                }
                else
                {
                    foreach (var trendItem in cachedData.data)
                    {
                        if (trendItem.date_time == date_time)
                        {
                            trendItem.field_values[QuoteFields.latest] = item.field_values[QuoteFields.latest];
                            break;
                        }
                    }
                }
            }
            catch (System.Exception excpt)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { Business = "CacheRealtimePushedData", WidgetName = "UnderlyingStockLine" }, excpt);
                Logger.Error(excpt.ToString(), true);
            }

        }
        /// <summary>
        /// Every earlier-day line uses the prev_close of the last earlier-day reply as its base.
        /// Each line's time scale is its own point times, and each line can widen the Y range.
        /// </summary>
        private void MultipleTrendPlotLine()
        {
            _multipleUnderlyingVisual.listParameter.Clear();
            if (_isShow)
            {
                if (!_crossIsShow)
                {
                    UpdateTitleInfo(default);
                }
                foreach (var item in _multipleTrendSeriesData)
                {

                    List<DateTime> currentMainSecScales = item.Points.Select(x => x.DateTime).ToList();
                    this._multipleTrendReplyData.LastOrDefault().data_ex.TryGetValue(QuoteFields.prev_close, out var prevcloseValue);
                    prevcloseValue.TryValueAsDouble(out var currentBaseValue);
                    var polyLineParameter = this.GetTrendSeriesPolyParameter(item, currentBaseValue, currentMainSecScales);
                    _multipleUnderlyingVisual.listParameter.Add(polyLineParameter);
                    YAxisHandler(polyLineParameter.series_data.Highest, polyLineParameter.series_data.Lowest);
                }
            }
            _multipleUnderlyingVisual.DoPlot();
        }
        /// <summary>
        /// Draws today's line. Lines whose full_code does not match the parent are not drawn. In
        /// multi-day status with earlier days loaded, the base is the last earlier-day prev_close,
        /// so today's and earlier lines share one scale; otherwise it is the reply's own
        /// prev_close.
        /// </summary>
        private void PlotLine(TrendReplyData trendReply)
        {
            _underlyingVisual.listParameter.Clear();
            if (_isShow)
            {
                trendReply.data_ex.TryGetValue(QuoteFields.full_code, out var fullCode);
                if (!_parentSecurity.ToString().Equals(fullCode.ToString()))
                {
                    return;
                }
                if (!_crossIsShow)
                {
                    UpdateTitleInfo(default);
                }
                // The scale times are the reply's item times, so the transformed line has a point
                // for each of them up to its last point.
                List<DateTime> currentMainSecScales = trendReply.data.Select(x => x.date_time).ToList();
                double currentBaseValue;
                if (DataProvider.trendDataCollection.IsMultiStatus() && this._multipleTrendReplyData.Any())
                {
                    this._multipleTrendReplyData.LastOrDefault().data_ex.TryGetValue(QuoteFields.prev_close, out var prevcloseValue);
                    prevcloseValue.TryValueAsDouble(out currentBaseValue);
                }
                else
                {
                    trendReply.data_ex.TryGetValue(QuoteFields.prev_close, out var prevcloseValue);
                    prevcloseValue.TryValueAsDouble(out currentBaseValue);
                }

                _underlyingStockTrendPolylineDataDic.TryGetValue(_parentSecurity, out PolyLineDataSet underlyingStockTrendSeriesData);
                // Nothing is added for an empty polyline, for example after a failed request, but
                // DoPlot still runs and clears the old drawing.
                if (underlyingStockTrendSeriesData.Points.Any())
                {
                    var polyLineParameter = this.GetTrendSeriesPolyParameter(underlyingStockTrendSeriesData, currentBaseValue, currentMainSecScales);
                    _underlyingVisual.listParameter.Add(polyLineParameter);
                    YAxisHandler(polyLineParameter.series_data.Highest, polyLineParameter.series_data.Lowest);
                }

            }
            _underlyingVisual.DoPlot();
        }
        /// <summary>
        /// 计算趋势图数据，同时计算最大和最小值
        /// </summary>
        private TrendCalculateData CalculateRepliedData(List<TrendReplyDataItem> trendReplyDataItems, PolyLineDataSet underlyingStockTrendSeriesData)
        {
            // MinValue and MaxValue are the starting points, so input with no usable values
            // returns them unchanged as TrendMax and TrendMin.
            var trendData = new TrendCalculateData();
            double dataMax = double.MinValue;
            double dataMin = double.MaxValue;
            if (underlyingStockTrendSeriesData == null)
            {
                underlyingStockTrendSeriesData = new PolyLineDataSet();
            }

            bool isInAuctionRange = false;
            DateTime auctionStart = default(DateTime);

                // Fills both values by reference; while the chart is in its auction range, items
                // later than auctionStart are skipped below.
                RealTimeValuationLine.GetAuctionStart(DataProvider, _parentSecurity, ref isInAuctionRange, ref auctionStart);


            foreach (var item in trendReplyDataItems)
            {
                if (isInAuctionRange && auctionStart != DateTime.MinValue && item.date_time > auctionStart)
                {
                    continue;
                    // 集合竞价阶段,丢弃最后一条走势图数据
                }
                var trendValue = item.field_values[QuoteFields.latest].ValueAsDouble();

                // NaN prices add no point and no title value.
                if (double.IsNaN(trendValue))
                {
                    continue;
                }
                if (trendValue > dataMax)
                {
                    dataMax = trendValue;
                }
                if (trendValue < dataMin)
                {
                    dataMin = trendValue;
                }
                underlyingStockTrendSeriesData.Points.Add(new PolyLinePoint(trendValue, item.date_time));

                var baseLineItem = new FloatWindowDataSet()
                {
                    date_time = item.date_time,
                    lastest_price = trendValue
                };
                // Writing by time means the newest value for a minute wins, whether it came from
                // an earlier-day reply or from today's.
                this._floatWindowDic[item.date_time] = baseLineItem;
            }
            trendData.TrendMax = dataMax;
            trendData.TrendMin = dataMin;
            trendData.TrendPolyLinedataSet = underlyingStockTrendSeriesData;
            return trendData;
        }
        /// <summary>
        /// Collects the distinct days on or after the chart's first index as yyyyMMdd strings and
        /// removes the latest one, since today comes from the single-day request. The yyyyMMdd
        /// strings sort in date order, so Max is the latest day. The result is false only when no
        /// earlier day remains; outside multi-day status it is true with an empty list.
        /// </summary>
        private async Task<bool> RequestMultipleTrendDataAsync(Security requestSecurity)
        {
            this._multipleTrendReplyData.Clear();
            if (DataProvider.trendDataCollection.IsMultiStatus())
            {
                _multiDateTime.Clear();
                var firsttime = DataProvider.trendDataCollection.GetDatetimeByIndex(0, true);
                _multiDateTime = DataProvider.trendDataCollection.GetFloatWindowDic().Where(p => p.Key >= firsttime).Select(p => p.Key.ToString("yyyyMMdd")).Distinct().ToList();
                _multiDateTime.Remove(_multiDateTime.Max());
                if (!_multiDateTime.Any())
                {
                    return false;
                }
                foreach (var item in _multiDateTime)
                {
                    // Cached days are reused. Other days are requested in sequence, one awaited
                    // call at a time, and a failed reply is still added to the list but not
                    // cached.
                    if (_multipleTrendReplyDataCache.ContainsKey(item))
                    {
                        this._multipleTrendReplyData.Add(_multipleTrendReplyDataCache[item]);
                    }
                    else
                    {
                        var tempResult = await NewProtocol.DataCenter.RequestTrendV2(207, requestSecurity, item, fields, true);
                        // The conversion is built from the parent with the charted security as the
                        // second argument, unlike the single-day request.
                        var timeConvertArg = _parentSecurity.GetTimeConvertArg(false,_security);
                        var trendDataItem = new TrendReplyData(tempResult,timeConvertArg);
                        this._multipleTrendReplyData.Add(trendDataItem);
                        if (!tempResult.IsBad)
                        {
                            this._multipleTrendReplyDataCache[item] = trendDataItem;
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// 转换数据，按基线值比例换算Y值，缺失的时间点沿用上一个值。
        /// </summary>
        public PolyLineDataSet GetTransformPolyDataSet(PolyLineDataSet dataSet, double currentBaseValue, List<DateTime> scales)
        {
            PolyLineDataSet temDataSet = new PolyLineDataSet();
            // 需根据历史数据和当日数据基线值的id的比值，得出新数据的Y值。
            double tempVaule = double.NaN;
            // Stays true until some scale time matches a point; if none matches, an empty set is
            // returned.
            bool noPointMatched = true;
            // An empty data set gives DateTime.MinValue here, so no point is added and an empty
            // set is returned.
            DateTime maxtime = dataSet.Points.LastOrDefault()?.DateTime ?? DateTime.MinValue;
            double gridbaseline = this.DataProvider.trendDataCollection.GetGridBaseLineValue();
            
            // Each scale time is searched for linearly among the points, so the cost grows with
            // scales times points.
            foreach (var item in scales)
            {
                double nvalue;
                var scale = dataSet.Points.FirstOrDefault(f => f.DateTime == item);
                if (scale != null)
                {
                    // Worked example: grid baseline 100, base value 20, price 21 gives 100 × 21 /
                    // 20 = 105.
                    nvalue = gridbaseline * (scale.Value / currentBaseValue);
                    tempVaule = nvalue;
                    noPointMatched = false;
                }
                else if (item <= maxtime)
                {
                    nvalue = tempVaule;
                }
                else { continue; }
                temDataSet.Points.Add(new PolyLinePoint(nvalue, item));
            }

            // Scale times after the last point are skipped, so the line ends at its last real
            // minute.
            return noPointMatched ? new PolyLineDataSet() : temDataSet;
        }

        /// <summary>
        /// Builds one gray drawing parameter on the chart's plot area and axes, with the data
        /// already converted to the grid baseline.
        /// </summary>
        private PolylineParameter GetTrendSeriesPolyParameter(PolyLineDataSet polyLineDataSet, double currentBaseValue, List<DateTime> currentMainSecScales)
        {
            return new PolylineParameter()
            {
                series_pen = Theme.Pens.MakePen(BrushKeys.Gray8),
                plot_area = this.Containers.GetPlotAreaData().GetPlotArea(),
                series_data = this.GetTransformPolyDataSet(polyLineDataSet, currentBaseValue, currentMainSecScales),
                axis_x = this.DataProvider.trendDataCollection.GetXAxis(),
                axis_y = this.DataProvider.trendDataCollection.GetYAxis()

            };
        }

        private void YAxisHandler(double high, double low)
        {
            // The Y range is widened only when the line runs outside the current range. It stays
            // symmetric about the base: with base 100 and low 90 the new range is 90 to 110, at
            // ±10%.
            bool result = DataProvider.trendDataCollection.GetYAxis().GetRange(out double lowrange, out double highrange);
            if(result)
            {
                double maxproportion = 0;
                double minproportion = 0;
                // With no range from the axis, nothing is changed.
                double baseLineValue = DataProvider.trendDataCollection.GetGridBaseLineValue(); ;
                if (low >= lowrange && high <= highrange)
                {
                    return;
                }
                if (low< lowrange)
                {
                    // The proportion is the drop from the base measured against the base, for
                    // example (100 − 90) / 100 = 0.1.
                    maxproportion = (baseLineValue - low) / baseLineValue;
                }
                if(high> highrange)
                {
                    minproportion = (high - baseLineValue) / baseLineValue;
                }
                // The side that strays further from the base sets the new symmetric range, with
                // ties going to the low side. For example, with base 100, range 90 to 110, low 95
                // and high 115, the low side gives 0 and the high side 0.15, so the request is 85
                // to 115 at ±15%.
                if(maxproportion>= minproportion)
                {
                    NotifyHostEvent.Invoke(EventType.NotifyYCaptionsWidthChanged, null, new YRangeChangedEventArgs(low, 2 * baseLineValue - low, -maxproportion, maxproportion));
                    return;
                }
                else
                {
                    NotifyHostEvent.Invoke(EventType.NotifyYCaptionsWidthChanged, null, new YRangeChangedEventArgs(2 * baseLineValue - high, high,-minproportion, minproportion));
                    return;
                }

            }
        }
        /// <summary>
        /// The previous job is stopped before the new one starts; a null job from a bad security
        /// leaves no push running.
        /// </summary>
        private void StartUnderlyingStockPush(Security securitie)
        {
            _pushJob?.Stop();
            _pushJob = this.GetTrendRequestPushJob(securitie);
            if (_pushJob == null)
            {
                return;
            }
            _pushJob.Pushed += this.OnUnderlyingStockPushJob_Pushed;
        }
        /// <summary>
        /// Takes the market's first trade span. When none is loaded, it rebuilds the market's trade
        /// times from the cached session and reads again, so the result can still be null.
        /// </summary>
        public TradeTimeSpan GetTradeTimeSpan(Security security)
        {
            var tradeTimeSpan = security?.Market?.Info?.TradeTime?.FirstOrDefault();

            if (tradeTimeSpan == null)
            {
                var timeService = time_zone_market_info_service.instance;
                var session = timeService.GetSession(security);
                var converttimearg = security.GetTimeConvertArg(false, security);
                TradeTimeSpanCollectionHelper.ChangeTradeTime(security.Market, session, converttimearg);

                tradeTimeSpan = security?.Market?.Info?.TradeTime?.FirstOrDefault();
            }

            return tradeTimeSpan;
        }

        /// <summary>
        /// Releases the command handler added in the constructor and stops the push; this should
        /// run when the component leaves the chart.
        /// </summary>
        public void RemoveComponent()
        {
            ((Weldalio.Sdk.ConsoleCommand)Weldalio.Sdk.ConsoleCommands.ShowUnderlyingStockLineCommand).command_binding.Executed -= Command_binding_Executed;
            _pushJob?.Stop();
        }

        /// <summary>
        /// Asks the host for no quote fields, since all data is requested directly through
        /// NewProtocol.DataCenter.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {

        }


        /// <summary>
        /// Sets the title to the parent's name plus the percent change from the previous close. It
        /// uses the value at the given minute, else the last entry in the dictionary's enumeration,
        /// else "--". For example, price 10.5 against close 10 gives 0.05, which shows as +5.00% in
        /// the current culture's P format; zero and negative values get no added plus sign.
        /// </summary>
        public void UpdateTitleInfo(DateTime dateTime)
        {
            double prevClose;
            // Same base choice as PlotLine: the last earlier-day prev_close in multi-day status
            // when loaded, otherwise the parent's stored previous close.
            if (DataProvider.trendDataCollection.IsMultiStatus())
            {
                if (this._multipleTrendReplyData != null && this._multipleTrendReplyData.Any())
                {
                    this._multipleTrendReplyData.LastOrDefault().data_ex.TryGetValue(QuoteFields.prev_close, out var prevcloseValue);
                    prevcloseValue.TryValueAsDouble(out prevClose);
                }
                else
                {
                    prevClose = this._parentPreclose;
                }
            }
            else
            {
                prevClose = this._parentPreclose;
            }

            if (double.IsNaN(prevClose))
            {
                this._titletbk.Text = this._parentSecurityName + "--";
                return;
            }
            this._floatWindowDic.TryGetValue(dateTime, out var floatDataLine);
            if (floatDataLine != null)
            {
                var changeValue = (floatDataLine.lastest_price - prevClose) / prevClose;
                string changeValueString = changeValue > 0 ? "+" + changeValue.ToString("P") : changeValue.ToString("P");
                this._titletbk.Text = this._parentSecurityName + changeValueString;
            }
            else if (this._floatWindowDic.Any())
            {
                var changeValue = (this._floatWindowDic.LastOrDefault().Value.lastest_price - prevClose) / prevClose;
                string changeValueString = string.Empty;
                changeValueString = changeValue > 0 ? "+" + changeValue.ToString("P") : changeValue.ToString("P");
                this._titletbk.Text = this._parentSecurityName + changeValueString;
            }
            else
            {
                this._titletbk.Text = this._parentSecurityName + "--";
            }
        }


        /// <summary>
        /// Runs its body once per instance. It attaches both lines to the grid container and reads
        /// the show setting, where "true" or "bad_value" means shown. It then colors and docks the
        /// title and sets its visibility from that setting.
        /// </summary>
        public void InitVisual()
        {
            if (_isInit)
            {
                return;
            }
            Containers.AdjustVisuals(_underlyingVisual, VisualType.Grid, CurdType.Add);
            Containers.AdjustVisuals(_multipleUnderlyingVisual, VisualType.Grid, CurdType.Add);

            _isInit = true;
            _isShow = personal_center.instance.GetValue("function_set/information/show_underlyingstock_line_trend") == "true" || personal_center.instance.GetValue("function_set/information/show_underlyingstock_line_trend") == "bad_value";
            _titletbk.SetForegroundKey(BrushKeys.Gray8);
            this.Containers.GetElementMask().AddTopControl(_titletbk, Dock.Left);
            _titletbk.Visibility = _isShow ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
