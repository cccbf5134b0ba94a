/*
 * Polls realtime quotes on a timer for the push jobs handed in by ChangeSubscribeToServer, and
 * pushes each result to all of those jobs. ChangeSubscribeToServer swaps the job list under the
 * shared lock and runs the timer only while there are jobs. On each tick, Timer_Elapsed merges the
 * securities and fields of every job whose subscription carries realtime parameters. It then makes
 * one grouped realtime request and raises the pushed event on each job with the same store.
 * IsFilter and ParseData pass data through untouched.
 */
using Api.Quotes.OrdersLevel;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RealtimeCalcFields
{
    /// <summary>
    /// 实时行情计算列
    /// </summary>
    class RealtimeCalcFieldsSubscribeOperation : IRealtimeCalcFieldsSubscribeV4Operation, ISubscribeOperation
    {
        public ISerializer CreateInstance()
        {
            return null;
        }

        public RealtimeCalcFieldsSubscribeOperation()
        {
            _syncRoot = new object();
            // A timer built with only an interval starts disabled, so no polling happens until
            // ChangeSubscribeToServer enables it.
            this.timer = new System.Timers.Timer(RealtimeSubscribeV4Dispatcher.GetDefaultIntervalMs());
            this.timer.Elapsed += Timer_Elapsed;
        }

        System.Timers.Timer timer;

        List<DataPushJob> _pushJobs;
        object _syncRoot;
        /// <summary>
        /// The lock covers only reading the reference; callers iterate the list object as it was
        /// passed in, outside the lock.
        /// </summary>
        List<DataPushJob> PushJobs
        {
            get
            {
                lock (_syncRoot)
                {
                    return _pushJobs;
                }
            }
        }
        private async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers raises Elapsed on pool threads, so a tick arriving while the previous
            // request is still awaited is dropped rather than queued.
            if (isProcessing) return;
            isProcessing = true;
            try
            {
                var jobs = PushJobs;
                if (jobs != null)
                {
                    // The sets deduplicate across jobs, e.g. job A {S1,S2}×{F1} and job B
                    // {S2}×{F1,F2} give one request for {S1,S2}×{F1,F2}.
                    HashSet<Weldalio.Core.Security> securities = new HashSet<Weldalio.Core.Security>();
                    HashSet<Weldalio.Core.QuoteField> fields = new HashSet<Weldalio.Core.QuoteField>();
                    jobs.ForEach(g =>
                    {
                        var calcParams = g.Subscription.Subscribe as Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters;
                        if (calcParams != null)
                        {
                            securities.UnionWith(calcParams.Securities);
                            fields.UnionWith(calcParams.Fields);
                        }
                    });
                var data = await Weldalio.Api.Quotes.Protocols.Realtime.RealtimeExtention.GetGroupedRealtimeAsync(Weldalio.Core.DataCenter.Current, Weldalio.Api.Quotes.Protocols.Factory.ParamFactory.Realtime.Create(securities, fields));
                    // A null or empty response pushes nothing for this tick.
                    if (data != null && data.Data != null && data.Data.Count > 0)
                    {
                        // One store is shared by all jobs, so each job receives the merged data,
                        // including securities and fields it did not ask for.
                        var pos = new QuoteDataStore();
                        pos.Data = data.Data;
                        jobs.ForEach(job => job.RaisePushedEvent(pos));
                    }
                }
            }
            catch (Exception exp)
            {
                Weldalio.Core.Protocols.Logger.Error(exp.Message + Environment.NewLine + exp.StackTrace, true);
            }
            finally
            {
                // Resetting in finally lets the next tick run even after a failed request.
                isProcessing = false;
            }
        }

        private bool isProcessing = false;

        public async System.Threading.Tasks.Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            lock (_syncRoot)
            {
                this._pushJobs = pushJobs;
                // A null or empty job list stops the timer.
                this.timer.Enabled = this._pushJobs != null && this._pushJobs.Any();
            }
            await System.Threading.Tasks.Task.CompletedTask;
            // No server-side subscription is produced; polling is driven entirely by the local
            // timer.
            return null;
        }
        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            return false;
        }

        public Weldalio.Core.Interfaces.Interface.Models.ISubscribeDataBase ParseData(DataPushJob pushJob, Weldalio.Core.Interfaces.Interface.Models.ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            return prePaseData;
        }
    }
}
