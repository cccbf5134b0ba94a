/*
 * Queues pushed data responses and hands them, on one background loop, to the push jobs of V2 or
 * V3 sessions. Producers call CachePushDataResponse, and StartPushTask begins draining; each call
 * starts another loop. The SemaphoreSlim acts as a wake-up signal. The consumer waits on it, with
 * a 100 ms timeout, when the queue is empty, and a producer releases it on enqueueing into an
 * empty queue. The single instance comes from GetInstance with double-checked locking on a lock
 * object that also guards the semaphore release.
 */
using Weldalio.Core.Protocols;
using Weldalio.Util;

using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public class DataResponseDataCenter
    {
        private static DataResponseDataCenter responseDataCenter;

        /// <summary>
        /// Holds only responses flagged IsPushResponse.
        /// </summary>
        private ConcurrentQueue<DataResponse> pushDataResponse = new ConcurrentQueue<DataResponse>();

        public event ResponsedEventHandler Pushed;
        private static object _lock = new object();

        /// <summary>
        /// Capacity is one, so at most one pending wake-up is held. Exceeding that capacity would
        /// make Release throw SemaphoreFullException, which the CurrentCount check below prevents.
        /// </summary>
        public SemaphoreSlim _emptyDataLock { get; } = new SemaphoreSlim(1, 1);

        private DataResponseDataCenter() { }

        public static DataResponseDataCenter GetInstance()
        {
            //响应缓存的机制在收到响应消息时就会调用方法GetInstance()，所以为了使在未生成对象之前导致消息丢失，需要懒加载
            if (responseDataCenter == null)
            {
                lock (_lock)
                {
                    if (responseDataCenter == null)
                        responseDataCenter = new DataResponseDataCenter();
                }
            }
            return responseDataCenter;
        }

        /// <summary>
        /// 缓存统一响应
        /// </summary>
        /// <param name="dataResponse"></param>
        public void CachePushDataResponse(DataResponse dataResponse)
        {
            bool isNeedNotifyPushResponse = false;
            // Emptiness is sampled before the enqueue, so only the change from empty to non-empty
            // signals the consumer. A non-push response arriving at an empty queue still releases
            // the semaphore, which only costs the consumer one extra pass.
            if (pushDataResponse.Count == 0)
            {
                isNeedNotifyPushResponse = true;
            }
            //登录后的第一响应不建立任何缓存，第二个开始缓存
            if (dataResponse.IsPushResponse)
            {
                pushDataResponse.Enqueue(dataResponse);
            }
            //释放锁
            if (isNeedNotifyPushResponse)
            {
                // CurrentCount is checked and the semaphore released under the lock, so two
                // producers cannot both see zero and release twice.
                lock (_lock)
                {
                    if (_emptyDataLock.CurrentCount == 0)
                    {
                        _emptyDataLock.Release();
                    }
                }
            }
        }

        public void StartPushTask()
        {
            // PushResponse is async void, so this task completes once the method first yields at
            // an await. The rest of the loop continues on thread-pool continuations rather than on
            // the long-running thread.
            Task.Factory.StartNew(PushResponse, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 统一推送
        /// </summary>
        private async void PushResponse()
        {
            while (true)
            {
                try
                {
                    if (!pushDataResponse.TryDequeue(out DataResponse dataResponse))
                    {
                        // The timeout bounds the wait, so the queue is polled again within about
                        // 100 ms even without a signal.
                        await _emptyDataLock.WaitAsync(100);
                        continue;
                    }
                    // Session lists are fetched for each response, so sessions added or removed
                    // take effect from the next item.
                    var sessionDispatcherList = DataCenter.Current.SessionDispatcherV2.GetAllSessions();
                    var sessionDispatcherV3List = DataCenter.Current.SessionDispatcherV3.GetAllSessions();
                    {
                        if (dataResponse.IsPushResponse)
                        {
                            // The response goes only to the first session that has matching push
                            // jobs. All of that session's jobs are raised, Pushed fires once, and
                            // the break skips later sessions. If no session matches, the response
                            // is dropped.
                            if (dataResponse is DataResponseV2 dataResponseV)
                            {
                                foreach (var sessionV2 in sessionDispatcherList)
                                {
                                    var pushJobList = sessionV2.FindPushJobs(dataResponseV);
                                    if (pushJobList.Count > 0)
                                    {
                                        foreach (var pushJob in pushJobList)
                                        {
                                            pushJob.RaisePushedEvent(dataResponseV);
                                        }
                                        if (Pushed != null)
                                            Pushed(dataResponseV);
                                        break;
                                    }
                                }
                            }
                            else if (dataResponse is DataResponseV3 dataResponseV3)
                            {
                                foreach (var sessionV3 in sessionDispatcherV3List)
                                {
                                    var pushJobList = sessionV3.FindPushJobs(dataResponseV3);
                                    if (pushJobList.Count > 0)
                                    {
                                        foreach (var pushJob in pushJobList)
                                        {
                                            pushJob.RaisePushedEvent(dataResponseV3);
                                        }
                                        if (Pushed != null)
                                            Pushed(dataResponseV3);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the loop moves on to the next item; the response being
                    // processed is not retried.
                    LogHelper.Quote.LogFatal("DataCenter PushResponse Error:" + ex.ToString());
                }
            }//end while
        }//end method PushResponse
    }
}
