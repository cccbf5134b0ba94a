/*
 * Works out which daily candles reached price-limit states for supported markets and sends those
 * dates to the chart host for drawing. Host events (security change, realtime probe response,
 * UpdateRightOpt, all candles loaded) and aggregator LimitCandleEvent messages start requests
 * through CandlePriceLimitsManager. The manager's per-security cache holds the requested limit
 * dates and the realtime state. RaiseNotifyHostEvent keeps only the dates confirmed against the
 * loaded candle cache for each enabled config board, then raises KLinePriceLimtRefresh with pens
 * built from the same config. _requestTask is shared so that GetAllCandleFinish can wait for a
 * request still in flight before it notifies.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LimitState = Weldalio.Context.LimitState;

namespace Weldalio.DataVisualization.Component
{
    public class CandlePriceLimits : IChartFunction
    {
        /// <summary>
        /// Holds the last limit-data request started. A new request is started only when this is
        /// null or ran to completion, and GetAllCandleFinish awaits it before notifying.
        /// </summary>
        private Task _requestTask;

        public ComponentType componentType { get => ComponentType.CandlePriceLimits; }

        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; } = true;
        public IOuterDataProvider DataProvider { get; set; }

        public List<EventType> NeededEvents { get; set; } = new()
        {
            EventType.SecurityChanged,
            EventType.RealtimeStateProberResponse,
            EventType.UpdateRightOpt,
            EventType.GetAllCandleFinish
        };

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        private readonly CandlePriceLimitsManager _manager = new();

        /// <summary>
        /// Current security. It is replaced only by a security that is not null or bad and differs
        /// from the current one.
        /// </summary>
        private Security _security = Security.BadSecurity;

        public CandlePriceLimits()
        {
            // Aggregator-wide limit-candle changes trigger a refetch and redraw outside the host's
            // NeededEvents.
            IEventAggregatorExtension.Subscribe<LimitCandleEvent>(AggregatorInstance.EventAggregator, LimitCandleChanged);
        }

        /// <summary>
        /// Reacts only for supported markets on the day period. Unlike NeedToHandle, it does not
        /// check the config board switches. It notifies the host only after the fetch has been
        /// awaited.
        /// </summary>
        private async void LimitCandleChanged(LimitCandleEvent argEvent)
        {
            if (IsSupport(_security) && DataProvider.candleDataCollection.KlinePeriod == Periods.day)
            {
                await _manager.GetStockLimitUpDownData(DataProvider.candleDataCollection.KlinePeriod, _security, DataProvider.candleDataCollection.GetAllCandleCacheData());
                RaiseNotifyHostEvent();
            }
        }

        public async void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                var newsec = (e as SecurityChangedArgs).NewSecurity;
                if (!Security.IsNullOrBad(newsec) && newsec != _security)
                {
                    // Keeps the manager's CurSecurity in step with _security.
                    _manager.CurSecurity = newsec;
                    _security = newsec;
                }
            }

            // Every event, including SecurityChanged, stops here unless at least one board is
            // enabled, the period is day and the market is supported.
            if (!NeedToHandle(_security, DataProvider.candleDataCollection.KlinePeriod)) return;

            // The per-security cache entry records whether limit data was already requested.
            var data = CandlePriceLimitsManager.GetCacheValue(_security);

            if (!data.Resquested)
            {
                // Starts a fetch only when no request exists or the previous one ran to
                // completion.
                if (_requestTask == null || _requestTask.Status == TaskStatus.RanToCompletion)
                    _requestTask = _manager.GetStockLimitUpDownData(DataProvider.candleDataCollection.KlinePeriod, _security, DataProvider.candleDataCollection.GetAllCandleCacheData());
            }

            switch (type)
            {
                case EventType.RealtimeStateProberResponse:
                    // data.RealtimeState is read before and after the await, so the host redraws
                    // only when the state seen through data has changed.
                    var preState = data.RealtimeState;
                    await _manager.GetRealtimeLimitState(_security);
                    var currentState = data.RealtimeState;
                    if (preState != currentState)
                        RaiseNotifyHostEvent();
                    break;

                case EventType.UpdateRightOpt:
                    // Always refetches and replaces the task reference, without notifying the host
                    // here.
                    _requestTask = _manager.GetStockLimitUpDownData(DataProvider.candleDataCollection.KlinePeriod, _security, DataProvider.candleDataCollection.GetAllCandleCacheData());
                    break;

                case EventType.GetAllCandleFinish:
                    // Waits for an unfinished request so the dates exist before drawing. If the
                    // security changed during the wait, the notification is dropped because the
                    // data belongs to the old security.
                    if (_requestTask != null && _requestTask.Status != TaskStatus.RanToCompletion)
                    {
                        var tempSec = _security;
                        await _requestTask;
                        if (tempSec != _security) return;
                    }
                    RaiseNotifyHostEvent();
                    break;

                default:
                    break;
            }
        }

        private void RaiseNotifyHostEvent()
        {
            var allCache = DataProvider.candleDataCollection.GetAllCandleCacheData();
            // With no loaded candles there is nothing to match dates against, so no event is
            // raised.
            if (allCache == null) return;
            var dic = new Dictionary<LimitState, List<DateTime>>();

            // A disabled board leaves its keys out of dic. For example, with only LimitCandleUp
            // enabled, dic holds just UpLimit.
            if (CandleConfig.UpWarpCandleBoard.IsEnabled)
            {
                ProcessData(_security, dic, LimitState.UpWarpLimit, allCache);
                ProcessData(_security, dic, LimitState.MiddleUpLimit, allCache);
            }
            if (CandleConfig.BombCandleBoard.IsEnabled)
            {
                ProcessData(_security, dic, LimitState.OpenUpLimit, allCache);
                ProcessData(_security, dic, LimitState.PreUpLimit, allCache);
            }
            if (CandleConfig.LimitCandleDown.IsEnabled)
                ProcessData(_security, dic, LimitState.DownLimit, allCache);
            if (CandleConfig.LimitCandleUp.IsEnabled)
                ProcessData(_security, dic, LimitState.UpLimit, allCache);

            // Pens are built for all four boards whether or not each board is enabled.
            var args = new PriceLimitsEventArgs()
            {
                DataDic = dic,
                LimitUpPen = Pens.MakePen(CandleConfig.LimitCandleUp.BrushKey, 1d, CandleConfig.LimitCandleUp.Opacity, null),
                LimitDownPen = Pens.MakePen(CandleConfig.LimitCandleDown.BrushKey, 1d, CandleConfig.LimitCandleDown.Opacity, null),
                BombBoardPen = Pens.MakePen(CandleConfig.BombCandleBoard.BrushKey, 1d, CandleConfig.BombCandleBoard.Opacity, null),
                UpWarpPen = Pens.MakePen(CandleConfig.UpWarpCandleBoard.BrushKey, 1d, CandleConfig.UpWarpCandleBoard.Opacity, null),
            };

            NotifyHostEvent?.Invoke(EventType.KLinePriceLimtRefresh, this, args);
        }

        /// <summary>
        /// Takes the manager's dates for the state and keeps each date that exists in the candle
        /// cache and passes CheckUpDown on that candle's fields. PreUpLimit and MiddleUpLimit reuse
        /// the OpenUpLimit and UpWarpLimit lookups and checks but are stored under their own keys,
        /// so each pair gets equal lists.
        /// </summary>
        private static void ProcessData(Security security, Dictionary<LimitState, List<DateTime>> dic, LimitState state, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleCache)
        {
            var tempState = state;
            if (state == LimitState.PreUpLimit)
                tempState = LimitState.OpenUpLimit;
            if (state == LimitState.MiddleUpLimit)
                tempState = LimitState.UpWarpLimit;

            var allDates = CandlePriceLimitsManager.GetLimitDates(security, tempState);
            var checkedDates = new List<DateTime>();

            foreach (var date in allDates)
            {
                if (candleCache.TryGetValue(date, out var values) && CandlePriceLimitsManager.CheckUpDown(tempState, values))
                {
                    checkedDates.Add(date);
                }
            }

            // Overwrites any earlier list stored for this state.
            dic[state] = checkedDates;
        }

        private bool NeedToHandle(Security security, Period period)
        {
            return (CandleConfig.LimitCandleUp.IsEnabled || CandleConfig.LimitCandleDown.IsEnabled || CandleConfig.BombCandleBoard.IsEnabled || CandleConfig.UpWarpCandleBoard.IsEnabled) && period == Periods.day && IsSupport(security);
        }

        /// <summary>
        /// Static and public; LimitCandleChanged and NeedToHandle both use it as the market filter.
        /// </summary>
        public static bool IsSupport(Security security)
        {
            return security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.USHT, Markets.USTM);
        }

        public void RemoveComponent()
        {
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return null;
        }

        public void RegistComponent()
        {
        }
    }
}
