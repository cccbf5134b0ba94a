/*
 * Reply data for a chart series holds an id, a success flag stored inverted as IsBad, a lock and
 * an extra key-value bag. A generic subclass adds keyed points. Clone copies the points under the
 * read lock, then copies the id, the flag and a new ExtraData dictionary onto the clone.
 */
using System.Collections.Generic;
using System.Threading;

namespace GalvoLin.Charting
{
    public abstract class SeriesReplyData
    {
        public abstract SeriesReplyData Clone();

        public int Id { get; set; }

        public bool IsBad { get; private set; }

        public bool Success
        {
            // Outside code can write Success but cannot read it, so it checks IsBad instead.
            private get => !IsBad;
            set => IsBad = !value;
        }

        protected SeriesReplyData CopyData(SeriesReplyData data)
        {
            data.Id = Id;
            data.Success = Success;
            data.ExtraData = new Dictionary<object, object>(ExtraData);
            return data;
        }

        public ReaderWriterLockSlim SyncRoot { get; private set; } = new ReaderWriterLockSlim();

        public Dictionary<object, object> ExtraData { get; private set; } = new Dictionary<object, object>();
    }

    public static class ReplyDataExtension
    {
        public static bool IsBad(this SeriesReplyData data)
        {
            // A null reply counts as bad, so callers can test a result without a separate null
            // check.
            return data == null || data.IsBad;
        }
    }

    public class SeriesReplyData<X, Y> : SeriesReplyData
    {
        public virtual Dictionary<X, Y> Data { get; set; } = new Dictionary<X, Y>();

        public SeriesReplyData(Dictionary<X, Y> data)
        {
            Data = data;
        }

        public SeriesReplyData()
        {
        }

        public override SeriesReplyData Clone()
        {
            SyncRoot.EnterReadLock();
            SeriesReplyData clone;
            try
            {
                clone = new SeriesReplyData<X, Y>(new Dictionary<X, Y>(Data));
            }
            finally
            {
                SyncRoot.ExitReadLock();
            }
            return CopyData(clone);
        }
    }
}
