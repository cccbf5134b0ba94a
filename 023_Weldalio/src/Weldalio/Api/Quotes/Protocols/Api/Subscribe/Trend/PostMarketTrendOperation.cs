/*
 * Serves post-market trend subscriptions by polling rather than by a server push.
 * ChangeSubscribeToServer stores the current push jobs and switches a timer on or off. On each
 * timer tick, post-market trend data is requested for every security of every job, and each
 * non-empty answer is raised on its job as TrendSubScribeData. _async guards the job list shared
 * by the subscription caller and the timer callbacks, and _isExecuting makes a tick return at once
 * while an earlier poll is still running.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using System.Timers;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    internal class PostMarketTrendOperation : IPostMarketTrendSubscribeV2Operation
    {
        private Timer _timer;

        private List<DataPushJob> _pushJobs;

        private object _async;

        private bool _isExecuting = false;

        public PostMarketTrendOperation()
        {
            _async = new object();

            // The interval comes from RealtimeClacSubscribeDispatcherV4.IntervalSpan. A
            // System.Timers.Timer built this way starts disabled and raises Elapsed on a
            // thread-pool thread.
            _timer = new Timer(RealtimeClacSubscribeDispatcherV4.IntervalSpan);
            _timer.Elapsed += OnTimerElapsed;
        }

        private List<DataPushJob> GetPushJobs()
        {
            lock (_async)
            {
                // Returns the list reference itself; the lock only orders this read against a
                // replacement in ChangeSubscribeToServer.
                return _pushJobs;
            }
        }

        /// <summary>
        /// This method is async void, so the try block must wrap every await; an exception left
        /// uncaught here would not reach any caller.
        /// </summary>
        private async void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Skips this tick while an earlier poll is unfinished, so slow requests do not stack
            // up.
            if (_isExecuting) return;

            _isExecuting = true;
            try
            {
                List<DataPushJob> requestPushJobs = GetPushJobs();
                if (requestPushJobs != null)
                {
                    List<Task> tasks = new List<Task>();
                    requestPushJobs.ForEach(pushJob =>
                    {
                        tasks.Add(DoRequest(pushJob));
                    });

                    // Jobs are polled concurrently, and the tick ends only when every job has
                    // finished.
                    await Task.WhenAll(tasks);
                }
            }
            catch (Exception ex)
            {
                // If one request fails, WhenAll rethrows once all the tasks are done. The failure
                // is logged, and the finally block clears the flag so the next tick runs normally.
                Logger.Error(ex.Message + ":" + ex.StackTrace);
            }
            finally
            {
                _isExecuting = false;
            }
        }

        private async Task DoRequest(DataPushJob pushJob)
        {
            ISubscribe subscribe = pushJob.Subscription.Subscribe;
            // Subscriptions that are not ITrendQuotePamameters are skipped without any push.
            if (subscribe is Core.Interfaces.Model.ITrendQuotePamameters pamameters)
            {
                var fields = pamameters.Fields;

                // The range always runs from offset 1 to the latest point; the subscription's own
                // TimeRange is not used.
                IBaseTimeRange timeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(1).ToLatest().Build();

                // Each security of the job is polled in turn and pushed on its own; an empty
                // collection polls nothing.
                foreach (var security in pamameters.Securities)
                {
                    var result = await DataCenterService.Current.DataAccessor.RequestPostMarketTrendDataAsync(ParamFactory.Trend.Create(security, fields, timeRange));
                    // A null or empty result pushes nothing for that security.
                    if (result != null && result.Data != null && result.Data.Count > 0)
                    {
                        var reply = new TrendSubScribeData();
                        reply.Data = new Dictionary<Security, Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData>();
                        var data = new Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData(result.Data.Count);
                        foreach (var item in result.Data)
                        {
                            // Each row is copied into a new dictionary, so the pushed data holds
                            // its own field maps.
                            data.Add(new Dictionary<QuoteField, object>(item));
                        }
                        // The reply holds only this one security, so a job with three securities
                        // that all return data raises three separate events.
                        reply.Data[security] = data;
                        pushJob.RaisePushedEvent(reply);
                    }
                }
            }
        }

        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession,
            List<DataPushJob> pushJobs,
            DataSubscription changedSubscription,
            DataSubscription serverSubscribe)
        {
            lock (_async)
            {
                _pushJobs = pushJobs;
                // Polling runs only while at least one job exists; a null or empty list stops the
                // timer.
                _timer.Enabled = _pushJobs != null && _pushJobs.Any();
            }

            await Task.CompletedTask;
            // No server request is made, so null is returned as the resulting server subscription.
            return null;
        }

        /// <summary>
        /// This operation has no request model, so it returns no serializer.
        /// </summary>
        public ISerializer CreateInstance() => null;

        /// <summary>
        /// Every push key is accepted.
        /// </summary>
        public bool IsFilter(ISubscribe subscribe, DataPushKey key) => true;

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData) => prePaseData;
    }
}
