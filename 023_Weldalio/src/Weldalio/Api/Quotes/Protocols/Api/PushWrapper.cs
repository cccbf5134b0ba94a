/*
 * Bundles several push jobs behind one subscription handle. The constructor hooks each job's
 * ParseDataPushed event so that it is raised again as this wrapper's event. Close stops and drops
 * the jobs under a lock, and does so only once.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    class PushWrapper<TSubscribeData> : IPushWrapper<TSubscribeData> where TSubscribeData : class
    {
        private readonly object _lock = new object();

        private List<DataPushJob> _jobs = new List<DataPushJob>();


        private bool _isClosed;


        public PushWrapper(List<DataPushJob> jobjs)
        {
            this._jobs = jobjs;
            _jobs?.ForEach(job =>
            {
                job.ParseDataPushed += RaisePushedEvent;
            });
        }

        public event Action<IPushWrapper<TSubscribeData>, TSubscribeData> ParseDataPushed;

        private void RaisePushedEvent(DataPushJob pushJob, ISubscribeDataBase dataResponse)
        {
            // The as cast gives null when the pushed data is not a TSubscribeData, so handlers can
            // receive null instead of an exception.
            ParseDataPushed?.Invoke(this, dataResponse as TSubscribeData);
        }

        public void Close()
        {
            lock (_lock)
            {
                // Repeated Close calls return here and leave the already cleared list alone.
                if (_isClosed)
                {
                    return;
                }

                _jobs.ForEach(job => job.Stop());
                _jobs.Clear();

                _isClosed = true;
            }
        }
    }
}
