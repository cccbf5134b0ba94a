/*
 * Turns a list of DataPushJob objects into one subscription handle. The constructor hooks each
 * job's ParseDataPushed to RaisePushedEvent, which raises the data again on this wrapper's own
 * event, typed as TSubscribeData. Close stops and clears the jobs just once, under a lock.
 */
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// 说明：QuoteBrowserWrapper实例在运行模式是私有的，一次订阅一个实例，这样做的目的是，一个人订阅多个图订阅字段不会造成订阅数量混乱
    /// 这个类主要是分时图订阅，也可以用来当作实时引擎。不能直接使用Subscribe，要使用ChangeSubscribeToServer协议方法将Subscribe解析成DataSubscription
    /// </summary>
    internal class PushWrapper<TSubscribeData> : IPushWrapper<TSubscribeData>
       where TSubscribeData : class
    {
        public event Action<IPushWrapper<TSubscribeData>, TSubscribeData> ParseDataPushed;
        private readonly object _lock = new object();
        private bool _isClosed;

        private List<DataPushJob> _jobs = new();

        public PushWrapper(List<DataPushJob> jobjs)
        {
            // The list passed in is kept by reference, so Close also clears the caller's list.
            _jobs = jobjs;
            _jobs?.ForEach(job => job.ParseDataPushed += RaisePushedEvent);
        }

        private void RaisePushedEvent(DataPushJob pushJob, ISubscribeDataBase dataResponse)
        {
            // The as-cast gives null when a job pushes data of some other type, so handlers can
            // receive null instead of seeing an exception.
            ParseDataPushed?.Invoke(this, dataResponse as TSubscribeData);
        }

        /// <summary>
        /// 关闭推送
        /// </summary>
        public void Close()
        {
            lock (_lock)
            {
                // The flag makes Close idempotent, so a second call finds _isClosed set and does
                // nothing.
                if (!_isClosed)
                {
                    _jobs?.ForEach(job => job.Stop());
                    _jobs?.Clear();
                    _isClosed = true;
                }
            }
        }
    }
}
