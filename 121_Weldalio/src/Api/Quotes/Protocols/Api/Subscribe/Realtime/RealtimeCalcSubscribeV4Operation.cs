/*
 * Serves realtime subscriptions by polling on a timer rather than through server pushes.
 * ChangeSubscribeToServer stores the current push jobs and runs the timer only while at least one
 * job exists. On each tick, the securities and fields of every job whose Subscribe is
 * IRealtimeQuoteParameters are merged into one RequestRealtimeDataAsync call on
 * DataCenter.Current. The single result is then handed to every job. The _async lock guards the
 * job list, which the subscription change and the timer thread both use.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Api.Quotes.Protocols.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime
{
    internal class RealtimeCalcSubscribeV4Operation : IRealtimeCalcFieldsSubscribeV4Operation
    {
        public ISerializer CreateInstance()
        {
            return null;
        }

        private Timer _timer;
        private List<DataPushJob> _pushJobs;
        private object _async;
        public RealtimeCalcSubscribeV4Operation()
        {
            _async = new object();
            // The interval is taken from RealtimeClacSubscribeDispatcherV4.IntervalSpan and is in
            // milliseconds, as System.Timers.Timer expects.
            _timer = new Timer(RealtimeClacSubscribeDispatcherV4.IntervalSpan);
            _timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// 获取推送方法集合
        /// </summary>
        private List<DataPushJob> GetPushJobs()
        {
            lock (_async)
            {
                return _pushJobs;
            }
        }

        private bool _isExecuting = false;
        private async void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Skips a tick while the previous request is still being awaited, so slow responses do
            // not pile up overlapping requests.
            if (_isExecuting)
            {
                return;
            }
            _isExecuting = true;

            try
            {
                var requestPushJobs = GetPushJobs();
                if (requestPushJobs == null)
                {
                    return;
                }
                // The HashSets drop duplicates, so if two jobs both ask for one security and
                // field, that pair appears only once in the single request.
                HashSet<Security> securities = new HashSet<Security>();
                HashSet<QuoteField> fields = new HashSet<QuoteField>();

                requestPushJobs.ForEach(pushJob =>
                {
                    if (pushJob.Subscription.Subscribe is IRealtimeQuoteParameters para)
                    {
                        securities.UnionWith(para.Securities);
                        fields.UnionWith(para.Fields);
                    }
                });

                var data = await DataCenter.Current.RequestRealtimeDataAsync(ParamFactory.Realtime.Create(securities, fields));

                // A null or empty result pushes nothing, so jobs get no event on that tick.
                if (data != null && data.Data != null && data.Data.Count > 0)
                {
                    RealtimeSubScribeData subRealtime = new RealtimeSubScribeData();
                    subRealtime.Data = data.Data;
                    requestPushJobs.ForEach(pushJob =>
                    {
                        // Every job receives the same object holding the full merged data, not
                        // only the securities it asked for.
                        pushJob.RaisePushedEvent(subRealtime);
                    });
                }
            }
            catch (Exception err)
            {
                Logger.Error(err.Message + ":" + err.StackTrace, true);
            }
            finally
            {
                // This resets in finally, so an exception or the early return on null jobs cannot
                // block all later ticks.
                _isExecuting = false;
            }
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            lock (_async)
            {
                _pushJobs = pushJobs;
                // A null or empty job list turns the timer off. The method always returns null, so
                // no server subscription is produced for this type.
                _timer.Enabled = _pushJobs != null && _pushJobs.Any();
            }
            await Task.CompletedTask;
            return null;
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            return false;
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            return prePaseData;
        }
    }
}
