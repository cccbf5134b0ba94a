/*
 * Wraps several data push jobs behind one IPushWrapper: every job's parsed pushes are re-raised as
 * one typed event, and Close stops and drops the jobs.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Newtonsoft.Json;

namespace Snapshots
{
    /// <summary>
    /// 推送通知的封装
    /// </summary>
    internal class PushWrapper<T> : IPushWrapper<T>
        where T : class
    {
        private readonly object sync = new object();

        /// <summary>
        /// 是否关闭
        /// </summary>
        private bool _isClosed;

        /// <summary>
        /// 推送任务
        /// </summary>
        private List<Weldalio.Core.Protocols.DataPushJob> _pushJobs = new List<Weldalio.Core.Protocols.DataPushJob>();

        public event Action<IPushWrapper<T>, T> ParseDataPushed;

        public PushWrapper(List<Weldalio.Core.Protocols.DataPushJob> pushJobs)
        {
            _pushJobs = pushJobs;
            // A null list is tolerated here; otherwise every job forwards its parsed data to
            // OnParsePush.
            _pushJobs?.ForEach(v => v.ParseDataPushed += OnParsePush);
        }

        /// <summary>
        /// 解析数据，然后转发给订阅者
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="e"></param>
        private void OnParsePush(Weldalio.Core.Protocols.DataPushJob pushJob, ISubscribeDataBase e)
        {
            // The as cast gives null when the pushed data isn't a T, so subscribers then get null,
            // not an exception.
            ParseDataPushed?.Invoke(this, e as T);
        }

        public void Close()
        {
            lock (sync)
            {
                // The lock and flag let Close stop and clear the jobs only once, even when it is
                // called concurrently.
                if (_isClosed)
                    return;

                _pushJobs.ForEach(v => v.Stop());
                _pushJobs.Clear();
                _isClosed = true;
            }
        }
    }
}
