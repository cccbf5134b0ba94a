/*
 * Carries paging and sorting parameters: a start offset, an item count, a sort direction and the
 * field to sort by.
 */
using Weldalio.Core;
using Weldalio.Configuration.Markets;

namespace Weldalio.Core {
	public class SortArgs {
		/// <summary>
		/// 从结果集的这个位置开始
		/// </summary>
		public int begin;

		public bool IsBad {
			get {
				// A count of zero is accepted. The arguments are bad only for a negative begin or
				// count, or a null sort field.
				if(this.count < 0 || begin < 0 || (this.sort_by == null))
					return true;
				return false;
			}
		}
		/// <summary>
		/// 总共几个位置
		/// </summary>
		public int count;
		public SortOrder order;
		public Field sort_by;

		public SortArgs(int begin, int count, SortOrder order, Field sort_by) {
			this.begin = begin;
			this.count = count;
			this.order = order;
			this.sort_by = sort_by;
		}
	}
}
