/*
 * Holds a chart series reply whose points are kept in key order, and can clone it with its own
 * dictionary.
 */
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
			SeriesSortedReplyData<X, Y> data;
			this.SyncRoot.EnterReadLock();
			try
			{
				// Copying the dictionary under the read lock gives the clone its own entries, so
				// later edits to either series do not affect the other.
				data = new SeriesSortedReplyData<X, Y>(new SortedDictionary<X, Y>(Data));
			}
			finally
			{
				this.SyncRoot.ExitReadLock();
			}
			return this.CopyData(data);
		}
	}
}
