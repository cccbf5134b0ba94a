/*
 * Base for trade models that receive pushed updates. A subclass supplies SubscribeShareKeys and
 * overrides SubscribeReplyHandler. Subscribe attaches that handler to every push job returned for
 * the keys and records the jobs, and StopSubscribe stops and forgets all recorded jobs. The jobs
 * list is the state shared between the two calls. Calling Subscribe twice without StopSubscribe
 * adds a second set of jobs, each with its own handler.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
namespace Product.B2B
{
    /// <summary>
    /// 可订阅的数据模型
    /// </summary>
    public abstract class SubscribableTradeModel : VeldaFenBaseModel
    {
        /// <summary>
        /// Captured from IntradeProtocol.Current once, when the model is constructed.
        /// </summary>
        internal IntradeCenter Trade { get; } = IntradeProtocol.Current;
        /// <summary>
        /// 推送任务的集合
        /// </summary>
        protected List<IntradeDataPushJob> IntradePushJobs { get; } = new List<IntradeDataPushJob>();

        public SubscribableTradeModel()
        {
        }

        /// <summary>
        /// 代表增量数据的StkKeys 【600000.SH, 000001.SZ】
        /// </summary>
        protected virtual string[] SubscribeShareKeys { get; }
        /// <summary>
        /// 订阅
        /// </summary>
        public void Subscribe()
        {
            // A null or empty key set skips subscription entirely and adds no jobs.
            if (SubscribeShareKeys != null
                && SubscribeShareKeys.Any()
                )
            {
                var pushs = IntradeProtocol.Current.SubscribeData(SubscribeShareKeys);
                foreach (var push in pushs)
                {
                    push.Pushed += SubscribeReplyHandler;
                }
                IntradePushJobs.AddRange(pushs);
            }
        }

        /// <summary>
        /// 子类来实现解析数据 。
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="data_response"></param>
        protected virtual void SubscribeReplyHandler(IntradeDataPushJob pushJob, IntradeResponse data_response)
        {
        }

        /// <summary>
        /// 停止订阅
        /// </summary>
        public virtual void StopSubscribe()
        {
            // Stop runs before Clear, because clearing alone would forget the jobs without
            // stopping them.
            IntradePushJobs?.Stop();
            IntradePushJobs.Clear();
        }

        /// <summary>
        /// True when locked or not logged in; for example, IsLogin true with IsLock false gives
        /// false.
        /// </summary>
        protected bool NotLoginOrLocked()
        {
            return IsLock || !IsLogin;
        }
    }
}
