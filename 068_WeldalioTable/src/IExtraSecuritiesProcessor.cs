using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// A block's own filter over the securities a table has found (the new third-board lists keep
    /// only their marked securities): TableBusinessBase hands each page through it, sorted by
    /// sortField in sortOrder, before the table shows it.
    /// </summary>
    public interface IExtraSecuritiesProcessor
    {
        Task<ListSecuritiesAndTotalCount> ProcessSecuritiesAsync(ListSecuritiesAndTotalCount listSecuritiesAndTotalCount, Block block,
            SortOrder sortOrder, Field sortField, int begin, int count, IRequestService requestService);
    }
}
