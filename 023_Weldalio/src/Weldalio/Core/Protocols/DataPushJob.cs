/*
 * Represents one push subscription: it holds the subscription, the session that feeds it and a
 * free user_data slot, and passes incoming items to two events, one for raw responses and one for
 * parsed items. Stop clears this state and tells the session to stop the job.
 */
using System;

namespace Weldalio.Core.Protocols
{
    public class DataPushJob
    {
        /// <summary>
        /// 推送事件
        /// </summary>
        public event PushedEventHandler<DataResponse> Pushed;
        /// <summary>
        /// 推送事件
        /// </summary>
        public event PushedEventHandler<Core.Interfaces.Interface.Models.ISubscribeDataBase> ParseDataPushed;


        /// <summary>
        /// 回调自行塞参数、结构体指针
        /// </summary>
        public object user_data = null;
        /// <summary>
        /// 订阅
        /// </summary>
        public DataSubscription Subscription { get; set; }
        /// <summary>
        /// 数据源
        /// </summary>
        public IDataSession Session { get; set; }
        /// <summary>
        /// 是否有问题
        /// </summary>
        public bool IsBad { get; set; } = false;

        public void RaisePushedEvent(DataResponse data_response)
        {
            try
            {
                // If a handler throws, the handlers after it in the invocation list do not run.
                // The exception is logged here and does not reach the caller.
                Pushed?.Invoke(this, data_response);
            }
            catch (Exception ex)
            {
                // Uses null-conditional access because Subscription may still be unset, in which
                // case the key and subscription text are empty.
                Logger.Error($"接口：{Subscription?.PushKey}，订阅：{Subscription?.SubscriptionString}，推送回调异常[{ex.Message}{ex.StackTrace}]", true);
            }
        }

        /// <summary>
        /// 解析币推送
        /// </summary>
        /// <param name="data"></param>
        public void RaisePushedEvent(Interfaces.Interface.Models.ISubscribeDataBase data)
        {
            try
            {
                ParseDataPushed?.Invoke(this, data);
            }
            catch (Exception ex)
            {
                Logger.Error($"接口：{Subscription?.PushKey}，订阅：{Subscription?.SubscriptionString}，推送回调异常[{ex.Message}{ex.StackTrace}]", true);
            }
        }

        public void Stop()
        {
            user_data = null;
            Session?.StopPushJob(this);
            // After this line, raising a raw response reaches no handlers.
            Pushed = null;
        }
    }
}
