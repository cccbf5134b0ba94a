/*
 * Server-side pusher that polls rather than subscribing. ChangeSubscribeToServer stores the job
 * list and runs the timer only while that list is non-empty. On each tick, every job with trend
 * parameters requests recent trend data and raises its pushed event with the rows. The job list is
 * shared with the timer thread under _pushObject, and a busy flag keeps ticks from overlapping.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using App.Text;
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

namespace RealtimeCalcFields
{
    /// <summary>
    /// 服务端的订阅推送行为.
    /// </summary>
    class SubscriptionPusher : SubscribeOperationV1, ISubscribeOperation
    {
        /// <summary>
        /// The interval comes from the dispatcher's default; only ChangeSubscribeToServer enables
        /// or disables it.
        /// </summary>
        private Timer pushTimer;
        private List<DataPushJob> _subscriptionJobs;
        private object _pushObject = new object();
        /// <summary>
        /// True while a tick is running; a tick that finds it set returns at once instead of
        /// starting a second round of requests.
        /// </summary>
        private bool _inIngPush = false;

        //服务端SubscribeV2 SubscribeV1
        public SubscriptionPusher()
        {
            //创建服务端推送计时器.
            pushTimer = new Timer(RealtimeSubscribeV4Dispatcher.GetDefaultIntervalMs());
            pushTimer.Elapsed += PushTimerOnElapsed;
        }

        private List<DataPushJob> GetPushJobs()
        {
            lock (_pushObject)
            {
                // Returns the stored list itself, read under the same lock that
                // ChangeSubscribeToServer writes it under.
                return _subscriptionJobs;
            }
        }

        private async Task DoJob(DataPushJob job)
        {
            // Jobs whose subscription is not a trend parameter set are skipped without a push.
            if (job.Subscription.Subscribe is ITrendQuotePamameters trendSuvirib)
            {
                // Only the first security is requested; the rest of the collection is ignored.
                var security = trendSuvirib.Securities.FirstOrDefault();
                var fields = trendSuvirib.Fields;
                var refreshTimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(1).ToLatest().Build();

                var reponse = await DataCenter.DataAccessor.RequestPostMarketTrendDataAsync(ParamFactory.Trend.Create(security, fields, refreshTimeRange));
                // Nothing is pushed when the response, its data or its row count is empty.
                if (reponse != null
                    && reponse.Data != null
                    && reponse.Data.Count > 0)
                {
                    var list = new TrendSubScribeData();
                    list.Data = new Dictionary<Security, QuoteSecuritySubscribeData>();
                    var quotes = new QuoteSecuritySubscribeData(reponse.Data.Count);
                    foreach (var data in reponse.Data)
                    {
                        //反序列化之后的值不区分类型.
                        quotes.Add(new Dictionary<QuoteField, object>(data));
                    }

                    // All rows go under the single requested security.
                    list.Data[security] = quotes;
                    job.RaisePushedEvent(list);
                }
            }
        }

        private async void PushTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            if (_inIngPush)
            {
                return;
            }
            _inIngPush = true;
            try
            {

                var jobs = GetPushJobs(); //获取订阅任务集合
                if (jobs != null)
                {
                    var tasks = new List<Task>();
                    // All jobs start before any is awaited, so their requests run concurrently.
                    jobs.ForEach(job =>
                    {
                        tasks.Add(DoJob(job));

                    });
                    // A failing job faults WhenAll; the exception is logged below and the tick
                    // ends.
                    await Task.WhenAll(tasks);
                }
            }
            catch (System.Exception ex)
            {
                var error = ex;
                Logger.Error(error.Message + StringTable.Text44() + ex.StackTrace, true);
            }
            finally
            {
                // Cleared even after a failure, so the next tick can run.
                _inIngPush = false;
            }
            

        }
        /// <summary>
        /// 更新订阅信息.
        /// </summary>
        public async Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe)
        {
            lock (_pushObject)
            {
                // Passing null or an empty list stops the timer.
                _subscriptionJobs = pushJobs;
                //订阅为空或么没有任务都不能启动服务端推送.
                pushTimer.Enabled = _subscriptionJobs != null && _subscriptionJobs.Any();
            }

            await Task.CompletedTask;

            // Returns null, since no subscription is sent to a server here.
            return null;
        }

        public ISerializer CreateInstance()
        {
            return null; //Server端未实现.
        }

        public bool IsFilter(ISubscribe subscribe, DataPushKey key)
        {
            return true; //Server 端暂时不进行过滤.
        }

        public ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData)
        {
            return prePaseData;
        }
    }
}
