/*
 * Replaces server push for trend data with local polling. ChangeSubscribeToServer stores the
 * current push jobs and enables the timer only while at least one job exists. On each tick,
 * Timer_Elapsed starts one PollSubscribe per stored job and awaits them all. Each poll requests
 * post-market trend data for the job's first security over a range built with FromOffSet(1) and
 * ToLatest(). When rows come back, it raises the job's pushed event with them. The lock guards
 * swapping and reading the job list, and the executing flag skips ticks while the previous round
 * is still running. ParseData, CreateInstance and IsFilter return fixed or pass-through answers.
 */
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace RealtimeCalcFields
{
    /// <summary>
    /// 定时轮询拉取数据
    /// </summary>
    internal class TrendPushSubscription : ICalcFieldsParserOperation, ISubscribeOperation
    {

        private Timer _timer;
        private List<DataPushJob> _pushJobs;
        /// <summary>
        /// Guards _pushJobs, which ChangeSubscribeToServer replaces and the timer callback reads.
        /// </summary>
        private object _locker;

        /// <summary>
        /// 是否正在执行请求
        /// </summary>
        private bool executing = false;


        public TrendPushSubscription()
        {
            _locker = new object();

            // A System.Timers.Timer created this way starts disabled, so no tick fires until
            // ChangeSubscribeToServer enables it.
            _timer = new Timer(RealtimeSubscribeV4Dispatcher.GetDefaultIntervalMs());
            _timer.Elapsed += Timer_Elapsed;
        }

        private List<DataPushJob> GetPushJobs()
        {
            lock (_locker)
            {
                // This returns the stored list reference itself, so the tick iterates the same
                // list object that was handed in.
                return _pushJobs;
            }
        }

        private async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick that arrives while the previous round is still awaiting its polls returns at
            // once instead of overlapping.
            if (executing)
            {
                return;
            }

            executing = true;

            try
            {
                var list = GetPushJobs();
                // The list is null before the first ChangeSubscribeToServer call. The finally
                // block still clears executing on this early return.
                if (list == null)
                {
                    return;
                }
                var task_list = new List<Task>();
                list.ForEach(l =>
                {
                    task_list.Add(PollSubscribe(l));
                });
                // The polls run concurrently. An exception from any of them reaches the catch
                // below and is logged, so it never escapes the async void handler.
                await Task.WhenAll(task_list);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ex.Message}{Environment.NewLine}{ex.StackTrace}", true);
            }
            finally
            {
                this.executing = false;
            }
        }


        private async Task PollSubscribe(DataPushJob pushJob)
        {
            // Jobs whose subscribe object is not a trend parameter set are skipped silently.
            if (!(pushJob.Subscription.Subscribe is ITrendQuotePamameters subscribe))
            {
                return;
            }

            // Only the first security is requested, even if the parameters list several.
            var security = subscribe.Securities.FirstOrDefault();
            var fields = subscribe.Fields;
            var builder = ParamFactory.Builders.CreateTimeRange().FromOffSet(1).ToLatest().Build();


            var res = await DataCenter.DataAccessor.RequestPostMarketTrendDataAsync(ParamFactory.Trend.Create
                (security, fields, builder));

            // A missing or empty response raises no event, so subscribers get no update for that
            // job on this tick.
            if (res != null && res.Data != null && res.Data.Count > 0)
            {
                TrendSubScribeData trendSubScribeData = new TrendSubScribeData();
                trendSubScribeData.Data = new Dictionary<Security, QuoteSecuritySubscribeData>();
                var quoteData = new QuoteSecuritySubscribeData(res.Data.Count);
                foreach (var item in res.Data)
                {
                    // Each returned row is copied into a new dictionary before it is added to the
                    // payload.
                    quoteData.Add(new Dictionary<QuoteField, object>(item));
                }
                trendSubScribeData.Data[security] = quoteData;
                pushJob.RaisePushedEvent(trendSubScribeData);
            }
        }

        /// <summary>
        /// 定时拉取应该没有解析
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="prePaseData"></param>
        /// <param name="sourceData"></param>
        /// <returns></returns>
        public ISubscribeDataBase ParseData(DataPushJob pushJob,
            ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            // Polled data is raised already in subscribe form, so nothing is changed here.
            return prePaseData;
        }


        public ISerializer CreateInstance()
        {
            return null;
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            // Every key is filtered, whatever the subscription or key.
            return true;
        }


        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {

            lock (_locker)
            {


                _pushJobs = pushJobs;
                // Null or an empty list stops polling, and a non-empty list starts it.
                _timer.Enabled = _pushJobs != null && _pushJobs.Any();

            }

            await Task.CompletedTask;

            // No request goes to the server, so no server subscription is returned.
            return null;
        }

    }
}
