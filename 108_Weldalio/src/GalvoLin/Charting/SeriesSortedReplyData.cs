using System.Collections.Generic;

namespace GalvoLin.Charting
{
	public class SeriesSortedReplyData<X, Y> : SeriesReplyData
	{
		public virtual SortedDictionary<X, Y> Data { get; set; } = new SortedDictionary<X, Y>();

		public SeriesSortedReplyData(SortedDictionary<X, Y> data)
		{
			this.Data = data;
		}

		public SeriesSortedReplyData()
		{
		}

		public override SeriesReplyData Clone()
		{
			this.SyncRoot.EnterReadLock();
			// The copy is taken under the read lock so it never sees a half-applied write; the new
			// dictionary is independent of this one.
			SeriesSortedReplyData<X, Y> data = new SeriesSortedReplyData<X, Y>(new SortedDictionary<X, Y>(Data));
			this.SyncRoot.ExitReadLock();
			// CopyData runs after the lock is released.
			return this.CopyData(data);
		}
	}
}
