/*
 * Base types for chart series. Each series pack holds its visuals, an id, a cached reply and a way
 * to build a failed reply. Subscribing packs also keep a list of push jobs and forward the jobs'
 * Pushed events through OnPushed. The job list changes under a reader-writer lock, and unhooking
 * works on a snapshot outside the lock. ChartField wraps an integer id compared by value, and
 * ChartFields lists four fixed fields.
 */
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Table;
using GalvoLin.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GalvoLin.Charting
{
    public static class ResultExtension
    {
        public static T MakeBadReplyData<T>(this SeriesPackBase @base) where T : SeriesReplyData, new()
        {
            // Builds a fresh reply of the requested type that carries the pack's id and is marked
            // failed, so IsBad reports true for it.
            var data = new T();
            data.Id = @base.Id;
            data.Success = false;
            return data;
        }
    }

    public abstract class SeriesPackBase
    {
        public SeriesPackBase(params SeriesVisual[] seriesVisual)
        {
            List<SeriesVisual> sv;
            // An empty visuals array throws ArgumentNullException, so every pack starts with at
            // least one visual.
            if (seriesVisual.Length != 0)
                sv = seriesVisual.ToList();
            else
                throw new ArgumentNullException();
            SeriesVisuals = sv;
        }

        public abstract SeriesReplyData BadReplyData { get; }

        public int Id { get; set; }

        public abstract Task OnDataGot(ChartContext context, SeriesReplyData result);

        public SeriesReplyData CacheData { get; set; }

        public void ClearCache()
        {
            CacheData = null;
        }

        public void RemoveSeriesVisual(params SeriesVisual[] seriesVisuals)
        {
            foreach (var item in seriesVisuals)
            {
                SeriesVisuals.Remove(item);
            }
        }

        public void AddSeriesVisual(params SeriesVisual[] seriesVisuals)
        {
            SeriesVisuals.TryAddWithoutDuplicates(seriesVisuals);
        }

        /// <summary>
        /// Id serves as the hash, but Equals compares references, so two distinct packs with the
        /// same Id are unequal even though they share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SeriesPackBase @base))
            {
                return false;
            }

            return object.ReferenceEquals(@base, this);
        }

        public List<SeriesVisual> SeriesVisuals { get; private set; }
    }

    public abstract class SubscribeSeriesPackBase : SeriesPackBase, ISeriesSubscribeable
    {
        public SubscribeSeriesPackBase(params SeriesVisual[] visuals)
            : base(visuals)
        {
        }

        public event SeriesPushHandler OnPushed;

        public abstract List<Weldalio.Core.Protocols.DataPushJob> DoSubscribe();

        private System.Threading.ReaderWriterLockSlim locker = new System.Threading.ReaderWriterLockSlim();

        protected List<Weldalio.Core.Protocols.DataPushJob> push_jobs = new List<Weldalio.Core.Protocols.DataPushJob>();

        public void DisposeSubscribe()
        {
            List<Weldalio.Core.Protocols.DataPushJob> list_of_bars;
            locker.EnterWriteLock();
            try
            {
                // The jobs are copied and the list cleared under the write lock, so stopping and
                // unhooking them happen without holding the lock.
                list_of_bars = push_jobs.ToList();
                push_jobs.Clear();
            }
            finally { locker.ExitWriteLock(); }
            UnRegisterPushEvent(list_of_bars);
        }

        private void AddPushJob(params Weldalio.Core.Protocols.DataPushJob[] push_jobb)
        {
            locker.EnterWriteLock();
            try { push_jobs.AddRange(push_jobb); }
            finally { locker.ExitWriteLock(); }
        }

        public void RegisterPushEvent(params Weldalio.Core.Protocols.DataPushJob[] push_jobb)
        {
            // Jobs are recorded before their handlers are attached, so a later DisposeSubscribe
            // finds every job that was hooked here.
            AddPushJob(push_jobb);
            foreach (var item in push_jobb)
            {
                item.Pushed += Push_job_Pushed;
            }
        }

        protected void UnRegisterPushEvent(List<Weldalio.Core.Protocols.DataPushJob> push_jobb)
        {
            if (push_jobb == null) return;
            // All jobs in the list are stopped first, and then this pack's handler is detached
            // from each one.
            push_jobb.Stop();

            foreach (var item in push_jobb)
            {
                item.Pushed -= Push_job_Pushed;
            }
        }

        protected void Push_job_Pushed(Weldalio.Core.Protocols.DataPushJob pushJob, Weldalio.Core.Protocols.DataResponse data_response)
        {
            OnPushed.Invoke(this, pushJob, data_response);
        }

        public abstract Task<SeriesReplyData> OnPushCache(Weldalio.Core.Protocols.DataPushJob push_job, Weldalio.Core.Protocols.DataResponse rsp);
    }

    public class ChartField
    {
        public int Id { get; }

        public ChartField(int id)
        {
            Id = id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ChartField field))
                return false;
            // Equality is by Id only, which matches GetHashCode, so two separate ChartField
            // instances with Id 1 are equal.
            return field.Id == Id;
        }
    }

    public static class ChartFields
    {
        /// <summary>
        /// ZT is the field whose series ChartContext.Security reads to find the security.
        /// </summary>
        public static ChartField ZT = new ChartField(1);
        public static ChartField DT = new ChartField(2);
        public static ChartField yzzt = new ChartField(3);
        public static ChartField fyzzt = new ChartField(4);
    }
}
